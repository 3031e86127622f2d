/*
 * Writes and reads audit entries in the ActivityLog table. The Add overloads for an Activity or
 * for source fields build a description through Format, and all of them end in the private Add,
 * which fills in a missing source id or name and calls the Insert_ActivityLog procedure with the
 * peer's current actor. Failures while adding are caught: the outer overloads drop them and the
 * private Add passes them to Log.MakeLog. Enum and Clear first check the ManageAuditing privilege
 * and filter on LogTime as file times, where MinValue and MaxValue mean no bound.
 */
using System;

namespace LansaRel.Core
{
	public class ActivityLog
	{
		public int ID;
		public eAction Action;
		public eLogType Type;
		public string SourceID;
		public string SourceName;
		public string SourceVersion;
		public string ACRID;
		public string ActorName;
		public string Comment;
		public string Description;
		public DateTime LogTime;

		/// <summary>
		/// Private, so entries are built only by Enum from query rows.
		/// </summary>
		ActivityLog(int id, eAction action, string sourceID, string sourceName, string sourceVersion, string acrid, string actorName, DateTime logTime, string comment, eLogType type, string description)
		{
			this.ID = id;
			this.Action = action;
			this.SourceID = sourceID;
			this.SourceName = sourceName;
			this.SourceVersion = sourceVersion;
			this.ACRID = acrid;
			this.ActorName = actorName;
			this.LogTime = logTime;
			this.Comment = comment;
			this.Type = type;
			this.Description = description;
		}

		/// <summary>
		/// args[0] is the format string and the rest are its arguments, so Format(null, "{0}-{1}",
		/// 5, 7) gives "5-7". A formatting error leaves the text empty. The exception message is
		/// then added on a new line, or used alone if the text is empty.
		/// </summary>
		static string Format(Exception exp, params object[] args)
		{
			string descrip = "";
			try 
			{
				if (args != null && args.Length > 0)
                {
                    object[] vars = new Object[args.Length];
                    for (int i = 1; i < args.Length; i++)
                        vars[i - 1] = args[i];

                    if (args[0] != null)
                        descrip = String.Format(args[0].ToString(), vars);
                }
			}
			catch {}

			if (exp != null)
                descrip += (descrip.Length == 0 ? "" : "\r\n") + exp.Message;

			return descrip;
		}

		/// <summary>
		/// Logs a failure for an activity. When there is a receiver peer name, the Collaboration
		/// text is used. Otherwise the OfflineCollaboration text is used with the part of
		/// ReciverACRID after the first '|': "3|abc" gives "abc", and an id with no '|' gives an
		/// empty string.
		/// </summary>
		internal static void Add(Peer peer, eAction action, Activity activity, Exception exp)
		{
			try
			{
				if (activity.ReciverPeerName != null)
					Add(peer, action, Convert.ToString(activity.DocID), activity.DocName, activity.DocVersion, activity.Comment, eLogType.Failure, Format(exp,
						RC.Descriptions.Collaboration, activity.ActorName, activity.PeerName, activity.SourcePeerName, activity.ReciverActorName, activity.ReciverPeerName));
				else
					Add(peer, action, Convert.ToString(activity.DocID), activity.DocName, activity.DocVersion, activity.Comment, eLogType.Failure, Format(exp,
						RC.Descriptions.OfflineCollaboration, activity.ActorName, activity.PeerName, activity.SourcePeerName, activity.ReciverActorName, 
						activity.ReciverACRID.Split(new char[]{'|'}).Length > 1 ? activity.ReciverACRID.Split(new char[]{'|'})[1] : ""));
			}
			catch {}
		}

		/// <summary>
		/// The activity counts as a collaboration when ActorID or ReciverACRID starts with the
		/// digits of eActorKind.Collaboration. A collaboration gets the offline text with the
		/// ReciverACRID segment; anything else gets the Collaboration text with the receiver peer
		/// name. Here the display text of the activity's action comes first in the format
		/// arguments.
		/// </summary>
		internal static void Add(Peer peer, eAction action, Activity activity, eLogType type)
		{
			try
			{
				bool IsCollab;

				IsCollab = activity.ActorID.StartsWith(((int)eActorKind.Collaboration).ToString()) || 
					activity.ReciverACRID.StartsWith(((int)eActorKind.Collaboration).ToString());

				if (!IsCollab)
					Add(peer, action, Convert.ToString(activity.DocID), activity.DocName, activity.DocVersion, activity.Comment, type, Format(
						null, RC.Descriptions.Collaboration, RC.eEnums.Get(activity.Action), activity.ActorName, activity.PeerName, activity.SourcePeerName, 
						activity.ReciverActorName, activity.ReciverPeerName));
				else
					Add(peer, action, Convert.ToString(activity.DocID), activity.DocName, activity.DocVersion, activity.Comment, type, Format(
						null, RC.Descriptions.OfflineCollaboration, RC.eEnums.Get(activity.Action), activity.ActorName, activity.PeerName, activity.SourcePeerName, 
						activity.ReciverActorName, activity.ReciverACRID.Split(new char[]{'|'}).Length > 1 ? activity.ReciverACRID.Split(new char[]{'|'})[1] : ""));
			}
			catch {}
		}

		/// <summary>
		/// Logs a failure whose description is the formatted args followed by the exception
		/// message.
		/// </summary>
		internal static void Add(Peer peer, eAction action, string sourceID, string sourceName, string sourceVersion, string comment, Exception exp, params object[] args)
		{
			try
			{
				Add(peer, action, sourceID, sourceName, sourceVersion, comment, eLogType.Failure, Format(exp, args));
			}
			catch {}
		}

		/// <summary>
		/// Logs an entry of any type whose description is formatted from args alone.
		/// </summary>
		internal static void Add(Peer peer, eAction action, string sourceID, string sourceName, string sourceVersion, string comment, eLogType type, params object[] args)
		{
			try
			{
				Add(peer, action, sourceID, sourceName, sourceVersion, comment, type, Format(null, args));
			}
			catch {}
		}

		/// <summary>
		/// An empty name falls back to the id, or to the NotAvailable text if the id is empty too.
		/// An empty id then takes the name, so both end up non-empty. Other nulls are sent as empty
		/// strings, and LogTime is sent as the current file time in text form.
		/// </summary>
		static void Add(Peer peer, eAction action, string sourceID, string sourceName, string sourceVersion, string comment, eLogType type, string description)
		{
			try 
			{
				if (sourceName == null || sourceName.Length == 0)
					sourceName = sourceID == null || sourceID.Length == 0 ? RC.Descriptions.NotAvailable : sourceID;

				if (sourceID == null || sourceID.Length == 0)
					sourceID = sourceName;

				DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

				dbCommand.ExecProcedure("Insert_ActivityLog", 
					(int)action, sourceID, sourceName == null ? "" : sourceName, sourceVersion == null ? "" : sourceVersion, 
					peer.Actor.ID, peer.Actor.FullName, DateTime.Now.ToFileTime().ToString(), comment == null ? "" : comment, 
					(int)type, description == null ? "" : description);
			}
			catch(Exception exp)
			{
				Log.MakeLog(exp);
			}
		}

		/// <summary>
		/// LogTime is cast to the configured number type before it is compared with file-time
		/// bounds. Both bounds are inclusive, and results come newest first. Rows that fail to
		/// convert are left out.
		/// </summary>
		public static Enumerator Enum(Peer peer, DateTime from, DateTime to)
		{
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);

			Enumerator enumerator = new Enumerator();

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			System.Data.DataRow[] rows;
			string SQL;
			// Switches to AND after the first condition so that the upper bound joins the query
			// correctly.
			string where=" Where ";

			SQL = "SELECT ID, ActionID, SourceID, SourceName, SourceVersion, ACRID, ActorName, LogTime, " + 
				peer.Config.SpecialFieldComment + ", Type, Description FROM ActivityLog";

			if (from != DateTime.MinValue)
			{
				SQL += where + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") >= " + from.ToFileTime();
				where = " AND ";
			}
			if (to != DateTime.MaxValue)
				SQL += where + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") <= " + to.ToFileTime();

			SQL+= " order by LogTime desc ";

			dbCommand.ExecQuery(SQL, out rows);

			for (int i = 0; i < rows.Length; i++)
			{
				try
				{
					// Indexes follow the SELECT: 7 is LogTime as a file time, 8 is the configured
					// comment column and 9 is the type.
					enumerator.Add (new ActivityLog(
						Convert.ToInt32(rows[i][0]), (eAction)Convert.ToInt32(rows[i][1]), rows[i][2].ToString(), rows[i][3].ToString(), rows[i][4].ToString(), 
						rows[i][5].ToString(), rows[i][6].ToString(), DateTime.FromFileTime(Convert.ToInt64(rows[i][7])), rows[i][8].ToString(), (eLogType)Convert.ToInt32(rows[i][9]), rows[i][10].ToString()));
				}
				catch {}
			}

			return enumerator;
		}

		#region Clear

		/// <summary>
		/// Deletes using the same inclusive bounds as Enum, so passing MinValue and MaxValue
		/// removes every entry.
		/// </summary>
		public static void Clear(Peer peer, DateTime from, DateTime to)
		{
			peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			string SQL;
			string where=" Where ";

			SQL = "Delete FROM ActivityLog";

			if (from != DateTime.MinValue)
			{
				SQL += where + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") >= " + from.ToFileTime();
				where = " AND ";
			}
			if (to != DateTime.MaxValue)
				SQL += where + "Cast(LogTime As " + peer.Config.SpecialTypeNumber + ") <= " + to.ToFileTime();

			dbCommand.ExecQuery(SQL);
		}

		#endregion
	}
}
