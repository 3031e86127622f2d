namespace LansaRel.API
{
  using LansaRel.Record;

  /// <summary>
  /// Represents a collection of a schema's properties.
  /// </summary>
  public class SchemaPropertyCollection : Collection
  {
    internal SchemaPropertyCollection()
    {
    }


    /// <summary>
    /// Gets a property by its id.
    /// </summary>
    public SchemaProperty this[string id]
    {
      get
      {
        foreach (SchemaProperty sp in items)
        {
          if (string.Compare(id, sp.Id, true) == 0) // Case insensitive.
            return sp;
        }

        return null;
      }
    }


    /// <summary>
    /// Appends a property to the end of the collection.
    /// </summary>
    internal int Add(SchemaProperty sp)
    {
      return items.Add(sp);
    }
  }
}
