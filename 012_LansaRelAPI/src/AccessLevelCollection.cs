namespace LansaRel.API
{
  using LansaRel.Record;

  /// <summary>
  /// Represents a collection of access levels.
  /// </summary>
  public class AccessLevelCollection : Collection
  {
    internal AccessLevelCollection()
    {
    }


    /// <summary>
    /// Gets an access level by level ranking.
    /// </summary>
    public AccessLevel this[int level]
    {
      // Returns the first item with this level, or null when none matches. Among duplicate levels
      // only the earliest added is ever returned.
      get
      {
        foreach (AccessLevel al in items)
        {
          if (level == al.Level)
            return al;
        }

        return null;
      }
    }


    /// <summary>
    /// Gets an access level by level name.
    /// </summary>
    public AccessLevel this[string name]
    {
      // Matches ignoring case, so "Admin" finds "ADMIN". The first match wins, and null is
      // returned when none matches.
      get
      {
        foreach (AccessLevel al in items)
        {
          if (string.Compare(name, al.Name, true) == 0) // Case insensitive.
            return al;
        }

        return null;
      }
    }


    /// <summary>
    /// Appends an access level to the end of the collection.
    /// </summary>
    internal int Add(AccessLevel al)
    {
      return items.Add(al);
    }
  }
}
