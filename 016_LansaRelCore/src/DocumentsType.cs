/*
 * Keeps an in-memory cache of which document schema each file extension belongs to, the reverse
 * list of extensions per schema, and the driver assembly registered for each schema. The
 * constructor fills the cache through Refresh. A remote peer gets it as XML from the service and
 * unpacks it with DeSerialize. A local peer reads it from the DocumentsType and
 * DocumentsTypeDriver tables. The public setters write to the database first, then patch the cache
 * and raise an event on the peer, while remote peers forward each change to the service instead.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.IO;
using LansaRel.Core.LansaRelService;
using System.Text;
using System.Xml.Serialization;
using System.Reflection;

namespace LansaRel.Core
{
	public class DocumentsType
	{
		/// <summary>
		/// XML-serializable carrier for the three hashtables, each flattened into an ArrayList of
		/// DictionaryEntry items, because XmlSerializer cannot write a Hashtable directly.
		/// </summary>
		public class SerializeDocumentsType
		{
			public ArrayList extensionDocumentType;
			public ArrayList documentTypeExtensions;
			public ArrayList documentTypeDriver;

			public SerializeDocumentsType()
			{
			}
		}
		Peer peer;
		#region Constructor
		/// <summary>
		/// Lowercased, trimmed extension mapped to its schema ID.
		/// </summary>
		Hashtable extensionDocumentType;
		/// <summary>
		/// Reverse index of the schema ID to an ArrayList of its extensions, which
		/// OnAssociatedChanged keeps in step with extensionDocumentType.
		/// </summary>
		Hashtable documentTypeExtensions;
		/// <summary>
		/// Schema ID mapped to a driver path, held as a full path in memory even when the database
		/// row stores only a file name.
		/// </summary>
		Hashtable documentTypeDriver;
		internal DocumentsType(Peer peer)
		{
			this.peer = peer;
			Refresh();
		}
		#endregion
		/// <summary>
		/// The local branch builds fresh tables, and each query has its own try, so a failure
		/// reading drivers still leaves the extension maps filled.
		/// </summary>
		private void Refresh()
		{
			if (this.peer.IsRemote)
			{
				try
				{
					DeSerialize(this.peer.lansarelService.Peer_DocumentsType());
				}
				catch (Exception e)
				{
					ExceptionWrapper.HandleWebException(this.peer, e);
					Refresh();
				}
			}
			else
			{
				extensionDocumentType = new Hashtable();
				documentTypeExtensions = new Hashtable();
				documentTypeDriver = new Hashtable();
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				try
				{
					DataRow[] rows;
					command.ExecQuery(string.Format("SELECT Extension ,SchemaID FROM {0}",
						"DocumentsType"), out rows);
					for (int i = 0; i < rows.Length; i++)
					{
						// Extensions are trimmed and lowercased here so that Get, Set and Remove,
						// which lowercase their input, find them.
						string extension = rows[i][0].ToString().Trim().ToLower();
						string schemaID = rows[i][1].ToString().Trim();
						extensionDocumentType[extension] = schemaID;
						if (!documentTypeExtensions.Contains(schemaID))
							documentTypeExtensions[schemaID] = new ArrayList();
						((ArrayList)documentTypeExtensions[schemaID]).Add(extension);
					}
				}
				catch { }

				try
				{
					DataRow[] rows;
					command.ExecQuery(string.Format("SELECT SchemaID ,Driver  FROM {0}",
						"DocumentsTypeDriver"), out rows);
					for (int i = 0; i < rows.Length; i++)
					{
						string schemaID = rows[i][0].ToString().Trim();
						string driver = rows[i][1].ToString().Trim();
						try
						{
							//从服务器上读出来的driver是以/root开头的，这个路径在本地并不存在，系统程序会找不到driver。
							//所以要进行兼容性的判断工作，如果这个driver文件不存在，则在LansaRel的driver目录下面找这个文件。
							if(!System.IO.Path.IsPathRooted(driver) || !System.IO.File.Exists(driver))
								driver = Environment.Path.Drivers + System.IO.Path.GetFileName(driver);
						}
						catch { }

						documentTypeDriver[schemaID] = driver;
					}
				}
				catch { }
			}
		}
		public Enumerator GetExtensions()
		{
			Enumerator re = new Enumerator();
			foreach (string extension in extensionDocumentType.Keys)
			{
				re.Add(extension);
			}
			return re;
		}
		/// <summary>
		/// Lowercases the argument to match the stored keys and returns null for an unmapped
		/// extension, since the Hashtable indexer yields null for a missing key.
		/// </summary>
		public string Get(string extension)
		{
			return (string)extensionDocumentType[extension.ToLower()];
		}
		/// <summary>
		/// Returns a copy so callers cannot alter the reverse index, or null when the schema has no
		/// extensions.
		/// </summary>
		public ArrayList GetTypeExtensions(string schemaID)
		{
			if (this.documentTypeExtensions.Contains(schemaID))
			{
				return (ArrayList)((ArrayList)(documentTypeExtensions[schemaID])).Clone();
			}
			return null;
		}

		public string GetDriver(string schemaID)
		{
			return (string)documentTypeDriver[schemaID];
		}

		/// <summary>
		/// Moves one extension between schemas in both maps. For example, moving .pdf from A to B
		/// removes it from A's list, drops A entirely if the list is now empty, sets .pdf to B, and
		/// adds .pdf to B's list only if it is not already there, which avoids duplicates.
		/// </summary>
		internal void OnAssociatedChanged(string extension, string oldSchemaID, string newSchemaID)
		{
			try
			{
				// A null or empty old schema means the extension was unmapped, so there is no old
				// list to edit.
				if (oldSchemaID != null && oldSchemaID != "")
				{
					ArrayList extensions = (ArrayList)documentTypeExtensions[oldSchemaID];
					extensions.Remove(extension);
					if (extensions.Count == 0)
						documentTypeExtensions.Remove(oldSchemaID);
				}
				if (newSchemaID == null || newSchemaID == "")
				{
					extensionDocumentType.Remove(extension);
				}
				else
				{
					extensionDocumentType[extension] = newSchemaID;
					if (!documentTypeExtensions.Contains(newSchemaID))
						documentTypeExtensions[newSchemaID] = new ArrayList();
					if (!((ArrayList)documentTypeExtensions[newSchemaID]).Contains(extension))
						((ArrayList)documentTypeExtensions[newSchemaID]).Add(extension);
				}
			}
			catch { }
		}
		public void Set(string extension, string schemaID)
		{
			if (this.peer.IsRemote)
			{
				Web_Set(extension, schemaID);
				return;
			}
			// The privilege check comes before any database write, so an unauthorised caller
			// changes nothing.
			this.peer.Actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			extension = extension.ToLower();
			// Whether the cache already maps the extension decides between an INSERT and an UPDATE
			// of the row.
			string oldSchema = (string)extensionDocumentType[extension];
			if (oldSchema == null)
			{
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = string.Format("Insert into {0} values (N'{1}', N'{2}')",
					"DocumentsType", extension.Replace("'", "''"), (schemaID ?? string.Empty).Replace("'", "''"));
				command.ExecQuery(sql);
			}
			else
			{
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = string.Format("Update {0} Set SchemaID = N'{1}' Where Extension = N'{2}'",
					"DocumentsType", (schemaID ?? string.Empty).Replace("'", "''"), extension.Replace("'", "''"));
				command.ExecQuery(sql);
			}
			// The cache is patched only after the database write succeeds, and listeners are
			// notified last with both the old and the new schema.
			this.OnAssociatedChanged(extension, oldSchema, schemaID);

			peer.EventServer.OnAssociatedDocumentTypeChanged(extension, oldSchema, schemaID, null);
		}
		private void Web_Set(string extension, string schemaID)
		{
			try
			{
				this.peer.lansarelService.DocumentsType_Set(
					extension,
					schemaID);
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				Web_Set(extension, schemaID);
			}
		}



		/// <summary>
		/// Does nothing for an extension that has no mapping, so no event is raised in that case.
		/// </summary>
		public void Remove(string extension)
		{
			if (this.peer.IsRemote)
			{
				Web_Remove(extension);
				return;
			}
			this.peer.Actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			extension = extension.ToLower();
			string oldSchema = (string)extensionDocumentType[extension];
			if (oldSchema != null)
			{
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = string.Format("Delete FROM {0} Where Extension=N'{1}'",
					"DocumentsType", extension.Replace("'", "''"));
				command.ExecQuery(sql);
				this.OnAssociatedChanged(extension, oldSchema, null);
				peer.EventServer.OnAssociatedDocumentTypeChanged(extension, oldSchema, null, null);
			}
		}
		private void Web_Remove(string extension)
		{
			try
			{
				this.peer.lansarelService.DocumentsType_Remove(extension);
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				Web_Remove(extension);
			}
		}

		internal void OnAssociatedDriverChanged(string schemaID, string driver)
		{
			documentTypeDriver[schemaID] = driver;
		}
		/// <summary>
		/// Loads the assembly and requires a type named after the file plus .Driver, for example
		/// Pdf.dll needs Pdf.Driver, with public GetProperty and SetProperty methods. Otherwise it
		/// throws InvalidDriver.
		/// </summary>
		public static void ValidateDriver(string path)
		{
			Assembly a = System.Reflection.Assembly.LoadFrom(path);
			Type t = a.GetType(System.IO.Path.GetFileNameWithoutExtension(path) + ".Driver");
			if (t == null || t.GetMethod("GetProperty") == null || t.GetMethod("SetProperty") == null)
				throw new Exception(RC.Messages.InvalidDriver);
		}
				
		public void SetDriver(string schemaID, string driver)
		{
			if (this.peer.IsRemote)
			{
				Web_SetDriver(schemaID, driver);
				return;
			}
			this.peer.Actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			// Validation runs before anything is written, so an unusable driver is never
			// registered.
			ValidateDriver(driver);

			string driverFinal = driver;
			string driverPath = System.IO.Path.GetDirectoryName(driver);
			string drivers = Environment.Path.Drivers;

			// If the driver sits directly in the Drivers folder, only its file name is stored. For
			// example, C:\App\Drivers\Pdf.dll compared case-insensitively with C:\App\Drivers
			// stores Pdf.dll, which Refresh later expands again.
			if (string.Compare(driverPath, drivers.TrimEnd('\\'), true) == 0)
				driverFinal = System.IO.Path.GetFileName(driver);

			// A null cache entry means the schema has no driver row yet, so a new row is inserted.
			if (documentTypeDriver[schemaID] == null)
			{
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = string.Format("Insert into {0} values (N'{1}', N'{2}')",
					"DocumentsTypeDriver", schemaID.Replace("'", "''"), driverFinal.Replace("'", "''"));
				command.ExecQuery(sql);
			}
			else
			{
				DBCommand command = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = string.Format("Update {0} Set Driver = N'{1}' Where SchemaID = N'{2}'",
					"DocumentsTypeDriver", driverFinal.Replace("'", "''"), schemaID.Replace("'", "''"));
				command.ExecQuery(sql);
			}
			// The cache and the event receive the full path, not the shortened value that was
			// stored.
			this.OnAssociatedDriverChanged(schemaID, driver);
			peer.EventServer.OnAssociatedDriverChanged(schemaID, driver, null);
		}
		private void Web_SetDriver(string schemaID, string driver)
		{
			try
			{
				this.peer.lansarelService.DocumentsType_SetDriver(
					schemaID,
					driver);
			}
			catch (Exception e)
			{
				ExceptionWrapper.HandleWebException(this.peer, e);
				Web_SetDriver(schemaID, driver);
			}
		}

		public string Serialize()
		{
			SerializeDocumentsType documentsType = new SerializeDocumentsType();
			documentsType.documentTypeDriver = new ArrayList(documentTypeDriver);
			documentsType.documentTypeExtensions = new ArrayList(documentTypeExtensions);
			documentsType.extensionDocumentType = new ArrayList(extensionDocumentType);

			StringBuilder sb = new StringBuilder();
			StringWriter sw = new StringWriter(sb);
			XmlTextWriter xtw = new XmlTextWriter(sw);
			// DictionaryEntry is passed as an extra known type because the ArrayLists hold it as
			// untyped objects.
			XmlSerializer se = new XmlSerializer(typeof(SerializeDocumentsType), new Type[] { typeof(DictionaryEntry) });
			se.Serialize(xtw, documentsType);
			sw.Close();
			xtw.Close();
			return sb.ToString();
		}
		/// <summary>
		/// Parses the XML that Serialize produces, on the remote path of Refresh, and replaces all
		/// three tables wholesale.
		/// </summary>
		internal void DeSerialize(string SerXml)
		{
			NameTable nt = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
			XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
			XmlTextReader xtr = new XmlTextReader(SerXml, XmlNodeType.Element, context);
			// With a null resolver, no external DTDs or entities referenced by the incoming XML
			// are fetched.
			xtr.XmlResolver = null;
			XmlSerializer se = new XmlSerializer(typeof(SerializeDocumentsType), new Type[] { typeof(DictionaryEntry) });
			SerializeDocumentsType documentsType = se.Deserialize(xtr) as SerializeDocumentsType;

			documentTypeDriver = new Hashtable();
			foreach (DictionaryEntry entry in documentsType.documentTypeDriver)
			{
				// Add cannot hit a duplicate key here because the entries came from a Hashtable on
				// the serializing side.
				documentTypeDriver.Add(entry.Key, entry.Value);
			}
			documentTypeExtensions = new Hashtable();
			foreach (DictionaryEntry entry in documentsType.documentTypeExtensions)
			{
				documentTypeExtensions.Add(entry.Key, entry.Value);
			}
			extensionDocumentType = new Hashtable();
			foreach (DictionaryEntry entry in documentsType.extensionDocumentType)
			{
				extensionDocumentType.Add(entry.Key, entry.Value);
			}
		}

	}
}
