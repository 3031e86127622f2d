namespace LansaRel.API
{
  using System;
  using System.Xml;

  /// <summary>
  /// Represents an access level.
  /// </summary>
  public class AccessLevel
  {
    internal Peer peer;

    private int level;

    private string name;

    private string description;

    /// <summary>
    /// Reads public fields, not properties, named Level, Name and Description by reflection. Level
    /// must hold a boxed int or the cast throws.
    /// </summary>
    internal AccessLevel(Peer peer, object accessLevel)
    {
      this.peer = peer;

      level = (int)accessLevel.GetType().GetField("Level").GetValue(accessLevel);
      name = accessLevel.GetType().GetField("Name").GetValue(accessLevel).ToString();
      description = accessLevel.GetType().GetField("Description").GetValue(accessLevel).ToString();
    }

    /// <summary>
    /// Expects a root AccessLevel element with Level, Name and Description children. A missing
    /// child throws NullReferenceException, and a non-numeric Level throws FormatException.
    /// </summary>
    internal AccessLevel(Peer peer, string xml)
    {
      this.peer = peer;

      XmlDocument doc = new XmlDocument();
      doc.Load(new System.IO.StringReader(xml));

      XmlElement rdf = (XmlElement)doc["AccessLevel"];
      level = Convert.ToInt32(rdf["Level"].InnerText);
      name = rdf["Name"].InnerText;
      description = rdf["Description"].InnerText;

    }

    /// <summary>
    /// The name of the access level.
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    /// The description of the access level.
    /// </summary>
    public string Description
    {
      get
      {
        return description;
      }
    }

    /// <summary>
    /// The sorting ranking of the access level.
    /// </summary>
    public int Level
    {
      get
      {
        return level;
      }
    }
  }
}
