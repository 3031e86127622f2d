/*
 * Keeps a document's metadata as RDF statements about one subject ID, storing each property under
 * its schema's namespace URN followed by the property ID, and moves documents into and out of tar
 * archives. Metadata builds an ordered list of valid schemas: EDMS, File, the application schema
 * chosen by file extension, then every business schema. It also builds a parallel list of their
 * URNs. Writes to the application schema are also recorded in UpdatedAppProps, and the whole state
 * round-trips through XmlSerializer via the nested SerializeMetadata class. Packager writes the
 * metadata XML, the current version's file and a comment into an archive. Reading one back
 * extracts the file to a temporary folder and then creates a document from it.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Runtime.Remoting;
using System.Collections;

using LansaRel.Rdf;
using LansaRel.FileStorage;
using LansaRel.Publishing.Core;
using LansaRel.Packaging;
using LansaRel.Packaging.Tar;

namespace LansaRel.Core
{
	public class Metadata : RDF
	{
		Peer peer = null;	//AppServer peer
		int subject = 0;	//UniqueID of the document containing this metadata
		/// <summary>
		/// Order matters: urns holds the URN for each entry at the same position.
		/// </summary>
		Enumerator validSchemas = null; //List of valid schema IDs
		ArrayList urns = null;			//List of Namespaces for validSchemas
		string appSchemaID = null;

		/// <summary>
		/// Maps application-schema property IDs to the last value written to them; an empty
		/// DateTime value is recorded as "0".
		/// </summary>
		public Hashtable UpdatedAppProps = new Hashtable();

		public Enumerator ValidSchemas
		{
			get { return this.validSchemas;	}
		}
		//Internal use only at construction time of the Object.
		internal Metadata(Peer peer, int docID)
		{
			this.peer = peer;
			this.subject = docID;

			base.Merge(-1, this.peer.RdfDB.GetRdf(docID));
			this.validSchemas = new Enumerator();
			this.validSchemas.Add("EDMS");
			this.validSchemas.Add("File");
			// AppSchemaID is read only after the merge, because it is derived from the File
			// Extension property, which exists only once the stored RDF is loaded.
			if(this.AppSchemaID != "") this.validSchemas.Add(this.AppSchemaID);
			this.FillUrns();
		}
		//Internal use only at construction time of the Object.
		internal Metadata(Peer peer, int docID, RDF rdf)
		{
			this.peer = peer;
			this.subject = docID;

			base.Merge(docID, rdf);

			this.validSchemas = new Enumerator();
			this.validSchemas.Add("EDMS");
			this.validSchemas.Add("File");
			if(this.AppSchemaID != "") this.validSchemas.Add(this.AppSchemaID);

			this.FillUrns();
		}

		//Use this constructor to create Metadata from its xml
		public Metadata(Peer peer, int docID, string serMetadata)
		{
			// DeSerialize sets peer and subject itself, so nothing else is initialised here.
			this.DeSerialize(peer, docID, serMetadata);
		}
		internal Metadata(Peer peer, int docID, SerializeMetadata serMetadata)
		{
			this.DeSerializeClass(peer, docID, serMetadata);
		}

		internal void InitEDMSProperties()
		{
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#Status", 0.ToString());
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#Deleted", 0.ToString());
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#VersionCount", "1");
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#LastVersion", "000.001");
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#LastEditedBy", this.peer.Actor.FullName);
			// The expiry date is stored as the file time of DateTime.MaxValue, the latest
			// representable date.
			SetStatement(this.subject, "http://www.lansarel.com/schemas/EDMS#ExpiryDate", DateTime.MaxValue.ToFileTime().ToString());
		}
		internal void InitAutoNumberProperties(DBCommand dBCommand)
		{
			foreach(string schemaID in this.peer.Schemas.AutoProperties.GetSchemaIDs(dBCommand))
			{
				if(this.ValidSchemas.Contains(schemaID))
				{
					foreach(string propID in this.peer.Schemas.AutoProperties.GetPropIDs(dBCommand, schemaID))
					{
						// Passing ignoreReadonly lets auto-numbered properties be written even
						// when they are read-only.
						this.SetPropertyValue(schemaID, propID, this.peer.Schemas.AutoProperties.GetNew(dBCommand, schemaID, propID), true);
					}
				}
			}
		}
		private void FillUrns()
		{
			this.urns = new ArrayList();
			Hashtable schemaUrns = new Hashtable();
			Enumerator schemas = this.peer.Schemas.Enum();
			while(schemas.MoveNext())
			{
				Schema schema = (Schema)schemas.Current;
				// Business schemas are appended after the fixed entries.
				if(schema.Type == eSchemaType.Business) this.validSchemas.Add(schema.ID);
				if(this.validSchemas.Contains(schema.ID)) schemaUrns.Add(schema.ID, schema.Urn);
			}
			foreach(string schemaID in this.validSchemas.GetArrayList())
			{
				// A valid ID with no matching schema gets a null URN, which keeps positions
				// aligned with validSchemas.
				this.urns.Add(schemaUrns[schemaID]);
			}
		}
		private string GetSchemaUrn(string schemaID)
		{
			if(this.urns == null) this.FillUrns(); 
			if(this.urns.Count > 0)
				return urns[this.ValidSchemas.GetArrayList().IndexOf(schemaID)].ToString();
			else return "";
		}
		public string AppSchemaID
		{
			get
			{
				// Null means not yet computed and "" means no application schema; the result is
				// cached after the first read.
				if(this.appSchemaID == null)
				{	
					this.appSchemaID = this.peer.DocumentsType.Get(this.GetPropertyValue("File", "Extension"));
					if(this.appSchemaID == null || this.appSchemaID == "" || this.peer.DocumentsType.GetDriver(this.appSchemaID) == null)
					{
						this.appSchemaID = "";
					}
				}
				return this.appSchemaID;
			}
		}
		internal void WipeAppProps()
		{
			if(this.AppSchemaID != "")
			{
				Schema schema = this.peer.Schemas.Get(this.AppSchemaID);
				foreach(string k in this.Predicates)
				{
					// A predicate starting with the schema URN (case-insensitive) has the URN
					// stripped to give the property ID, so "<urn>Title" becomes "Title".
					// Read-only, non-auto properties are logged and left unchanged.
					if(k.ToLower().StartsWith(schema.Urn.ToLower())) this.SetPropertyValue(this.AppSchemaID, k.Substring(schema.Urn.Length), "", true);
				}
			}
		}
		public void Merge(RDF businessRDF)
		{
			if(businessRDF != null && businessRDF.Subjects.Count > 0)
			{
				// Namespaces are compared in lower case; a null here never equals ns, so that
				// branch is skipped.
				string appNS = this.AppSchemaID == "" ? null : this.peer.Schemas.Get(this.AppSchemaID).Urn.ToLower();
				string commonNS = this.peer.Schemas.Common == null ? null : "http://www.lansarel.com/schemas/Common#".ToLower();
				
				DataRow r = businessRDF.DataTable.Rows[0];
				// Only the first row is read, and column 0 is skipped, so column i pairs with
				// Predicates[i]; null cells are ignored.
				for(int i = 1; i < r.Table.Columns.Count; ++i)
				{
					if(!r.IsNull(i))
					{
						string pred = businessRDF.Predicates[i].ToString();
						string val = r[i].ToString();
						string ns = Util.GetNamespace(pred).ToLower();

						if(ns == appNS)		this.SetPropertyValue(this.AppSchemaID, Util.GetResourceName(pred), val, true);
						else if(ns == commonNS)this.SetPropertyValue("Common", Util.GetResourceName(pred), val, true);
						else if(string.Compare(ns, "http://www.lansarel.com/schemas/EDMS#", true) == 0 || 
								string.Compare(ns, "http://www.lansarel.com/schemas/File#", true) == 0)
						{
							// Of the EDMS and File namespaces, only these four predicates are
							// copied. The match is case-sensitive although the namespace test
							// above is not, and any other predicate is dropped.
							switch (pred)
							{
								case "http://www.lansarel.com/schemas/EDMS#AccessLevel":
									this.SetPropertyValue("EDMS", "AccessLevel", val, true);
									break;
								case "http://www.lansarel.com/schemas/EDMS#Path":
								case "http://www.lansarel.com/schemas/EDMS#Template":
								case "http://www.lansarel.com/schemas/File#LastWriteTime":	base.SetStatement(this.subject, pred, val); break;
								default: break;
							}
						}
						else
						{
							Schema schema = this.peer.Schemas.GetByUrn(ns);
							// Any other namespace is copied only when it belongs to a business
							// schema.
							if(schema != null && schema.Type == eSchemaType.Business) base.SetStatement(this.subject, pred, val);
						}
					}
				}
			}
		}
		internal void SetPropertyValue(string schemaID, string propID, string propValue)
		{
			this.SetPropertyValue(schemaID, propID, propValue, false);
		}
		internal void SetPropertyValue(string schemaID, string propID, string propValue, bool ignoreReadonly)
		{
			Schema schema = this.peer.Schemas.Get(schemaID);
			if(schema.ID == "Common")
			{
				// Common is a virtual schema: each of its properties maps to one or more (schema,
				// property) pairs. The value is written to each pair whose schema is valid here,
				// and nothing is stored under Common itself.
				foreach(DictionaryEntry de in this.peer.Schemas.Common.GetAssigendProperties(propID))
				{
					if(this.ValidSchemas.Contains(de.Key.ToString().Trim()))
						this.SetPropertyValue(de.Key.ToString().Trim(), de.Value.ToString().Trim(), propValue, ignoreReadonly);							
				}
				return;
			}

			propValue = propValue == null ? "" : propValue.Trim();

			if(schemaID == this.AppSchemaID)
			{
				Schema.PropSpec prop = schema.GetProp(propID);
				// Without ignoreReadonly a read-only property throws. With it, auto properties
				// pass through to the write below, though not into UpdatedAppProps, and other
				// read-only properties are only logged.
				if(prop.IsReadonly)
				{
					if(ignoreReadonly)
					{
						if(!prop.IsAuto)
						{
							Log.MakeLog(new Exception(string.Format(RC.Messages.PropertyIsReadOnly, prop.Label)));
							return;
						}
					}
					else
					{
						throw new Exception(string.Format(RC.Messages.PropertyIsReadOnly, prop.Label));
					}
				}
				else if(propValue == "")
				{
					if(schema.GetProp(propID).Type == eSchemaPropSpecType.DateTime)	UpdatedAppProps[propID] = "0";
					else														UpdatedAppProps[propID] = "";
				}
				else	UpdatedAppProps[propID] = propValue;
			}
			else if(schemaID == "EDMS" && propID == "AccessLevel")
			{
				// An empty access level becomes "0", and an unknown one becomes the highest index:
				// with 4 levels, "9" becomes "3". Non-numeric input makes Convert.ToInt32 throw.
				if(propValue == "") propValue = "0";
				else if(this.peer.AccessLevels.Get(Convert.ToInt32(propValue)) == null) propValue = (this.peer.AccessLevels.Enum().Count - 1).ToString();
			}

			base.SetStatement(this.subject, schema.Urn + propID, propValue);
		}
		internal string GetPropertyValue(string schemaID, string propID)
		{
			Schema schema = this.peer.Schemas.Get(schemaID);
			if(schema.ID == "Common")
			{
				string val = null;
				// Tries each mapped property in turn and returns the first non-empty value. The
				// result is "" if all are empty, and null if no mapping belongs to a valid schema.
				foreach(DictionaryEntry de in this.peer.Schemas.Common.GetAssigendProperties(propID))
				{
					if(this.ValidSchemas.Contains(de.Key.ToString()))
					{
						schema = this.peer.Schemas.Get(de.Key.ToString().Trim());
						propID = de.Value.ToString().Trim();
						val = base.GetObject(this.subject, schema.Urn + propID);
						if(val.Length > 0) break;
					}
				}
				return val;
			}
			else
			{
				return base.GetObject(this.subject, schema.Urn + propID);
			}
		}
		public SerializeMetadata SerializeClass()
		{
			SerializeMetadata serClass = new SerializeMetadata();

			serClass.validSchemas = this.ValidSchemas.GetArrayList();
			serClass.urns = this.urns;
			serClass.subject = this.subject;
			// The field rather than the property is copied, so an uncomputed ID stays null and is
			// resolved again after deserialising.
			serClass.appSchemaID = this.appSchemaID;
			serClass.rdfXml = base.Xml;
			// The Hashtable is flattened to DictionaryEntry items because XmlSerializer cannot
			// serialise IDictionary types; DictionaryEntry is registered as an extra type when the
			// serializer is built.
			serClass.UpdatedAppProps = new ArrayList(this.UpdatedAppProps);

			return serClass;
		}
		internal void DeSerializeClass(Peer peer, int docID, SerializeMetadata serClass)
		{
			this.peer = peer;

			// State is restored as stored, without consulting the peer's schemas, and the
			// serialised subject is replaced by docID.
			this.validSchemas = new Enumerator(serClass.validSchemas);
			this.urns = serClass.urns;
			this.subject = docID;
			this.appSchemaID = serClass.appSchemaID;

			RDF rdf = new RDF(serClass.rdfXml);
			base.Merge(-1, rdf);

			foreach(DictionaryEntry de in serClass.UpdatedAppProps)
			{
				this.UpdatedAppProps.Add(de.Key, de.Value);
			}
		}
		public string Serialize()
		{
			SerializeMetadata serClass = this.SerializeClass();

			XmlTextWriter xW = null;
			//Store the serialized data in a string
			StringBuilder sb = new StringBuilder();
			StringWriter sW = new StringWriter(sb);

			//Create an XmlTextWriter object with a StringWriter object
			xW = new XmlTextWriter(sW);

			//Serialize the object to the StringWriter object
			System.Type[] types = new Type[1];
			types[0] = typeof(DictionaryEntry);
			System.Xml.Serialization.XmlSerializer ser = new 
				System.Xml.Serialization.XmlSerializer(typeof(SerializeMetadata), types);
			// The XML is written into sb through the StringWriter.
			ser.Serialize(xW, serClass);

			//Close the StringWriter
			sW.Close();

			//Close the XmlTextWriter
			xW.Close();
			//Return the serialized data
			return sb.ToString();
		}
		internal void DeSerialize(Peer peer, int docID, string SerXml)
		{
			NameTable nt=new NameTable();
			XmlNamespaceManager nsMgr=new XmlNamespaceManager(nt);
			XmlParserContext context=new XmlParserContext(null,nsMgr,null,XmlSpace.None); 
			// Parses the text as an element fragment, with DTDs prohibited and no resolver, so no
			// external resources are loaded.
			XmlTextReader r=new XmlTextReader(SerXml, XmlNodeType.Element, context);
			r.DtdProcessing = DtdProcessing.Prohibit;
			r.XmlResolver = null;

			System.Type[] types = new Type[1];
			types[0] = typeof(DictionaryEntry);
			System.Xml.Serialization.XmlSerializer ser = new 
				System.Xml.Serialization.XmlSerializer(typeof(SerializeMetadata), types);
			SerializeMetadata serClass = ser.Deserialize(r) as SerializeMetadata;

			this.DeSerializeClass(peer, docID, serClass);
		}

		/// <summary>
		/// Public fields and the implicit parameterless constructor are what XmlSerializer needs to
		/// round-trip this state.
		/// </summary>
		public class SerializeMetadata
		{
			public ArrayList validSchemas = null;
			public ArrayList urns = null;
			public int subject = 0;
			public string rdfXml = null;
			public string appSchemaID = null;
			public ArrayList UpdatedAppProps = null;
		}
	}
	public class Packager
	{
		/// <summary>
		/// Entries are written in this order: version, metadata, file, comment. UnPackage reads at
		/// most four entries and dispatches on their names, and any failure is rethrown as
		/// LansaRelException.
		/// </summary>
		public 	static void Package(Document document, string toBePackagedFilePath, string comment)
		{
			TarPackage tarPackage = null;
			FileStream fs_version = null;
			try
			{
				tarPackage = new TarPackage(toBePackagedFilePath);
				tarPackage.Create();

				// Environment.Version is the runtime version, not a document version.
				tarPackage.AddEntry("<LansaRelVersion>", System.Environment.Version);
				tarPackage.AddEntry("<Metadata>", document.Metadata.Xml);
				fs_version = document.GetVersion().File.Open();
				tarPackage.AddEntry(document.Name, fs_version);
				tarPackage.AddEntry("<Comment>", comment);
			}
			catch(Exception e)
			{
				throw new LansaRelException(e.Message, e);
			}
			finally
			{
				if(fs_version != null) fs_version.Close();
				if(tarPackage != null) tarPackage.Close();
			}
		}
		public static Document UnPackage(Peer peer, string packagedFilePath, bool unpackageAsTempDoc, out string comment)
		{
			// Opening and closing the file makes a missing or unreadable package throw before any
			// temp folder is created.
			FileStream fs = System.IO.File.OpenRead(packagedFilePath);
			fs.Close();

			TarPackage tarPackage = null;
			FileStream fs_version = null;
			Document document = null;
			comment = "";

			//Temp directory to save contents while unpackaing
			string tmpPath = Path.GetTempPath() + System.Guid.NewGuid() + "\\";
			Directory.CreateDirectory(tmpPath);	//Create the directory if it doesn't already exist

			try
			{
				tarPackage = new TarPackage(packagedFilePath);
				tarPackage.Open();

				RDF rdf = new RDF();
				// Reading stops after four entries or at the end of the archive, whichever comes
				// first.
				for(int i = 0; i < 4; ++i)
				{
					TarEntry je = tarPackage.GetNextEntry();

					if(je == null) break;
					switch(je.Name)
					{
						case "<LansaRelVersion>":	break;
						// Text entries are decoded as UTF-16.
						case "<Metadata>":	rdf.Xml = Encoding.Unicode.GetString(tarPackage.EntryToByte(je));	break;
						case "<Comment>":	comment = Encoding.Unicode.GetString(tarPackage.EntryToByte(je));	break;
						default:
							// Any other name is the document's file. Its full path must stay
							// inside the temp folder, so a name such as "..\x" that resolves
							// outside it throws.
							string entryPath = Path.GetFullPath(tmpPath + je.Name);
							if(!entryPath.StartsWith(Path.GetFullPath(tmpPath), StringComparison.OrdinalIgnoreCase)) throw new Exception();
							fs_version = new FileStream(entryPath, FileMode.Create);
							tarPackage.EntryToStream(fs_version, je);
							break;
					}
				}
				tarPackage.Close();

				// With no file entry, document stays null and the check below reports the package
				// as invalid.
				if(fs_version != null)
				{
					// A temporary document is created only when the edition supports collaboration
					// and the caller asked for one; otherwise the file is added to the peer's
					// documents by path.
					if(Edition.Support(eFeature.Collaboration) && unpackageAsTempDoc)
					{
						document = new Document(peer, fs_version, Path.GetFileName(fs_version.Name), rdf, unpackageAsTempDoc, eAddDocumentOption.None);
					}
					else
					{
						document = peer.Documents.Add(fs_version.Name, rdf);
					}
					// The stream is closed before the folder is deleted, because an open handle
					// blocks deletion.
					fs_version.Close();
				}
				try
				{
					// Cleanup failures are ignored so they cannot hide the result.
					Directory.Delete(tmpPath, true);
				}
				catch
				{
				}
				if(document == null) throw new Exception();
				return document;
			}
			catch(Exception e)
			{
				if(fs_version != null) fs_version.Close();
				if(tarPackage != null) tarPackage.Close();

				try
				{
					Directory.Delete(tmpPath, true);
				}
				catch
				{
				}
				// Every failure is reported as an invalid package naming only the file, with the
				// original exception kept as the inner one.
				throw new LansaRelException(string.Format(RC.Messages.InvalidPackageFile, Path.GetFileName(packagedFilePath)), e);
			}
		}
	}
}
