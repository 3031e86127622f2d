/*
 * Represents one stored revision of a document: a row in the DocumentVersion table keyed by
 * document ID and version string, plus the File holding its content. Version strings are
 * dot-separated sections zero-padded to three digits, such as "000.001", and a major version ends
 * in ".000". Constructors insert a new row, load an existing row, copy a version onto another
 * document, or rebuild from the XML that Serialize produces. Finalize and CancelFinalize renumber
 * the row and rename the file inside one transaction, and change the in-memory version only after
 * the commit. When the peer is remote, Comment and GetInfo go through the web service instead of
 * the database.
 */
namespace LansaRel.Core
{
	#region using

	using System;
	using System.IO;
	using System.Collections;
	using System.Data;
	using LansaRel.Rdf;

	#endregion

	public class Version
	{
		/// <summary>
		/// Version given to a new document: major section "000", minor section "001".
		/// </summary>
		public const string FirstVersion	= "000.001";
		internal const string MinorSection	= ".000";
		internal const string MajorPattern	= "%" + Version.MinorSection;

		/// <summary>
		/// Width that AddMinor and AddMajor zero-pad a renumbered section to.
		/// </summary>
		internal const int VersionDigitCnt	= 3;
		private Peer peer;
		private int docID;
		private string version;
		private string comment;
		private string actorID;
		private string actorName;
		private DateTime date;
		private File file;
		private bool isRemoved;

		
		#region Helpers

		/// <summary>
		/// Increments the section after the last dot and re-pads it, keeping everything before it;
		/// for example "002.009" becomes "002.010".
		/// </summary>
		internal static string AddMinor(string version)
		{
			int pnt = version.LastIndexOf('.');

				int minor = Convert.ToInt32(version.Substring(pnt + 1)) + 1;
				return version.Substring(0, pnt + 1) + minor.ToString().PadLeft(VersionDigitCnt, '0');
		}


		/// <summary>
		/// Increments the section before the first dot and resets the minor section to ".000"; for
		/// example "002.014" becomes "003.000".
		/// </summary>
		private static string AddMajor(string version)
		{
			int pnt = version.IndexOf('.');

			return (Convert.ToInt32(version.Substring(0, pnt)) + 1).ToString().PadLeft(VersionDigitCnt, '0') + Version.MinorSection;
		}
		
		/// <summary>
		/// Drops leading zeros from every section, so "001.020" becomes "1.20". If any section is
		/// not an integer, or the input is null, the exception is caught and the input is returned
		/// unchanged.
		/// </summary>
		public static string Trim(string version)
		{
			string trimmedVersion = "";
			string[] splitedVersion;
			
			try
			{
				splitedVersion = version.Split('.');
				foreach(string s in splitedVersion)
				{
					trimmedVersion += Convert.ToInt32(s).ToString() + '.';
				}
				return trimmedVersion.Remove(trimmedVersion.Length - 1, 1);
			}
			catch
			{
				return version;
			}
		}
		
		/// <summary>
		/// Reverses Trim by left-padding each section to three digits, so "1.20" becomes "001.020".
		/// Sections already three or more characters long stay as they are, and a null input comes
		/// back unchanged through the catch.
		/// </summary>
		public static string Pad(string version)
		{
			string paddedVersion = "";
			string[] splitedVersion;
			
			try
			{
				splitedVersion = version.Split('.');
				foreach(string s in splitedVersion)
				{
					paddedVersion += s.PadLeft(3, '0') + '.';
				}
				return paddedVersion.Remove(paddedVersion.Length - 1, 1);
			}
			catch
			{
				return version;
			}
		}
		
		#endregion


		public string DocumentVersion
		{
			get {return version;}
		}


		public string Comment
		{
			// When remote, the service is called first and the field is set only on success. On
			// failure the web error handler runs and the setter assigns itself again. When local,
			// only the non-removed row for this version is updated, and apostrophes are doubled
			// for the SQL literal.
			set
			{
				if (peer.IsRemote)
					try
					{
						peer.lansarelService.Document_Version_SetComment(docID, version, LansaRel.Core.LansaRelService.LansaRel.StringGetBytes(value));
						comment = value;
					}
					catch(Exception e)
					{
						ExceptionWrapper.HandleWebException(peer, e);
						this.Comment = value;
					}
				else
				{
					try
					{
						DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
						string sql = "UPDATE {0} SET {1}=N'{2}' WHERE DID={3} and Version='{4}' and IsRemoved=0";
						sql = String.Format(sql, "DocumentVersion", peer.Config.SpecialFieldComment, value.Replace("'", "''"), docID, this.version);
						dbCommand.ExecQuery(sql);
						// Logged before the field changes, so the entry records the previous
						// comment next to the new one.
						ActivityLog.Add(peer, eAction.Document_Version_SetComment, docID.ToString(), this.file.Name, this.version, value, eLogType.Info, RC.Descriptions.SetVersionComment, comment, value);
						comment = value;
					}
					catch (System.Exception e)
					{
						// Failures are logged with the exception and then rethrown, leaving the
						// field unchanged.
						ActivityLog.Add(peer, eAction.Document_Version_SetComment, docID.ToString(), this.file.Name, this.version, value, e, RC.Descriptions.SetVersionComment, this.comment, value);
						throw;
					}
				}
			}
			get {return comment;}
		}

		public string ActorID
		{
			get {return actorID;}
		}

		public string ActorName
		{
			get {return actorName;}
		}

		public DateTime Date
		{
			get {return date;}
		}
		public File File
		{
			get {return this.file;}
		}

		public Peer Peer
		{
			get {return peer;}
		}

		public bool IsRemoved
		{
			get {return this.isRemoved;}
		}

		/// <summary>
		/// True only for versions that end in ".000", which is the form AddMajor produces.
		/// </summary>
		public bool IsMajor
		{
			get {return (this.DocumentVersion.EndsWith(Version.MinorSection));}
		}

		/// <summary>
		/// Inserts a new row for the current actor at the current time with an empty comment. With
		/// eVersion.AddMinor, a highest stored version of "001.000" gives "001.001". If no row
		/// exists yet, FirstVersion is incremented, so the result is "000.002".
		/// </summary>
		internal Version(DBCommand dbCommand, Document doc, eVersion versionFlag)
		{
			this.docID = doc.ID;
			this.peer = doc.Peer;
			this.comment = "";
			this.actorID = doc.Peer.Actor.ID;
			this.actorName = doc.Peer.Actor.FullName;
			this.date = DateTime.Now;

			string sql;

			//get version
			#region Generating version
			switch (versionFlag)
			{
				case eVersion.New:
					this.version = FirstVersion;
					break;
				case eVersion.AddMinor:
					this.version = FirstVersion;
					//get last version
					sql = String.Format("SELECT MAX(Version) FROM {0} WHERE DID=" + docID, "DocumentVersion");
					DataRow[] dr;
					dbCommand.ExecQuery(sql, out dr);
					if (dr.Length > 0 && ! dr[0].IsNull(0))
						this.version = dr[0][0].ToString();
					
					//generate next version number
					this.version = AddMinor(this.version);
					break;
			}
			#endregion

			//set version
			try
			{
                // CreateTime holds a Windows file time, which the loading constructor reads back
                // with DateTime.FromFileTime. The comment column name comes from configuration as
                // placeholder {7}.
                string insertQuery = "INSERT INTO {0} (DID, Version, ACRID, ActorName, CreateTime, {7}, IsRemoved) VALUES ({1}, '{2}', '{3}', '{4}', '{5}', N'{6}', 0)";

                sql = String.Format(insertQuery, "DocumentVersion", this.docID, this.version, actorID.Replace("'", "''"), this.actorName.Replace("'", "''"), this.date.ToFileTime().ToString(), comment.Replace("'", "''")
                    ,this.peer.Config.SpecialFieldComment);

                dbCommand.ExecQuery(sql);
            }
			catch (System.Exception e)
			{
				throw new LansaRel.Core.DocumentException(doc, RC.Messages.Unable.AddVersion, e);
			}

			//crate and register the file
            this.file = new File(this.peer, doc.ID, this.version, doc.Name);
		}


		/// <summary>
		/// Loads an existing row, removed or not, since the query does not filter on IsRemoved. A
		/// missing row throws DocumentException. A field that fails to convert is skipped silently,
		/// and it and any later fields keep their defaults.
		/// </summary>
		internal Version(DBCommand dbCommand, Document doc, string version)
		{
			this.docID = doc.ID;
			this.peer = doc.Peer;
			string sql = "SELECT ACRID ,ActorName ,CreateTime , {3}, IsRemoved  FROM {0} WHERE DID={1} and Version='{2}'";
			sql = String.Format(sql, "DocumentVersion", this.docID, (version ?? "").Replace("'", "''"), peer.Config.SpecialFieldComment);
			DataRow[] dr;
			dbCommand.ExecQuery(sql, out dr);
			if (dr.Length > 0)
			{
				try
				{
					this.actorID = dr[0][0].ToString();
					this.actorName = dr[0][1].ToString();
					this.date = DateTime.FromFileTime(Convert.ToInt64((dr[0][2])));
					this.comment = dr[0][3].ToString();
					this.isRemoved = Convert.ToBoolean(dr[0][4]);
				}
				catch
				{}
			}
			else
			{
				throw new LansaRel.Core.DocumentException(doc, RC.Messages.IsNot.VersionFound);
			}
			this.version = version;
			this.file = new File(this.peer, this.docID, this.version, doc.Name);
		}


		/// <summary>
		/// The peer is assigned before DeSerialize because DeSerialize passes it to the rebuilt
		/// File.
		/// </summary>
		internal Version(Peer mypeer, string SerXml)
		{
			this.peer = mypeer;
			this.DeSerialize(SerXml);
		}

		
		//add old version to new doc
		internal Version(DBCommand dbCommand, Version oldversion, Document newdoc)
		{
			this.docID = newdoc.ID;
			this.peer = newdoc.Peer;
			this.comment = oldversion.comment;
			this.actorID = newdoc.Peer.Actor.ID;
			this.actorName = newdoc.Peer.Actor.FullName;
			this.date = DateTime.Now;
			this.isRemoved = oldversion.IsRemoved;

			//set version
			try
			{
				string sql = "INSERT INTO {0} (DID, Version, ACRID, ActorName, CreateTime, {8}, IsRemoved) VALUES ({1}, '{2}', '{3}', '{4}', '{5}', N'{6}', {7})";
				sql = String.Format(sql, "DocumentVersion", this.docID, oldversion.version.Replace("'", "''"),
					actorID.Replace("'", "''"), this.actorName.Replace("'", "''"), this.date.ToFileTime().ToString(), oldversion.comment.Replace("'", "''"),
                    System.Convert.ToInt16(oldversion.IsRemoved), this.peer.Config.SpecialFieldComment);
				dbCommand.ExecQuery(sql);
			}
			catch (System.Exception e)
			{
				throw new LansaRel.Core.DocumentException(newdoc, RC.Messages.Unable.AddVersion, e);
			}

			//crate and register the file
			this.file = new File(this.peer, newdoc.ID, oldversion.version, newdoc.Name);
		}

		//just for upgrade 
		//old versions are upgraded with synched names so no prepending is needed
		internal void ChangeName(string NewName)
		{
			file.Rename(NewName);
		}


		//not updating comment because finalize comment is added first in add version
		internal void Finalize(Document doc, string comment)
		{
			//set the version to major
			string sql;
			string newVersion = version;
			DataRow[] dr;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			//get last version
			sql = String.Format("SELECT MAX(Version) FROM {0} WHERE DID=" + docID, "DocumentVersion");
			dbCommand.ExecQuery(sql, out dr);
            if (dr.Length > 0 && !dr[0].IsNull(0))
            {
                newVersion = dr[0][0].ToString();
            }
			//generate next version number
			newVersion = Version.AddMajor(newVersion);


			try
			{
                // Matches only the non-removed row that still has the old version string, and
                // writes the finalize comment in the same statement.
                string sql1 = "UPDATE {0} SET Version='{1}', {5}=N'{2}' WHERE DID={3} and Version='{4}' and IsRemoved=0";

                sql = String.Format(sql1, "DocumentVersion", newVersion,
                    (comment == null) ? "" : comment.Replace("'", "''"),//should never happen that we receive null as param.
                    docID, this.version
                    , peer.Config.SpecialFieldComment);

                dbCommand.BeginTransaction();
                dbCommand.ExecQuery(sql);

                // The file name follows the pattern docID_version_name_extension. Renaming inside
                // the transaction means a failed rename rolls back the row update.
                this.File.Rename(this.docID + "_" + newVersion + "_" + Path.GetFileNameWithoutExtension(doc.Name)  + "_" + doc.Extension);

                dbCommand.Commit();

				// The field changes only after the commit; on failure it keeps the old value and
				// the error is wrapped in a DocumentException.
				version = newVersion;
			}
			catch (System.Exception e)
			{
				dbCommand.RollBack();

				throw new LansaRel.Core.DocumentException(doc, RC.Messages.Unable.Finalize, e);
			}
		}

		//not updating comment because added just now
		internal void CancelFinalize(Document doc)
		{
			try
			{
				//set the version to minor
				string sql;
				string newVersion;
				DataRow[] dr;
				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
				//get the next minor version.
				sql = String.Format("SELECT MAX(Version) FROM {0} WHERE DID={1} and Version<>'{2}'",
					"DocumentVersion", this.docID, this.version);
				dbCommand.ExecQuery(sql, out dr);
				if (dr.Length > 0 && ! dr[0].IsNull(0))
				{
					newVersion = AddMinor(dr[0][0].ToString());
				}
				else
				{
					newVersion = FirstVersion;
				}

                sql = String.Format("UPDATE {0} SET Version='{1}', {4}=N'' WHERE DID={2} and Version='{3}' and IsRemoved=0",
                    "DocumentVersion",
					newVersion, this.docID, this.version
					, peer.Config.SpecialFieldComment);

                // The inner catch rolls back and rethrows, so the outer catch wraps every failure,
                // including the query that looks up the next number.
                try
                {
                    dbCommand.BeginTransaction();
                    dbCommand.ExecQuery(sql);

                    this.File.Rename(this.docID + "_" + newVersion + "_" + Path.GetFileNameWithoutExtension(doc.Name) + "_" + doc.Extension);
                    dbCommand.Commit();
                }
                catch
                {
                    dbCommand.RollBack();
                    throw;
                }

				version = newVersion;
			}
			catch (System.Exception e)
			{
				throw new LansaRel.Core.DocumentException(doc, RC.Messages.Unable.CancelFinalize, e);
			}
		}
		
		/// <summary>
		/// Collects property values from the "File" schema and, when docID is positive, from the
		/// schema registered for the file's extension. Values are stored as RDF statements, then
		/// used to build Metadata. Errors in a single schema are ignored, except a missing file
		/// driver for the "File" schema.
		/// </summary>
		public Metadata GetInfo()
		{
			if (peer.IsRemote)
				return this.Web_GetInfo();

			Enumerator schemaList = new Enumerator();
			schemaList.Add("File");

			// Look in the Document table to find out if this type of document
			// can use extra schema information
			string typeID = this.Peer.DocumentsType.Get(Path.GetExtension(this.File.Name));
			if ((typeID != null) && (docID > 0))
				schemaList.Add(typeID);

			RDF rdf = new LansaRel.Rdf.RDF();

			// Iterate over the collection of schemas and fill in
			// the document properties
			while (schemaList.MoveNext())
			{
				try
				{
					// Get the desired schema
					Schema schema = this.Peer.Schemas.Get(schemaList.Current.ToString());

					// Get a list of all properites (fiels) associated with
					// this schema
					ArrayList al = schema.EnumProps().GetArrayList();
					
					// The EMail schema also asks for MESSAGE_ID and reads through the MsOutlook
					// driver when the file is valid for it.
					if (schema.ID == "EMail")
						al.Add("MESSAGE_ID");

					ArrayList fileProps;
					if (schema.ID == "EMail" && this.File.isValid("MsOutlook"))
					{
						// Get a list of the values
						fileProps = this.File.GetProperties("MsOutlook", al);
					}
					else
					{
						// Get a list of the values
						fileProps = this.File.GetProperties(schema.ID, al);
					}

					// If we have a valid list of values then fill the associated
					// document properties without saving any changes.
					if (fileProps != null)
					{
						for (int i = 0; i < al.Count; i++)
						{
							string fieldName  = (string)al[i];
							// Values are matched to property names by position, so fileProps is
							// expected to line up with al.
							string fieldValue = (string)fileProps[i];

							// Embedded null characters and surrounding whitespace are removed, and
							// values that end up empty are not stored.
							fieldValue = fieldValue.Replace("\0", "");
							fieldValue = fieldValue.Trim();

							if (fieldValue.Length > 0)
							{
								rdf.SetStatement(docID, schema.Urn + fieldName, fieldValue);
							}
						}
					}
				}
				catch (FileDriverNotFoundException fdnfe)
				{
					// Allow the low level file driver to fail if the schema
					// is based on an Alternative Storage Platform
					if (fdnfe.SchemaID == "File")
						throw;
				}

				catch
				{
				}
			}

			try
			{
				switch (typeID)
				{
					case "PDF":
					case "Image":
						// For PDF and Image types, embedded XMP metadata becomes the base RDF and
						// the file-derived statements are merged into it; any failure here is
						// ignored and the unmerged RDF is kept.
						string metaData = File.GetPropertyValue("XMP", "Metadata");
						if ((metaData != null) && (metaData.Length != 0))
						{
							RDF rdf2 = new RDF();
							rdf2.Xmp = metaData;

							// Merge the two in a JPEG/PDF specific format
							rdf2.Merge(docID, rdf);
							rdf = rdf2;
						}
						break;
					default:
						break;
				}
			}
			catch {}

			Metadata newMeta = new Metadata(this.Peer, docID, rdf);
			newMeta.SetPropertyValue("File", "Name", File.Name);

			// Extension is set to an empty string explicitly for files that have no extension.
			if (Path.GetExtension(File.Name).Length == 0)
				newMeta.SetPropertyValue("File", "Extension", "");

			return newMeta;
		}

		/// <summary>
		/// On a service failure, runs the web error handler and then calls itself again.
		/// </summary>
		Metadata Web_GetInfo()
		{
			try
			{
				string rdf = peer.lansarelService.Document_Version_GetInfo(docID, version);
				return new Metadata(this.peer, this.docID, rdf);
			}
			catch(Exception e)
			{
				ExceptionWrapper.HandleWebException(peer, e);
				return Web_GetInfo();
			}
		}
		
		/// <summary>
		/// Copies the fields into SerializeVersion, nests the File's own serialized string, and
		/// writes the result as XML text. The extension field is left unset.
		/// </summary>
		public string Serialize()
		{
			SerializeVersion serDoc = new SerializeVersion();
			serDoc.docID = this.docID;			
			serDoc.version = this.version;
			serDoc.comment = this.comment;
			serDoc.actorID = this.actorID;
			serDoc.actorName = this.actorName;
			serDoc.isRemoved = this.isRemoved;
			serDoc.date = this.date;
			serDoc.file = this.file.Serialize();

			System.Xml.XmlTextWriter w = null;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);
			w = new System.Xml.XmlTextWriter(sw);
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(SerializeVersion));
			ser.Serialize(w, serDoc);
			sw.Close();
			w.Close();
			return sb.ToString();
		}

		internal void DeSerialize(string SerXml)
		{
			System.Xml.NameTable nameTable = new System.Xml.NameTable();
			System.Xml.XmlNamespaceManager nsMgr = new System.Xml.XmlNamespaceManager(nameTable);
			System.Xml.XmlParserContext context  = new System.Xml.XmlParserContext(null, nsMgr, null, System.Xml.XmlSpace.None);
			// Parses the text as an element fragment. Setting XmlResolver to null keeps external
			// resources from being resolved.
			System.Xml.XmlTextReader tr = new System.Xml.XmlTextReader(SerXml, System.Xml.XmlNodeType.Element, context);
			tr.XmlResolver = null;
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(SerializeVersion));
			SerializeVersion deSerVersion = (SerializeVersion)ser.Deserialize(tr);
            
			this.version = deSerVersion.version;
			this.docID = deSerVersion.docID;
			this.comment = deSerVersion.comment;
			this.actorID = deSerVersion.actorID;
			this.actorName = deSerVersion.actorName;
			this.isRemoved = deSerVersion.isRemoved;
			this.date = deSerVersion.date;
			this.file = new File(deSerVersion.file, this.peer);
		}

		#region Helper Classes

		/// <summary>
		/// Transfer shape for XmlSerializer, which needs public fields and a parameterless
		/// constructor; file carries the File's serialized form.
		/// </summary>
		public class SerializeVersion
		{
			public int docID;
			public string version;
			public string comment;
			public string actorID;
			public string actorName;
			public DateTime date;
			public bool isRemoved;
			public string extension;
			public string file;
		}

		#endregion
	}
}
