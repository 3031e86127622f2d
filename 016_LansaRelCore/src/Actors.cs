/*
 * Lists the actors of one peer and their privileges from the peer's database, builds Actor objects
 * locally or through the peer's web service, and changes an actor's allowed and denied privilege
 * bitmasks. The static Enum overloads dispatch by actor type to the LAN, MSN, mail, peer and
 * domain listings. Each privilege change goes through the private SetPrivilege. It composes an
 * activity log comment and writes the Actor row inside a transaction, rolling back if the current
 * actor would lose ManageActor or ManageRoles. It then logs the change and raises a
 * privilege-changed event.
 */
using System;
using System.Data;
using System.Runtime;
using System.Collections;

namespace LansaRel.Core
{
	public class Actors
	{
		private Peer peer;
		internal Actors(Peer peer)
		{
			this.peer		= peer;
		}

		/// <summary>
		/// Returns actor-and-flag entries: true when the Allowed mask holds every bit of prvg,
		/// false when the Denied mask does, so an actor with both appears twice.
		/// </summary>
		public ArrayList EnumPrivilege(ePrivilege prvg)
		{
			ArrayList result		= new ArrayList();
			DBCommand cmd		= new DBCommand(peer.Config.OleDBConnectionString);
			string	  sqlQuery	= string.Format("SELECT Allowed, Denied, ACRID FROM {0} ", "Actor");
			DataRow[] rows;
			cmd.ExecQuery(sqlQuery, out rows);
			foreach(DataRow row in rows)
			{
				// A full-bit test: for prvg 6 and Allowed 7, 7 & 6 = 6 matches; for Allowed 2, 2 &
				// 6 = 2 does not.
				if((Convert.ToInt32(row[0]) & (int)prvg) == (int)prvg)
					result.Add(new DictionaryEntry(peer.Actors.Get(row[2] as string), true));
				if((Convert.ToInt32(row[1]) & (int)prvg) == (int)prvg)
					result.Add(new DictionaryEntry(peer.Actors.Get(row[2] as string), false));
			}
			return result;
		}

		/// <summary>
		/// Gathers distinct actor IDs from AccessLevelActor and then Actor, skipping repeats, and
		/// builds each Actor through Get.
		/// </summary>
		public ArrayList Enum() 
		{
			ArrayList distinctACRID = new ArrayList();
			DataRow[] rows;
			DBCommand    cmd        = new DBCommand(peer.Config.OleDBConnectionString);
			cmd.ExecQuery(string.Format("SELECT Distinct ACRID FROM {0}"
				, "AccessLevelActor"), out rows);
			foreach(DataRow row in rows)
				distinctACRID.Add(row[0] as string);
			cmd.ExecQuery(string.Format("SELECT Distinct ACRID FROM {0}"
				, "Actor"), out rows);
			foreach(DataRow row in rows)
				if(!distinctACRID.Contains(row[0] as string))
					distinctACRID.Add(row[0] as string);
			{
				ArrayList actorCollection = new ArrayList();
				foreach(string acrId in distinctACRID) 
					actorCollection.Add(peer.Actors.Get(acrId));
				return actorCollection;
			}
		}

		
		/// <summary>
		/// User and Group go to the LAN listing of the given domain, and the other types ignore the
		/// domain; a type not listed here returns an empty enumerator.
		/// </summary>
		public static Enumerator Enum(string domain, eActorType type)
		{
			Enumerator result = new Enumerator();
			switch(type)
			{
				case eActorType.User:
				case eActorType.Group:
					result = ActorLAN.Enum(domain, type);
					break;
				case eActorType.Domain:
				case eActorType.MSN:
				case eActorType.Mail:
				case eActorType.Peer:
					result = Enum(type);
					break;
			}
			return result;
		}

		public static Enumerator Enum(eActorType type)
		{
			Enumerator result			= new Enumerator();
			switch(type)
			{
				case eActorType.User:
				case eActorType.Group:
					// Uses the local machine name as the domain via the other overload.
					result = Enum(System.Environment.MachineName, type);
					break;
				case eActorType.MSN:
					result = ActorMSN.Enum();
					break;
				case eActorType.Mail:
					result = ActorMail.Enum();
					break;
				case eActorType.Peer:
					result = ActorPeer.EnumPeers();
					break;
				case eActorType.Domain:
					result = ActorLAN.GetDomainList();
					break;
			}
			return result;
		}

		/// <summary>
		/// Builds the actor without a peer first. On a remote peer with a web service, falls back
		/// to the web lookup when the built actor's name equals its global ID or when building
		/// throws.
		/// </summary>
		public Actor GetInfo(string actorID)
		{
			try
			{
				Actor a = new Actor(null, actorID);
				if(peer.IsRemote && peer.lansarelService != null && a.Name == a.GlobalID)
					a = Web_Get(actorID);

				return a;
			}
			catch
			{
				if(peer.IsRemote && peer.lansarelService != null)
				{
					return Web_Get(actorID);
				}
				throw;

			}
		}

		/// <summary>
		/// IDs have the form "type|rest". MSN, Mail and Peer actors are built locally even on a
		/// remote peer, and other remote actors come from the web service; a type part that is not
		/// an eActorType name or number throws.
		/// </summary>
		public Actor Get(string actorID)
		{
			bool isremote = peer.IsRemote;
			string[] globalID	= actorID.Split(new char[] {'|'}, 2);
			if(globalID.Length.Equals(2))
			{
				switch((eActorType)System.Enum.Parse(((object)eActorType.User).GetType(), globalID[0]))
				{
					case eActorType.MSN:
					case eActorType.Mail:
					case eActorType.Peer:
						isremote = false;
						break;
				}
			}
			if(isremote)
			{
				return Web_Get(actorID);
			}
			else
			{
				return new Actor(peer, actorID);
			}
		}

		/// <summary>
		/// If HandleWebException returns instead of throwing, the request is retried by a recursive
		/// call.
		/// </summary>
		private Actor Web_Get(string actorID)
		{
			try
			{
				string actorString = peer.lansarelService.Actors_Get(actorID);
				Actor actor = new Actor(actorString, peer);
				return actor;
			}
			catch(Exception exp)
			{
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_Get(actorID);
			}
		}

		/// <summary>
		/// allow and deny are whole bitmasks, or Unknown to leave that side as stored; equal values
		/// mean removing that privilege.
		/// </summary>
		private void SetPrivilege(Actor actor, int allow, int deny)
		{
			string activityLogComment	= "";
			if(allow == deny)
			{
				if(allow == (int)ePrivilege.Unknown)
					return;
				// Removing FullControl uses the plural removal message.
				activityLogComment		= string.Format(allow == (int)ePrivilege.FullControl ? RC.Descriptions.RolesActorRemove: RC.Descriptions.RoleActorRemove, eEnums.Get((ePrivilege)allow));
			}
			else
			{
				int newAllow	= 0;	//global
				int newDeny		= 0;	//global
				int localAllow	= 0;
				int localDeny	= 0;
				if(allow != (int)ePrivilege.Unknown)
				{
					// For allow 6 and pureAllowed 3, newAllow = 6 & ~3 = 4 is newly granted, and
					// localAllow = ~6 & 3 = 1 is dropped.
					newAllow	= allow	& ~actor.pureAllowed;
					localAllow	= ~allow & actor.pureAllowed;
				}
				if(deny != (int)ePrivilege.Unknown)
				{
					newDeny		= deny	& ~actor.pureDenied;
					localDeny	= ~deny & actor.pureDenied;
				}
				if(allow != (int)ePrivilege.Unknown)
				{
					if(newAllow != 0)
						activityLogComment	+= "\r\n" + string.Format(RC.Descriptions.RoleActorAllowed, eEnums.Get((ePrivilege)newAllow));
					// Dropped allows that are now denied are left out here, because they are
					// reported as denials below.
					if(localAllow != 0 && (localAllow & ~newDeny) != 0)
						activityLogComment	+= "\r\n" + string.Format(RC.Descriptions.RoleActorRemove, eEnums.Get((ePrivilege)(localAllow & ~newDeny)));
				}
				if(deny != (int)ePrivilege.Unknown)
				{
					if(newDeny != 0)
						activityLogComment	+= "\r\n" + string.Format(RC.Descriptions.RoleActorDenied, eEnums.Get((ePrivilege)newDeny));
					if(localDeny != 0 && (localDeny & ~newAllow) != 0)
						activityLogComment	+= "\r\n" + string.Format(RC.Descriptions.RoleActorRemoveDeny, eEnums.Get((ePrivilege)(localDeny & ~newAllow)));
				}
			}
				DBCommand    cmd      = new DBCommand(peer.Config.OleDBConnectionString);
				string sqlQuery;
				DataRow[] rows; 
				int _allow; int _deny; // working values
				// Quotes are doubled so the ID stays inside its SQL string literal.
				string actorId = actor.ID.Replace("'", "''");
				try
				{
					peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
					cmd.ExecQuery("Select Allowed, Denied From " +
						"Actor Where ACRID = '" + actorId + "'", out rows);

					if(rows.Length > 0)
					{// Update Allow, Deny
						_allow = Convert.ToInt32(rows[0][0]);
						_deny = Convert.ToInt32(rows[0][1]);
						// Removal clears the bits from both masks, and the row is deleted when
						// nothing remains or when FullControl is removed.
						if(allow == deny && allow != 0)
						{// Remove Specific Privilege
							_allow &= ~allow;
							_deny  &= ~deny;
							if((_allow == 0 && _deny == 0) || allow == (int)ePrivilege.FullControl)
								sqlQuery = "Delete From " + "Actor Where ACRID = '" + actorId + "'";
							else
								sqlQuery = "Update " + "Actor Set Allowed = " + _allow + ", Denied = " + _deny + " Where ACRID = '" + actorId + "'";
						}
						else
						{// Set
							// Unknown keeps the stored mask for that side.
							_allow	= allow == (int)ePrivilege.Unknown ? _allow: allow;
							_deny	= deny  == (int)ePrivilege.Unknown ? _deny: deny;
							sqlQuery = "Update " + "Actor Set Allowed = " + _allow + ", Denied = " + _deny + " Where ACRID = '" + actorId + "'";
						}
					}
					else
					{// Insert
						// Without a row, a removal request has nothing to remove.
						if(allow == deny)
							return;
						sqlQuery = "Insert Into " + "Actor (ACRID, Name, Type, GID, Allowed, Denied) " +
							"Values('" + actorId + "', '" + actor.Name.Replace("'", "''")+ "', " +
							(int)actor.Type + ", '" + actor.GlobalID.Replace("'", "''") + "', "+
							(allow == (int)ePrivilege.Unknown ? 0: allow) + ", " +
							(deny  == (int)ePrivilege.Unknown ? 0: deny) + ")";
					}
					// The write runs inside a transaction so the checks below can undo it.
					cmd.BeginTransaction();
					cmd.ExecQuery(sqlQuery);
					//validate
					//The administrator is able to change privilege on its privilege. but must keep an administrator alive.
					if(((allow & (int)ePrivilege.ManageActor) == 0 || (deny & (int)ePrivilege.ManageActor) != 0 || (allow & (int)ePrivilege.ManageRoles) ==0 || (deny & (int)ePrivilege.ManageRoles) !=0)
						&& (peer.Actor.ID == actor.ID || peer.Actor.userGroups.Contains(actor.ID)))
					{
						// When the change could strip ManageActor or ManageRoles from the current
						// actor or one of its groups, privileges are reloaded through the same
						// command so they see the uncommitted write; losing either privilege rolls
						// back and reloads.
						peer.Actor.RefreshPrivilege(cmd);
						if((peer.Actor.Privilege & (int)ePrivilege.ManageActor) == 0)
						{
							cmd.RollBack();
							peer.Actor.RefreshPrivilege();
							throw new LansaRelException(RC.Messages.AtLeastOneNormaleUser, null);
						}
						if((peer.Actor.Privilege & (int)ePrivilege.ManageRoles) ==0)
						{
							cmd.RollBack();
							peer.Actor.RefreshPrivilege();
							throw new LansaRelException(RC.Messages.AtLeastOneUserManageRoles, null);
						}
					}
					cmd.Commit();
				}
				catch(Exception exp)
				{
					// Failures are logged with the composed comment; LessPrivilegeException is
					// rethrown as is, and others are wrapped.
					ActivityLog.Add(peer, eAction.ManageRoles, actor.GlobalID, actor.Name, null, null, exp, activityLogComment.Trim());
					if(exp is LessPrivilegeException)
						throw;
					throw new LansaRelException(exp.Message, exp);
				}
				ActivityLog.Add(peer, eAction.ManageRoles, actor.GlobalID, actor.Name, null, null, eLogType.Information, activityLogComment.Trim());
				// The old privilege is captured before the refresh so the event can report both
				// values.
				int oldPrv = actor.Privilege;
				actor.RefreshPrivilege();
				peer.EventServer.OnActorPrivilegeChanged(actor.ID, oldPrv, actor.Privilege, null);
		}

		public void SetPrivilege(string actorId, ePrivilege allow, ePrivilege deny)
		{
			SetPrivilege(Get(actorId), (int)allow, (int)deny);
		}

		public void RemovePrivilege(string actorId, ePrivilege prvg)
		{
			SetPrivilege(Get(actorId), (int)prvg, (int)prvg);
		}

		/// <summary>
		/// Builds whole masks. Granting adds the bit to the allowed mask and clears it from the
		/// denied mask only if it was there; for example, pureAllowed 1 and pureDenied 6 granting 4
		/// gives allow 5 and deny 2.
		/// </summary>
		public void AddPrivilege(string actorId, ePrivilege prvg, bool isAllow)
		{
			Actor actor = Get(actorId);
			int newAllowed	= (int)ePrivilege.Unknown;
			int newDenied	= (int)ePrivilege.Unknown;
			if(isAllow)
			{
				newAllowed	= actor.pureAllowed	| (int)prvg;
				if((actor.pureDenied & (int)prvg) != 0)
					newDenied	= actor.pureDenied	& ~(int)prvg;
			}
			else
			{
				newDenied	= actor.pureDenied	| (int)prvg;
				if((actor.pureAllowed & (int)prvg) != 0)
					newAllowed	= actor.pureAllowed	& ~(int)prvg;
			}
			SetPrivilege(actor, newAllowed, newDenied);
		}
	}
}
