using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using LansaRel.Win32.Security.Win32Structs;

namespace LansaRel.Win32.Security
{
	public enum SID_NAME_USE
	{
		SidTypeUser = 1,
		SidTypeGroup,
		SidTypeDomain,
		SidTypeAlias,
		SidTypeWellKnownGroup,
		SidTypeDeletedAccount,
		SidTypeInvalid,
		SidTypeUnknown,
		SidTypeComputer
	}

	[Flags]
	public enum SECURITY_INFORMATION : uint
	{
		OWNER_SECURITY_INFORMATION = 0x00000001,
		GROUP_SECURITY_INFORMATION = 0x00000002,
		DACL_SECURITY_INFORMATION = 0x00000004,
		SACL_SECURITY_INFORMATION = 0x00000008
	}

	/// <summary>
	/// advapi32 and kernel32 functions of the security classes.
	/// </summary>
	public class Win32
	{
		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool ConvertStringSidToSid(string StringSid, out IntPtr Sid);

		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool ConvertSidToStringSid(IntPtr Sid, out IntPtr StringSid);

		[DllImport("kernel32")]
		public static extern IntPtr LocalFree(IntPtr hMem);

		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool LookupAccountName(string lpSystemName, string lpAccountName, byte[] Sid, ref int cbSid, StringBuilder ReferencedDomainName, ref int cchReferencedDomainName, out SID_NAME_USE peUse);

		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool LookupAccountSid(string lpSystemName, byte[] Sid, StringBuilder Name, ref int cchName, StringBuilder ReferencedDomainName, ref int cchReferencedDomainName, out SID_NAME_USE peUse);

		[DllImport("advapi32")]
		internal static extern int GetLengthSid(IntPtr pSid);

		[DllImport("advapi32", SetLastError = true)]
		internal static extern bool InitializeSecurityDescriptor(IntPtr pSecurityDescriptor, uint dwRevision);

		[DllImport("advapi32", SetLastError = true)]
		internal static extern bool SetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, bool bDaclPresent, IntPtr pDacl, bool bDaclDefaulted);

		[DllImport("advapi32", SetLastError = true)]
		internal static extern bool GetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, out bool bDaclPresent, out IntPtr pDacl, out bool bDaclDefaulted);

		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool GetFileSecurity(string lpFileName, SECURITY_INFORMATION RequestedInformation, IntPtr pSecurityDescriptor, int nLength, out int lpnLengthNeeded);

		[DllImport("advapi32", SetLastError = true)]
		internal static extern bool GetAce(IntPtr pAcl, int dwAceIndex, out IntPtr pAce);
	}

	/// <summary>
	/// A security identifier with the account it names.
	/// </summary>
	public class Sid
	{
		byte[] sid;
		string accountName;
		string domainName;
		SID_NAME_USE type;

		/// <summary>
		/// Looks up the account ([domain\]name); throws Win32Exception when it is unknown.
		/// </summary>
		public Sid(string accountName)
		{
			// The first call passes no buffers and is expected to fail. It only reports the SID
			// size in bytes and the domain length in characters, which size the buffers below.
			int cbSid = 0, cchDomain = 0;
			Win32.LookupAccountName(null, accountName, null, ref cbSid, null, ref cchDomain, out type);
			// When the account is unknown, both sizes stay 0 and the second call fails, which
			// raises the Win32Exception.
			sid = new byte[cbSid];
			StringBuilder domain = new StringBuilder(cchDomain);
			if (!Win32.LookupAccountName(null, accountName, sid, ref cbSid, domain, ref cchDomain, out type))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			this.domainName = domain.ToString();
			int slash = accountName.IndexOf('\\');
			this.accountName = slash == -1 ? accountName : accountName.Substring(slash + 1);
		}

		/// <summary>
		/// Copies the native SID; an account that does not map is named "&lt;unknown&gt;".
		/// </summary>
		public Sid(IntPtr pSid)
		{
			// The SID bytes are copied so the object does not depend on native memory, such as an
			// ACE inside a descriptor buffer that its finalizer frees.
			sid = new byte[Win32.GetLengthSid(pSid)];
			Marshal.Copy(pSid, sid, 0, sid.Length);

			// The buffers hold 256 characters each. A name or domain that does not fit makes the
			// lookup fail, and the account is then reported as "<unknown>", as is a SID with no
			// mapping.
			int cchName = 256, cchDomain = 256;
			StringBuilder name = new StringBuilder(cchName);
			StringBuilder domain = new StringBuilder(cchDomain);
			if (Win32.LookupAccountSid(null, sid, name, ref cchName, domain, ref cchDomain, out type))
			{
				accountName = name.ToString();
				domainName = domain.ToString();
			}
			else
			{
				accountName = "<unknown>";
				domainName = "";
				type = SID_NAME_USE.SidTypeUnknown;
			}
		}

		public string AccountName { get { return accountName; } }

		public string DomainName { get { return domainName; } }

		public SID_NAME_USE Type { get { return type; } }

		/// <summary>
		/// The SID in S-1-... form.
		/// </summary>
		public string SidString
		{
			get
			{
				// ConvertSidToStringSid needs a native SID, so the bytes go into a temporary
				// HGlobal block. It is freed in finally whether the conversion succeeds or throws.
				IntPtr pSid = Marshal.AllocHGlobal(sid.Length);
				try
				{
					Marshal.Copy(sid, 0, pSid, sid.Length);
					IntPtr str;
					if (!Win32.ConvertSidToStringSid(pSid, out str))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					string s = Marshal.PtrToStringAuto(str);
					// The system allocated the string with LocalAlloc, so it is freed with
					// LocalFree once it has been copied into a managed string.
					Win32.LocalFree(str);
					return s;
				}
				finally
				{
					Marshal.FreeHGlobal(pSid);
				}
			}
		}
	}

	/// <summary>
	/// An access control entry of a DACL.
	/// </summary>
	public class Ace
	{
		AceType type;
		AccessType accessType;
		Sid sid;

		/// <summary>
		/// Reads an ACE laid out as header, 4-byte access mask, then the SID, which is the layout
		/// of the four AceType kinds. The SID is copied, so the Ace outlives the descriptor's
		/// buffer.
		/// </summary>
		internal Ace(IntPtr pAce)
		{
			ACE_HEADER header = (ACE_HEADER)Marshal.PtrToStructure(pAce, typeof(ACE_HEADER));
			type = header.AceType;
			// With the standard 4-byte header, the mask is at offset 4 and the SID starts at
			// offset 8.
			accessType = (AccessType)(uint)Marshal.ReadInt32(pAce, ACE_HEADER.SizeOf);
			// ToInt64 keeps the pointer arithmetic whole in 64-bit processes.
			sid = new Sid(new IntPtr(pAce.ToInt64() + ACE_HEADER.SizeOf + 4));
		}

		public AceType Type { get { return type; } }

		public AccessType AccessType { get { return accessType; } }

		public Sid Sid { get { return sid; } }
	}

	/// <summary>
	/// A security descriptor in native memory.
	/// </summary>
	public class SecurityDescriptor
	{
		/// <summary>
		/// 40 bytes covers the descriptor on 64-bit Windows. The 32-bit form needs only 20.
		/// </summary>
		const int SECURITY_DESCRIPTOR_MIN_LENGTH = 40;
		const uint SECURITY_DESCRIPTOR_REVISION = 1;

		/// <summary>
		/// An owned HGlobal block, freed only by the finalizer, so every constructor must hand it
		/// memory from AllocHGlobal.
		/// </summary>
		internal IntPtr handle;

		/// <summary>
		/// An empty descriptor.
		/// </summary>
		public SecurityDescriptor()
		{
			handle = Marshal.AllocHGlobal(SECURITY_DESCRIPTOR_MIN_LENGTH);
			if (!Win32.InitializeSecurityDescriptor(handle, SECURITY_DESCRIPTOR_REVISION))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		/// <summary>
		/// Takes ownership of a buffer from AllocHGlobal. The caller must not free it.
		/// </summary>
		SecurityDescriptor(IntPtr handle)
		{
			this.handle = handle;
		}

		/// <summary>
		/// There is no Dispose. The block lives until the object is finalized.
		/// </summary>
		~SecurityDescriptor()
		{
			Marshal.FreeHGlobal(handle);
		}

		/// <summary>
		/// A present but null DACL, which grants everyone full access.
		/// </summary>
		public void SetNullDacl(bool defaulted)
		{
			// Unlike an empty DACL, which denies everyone, a present DACL with a null pointer
			// skips the access check.
			if (!Win32.SetSecurityDescriptorDacl(handle, true, IntPtr.Zero, defaulted))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		/// <summary>
		/// Reads the given parts of a file's security descriptor.
		/// </summary>
		public static SecurityDescriptor GetFileSecurity(string fileName, SECURITY_INFORMATION information)
		{
			int needed;
			// Size probe. With a zero-length buffer the call fails but sets needed. A needed of 0
			// means a real failure, such as a missing file, and the last error reports it.
			Win32.GetFileSecurity(fileName, information, IntPtr.Zero, 0, out needed);
			if (needed == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
			IntPtr buffer = Marshal.AllocHGlobal(needed);
			if (!Win32.GetFileSecurity(fileName, information, buffer, needed, out needed))
			{
				// The error is read before the buffer is freed, so it is the one GetFileSecurity
				// set.
				int error = Marshal.GetLastWin32Error();
				Marshal.FreeHGlobal(buffer);
				throw new Win32Exception(error);
			}
			// From here the descriptor owns the buffer.
			return new SecurityDescriptor(buffer);
		}

		/// <summary>
		/// The entries of the DACL, in order; none when there is no DACL.
		/// </summary>
		public Ace[] Dacl
		{
			get
			{
				bool present, defaulted;
				IntPtr pAcl;
				ArrayList aces = new ArrayList();
				// An absent DACL and a null DACL both give an empty array, the same as a DACL with
				// no entries.
				if (Win32.GetSecurityDescriptorDacl(handle, out present, out pAcl, out defaulted) && present && pAcl != IntPtr.Zero)
				{
					// Only the header is read, for AceCount. GetAce walks the entries because they
					// vary in size.
					ACL acl = (ACL)Marshal.PtrToStructure(pAcl, typeof(ACL));
					for (int i = 0; i < acl.AceCount; i++)
					{
						IntPtr pAce;
						// An entry GetAce cannot return is skipped, so array positions can differ
						// from ACL indices.
						if (Win32.GetAce(pAcl, i, out pAce))
							aces.Add(new Ace(pAce));
					}
				}
				return (Ace[])aces.ToArray(typeof(Ace));
			}
		}
	}

	/// <summary>
	/// Security of a new kernel object: its descriptor and whether child processes inherit the
	/// handle.
	/// </summary>
	public class SecurityAttributes
	{
		public SecurityDescriptor SecurityDescriptor;
		public bool InheridHandles;
	}
}
