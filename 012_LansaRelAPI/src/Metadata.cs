/*
 * Reads and writes document metadata for a Peer. Each public operation checks peer.epeer: when it
 * is null the call goes to the web reference, and otherwise the same operation is invoked by
 * reflection on the embedded peer objects. On the web path, search results arrive as RDF XML and
 * getRdfDataTable turns them into a DataTable. When a call fails,
 * ExceptionWrapper.HandleWebException receives the exception and the same operation is called
 * again.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Xml;

namespace LansaRel.API
{
	using LansaRel.API.LansaRelService;

	public class Metadata
	{
		Peer peer;

		internal Metadata (Peer peer)
		{
			this.peer = peer;
		}

		/// <summary>
		/// Takes the part after the first '#', otherwise the part after the last '/', otherwise the
		/// whole string; for example, "ns/schema#Title" gives "Title" and "a/b/c" gives "c".
		/// </summary>
		internal static string GetResourceName (string url)
		{
			if (url.IndexOf('#') != -1) {
				return url.Split ('#')[1];
			}
			int pos;
			if ((pos = url.LastIndexOf ('/')) != -1) {
				return url.Substring (pos + 1, url.Length - (pos + 1));
			}
			return url;
		}

		/// <summary>
		/// Builds one row per rdf:Description element; a property column is added the first time
		/// its name appears, so rows lacking that property keep an empty cell.
		/// </summary>
		internal static DataTable getRdfDataTable(string xml)
		{
			DataTable dt = new DataTable ();
			dt.Columns.Add("",typeof(int));
			XmlDocument doc = new XmlDocument ();
			doc.Load (new StringReader (xml));
			foreach (XmlNode node in doc.GetElementsByTagName ("rdf:Description"))
			{
				DataRow dr;
				try { 
					dr = dt.NewRow ();
					// If any step for a description throws, such as a missing rdf:about attribute,
					// the empty catch drops that row and the loop moves on.
					dr[0] = node.Attributes["rdf:about"].InnerText;
					foreach (XmlNode child in node.ChildNodes)
					{
						// The column name is the namespace URI joined directly to the local name,
						// so the same local name in two namespaces gives two separate columns.
						string s= child.NamespaceURI + child.LocalName;
						if (!dt.Columns.Contains (s))
						{
							dt.Columns.Add (s);
						}
						dr[s] = child.InnerText;
					}
					dt.Rows.Add (dr);
				} catch {}
			}
			return dt;
		}

		/// <summary>
		/// Performs a Metadata Query.
		/// </summary>
		/// <param name="rdql">RDQL</param>
		/// <param name="contains">Contains will make the query to match with every metadata value</param>
		public DataTable Search (string rdql, string contains)
		{
			DataTable table;
			try {
				if (peer.epeer == null) {
					string rdf = peer.lansaRelWebReference.Documents_Search (LansaRel.StringGetBytes(rdql), LansaRel.StringGetBytes(contains));
					table = getRdfDataTable (rdf);
				} else {
					// The embedded result is an object whose DataTable property is read by
					// reflection, so no RDF parsing happens on this path.
					object data = peer.edocuments.GetType().InvokeMember ("Search", BindingFlags.InvokeMethod, System.Type.DefaultBinder, peer.edocuments, new object[] {rdql, contains});
					table = (DataTable) data.GetType().GetProperty ("DataTable").GetValue (data, null);
				}
			} catch (Exception e) {
				// HandleWebException runs first, and then the identical search is repeated through
				// recursion.
				ExceptionWrapper.HandleWebException (peer, e);
				table = Search (rdql, contains);
			}
			return table;
		}

		/// <summary>
		/// Performs a Metadata Query.
		/// </summary>
		/// <param name="rdql">RDQL</param>
		/// <param name="contains">Contains will make the query to match with every metadata value</param>
		public DataTable Search (RDQL rdql, string contains)
		{
			// The caller's RDQL object is changed in place: unless the caller already filters on
			// Deleted and ExpiryDate, these defaults are added.
			if (rdql.WhereStatements ["EDMS", "Deleted"] == null) {
				rdql.WhereStatements.Add ("EDMS", "Deleted", RDQL.Operation.Equal, "0");
			}
			if (rdql.WhereStatements ["EDMS", "ExpiryDate"] == null) {
				// "Now" is written as a Windows file time (100-nanosecond ticks), so it can be
				// compared with ExpiryDate values in that unit.
				rdql.WhereStatements.Add ("EDMS", "ExpiryDate", RDQL.Operation.GraterThan, DateTime.Now.ToFileTime().ToString());
			}
			// This exclusion is added on every call, even when the caller set its own ExpiryDate
			// filter.
			rdql.WhereStatements.Add ("EDMS", "ExpiryDate", RDQL.Operation.NotEqual, "9000000000000000000");
			return Search (rdql.Query, contains);
		}

		/// <summary>
		/// Adds a metadata
		/// </summary>
		/// <param name="schemaId">Schema Id</param>
		/// <param name="propertyId">Property Id</param>
		/// <param name="value">New value</param>
		public Statement Add(string schemaId, string propertyId, string value)
		{
			return Add (new Statement (schemaId, propertyId, value));
		}

		/// <summary>
		/// Adds a metadata
		/// </summary>
		/// <param name="statement">Statement</param>
		public Statement Add (Statement statement)
		{
			try {
				if (peer.epeer == null) {
					// The old value is passed as null, which makes this a plain add; Set passes
					// OldValue in that position instead.
					peer.lansaRelWebReference.Space_SetPropertyValue (statement.SchemaId, statement.PropertyId, null, LansaRel.StringGetBytes(statement.Value));
				} else {
					object space = peer.epeer.GetType().GetProperty ("DocumentSpace").GetValue (peer.epeer, null);
					space.GetType().InvokeMember ("SetPropertyValue", BindingFlags.InvokeMethod, System.Type.DefaultBinder, space, new string[] {statement.SchemaId, statement.PropertyId, null, statement.Value});
				}
			} catch (Exception e) {
				ExceptionWrapper.HandleWebException (peer, e);
				return Add (statement);
			}
			return statement;
		}

		/// <summary>
		/// Adds a serie of metadatas
		/// </summary>
		/// <param name="statements">Statements</param>
		public StatementCollection Add (StatementCollection statements)
		{
			try {
				if (peer.epeer == null) {
					// The web path sends the whole collection, serialized, in a single call.
					peer.lansaRelWebReference.Space__SetPropertyValue (statements.Serialize());
				} else {
					// The embedded path first gathers every statement into one new RDF document
					// and then makes a single SetPropertyValue call.
					object document = peer.GetNewRdf();
					foreach (Statement statement in statements) {
						// The property key is the schema's Urn followed by the property id, and
						// every statement goes on subject index 0.
						document.GetType().InvokeMember ("SetStatement", BindingFlags.InvokeMethod, System.Type.DefaultBinder, document, new object[] {0, peer.Schemas[statement.SchemaId].Urn + statement.PropertyId, statement.Value});
					}
					object space = peer.epeer.GetType().GetProperty ("DocumentSpace").GetValue (peer.epeer, null);
					space.GetType().InvokeMember ("SetPropertyValue", BindingFlags.InvokeMethod, System.Type.DefaultBinder, space, new object[] {document});
				}
			} catch (Exception e) {
				ExceptionWrapper.HandleWebException (peer, e);
				return Add (statements);
			}
			return statements;
		}

		/// <summary>
		/// Gets metadatas
		/// </summary>
		/// <param name="schemaId">Schema Id</param>
		/// <param name="propertyId">Property Id</param>
		public StatementCollection Get(string schemaId, string propertyId)
		{
			try {
				RDQL rdql = new RDQL (peer);
				rdql.SelectStatements.Add (schemaId, propertyId, RDQL.SelectStatementType.Distinct);
				// Column 1 of the result table is read as each value, because column 0 holds the
				// rdf:about subject.
				DataTable table = Search (rdql.Query, null);
				StatementCollection statements = new StatementCollection (table.Rows.Count); 
				foreach (DataRow row in table.Rows) {
					statements.Add (new Statement (schemaId, propertyId, Convert.ToString(row[1])));
				}
				return statements;
			} catch (Exception e) {
				// Unlike the other operations, Get does not retry; it wraps any failure in a
				// LansaRelException.
				throw new LansaRelException (e);
			}
		}

		/// <summary>
		/// Sets a metadata
		/// </summary>
		/// <param name="statement">Statement</param>
		public Statement Set(Statement statement)
		{
			try {
				// Unchanged statements cause no remote call.
				if (statement.Changed) {
					if (peer.epeer == null) {
						// Both the old value and the new value are sent, so the service can tell
						// which existing value to replace.
						peer.lansaRelWebReference.Space_SetPropertyValue (statement.SchemaId, statement.PropertyId, LansaRel.StringGetBytes(statement.OldValue),LansaRel.StringGetBytes(statement.Value));
					} else {
						object space = peer.epeer.GetType().GetProperty ("DocumentSpace").GetValue (peer.epeer, null);
						space.GetType().InvokeMember ("SetPropertyValue", BindingFlags.InvokeMethod, System.Type.DefaultBinder, space, new string[] {statement.SchemaId, statement.PropertyId, statement.OldValue, statement.Value});
					}
					statement.Value = statement.Value;
				}
			} catch (Exception e) {
				ExceptionWrapper.HandleWebException (peer, e);
				return Set (statement);
			}
			return statement;
		}

		/// <summary>
		/// Sets a serie of metadatas
		/// </summary>
		/// <param name="statements">Statements</param>
		public StatementCollection Set(StatementCollection statements)
		{
			// Each statement is sent as its own Set call, so unchanged statements are skipped one
			// at a time.
			foreach (Statement statement in statements) {
				Set (statement);
			}
			return statements;
		}
	}
}
