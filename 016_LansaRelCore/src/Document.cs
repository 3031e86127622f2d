/*
 * Models one stored document and the operations on it: adding or checking in content, checkout and
 * status changes, finalizing, collapsing and restoring versions, deletion, permissions, auditing,
 * metadata writes, workspace open and return, and collaboration between peers. Almost every public
 * operation first tests peer.IsRemote. A remote peer gets the call through a matching Web_ method
 * on the peer's service; a local peer works against the database, the RDF store, the activity log
 * and the event server directly. The local pattern is fixed: check a privilege or permission, run
 * SQL, usually inside a DBCommand transaction, then commit or roll back. After that it calls
 * HandleFail, which always throws, or HandleSuccess, which logs and audits. Properties such as
 * Status, LastVersion and VersionCount load lazily from metadata into fields that use sentinel
 * values, and private setters push changes to the RDF store and the event server.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections;
using System.Text;

using LansaRel.Rdf;
using LansaRel.FileStorage;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Security;

namespace LansaRel.Core
{
	/// <summary>
	/// Every constructor chains to the private Document(Peer) constructor. Instances come from the
	/// add constructor, the load-by-ID constructor or the XML-deserializing constructor.
	/// </summary>
	public class Document
	{
		/// <summary>
		/// The owning peer decides between the local and the remote path. It also supplies the
		/// connection string, the current actor, the RDF store, the activity log and the event
		/// server used throughout.
		/// </summary>
		private Peer peer;
		public Peer Peer { get { return peer; } }

		/// <summary>
		/// Permanent documents get positive IDs from FindMaxID and temporary ones get negative IDs
		/// from FindMinID. ID 0 is treated as the root document space by the load constructor,
		/// DeSerialize and Serialize.
		/// </summary>
		private int id;
		public int ID { get { return id; } }

		/// <summary>
		/// Holds the ePermission bit mask granted to the current actor. It is the OR of every
		/// matching row loaded by InitPermission, and it is also set directly at creation, by
		/// SetPermission for all users, and by DeSerialize.
		/// </summary>
		private int allowed;
		public int Allowed { get { return allowed; } }

		/// <summary>
		/// Holds the denied ePermission bits for the current actor. CheckPermission clears them
		/// from the effective mask last, so a deny here overrides any allow.
		/// </summary>
		private int disAllowed;
		public int DisAllowed { get { return disAllowed; } }

		/// <summary>
		/// Holds the audit masks for success and failure. CheckAudit ORs them with the document
		/// space's masks when inheritAudit is set.
		/// </summary>
		private int auditSuccess;
		public int AuditSuccess { get { return auditSuccess; } }

		private int auditFailure;
		public int AuditFailure { get { return auditFailure; } }

		/// <summary>
		/// Holds the owner's actor or group ID. In CheckPermission, the owner, or a member of the
		/// owner group, keeps ReadPermissions and ChangePermissions even without those bits set.
		/// </summary>
		private string ownerACRID;
		public string Owner { get { return ownerACRID; } }

		private bool inheritPermission;
		/// <summary>
		/// The setter does not assign the field directly. SetInheritPermission first checks
		/// ChangePermissions, writes the Document row and logs, and only then changes the cached
		/// value.
		/// </summary>
		public bool InheritPermission { get { return inheritPermission; } set { SetInheritPermission(value); } }

		private bool inheritAudit;
		public bool InheritAudit { get { return inheritAudit; } set { SetInheritAudit(value); } }

		//Metadata
		private Metadata metadata;
		/// <summary>
		/// Assigning a new Metadata only replaces the in-memory object. Nothing is persisted until
		/// WriteMetadata runs.
		/// </summary>
		public Metadata Metadata { get { return metadata; } set { metadata = value; } }

		/// <summary>
		/// Collects one line per SetPropertyValue call. The public WriteMetadata logs the text as a
		/// ChangeClassification success and then resets it to null.
		/// </summary>
		private string classificationChangeDescription;
		
		private string name;
		/// <summary>
		/// Name is cached after the first read from the File/Name property. If both the cache and
		/// metadata are null it returns null, and any failure while reading is wrapped in a
		/// LansaRelException.
		/// </summary>
		public string Name
		{
			get
			{
				try
				{
					if (name == null && metadata != null)
						name = metadata.GetPropertyValue("File", "Name");
					
					return name;
				}
				catch(Exception ex)
				{
					throw new LansaRelException(RC.Messages.IsNot.NameExist, ex);
				}
			}
		}

		private string extension;
		/// <summary>
		/// Extension falls back to an empty string on any read failure, including when metadata is
		/// null. The fallback is cached like a real value.
		/// </summary>
		public string Extension 
		{ 
			get 
			{
				if (extension == null)
				{
					try
					{
						extension = metadata.GetPropertyValue("File", "Extension");
					}
					catch
					{
						extension = "";
					}
				}
				return extension;
			}
		}

		/// <summary>
		/// The value -1 marks Size as not yet loaded. A read failure caches 0, and CheckIn resets
		/// the field to -1 so the next read takes the size from the new version's metadata.
		/// </summary>
		private long size = -1;
		public long Size
		{
			get
			{
				if (size == -1)
				{
					try
					{
						size = Convert.ToInt64(metadata.GetPropertyValue("File", "Size"));
					}
					catch
					{
						size = 0;
					}
				}
				return size;
			}
		}

		/// <summary>
		/// The value -1 marks AccessLevel as not loaded, and a read failure caches 0. The setter
		/// goes through SetAccessLevel, which refuses any level above the caller's own.
		/// </summary>
		private int accessLevel = -1;
		public int AccessLevel 
		{ 
			get 
			{
				if (accessLevel == -1)
				{
					try
					{
						accessLevel = Convert.ToInt32(this.metadata.GetPropertyValue("EDMS", "AccessLevel"));
					}
					catch
					{
						accessLevel = 0; //Worst case
					}
				}
				return accessLevel;
			}
			set { SetAccessLevel(value);}
		}

		/// <summary>
		/// The value -1 marks Status as not loaded. CheckOut and both ReturnInitiated methods reset
		/// it to -1 to force a re-read from metadata before they decide anything.
		/// </summary>
		private int istatus = -1;
		public eDocumentStatus Status 
		{ 
			get 
			{
				if (istatus == -1)
				{
					try
					{
						istatus = Convert.ToInt32(this.metadata.GetPropertyValue("EDMS", "Status"));
					}
					catch
					{
						istatus = 0;
					}
				}
				return (eDocumentStatus) istatus;
			}
		}

		/// <summary>
		/// On a local peer, the setter writes the RDF statement and raises the status-changed event
		/// while istatus still holds the old value, so the event carries old and new status. A
		/// remote peer only updates the cache.
		/// </summary>
		private eDocumentStatus newStatus
		{
			set
			{
				if (peer.IsRemote == false)
				{
					peer.RdfDB.SetStatement(this.id, "http://www.lansarel.com/schemas/EDMS#Status", ((int) value).ToString());
					peer.EventServer.OnDocumentStatusChanged(this.id, this.istatus, (int) value, LastVersion, peer.Actor.FullName, null);
				}
				this.istatus = (int) value;
			}
		}
		/// <summary>
		/// Derives the status from the version string alone. For example, LastVersion "002.000"
		/// contains ".000" and gives Finalized, while "001.003" gives CheckedIn.
		/// </summary>
		private void UpdateStatus()
		{
			if (this.LastVersion.IndexOf(".000") == -1)
				newStatus = eDocumentStatus.CheckedIn;
			else
				newStatus = eDocumentStatus.Finalized;
		}

		/// <summary>
		/// The value -1 marks Deleted as not loaded, and a read failure caches eDelete.NULL,
		/// meaning not deleted.
		/// </summary>
		private int ideleted = -1;
		public eDelete Deleted 
		{ 
			get 
			{
				if (ideleted == -1)
				{
					try
					{
						ideleted = Convert.ToInt32(this.metadata.GetPropertyValue("EDMS", "Deleted"));
					}
					catch
					{
						ideleted = (int) eDelete.NULL;
					}
				}
				return (eDelete) ideleted;
			}
		}
		/// <summary>
		/// The deleted-changed event carries the current access level inside a small ReservedData
		/// XML fragment. The cache is updated after the event, so the event sees the old value in
		/// ideleted.
		/// </summary>
		private eDelete newDeleted
		{
			set
			{
				if (peer.IsRemote == false)
					peer.EventServer.OnDocumentDeletedChanged(this.id, ideleted, (int) value, string.Format("<ReservedData><AccessLevel>{0}</AccessLevel></ReservedData>", this.AccessLevel));
				ideleted = (int) value;
			}
		}

		/// <summary>
		/// The value -1 marks VersionCount as not loaded. A read failure caches 1, so a document
		/// always reports at least one version.
		/// </summary>
		private int versionCount = -1;
		public int VersionCount 
		{ 
			get 
			{
				if (versionCount == -1)
				{
					try
					{
						versionCount = Convert.ToInt32(this.metadata.GetPropertyValue("EDMS", "VersionCount"));
					}
					catch
					{
						versionCount = 1;
					}
				}
				return versionCount;
			}
		}
		/// <summary>
		/// Updates the cache first, keeping the old count for the event. On a local peer it also
		/// writes the count and the LastEditedBy actor name to the RDF store.
		/// </summary>
		private void newVersionCount(int count, string actorName) 
		{
			int oldCount = versionCount;
			versionCount = count;
			if (peer.IsRemote == false)
			{
				peer.RdfDB.SetStatement(this.id, "http://www.lansarel.com/schemas/EDMS#VersionCount", versionCount.ToString());
				peer.RdfDB.SetStatement(this.id, "http://www.lansarel.com/schemas/EDMS#LastEditedBy", actorName);
				peer.EventServer.OnDocumentVersionCountChanged(this.id, oldCount, versionCount, LastVersion, actorName, null);
			}
		}

		/// <summary>
		/// Versions are padded text, and Collaps and Restore compare them as SQL strings. A read
		/// failure falls back to "000.001".
		/// </summary>
		private string lastversion;
		public string LastVersion 
		{ 
			get 
			{
				if (lastversion == null)
				{
					try
					{
						lastversion = this.metadata.GetPropertyValue("EDMS", "LastVersion");
					}
					catch
					{
						lastversion = "000.001";
					}
				}
				return lastversion;
			}
		}
		/// <summary>
		/// Writes the new last version to the RDF store only on a local peer; the cached value is
		/// updated in either case.
		/// </summary>
		private string newLastVersion
		{
			set
			{
				if (peer.IsRemote == false)
					peer.RdfDB.SetStatement(this.id, "http://www.lansarel.com/schemas/EDMS#LastVersion", value);
				this.lastversion = value;
			}
		}

		/// <summary>
		/// DateTime.MinValue marks ExpiryDate as not loaded. The stored value is a Windows file
		/// time; if it is missing or invalid, the cache becomes MaxValue, which the rest of the
		/// class treats as no expiry.
		/// </summary>
		private DateTime expiryDate = DateTime.MinValue;
		public DateTime ExpiryDate
		{
			get
			{
				if (expiryDate == DateTime.MinValue)
				{
					try
					{
						expiryDate = DateTime.FromFileTime(Convert.ToInt64(this.metadata.GetPropertyValue("EDMS", "ExpiryDate")));
					}
					catch
					{
						expiryDate = DateTime.MaxValue;
					}
				}
				return expiryDate;
			}
			set { SetExpiryDate(value);}
		}

		/// <summary>
		/// Compares against local time. With the MaxValue fallback, a document without an expiry
		/// date is never expired.
		/// </summary>
		public bool Expired
		{
			get
			{
				return ExpiryDate < DateTime.Now;
			}
		}

		/// <summary>
		/// Only the stored value 1 makes IsTemplate true; any other number or a read failure counts
		/// as not a template. The public WriteMetadata resets itemplate to -1 so the next read sees
		/// the saved value.
		/// </summary>
		private int itemplate = -1;
		public bool IsTemplate
		{
			get
			{
				if (itemplate == -1)
				{
					try
					{
						itemplate = Convert.ToInt32(this.metadata.GetPropertyValue("EDMS", "Template"));
					}
					catch
					{
						itemplate = 0;
					}
				}
				return itemplate == 1;
			}
		}

		/// <summary>
		/// Builds the workspace path without inserting a separator after LocalWorkspace, so that
		/// value must already end with one. For example, LocalWorkspace "C:\ws\", id 12, actId 40
		/// and Name "a.doc" give "C:\ws\12\40\a.doc".
		/// </summary>
		public string GetLocalPath(int actId)
		{
			return peer.Actor.LocalWorkspace + id + '\\' + actId + '\\' + this.Name;
		}

		/// <summary>
		/// Doubles single quotes for embedding in SQL string literals: "it's" becomes "it''s". Null
		/// is passed through unchanged.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>

		///  Const.

		/// </summary>

		/// <param name="peer"></param>

		private Document(Peer peer)
		{
			// Stores only the peer; every other field keeps its sentinel until a public
			// constructor or a lazy property fills it.
			this.peer = peer;
		}

		/// <summary>

		///  Check-In or Add (temporary/permanent)

		/// </summary>

		/// <param name="peer"></param>

		/// <param name="stream"></param>

		/// <param name="name"></param>

		/// <param name="businessRDF"></param>

		/// <param name="isTemp"></param>

		internal Document(Peer peer, Stream stream, string name, RDF businessRDF, bool isTemp, eAddDocumentOption addOption) : this(peer)
		{
			// Adds new content as a document, either permanent or temporary. The steps are:
			// allocate an ID under a named mutex, write the first version's file, derive metadata
			// from it, insert the Document row, grant the creator full access, and write metadata
			// and the CheckIn activity in one transaction. Any failure rolls back and removes the
			// written file.
			Version v = null;
			DBCommand cmd = null;
			SecurityDescriptor securityDescriptor = new SecurityDescriptor();
			// A DACL-bearing descriptor is used for the mutex, so processes in other sessions can
			// open the same Global mutex.
			securityDescriptor.SetNullDacl(false);
			SecurityAttributes securityAttributes = new SecurityAttributes();
			securityAttributes.SecurityDescriptor = securityDescriptor;
			securityAttributes.InheridHandles = true;
			// Reading MAX or MIN and then inserting must not interleave across processes, so ID
			// allocation is serialized by a machine-wide named mutex. Temporary and permanent adds
			// use different names, so they only wait for adds of the same kind.
			IntPtr mutex = API.CreateMutex(securityAttributes, false, @"Global\" + (isTemp ? "-": "") + "Document");

			try
			{
				this.name = name;
				// Waits without a timeout. The finally block releases the mutex whether the add
				// succeeds or fails.
				API.WaitForSingleObject(mutex, -1);
				// Temporary documents skip the Author privilege check; only permanent adds require
				// it.
				if (!isTemp)
					peer.Actor.CheckPrivilege(ePrivilege.Author);
				
				ownerACRID = peer.Actor.ID;
				if (isTemp)
					id = FindMinID();
				else
					id = FindMaxID();

				cmd = new DBCommand(peer.Config.OleDBConnectionString);
				cmd.BeginTransaction();
				// Creating the version fixes its number before the content is written, so
				// lastversion is cached from it early.
				v = new Version(cmd, this, eVersion.New);
				lastversion = v.DocumentVersion;
				v.File.Write(stream);
				// Metadata is extracted from the file just written, so it reflects the actual
				// content rather than the caller's data.
				metadata = v.GetInfo();
				// The duplicate check runs for permanent EMail documents unless both
				// AllowDuplicateDocument is on and IgnoreCheckExistence is passed. A match on
				// MESSAGE_ID throws DocumentAlreadyExistException when duplicates are allowed, so
				// the caller can retry with the flag, and a plain DocumentException otherwise.
				if (isTemp == false && metadata.AppSchemaID == "EMail")
				{
					if (Environment.AllowDuplicateDocument == false || (addOption & eAddDocumentOption.IgnoreCheckExistence) == 0)
					{
						string property = "http://www.lansarel.com/schemas/EMail#MESSAGE_ID";
						string objVal = metadata.GetObject(id, property);
						if (objVal != null && objVal.Length > 0 && this.peer.RdfDB.GetSubject(property, objVal) > 0)
						{
							if (Environment.AllowDuplicateDocument)
								throw new DocumentAlreadyExistException(this, string.Format(RC.Messages.Already.Exist, this.Name));
							else
								throw new DocumentException(this, string.Format(RC.Messages.Already.Exist, this.Name));
						}
					}
				}

				// A new document starts at the creator's own access level. SetAccessLevel can
				// change it later, but never above the caller's level.
				metadata.SetStatement(id, "http://www.lansarel.com/schemas/EDMS#AccessLevel", peer.Actor.AccessLevel.ToString());
				// Caller-supplied business metadata is merged only for permanent documents;
				// temporary documents keep only what was read from the file.
				if (isTemp == false)
					metadata.Merge(businessRDF);
				
				if ((addOption & eAddDocumentOption.WipeMetadata) != 0)
					metadata.WipeAppProps();

				// EDMS and auto-number properties are initialized after any wipe, so WipeMetadata
				// does not remove them.
				metadata.InitEDMSProperties();
				metadata.InitAutoNumberProperties(cmd);
				if (isTemp)
					metadata.SetStatement(id, "http://www.lansarel.com/schemas/EDMS#Deleted", "3");
				// Creation and last-access time share one file-time value, so both read exactly
				// the same.
				string value = DateTime.Now.ToFileTime().ToString();
				metadata.SetStatement(id, "http://www.lansarel.com/schemas/File#CreationTime", value);
				metadata.SetStatement(id, "http://www.lansarel.com/schemas/File#LastAccessTime", value);
				// A document added under the special name ~~~ gets this fixed ExpiryDate value.
				// WriteMetadata also skips pushing application properties into the file for that
				// name.
				if (name == "~~~")
					metadata.SetStatement(id, "http://www.lansarel.com/schemas/EDMS#ExpiryDate", "9000000000000000000");
				
				string cmdStr = string.Format("INSERT INTO {0} (DID, OwnerACRID, InheritPermission, InheritAudit) values ({1}, '{2}', 1, 1)", LansaRel.Core.DBTable.Document, this.id, SqlText(this.ownerACRID));
				cmd.ExecQuery(cmdStr);

				// Security editions grant the creator FullAccess. The allowed field is assigned
				// inline so that the CheckPermission inside WriteMetadata below passes;
				// inheritPermission is still false at that point, so only this explicit mask
				// counts.
				if (Edition.Support(eFeature.Security))
				{
					ArrayList aclList = new ArrayList(1);
					aclList.Add(new SecurityDriver.SecurityDesc(peer.Actor.ID, this.allowed = (int)ePermission.FullAccess, 0));
					SetPermission(cmd, aclList);
				}
				this.WriteMetadata(cmd, true);

				// The inherit flags are set only after WriteMetadata, matching the values just
				// inserted into the Document row.
				this.inheritPermission = this.inheritAudit = true;
				// The CheckIn activity goes into the same transaction, so a rollback leaves no
				// activity for a document that was never created.
				this.peer.Activities.Add(cmd, eAction.CheckIn, this, null);
				cmd.Commit();
			}
			catch (Exception ex)
			{
				if (cmd != null)
					cmd.RollBack();
				// The version file is written outside the database transaction, so it is removed
				// by hand here; a failure to delete it is ignored.
				if (v != null && v.File.Exist())
				{
					try
					{
						v.File.Delete();
					}
					catch{}
				}
				// HandleFail always throws, so the HandleSuccess call after the finally block runs
				// only when the add succeeded. The log argument is the source file path when the
				// stream is a FileStream, otherwise the given name.
				HandleFail(eAction.Add, eAudit.None, ex, stream is FileStream ? ((FileStream)stream).Name : name);
			}
			finally
			{
				API.ReleaseMutex(mutex);
			}
			HandleSuccess(eAction.Add, eAudit.None, stream is FileStream ? ((FileStream)stream).Name : name);
		}

		/// <summary>
		/// Loads a document row by ID for the current actor. The actor must be at least a
		/// NormalUser, and the document's access level must not exceed the actor's own. Columns
		/// from the row prefill the lazy caches so the properties do not hit metadata.
		/// </summary>
		internal Document(Peer peer, int docID) : this(peer)
		{
			peer.Actor.CheckPrivilege(ePrivilege.NormalUser);

			DataRow[] rows;
			DBCommand cmd = new DBCommand(peer.Config.OleDBConnectionString);
			string cmdStr = string.Format("SELECT * FROM {0} WHERE DID = {1}", LansaRel.Core.DBTable.Document, docID);
			cmd.ExecQuery(cmdStr, out rows);
			if (rows.Length == 0)
				throw new DocumentNotFoundException(id);

			id = docID;
			ownerACRID = rows[0]["OwnerACRID"].ToString();
			inheritPermission = Convert.ToBoolean(rows[0]["InheritPermission"]);
			inheritAudit = Convert.ToBoolean(rows[0]["InheritAudit"]);
			accessLevel = Convert.ToInt32(rows[0]["AccessLevel"]);
			
			// The access-level check runs before name and version data are loaded. A refused actor
			// therefore gets no more than the owner, the inherit flags and the level itself.
			if (accessLevel > peer.Actor.AccessLevel)
				throw new DocumentException(this, string.Format(RC.Messages.LessAccessLevel, peer.Actor.FullName, peer.AccessLevels.GetName(accessLevel)));

			// The root row carries no file columns, so only a display name is set and metadata
			// stays null.
			if (id == 0) //Root
			{
				name = "Document Space"; //Just for display purpose
			}
			else
			{
				name = rows[0]["Name"].ToString();
				size = Convert.ToInt64(rows[0]["Size"]);
				istatus = Convert.ToInt32(rows[0]["Status"]);
				ideleted = Convert.ToInt32(rows[0]["Deleted"]);
				versionCount = Convert.ToInt32(rows[0]["VersionCount"]);
				lastversion = rows[0]["LastVersion"].ToString();
				try
				{
					// An unreadable or NULL ExpiryDate column maps to MaxValue, the same no-expiry
					// value the property uses.
					expiryDate = DateTime.FromFileTime(Convert.ToInt64(rows[0]["ExpiryDate"]));
				}
				catch
				{
					expiryDate = DateTime.MaxValue;
				}
 				// A NULL Template column counts as not a template.
 				itemplate = rows[0].IsNull("Template") ? 0 : Convert.ToInt32(rows[0]["Template"]);
				metadata = new Metadata(peer, id); 
			}
			// Loads the current actor's permission and audit masks, including group and IP-range
			// rows. This also runs for the root, whose masks other documents inherit.
			InitPermission();
			InitAudit();
		}

		/// <summary>
		/// Rebuilds a document from the XML written by Serialize. It is used for objects received
		/// through the service.
		/// </summary>
		public Document(Peer peer, string SerXml) : this(peer)
		{
			this.peer = peer;
			DeSerialize(SerXml);
		}

		/// <summary>
		/// Temporary IDs count downward from the smallest existing ID and skip 0 and -1. MIN -5
		/// gives -6; MIN 1 gives 0, which becomes -2; an empty table gives -1, which also becomes
		/// -2.
		/// </summary>
		private int FindMinID()
		{
			int newId;
			DataRow[] rows;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			string cmdStr = "SELECT MIN(DID) FROM Document";
			dbCommand.ExecQuery(cmdStr, out rows);

			if (rows.Length > 0 && !rows[0].IsNull(0))
				newId = Convert.ToInt32(rows[0][0]) - 1;
			else
				newId = -1;

			if (newId == -1 || newId == 0)
				newId = -2;
			
			return newId;
		}
		
		/// <summary>
		/// Permanent IDs are one above the largest existing ID. MAX 7 gives 8; an empty table or a
		/// non-positive maximum gives 1.
		/// </summary>
		private int FindMaxID()
		{
			int newId;

			DataRow[] rows;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			string cmdStr = "SELECT MAX(DID) FROM Document";
			dbCommand.ExecQuery(cmdStr, out rows);

			if (rows.Length > 0 && !rows[0].IsNull(0) && (newId = Convert.ToInt32(rows[0][0])) > 0)
				newId++; //Increment for new file
			else
				newId = 1; //First document with ID 1
			
			return newId;
		}
		
		/// <summary>
		/// Logs against the current LastVersion with no comment.
		/// </summary>
		internal void HandleSuccess(eAction action, eAudit audit, params object[] args)
		{
			HandleSuccess(action, LastVersion, null, audit, args);
		}

		internal void HandleSuccess(eAction action, string version, string comment, eAudit audit, params object[] args)
		{
			// Temporary documents (negative IDs) and remote peers get no audit or activity log
			// entry. Any exception from auditing or logging is swallowed, so a completed operation
			// is never reported as failed.
			if (this.ID >= 0 && peer.IsRemote == false)
				try
				{
					CheckAudit(audit, true);
					ActivityLog.Add(peer, action, ID.ToString(), Name, version, comment, eLogType.Success, args);
				}
				catch{}
			//Success shouldn't throw any exception
		}

		internal void HandleFail(eAction action, eAudit audit, Exception exp, params object[] args)
		{
			HandleFail(action, LastVersion, null, audit, exp, args);
		}

		/// <summary>
		/// Audits and logs the failure, then always throws. Skipping the audit for
		/// LessPermissionException avoids a second entry, because CheckPermission already audited
		/// the refusal before throwing.
		/// </summary>
		internal void HandleFail(eAction action, string version, string comment, eAudit audit, Exception exp, params object[] args)
		{
			if (this.ID >= 0 && peer.IsRemote == false)
				try
				{
					if (exp is LessPermissionException == false)
						CheckAudit(audit, false);
					ActivityLog.Add(peer, action, ID.ToString(), Name, version, comment, exp, args);
				}
				catch{}

			// Known document, privilege and permission exceptions are rethrown unchanged; anything
			// else is wrapped in a DocumentException for this document.
			if (exp is DocumentException || exp is LessPrivilegeException || exp is LessPermissionException)
				throw exp;
			
			throw new DocumentException(this, exp);
		}
        #region Operation Methods

        /// <summary>
        /// Renames every stored version file and updates the File Name and Extension statements in
        /// one transaction. The rename is refused while the document is checked out or opened by
        /// anyone. On failure, the files already renamed are walked back to the old name.
        /// </summary>
        public void Rename(string newName)
		{
			if (peer.IsRemote)
			{
				Web_Rename(newName);
			}
			else
			{
				DBCommand cmd = null;
				Enumerator ver = null;
				try
				{
					CheckPermission(ePermission.ReadData); //Its metadata actually
					if (this.Status == eDocumentStatus.CheckedOut)
						throw new DocumentException(this, RC.Messages.Status.Get(this.Status));

					// An Activity with DocID 0 means no open activity exists for the current
					// version.
					Activity act = peer.Activities.Get(eAction.Open, id, LastVersion);
					if (act.DocID != 0)
						throw new DocumentException(this, string.Format(RC.Messages.Already.Open, Name, act.ActorName));

					// The stored extension is lowercased and includes the dot, for example ".doc".
					string newExt = System.IO.Path.GetExtension(newName).ToLower();
					cmd = new DBCommand(peer.Config.OleDBConnectionString);
					cmd.BeginTransaction();
					// The Rename activity is recorded in the transaction before any file is
					// touched, so a rollback removes it together with the RDF changes.
					peer.Activities.Add(cmd, eAction.Rename, this, LastVersion);
					ver = EnumVersions(eVersions.All);
					ver.Reset();
					while (ver.MoveNext())
					{
						Version ve = (Version) ver.Current;
						// Version files are named ID_version_basename_extension. For example, ID
						// 12, version "001.002" and the new name "Report.DOC" give
						// "12_001.002_Report_.doc".
						ve.ChangeName(this.ID + "_" + ve.DocumentVersion + "_" + System.IO.Path.GetFileNameWithoutExtension(newName) + "_" + newExt);
					}
					peer.RdfDB.SetStatement(cmd, this.id, "http://www.lansarel.com/schemas/File#Name", newName);
					peer.RdfDB.SetStatement(cmd, this.id, "http://www.lansarel.com/schemas/File#Extension", newExt);
					cmd.Commit();
					peer.EventServer.OnDocumentRenamed(this.id, this.name, newName, null);
					HandleSuccess(eAction.Rename, eAudit.WirteData, RC.Descriptions.Rename, newName);
				}
				catch (Exception e)
				{
					if (cmd != null)
						cmd.RollBack();
					// MovePrev walks back from where the forward loop stopped, so only versions
					// already reached are renamed back. The name and extension fields hold the new
					// name during this walk and are restored afterward.
					if (ver != null)
					{
						string oldName = this.Name;
						string oldExt = this.Extension;
						name = newName;
						extension = System.IO.Path.GetExtension(newName);
						while (ver.MovePrev())
						{
							try
							{
								Version ve = (Version) ver.Current;
								ve.ChangeName(this.ID + "_" + ve.DocumentVersion + "_" + System.IO.Path.GetFileNameWithoutExtension(oldName) + "_" + oldExt);
							}
							catch{}
						}
						name = oldName;
						extension = oldExt;
					}
					HandleFail(eAction.Rename, eAudit.WirteData, e, RC.Descriptions.Rename, newName);
				}
			}
			// Runs after both the remote and the local branch, so the cached name and in-memory
			// metadata follow the rename in either case.
			this.metadata.SetPropertyValue("File", "Name", this.name = newName);
			this.metadata.SetPropertyValue("File", "Extension", this.extension = System.IO.Path.GetExtension(newName));
		}

		void Web_Rename(string newName)
		{
			try
			{
				peer.lansarelService.Document_Rename(id, newName);
			}
			catch(Exception exp)
			{
				// HandleWebException either throws or returns. If it returns, the call repeats
				// through recursion, so this loops until the service call succeeds or the handler
				// throws.
				ExceptionWrapper.HandleWebException(peer, this, exp);
				this.Web_Rename(newName);
			}
		}

		/// <summary>
		/// Moves a CheckedIn or Finalized document to CheckedOut and records the activity. A second
		/// checkout by the same actor returns without logging anything.
		/// </summary>
		public void CheckOut()
		{
			if (peer.IsRemote)
			{
				Web_CheckOut();
			}
			else
			{
				try
				{
					// Forces Status to be read again from metadata instead of using a possibly
					// stale cache.
					this.istatus = -1;
					switch(this.Status)
					{
						case eDocumentStatus.CheckedIn:
						case eDocumentStatus.Finalized:
							peer.Activities.Add(eAction.CheckOut, this);
							newStatus = eDocumentStatus.CheckedOut;
							break;
						case eDocumentStatus.CheckedOut:
							// If the current actor already holds the checkout, the method returns
							// before the log call below. Any other holder causes
							// AlreadyDoneException naming that actor.
							Activity act = peer.Activities.Get(eAction.CheckOut, id, LastVersion);
							if (act.ActorID == this.Peer.Actor.ID)//Somebode doesn't close the browser from last time so allow third times to got the document
								return;
							throw new AlreadyDoneException(this, eAction.CheckOut, act.ActorID, act.ActorName);
						default:
							throw new DocumentException(this, RC.Messages.Status.Get(this.Status));
					}
				}
				catch (Exception e)
				{
					// HandleFail always throws, so the success log below is reached only through
					// the successful switch cases.
					HandleFail(eAction.CheckOut, eAudit.None, e);
				}
				HandleSuccess(eAction.CheckOut, eAudit.None);
			}
		}

		/// <summary>
		/// The cache is set to 1 after the call. Recursive retries run this assignment once per
		/// frame, which leaves the same result.
		/// </summary>
		void Web_CheckOut()
		{
			try
			{
				peer.lansarelService.Document_CheckOut(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				this.Web_CheckOut();
			}
			this.istatus = 1;
		}

		/// <summary>
		/// Releases a checkout. This is allowed for the actor who checked out, or after a
		/// successful UndoCheckout privilege check, which is evaluated only for other actors.
		/// </summary>
		public void UndoCheckout()
		{
			if (peer.IsRemote)
			{
				this.Web_UndoCheckOut();
			}
			else
			{
				try
				{
					eDocumentStatus status = this.Status;
					if (status == eDocumentStatus.CheckedOut)
					{
						Activity act = this.peer.Activities.Get(eAction.CheckOut, id, LastVersion);
						if (act.ActorID == this.Peer.Actor.ID || peer.Actor.CheckPrivilege(ePrivilege.UndoCheckout))
						{
							// The CheckOut activity is deactivated as UndoCheckOut rather than
							// removed, so the history keeps it.
							act.Activate(false, eAction.UndoCheckOut, peer.Actor);
							// UpdateStatus restores CheckedIn or Finalized from the version
							// string, since the last version did not change.
							this.UpdateStatus();
						}
					}
					else
					{
						throw new DocumentException(this, RC.Messages.Status.Get(this.Status));
					}
				}
				catch (Exception e)
				{
					HandleFail(eAction.UndoCheckOut, eAudit.None, e);
				}
				HandleSuccess(eAction.UndoCheckOut, eAudit.None);
			}
		}

		void Web_UndoCheckOut()
		{
			try
			{
				peer.lansarelService.Document_UndoCheckOut(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				this.Web_UndoCheckOut();
			}
			// The remote branch also derives the status locally from LastVersion after the service
			// call.
			this.UpdateStatus();
		}

		public bool Reserve()
		{
			return true;
		}

		public bool UndoReserve()
		{
			return true;
		}

		public void CheckIn(string file)
		{
			CheckIn(file, true);
		}

		/// <summary>
		/// Stores new content for a checked-out document, either as a new minor version or over the
		/// current one. A remote peer first uploads the file as a File named with a fresh GUID, an
		/// underscore and the document name, then passes that File's ID to the service.
		/// </summary>
		public void CheckIn(string file, bool asNewVersion)
		{
			if (peer.IsRemote)
			{
				File remoteFile = new File(peer, Guid.NewGuid().ToString() + '_' + this.Name);
				remoteFile.Write(file);
				Web_CheckIn(remoteFile.ID, asNewVersion);
			}
			else
			{
				DBCommand cmd = null;
				try
				{
					// Check-in needs all three of WirteData, WriteMetadata and AppendData; each
					// one throws on its own if missing.
					CheckPermission(ePermission.WirteData);
					CheckPermission(ePermission.WriteMetadata);
					CheckPermission(ePermission.AppendData);
					if (this.Status != eDocumentStatus.CheckedOut)
						throw new DocumentException(this, RC.Messages.Status.Get(this.Status));

					// Only the actor who holds the checkout may check in. Anyone else gets a
					// DocumentException naming the holder.
					Activity act = peer.Activities.Get(eAction.CheckOut, id, LastVersion);
					if (act.ActorID != this.Peer.Actor.ID)
						throw new DocumentException(this, string.Format(RC.Messages.Already.CheckOut, Name, act.ActorName));
					
					cmd = new DBCommand(peer.Config.OleDBConnectionString);
					cmd.BeginTransaction();

					Version version = null;
					// New-version order: create the minor version, move LastVersion, increment the
					// count, close the CheckOut activity, add a CheckIn activity, and set
					// CheckedIn. Everything after the Version creation shares the transaction.
					if (asNewVersion)
					{
						version = new Version(cmd, this, eVersion.AddMinor);
						this.newLastVersion = version.DocumentVersion;
						newVersionCount(VersionCount + 1, this.peer.Actor.FullName);
						act.Activate(cmd, false, eAction.CheckIn, peer.Actor);
						this.peer.Activities.Add(cmd, eAction.CheckIn, this, null);
						this.newStatus = eDocumentStatus.CheckedIn;
					}
					else
					{
						// Without a new version, the content overwrites the current last version,
						// and the status and checkout activity are left as they are.
						version = this.GetVersion(cmd, null);
					}

					// A rooted path is read directly from disk. A relative name whose part before
					// the first underscore parses as a GUID, such as one of the form
					// guid_report.doc, is read from a stored File and deleted afterward. A
					// relative name that does not parse falls back to a plain path write.
					Guid guid = Guid.Empty;
					try
					{
						if (System.IO.Path.IsPathRooted(file) == false)
							guid = new Guid(file.Split('_')[0]);
					}
					catch {}
					if (guid == Guid.Empty)
					{
						version.File.Write(file);
					}
					else
					{
						File tmp = new File(peer, file);
						// The stream is disposed before the temporary File is deleted. Errors from
						// that delete are ignored.
						using (System.IO.FileStream stream = tmp.Open())
							version.File.Write(stream);
						try
						{
							tmp.Delete();
						}
						catch{}
					}
					// CreationTime is carried over from the old metadata, because GetInfo builds
					// fresh metadata from the new file.
					string creationTime = this.metadata.GetPropertyValue("File", "CreationTime");
					metadata = version.GetInfo();
					this.Metadata.SetPropertyValue("File", "CreationTime", creationTime);
					WriteMetadata(cmd);
					
					cmd.Commit();
					// Size is reset so the next read reflects the new version's metadata.
					this.size = -1;
				}
				catch(Exception e)
				{
					if (cmd != null)
						cmd.RollBack();
					// Failure audits for all three write permissions run before HandleFail
					// rethrows.
					this.CheckAudit(eAudit.WirteData, false);
					this.CheckAudit(eAudit.WriteMetadata, false);
					this.CheckAudit(eAudit.AppendData, false);
					HandleFail(eAction.CheckIn, eAudit.None, e);
				}
				this.CheckAudit(eAudit.WirteData, true);
				this.CheckAudit(eAudit.WriteMetadata, true);
				this.CheckAudit(eAudit.AppendData, true);
				HandleSuccess(eAction.CheckIn, eAudit.None);
			}
			// This runs for both the remote and the local path. An in-place check-in updates
			// DocSize on the activity rows for the current version.
			if (asNewVersion == false)
				this.peer.Activities.Update("DocSize = " + this.Size, "DID = " + this.id + " AND DocVersion = '" + this.LastVersion + "'");
		}

		private void Web_CheckIn(string fileGuid, bool asNewVersion)
		{
			try
			{
				peer.lansarelService.Document_CheckIn(id, fileGuid);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, exp);
				// The return stops outer frames from also incrementing the count after a retried
				// call has already done so.
				this.Web_CheckIn(fileGuid, asNewVersion);
				return;
			}
			newVersionCount(VersionCount + 1, this.peer.Actor.FullName);
			this.newStatus = eDocumentStatus.CheckedIn;
		}


		/// <summary>

		///  Delete document or change the status of document (For example, in case of Shred/UnShred)

		/// </summary>

		/// <param name="flag"></param>

		/// <remarks>

		/// eDelete.Physical is only allowed when actual (Document) reocrd exit. 

		///		so any NULL (Default) value will totally ignored such request.

		///	</remarks>

		public void Delete(eDelete flag)
		{
			this.Delete(flag, false, false);
		}

		/// <summary>

		///  Used in case of collaboration environment
		/// </summary>

		/// <param name="flag"></param>
		/// <param name="ignoreOpenException"></param>

		public void Delete(eDelete flag, bool ignoreOpenException)
		{
			this.Delete(flag, ignoreOpenException, false);
		}

		/// <summary>
		/// Performs every delete variant: Logical (move to trash), Shred, UnShred (restore) and
		/// Physical (remove rows and files). Unless ignoreSecurity is set, each flag gets its own
		/// permission or privilege check, and a checked-out or open document is refused.
		/// </summary>
		internal void Delete(eDelete flag, bool ignoreOpenException, bool ignoreSecurity)
		{
			if (peer.IsRemote)
			{
				Web_Delete(flag, ignoreOpenException);
				return;
			}
			DBCommand dbCommand = null;
			eAction action = eAction.ENull;
			eAudit audit = eAudit.None;
			try
			{
				if (ignoreSecurity == false)
				{
					switch(flag)
					{
						case eDelete.Logical:
							action = eAction.Remove;
							audit = eAudit.Delete;
							this.CheckPermission(ePermission.Delete);
							break;
						case eDelete.Shred:
							action = eAction.Shred;
							audit = eAudit.Delete;
							this.CheckPermission(ePermission.Delete);
							break;
						case eDelete.Physical:
							action = eAction.DeletePermanently;
							peer.Actor.CheckPrivilege(ePrivilege.PermanentlyDeleteDocuments);
							break;
						case eDelete.UnShred:
							action = eAction.Restore;
							// Restoring needs the RestoreDocuments privilege only when the
							// document sits in the trash (Logical); undoing a Shred needs no extra
							// check here.
							if (Deleted == eDelete.Logical) //Perform Restore on Trashed docs
								peer.Actor.CheckPrivilege(ePrivilege.RestoreDocuments);
							break;
					}
					if (flag != eDelete.NULL)
					{
						if (this.Status == eDocumentStatus.CheckedOut)
							throw new DocumentException(this, RC.Messages.Status.Get(this.Status));

						// ignoreOpenException lets a collaboration caller delete even while an
						// open activity exists.
						if (ignoreOpenException == false)
						{
							Activity tmpAct = this.peer.Activities.Get(eAction.Open, this.id, LastVersion);
							if (tmpAct.DocID != 0)
								throw new DocumentAlreadyOpenException(this, string.Format(RC.Messages.Already.Open, Name, tmpAct.ActorName));
						}
					}
				}

				ArrayList removedFiles = new ArrayList();
				// Repeating the current state is refused with the actor of the earlier activity;
				// for example, Shred on an already shredded document throws AlreadyDoneException.
				// Physical may be repeated.
				if (Deleted == flag && flag != eDelete.Physical)
				{
					Activity prSh = peer.Activities.Get(action, id, LastVersion);
					throw new AlreadyDoneException(this, action, prSh.ActorID, prSh.ActorName);
				}

				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				dbCommand.BeginTransaction();

				if (flag == eDelete.Physical)
				{
					// The versions are captured before their rows are deleted, so their files can
					// still be found and removed after commit.
					removedFiles = EnumVersions(eVersions.All).GetArrayList();

					// Delete activities but only keep Receipt/SendOutCopy activity, which are needed for Collaboration
					string cmdStr = "DELETE FROM Activity where DID=" + id + " AND ActionID NOT IN (" + (int) eAction.Send + ", " + (int) eAction.SendOutCopy + ")";
					dbCommand.ExecQuery(cmdStr);

					// Dependent rows in the audit, permission and version tables are deleted
					// before the Document row itself. The RDF statements go last in the same
					// transaction.
					cmdStr = "DELETE FROM DocumentAudit where DID=" + id;
					dbCommand.ExecQuery(cmdStr);

					cmdStr = "DELETE FROM AuditLog where DID=" + id;
					dbCommand.ExecQuery(cmdStr);

					cmdStr = "DELETE FROM DocumentPermission where DID=" + id;
					dbCommand.ExecQuery(cmdStr);

					cmdStr = "DELETE FROM DocumentVersion where DID=" + id;
					dbCommand.ExecQuery(cmdStr);

					cmdStr = "DELETE FROM Document where DID=" + id;
					dbCommand.ExecQuery(cmdStr);
					this.peer.RdfDB.RemoveStatements(dbCommand, this.id);
				}
				else
				{
					// Every non-physical flag is stored as the Deleted statement value, so UnShred
					// overwrites Shred or Logical.
					peer.RdfDB.SetStatement(dbCommand, this.id, "http://www.lansarel.com/schemas/EDMS#Deleted", ((int) flag).ToString());
					if (flag == eDelete.UnShred)
					{
						// Restoring deactivates any Shred and Remove activities instead of
						// deleting them. An ID of 0 means no such activity exists.
						Activity shred = this.peer.Activities.Get(eAction.Shred, id, LastVersion);
						Activity remove = this.peer.Activities.Get(eAction.Remove, id, LastVersion);
						if (shred.ID != 0)
							shred.Activate(dbCommand, false, eAction.ENull, this.peer.Actor); //Just mark as delete to exclude from the list
						if (remove.ID != 0)
							remove.Activate(dbCommand, false, eAction.ENull, this.peer.Actor); //Just mark as delete to exclude from the list
					}
					peer.Activities.Add(dbCommand, action, this, null);
				}

				dbCommand.Commit();

				// Files are removed only after the commit and each error is ignored, so a failed
				// commit leaves every file in place.
				if (flag == eDelete.Physical)
				{
					foreach(Version ver in removedFiles)
					{
						try
						{
							ver.File.Delete();
						}
						catch{}
					}
				}
			}
			catch (Exception e)
			{
				if (dbCommand != null)
					dbCommand.RollBack();
				HandleFail(action, audit, e);
			}
			// The cached flag changes and the event fires only after success, because HandleFail
			// above always throws.
			newDeleted = flag;
			HandleSuccess(action, audit);
		}

		void Web_Delete(eDelete flag, bool ignoreOpenException)
		{
			try
			{
				peer.lansarelService.Document_Delete(ID, flag, ignoreOpenException);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_Delete(flag, ignoreOpenException);
			}
			try
			{
				// The local cache and event update happen only after the remote call has
				// succeeded.
				newDeleted = flag;
			}
			catch (Exception e)
			{
				throw new DocumentException(this, e);
			}
		}

		public void Finalize(string comment)
		{
			// DateTime.MinValue tells the full overload to leave the expiry date unchanged.
			this.Finalize(DateTime.MinValue, false, comment);
		}

		public void Finalize(DateTime expiryDate, bool deleteMinorVersions, string comment)
		{
			if (peer.IsRemote)
			{
				Web_Finalize(expiryDate, deleteMinorVersions, comment);
			}
			else
			{
				try
				{
					peer.Actor.CheckPrivilege(ePrivilege.Finalize);
					// Only a CheckedIn document can be finalized. A Finalized one reports who
					// finalized it, and any other status throws.
					switch (this.Status)
					{
						case eDocumentStatus.CheckedIn:
							// The finalize call gives the version a new number. The old number is
							// kept so the log entry refers to the version that was finalized.
							Version ver = GetVersion(null);
							string oldVer = ver.DocumentVersion;
							ver.Finalize(this, comment);
							newLastVersion = ver.DocumentVersion;
							peer.Activities.Add(eAction.Finalize, this, comment);
							this.newStatus = eDocumentStatus.Finalized;
							// Dropping minor versions and setting expiry run after the status
							// change, each with its own privilege check.
							if (deleteMinorVersions)
								Collaps(eCollaps.Minors.ToString());
							if (expiryDate != DateTime.MinValue)
								SetExpiryDate(expiryDate);

							HandleSuccess(eAction.Finalize, oldVer, comment, eAudit.None);
							break;
						case eDocumentStatus.Finalized:
							Activity act = this.peer.Activities.Get(eAction.Finalize, id, LastVersion);
							throw new AlreadyDoneException(this, eAction.Finalize, act.ActorID, act.ActorName);
						default:
							throw new DocumentException(this, RC.Messages.Status.Get(this.Status));
					}
				}
				catch (Exception e)
				{
					HandleFail(eAction.Finalize, LastVersion, comment, eAudit.None, e);
				}
			}
		}

		void Web_Finalize(DateTime expiryDate, bool deleteMinorVersions, string comment)
		{
			try
			{
				// Expiry is sent as a long: -1 for MinValue (leave unchanged), 0 for MaxValue (no
				// expiry), otherwise the file time.
				long ed = expiryDate == DateTime.MinValue ? -1 : expiryDate == DateTime.MaxValue ? 0 : expiryDate.ToFileTime();
				peer.lansarelService.Document_Finalize(id, ed, deleteMinorVersions, LansaRelService.LansaRel.StringGetBytes(comment));
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_Finalize(expiryDate, deleteMinorVersions, comment);
			}
			this.istatus = 2;
		}

		/// <summary>
		/// Reverts a Finalized document to CheckedIn. This is allowed for the actor who finalized
		/// it or after a CancelFinalize privilege check; any other status throws.
		/// </summary>
		public void CancelFinalizing()
		{
			if (peer.IsRemote)
			{
				Web_CancelFinalize();
			}
			else
			{
				try
				{
					eDocumentStatus status = this.Status;
					if (status == eDocumentStatus.Finalized)
					{
						Activity act = this.peer.Activities.Get(eAction.Finalize, id, LastVersion);
						if (act.ActorID == this.Peer.Actor.ID || peer.Actor.CheckPrivilege(ePrivilege.CancelFinalize))
						{
							Version ver = GetVersion(null);
							// The finalize activity is looked up again by the version returned by
							// GetVersion, which is the one deactivated below.
							act = this.peer.Activities.Get(eAction.Finalize, id, ver.DocumentVersion);		

							ver.CancelFinalize(this);
							// CancelFinalize renumbers the version, and the new number becomes
							// LastVersion before the status is set.
							newLastVersion = ver.DocumentVersion;
							act.Activate(false, eAction.CancelFinalize, peer.Actor);		

							this.newStatus = eDocumentStatus.CheckedIn;
							HandleSuccess(eAction.CancelFinalize, act.DocVersion, null, eAudit.None);
						}
					}
					else
					{
						throw new DocumentException(this, RC.Messages.Status.Get(this.Status));
					}
				}
				catch (Exception e)
				{
					HandleFail(eAction.CancelFinalize, eAudit.None, e);
				}
			}
		}

		void Web_CancelFinalize()
		{
			try
			{
				peer.lansarelService.Document_CancelFinalizing(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_CancelFinalize();
			}
			this.istatus = 0;
		}

		public void Collaps(string version)
		{
			Collaps(version, false);
		}

		/// <summary>
		/// Removes versions chosen by keyword or number: Minors, Previous or one padded version
		/// number. Removal is soft (IsRemoved = 1) or, with Permanently, also deletes the rows and
		/// files. Removal is refused if no version would remain, and LastVersion, status and count
		/// are recomputed afterward.
		/// </summary>
		public void Collaps(string version, bool Permanently)
		{
			if (peer.IsRemote)
			{
				Web_Collaps(version, Permanently);
				return;
			}

			DBCommand dbCommand = null;
			try
			{
				// Permanent removal needs PermanentlyDeleteVersions; a soft collapse needs
				// CollapsVersions.
				peer.Actor.CheckPrivilege(Permanently ? ePrivilege.PermanentlyDeleteVersions : ePrivilege.CollapsVersions);

				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

				string cmdStr;
				string verRelStr;
				DataRow[] rows;
				// Minors targets versions not ending in ".000". If no such major version exists,
				// it targets everything below LastVersion instead. With 001.001, 001.002 and
				// 001.003, that keeps only 001.003.
				if (version == eCollaps.Minors.ToString())
				{
					cmdStr = string.Format("SELECT Version FROM {0} WHERE DID = {1} and Version Like '{2}' and IsRemoved=0", LansaRel.Core.DBTable.DocumentVersion, this.id, "%.000");
					dbCommand.ExecQuery(cmdStr, out rows);
					//all version but firt
					if (rows.Length == 0)
						verRelStr = string.Format("<'{0}'", this.LastVersion);
					else
						verRelStr = string.Format("not like '{0}'", "%.000");
				}
				else if (version == eCollaps.Previous.ToString())
				{
					// Previous targets every version sorting below the current last version.
					verRelStr = string.Format("<'{0}'", this.LastVersion);
				}
				else
				{
					// A specific version is padded to the stored form before the exact comparison.
					version = Version.Pad(version);
					verRelStr = string.Format("='{0}'", SqlText(version));
				}

				// Counts active versions outside the target set. Zero means the removal would
				// leave nothing, so it is refused.
				cmdStr = string.Format("SELECT Version FROM {0} WHERE DID = {1} and not (Version {2}) and IsRemoved=0", LansaRel.Core.DBTable.DocumentVersion, this.id, verRelStr);
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length == 0)
					throw new DocumentException(this, RC.Messages.OnlyOneVersion);

				string upString = string.Format("WHERE DID = {0} and Version {1}", id, verRelStr);
				dbCommand.ExecQuery(string.Format("SELECT Version FROM {0} {1} ORDER BY Version DESC", LansaRel.Core.DBTable.DocumentVersion, upString), out rows);

				// The open check is needed only when the newest targeted version is the current
				// last version, since that is the version open activities refer to.
				if (rows.Length > 0 && !rows[0].IsNull(0) && rows[0][0].ToString() == LastVersion)
				{
					Activity act = peer.Activities.Get(eAction.Open, id, LastVersion);
					if (act.DocID != 0)
						throw new DocumentException(this, string.Format(RC.Messages.Already.Open, Name, act.ActorName));
				}

				cmdStr = string.Format("Select Version from {0} {1}", LansaRel.Core.DBTable.DocumentVersion, upString);
				dbCommand.ExecQuery(cmdStr, out rows);
				// The transaction starts after all reads, so only activities, deletions and
				// updates are rolled back on failure.
				dbCommand.BeginTransaction();
				for (int i=0; i<rows.Length; i++)
				{
					this.Peer.Activities.Add(dbCommand, Permanently ? eAction.RemoveVersionPermanently : eAction.RemoveVersion, this, rows[i][0].ToString());
				}
				if (Permanently)
				{
					// Files are deleted inside the loop before the row delete commits, so a later
					// rollback cannot restore them.
					for (int i=0; i<rows.Length; i++)
						new Version(dbCommand, this, rows[i][0].ToString()).File.Delete();
					cmdStr = string.Format("Delete from {0} {1}", LansaRel.Core.DBTable.DocumentVersion, upString);
				}
				else
					cmdStr = string.Format("Update {0} SET IsRemoved = 1 {1}", LansaRel.Core.DBTable.DocumentVersion, upString);
				dbCommand.ExecQuery(cmdStr);
				// LastVersion and VersionCount come from the remaining active rows, newest first.
				// Removing 001.001 and 001.002 from three versions leaves count 1 with last
				// 001.003.
				cmdStr = string.Format("SELECT Version, ActorName FROM {0} WHERE DID={1} AND IsRemoved=0 ORDER BY Version DESC", LansaRel.Core.DBTable.DocumentVersion, id);
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0 && !rows[0].IsNull(0))
				{
					string prevVer = lastversion;
					this.newLastVersion = rows[0][0].ToString();
					// The status is recomputed only when the last version actually changed.
					if (prevVer != this.LastVersion)
						UpdateStatus();
					newVersionCount(rows.Length, rows[0][1].ToString());
				}
				dbCommand.Commit();
			}
			catch (Exception e)
			{
				if (dbCommand != null)
					dbCommand.RollBack();
				HandleFail(Permanently ? eAction.RemoveVersionPermanently : eAction.RemoveVersion, version, null, eAudit.None, e);
			}
			HandleSuccess(Permanently ? eAction.RemoveVersionPermanently : eAction.RemoveVersion, version, null, eAudit.None);
		}

		void Web_Collaps(string version, bool Permanently)
		{
			try
			{
				// The service returns the new version count, which replaces the cached count
				// directly.
				versionCount = Convert.ToInt32(peer.lansarelService.Document_Collaps(id, version, Permanently));
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_Collaps(version, Permanently);
				return;
			}
		}

		/// <summary>
		/// Marks removed versions active again using the same keyword or number selection as
		/// Collaps, deactivating each matching RemoveVersion activity as RestoreVersion.
		/// LastVersion, status and count are then recomputed from the active rows.
		/// </summary>
		public void Restore(string version)
		{
			if (peer.IsRemote)
			{
				Web_Restore(version);
				return;
			}

			DBCommand dbCommand = null;
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.RestoreVersions);

				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				DataRow[] rows;
				ArrayList arGotActivity = new ArrayList();

				string verRelStr;
				if (version == eCollaps.Minors.ToString())
				{
					// Unlike Collaps, Minors here has no fallback; it always targets versions not
					// ending in ".000".
					verRelStr = string.Format("not like '{0}'", "%.000");
				}
				else if (version == eCollaps.Previous.ToString())
				{
					verRelStr = string.Format("<'{0}'", LastVersion);
				}
				else
				{
					version = Version.Pad(version);
					verRelStr = "='" + SqlText(version) + "'";
				}

				dbCommand.ExecQuery(string.Format("SELECT Version FROM {0} WHERE DID={1} and Version {2} ORDER BY Version DESC", LansaRel.Core.DBTable.DocumentVersion, id, verRelStr), out rows);
				// If the newest selected version sorts above the current last version, restoring
				// it changes LastVersion, so an open document is refused.
				if (rows.Length > 0 && !rows[0].IsNull(0) && rows[0][0].ToString().CompareTo(LastVersion) > 0)
				{
					Activity act = peer.Activities.Get(eAction.Open, id, LastVersion);
					if (act.DocID != 0)
						throw new DocumentException(this, string.Format(RC.Messages.Already.Open, Name, act.ActorName));
				}
				string cmdStr;
				// RemoveVersion activities are gathered before the transaction for each selected
				// version that is actually removed.
				cmdStr = string.Format("Select Version from {0} WHERE DID={1} and Version {2} and IsRemoved = 1", LansaRel.Core.DBTable.DocumentVersion, id, verRelStr);
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0 && !rows[0].IsNull(0))
					for (int i = 0; i < rows.Length; i++)
						arGotActivity.Add(peer.Activities.Get(eAction.RemoveVersion, id, rows[i][0].ToString()));

				dbCommand.BeginTransaction();
				foreach(Activity act in arGotActivity)
					act.Activate(dbCommand, false, eAction.RestoreVersion, this.Peer.Actor);

				cmdStr = string.Format("Update {0} SET IsRemoved=0 WHERE DID={1} and Version {2}", LansaRel.Core.DBTable.DocumentVersion, this.id, verRelStr);
				dbCommand.ExecQuery(cmdStr);

				cmdStr = string.Format("SELECT Version, ActorName FROM {0} WHERE DID={1} AND IsRemoved=0 ORDER BY Version DESC", LansaRel.Core.DBTable.DocumentVersion, this.id);
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0 && !rows[0].IsNull(0))
				{
					string prevVer = lastversion;
					newLastVersion = rows[0][0].ToString();
					if (prevVer != this.LastVersion)
						UpdateStatus();
					newVersionCount(rows.Length, rows[0][1].ToString());
				}
				dbCommand.Commit();
			}
			catch (Exception e)
			{
				if (dbCommand != null)
					dbCommand.RollBack();
				HandleFail(eAction.RestoreVersion, version, null, eAudit.None, e);
			}
			HandleSuccess(eAction.RestoreVersion, version, null, eAudit.None);
		}

		void Web_Restore(string version)
		{
			try
			{
				versionCount = Convert.ToInt32(peer.lansarelService.Document_Restore(id, version));
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_Restore(version);
				return;
			}
		}

		/// <summary>
		/// Approval only checks the ReviewDocuments privilege.
		/// </summary>
		public bool Approve()
		{
			peer.Actor.CheckPrivilege(ePrivilege.ReviewDocuments);
			return true;
		}
        #endregion

        #region Access Level

        /// <summary>
        /// Locally the only owner offered is the current actor, after a TakeOwnership check.
        /// </summary>
        public Enumerator EnumOwners()
		{
			if (peer.IsRemote)
				return this.Web_EnumOwners();

			CheckPermission(ePermission.TakeOwnership);
			Enumerator enu = new Enumerator();
			enu.Add(peer.Actor.ID);
			return enu;
		}

		Enumerator Web_EnumOwners()
		{
			string arr = "";
			try
			{
				arr = peer.lansarelService.Document_EnumOwners(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_EnumOwners();
			}
			return new Enumerator(arr);
		}

		
		/// <summary>
		/// Requires ManageDocumentExpiry, writes the new file time to the RDF store and raises an
		/// event with the old and new values. The log shows MaxValue dates as NotAvailable, and the
		/// cached date is replaced for both the local and remote paths.
		/// </summary>
		private void SetExpiryDate(DateTime expiryDate)
		{
			if (peer.IsRemote)
			{
				Web_SetExpiryDate(expiryDate);
			}
			else
			{
				try
				{
					peer.Actor.CheckPrivilege(ePrivilege.ManageDocumentExpiry);
					// Reading ExpiryDate loads the cache first, so the log below sees the old date
					// in the expiryDate field.
					DateTime oldExpiry = ExpiryDate;
					long oldVal = oldExpiry.ToFileTime();
					peer.RdfDB.SetStatement(id, "http://www.lansarel.com/schemas/EDMS#ExpiryDate", expiryDate.ToFileTime().ToString());
					peer.EventServer.OnDocumentExpiryDateChanged(id, oldVal, expiryDate.ToFileTime(), string.Format("<ReservedData><AccessLevel>{0}</AccessLevel></ReservedData>", this.AccessLevel));
				}
				catch (Exception e)
				{
					HandleFail(eAction.ChangeExpiryDate, eAudit.None, e, RC.Descriptions.ExpiryDate, this.expiryDate == DateTime.MaxValue ? RC.Descriptions.NotAvailable : this.expiryDate.ToShortDateString(), expiryDate == DateTime.MaxValue ? RC.Descriptions.NotAvailable : expiryDate.ToShortDateString());
				}
				HandleSuccess(eAction.ChangeExpiryDate, eAudit.None, RC.Descriptions.ExpiryDate, this.expiryDate == DateTime.MaxValue ? RC.Descriptions.NotAvailable : this.expiryDate.ToShortDateString(), expiryDate == DateTime.MaxValue ? RC.Descriptions.NotAvailable : expiryDate.ToShortDateString());
			}
			this.expiryDate = expiryDate;
		}

		private void Web_SetExpiryDate(DateTime expiryDate)
		{
			try
			{
				long ed = expiryDate == DateTime.MinValue ? -1 : expiryDate == DateTime.MaxValue ? 0 : expiryDate.ToFileTime();
				peer.lansarelService.Document_SetExpiryDate(id, ed);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetExpiryDate(expiryDate);
			}
		}

		/// <summary>
		/// Requires WriteMetadata and refuses levels above the caller's own. For example, an actor
		/// at level 3 cannot set level 5. The event carries the old cached level, which changes
		/// only at the end.
		/// </summary>
		private void SetAccessLevel(int al)
		{
			if (peer.IsRemote)
			{
				Web_SetAccessLevel(al);
			}
			else
			{
				try
				{
					CheckPermission(ePermission.WriteMetadata);
					if (peer.Actor.AccessLevel < al)
						throw new DocumentException(this, string.Format(RC.Messages.LessAccessLevel, peer.Actor.FullName, peer.AccessLevels.GetName(al)));
					peer.RdfDB.SetStatement(id, "http://www.lansarel.com/schemas/EDMS#AccessLevel", al.ToString());
					peer.EventServer.OnDocumentAccessLevelChanged(id, accessLevel, al, string.Format("<ReservedData><AccessLevel>{0}</AccessLevel></ReservedData>", al));
				}
				catch(Exception e)
				{
					HandleFail(eAction.ChangeAccessLevel, eAudit.None, e, RC.Descriptions.AccessLevel, this.Peer.AccessLevels.GetName(accessLevel), this.Peer.AccessLevels.GetName(al));
				}
				HandleSuccess(eAction.ChangeAccessLevel, eAudit.None, RC.Descriptions.AccessLevel, this.Peer.AccessLevels.GetName(accessLevel), this.Peer.AccessLevels.GetName(al));
			}
			this.accessLevel = al;
		}

		private void Web_SetAccessLevel(int al)
		{
			try
			{
				peer.lansarelService.Document_SetAccessLevel(id, al);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetAccessLevel(al);
			}
		}

		/// <summary>
		/// Requires ChangePermissions. The bool is stored as 0 or 1, and the field changes after
		/// logging, so the log records old and new values.
		/// </summary>
		private void SetInheritPermission(bool inherit)
		{
			if (peer.IsRemote)
			{
				Web_SetInheritPermission(inherit);
				return;
			}
			try
			{
				CheckPermission(ePermission.ChangePermissions);
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("UPDATE {0} SET InheritPermission='{1}' WHERE DID={2}", LansaRel.Core.DBTable.Document, Convert.ToInt32(inherit), id);
				dbCommand.ExecQuery(cmdStr);
			}
			catch(Exception e)
			{
				HandleFail(eAction.ChangeSecurity, eAudit.ChangePermissions, e, RC.Descriptions.InheritPermission, inheritPermission, inherit);
			}
			HandleSuccess(eAction.ChangeSecurity, eAudit.ChangePermissions, RC.Descriptions.InheritPermission, inheritPermission, inherit);
			inheritPermission = inherit;
		}

		private void Web_SetInheritPermission(bool inherit)
		{
			try
			{
				peer.lansarelService.Document_SetInheritPermission(id, inherit);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetInheritPermission(inherit);
			}
		}

		/// <summary>
		/// Unlike the permission flag, changing audit inheritance requires the ManageAuditing
		/// privilege.
		/// </summary>
		private void SetInheritAudit(bool inherit)
		{
			if (peer.IsRemote)
			{
				Web_SetInheritAudit(inherit);
				return;
			}
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("UPDATE {0} SET InheritAudit='{1}' WHERE DID={2}", LansaRel.Core.DBTable.Document, Convert.ToInt32(inherit), id);
				dbCommand.ExecQuery(cmdStr);
			}
			catch(Exception e)
			{
				HandleFail(eAction.ChangeAudit, eAudit.None, e, RC.Descriptions.InheritAudit, inheritAudit, inherit);
			}
			HandleSuccess(eAction.ChangeAudit, eAudit.None, RC.Descriptions.InheritAudit, inheritAudit, inherit);
			inheritAudit = inherit;
		}

		private void Web_SetInheritAudit(bool inherit)
		{
			try
			{
				peer.lansarelService.Document_SetInheritAudit(id, inherit);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetInheritAudit(inherit);
			}
		}


		/// <summary>
		/// Checks another actor's rights rather than the current one's, reading that actor's
		/// explicit masks and the document space's masks for that actor. For example, allow 0101 OR
		/// parent allow 0010 gives 0111; clearing parent deny 0001 gives 0110; clearing the own
		/// deny 0100 leaves 0010.
		/// </summary>
		private void CheckActorPermission(Actor actor, LansaRel.Core.ePermission prms)
		{
			int allowed = 0;
			int disAllowed = 0;
			this.Get_Permission(actor, ref allowed, ref disAllowed);

			int effective = allowed;
			if (inheritPermission)
			{
				int allowedFromParents = 0;
				int disAllowedFromParents = 0;
				this.peer.DocumentSpace.GetPermission(actor, ref allowedFromParents, ref disAllowedFromParents);
				effective |= allowedFromParents;
				effective &= ~disAllowedFromParents;
			}
			effective &= ~disAllowed;

			// Throws only if three conditions all hold. First, the bit is missing. Second, the
			// permission is not one of the owner-exempt ReadPermissions, ChangePermissions or
			// TakeOwnership, or the actor is neither the owner nor in the owner group. Third, for
			// TakeOwnership, the actor also lacks the ChangeOwnership privilege.
			if ((effective & (int) prms) == 0 && (prms != LansaRel.Core.ePermission.ReadPermissions && prms != LansaRel.Core.ePermission.ChangePermissions && prms != LansaRel.Core.ePermission.TakeOwnership || ownerACRID != actor.ID && !actor.userGroups.Contains(ownerACRID)) && (prms != LansaRel.Core.ePermission.TakeOwnership || (actor.Privilege & (int) ePrivilege.ChangeOwnership) == 0)) //allow the owner to read/change permission
			{
				this.CheckAudit((LansaRel.Core.eAudit) prms, false);
				throw new LansaRel.Core.LessPermissionException(this, actor, prms);
			}
		}

		/// <summary>
		/// The caller needs TakeOwnership, and the new owner must itself pass the TakeOwnership
		/// check. Success is logged before the field changes, so the log carries the old and new
		/// owner IDs.
		/// </summary>
		public void SetOwner(string actorID)
		{
			if (peer.IsRemote)
			{
				Web_SetOwner(actorID);
				return;
			}
			try
			{
				CheckPermission(ePermission.TakeOwnership);
				Actor actor = new Actor(peer, actorID);
				CheckActorPermission(actor, ePermission.TakeOwnership);
				
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("UPDATE {0} SET OwnerACRID='{1}' WHERE DID={2}", LansaRel.Core.DBTable.Document, SqlText(actorID), id);
				dbCommand.ExecQuery(cmdStr);
				HandleSuccess(eAction.ChangeSecurity, eAudit.TakeOwnership, RC.Descriptions.TakeOwnership, ownerACRID, actorID);
				ownerACRID = actorID;
			}
			catch(Exception e)
			{
				HandleFail(eAction.ChangeSecurity, eAudit.TakeOwnership, e, RC.Descriptions.TakeOwnership, ownerACRID, actorID);
			}
		}

		private void Web_SetOwner(string actorID)
		{
			try
			{
				peer.lansarelService.Document_SetOwner(id, actorID);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetOwner(actorID);
			}
		}

		/// <summary>
		/// Lists each ACRID with an explicit permission row, audited as ReadPermissions success or
		/// failure.
		/// </summary>
		public Enumerator EnumPermissions()
		{
			if (peer.IsRemote)
				return this.Web_EnumPermissions();

			CheckPermission(ePermission.ReadPermissions);
			Enumerator enu = new Enumerator();
			try
			{
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("SELECT ACRID FROM {0} WHERE DID={1} ", LansaRel.Core.DBTable.DocumentPermission, id);
				DataRow[] rows;
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0)
				{
					for (int i=0; i<rows.Length; i++)
						enu.Add(rows[i][0]);
				}
			}
			catch(Exception ex)
			{
				this.CheckAudit(eAudit.ReadPermissions, false);
				throw new DocumentException(this, ex);
			}
			CheckAudit(eAudit.ReadPermissions, true);
			return enu;
		}

		private Enumerator Web_EnumPermissions()
		{
			string arr;
			try
			{
				arr = peer.lansarelService.Document_EnumPermissions(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_EnumPermissions();
			}
			return new Enumerator(arr);
		}

		/// <summary>
		/// Combines the actor's own row, the IP-range trustee row for this peer's address and every
		/// group row. For example, a user row allowing 01 and a group row allowing 10 give 11;
		/// denies are ORed the same way.
		/// </summary>
		internal void Get_Permission(Actor actor, ref int allowed, ref int disAllowed)
		{
			allowed = disAllowed = 0;
			
			DataRow[] rows;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			string cmdStr;
			string ids = "'" + SqlText(actor.ID) + "'";
			ids += string.Format(",'{0}'", (int) eTrustee.IPRange + "|" + peer.IP);

			actor.userGroups.Reset();
			while (actor.userGroups.MoveNext())
				ids += string.Format(",'{0}'", SqlText(Convert.ToString(actor.userGroups.Current)));

			cmdStr = string.Format("SELECT Allow, DisAllow FROM {0} WHERE DID={1} AND ACRID IN ({2})", LansaRel.Core.DBTable.DocumentPermission, id, ids);
			dbCommand.ExecQuery(cmdStr, out rows);
			for (int i=0; i<rows.Length; i++) //Combine all permissios for all user's groups
			{
				allowed |= Convert.ToInt32(rows[i][0]);
				disAllowed |= Convert.ToInt32(rows[i][1]);
			}
		}

		/// <summary>
		/// Unlike Get_Permission, this reads only the exact ACRID row with no group merging. If
		/// that row is missing, the ref values are left as the caller passed them.
		/// </summary>
		public void GetPermission(string actorID, ref int allowed, ref int disAllowed)
		{
			if (peer.IsRemote)
			{
				Web_GetPermission(actorID, ref allowed, ref disAllowed);
				return;
			}
			CheckPermission(ePermission.ReadPermissions);
			try
			{
				DataRow[] rows;
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("SELECT Allow, DisAllow FROM {0} WHERE DID={1} and ACRID='{2}'", LansaRel.Core.DBTable.DocumentPermission, id, SqlText(actorID));
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0)
				{
					allowed = Convert.ToInt32(rows[0][0]);
					disAllowed = Convert.ToInt32(rows[0][1]);
				}
			}
			catch(Exception ex)
			{
				this.CheckAudit(eAudit.ReadPermissions, false);
				throw new DocumentException(this, ex);
			}
			CheckAudit(eAudit.ReadPermissions, true);
		}

		public void Web_GetPermission(string actorID, ref int allowed, ref int disAllowed)
		{
			try
			{
				peer.lansarelService.Document_GetPermission(id, actorID, ref allowed, ref disAllowed);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_GetPermission(actorID, ref allowed, ref disAllowed);
			}
		}


		/// <summary>
		/// Accepts either SecurityDesc objects or their serialized strings. Only the first
		/// element's type is tested, and then the whole list is converted.
		/// </summary>
		public void SetPermission(ArrayList acl)
		{
			if (peer.IsRemote)
			{
				Web__SetPermission(acl);
				return;
			}

			CheckPermission(ePermission.ChangePermissions); //Check caller's own Permission (Inhreit and explicit)

            if (acl.Count > 0 && acl[0] is string)
            {
                ArrayList aux = new ArrayList();
                foreach (string str in acl)
                    aux.Add(SecurityDriver.SecurityDesc.DeSerialize(str));
                acl = aux;
            }

			SetPermission(new DBCommand(peer.Config.OleDBConnectionString), acl);
		}

		private void Web__SetPermission(ArrayList acl)
		{
			try
			{
				ArrayList aux = new ArrayList();
				foreach(SecurityDriver.SecurityDesc desc in acl)
					aux.Add(desc.Serialize());
				peer.lansarelService.Document__SetPermission(id, aux.ToArray());
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, exp);
				Web__SetPermission(acl);
			}
		}

		/// <summary>
		/// Each entry is first inserted. Any exception from the insert, such as an existing row,
		/// falls back to an update of that ACRID's masks.
		/// </summary>
		private void SetPermission(DBCommand dbCommand, ArrayList acl)
		{
			string cmdStr;
			foreach(SecurityDriver.SecurityDesc st in acl)
			{
				try
				{
					cmdStr = string.Format("Insert Into {0} (DID, ACRID, Allow, DisAllow) Values ({1}, '{2}', {3}, {4} )", LansaRel.Core.DBTable.DocumentPermission, id, SqlText(st.ActorID), st.Allowed, st.Denied);
					dbCommand.ExecQuery(cmdStr, false);
				}
				catch
				{
					cmdStr = string.Format("Update {0} Set Allow={1}, DisAllow={2} Where DID={3} And ACRID='{4}'", LansaRel.Core.DBTable.DocumentPermission, st.Allowed, st.Denied, id, SqlText(st.ActorID));
					dbCommand.ExecQuery(cmdStr);
				}
			}
		}

		/// <summary>
		/// Sets one trustee's masks, or every trustee's when actorID is empty or null. It logs a
		/// readable summary of bits added and removed. A value of -1 leaves that side out of the
		/// summary, both -1 does nothing, and 0 and 0 removes the rows.
		/// </summary>
		public void SetPermission(string actorID, int allowed, int disAllowed)
		{
			
			if (allowed == -1 && disAllowed == -1)
				return;
			string summary = "";
			if (peer.IsRemote)
			{
				Web_SetPermission(actorID, allowed, disAllowed);
				return;
			}
			DBCommand dbCommand;
			try
			{
				CheckPermission(ePermission.ChangePermissions); //Check caller's own Permission (Inhreit and explicit) not of actorID
				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

				string cmdStr;
				// With no actor, the extra filter is empty, so the UPDATE or DELETE below affects
				// every permission row of this document.
				string addStr = actorID == "" || actorID == null ? "" : " AND ACRID='" + SqlText(actorID) + "'";

				string	subject = actorID == "" || actorID == null ? RC.Descriptions.AllUsers : this.peer.Actors.GetInfo(actorID).FullName;
	
				cmdStr = string.Format("SELECT Allow, DisAllow FROM {0} WHERE DID={1}", LansaRel.Core.DBTable.DocumentPermission, id);
				cmdStr += addStr;
				DataRow[] rows;
				dbCommand.ExecQuery(cmdStr, out rows);

				if (allowed == 0 && disAllowed == 0)
				{
					summary = string.Format(RC.Descriptions.PermissionsRemove, subject);
				}
				else
				{
					int oldAllowed;
					int oldDisAllowed;
					oldAllowed = oldDisAllowed = 0;
					if (rows.Length > 0)
					{
						oldAllowed = Convert.ToInt32(rows[0][0]);
						oldDisAllowed = Convert.ToInt32(rows[0][1]);
					}

					int addAllow, addDisallow;
					addAllow = addDisallow = 0;
					int removeAllow = 0;
					int removeDisAllow = 0;
					// For example, old allow 0110 and new allow 0011 give added 0001 and removed
					// 0100.
					if (allowed != -1)
					{
						addAllow = allowed & ~oldAllowed;
						removeAllow = ~allowed & oldAllowed;
					}
					if (disAllowed != -1)
					{
						addDisallow = disAllowed & ~oldDisAllowed;
						removeDisAllow = ~disAllowed & oldDisAllowed;
					}

					if (allowed != -1)
					{
						if (addAllow != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.PermissionAllowed, subject, eEnums.Get((ePermission) addAllow));
						// Removed allows that are now denied are left out of the removal line,
						// since the deny line already reports them. For example, old allow 0100
						// and new deny 0100 produce only a deny line.
						if (removeAllow != 0 && (removeAllow & ~addDisallow) != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.PermissionRemove, subject, eEnums.Get((ePermission) (removeAllow & ~ addDisallow)));
					}
					if (disAllowed != -1)
					{
						if (addDisallow != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.PermissionDenied, subject, eEnums.Get((ePermission) addDisallow));
						if (removeDisAllow != 0 && (removeDisAllow & ~addAllow) != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.PermissionRemoveDeny, subject, eEnums.Get((ePermission) (removeDisAllow & ~addAllow))); 
					}
				}
				
				// If a row exists it is deleted or updated; if none exists, a row is inserted only
				// when some bit is set.
				if (rows.Length > 0)
				{
					if (allowed == 0 && disAllowed == 0)
					{
						cmdStr = string.Format("DELETE FROM {0} WHERE DID={1}", LansaRel.Core.DBTable.DocumentPermission, id);
					}
					else
					{
						cmdStr = string.Format("UPDATE {0} SET Allow={1}, DisAllow={2} WHERE DID={3}", LansaRel.Core.DBTable.DocumentPermission, allowed, disAllowed, id);
					}
					cmdStr += addStr;
					dbCommand.ExecQuery(cmdStr);
				}
				else
				{
					if (!(allowed == 0 && disAllowed == 0))
					{
						cmdStr = string.Format("INSERT INTO {0} (DID, ACRID, Allow, DisAllow) VALUES ({1}, '{2}', {3}, {4} )", LansaRel.Core.DBTable.DocumentPermission, id, SqlText(actorID), allowed, disAllowed);
						dbCommand.ExecQuery(cmdStr);
					}
				}
			}
			catch (Exception e)
			{
				HandleFail(eAction.ChangeSecurity, eAudit.ChangePermissions, e, summary.Trim());
			}
			HandleSuccess(eAction.ChangeSecurity, eAudit.ChangePermissions, summary.Trim());

			// The cached masks change only if they concern the current actor: set directly for all
			// users, or reloaded when the trustee is the actor, one of its groups or this peer's
			// IP-range trustee.
			if (actorID == null || actorID == "")
			{
				this.allowed = allowed;
				this.disAllowed = disAllowed;
			}
			else if (actorID == peer.Actor.ID || peer.Actor.userGroups.Contains(actorID) || actorID == ((int) eTrustee.IPRange + "|" + peer.IP))
			{
				this.InitPermission();
			}

			// Changing the root's permissions raises the space-wide event, because other documents
			// inherit them.
			if (this.id == 0)
				this.peer.EventServer.OnSpaceSecurityChanged(id, null);
		}

		private void Web_SetPermission(string actorID, int allowed, int disAllowed)
		{
			try
			{
				peer.lansarelService.Document_SetPermission(id, actorID, allowed, disAllowed);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetPermission(actorID, allowed, disAllowed);
			}
		}

		/// <summary>
		/// Listing audit trustees needs the ManageAuditing privilege, not a document permission.
		/// </summary>
		public Enumerator EnumAudits()
		{
			if (peer.IsRemote)
				return this.Web_EnumAudits();

			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			Enumerator enu = new Enumerator();
			try
			{
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("SELECT ACRID FROM {0} WHERE DID={1}", LansaRel.Core.DBTable.DocumentAudit, id);
				DataRow[] rows;
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0)
				{
					for (int i=0; i<rows.Length; i++)
						enu.Add(rows[i][0]);
				}
			}
			catch(Exception ex)
			{
				throw new DocumentException(this, ex);
			}
			return enu;
		}

		private Enumerator Web_EnumAudits()
		{
			string arr;
			try
			{
				arr = peer.lansarelService.Document_EnumAudits(id);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_EnumAudits();
			}
			return new Enumerator(arr);
		}

		/// <summary>
		/// Reads the exact ACRID row. If there is none, the ref values stay as the caller passed
		/// them.
		/// </summary>
		public void GetAudit(string actorID, ref int success, ref int fail)
		{
			if (peer.IsRemote)
			{
				this.Web_GetAudit(actorID, ref success, ref fail);
				return;
			}
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			try
			{
				DataRow[] rows;
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				string cmdStr = string.Format("SELECT Success, Fail FROM {0} WHERE DID={1} and ACRID='{2}'", LansaRel.Core.DBTable.DocumentAudit, id, SqlText(actorID));
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0)
				{
					success = Convert.ToInt32(rows[0][0]);
					fail = Convert.ToInt32(rows[0][1]);
				}
			}
			catch(Exception ex)
			{
				throw new DocumentException(this, ex);
			}
		}

		public void Web_GetAudit(string actorID, ref int success, ref int fail)
		{
			try
			{
				peer.lansarelService.Document_GetAudit(id, actorID, ref success, ref fail);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_GetAudit(actorID, ref success, ref fail);
			}
		}

		/// <summary>
		/// Works like SetPermission but on the success and failure audit masks. It needs both
		/// ManageAuditing and ChangePermissions, and follows the same rules for -1, for 0 and 0,
		/// and for an empty actor.
		/// </summary>
		public void SetAudit(string actorID, int success, int fail)
		{
			if (success == -1 && fail == -1)
				return;
			if (peer.IsRemote)
			{
				Web_SetAudit(actorID, success, fail);
				return;
			}

			string summary = "";
			DBCommand dbCommand;
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing); //Check caller's own auditing privilege not of actorID
				//Also caller should also have access to change Permission to change the audit because of inheritance
				CheckPermission(ePermission.ChangePermissions); //Check caller's own Permission (Inhreit and explicit) not of actorID
				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

				string cmdStr;
				string addStr = actorID == "" || actorID == null ? "" : " AND ACRID='" + SqlText(actorID) + "'";

				string	subject = actorID == "" || actorID == null ? RC.Descriptions.AllUsers : this.peer.Actors.GetInfo(actorID).FullName;

				cmdStr = string.Format("SELECT Success, Fail From {0} Where DID={1}", LansaRel.Core.DBTable.DocumentAudit, id);
				
				cmdStr +=  addStr;
				DataRow[] rows;
				dbCommand.ExecQuery(cmdStr, out rows);

				if (success == 0 && fail == 0)
				{
					summary = string.Format(RC.Descriptions.AuditsRemove, subject);
				}
				else
				{
					int oldSuccess;
					int oldFail;
					oldSuccess = oldFail = 0;
					if (rows.Length > 0)
					{
						oldSuccess = Convert.ToInt32(rows[0][0]);
						oldFail = Convert.ToInt32(rows[0][1]);
					}

					int addSuccess, addFail;
					addSuccess = addFail = 0;
					int removeSuccess = 0;
					int removeFail = 0;
					if (success != -1)
					{
						addSuccess = success & ~oldSuccess;
						removeSuccess = ~success & oldSuccess;
					}
					if (fail != -1)
					{
						addFail = fail & ~oldFail;
						removeFail = ~fail & oldFail;
					}

					if (success != -1)
					{
						if (addSuccess != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.AuditSucceed, subject, eEnums.Get((eAudit) addSuccess));
						if (removeSuccess != 0&& (removeSuccess & ~ addFail) != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.AuditRemove, subject, eEnums.Get((eAudit) (removeSuccess & ~ addFail)));
					}
					if (fail != -1)
					{
						if (addFail != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.AuditFailed, subject, eEnums.Get((eAudit) addFail));
						if (removeFail != 0 && (removeFail & ~addSuccess) != 0)
							summary += "\r\n" + string.Format(RC.Descriptions.PermissionRemoveDeny, subject, eEnums.Get((eAudit) (removeFail & ~addSuccess))); 
					}
				}
				
				if (rows.Length > 0)
				{
					if (success == 0 && fail == 0)
					{
						cmdStr = string.Format("DELETE from {0} WHERE DID={1}", LansaRel.Core.DBTable.DocumentAudit, id);
					}
					else
					{
						cmdStr = string.Format("UPDATE {0} SET Success={1}, Fail={2} where DID={3}", LansaRel.Core.DBTable.DocumentAudit, success, fail, id);
					}
					cmdStr += addStr;
				}
				else
				{
					if (success != 0 || fail != 0)
					{
						cmdStr = string.Format("INSERT INTO {0} (DID, ACRID, Success, Fail) values ({1}, '{2}', {3}, {4})", LansaRel.Core.DBTable.DocumentAudit, id, SqlText(actorID), success, fail);
					}
				}
				// A single execution covers the delete, update and insert branches chosen above.
				dbCommand.ExecQuery(cmdStr);
			}
			catch (Exception e)
			{
				HandleFail(eAction.ChangeAudit, eAudit.None, e, summary.Trim());
			}
			HandleSuccess(eAction.ChangeAudit, eAudit.None, summary.Trim());
			
			if (actorID == null || actorID == "")
			{
				this.auditSuccess = success;
				this.auditFailure = fail;
			}
			else if (actorID == peer.Actor.ID || peer.Actor.userGroups.Contains(actorID) || actorID == ((int) eTrustee.IPRange + "|" + peer.IP))
			{
				this.InitAudit();
			}

			if (this.id == 0)
				this.peer.EventServer.OnSpaceSecurityChanged(id, null);
		}

		private void Web_SetAudit(string actorID, int success, int fail)
		{
			try
			{
				peer.lansarelService.Document_SetAudit(id, actorID, success, fail);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_SetAudit(actorID, success, fail);
			}
		}
        #endregion

        #region Versions

        /// <summary>
        /// All applies no IsRemoved filter. Each row becomes a Version through GetVersion, so the
        /// ReadData check and audit run once per version. No rows throws, except for Removed, which
        /// returns null.
        /// </summary>
        public Enumerator EnumVersions(eVersions versions)
		{
			if (peer.IsRemote)
				return Web_EnumVersions(versions);

			try
			{
				string cmdStr = "";
				switch(versions)
				{
					case eVersions.Removed:
						cmdStr = "and IsRemoved=1";
						break;
					case eVersions.Noraml:
						cmdStr = "and IsRemoved=0";
						break;
				}

				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				cmdStr = string.Format("SELECT version FROM {0} WHERE DID={1} " + cmdStr, LansaRel.Core.DBTable.DocumentVersion, id);
				DataRow[] rows;
				dbCommand.ExecQuery(cmdStr, out rows);
				if (rows.Length > 0)
				{
					Enumerator enu = new Enumerator();
					foreach(DataRow dr in rows)
						enu.Add(GetVersion(dr[0].ToString()));
					return enu;
				}
				if (versions != eVersions.Removed)
					throw new Exception(RC.Messages.IsNot.VersionFound);
			}
			catch (Exception ex)
			{
				throw new DocumentException(this, ex);
			}
			return null;
		}

		private Enumerator Web_EnumVersions(eVersions versions)
		{
			Array arr;
			try
			{
				arr = peer.lansarelService.Document_EnumVersions(id, versions);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_EnumVersions(versions);
			}
			Enumerator enu = new Enumerator();
			foreach(string s in arr)
				enu.Add(new Version(peer, s));
			return enu;
		}


		/// <summary>
		/// The last version.
		/// </summary>
		public Version GetVersion()
		{
			// Passing null selects the current last version.
			return GetVersion(null);
		}

		public Version GetVersion(string version)
		{
			return GetVersion(null, version);
		}

		/// <summary>

		///  Get particular version or the last version if no version specified

		/// </summary>

		/// <param name="version"></param>

		/// <returns></returns>

		internal Version GetVersion(DBCommand dbCommand, string version)
		{
			// Returns the requested version, or the last one when version is null. A caller may
			// pass its own DBCommand so the read joins an open transaction.
			if (peer.IsRemote)
				return Web_GetVersion(version);

			// CoreAdmin actors skip the ReadData permission check. The read is still audited.
			if ((peer.Actor.Privilege & (int) ePrivilege.CoreAdmin) == 0)
				CheckPermission(ePermission.ReadData);
			Version ver;
			try
			{
				if (dbCommand == null)
					dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				if (version == null)
					ver = new Version(dbCommand, this, this.LastVersion);
				else
					ver = new Version(dbCommand, this, version);
			}
			catch(Exception ex)
			{
				CheckAudit(eAudit.ReadData, false);
				throw new LansaRelException(ex.Message, ex);
			}
			CheckAudit(eAudit.ReadData, true);
			return ver;
		}

		private Version Web_GetVersion(string version)
		{
			string s;
			try
			{
				s = peer.lansarelService.Document_GetVersion(id, version);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_GetVersion(version);
			}
			return new Version(peer, s);
		}
        #endregion

        #region RDF Metadata Operations

        /// <summary>
        /// Persists metadata, then logs any accumulated classification changes once and clears
        /// them. itemplate is reset so IsTemplate picks up a changed Template value.
        /// </summary>
        public bool WriteMetadata()
		{
			bool ret = WriteMetadata(null, false);
			if (this.classificationChangeDescription != null)
				HandleSuccess(eAction.ChangeClassification, eAudit.None, this.classificationChangeDescription);
			this.classificationChangeDescription = null;
			this.itemplate = -1;
			return ret;
		}

		internal bool WriteMetadata(DBCommand dbCommand)
		{
			return WriteMetadata(dbCommand, false);
		}

		/// <summary>
		/// Needs WriteMetadata. If application properties changed, they are written into the
		/// current version's file before the RDF statements are stored, so file and store agree.
		/// isNewDoc is passed inverted to InsertRDF.
		/// </summary>
		private bool WriteMetadata(DBCommand dbCommand, bool isNewDoc)
		{
			if (peer.IsRemote)
				return Web_WriteMetadata();
			CheckPermission(ePermission.WriteMetadata);
			try
			{
                // The file is touched only if the document is not named ~~~, has an application
                // schema and has pending property changes.
                if (this.Name != "~~~" && this.metadata.AppSchemaID != "" && this.metadata.UpdatedAppProps.Keys.Count > 0)
				{
					File file = this.GetVersion(dbCommand, null).File;
					if (file.Exist())
					{
						// A file that no longer matches its application schema is refused instead
						// of being rewritten.
						if (file.isValid(this.metadata.AppSchemaID) == false)
							throw new DocumentException(this, RC.Messages.IncorrectFileType);
						file.SetProperties(this.metadata.AppSchemaID, this.metadata.UpdatedAppProps);
                        this.metadata.UpdatedAppProps.Clear();
					}
				}

				if (dbCommand == null)
					peer.RdfDB.InsertRDF(metadata, !isNewDoc);
				else
					peer.RdfDB.InsertRDF(dbCommand, metadata, !isNewDoc);
			}
			catch(Exception e)
			{
				// Reflection-based property writers surface as TargetInvocationException, so the
				// inner exception is reported instead.
				if (e is TargetInvocationException)
					e = e.InnerException;
				this.CheckAudit(eAudit.WriteMetadata, false);
				throw new DocumentException(this, e);
			}
			this.CheckAudit(eAudit.WriteMetadata, true);
			return true;
		}

		private bool Web_WriteMetadata()
		{
			bool ret = false;
			try
			{
				ret = peer.lansarelService.Document_WriteMetadata(id, metadata.Serialize());
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_WriteMetadata();
			}
			try
			{
				// Pending property changes are cleared only after the service accepted the
				// metadata.
				this.metadata.UpdatedAppProps.Clear();
				return ret;
			}
			catch(Exception e)
			{
				throw new DocumentException(this, e);
			}
		}
        #endregion

        #region Helper functions.
        //Helper
        private void CheckFileAccess()
		{
			// Only positive IDs are checked for deletion, so temporary documents can still be
			// opened whatever their Deleted value. Expiry applies to every document.
			if (id > 0 && this.Deleted != eDelete.NULL)
			{
				Activity deleteAct = this.peer.Activities.Get(this.Deleted == eDelete.Shred ? eAction.Shred : eAction.Remove, id, LastVersion);
				throw new DocumentException(this, string.Format(RC.Messages.Already.Delete, Name, deleteAct.ActorName));
			}
			if (this.Expired)
			{
				throw new DocumentException(this, string.Format(RC.Messages.Already.Expired, Name));
			}
		}
        #endregion

        #region Workspace operations

        public int Open()
		{
			return this.Open(false, false);
		}

		public int Open(bool calledFromRemote)
		{
			return Open(calledFromRemote, false);
		}

		/// <summary>
		/// Records an Open activity and copies the last version into the actor's workspace under
		/// the activity ID. It returns the activity ID the caller should use later. On a
		/// non-default instance, a local mirror activity points back to the peer's activity through
		/// DIDTemp, and its ID is returned instead.
		/// </summary>
		public int Open(bool calledFromRemote, bool isManualReturn)
		{
			int remoteActId = 0;
			int peerActId = 0;
			if (peer.IsRemote)
			{
				remoteActId = Web_Open();
			}
			else
			{
				try
				{
                    //If document has been deleted 
					CheckFileAccess();
					
					CheckPermission(ePermission.ReadData);
					CheckPermission(ePermission.ReadMetadata);
					// Both variables start as the peer's activity ID. remoteActId is replaced by
					// the local mirror ID when one is created, and the cleanup below tells the two
					// apart.
					remoteActId = peerActId = peer.Activities.Add(eAction.Open, this);

					if (peer.IsDefaultInstance == false)
					{
						int localActId = 0;
						try
						{
							// If the mirror cannot be linked, it is removed and the error is
							// rethrown, so no half-made local activity remains.
							localActId = Peers.LocalPeer.Activities.Add(eAction.Open, this);
							Peers.LocalPeer.Activities.Update(localActId, "DIDTemp = " + remoteActId);
							remoteActId = localActId;
						}
						catch
						{
							Peers.LocalPeer.Activities.Remove(localActId);
							throw;
						}
					}

					if (calledFromRemote)
                    {
						// A call from a remote peer marks the activity and skips the workspace
						// copy, because the file is delivered elsewhere.
						peer.Activities.Update(remoteActId, "PeerName = '_remote_'");
                    }
					else
                    {
                        System.IO.Directory.CreateDirectory(this.peer.Actor.LocalWorkspace);
                        string path = GetLocalPath(remoteActId);
                        GetVersion(null).File.CopyTo(path, isManualReturn);
                        System.IO.FileInfo fi = new System.IO.FileInfo(path);
                        // The list is wrapped in commas so only whole extensions match. ",.xls,"
                        // is found, but ",.xlsx," is not.
                        if(",.xls,.xla,.xlt,.xlm,.xlc,.xlw,".IndexOf(',' + fi.Extension.ToLower() + ',') != -1) //keep the oroginal workspace file for "Open With" excel dcument
                            fi.LastWriteTime = fi.CreationTime;
						// Received collaboration copies record the sender's peer, document ID and
						// version on the local activity for use on return. Plain receives are
						// tried first, then read-only ones.
						if (this.id < 0) //Update the reciver Info. It is not removed to support undo open.
						{
							Activity recvAct = this.peer.Activities.Get(eAction.Receive, this.id);
							if (recvAct.ID == 0)
								recvAct = this.peer.Activities.Get(eAction.ReceiveReadOnly, this.id);
							if (recvAct.SourcePeerName != null)
								Peers.LocalPeer.Activities.Update(remoteActId, string.Format("ReciverPeerName = '{0}', DIDTemp = {1}, DocVersion = '{2}'", recvAct.SourcePeerName.Replace("'", "''"), recvAct.DocID, recvAct.DocVersion));
						}
					}
				}
				catch(Exception e)
				{
					// Both activities are removed on failure, with the local one only when it
					// differs from the peer's.
					peer.Activities.Remove(peerActId);
					if (remoteActId != peerActId)
						Peers.LocalPeer.Activities.Remove(remoteActId);
					HandleFail(eAction.Open, eAudit.ReadData, e);
				}
				HandleSuccess(eAction.Open, eAudit.ReadData);
			}

			// A non-default local peer raises its own event as well; the local peer's event fires
			// in every case.
			if (peer.IsRemote == false && peer.IsDefaultInstance == false)
				peer.EventServer.OnDocumentOpened(remoteActId, null);
			Peers.LocalPeer.EventServer.OnDocumentOpened(remoteActId, null);

			return remoteActId;
		}

		/// <summary>
		/// Asks the service to open the document, then mirrors the open locally with DIDTemp
		/// pointing at the remote activity. The file is copied under the local ID, which is
		/// returned. On failure, the local activity is removed and the exception rethrown.
		/// </summary>
		private int Web_Open()
		{
			int remoteActId = 0;
			int localActId = 0;
			try
			{
				try
				{
					remoteActId = peer.lansarelService.Document_Open(id);
				}
				catch(Exception exp)
				{
					ExceptionWrapper.HandleWebException(peer, this, exp);
					return this.Web_Open();
				}
				localActId = Peers.LocalPeer.Activities.Add(eAction.Open, this);
				Peers.LocalPeer.Activities.Update(localActId, "DIDTemp = " + remoteActId);
				string path = GetLocalPath(localActId);
				GetVersion(null).File.CopyTo(path);
				System.IO.FileInfo fi = new System.IO.FileInfo(path);
                if (",.xls,.xla,.xlt,.xlm,.xlc,.xlw,".IndexOf(',' + fi.Extension.ToLower() + ',') != -1)  //keep the oroginal workspace file for "Open With" excel dcument
                    fi.LastWriteTime = fi.CreationTime;

				return localActId;
			}
			catch
			{
				Peers.LocalPeer.Activities.Remove(localActId);
				throw;
			}
		}

		/// <summary>
		/// Cancels an open given the ID returned by Open, mapping a local mirror ID to the peer's
		/// activity through DIDTemp. If the current actor holds the checkout, it is closed as a
		/// CheckIn without new content and the status restored. The workspace folder is deleted
		/// afterward, ignoring errors.
		/// </summary>
		public void UndoOpen(int actId)
		{
			if (peer.IsRemote)
			{
				Activity localAct = Peers.LocalPeer.Activities.Get(actId);
				localAct.Activate(false, eAction.UndoOpen, peer.Actor);
				Web_UndoOpen(localAct.DIDTemp);
			}
			else
			{
				if (peer.IsDefaultInstance == false)
				{
					Activity localAct = Peers.LocalPeer.Activities.Get(actId);
					localAct.Activate(false, eAction.UndoOpen, peer.Actor);
					Peers.LocalPeer.EventServer.OnDocumentReturned(actId, null);
					actId = localAct.DIDTemp;
				}

				Activity remoteAct = this.peer.Activities.Get(actId);
				if (remoteAct.ID == 0)
					throw new DocumentException(this, RC.Messages.IsNot.Open);
				
				remoteAct.Activate(false, eAction.UndoOpen, peer.Actor);
				Activity coAct = this.peer.Activities.Get(eAction.CheckOut, id, LastVersion);
				if (coAct.ActorID == this.Peer.Actor.ID)
				{
					coAct.Activate(false, eAction.CheckIn, peer.Actor);
					this.UpdateStatus();
				}
			}

			try
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(GetLocalPath(actId));
				fi.Delete();
				System.IO.Directory.Delete(fi.DirectoryName, true);
			}
			catch{}
			if (peer.IsRemote == false && peer.IsDefaultInstance == false)
				peer.EventServer.OnDocumentReturned(actId, null);
			Peers.LocalPeer.EventServer.OnDocumentReturned(actId, null);
		}

		private void Web_UndoOpen(int actId)
		{
			try
			{
				peer.lansarelService.Document_UndoOpen(id, actId);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_UndoOpen(actId);
			}
		}

		/// <summary>
		/// Only checks the ExecuteDocument permission.
		/// </summary>
		public void Execute()
		{
			this.CheckPermission(LansaRel.Core.ePermission.ExecuteDocument);
		}

		/// <summary>
		/// Returns a workspace copy. If the file differs from the last version, it is checked in,
		/// with a checkout done first when needed. Documents with negative IDs go back to the
		/// sending peer instead. The activity is then completed and the workspace folders removed.
		/// </summary>
		public void Return(int actId, bool ignoreVersionChangeException)
		{
			try
			{
				string path = GetLocalPath(actId);
				if (System.IO.File.Exists(path))
				{
					bool changed = GetVersion(null).File.IsDiffer(path);
					if (this.ID < 0)
					{
						this.CollaborationReturn(actId, changed, ignoreVersionChangeException);
					}
					else
					{
						bool chkout = false;
						// chkout reports whether a checkout already existed before
						// ReturnInitiated. The return true case means the content must be checked
						// in.
						if (this.ReturnInitiated(actId, changed, ignoreVersionChangeException, ref chkout))
						{
							try
							{
								this.CheckIn(path);
							}
							catch(Exception e)
							{
								// Only a checkout started by this return is undone on failure; an
								// earlier checkout by the user is kept.
								if (chkout == false)
									this.UndoCheckout();
								throw new DocumentException(this, e);
							}
						}
					}
					ReturnCompleted(actId);
					try
					{
						System.IO.FileInfo fi = new System.IO.FileInfo(path);
						System.IO.Directory.Delete(fi.DirectoryName, true);
						// Removes the per-document folder above the activity folder.
						// Directory.Delete without recursion fails on a non-empty folder, and that
						// error is ignored, so other open copies survive.
						System.IO.Directory.Delete(fi.Directory.Parent.FullName);
					}
					catch{}
				}
				else
				{
					throw new DocumentException(this, RC.Messages.IsNot.InWorkspace, new System.IO.FileNotFoundException(path));
				}
			}
			catch(UnauthorizedException) //Throw as it is (Without Logging) because this is TimeOut exception and error descr is already logged at that time.
			{
				throw;
			}
			catch(Exception e)
			{
				HandleFail(eAction.Return, eAudit.None, e);
			}
		}

		public void Web_ReturnCompleted(int actId)
		{
			try
			{
				peer.lansarelService.Document_Return_Completed(id, actId);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_ReturnCompleted(actId);
			}
		}

		/// <summary>
		/// Marks the open activity as returned, resolving a local mirror ID to the peer's activity
		/// through DIDTemp on a non-default instance. For negative IDs, the local peer's activity
		/// is used directly.
		/// </summary>
		public void ReturnCompleted(int actId)
		{
			Activity remoteAct = null;
			if (peer.IsRemote)
			{
				remoteAct = Peers.LocalPeer.Activities.Get(actId);
				Web_ReturnCompleted(remoteAct.DIDTemp);
			}
			else
			{
				if (this.ID < 0)
				{
					remoteAct = Peers.LocalPeer.Activities.Get(actId);
				}
				else
				{
					if (peer.IsDefaultInstance == false)
					{
						remoteAct = Peers.LocalPeer.Activities.Get(actId);
						remoteAct.Activate(false, eAction.Return, peer.Actor);
						Peers.LocalPeer.EventServer.OnDocumentReturned(actId, null);
						actId = remoteAct.DIDTemp;
					}
					remoteAct = this.Peer.Activities.Get(actId);
				}
			}

			remoteAct.Activate(false, eAction.Return, peer.Actor);
			HandleSuccess(eAction.Return, eAudit.None);

			if (peer.IsRemote == false && peer.IsDefaultInstance == false)
				peer.EventServer.OnDocumentReturned(actId, null);
			Peers.LocalPeer.EventServer.OnDocumentReturned(actId, null);
		}

		/// <summary>
		/// Decides whether a returned copy must be checked in. A changed file needs the checkout
		/// free or held by this actor, and the version unchanged since opening unless ignored; a
		/// free checkout is taken here. An unchanged file held checked out by this actor just
		/// closes the checkout.
		/// </summary>
		public bool ReturnInitiated(int actId, bool fileChanged, bool ignoreVersionChangeException, ref bool chkout)
		{
			if (peer.IsRemote)
			{
				Activity localAct = Peers.LocalPeer.Activities.Get(actId);
				return this.Web_ReturnInitiated(localAct.DIDTemp, fileChanged, ignoreVersionChangeException, ref chkout);
			}

			// Clearing the cached version and Deleted value makes the checks below use the stored
			// state at return time.
			this.lastversion = null; //To get latest version at the time of return
			string ver = LastVersion;
            ideleted = -1;
			if (this.Deleted != eDelete.NULL)
			{
				Activity deleteAct = this.peer.Activities.Get(this.Deleted == eDelete.Shred ? eAction.Shred : eAction.Remove, id, LastVersion);
				throw new DocumentException(this, string.Format(RC.Messages.Already.Delete, Name, deleteAct.ActorName));
			}

			if (peer.IsDefaultInstance == false)
			{
				Activity localAct = Peers.LocalPeer.Activities.Get(actId);
				// On a non-default instance, the local activity points to the peer's Open activity
				// through DIDTemp.
				actId = localAct.DIDTemp;
			}
			Activity actOpen = this.Peer.Activities.Get(actId);
			Activity actCheckOut = this.Peer.Activities.Get(eAction.CheckOut, id, ver);
			bool docVerChanged = actOpen.DocVersion != ver;
			chkout = actCheckOut.ID != 0;
			bool theUser = chkout && (actCheckOut.ActorID == this.Peer.Actor.ID);

			// For example, a changed file, no checkout and the same version checks out and returns
			// true. A changed file whose version moved since opening throws VersionChanged unless
			// ignoreVersionChangeException is set.
			if (fileChanged)
			{
				if (chkout == false || theUser)
				{
					if (docVerChanged == false || ignoreVersionChangeException)
					{
						if (chkout == false)
						{
							this.istatus = -1;
							this.CheckOut();
						}
						return true;
					}
					throw new DocumentException(this, string.Format(RC.Messages.Already.VersionChanged, this.Name));
				}
				throw new DocumentException(this, string.Format(RC.Messages.Already.CheckOut, this.Name, actCheckOut.ActorName));
			}
			else if (theUser)
			{
				actCheckOut.Activate(false, eAction.CheckIn, peer.Actor);
				this.UpdateStatus();
			}
			return false;
		}

		public bool Web_ReturnInitiated(int actId, bool fileChanged, bool ignoreVersionChangeException, ref bool chkout)
		{
			try
			{
				return peer.lansarelService.Document_ReturnInitiated(id, actId, fileChanged, ignoreVersionChangeException, ref chkout);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_ReturnInitiated(actId, fileChanged, ignoreVersionChangeException, ref chkout);
			}
		}
        #endregion

        #region Access/Audit Control
		/// <summary>
		/// Throws LessPermissionException if the current actor lacks prms; editions without
		/// security allow everything. The effective mask combines the cached explicit masks with
		/// the document space's when inheriting. Actors other than the owner also need
		/// ReadPermissions for any request except TakeOwnership.
		/// </summary>
		public void CheckPermission(ePermission prms)
		{
			if (Edition.Support(eFeature.Security) == false)
				return;

			int effective = allowed;
			if (inheritPermission)
			{
				effective |= this.peer.DocumentSpace.Allowed;
				effective &= ~this.peer.DocumentSpace.DisAllowed;
			}
			effective &= ~disAllowed;

			// The ReadPermissions gate is audited and reported as a ReadPermissions refusal,
			// whatever was asked.
			if (prms != ePermission.TakeOwnership && (effective & (int) ePermission.ReadPermissions) == 0 && ownerACRID != peer.Actor.ID && !peer.Actor.userGroups.Contains(ownerACRID))
			{
				this.CheckAudit(eAudit.ReadPermissions, false);
				throw new LessPermissionException(this, this.Peer.Actor, ePermission.ReadPermissions);
			}
			if ((effective & (int) prms) == 0 && (prms != ePermission.ReadPermissions && prms != ePermission.ChangePermissions && prms != ePermission.TakeOwnership || ownerACRID != peer.Actor.ID && !peer.Actor.userGroups.Contains(ownerACRID)) && (prms != ePermission.TakeOwnership || (peer.Actor.Privilege & (int) ePrivilege.ChangeOwnership) == 0))
			{
				this.CheckAudit((eAudit) prms, false);
				throw new LessPermissionException(this, peer.Actor, prms);
			}
		}

		/// <summary>
		/// Resets both masks, then ORs in every row for the actor, its groups and this peer's
		/// IP-range trustee.
		/// </summary>
		private void InitPermission()
		{
			this.allowed = disAllowed = 0;
			Get_Permission(this.Peer.Actor, ref allowed, ref disAllowed);
		}

		/// <summary>
		/// Copies the file system's security descriptors of the source path into the document ACL.
		/// Any failure, including a missing ChangePermissions, is ignored.
		/// </summary>
		internal void GetDefaultPermission(string sFilePath)
		{
			if (Edition.Support(eFeature.Security) == false)
				return;
			try
			{
				this.SetPermission(SecurityDriver.GetFileSecurityDesc(sFilePath));
			}
			catch { } //ignore any exception
		}

		/// <summary>
		/// Writes an audit entry when the audit bit is set in the success or failure mask, ORed
		/// with the document space's mask when inheriting. For example, failure mask 0100 with
		/// audit 0100 writes an entry.
		/// </summary>
		public void CheckAudit(eAudit audit, bool success)
		{
			if (audit == eAudit.None || Edition.Support(eFeature.Audit) == false)
				return;

			if (peer.IsRemote)
			{
				Web_CheckAudit(audit, success);
				return;
			}
			int tempAudit = success ? auditSuccess : auditFailure;
			if (inheritAudit)
				tempAudit |= success ? this.peer.DocumentSpace.AuditSuccess : this.peer.DocumentSpace.AuditFailure;
			if ((tempAudit & (int) audit) != 0)
				Audits.Add(peer, audit, this, success);
		}

		private void Web_CheckAudit(eAudit audit, bool success)
		{
			try
			{
				peer.lansarelService.Document_CheckAudit(id, (int) audit, success);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				this.Web_CheckAudit(audit, success);
			}
		}

		/// <summary>
		/// Mirrors InitPermission for the success and failure audit masks, ORing every row for the
		/// actor, its groups and the IP-range trustee.
		/// </summary>
		private void InitAudit()
		{
			auditSuccess = auditFailure = 0;
			DataRow[] rows;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			string cmdStr;
			string ids = "'" + SqlText(this.Peer.Actor.ID) + "'";
			ids += string.Format(",'{0}'", (int) eTrustee.IPRange + "|" + peer.IP);

			peer.Actor.userGroups.Reset();
			while (peer.Actor.userGroups.MoveNext())
					ids += string.Format(",'{0}'", SqlText(Convert.ToString(peer.Actor.userGroups.Current)));
			
			cmdStr = string.Format("SELECT Success, Fail FROM {0} WHERE DID={1} AND ACRID IN ({2})", LansaRel.Core.DBTable.DocumentAudit, id, ids);
			dbCommand.ExecQuery(cmdStr, out rows);
			for (int i=0; i<rows.Length; i++)
			{
				auditSuccess |= Convert.ToInt32(rows[i][0]);
				auditFailure |= Convert.ToInt32(rows[i][1]);
			}
		}

		#endregion

		/******** Serialization **********/

		public class SerializeDocument
		{
			/// <summary>
			/// Carries the document over XML between peer and service. For the root only the first
			/// eight fields are filled.
			/// </summary>
			public int id;
			public int allowed;
			public int disAllowed;
			public int auditSuccess;
			public int auditFailure;
			public string ownerACRID;
			public bool inheritPermission;
			public bool inheritAudit;

			public Metadata.SerializeMetadata metadata;
			public int accessLevel ;
			public eDelete deleted;
			public long expiryDate;
			public int itemplate;
			public eDocumentStatus status;
			public string lastversion;
			public int versionCount;
		}

		/// <summary>
		/// Builds the XML form. The lazy properties are read here, so this can load metadata. The
		/// root skips every metadata-backed field.
		/// </summary>
		public string Serialize()
		{
			SerializeDocument sdoc = new SerializeDocument();
			sdoc.id = this.id;
			sdoc.allowed = this.Allowed;
			sdoc.disAllowed = this.DisAllowed;
			sdoc.auditSuccess = this.AuditSuccess;
			sdoc.auditFailure = this.AuditFailure;
			sdoc.ownerACRID = this.Owner;
			sdoc.inheritPermission = this.InheritPermission;
			sdoc.inheritAudit = this.InheritAudit;
            if (this.id != 0)
            {
                sdoc.metadata = metadata.SerializeClass();
                sdoc.accessLevel = this.AccessLevel;
                sdoc.deleted = this.Deleted;
                // Uses the same expiry encoding as Web_Finalize: -1 for MinValue, 0 for MaxValue,
                // otherwise the file time.
                sdoc.expiryDate = this.ExpiryDate == DateTime.MinValue ? -1 : this.ExpiryDate == DateTime.MaxValue ? 0 : this.ExpiryDate.ToFileTime();
                sdoc.itemplate = this.IsTemplate ? 1 : 0;
                sdoc.status = this.Status;
                sdoc.lastversion = this.LastVersion;
                sdoc.versionCount = this.VersionCount;
            }
			//serialization
			XmlTextWriter writer = null; 
			StringBuilder sb	  = new StringBuilder();
			StringWriter  sw	  = new StringWriter(sb);

			writer = new System.Xml.XmlTextWriter(sw);
			XmlSerializer serializer = new XmlSerializer(typeof(SerializeDocument));
			serializer.Serialize(writer, sdoc);

			sw.Close();
			writer.Close();
		
			return sb.ToString();
		}

		/// <summary>
		/// Restores fields from Serialize's XML. status, lastversion and versionCount are not
		/// copied back, so those properties load lazily from the rebuilt metadata.
		/// </summary>
		internal void DeSerialize(string SerXml)
		{
			System.Xml.NameTable nt = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
			XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
			XmlTextReader reader = new XmlTextReader(SerXml, XmlNodeType.Element,context);
			// With no resolver, the reader fetches no external entities or DTDs referenced by the
			// XML.
			reader.XmlResolver = null;
			XmlSerializer serializer = new XmlSerializer(typeof(SerializeDocument));
			SerializeDocument sdoc = serializer.Deserialize(reader) as SerializeDocument;

			this.id = sdoc.id;
			this.allowed = sdoc.allowed;
			this.disAllowed = sdoc.disAllowed;
			this.auditSuccess = sdoc.auditSuccess;
			this.auditFailure = sdoc.auditFailure;
			this.ownerACRID = sdoc.ownerACRID;
			this.inheritPermission = sdoc.inheritPermission;
			this.inheritAudit = sdoc.inheritAudit;

            if (this.id == 0) //Root
            {
                this.name = "Document Space"; //Just for display purpose
            }
            else
            {
                this.metadata = new Metadata(this.peer, this.id, sdoc.metadata);
                this.accessLevel = sdoc.accessLevel;
                this.ideleted = (int)sdoc.deleted;
                try
                {
                    // A file time that FromFileTime rejects falls back to MaxValue, meaning no
                    // expiry.
                    this.expiryDate = sdoc.expiryDate == -1 ? DateTime.MinValue : sdoc.expiryDate == 0 ? DateTime.MaxValue : DateTime.FromFileTime(sdoc.expiryDate);
                }
                catch
                {
                    this.expiryDate = DateTime.MaxValue;
                }
                this.itemplate = sdoc.itemplate;
            }
		}


		/// <summary>
		/// Reading any property requires ReadMetadata.
		/// </summary>
		public string GetPropertyValue(string schemaID, string propID)
		{
			CheckPermission(ePermission.ReadMetadata);
			return metadata.GetPropertyValue(schemaID, propID); 
		}
		
		/// <summary>
		/// Validates the value against the schema's property spec and changes only the in-memory
		/// metadata; WriteMetadata persists it. A description line is added for the later
		/// ChangeClassification log.
		/// </summary>
		public void SetPropertyValue(string schemaID, string propID, string propValue)
		{
			try
			{
				CheckPermission(ePermission.WriteMetadata);
				Schema schema = this.peer.Schemas.Get(schemaID);
				Schema.PropSpec spec = schema.GetProp(propID);
				propValue = spec.ValidateValue(propValue);
				metadata.SetPropertyValue(schemaID, propID, propValue); 
			}
			catch (Exception ex)
			{
				this.HandleFail(eAction.ChangeClassification, eAudit.WriteMetadata, ex, RC.Descriptions.SetPropertyValue, schemaID, propID, propValue);
			}
			this.CheckAudit(eAudit.WriteMetadata, true);
			// The first += on a null string starts a new string, so no null check is needed.
			this.classificationChangeDescription += string.Format(RC.Descriptions.SetPropertyValue, schemaID, propID, propValue) + "\r\n";
		}

		/******** Collabortion ***********/
		public string CollaborationSendToActor(string peerActorID, string actorID, string Comment, bool isReadonly)
		{
			// Sends the document to another peer's actor through ActorPeer, and returns that
			// call's string result. An editable send checks the document out first and undoes the
			// checkout if sending fails.
			CheckPermission(ePermission.ReadData);
			CheckPermission(ePermission.ReadMetadata);

			// Temporary documents, which were themselves received, can only be forwarded as
			// read-only copies.
			if (this.id < 0 && isReadonly == false)
				throw new DocumentException(this, RC.Messages.OnlySendCopy);

			// This local variable named peer holds the target peer's actor and hides the peer
			// field for the rest of the method. With no actorID, that actor is also the recipient.
			Actor peer = this.peer.Actors.GetInfo(peerActorID);
			Actor actor = null;
			if (actorID != null && actorID != "")
				actor = this.peer.Actors.GetInfo(actorID);
			else
				actor = peer;

			if (isReadonly == false)
				CheckOut();
			try
			{
				return ActorPeer.CollaborateSendDocument(this, peer, actor, Comment, isReadonly);
			}
			catch
			{
				if (isReadonly == false)
					UndoCheckout();
				throw;
			}
		}

		/// <summary>
		/// Moves an existing checkout to another actor by rewriting the CheckOut activity.
		/// Checked-in or finalized documents report who checked them in, and any other status
		/// throws.
		/// </summary>
		public void ReCheckout(string ACRID, string ACRName)
		{
			if (peer.IsRemote)
			{
				this.Web_ReCheckout(ACRID, ACRName);
				return;
			}

			switch (this.Status)
			{
				case eDocumentStatus.CheckedOut:
					Activity co = peer.Activities.Get(eAction.CheckOut, ID, LastVersion);
					// DocVersion is cleared while the actor, name and time are replaced before
					// CollaborationUpdate stores the activity.
					co.DocVersion = null;
					co.ActorName = ACRName;
					co.ActorID = ACRID;
					co.ActTime = DateTime.Now;
					peer.Activities.CollaborationUpdate(co);
					break;
				case eDocumentStatus.CheckedIn:                    
				case eDocumentStatus.Finalized:
					Activity ci = peer.Activities.Get(eAction.CheckIn, id, LastVersion);
					throw new AlreadyDoneException(this, eAction.CheckIn, ci.ActorID, ci.ActorName);
				default:
					throw new DocumentException(this, RC.Messages.Status.Get(this.Status));
			}
		}

		public void Web_ReCheckout(string ACRID, string ACRName)
		{
			try
			{
				peer.lansarelService.Document_ReCheckout(id, ACRID, ACRName);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				Web_ReCheckout(ACRID, ACRName);
			}
		}

		/// <summary>
		/// Returns a received copy to the sending peer. A read-only receipt throws, and a document
		/// without a Receive activity is left alone. The sender's document goes through the same
		/// checkout and check-in decision, then any local manual open and local checkout are
		/// cleared.
		/// </summary>
		public void CollaborationReturn(int actId, bool fileChanged, bool ignorVersionChangeException)
		{
			//ROF = ReceivedReadOnly
			Activity rofAct = peer.Activities.Get(eAction.ReceiveReadOnly, this.ID);
			if (rofAct.ID.Equals(0) == false)
				throw new DocumentException(this, RC.Messages.ReceivedReadOnly);
			//RO = Receive
			Activity recvAct = peer.Activities.Get(eAction.Receive, this.ID);
			if (recvAct.ID.Equals(0))
				return; //Not Reciver
			Activity sendAct = peer.Activities.Get(actId);
			// The sending peer is reached as a guest using the receive activity's source peer and
			// the receiver recorded on the activity passed in.
			Peer senderPeer = Peers.GuestGet(recvAct.SourcePeerName, sendAct.ReciverACRID);
			Document document = senderPeer.Documents.Get(recvAct.DocID);
			bool chkout = false;
			if (document.CollaborateReturnInitiated(recvAct, fileChanged, ignorVersionChangeException, ref chkout))
			{
				try
				{
					document.CheckIn(this.GetLocalPath(actId));
				}
				catch(Exception ex)
				{
					if (chkout == false)
						document.UndoCheckout();
					throw new DocumentException(this, ex);
				}
			}
			//Clear the manual open if any
			Activity manualOpen = Peers.LocalPeer.Activities.Get(eAction.Open, id, LastVersion);
			if (manualOpen.ID != 0)
				UndoOpen(manualOpen.ID);
			if (this.Status.Equals(eDocumentStatus.CheckedOut)) //UndoCheckout from Pull-State (DocSynRequest)
				this.UndoCheckout();
		}

		/// <summary>
		/// Follows ReturnInitiated's rules on the sender's side, but compares LastVersion with the
		/// version recorded on the receive activity passed in.
		/// </summary>
		public bool CollaborateReturnInitiated(Activity openAct, bool fileChanged, bool ignorVersionChangeException, ref bool chkout)
		{
			if (this.Peer.IsRemote)
				return Web_CollaborateReturnInitiated(openAct, fileChanged, ignorVersionChangeException, ref chkout);

			Activity actCheckOut = this.Peer.Activities.Get(eAction.CheckOut, id, LastVersion);
			bool docVerChanged = openAct.DocVersion != LastVersion;
			chkout = actCheckOut.ID != 0;
			bool theUser = chkout && actCheckOut.ActorID == this.Peer.Actor.ID;

			if (fileChanged)
			{
				if (chkout == false || theUser)
				{
					if (docVerChanged == false || ignorVersionChangeException)
					{
						if (chkout == false)
						{
							this.istatus = -1;
							this.CheckOut();
						}
						return true;
					}
					throw new DocumentException(this, string.Format(RC.Messages.Already.VersionChanged, Name));
				}
				throw new DocumentException(this, string.Format(RC.Messages.Already.CheckOut, this.Name, actCheckOut.ActorName));
			}
			else if (theUser)
			{
				actCheckOut.Activate(false, eAction.CheckIn, peer.Actor);
				UpdateStatus();
			}
			return false;
		}

		private bool Web_CollaborateReturnInitiated(Activity openAct, bool fileChanged, bool ignorVersionChangeException, ref bool chkout)
		{
			try
			{
				return peer.lansarelService.Document_CollaborateReturnInitiated(openAct.Serialize(), ID, fileChanged, ignorVersionChangeException, ref chkout);
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, this, exp);
				return Web_CollaborateReturnInitiated(openAct, fileChanged, ignorVersionChangeException, ref chkout);
			}
		}
	}
}
