using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections;
using System.Security.Principal;
using LansaRel.Multicast;

namespace LansaRel.Core
{
	/// <summary>
	/// A user, group, peer, MSN contact or mail recipient known to a peer. The ID of an MSN, mail
	/// or peer actor is "type|global ID"; the ID of a user or group is its SID. Privileges come
	/// from the Actor table (Allowed and Denied masks of the actor and of its groups).
	/// </summary>
	public class Actor
	{
		private Peer peer;
		private string id;
		private string globalID;
		private string name;
		private string domain = "";
		private eActorType type;
		private int privilege;
		private int accessLevel;

		/// <summary>SIDs of the groups of the logged-on user.</summary>
		public Enumerator userGroups = new Enumerator();
		/// <summary>The actor's own Allowed mask.</summary>
		public int pureAllowed;
		/// <summary>The actor's own Denied mask.</summary>
		public int pureDenied;
		/// <summary>Allowed masks of the actor and its groups together.</summary>
		public int allowed;
		/// <summary>Denied masks of the actor and its groups together.</summary>
		public int denied;

		public string ID { get { return id; } }
		public string GlobalID { get { return globalID; } }
		public string Name { get { return name; } }
		public string Domain { get { return domain; } }
		public eActorType Type { get { return type; } }

		/// <summary>
		/// "domain\name" when the actor has a domain, otherwise its name.
		/// </summary>
		public string FullName
		{
			get { return domain == null || domain.Length == 0 ? name : domain + "\\" + name; }
		}

		/// <summary>
		/// The user principal name ("domain\\name" form outside the own domain); empty for local
		/// and builtin accounts.
		/// </summary>
		public string UPN
		{
			get { return ActorLAN.GetUPN(domain, globalID); }
		}

		/// <summary>
		/// Effective privileges: allowed by the actor or one of its groups and denied by none.
		/// </summary>
		public int Privilege { get { return privilege; } }

		/// <summary>
		/// Highest access level allowed to the actor or one of its groups and denied to none.
		/// </summary>
		public int AccessLevel { get { return accessLevel; } }

		/// <summary>
		/// Folder of the documents this actor has open from the peer; ends with a backslash.
		/// </summary>
		public string LocalWorkspace
		{
			get
			{
				string peerName = peer == null ? System.Environment.MachineName : peer.Name.Replace('\\', '.');
				return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
					+ "\\LansaRel\\Workspace\\" + peerName + "\\";
			}
		}

		/// <summary>
		/// What a peer actor ("ip[\\instance]") advertises on the network; null for other actors
		/// and for a peer that does not answer.
		/// </summary>
		private UdpInfo PeerInfo
		{
			get { return type == eActorType.Peer ? ActorPeer.GetUdpInfo(EndPointPacket.InstanceName, globalID, false) : null; }
		}

		/// <summary>
		/// The user logged on at a peer actor.
		/// </summary>
		public string CurrentUserName
		{
			get { UdpInfo info = PeerInfo; return info == null ? null : info._user; }
		}

		/// <summary>
		/// The description of a peer actor's instance.
		/// </summary>
		public string Description
		{
			get { UdpInfo info = PeerInfo; return info == null ? "" : info._description; }
		}

		/// <summary>
		/// The product version a peer actor runs.
		/// </summary>
		public string Version
		{
			get { UdpInfo info = PeerInfo; return info == null ? "" : info._version; }
		}

		/// <summary>
		/// The web server kind of a peer actor.
		/// </summary>
		public eWebServerType WebServerType
		{
			get { UdpInfo info = PeerInfo; return info == null ? eWebServerType.Default : info._wsType; }
		}

		/// <summary>
		/// An actor by ID; with a peer, its privileges and access level are read from the peer's
		/// database.
		/// </summary>
		internal Actor(Peer peer, string actorID)
		{
			this.peer = peer;
			this.id = actorID;
			string[] parts = actorID.Split(new char[] {'|'}, 2);
			if (parts.Length == 2)
			{
				type = (eActorType)Enum.Parse(typeof(eActorType), parts[0]);
				globalID = parts[1];
				switch (type)
				{
					case eActorType.Mail:
						name = ActorMail.GetName(globalID);
						break;
					case eActorType.MSN:
						name = ActorMSN.GetName(globalID);
						if (name == null || name.Length == 0)
							name = globalID;
						break;
					case eActorType.Peer:
						name = ActorPeer.GetName(globalID);
						break;
					default:
						name = GetLanName(globalID);
						break;
				}
			}
			else
			{
				globalID = actorID;
				name = GetLanName(globalID);
			}
			if (peer != null && !peer.IsRemote)
				RefreshPrivilege();
		}

		/// <summary>
		/// Name, domain and type of a user or group SID; an unknown SID keeps its SID as name.
		/// </summary>
		private string GetLanName(string sid)
		{
			try
			{
				return ActorLAN.GetName(ref type, ref domain, sid);
			}
			catch
			{
				type = eActorType.Unknown;
				return sid;
			}
		}

		/// <summary>
		/// The logged-on user of a local peer ("domain\name" or "name"), with its groups.
		/// </summary>
		internal Actor(Peer peer, IIdentity identity)
		{
			this.peer = peer;
			this.type = eActorType.User;
			string[] names = identity.Name.Split(new char[] {'\\'}, 2);
			domain = names.Length == 2 ? names[0] : "";
			name = names[names.Length - 1];
			this.id = this.globalID = ActorLAN.GetGlobalID(ref type, ref domain, name);
			this.userGroups = ActorLAN.GetUserGroups(domain, name);
			RefreshPrivilege();
		}

		/// <summary>
		/// An actor as a remote peer's web service returns it (Actor XML).
		/// </summary>
		internal Actor(string actorString, Peer peer)
		{
			this.peer = peer;
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(actorString);
			XmlElement root = xml.DocumentElement;
			id = root["ID"].InnerText;
			globalID = root["GlobalID"] != null ? root["GlobalID"].InnerText : id;
			name = root["Name"].InnerText;
			domain = root["Domain"] != null ? root["Domain"].InnerText : "";
			type = root["Type"] != null ? (eActorType)Enum.Parse(typeof(eActorType), root["Type"].InnerText) : eActorType.User;
			privilege = root["Privilege"] != null ? Convert.ToInt32(root["Privilege"].InnerText) : 0;
			accessLevel = root["AccessLevel"] != null ? Convert.ToInt32(root["AccessLevel"].InnerText) : 0;
		}

		/// <summary>
		/// Throws LessPrivilegeException unless every bit of prvg is an effective privilege;
		/// returns true otherwise.
		/// </summary>
		public bool CheckPrivilege(ePrivilege prvg)
		{
			if ((privilege & (int)prvg) != (int)prvg)
				throw new LessPrivilegeException(this, prvg, null);
			return true;
		}

		public void RefreshPrivilege()
		{
			RefreshPrivilege(new DBCommand(peer.Config.OleDBConnectionString));
		}

		/// <summary>
		/// Re-reads the privileges and access level through the given command, so that a caller's
		/// open transaction is seen.
		/// </summary>
		internal void RefreshPrivilege(DBCommand cmd)
		{
			ArrayList args = new ArrayList(userGroups.GetArrayList());
			args.Insert(0, id);
			string ids = "@p0";
			for (int i = 1; i < args.Count; i++)
				ids += ", @p" + i;

			DataTable table;
			cmd.ExecQuery("SELECT ACRID, Allowed, Denied FROM Actor WHERE ACRID IN (" + ids + ")", out table, args.ToArray());
			DataRow[] rows = table.Select();
			allowed = denied = 0;
			pureAllowed = pureDenied = 0;
			foreach (DataRow row in rows)
			{
				allowed |= Convert.ToInt32(row[1]);
				denied |= Convert.ToInt32(row[2]);
				if (string.Compare(row[0].ToString(), id, true) == 0)
				{
					pureAllowed = Convert.ToInt32(row[1]);
					pureDenied = Convert.ToInt32(row[2]);
				}
			}
			privilege = allowed & ~denied;

			cmd.ExecQuery("SELECT AccessLevel, Allow FROM AccessLevelActor WHERE ACRID IN (" + ids + ")", out table, args.ToArray());
			rows = table.Select();
			int level = 0;
			ArrayList deniedLevels = new ArrayList();
			foreach (DataRow row in rows)
				if (!Convert.ToBoolean(row[1]))
					deniedLevels.Add(Convert.ToInt32(row[0]));
			foreach (DataRow row in rows)
				if (Convert.ToBoolean(row[1]) && Convert.ToInt32(row[0]) > level && !deniedLevels.Contains(Convert.ToInt32(row[0])))
					level = Convert.ToInt32(row[0]);
			accessLevel = level;
		}
	}
}
