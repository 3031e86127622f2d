using System;
using Microsoft.Win32;
using LansaRel.Win32.Security;
using System.Collections;

namespace LansaRel.Core
{
	/// <summary>
	/// collects actorid's from file acl
	/// </summary>
	internal class SecurityDriver
	{
		/// <summary>
		/// Allowed and Denied are permission masks built by MatchAccess. Serialize writes
		/// "actor;allowed;denied", and DeSerialize expects exactly that form, so an ActorID
		/// containing ';' would not read back.
		/// </summary>
		public class SecurityDesc
		{
			public int Allowed = 0;
			public int Denied = 0;
			public string ActorID;
			
			public SecurityDesc(string actorID)
			{
				this.ActorID = actorID;
			}
			
			public SecurityDesc(string actorID, int allowed, int denied)
			{
				this.ActorID = actorID;
				this.Allowed = allowed;
				this.Denied = denied;
			}

			public string Serialize()
			{
				return this.ActorID + ";" + this.Allowed + ";" + this.Denied;
			}
				
			public static SecurityDesc DeSerialize(string xml)
			{
				string[] actors = xml.Split(';');

				return new SecurityDesc(actors[0], Convert.ToInt32(actors[1]), Convert.ToInt32(actors[2]));
			}
		}

		/// <summary>
		/// Returns one entry per SID in DACL order. The key is "&lt;actor type&gt;|&lt;sid&gt;",
		/// where any SID that is not a user counts as a group.
		/// </summary>
		public static ArrayList GetFileSecurityDesc(string file)
		{
			ArrayList descs = new ArrayList();
			Hashtable keys = new Hashtable();

			SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(file, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
			
			foreach(Ace ace in sd.Dacl)
			{
				string sid = ace.Sid.SidString;
				
				if (!keys.Contains(sid))
				{
					int type = ace.Sid.Type == SID_NAME_USE.SidTypeUser ? (int)eActorType.At_User : (int)eActorType.At_Group;
					string key = type + "|" + sid;
					// ArrayList.Add returns the new index, which is stored so later ACEs for the
					// same SID find this entry.
					keys[sid] = descs.Add(new SecurityDesc(key));		
				}

				SecurityDesc desc = (SecurityDesc)descs[(int)keys[sid]];

				switch (ace.Type)
				{
					case AceType.AccessAllowedAceType:
						// Combined with OR, so a later allow ACE for the same SID adds to
						// an earlier one. The same applies to deny.
						desc.Allowed |= MatchAccess(ace.AccessType);
						break;
					case AceType.AccessDeniedAceType:
						desc.Denied |= MatchAccess(ace.AccessType);
						break;
				}
			}

			return descs;
		}

		private static uint Modify = 0x1301BF;
		private static uint ReadExecute = 0x1200A9;
		private static uint Write = 0x100116;

		private static int MatchAccess(AccessType rights)
		{
			int mapped = 0;
			// 0x100000 (SYNCHRONIZE) is forced on so masks that lack it still match the composite
			// constants.
			uint access = (uint)rights | 0x100000;
			
			// C: Full access
			if (((access & 0x1F01FF) == 0x1F01FF) || ((access & 0x10000000) == 0x10000000))
			{
				// Full control, or generic-all bit 0x10000000, maps to 1023. Modify maps to 255.
				// Both return at once without combining lower bits.
				return 1023; //all
			}
			// B: Modify access
			if ((access & Modify) == Modify)
			{
				return 0xff; // 255: all-spec
			}
		
			// D: Read and execute access
			if ((access & ReadExecute) == ReadExecute)
			{
				mapped |= 0x87; // 135, read, write, r+ versions
			}
		
			// A: Read-only access
			if (((access & 0x120089) == 0x120089) || ((access & 0x80000000) == 0x80000000))
			{
				mapped |= 0x86; // 134, read r+ versions
			}
		
			// E: Execute access
			if (((access & 0x1200A0) == 0x1200A0) || ((access & 0x20000000) == 0x20000000))
			{
				mapped |= 1;
			}
			// F: Write-only access
			if (((access & Write) == Write) || ((access & 0x40000000) == 0x120116) || ((access & 0x40000000) == 0x40000000))
			{
				mapped |= 56;
			}
			return mapped;
		}
	}
}
