namespace LansaRel.API
{
  using System;
  using System.Collections;
  using System.Reflection;


  /// <summary>
  /// Represents a peer's common schema.
  /// </summary>
  public class CommonSchema : Schema
  {
    /// <summary>
    /// Set only after a full fill returns. If that fill throws, the next FindAssignedCommon call
    /// tries again.
    /// </summary>
    private bool IsCacheFilled;
    /// <summary>
    /// Maps a common property ID to its list of (schemaId, propId) DictionaryEntry pairs.
    /// </summary>
    private Hashtable assigendProperties;
    /// <summary>
    /// Reverse map from "schemaId:propId" to the common property ID. FindAssignedCommon must build
    /// its lookup key in the same format.
    /// </summary>
    private Hashtable schemaProperties;

    internal CommonSchema(Schema schema)
      : base(schema)
    {
      assigendProperties = new Hashtable();
      schemaProperties = new Hashtable();
    }

    private void SetCache(string commonPropId, ArrayList props)
    {
      assigendProperties[commonPropId] = props;
      foreach (DictionaryEntry p in props)
        schemaProperties[p.Key + ":" + p.Value] = commonPropId;
    }

    /// <summary>
    /// Gets all properties assgned from specified schemas to the common schema.
    /// </summary>
    /// <param name="commonPropId">
    /// The ID of the common property.
    /// If <strong>null</strong>, returns all assigend properties of the schema.
    /// </param>
    public ArrayList GetAssigendProperties(string commonPropId)
    {
      try
      {
        // A null or uncached ID always goes to the source; only an already cached ID is served
        // from here.
        if (commonPropId != null && assigendProperties.Contains(commonPropId))
          return (ArrayList)assigendProperties[commonPropId];

        // Call in Web Service.
        ArrayList props = new ArrayList();
        if (peer.epeer == null)
        {
          string[] propKeys;
          propKeys = peer.lansaRelWebReference.Schemas_Common_GetAssigendProperties(commonPropId);
          // In full mode each key is ';'-separated and its first segment becomes the cache key.
          // Segments without '&' fail the split and are dropped by the empty catch.
          if (commonPropId == null || commonPropId.Length == 0)
          {
            // All properties.

            foreach (string propKey in propKeys)
            {
              ArrayList sps = new ArrayList();
              foreach (string key in propKey.Split(';'))
              {
                try { sps.Add(new DictionaryEntry(key.Split('&')[0], key.Split('&')[1])); }
                catch { }
              }

              try { SetCache(propKey.Split(';')[0], sps); }
              catch { }

              props.AddRange(sps);
            }
          }
          else
          {
            // Identified properties.

            foreach (string propKey in propKeys)
            {
              try { props.Add(new DictionaryEntry(propKey.Split('&')[0], propKey.Split('&')[1])); }
              catch { }
            }

            SetCache(commonPropId, props);
          }
        }

        // Call in Event
        else
        {
          object schemas =
            peer.epeer.GetType().GetProperty("Schemas").GetValue(peer.epeer, null);
          object common =
            schemas.GetType().GetProperty("Common").GetValue(schemas, null);

          // Called by name on the event-side object, so that method must keep a single string
          // parameter.
          props = (ArrayList)common.GetType().InvokeMember(
            "GetAssigendProperties",
            BindingFlags.InvokeMethod,
            System.Type.DefaultBinder,
            common,
            new object[] { commonPropId });

          // Full mode rebuilds both maps. Pairs with no assigned common property are returned but
          // not cached.
          if (commonPropId == null || commonPropId.Length == 0)
          {
            assigendProperties.Clear();
            schemaProperties.Clear();
            foreach (DictionaryEntry p in props)
            {
              string key = (string)common.GetType().InvokeMember(
              "FindAssignedCommon",
              BindingFlags.InvokeMethod,
              System.Type.DefaultBinder,
              common,
              new object[] { p.Key, p.Value });

              if (key != null)
              {
                schemaProperties[p.Key + ":" + p.Value] = key;
                if (!assigendProperties.Contains(key))
                  assigendProperties[key] = new ArrayList();
                ((ArrayList)assigendProperties[key]).Add(p);
              }
            }
          }
          else SetCache(commonPropId, props);
        }

        return props;
      }
      catch (Exception e)
      {
        // After the handler runs, the same call is repeated from the start.
        ExceptionWrapper.HandleWebException(peer, e);
        return GetAssigendProperties(commonPropId);
      }
    }


    /// <summary>
    /// Returns the specified common property which is assigend with the identified unique schema property.
    /// <para><strong>null</strong> is returned, if not found.</para>
    /// </summary>
    /// <param name="schemaId">Id of the unique schema.</param>
    /// <param name="propId">Id of the unique schema's property.</param>
    public string FindAssignedCommon(string schemaId, string propId)
    {
      // Fill the cache first.
      if (!IsCacheFilled)
      {
        // A null ID loads every assignment into schemaProperties.
        GetAssigendProperties(null);
        IsCacheFilled = true;
      }
      return schemaProperties[schemaId + ':' + propId] as string;
    }
  }
}
