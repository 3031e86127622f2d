using System;

namespace LansaRel.Core
{
	/// <summary>
	/// Actor privileges, stored as the Allowed/Denied bit masks of the Actor table.
	/// </summary>
	[Flags]
	public enum ePrivilege
	{
		Unknown						= -1,
		None						= 0,
		NormalUser					= 0x000001,
		ManageRoles					= 0x000002,
		ManageActor					= 0x000004,
		ManageSchema				= 0x000008,
		ManageAuditing				= 0x000010,
		ChangeOwnership				= 0x000020,
		ManagePeerConfiguration		= 0x000040,
		ManageDocumentExpiry		= 0x000080,
		ViewDocumentHistory			= 0x000100,
		ReviewDocuments				= 0x000200,
		Finalize					= 0x000400,
		CancelFinalize				= 0x000800,
		UndoCheckout				= 0x001000,
		CollapsVersions				= 0x002000,
		PermanentlyDeleteVersions	= 0x004000,
		PermanentlyDeleteDocuments	= 0x008000,
		RestoreDocuments			= 0x010000,
		RestoreVersions				= 0x020000,
		ManageGhostFolders			= 0x040000,
		Author						= 0x080000,
		CoreAdmin					= 0x100000,
		Publish						= 0x200000,
		PrivilegeMax				= 0x400000,
		All							= PrivilegeMax - 1,
		FullControl					= All,
		SchemaManage				= ManageSchema,
		ChangeAuditPoint			= ManageAuditing,
		ChangeExpiryDate			= ManageDocumentExpiry,
		UpdateExpirtyDate			= ManageDocumentExpiry,
		ViewHistory					= ViewDocumentHistory,
		Restore						= RestoreDocuments,
		Purge						= PermanentlyDeleteDocuments,
		Administrator				= CoreAdmin,
		publish_profile				= Publish,
	}

	/// <summary>
	/// Document permissions; the bits are shared with eAudit, so a permission casts to the audit
	/// point of the same name.
	/// </summary>
	[Flags]
	public enum ePermission
	{
		None				= 0,
		ReadData			= 0x001,
		WirteData			= 0x002,
		AppendData			= 0x004,
		Delete				= 0x008,
		ReadPermissions		= 0x010,
		ChangePermissions	= 0x020,
		TakeOwnership		= 0x040,
		WriteMetadata		= 0x080,
		ReadMetadata		= 0x100,
		ExecuteDocument		= 0x200,
		All					= 0x3FF,
		FullAccess			= All,
		Full				= All,
		Modify				= WirteData | AppendData | WriteMetadata,
		Write				= WirteData,
		WriteDocument		= WirteData,
		ChangePermission	= ChangePermissions,
		MakeOwner			= TakeOwnership,
	}

	/// <summary>
	/// Audit points; the same bits as ePermission.
	/// </summary>
	[Flags]
	public enum eAudit
	{
		None				= 0,
		ReadData			= 0x001,
		WirteData			= 0x002,
		AppendData			= 0x004,
		Delete				= 0x008,
		ReadPermissions		= 0x010,
		ChangePermissions	= 0x020,
		TakeOwnership		= 0x040,
		WriteMetadata		= 0x080,
		All					= 0x3FF,
		Modify				= WirteData | AppendData | WriteMetadata,
	}

	public enum eDocumentStatus
	{
		CheckedIn	= 0,
		CheckedOut	= 1,
		Finalized	= 2,
	}

	public enum eLogType
	{
		Success		= 0,
		Failure		= 1,
		Information	= 2,
		Info		= Information,
	}

	public enum eActivityType
	{
		ActiveOnly	= 0,
		Inactive	= 1,
	}

	public enum eSchemaPropSpecType
	{
		Text,
		Number,
		DateTime,
		YesNo,
		TrueFalse,
		Memo,
	}

	public enum eSchemaPropSpecSource
	{
		Client,
		Server,
		ServerOnly,
	}

	/// <summary>
	/// How a new version is numbered.
	/// </summary>
	public enum eVersion
	{
		New,
		AddMinor,
	}

	public enum eGeneralPermission
	{
		Read			= ePermission.ReadData | ePermission.ReadPermissions | ePermission.ReadMetadata,
		ReadAndExecute	= Read | ePermission.ExecuteDocument,
		Write			= ePermission.WirteData | ePermission.AppendData | ePermission.WriteMetadata,
		Modify			= ReadAndExecute | Write | ePermission.Delete,
		Full			= ePermission.All,
		All				= Full,
	}

	/// <summary>
	/// Which versions Collaps removes, passed by name.
	/// </summary>
	public enum eCollaps
	{
		Minors,
		Previous,
	}

	/// <summary>
	/// Table names read by System.Enum.GetName.
	/// </summary>
	public enum eTable
	{
		Activity,
	}

	/// <summary>
	/// Table names used in the SQL of Document and Version.
	/// </summary>
	public class DBTable
	{
		public const string Document			= "Document";
		public const string DocumentVersion		= "DocumentVersion";
		public const string DocumentPermission	= "DocumentPermission";
		public const string DocumentAudit		= "DocumentAudit";
	}

	/// <summary>
	/// Prefixes of the "kind|value" actor IDs stored in the Activity table.
	/// </summary>
	public enum eActorKind
	{
		ActorGroup		= 8,
		Collaboration	= 9,
	}

	/// <summary>
	/// Prefixes of the "kind|value" trustee IDs stored with permissions.
	/// </summary>
	public enum eTrustee
	{
		IPRange = 10,
	}

	/// <summary>
	/// The name of a value is part of the names of the database scripts, so MsSql has no alias.
	/// </summary>
	public enum eDatabaseType
	{
		MsSql			= 0,
		Oracle			= 1,
		OracleNative	= Oracle,
	}
}
