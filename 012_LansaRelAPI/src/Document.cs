using System;
using System.Data;
using System.Xml;

namespace LansaRel.API
{
	/// <summary>
	/// A document of a peer, as it was when it was read.
	/// </summary>
	public class Document
	{
		public enum eStatus
		{
			CheckedIn	= 0,
			CheckedOut	= 1,
			Finalized	= 2,
		}

		public enum eDelete
		{
			UnShred	= 0,
			Shred		= 2,
			Logical		= 1,
			Physical	= 3,
		}

		private Peer peer;
		private int id;
		private string name;
		private long size;
		private eStatus status;
		private eDelete deleted;
		private string version;
		private int versionCount;
		private DateTime expiryDate;
		private bool isTemplate;

		internal Document(Peer peer, int id, string name, long size, eStatus status, eDelete deleted,
			string version, int versionCount, DateTime expiryDate, bool isTemplate)
		{
			this.peer = peer;
			this.id = id;
			this.name = name;
			this.size = size;
			this.status = status;
			this.deleted = deleted;
			this.version = version;
			this.versionCount = versionCount;
			this.expiryDate = expiryDate;
			this.isTemplate = isTemplate;
		}

		/// <summary>
		/// From the peer's own document object, read by member name.
		/// </summary>
		internal Document(Peer peer, object document)
		{
			this.peer = peer;
			Type type = document.GetType();
			id = (int)type.GetProperty("ID").GetValue(document, null);
			name = (string)type.GetProperty("Name").GetValue(document, null);
			size = Convert.ToInt64(type.GetProperty("Size").GetValue(document, null));
			status = (eStatus)Convert.ToInt32(type.GetProperty("Status").GetValue(document, null));
			deleted = (eDelete)Convert.ToInt32(type.GetProperty("Deleted").GetValue(document, null));
			version = (string)type.GetProperty("LastVersion").GetValue(document, null);
			versionCount = Convert.ToInt32(type.GetProperty("VersionCount").GetValue(document, null));
			expiryDate = (DateTime)type.GetProperty("ExpiryDate").GetValue(document, null);
			isTemplate = (bool)type.GetProperty("IsTemplate").GetValue(document, null);
		}

		/// <summary>
		/// From the web service's serialized document; name and size are read from its metadata.
		/// An expiry date of -1 stands for the earliest date and 0 for the latest.
		/// </summary>
		internal Document(Peer peer, string xml)
		{
			this.peer = peer;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlElement sdoc = doc.DocumentElement;
			id = Convert.ToInt32(sdoc["id"].InnerText);
			status = (eStatus)Enum.Parse(typeof(eStatus), sdoc["status"].InnerText);
			deleted = (eDelete)Enum.Parse(typeof(eDelete), sdoc["deleted"].InnerText);
			version = sdoc["lastversion"].InnerText;
			versionCount = Convert.ToInt32(sdoc["versionCount"].InnerText);
			long expiry = Convert.ToInt64(sdoc["expiryDate"].InnerText);
			expiryDate = expiry == -1 ? DateTime.MinValue : expiry == 0 ? DateTime.MaxValue : DateTime.FromFileTime(expiry);
			isTemplate = sdoc["itemplate"].InnerText == "1";
			DataTable metadata = Metadata.getRdfDataTable(sdoc["metadata"]["rdfXml"].InnerText);
			name = metadata.Rows[0][Constants.Schemas.File.NamePrdt].ToString();
			size = Convert.ToInt64(metadata.Rows[0][Constants.Schemas.File.SizePrdt]);
		}

		public int ID { get { return id; } }
		public string Name { get { return name; } }
		public long Size { get { return size; } }
		public eStatus Status { get { return status; } }
		public eDelete Deleted { get { return deleted; } }
		public string Version { get { return version; } }
		public int VersionCount { get { return versionCount; } }
		public DateTime ExpiryDate { get { return expiryDate; } }
		public bool IsTemplate { get { return isTemplate; } }
	}
}
