using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

namespace LansaRel.Core
{
	/// <summary>
	/// A file in the peer's file storage (peer.FileStorage, 020's FileStorage): the file of a document
	/// version, named docID_version_name_.ext, or an uploaded file named guid_name.
	/// </summary>
	public class File
	{
		private Peer peer;
		private string id;
		private string name;

		/// <summary>
		/// The id packs document, version and name. For example, docID 12, version "1.0" and
		/// docName "report.pdf" give "12_1.0_report_.pdf", because GetExtension keeps the dot.
		/// </summary>
		public File(Peer peer, int docID, string version, string docName)
			: this(peer, docID + "_" + version + "_" + Path.GetFileNameWithoutExtension(docName) + "_" + Path.GetExtension(docName))
		{
			// This runs after the chained constructor, which took the name from the text after the
			// first underscore ("1.0_report_.pdf"). It puts back the document's own name.
			this.name = docName;
		}

		public File(Peer peer, string id)
		{
			this.peer = peer;
			this.id = id;
			// With no underscore, IndexOf returns -1 and the whole id becomes the name.
			// "guid_report.pdf" gives "report.pdf".
			this.name = id.Substring(id.IndexOf('_') + 1);
		}

		public File(string serialized, Peer peer)
		{
			this.peer = peer;
			// This expects the "id|name" form written by Serialize. Text after a second bar is
			// dropped, and a string with no bar throws IndexOutOfRangeException.
			string[] parts = serialized.Split('|');
			this.id = parts[0];
			this.name = parts[1];
		}

		public string ID
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		private LansaRel.FileStorage.FileStorage Storage
		{
			get { return peer.FileStorage; }
		}

		public string Serialize()
		{
			return id + "|" + name;
		}

		public bool Exist()
		{
			return Storage.FileExist(id);
		}

		public FileStream Open()
		{
			return Storage.FileOpen(id);
		}

		public Stream Get()
		{
			return Storage.FileOpen(id);
		}

		public void Write(string path)
		{
			if (peer.IsRemote)
				using (FileStream stream = System.IO.File.OpenRead(path))
					Write(stream);
			else
				Storage.FileWrite(id, path);
		}

		public void Write(Stream stream)
		{
			using (FileStream destination = Storage.GetStream(id))
			{
				// Truncating first means shorter new content leaves none of the old bytes behind.
				destination.SetLength(0);
				byte[] buffer = new byte[65536];
				int read;
				// The source stream is read to its end but is not closed here, because the caller
				// owns it.
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					destination.Write(buffer, 0, read);
			}
		}

		public void Delete()
		{
			Storage.FileDelete(id);
		}

		public void Rename(string newID)
		{
			Storage.FileRename(id, newID);
			// The id changes only after the storage rename returns, so a failed rename leaves this
			// object naming the old file.
			id = newID;
		}

		public bool CopyTo(string path)
		{
			if (peer.IsRemote)
			{
				// As the storage's FileCopy does, the destination folder is made when missing.
				new FileInfo(path).Directory.Create();
				using (Stream source = Open(), destination = System.IO.File.Create(path))
					source.CopyTo(destination);
				return true;
			}
			return Storage.FileCopy(id, path);
		}

		public bool CopyTo(string path, bool hardLink)
		{
			return hardLink ? Storage.CreateHardLink(id, path) : Storage.FileCopy(id, path);
		}

		/// <summary>
		/// True when the local file's SHA-1 differs from the stored file's.
		/// </summary>
		public bool IsDiffer(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				return Convert.ToBase64String(new SHA1CryptoServiceProvider().ComputeHash(stream)) != Storage.GetDigest(id);
		}

		private string Driver(string schemaID)
		{
			string driver = peer.DocumentsType.GetDriver(schemaID);
			// A null driver and an empty driver both mean that none is registered.
			if (driver == null || driver == "")
				throw new FileDriverNotFoundException(peer, schemaID);
			return driver;
		}

		/// <summary>
		/// False also when no driver is registered for the schema.
		/// </summary>
		public bool isValid(string schemaID)
		{
			string driver = peer.DocumentsType.GetDriver(schemaID);
			return driver != null && driver != "" && Storage.isValid(id, driver);
		}

		public ArrayList GetProperties(string schemaID, ArrayList propNames)
		{
			return Storage.GetProperties(id, Driver(schemaID), propNames);
		}

		public string GetPropertyValue(string schemaID, string propName)
		{
			return Storage.GetPropertyValue(id, Driver(schemaID), propName);
		}

		public void SetProperties(string schemaID, Hashtable propNameValues)
		{
			Storage.SetProperties(id, Driver(schemaID), propNameValues);
		}
	}
}
