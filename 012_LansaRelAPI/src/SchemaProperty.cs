namespace LansaRel.API
{
  using System;

  /// <summary>
  /// Represents a property of a schema.
  /// </summary>
  public class SchemaProperty
  {
    private string id;
    private string name;
    private bool isReadOnly;
    private bool isMustFill;
    private SchemaPropertyType type;
    public int ViewByOrder;
    public int DisplayOrder;

    internal SchemaProperty(object prop)
    {
      id = prop.GetType().GetProperty("ID").GetValue(prop, null).ToString();
      name = Convert.ToString(prop.GetType().GetField("Label").GetValue(prop));
      isReadOnly = Convert.ToBoolean(prop.GetType().GetField("IsReadonly").GetValue(prop));
      isMustFill = Convert.ToBoolean(prop.GetType().GetField("IsMandatory").GetValue(prop));
      type = (SchemaPropertyType)Enum.Parse(typeof(SchemaPropertyType), prop.GetType().GetField("Type").GetValue(prop).ToString());
      ViewByOrder = Convert.ToInt32(prop.GetType().GetField("ViewByOrder").GetValue(prop));
      DisplayOrder = Convert.ToInt32(prop.GetType().GetField("DisplayOrder").GetValue(prop));
    }

    internal SchemaProperty(string id, string name, bool isReadOnly, bool isMustFill, SchemaPropertyType type, int viewByOrder, int displayOrder)
    {
      this.id = id;
      this.name = name;
      this.isReadOnly = isReadOnly;
      this.isMustFill = isMustFill;
      this.type = type;
      ViewByOrder = viewByOrder;
      DisplayOrder = displayOrder;
    }

    /// <summary>
    /// The id of the property.
    /// </summary>
    public string Id
    {
      get
      {
        return id;
      }
    }

    /// <summary>
    /// The name of the property.
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    /// Indicates whether the property is read-only.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return isReadOnly;
      }
    }

    /// <summary>
    /// Indicates whether the property must be filled.
    /// </summary>
    public bool IsMustFill
    {
      get
      {
        return isMustFill;
      }
    }

    /// <summary>
    /// The value type of the property.
    /// </summary>
    public SchemaPropertyType Type
    {
      get
      {
        return type;
      }
    }
  }
}
