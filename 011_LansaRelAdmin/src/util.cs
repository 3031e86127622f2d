namespace LansaRel.Admin
{
	using System;
	using LansaRel.Win32.Shell;

	#region Enumretions
	/// <summary>
	/// Display and sort kind of a result column value.
	/// </summary>
	public enum MyTypes
	{
		LongSize,
		LongDate,
		LongDateForDate,
		LongDateForTime,
		StringType,
		Version
	}
	
	public enum ComparisionType
	{
		SchemaDisplayOrder,
		PropertyDisplayOrder
	}

	public enum NodeFlag
	{
		Root,
		DocumentSpace,
		Security,
		Audit,
		Classification,
		Expiry,
		Versions,
		Shredder,
		Configuration,
		Users,
		Roles,
		AccessLevels,
		AuditLog,
		CollaborationLog,
		ActivityLog,
		EmailLog,
		SystemClsf,
		ApplicationClsf,
		BusinessClsf,
		CommonClsf,
		CommonMapping
	}

	public enum CommandID
	{
		Start,
		Stop,
		Restart,
		NewUser,
		NewRole,
		NewAccessLevel,
		FilterLog,
		OpenLog,
		ClearLog,
		PolicyLog,
		NewApplicationSchema,
		NewBusinessSchema,
		SetSchemaViewOrder,
		SetSchemaDisplayOrder,
		RestoreAll,
		SetAllExpiry,
		DeleteAll,
		Restore,
		SetExpiry,
		Properties,
		Enable,
		Disable,
		BackupRestore,
		ImportExport
	}

	/// <summary>
	/// Single and Multi act on chosen rows; All also hands the backup wizard the server's full ID
	/// list.
	/// </summary>
	public enum OperationMode
	{
		Single,
		Multi,
		All
	}

	/// <summary>
	/// Context menu command IDs of the result views. Each set has its own range, so a view's
	/// command never also matches the ResultProperty case of ResultView.Command.
	/// </summary>
	public enum EnumCommand
	{
		ResultProperty = 100,
		NewAccessLevel,
		FilterActLog,
		ClearActLog
	}

	public enum MyProgramCommands
	{
		Filter = 200,
		Open,
		Clear,
		Schema_Enable,
		Schema_Disable
	}

	public enum CONTEXT_MENU
	{
		CM_RESTORE = 300,
		CM_RESTOREALL,
		CM_DELETEALL
	}

	public enum eCommand
	{
		NewBusinessSchema = 400,
		SchemaVieworder,
		SchemaDisplayOrder
	}

	public enum cmds
	{
		AuditLogFilteration = 500,
		AuditLogOpen,
		AuditLogClear,
		AuditLogPolicy
	}

	/// <summary>
	/// Insertion point of the task items (the console's CCM_INSERTIONPOINTID_3RDPARTY_TASK).
	/// </summary>
	public enum EnumCommandFlag
	{
		CCM_INSERTIONPOINTID_3RDPARTY_TASK = unchecked((int)0x90000002)
	}

	public enum EnumCommandSpecialFlag
	{
		CCM_SPECIAL_DEFAULT_ITEM = 0x0004
	}

	/// <summary>
	/// Result image indexes of the users view; a large image goes to the same index with the
	/// leave-small-icon bit set.
	/// </summary>
	public enum Images
	{
		IMAGE_USER = 0,
		IMAGE_GROUP = 1,
		IMAGE_USERUNKNOWN = 2,
		IMAGE_USER_LG = IMAGE_USER | 0x20000000,
		IMAGE_GROUP_LG = IMAGE_GROUP | 0x20000000,
		IMAGE_USERUNKNOWN_LG = IMAGE_USERUNKNOWN | 0x20000000
	}

	/// <summary>
	/// Order of the version kinds in the versions dialog's type list.
	/// </summary>
	public enum VersionType
	{
		All,
		Major,
		Minor
	}
	/// <summary>
	/// Context menu command IDs of the expired documents view.
	/// </summary>
	public enum ID
	{
		EXPIRY = 600,
		ALLEXPIRY,
		ALLDELETE
	}

	/// <summary>
	/// ExitWindowsEx flags.
	/// </summary>
	public enum eExitWindows
	{
		Reboot = 0x00000002
	}
	#endregion


}
