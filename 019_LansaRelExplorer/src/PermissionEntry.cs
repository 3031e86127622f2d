/*
 * Plain data holder for one permission entry: allow flag, actor id and full name, inheritance flag
 * and an integer permission value.
 */
namespace LansaRel.Explorer
{
	class PermissionEntry
	{
		public PermissionEntry(bool allow,string actorId,string actorFullName,bool inherited, int permission)
		{
			Allow = allow;
			ActorId = actorId;
			ActorFullName = actorFullName;
			Inherited = inherited;
			Permission = permission;
		}

		public bool Allow;
		public string ActorId;
		public string ActorFullName;
		public bool Inherited;
		public int Permission;
	}
}
