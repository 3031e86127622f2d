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
	#endregion

}
