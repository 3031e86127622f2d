/*
 * Keeps a cached list of named access levels and edits them, along with the per-actor allow or
 * deny entries tied to each level, in a database reached through DBCommand. AccessLevels fills its
 * list from the AccessLevel table, or from the lansarelService web call when the peer is remote.
 * AccessLevel instances travel as XML strings written by Serialize and read back by the internal
 * constructor. Each change method checks the ManageRoles privilege, writes to the database and
 * raises an event on peer.EventServer. It also records the outcome in ActivityLog, both on success
 * and before rethrowing a failure.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;


namespace LansaRel.Core
{
	/// <summary>
	/// Fields are public and a parameterless constructor exists, which XmlSerializer needs to write
	/// and read instances.
	/// </summary>
	public class AccessLevel
	{
		public int Level;
		public string Name;
		public string Description;
		
		public AccessLevel() {}
        /// <summary>
        /// Rebuilds an instance from XML produced by Serialize; AccessLevels uses it when reading a
        /// serialized list.
        /// </summary>
        internal AccessLevel(string xml)
        {
            DeSerialize(xml);
        }
		public AccessLevel(int level, string name, string description)
		{
			Level = level;
			Name = name;
			Description = description;
		}
		
		/// <summary>
		/// Returns the instance as an XML document string; AccessLevels.Serialize collects one such
		/// string per level.
		/// </summary>
		public string Serialize()
		{
			StringBuilder sb = new StringBuilder();
			StringWriter stringWriter = new StringWriter(sb);
			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(AccessLevel));
			xmlSerializer.Serialize(xmlWriter, this);
			stringWriter.Close();
            xmlWriter.Close();
			return sb.ToString();
		}

        private void DeSerialize(string xml)
        {
            StringReader stringReader = new StringReader(xml);
            XmlTextReader xmlReader = new XmlTextReader(stringReader);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AccessLevel));
            // XmlSerializer produces a separate object, so its three fields are copied into this
            // instance afterwards.
            AccessLevel fe = xmlSerializer.Deserialize(xmlReader) as AccessLevel;
            stringReader.Close();
            xmlReader.Close();
            this.Level = fe.Level;
            this.Name = fe.Name;
            this.Description = fe.Description;
        }
	}

	public class AccessLevels
	{
		Peer peer;
		/// <summary>
		/// Only Refresh and DeSerialize assign this list. Add and Update leave it as it was, while
		/// SetLevel calls Refresh after its change.
		/// </summary>
		ArrayList accessLevels;
		
		public AccessLevels(Peer peer)
		{
			this.peer = peer;
			Refresh();
		}

        /// <summary>
        /// Builds the cache from a list of XML strings, such as one returned by Serialize, without
        /// touching the database.
        /// </summary>
        public AccessLevels(Peer peer, ArrayList accessLevels)
        {
            this.peer = peer;
            DeSerialize(accessLevels.ToArray());
        }

		public ArrayList Serialize()
		{
			ArrayList fe = new ArrayList();
			foreach(AccessLevel alvl in accessLevels)
			{
                fe.Add(alvl.Serialize());
			}
			return fe;
		}

        /// <summary>
        /// Each element is cast to string by the foreach, so any other element type throws
        /// InvalidCastException.
        /// </summary>
        private void DeSerialize(Array serialized)
        {
            this.accessLevels = new ArrayList();

            foreach (string xml in serialized)
            {
                this.accessLevels.Add(new AccessLevel(xml));
            }
        }

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. it's becomes
		/// it''s. Null is returned as null, which string.Format renders as nothing.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		internal void Refresh()
		{
            // Remote peers take the list from the web service instead of the database.
            if (peer.IsRemote)
            {
                Web_Refresh();
                return;
            }
			ArrayList al = new ArrayList();
			DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
			// Highest levels come first, and the level 0 entry added after the loop ends up last.
			string sqlstr = string.Format("Select Lvl, Name, Description From {0} Order By Lvl Desc", "AccessLevel");
			DataRow[] rows;
			bcmd.ExecQuery(sqlstr, out rows);
			foreach(DataRow row in rows)
			{
				AccessLevel alvl = new AccessLevel(Convert.ToInt32(row[0]), Convert.ToString(row[1]), Convert.ToString(row[2]));
				al.Add(alvl);
			}
            // After a database refresh, level 0 is always present as the unclassified entry. Add
            // refuses level 0, and SetLevel refuses both level 0 and this entry's name.
            al.Add(new AccessLevel(0, RC.Labels.Unclassified, ""));
			accessLevels = al;
        }

        private void Web_Refresh()
        {
            try
            {
                DeSerialize(peer.lansarelService.Peer_AccessLevels());
            }
            catch (Exception ex)
            {
                ExceptionWrapper.HandleWebException(peer, null, ex);
                // Refresh re-checks peer.IsRemote, so what happens next depends on the state
                // HandleWebException leaves in the peer.
                this.Refresh();
            }
        }

		/// <summary>
		/// Falls back to the number as text when no cached level matches, e.g. 7 gives "7".
		/// </summary>
		internal string GetName(int level)
		{
			AccessLevel alvl = Get(level);
			if(alvl != null)return alvl.Name;
			return level.ToString();
		}

		public AccessLevel Add(string name, string description)
		{
			// -1 goes to the Insert_AccessLevel procedure, whose first result becomes the level
			// number.
			return Add(-1, name, description);
		}

		public AccessLevel Add(int level, string name, string description)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
				// Get(string) compares names ignoring case, so "Admin" and "ADMIN" count as the
				// same.
				if(level == 0 || Get(name) != null)throw new LansaRelException(RC.Messages.AccessLevelAlreadyExist);
				DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
				// The procedure's first returned value replaces level, so the success log and the
				// returned object carry the stored number.
				level = (int) bcmd.ExecProcedure("Insert_AccessLevel", level, name, description)[0];
				peer.EventServer.OnAccessLevelChanged(-1, level, null);
			}
			catch(Exception ex)
			{
				// On failure level still holds the caller's value, e.g. -1 when called through
				// Add(name, description).
				ActivityLog.Add(peer, eAction.AccessLevelAdd, level.ToString(), name, null, null, ex);
				throw;
			}
			ActivityLog.Add(peer, eAction.AccessLevelAdd, level.ToString(), name, null, null, eLogType.Success);
			return new AccessLevel(level, name, description);
		}
		
		public void Remove(string name)
		{
			// Removal is a level change to -1, which SetLevel logs as AccessLevelRemove.
			SetLevel(name, -1);
		}

		public AccessLevel Get(string name)
		{
			foreach(AccessLevel alvl in accessLevels)
			{
				if(string.Compare(alvl.Name, name, true) == 0)return alvl;
			}
			return null;
		}

		public AccessLevel Get(int level)
		{
			foreach(AccessLevel alvl in accessLevels)
			{
				// Returns the first cached entry with this number, or null.
				if(alvl.Level == level)return alvl;
			}
			return null;
		}

		public void Update(int level, string newName, string newDesctiption)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
				// Keeping the current name is allowed, since a name match is rejected only when it
				// belongs to another level.
				if(Get(level) == null)throw new LansaRelException(RC.Messages.AccessLevelNotFound);
				AccessLevel alvl = Get(newName);
				if(alvl != null && alvl.Level != level)throw new LansaRelException(RC.Messages.AccessLevelAlreadyExist);

				DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
				// A null newName or newDesctiption throws here inside the try, so it is logged and
				// rethrown.
				string sqlstr = string.Format("Update {0} Set Name='{1}', Description='{2}' WHERE Lvl = {3} ", "AccessLevel", newName.Replace("'", "''"), newDesctiption.Replace("'", "''"), level);
				bcmd.ExecQuery(sqlstr);
				peer.EventServer.OnAccessLevelChanged(level, level, null);
			}
			catch(Exception ex)
			{
				ActivityLog.Add(peer, eAction.AccessLevelUpdate, level.ToString(), GetName(level), null, null, ex, RC.Descriptions.AccessLevelUpdate, newName, newDesctiption);
				throw;
			}
			ActivityLog.Add(peer, eAction.AccessLevelUpdate, level.ToString(), GetName(level), null, null, eLogType.Success, RC.Descriptions.AccessLevelUpdate, newName, newDesctiption);
		}
		
		public void SetLevel(string name, int level)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
				// Get(0) must find the level 0 entry; if the cache lacks it, reading Name throws
				// NullReferenceException, which is logged and rethrown.
				if(level == 0 || string.Compare(name, Get(0).Name, true) == 0)throw new LansaRelException(RC.Messages.AccessLevelAlreadyExist);
				DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
				// The procedure's first result is passed as the event's first argument, with the
				// requested level second.
				int retval = (int) bcmd.ExecProcedure("Set_AccessLevel", level, -1, name)[0];
                // The cache is reloaded here, before the event is raised and before the success
                // log.
                Refresh();
                peer.EventServer.OnAccessLevelChanged(retval, level, null);
			}
			catch(Exception ex)
			{
				// Level -1 is logged as a removal; any other value is logged as a level change.
				ActivityLog.Add(peer, level == -1 ? eAction.AccessLevelRemove : eAction.AccessLevelUpdate, level.ToString(), name, null, null, ex, level == -1 ? RC.Descriptions.AccessLevelRemove : RC.Descriptions.AccessLevelLevelChange, level);
				throw;
			}
			ActivityLog.Add(peer, level == -1 ? eAction.AccessLevelRemove : eAction.AccessLevelUpdate, level.ToString(), name, null, null, eLogType.Success, level == -1 ? RC.Descriptions.AccessLevelRemove : RC.Descriptions.AccessLevelLevelChange, level);
		}
		
		public ArrayList Enum()
		{
			ArrayList r = new ArrayList();
			foreach(AccessLevel alvl in accessLevels)
			{
				// Holders of ManageRoles see every level. Others see only levels at or below their
				// own, e.g. an actor at level 3 sees 3, 2, 1 and 0 but not 5.
				if((peer.Actor.Privilege & (int) ePrivilege.ManageRoles) != 0 || alvl.Level <= peer.Actor.AccessLevel)
					r.Add(alvl);
			}
			return r;
		}

		public ArrayList GetAccessLevels(string actorId)
		{
			ArrayList r = new ArrayList();
			DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
			DataRow[] rows;
			// Each entry pairs a level number as Key with its Allow flag as Value, lowest level
			// first.
			string sqlstr = string.Format("SELECT AccessLevel, Allow From {0} WHERE ACRID = '{1}' Order By AccessLevel Asc", "AccessLevelActor", Quote(actorId));
			bcmd.ExecQuery(sqlstr, out rows);
			foreach(DataRow row in rows)
			{
				r.Add(new DictionaryEntry(Convert.ToInt32(row[0]), Convert.ToBoolean(row[1])));
			}
			return r;
		}

		public ArrayList GetActors(int level)
		{
			ArrayList r = new ArrayList();
			DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
			DataRow[] rows;
			string sqlstr = string.Format("SELECT ACRID, Allow From {0} WHERE AccessLevel = {1} Order By AccessLevel Asc", "AccessLevelActor", level);
			bcmd.ExecQuery(sqlstr, out rows);
			foreach(DataRow row in rows)
			{
				// Key is whatever peer.Actors.Get returns for the row's ACRID, and Value is the
				// Allow flag.
				r.Add(new DictionaryEntry(peer.Actors.Get(row[0] as string), Convert.ToBoolean(row[1])));
			}
			return r;
		}
		
		public void RemoveActor(int level, string actorId)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
				DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
				// A level of 0 or below drops the level condition and deletes the actor's rows at
				// every level. For example, level 4 gives WHERE AccessLevel = 4 And ACRID = '...',
				// while level 0 gives WHERE ACRID = '...'.
				string sqlstr = string.Format("Delete From {0} WHERE {1} ACRID = '{2}'", "AccessLevelActor", level > 0 ? "AccessLevel = " + level + " And " : "", Quote(actorId));
				bcmd.ExecQuery(sqlstr);
				peer.EventServer.OnAccessLevelActorChanged(level, actorId, false, false, null);
			}
			catch(Exception ex)
			{
				ActivityLog.Add(peer, eAction.AccessLevelActorRemove, actorId, peer.Actors.GetInfo(actorId).Name, null, null, ex, level > 0 ? RC.Descriptions.AccessLevelActorRemove : RC.Descriptions.AccessLevelsActorRemove , GetName(level));
				throw;
			}
			ActivityLog.Add(peer, eAction.AccessLevelActorRemove, actorId, peer.Actors.GetInfo(actorId).Name, null, null, eLogType.Success, level > 0 ? RC.Descriptions.AccessLevelActorRemove : RC.Descriptions.AccessLevelsActorRemove , GetName(level));
		}

		public void SetActor(int level, string actorId, bool allow)
		{
			try
			{
				peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
				DBCommand bcmd = new DBCommand(peer.Config.OleDBConnectionString);
				DataRow[] rows;
				string sqlstr = string.Format("SELECT Allow From {0} WHERE AccessLevel = {1} And ACRID = '{2}'", "AccessLevelActor", level, Quote(actorId));
				bcmd.ExecQuery(sqlstr, out rows);
				// An existing row is updated only when its flag differs; a missing row is
				// inserted.
				if(rows.Length > 0)
				{
					if(Convert.ToBoolean(rows[0][0]) != allow)
					{
						sqlstr = string.Format("Update {0} Set Allow = {1} WHERE AccessLevel = {2} And ACRID = '{3}'", "AccessLevelActor", allow ? 1 : 0, level, Quote(actorId));
						bcmd.ExecQuery(sqlstr);
					}
				}
				else
				{
					// Values are positional, so this relies on the table's columns being level,
					// actor id and flag in that order.
					sqlstr = string.Format("Insert Into {0} Values ({1}, '{2}', {3})", "AccessLevelActor", level, Quote(actorId), allow ? 1 : 0);
					bcmd.ExecQuery(sqlstr);
				}
				// The event is raised even when the stored flag already matched and nothing was
				// written.
				peer.EventServer.OnAccessLevelActorChanged(level, actorId, true, allow, null);
			}
			catch(Exception ex)
			{
				// Both allow and deny are logged under AccessLevelActorRemove, and only the
				// description tells them apart.
				ActivityLog.Add(peer, eAction.AccessLevelActorRemove, actorId, peer.Actors.GetInfo(actorId).Name, null, null, ex, allow ? RC.Descriptions.AccessLevelActorAllowed : RC.Descriptions.AccessLevelActorDenied, GetName(level));
				throw;
			}
			ActivityLog.Add(peer, eAction.AccessLevelActorRemove, actorId, peer.Actors.GetInfo(actorId).Name, null, null, eLogType.Success, allow ? RC.Descriptions.AccessLevelActorAllowed : RC.Descriptions.AccessLevelActorDenied, GetName(level));
		}
	}
}
