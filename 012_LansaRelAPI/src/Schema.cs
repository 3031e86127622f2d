/*
 * Models one schema: its URN, ID, label, description, type, flags, ordering values and a
 * collection of SchemaProperty entries. A Schema is built either by reading named members of an
 * object through reflection or by parsing an RDF-style XML string. The copy constructor lets
 * subclasses such as CommonSchema start from an existing instance. The private fields are set only
 * during construction; ViewByOrder and DisplayOrder are public fields and can be changed later.
 */
namespace LansaRel.API
{
  using System;
  using System.Collections;
  using System.Reflection;
  using System.Xml;


  /// <summary>
  /// Represents a peer's schema.
  /// </summary>
  public class Schema
  {
    internal Peer peer;
    private string urn;
    private string id;
    private string name;
    private string description;
    private SchemaType type;
    private bool isEnabled;
    private bool isFullDisplayName;
    private SchemaPropertyCollection properties;
    /// <summary>
    /// Ordering values, set to -1 when the XML omits them.
    /// </summary>
    public int ViewByOrder;
    public int DisplayOrder;

    /// <summary>
    /// Copy Constructor.
    /// </summary>
    protected Schema(Schema schema)
    {
      // Copies every field, including the peer, so the new instance keeps the same peer as the
      // source.
      peer = schema.peer;
      urn = schema.urn;
      id = schema.id;
      name = schema.name;
      description = schema.description;
      type = schema.type;
      isEnabled = schema.isEnabled;
      isFullDisplayName = schema.isFullDisplayName;
      ViewByOrder = schema.ViewByOrder;
      DisplayOrder = schema.DisplayOrder;
      properties = schema.properties;
    }

    /// <summary>
    /// Reads Urn, ID, Label, Description, Type, Enable, FullDisplayName, ViewByOrder and
    /// DisplayOrder as properties of the given object by name. If any of them is missing,
    /// GetProperty returns null and the following GetValue call throws.
    /// </summary>
    internal Schema(Peer peer, object schema)
    {
      this.peer = peer;

      urn = schema.GetType().GetProperty("Urn").GetValue(schema, null).ToString();
      id = schema.GetType().GetProperty("ID").GetValue(schema, null).ToString();
      name = schema.GetType().GetProperty("Label").GetValue(schema, null).ToString();
      description = schema.GetType().GetProperty("Description").GetValue(schema, null).ToString();
      // The type name is parsed case-sensitively here, unlike in the XML constructor.
      type = (SchemaType)Enum.Parse(typeof(SchemaType), schema.GetType().GetProperty("Type").GetValue(schema, null).ToString());
      isEnabled = Convert.ToBoolean(schema.GetType().GetProperty("Enable").GetValue(schema, null));
      isFullDisplayName = Convert.ToBoolean(schema.GetType().GetProperty("FullDisplayName").GetValue(schema, null));
      ViewByOrder = Convert.ToInt32(schema.GetType().GetProperty("ViewByOrder").GetValue(schema, null));
      DisplayOrder = Convert.ToInt32(schema.GetType().GetProperty("DisplayOrder").GetValue(schema, null));

      // EnumProps yields keys; each key is passed back to GetProp, and the returned object is
      // wrapped in a SchemaProperty, in enumeration order.
      IEnumerator enumer = (IEnumerator)schema.GetType().InvokeMember("EnumProps", BindingFlags.InvokeMethod, System.Type.DefaultBinder, schema, null);

      properties = new SchemaPropertyCollection();

      while (enumer.MoveNext())
      {
        properties.Add(new SchemaProperty(schema.GetType().InvokeMember("GetProp", BindingFlags.InvokeMethod, System.Type.DefaultBinder, schema, new object[] { enumer.Current })));
      }
    }

    internal Schema(Peer peer, string xml)
    {
      this.peer = peer;

      XmlDocument doc = new XmlDocument();
      doc.Load(new System.IO.StringReader(xml));

      // Rdf.
      XmlElement rdf = (XmlElement)doc["rdf:RDF"];
      // The root must be rdf:RDF with Urn, ID, label, Description and type children; if any of
      // them is missing, the indexer returns null and reading InnerText throws
      // NullReferenceException.
      urn = rdf["rdf:Urn"].InnerText;
      id = rdf["rdf:ID"].InnerText;
      name = rdf["rdfs:label"].InnerText;
      description = rdf["rdf:Description"].InnerText;
      type = (SchemaType)Enum.Parse(typeof(SchemaType), rdf["rdf:type"].InnerText, true);
      // Enable defaults to true and FullDisplayName to false when absent, and both ordering values
      // default to -1.
      isEnabled = (rdf["fs:Enable"] == null) || (Convert.ToBoolean(rdf["fs:Enable"].InnerText));
      isFullDisplayName = (rdf["fs:FullDisplayName"] == null) ? false : Convert.ToBoolean(rdf["fs:FullDisplayName"].InnerText);
      ViewByOrder = (rdf["fs:ViewByOrder"] == null) ? -1 : Convert.ToInt32(rdf["fs:ViewByOrder"].InnerText);
      DisplayOrder = (rdf["fs:DisplayOrder"] == null) ? -1 : Convert.ToInt32(rdf["fs:DisplayOrder"].InnerText);

      // GetElementsByTagName searches the whole document by qualified name, so rdf:Property
      // elements are collected at any depth.
      XmlNodeList propList = doc.GetElementsByTagName("rdf:Property");
      properties = new SchemaPropertyCollection();

      foreach (XmlNode prop in propList)
      {
        // Each property is parsed in its own try block, so a property with no rdf:ID attribute, an
        // unknown type name or an unparsable value is skipped while the rest are kept. The locals
        // id, name and type shadow the fields, so the schema's own values stay unchanged.
        try
        {
          //rdf.
          string id = prop.Attributes["rdf:ID"].InnerText;
          string name = prop["rdfs:label"].InnerText;
          SchemaPropertyType type = (SchemaPropertyType)Enum.Parse(typeof(SchemaPropertyType), prop["rdf:type"].InnerText, true);
          // A missing ReadonlyFlag means read-only, and a missing MandatoryFlag means optional.
          bool isReadOnly = (prop["fs:ReadonlyFlag"] == null) || (Convert.ToBoolean(prop["fs:ReadonlyFlag"].InnerText));
          bool isMustFill = (prop["fs:MandatoryFlag"] == null) ? false : Convert.ToBoolean(prop["fs:MandatoryFlag"].InnerText);
          int viewByOrder = (prop["fs:ViewByOrder"] == null) ? -1 : Convert.ToInt32(prop["fs:ViewByOrder"].InnerText);
          int displayOrder = (prop["fs:DisplayOrder"] == null) ? -1 : Convert.ToInt32(prop["fs:DisplayOrder"].InnerText);

          properties.Add(new SchemaProperty(id, name, isReadOnly, isMustFill, type, viewByOrder, displayOrder));
        }
        catch { }
      }
    }

    /// <summary>
    /// The urn of the schema.
    /// </summary>		
    public string Urn
    {
      get
      {
        return urn;
      }
    }

    /// <summary>
    /// The id of the schema.
    /// </summary>		
    public string Id
    {
      get
      {
        return id;
      }
    }

    /// <summary>
    /// The name of the schema.
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    /// The description of the schema.
    /// </summary>
    public string Description
    {
      get
      {
        return description;
      }
    }

    /// <summary>
    /// The type of the schema.
    /// </summary>
    public SchemaType Type
    {
      get
      {
        return type;
      }
    }

    /// <summary>
    /// Indicates whether the schema is enabled.
    /// </summary>
    public bool IsEnabled
    {
      get
      {
        return isEnabled;
      }
    }

    /// <summary>
    /// Indicates whether the schema's name shows its full path.
    /// </summary>
    public bool IsFullDisplayName
    {
      get
      {
        return isFullDisplayName;
      }
    }

    /// <summary>
    /// Gets the collection of the schema's properties.
    /// </summary>
    public SchemaPropertyCollection Properties
    {
      // Filled in the constructor; it is empty if the object exposed no properties or if every XML
      // property was skipped.
      get
      {
        return properties;
      }
    }
  }
}
