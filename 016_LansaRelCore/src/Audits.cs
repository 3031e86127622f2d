/*
 * Writes, lists and deletes document audit events in the AuditLog table through DBCommand, storing
 * times as Windows file-time numbers. Audit holds one row and round-trips it to XML through its
 * nested SerializeAudit mirror. Audits builds SQL text itself, doubling single quotes in text
 * values. Listing and clearing first demand the ManageAuditing privilege from the peer's actor.
 * Add demands none and does nothing when auditing is disabled in the configuration.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Data.OleDb;
using System.Text;

namespace LansaRel.Core
{
	public class Audit
	{
		public int				DocID;
		public string			DocVersion = null;
		public string			DocName    = null;
		public string			ActorID    = null;
		public string			ActorName  = null;
		public eAudit			Adit;
		public DateTime 		LogTime;
		public bool	 			IsSuccess;

		internal Audit(int docID, string docVersion, string docName, string actorID, string actorName, eAudit adit, DateTime logTime, bool isSuccess)
		{
			this.DocID				= docID;		
			this.DocVersion			= docVersion;
			this.DocName			= docName;		
			this.ActorID			= actorID;		
			this.ActorName			= actorName;
			this.Adit				= adit;
			this.LogTime			= logTime;
			this.IsSuccess			= isSuccess;
		}

		/// <summary>
		/// Fields are copied into the public mirror type, and XmlSerializer writes it into a
		/// StringBuilder, which is returned as text.
		/// </summary>
		public string Serialize()
		{
			SerializeAudit serializedAudit	= new SerializeAudit();

			serializedAudit.DocID			= DocID;
			serializedAudit.DocVersion		= DocVersion;
			serializedAudit.DocName			= this.DocName;
			serializedAudit.ActorID			= this.ActorID;
			serializedAudit.ActorName		= ActorName;
			serializedAudit.Adit			= Adit;
			serializedAudit.LogTime			= LogTime;
			serializedAudit.DocName			= DocName;
			serializedAudit.IsSuccess		= IsSuccess;

			StringBuilder sb				= new StringBuilder();
			StringWriter sw			= new StringWriter(sb);	
			XmlTextWriter xmlWriter			= new XmlTextWriter(sw);
			XmlSerializer ser				= new XmlSerializer(typeof(SerializeAudit));
	
			ser.Serialize(xmlWriter,serializedAudit);
			sw.Close();
			xmlWriter.Close();
			return sb.ToString();
		}
		/// <summary>
		/// The string is parsed as an element fragment. A null resolver keeps the reader from
		/// fetching external resources while deserializing.
		/// </summary>
		internal void DeSerialize(string SerXml)
		{
			NameTable			nTable     = new NameTable();
			XmlNamespaceManager nsmgr      = new XmlNamespaceManager(nTable);
			XmlParserContext	context    = new XmlParserContext(null,nsmgr,null,XmlSpace.None);
			XmlTextReader		reader     = new XmlTextReader(SerXml,XmlNodeType.Element,context);
			reader.XmlResolver				= null;
			XmlSerializer		xmlReader  = new XmlSerializer(typeof(SerializeAudit));
			
			SerializeAudit s = xmlReader.Deserialize(reader) as SerializeAudit;
			
			this.DocID				= s.DocID;
			this.DocVersion			= s.DocVersion;
			this.DocName			= s.DocName;
			this.ActorID			= s.ActorID;
			this.ActorName			= s.ActorName;
			this.Adit				= s.Adit;
			this.LogTime			= s.LogTime;
			this.IsSuccess			= s.IsSuccess;
		}

		/// <summary>
		/// This mirror has the same public fields as Audit and is the shape XmlSerializer reads and
		/// writes.
		/// </summary>
		public class SerializeAudit
		{
			public int				DocID;
			public string			DocVersion = null;
			public string			DocName    = null;
			public string			ActorID    = null;
			public string			ActorName  = null;
			public eAudit			Adit;
			public DateTime 		LogTime;
			public bool	 			IsSuccess;
		}
	}

	public class Audits
	{	
		Peer			peer;

		internal Audits(Peer peer)
		{ 
			this.peer   = peer; 
		}
		internal Audits(Peer peer, string SerXml)
		{ 
			this.peer = peer; 
		}

		/// <summary>
		/// Single quotes are doubled, so O'Neil becomes O''Neil. A null value becomes an empty
		/// string through Convert.ToString.
		/// </summary>
		private static string Escape(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		/// <summary>
		/// Filters are appended in turn, and criterion switches from " Where " to " AND " after the
		/// first one. DateTime.MinValue and MaxValue mean an open bound, and a null actor means all
		/// actors. The audit column name and numeric cast type come from the configuration, so they
		/// can differ per database.
		/// </summary>
		public Enumerator Enum(Actor actor, DateTime from, DateTime to)
		{
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			
			Enumerator		ret		= new Enumerator();
			DBCommand		dbCommand	= new DBCommand(peer.Config.OleDBConnectionString);
			string			query;
			string			criterion = " Where ";

			query = "SELECT DID, Version, DocName, ACRID, ActorName, " + peer.Config.SpecialFieldAudit + ", LogTime, IsSuccess FROM AuditLog";
			
			if (actor != null)
			{
				query += " Where ACRID='" + Escape(actor.ID) + "'";
				criterion = " AND ";
			}

			if (from != DateTime.MinValue)
			{
				// LogTime holds file-time numbers, so bounds compare as integers after the cast.
				query += criterion + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") >= "+ from.ToFileTime();
				criterion = " AND ";
			}
			if (to != DateTime.MaxValue)
				query = query + criterion + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") <= "+ to.ToFileTime();

			// Rows come back newest first.
			query+=" order by LogTime desc ";

			System.Data.DataRow[] records;
			dbCommand.ExecQuery(query, out records);
			for (int i = 0; i < records.Length; i++)
			{
				// A row that fails conversion is skipped without an error.
				try
				{
					ret.Add(new Audit(
					Convert.ToInt32(records[i][0]),
					records[i][1].ToString(),
					records[i][2].ToString(),
					records[i][3].ToString(),
					records[i][4].ToString(),
					(eAudit) Convert.ToInt32(records[i][5]),
					DateTime.FromFileTime(Convert.ToInt64(records[i][6])),
					Convert.ToBoolean(records[i][7])));
				}
				catch {}
			}
			return ret;
		}

		/// <summary>
		/// Audit type and success are always matched. DocID -1, null or empty strings, and Min/Max
		/// times act as wildcards. LogTime is compared exactly as a file time, without the cast
		/// used in the range queries.
		/// </summary>
		public void Clear(int DocID, string DocVersion, string ActorID, eAudit Adit, DateTime LogTime, bool IsSuccess)
		{
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			DBCommand	dbCommand	= new DBCommand(peer.Config.OleDBConnectionString);
			string		query = "Delete FROM AuditLog Where " + peer.Config.SpecialFieldAudit + "=" + (int) Adit + " AND IsSuccess=" + Convert.ToInt32(IsSuccess);
			
			if (DocID != -1)
				query += " AND DID = " + DocID;

			if ((DocVersion != null) && (DocVersion != ""))
				query += " AND Version='" + Escape(DocVersion) + "'";

			if ((ActorID != null) && (ActorID != ""))
				query += " AND ACRID='" + Escape(ActorID) + "'";

			if ((LogTime != DateTime.MinValue) && (LogTime != DateTime.MaxValue))
				query += " AND LogTime=" + LogTime.ToFileTime();

			dbCommand.ExecQuery(query);
		}
		/// <summary>
		/// Filters are built the same way as in Enum. With no actor and an open range, every row is
		/// deleted.
		/// </summary>
		public void Clear(Actor actor, DateTime from, DateTime to)
		{
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			DBCommand	dbCommand	= new DBCommand(peer.Config.OleDBConnectionString);
			string		query;
			string		criterion = " Where ";

			query = "Delete FROM AuditLog";
			
			if (actor != null)
			{
				query += " Where ACRID='" + Escape(actor.ID) + "'";
				criterion = " AND ";
			}

			if (from != DateTime.MinValue)
			{
				query += criterion + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") >= "+ from.ToFileTime();
				criterion = " AND ";
			}
			if (to != DateTime.MaxValue)
				query = query + criterion + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") <= "+ to.ToFileTime();
			
			dbCommand.ExecQuery(query);
		}

		/// <summary>
		/// Values are positional: ID, last version, name (N-prefixed for Unicode), actor ID, actor
		/// name, audit code, current file time, and success as 0/1. The actor comes from doc.Peer.
		/// Errors are logged, not thrown.
		/// </summary>
		internal static void Add(Peer peer, eAudit audit, Document doc, bool IsSuccess)
		{
			if (!peer.Config.AuditEnabled)
				return;

			try
			{
				DBCommand		dbCommand	= new DBCommand(peer.Config.OleDBConnectionString);
				string			query;

				query = "INSERT INTO {0} VALUES({1}, '{2}', N'{3}', '{4}', '{5}', '{6}', '{7}', {8})";
				query = string.Format(query, "AuditLog", doc.ID, Escape(doc.LastVersion), doc.Name.Replace("'", "''"), Escape(doc.Peer.Actor.ID), doc.Peer.Actor.FullName.Replace("'", "''"), (int)audit, DateTime.Now.ToFileTime().ToString(), System.Convert.ToInt16(IsSuccess));

				dbCommand.ExecQuery(query);
			}
			catch (Exception e)
			{
				Log.MakeLog(e);
			}
		}
	}
}
