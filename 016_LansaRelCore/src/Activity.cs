/*
 * Holds one row of the Activity table: a document action by an actor, with its receiver and source
 * peers, its times and whether it is still active. The internal constructors build a SELECT query
 * and pass it to GetActivityFromDB, which loads only the first returned row into the fields
 * through Init. One constructor fills the fields from an RDF row and one from XML. Activate writes
 * the active flag, deactivation time and action back to the row matching ID, so ID must be loaded
 * first. Serialize and DeSerialize copy the fields through the nested SerializeActivity class,
 * which also carries the IP values worked out from the peer names.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Data;

namespace LansaRel.Core
{
	public class Activity
	{
		/// <summary>
		/// Supplies the connection string for every database call. The RDF constructor does not
		/// call this(peer), so it leaves this field null, and Activate and the query constructors
		/// need a Peer.
		/// </summary>
		private Peer peer;
		public int ID;
		public string CollaborationID;
		public eAction Action;
		public string PeerName;
		public string ActorID;
		public string ActorName;
		public string ReciverPeerName;
		public string ReciverACRID;
		public string ReciverActorName;
		public string SourcePeerName;
		public int DocID;
		public string DocName;
		public long DocSize;
		public string DocVersion;
		public int DIDTemp;
		/// <summary>
		/// MinValue marks a time that was never loaded or set.
		/// </summary>
		public DateTime ActTime = DateTime.MinValue;
		public bool IsActive;
		public DateTime DeActTime = DateTime.MinValue;
		public eAction DeAction;
		public string Comment;

		#region Public Properties

		/// <summary>
		/// Worked out from PeerName each time it is read. The setter discards its value, so the
		/// assignment in DeSerialize has no effect. "_remote_" is returned as is, without an IP
		/// lookup.
		/// </summary>
		public string ActorIP
		{
			get
			{
				if (PeerName == null) return null;

				if (PeerName.Equals("_remote_"))
					return "_remote_";

				return ActorPeer.GetIP(PeerName);
			}

			set
			{
			}
		}

		/// <summary>
		/// Works like ActorIP but has no "_remote_" case, and its setter also discards the value.
		/// </summary>
		public string ReciverPeerIP
		{
			get
			{
				if (ReciverPeerName == null) return null;

				return ActorPeer.GetIP(ReciverPeerName);
			}

			set
			{
			}
		
		}

		/// <summary>
		/// Looked up from SourcePeerName on every read; assigning to it has no effect.
		/// </summary>
		public string SourcePeerIP
		{
			get
			{
				if (SourcePeerName == null) return null;

				return ActorPeer.GetIP(SourcePeerName);
			}

			set
			{
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty activity bound to the peer, with no database read.
		/// </summary>
		public Activity(Peer peer)
		{
			this.peer = peer;
		}

		// read activity by id from database
		internal Activity(Peer peer, int acvid): this(peer)
		{
			// The table name is the eTable member name, so this reads the table called Activity.
			string SQL = string.Format("Select * FROM {0} where ACVID = {1}", System.Enum.GetName(typeof(eTable), eTable.Activity), acvid);
			GetActivityFromDB(SQL);
		}

		internal Activity(Peer peer, eAction action, int docID, string version):this(peer)
		{
			// Matches only active rows for the action and document; Convert.ToInt16(true) writes
			// the flag as 1.
			string SQL = string.Format("Select * FROM {0} where ActionID = {1} and DID = {2} and IsActive = {3}", System.Enum.GetName(typeof(eTable), eTable.Activity), (int)action, docID, Convert.ToInt16(true));

			// A null version leaves the version unfiltered. Quotes are doubled, so the version 1'a
			// becomes '1''a' in the SQL.
			if (version != null)
				SQL += " and DocVersion = '" + version.Replace("'", "''") + "'";
			
			GetActivityFromDB(SQL);
		}

		internal Activity(Peer peer, eAction action,int docIDTemp):this(peer)
		{
			// Sorted newest first, so the row taken by GetActivityFromDB is the highest ACVID for
			// that temporary document id.
			string SQL = string.Format("Select * FROM {0} where ActionID = {1} and DIDTemp = {2} ORDER BY ACVID DESC", System.Enum.GetName(typeof(eTable), eTable.Activity), (int)action, docIDTemp);
			GetActivityFromDB(SQL);
		}

		internal Activity(Peer peer, string SerXml): this(peer)
		{
			DeSerialize(SerXml);
		}

		internal Activity(Peer peer, string CollaborationID, eAction action):this(peer)
		{
			// ENull drops the action filter, so any action in the collaboration matches. There is
			// no ORDER BY, so the row kept is whichever comes first.
			string actionWhereExpr = action == eAction.ENull ? string.Empty : string.Format(" AND ActionID = {0}", (int)action);
			string SQL = string.Format("Select * FROM {0} where CollaborationID = '{1}' " + actionWhereExpr,
								System.Enum.GetName(typeof(eTable), eTable.Activity), CollaborationID == null ? null : CollaborationID.Replace("'", "''"));
			GetActivityFromDB(SQL);
		}

		/// <summary>
		/// Fills the fields from an RDF row instead of the database; peer stays null.
		/// </summary>
		internal Activity(LansaRel.Rdf.RDF rdf, int actvID)
		{
			this.Init(rdf.GetObjects(actvID));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Column 0 is always taken as ID. The other columns are matched by their resource name in
		/// upper case, so their order does not matter. Null cells are skipped, and columns with
		/// unknown names are ignored. Times are stored as 64-bit Windows file times and converted
		/// to local DateTime.
		/// </summary>
		void Init(DataRow dr)
		{
			// If any conversion throws, the columns after it are left unread and the exception is
			// dropped, leaving a partly filled object.
			try
			{
				ID = Convert.ToInt32(dr[0]);
				for (int i = 1; i < dr.Table.Columns.Count; i++)
				{
					if (dr.IsNull(i)) continue;

					switch (LansaRel.Rdf.Util.GetResourceName(dr.Table.Columns[i].ColumnName).ToUpper())
					{
						case "ACTIONID": Action = (eAction)Convert.ToByte(dr[i]); break;
						case "DEACTIONID": DeAction = (eAction)Convert.ToByte(dr[i]); break;
						case "ACTTIME": ActTime = DateTime.FromFileTime(Convert.ToInt64(dr[i])); break;
						case "DEACTTIME": DeActTime = DateTime.FromFileTime(Convert.ToInt64(dr[i])); break;
						case "DIDTEMP": DIDTemp = Convert.ToInt32(dr[i]); break;
						case "DID": DocID = Convert.ToInt32(dr[i]); break;
						case "DOCSIZE": DocSize = Convert.ToInt64(dr[i]); break;
						case "ISACTIVE": IsActive = Convert.ToBoolean(dr[i]); break;
						case "ACRID": ActorID = dr[i] as System.String; break;
						case "ACTORNAME": ActorName = dr[i] as System.String; break;
						case "COMMENT": Comment = dr[i] as System.String; break;
						case "DOCNAME": DocName = dr[i] as System.String; break;
						case "DOCVERSION": DocVersion = dr[i] as System.String; break;
						case "PEERNAME": PeerName = dr[i] as System.String; break;
						case "COLLABORATIONID": CollaborationID = dr[i] as System.String; break;
						case "RECIVERACRID": ReciverACRID = dr[i] as System.String; break;
						case "RECIVERACTORNAME": ReciverActorName = dr[i] as System.String; break;
						case "RECIVERPEERNAME": ReciverPeerName = dr[i] as System.String; break;
						case "SOURCEPEERNAME": SourcePeerName = dr[i] as System.String; break;
					}
				}
			}
			catch 
			{
			}
		}

		/// <summary>
		/// If no row matches, every field keeps its default and ID stays 0.
		/// </summary>
		void GetActivityFromDB(string SQL)
		{
			DataTable data;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			dbCommand.ExecQuery(SQL, out data);

			if (data.Rows.Count > 0)
				Init(data.Rows[0]);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new DBCommand from the peer's connection string and passes it to the internal
		/// overload.
		/// </summary>
		public void Activate(bool isActive, eAction DeAction,Actor deActor)
		{
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

			Activate(dbCommand, isActive, DeAction,deActor);
		}

		/// <summary>
		/// Taking a DBCommand lets a caller reuse one command for several updates. DeActTime is
		/// written as the current file time, in quotes. The receiver id and name are updated only
		/// when deActor has an ID, with quotes in the name doubled. The in-memory IsActive,
		/// DeActTime and DeAction fields are left unchanged.
		/// </summary>
		internal void Activate(DBCommand dbCommand, bool isActive, eAction DeAction,Actor deActor)
		{
			string newValue = string.Format("IsActive = {0}, DeActTime = '{1}' ,DeActionID = {2}", 
						Convert.ToInt16(isActive), DateTime.Now.ToFileTime(),(int)DeAction);
			if (deActor.ID!=null)
				newValue+=string.Format(", ReciverACRID = '{0}', ReciverActorName = '{1}'", deActor.ID, deActor.FullName.Replace("'","''"));
			string SQL = string.Format("UPDATE {0} SET {1} WHERE ACVID = {2}", 
				System.Enum.GetName(typeof(eTable), eTable.Activity), newValue, ID);
			dbCommand.ExecQuery(SQL);
		}

		public Document GetDocument()
		{
			return null;
		}

		#endregion

		#region Serialization

		#region Serializing
		/// <summary>
		/// Copies every field into SerializeActivity, including the IP values read from the
		/// properties at this moment, and writes it as XML text with XmlSerializer.
		/// </summary>
		public string Serialize()
		{
			SerializeActivity serialAct = new SerializeActivity();
			serialAct.Action = this.Action;
			serialAct.ActorID = this.ActorID;
			serialAct.ActorIP = this.ActorIP;
			
			serialAct.ActorName = this.ActorName;
			serialAct.ActTime = this.ActTime;
			serialAct.CollaborationID = this.CollaborationID;
			serialAct.Comment = this.Comment;
			serialAct.DeAction = this.DeAction;
			serialAct.DeActTime = this.DeActTime;
			serialAct.DIDTemp = this.DIDTemp;
			serialAct.DocID = this.DocID;
			serialAct.DocName = this.DocName;
			serialAct.DocSize = this.DocSize;
			serialAct.DocVersion = this.DocVersion;
			serialAct.ID = this.ID;
			serialAct.IsActive = this.IsActive;
			serialAct.PeerName = this.PeerName;
			serialAct.ReciverACRID = this.ReciverACRID;
			serialAct.ReciverActorName = this.ReciverActorName;
			serialAct.ReciverPeerIP = this.ReciverPeerIP;

			serialAct.ReciverPeerName = this.ReciverPeerName;
			serialAct.SourcePeerIP = this.SourcePeerIP;

			serialAct.SourcePeerName = this.SourcePeerName;

			StringBuilder strbuild = new StringBuilder();
			StringWriter strWriter = new StringWriter(strbuild);
			XmlTextWriter writer = new XmlTextWriter(strWriter);

			XmlSerializer seri = new XmlSerializer(typeof(SerializeActivity));
			seri.Serialize(writer, serialAct);

			strWriter.Close();
			writer.Close();

			return strbuild.ToString();
		}
		#endregion

		#region DeSerializing

		/// <summary>
		/// Reads the XML as an element fragment with XmlResolver set to null, so no external
		/// resources are fetched, and then copies the fields back. The three IP assignments go to
		/// setters that discard them, so the IPs are worked out again from the peer names the next
		/// time they are read.
		/// </summary>
		internal void DeSerialize(string SerXml)
		{
			NameTable nt = new NameTable();
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
			XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);

			XmlTextReader reader = new XmlTextReader(SerXml, XmlNodeType.Element, context);
			reader.XmlResolver = null;

			XmlSerializer seri = new XmlSerializer(typeof(SerializeActivity));
			SerializeActivity desAct = seri.Deserialize(reader) as SerializeActivity;

			this.Action = desAct.Action;
			this.ActorID = desAct.ActorID;
			this.ActorIP = desAct.ActorIP;
			this.ActorName = desAct.ActorName;
			this.ActTime = desAct.ActTime;
			this.CollaborationID = desAct.CollaborationID;
			this.Comment = desAct.Comment;
			this.DeAction = desAct.DeAction;
			this.DeActTime = desAct.DeActTime;
			this.DIDTemp = desAct.DIDTemp;
			this.DocID = desAct.DocID;
			this.DocName = desAct.DocName;
			this.DocSize = desAct.DocSize;
			this.DocVersion = desAct.DocVersion;
			this.ID = desAct.ID;
			this.IsActive = desAct.IsActive;
			this.PeerName = desAct.PeerName;
			this.ReciverACRID = desAct.ReciverACRID;
			this.ReciverActorName = desAct.ReciverActorName;
			this.ReciverPeerIP = desAct.ReciverPeerIP;
			this.ReciverPeerName = desAct.ReciverPeerName;
			this.SourcePeerIP = desAct.SourcePeerIP;
			this.SourcePeerName = desAct.SourcePeerName;
		}
		#endregion
		/// <summary>
		/// The XML shape of an Activity, with its element type name fixed as SerializeActivity. Its
		/// IP members are plain fields, so they keep the values computed during Serialize.
		/// </summary>
		[XmlType("SerializeActivity")]
		public class SerializeActivity
		{
			public int ID;
			public string CollaborationID;
			public eAction Action;
			public string ActorIP;
			public string PeerName;
			public string ActorID;
			public string ActorName;
			public string ReciverPeerIP;
			public string ReciverPeerName;
			public string ReciverACRID;
			public string ReciverActorName;
			public string SourcePeerIP;
			public string SourcePeerName;
			public int DocID;
			public string DocName;
			public long DocSize;
			public string DocVersion;
			public int DIDTemp;
			public System.DateTime ActTime;
			public bool IsActive;
			public System.DateTime DeActTime;
			public eAction DeAction;
			public string Comment;
		}
		#endregion
	}
}
