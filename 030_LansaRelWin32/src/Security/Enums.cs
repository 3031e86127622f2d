using System;

namespace LansaRel.Win32.Security
{
	/// <summary>
	/// Locally unique identifier.
	/// </summary>
	public struct LUID
	{
		public uint LowPart;
		public int HighPart;
	}

	/// <summary>
	/// The values match the AceType byte of a native ACE header, which Ace copies unchanged.
	/// </summary>
	public enum AceType : byte
	{
		AccessAllowedAceType = 0,
		AccessDeniedAceType = 1,
		SystemAuditAceType = 2,
		SystemAlarmAceType = 3
	}

	[Flags]
	public enum AceFlags : byte
	{
		ObjectInheritAce = 0x01,
		ContainerInheritAce = 0x02,
		NoPropagateInheritAce = 0x04,
		InheritOnlyAce = 0x08,
		InheritedAce = 0x10,
		SuccessfulAccessAceFlag = 0x40,
		FailedAccessAceFlag = 0x80
	}

	public enum AclRevision : byte
	{
		ACL_REVISION = 2,
		ACL_REVISION_DS = 4
	}

	/// <summary>
	/// The access mask of an ACE.
	/// </summary>
	[Flags]
	public enum AccessType : uint
	{
		/// <summary>
		/// The generic rights are the top four bits of the mask. GENERIC_READ is 0x80000000, which
		/// needs the uint base.
		/// </summary>
		GENERIC_ALL = 0x10000000,
		GENERIC_EXECUTE = 0x20000000,
		GENERIC_WRITE = 0x40000000,
		GENERIC_READ = 0x80000000
	}

	public enum TokenType
	{
		/// <summary>
		/// Numbering starts at 1 to match the native values, so TokenImpersonation is 2.
		/// </summary>
		TokenPrimary = 1,
		TokenImpersonation
	}

	public enum SecurityImpersonationLevel
	{
		SecurityAnonymous,
		SecurityIdentification,
		SecurityImpersonation,
		SecurityDelegation
	}

	public enum MULTIPLE_TRUSTEE_OPERATION
	{
		NO_MULTIPLE_TRUSTEE,
		TRUSTEE_IS_IMPERSONATE
	}

	public enum TRUSTEE_FORM
	{
		TRUSTEE_IS_SID,
		TRUSTEE_IS_NAME,
		TRUSTEE_BAD_FORM,
		TRUSTEE_IS_OBJECTS_AND_SID,
		TRUSTEE_IS_OBJECTS_AND_NAME
	}

	public enum TRUSTEE_TYPE
	{
		TRUSTEE_IS_UNKNOWN,
		TRUSTEE_IS_USER,
		TRUSTEE_IS_GROUP,
		TRUSTEE_IS_DOMAIN,
		TRUSTEE_IS_ALIAS,
		TRUSTEE_IS_WELL_KNOWN_GROUP,
		TRUSTEE_IS_DELETED,
		TRUSTEE_IS_INVALID,
		TRUSTEE_IS_COMPUTER
	}
}
