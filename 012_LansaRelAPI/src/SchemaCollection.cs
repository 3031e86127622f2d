namespace LansaRel.API
{
  using System.Reflection;
  using LansaRel.Record;

  /// <summary>
  /// Represents the schemas of a peer, each read from the peer when first asked for.
  /// </summary>
  public class SchemaCollection : Collection
  {
    private Peer peer;

    internal SchemaCollection(Peer peer)
    {
      this.peer = peer;
    }


    /// <summary>
    /// Gets a schema by its id.
    /// </summary>
    public Schema this[string id]
    {
      get
      {
        foreach (Schema s in items)
        {
          if (string.Compare(id, s.Id, true) == 0) // Case insensitive.
            return s;
        }

        Schema schema;
        try
        {
          if (peer.epeer == null)
            schema = new Schema(peer, peer.lansaRelWebReference.Schemas_GetEx(id));
          else
          {
            object schemas = peer.epeer.GetType().GetProperty("Schemas").GetValue(peer.epeer, null);
            schema = new Schema(peer, schemas.GetType().InvokeMember("Get", BindingFlags.InvokeMethod, System.Type.DefaultBinder, schemas, new object[] { id }));
          }
        }
        catch (System.Exception e)
        {
          ExceptionWrapper.HandleWebException(peer, e);
          return this[id];
        }
        items.Add(schema);
        return schema;
      }
    }
  }
}
