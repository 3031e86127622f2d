using System;
using LansaRel.Win32;
using System.Data;
using LansaRel.FileStorage.Setting;

namespace LansaRel.Core
{
	/// <summary>
	/// Wraps the space's Document and caches its permission and audit summaries. The caches are
	/// updated only by Refresh and by the setters below.
	/// </summary>
	public class Space
	{
        private Peer peer;
        private int spaceDocID;
        private Document doc;
        
        private int allowed;
		/// <summary>
		/// if allowed full control, eSpacePrivilege.FullControl; 
		/// if allowed list, eSpacePrivilege.ListOnly; 
		/// else eSpacePrivilege.NULL
		/// </summary>
		internal int Allowed
		{
			get
			{
				return allowed;
			}
		}

		private int disAllowed;
		/// <summary>
		/// if denied all, eSpacePrivilege.NoAccess; 
		/// if denied list, eSpacePrivilege.ListOnly; 
		/// else eSpacePrivilege.NULL;
		/// </summary>
		internal int DisAllowed
		{
			get
			{
				return disAllowed;
			}
		}

		private int auditSuccess;
		/// <summary>
		/// if audit successfully on read,write,delete,execute, eSpaceAduit.Everything
		/// if audit successfully on write,delete,execute, eSpaceAduit.Changes
		/// else eSpaceAduit.NULL
		/// </summary>
		internal int AuditSuccess
		{
			get
			{
				return auditSuccess;
			}
		}

		private int auditFailure;
		/// <summary>
		/// if audit failure on read,write,delete,execute, eSpaceAduit.Everything
		/// if audit failure on write,delete,execute, eSpaceAduit.Changes
		///  else eSpaceAduit.NULL
		/// </summary>
		internal int AuditFailure
		{
			get
			{
				return auditFailure;
			}
		}

		internal Space(Peer peer, int spaceID)
		{
			this.peer = peer;
			this.spaceDocID = spaceID;

			Refresh();
		}

		/// <summary>
		/// Any failure is swallowed. On a failed first load doc stays null, so every later call
		/// that uses doc throws.
		/// </summary>
		internal void Refresh()
		{
			try
			{
				this.doc = peer.Documents.Get(spaceDocID);
				this.allowed = this.doc.Allowed;
				this.disAllowed = this.doc.DisAllowed;
				this.auditSuccess = this.doc.AuditSuccess;
				this.auditFailure = this.doc.AuditFailure;
			}
			catch{}
		}

		// --- Public Methods ----------------------------------------

		public Enumerator EnumPermissions()
		{
            return doc.EnumPermissions();
		}

		public void GetPermission(string actorID, ref int allowed, ref int disAllowed)
		{
			doc.GetPermission(actorID, ref allowed, ref disAllowed);
		}

		internal void GetPermission(Actor actor, ref int allowed, ref int disAllowed)
		{
			doc.Get_Permission(actor, ref allowed, ref disAllowed);
		}

		/// <summary>
		/// The cached summaries are re-read from doc after the change, so they reflect the combined
		/// result rather than the values passed in.
		/// </summary>
		public void SetPermission(string actorID, int allowed, int disAllowed)
		{
            doc.SetPermission(actorID, allowed, disAllowed);
            this.allowed = doc.Allowed;
            this.disAllowed = doc.DisAllowed;
            peer.EventServer.OnSpaceSecurityChanged(spaceDocID, null);
		}

		public Enumerator EnumAudits()
		{
			return doc.EnumAudits ();
		}

		public void GetAudit(string actorID, ref int success, ref int fail)
		{
			doc.GetAudit(actorID, ref success, ref fail);
		}

		public void SetAudit(string actorID, int success, int fail)
		{
			doc.SetAudit(actorID, success, fail);
			auditSuccess = doc.AuditSuccess;
			auditFailure = doc.AuditFailure;

            peer.EventServer.OnSpaceSecurityChanged(spaceDocID, null);
		}

		public void SetPropertyValue(LansaRel.Rdf.RDF importRdf)
		{			
			try
			{
				// The privilege check runs before the remote branch. A remote call returns early,
				// so it never reaches the HandleSuccess logging below.
				peer.Actor.CheckPrivilege(ePrivilege.ManageGhostFolders);

				if (peer.IsRemote)
				{
					Web_SetPropertyValue(importRdf);
					return;
				}

				foreach (DataRow row in importRdf.DataTable.Rows)
				{
					// Column 0 is skipped, and column j is paired with Predicates[j]. Null and
					// empty values add no statement.
					for (int j=1; j < row.Table.Columns.Count; j++)
					{
						if (row.IsNull(j))
							continue;

						string predicate = importRdf.Predicates[j].ToString();
						string value = row[j].ToString();

						if (value.Length != 0)
						{
							peer.RdfDB.InsertStatement (spaceDocID, predicate, null, value);
						}
					}
				}
			}
			catch (Exception e)
			{
				doc.HandleFail(eAction.Set, null, null, eAudit.Modify, e, new string[]{RC.Descriptions.ImportMetadata});
			}

			// HandleSuccess follows the catch block, so it also runs after HandleFail unless
			// HandleFail throws.
			doc.HandleSuccess(eAction.Set, null, null, eAudit.Modify, new string[]{RC.Descriptions.ImportMetadata});
		}

		public void Web_SetPropertyValue (LansaRel.Rdf.RDF importRdf)
		{
			try
			{
				peer.lansarelService.Space__SetPropertyValue(importRdf.Xml);
			}
			catch (Exception e)
			{
				// After HandleWebException the call retries by recursion with no limit, so the
				// retries end only when the service call succeeds or the handler throws.
				ExceptionWrapper.HandleWebException(peer, e);
				Web_SetPropertyValue(importRdf);
			}
		}

		/// <summary>
		/// If modify existing publish document, the schema, propID, 
		///  and value should be the same the those in exisitng pub doc.
		/// </summary>
		/// <param name="schemaID">Schema Name</param>
		/// <param name="propID">Schema PropertyID</param>
		public void SetPropertyValue(string schemaID, string propID, string propValue)
		{
			SetPropertyValue(schemaID, propID, null, propValue);
		}

		/// <summary>
		/// If modify existing publish document, the schema, propID, 
		///  and value should be the same the those in exisitng pub doc.
		/// </summary>
		/// <param name="schemaID">Schema Name</param>
		/// <param name="propID">Schema PropertyID</param>
		public void SetPropertyValue(string schemaID, string propID, string oldValue, string newValue)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageGhostFolders);

				Schema schema = peer.Schemas.Get(schemaID);
				Schema.PropSpec propSpec = schema.GetProp(propID);

				// Validation happens before the remote branch, so the service receives the value
				// as returned by ValidateValue.
				newValue = propSpec.ValidateValue(newValue);

                if (peer.IsRemote)
                {
                    Web_SetPropertyValue(schemaID, propID, oldValue, newValue);
                    return;
                }

                // The predicate is the schema Urn with the property ID appended directly, with no
                // separator. A null oldValue comes from the three-argument overload.
                peer.RdfDB.InsertStatement(spaceDocID, schema.Urn + propID, oldValue, newValue);
			}
			catch (Exception e)
			{
				doc.HandleFail(eAction.Set, null, null, eAudit.Modify, e, new string[]{RC.Descriptions.SetPropertyValue, schemaID, propID, newValue});
			}

			doc.HandleSuccess(eAction.Set, null, null, eAudit.Modify, new string[]{RC.Descriptions.SetPropertyValue, schemaID, propID, newValue});
		}

		public void Web_SetPropertyValue(string schemaID, string propID, string oldValue, string newValue)
		{
			try
			{
				peer.lansarelService.Space_SetPropertyValue(schemaID, propID, Core.LansaRelService.LansaRel.StringGetBytes(oldValue), Core.LansaRelService.LansaRel.StringGetBytes(newValue));
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(peer, e);
				Web_SetPropertyValue(schemaID, propID, oldValue, newValue);
			}
		}
	}
}
