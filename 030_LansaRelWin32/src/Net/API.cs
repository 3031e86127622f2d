using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LansaRel.Win32.Net
{
	/// <summary>
	/// Network functions of netapi32, mpr and ntdsapi.
	/// </summary>
	public class API
	{
		/// <summary>
		/// CONNECT_UPDATE_PROFILE makes WNetAddConnection2 remember the connection, so it is
		/// restored at the next logon.
		/// </summary>
		public const int CONNECT_UPDATE_PROFILE = 0x00000001;
		public const int RESOURCE_GLOBALNET = 0x00000002;
		public const int RESOURCETYPE_DISK = 0x00000001;
		public const int RESOURCEDISPLAYTYPE_SHARE = ResourceDisplaytype.RESOURCEDISPLAYTYPE_SHARE;
		public const int RESOURCEUSAGE_CONNECTABLE = ResourceUsage.RESOURCEUSAGE_CONNECTABLE;

		/// <summary>
		/// Zero means success. The system allocates bufptr, and it is released with
		/// NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32", CharSet = CharSet.Unicode)]
		public static extern int NetGetDCName(string servername, string domainname, out IntPtr bufptr);

		[DllImport("netapi32")]
		public static extern int NetApiBufferFree(IntPtr Buffer);

		/// <summary>
		/// lpNameBuffer is also allocated by the system and is released with NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32", CharSet = CharSet.Unicode)]
		public static extern int NetGetJoinInformation(IntPtr lpServer, ref IntPtr lpNameBuffer, ref NETSETUP_JOIN_STATUS BufferType);

		/// <summary>
		/// Names go in and come out as pointers to Unicode strings. ERROR_MORE_DATA means that
		/// entriesread is less than totalentries.
		/// </summary>
		[DllImport("netapi32")]
		public static extern uint NetUserGetLocalGroups(IntPtr servername, IntPtr username, uint level, uint flags, ref IntPtr bufptr, uint prefmaxlen, ref uint entriesread, ref uint totalentries);

		[DllImport("netapi32")]
		public static extern uint NetUserGetGroups(IntPtr servername, IntPtr username, uint level, ref IntPtr bufptr, uint prefmaxlen, ref uint entriesread, ref uint totalentries);

		/// <summary>
		/// Start with resume_handle at zero. Call again with the same handle while the result is
		/// ERROR_MORE_DATA, freeing each buffer.
		/// </summary>
		[DllImport("netapi32")]
		public static extern uint NetGroupEnum(IntPtr servername, uint level, ref IntPtr bufptr, uint prefmaxlen, ref uint entriesread, ref uint totalentries, ref IntPtr resume_handle);

		[DllImport("netapi32")]
		public static extern uint NetLocalGroupEnum(IntPtr servername, uint level, ref IntPtr bufptr, uint prefmaxlen, ref uint entriesread, ref uint totalentries, IntPtr resume_handle);

		[DllImport("netapi32", SetLastError = true)]
		public static extern uint NetUserEnum(IntPtr servername, uint level, uint filter, ref IntPtr bufptr, int prefmaxlen, ref uint entriesread, ref uint totalentries, ref int resume_handle);

		/// <summary>
		/// The handle returned here is released with DsUnBind.
		/// </summary>
		[DllImport("ntdsapi", CharSet = CharSet.Auto)]
		public static extern uint DsBind(string DomainControllerName, string DnsDomainName, ref int phDS);

		/// <summary>
		/// ppResult is released with DsFreeNameResult. Each of its items has its own status, and
		/// zero means that name was resolved.
		/// </summary>
		[DllImport("ntdsapi", CharSet = CharSet.Auto)]
		public static extern uint DsCrackNames(int hDS, uint flags, uint formatOffered, uint formatDesired, uint cNames, string[] rpNames, ref IntPtr ppResult);

		[DllImport("ntdsapi", CharSet = CharSet.Auto)]
		public static extern void DsFreeNameResult(IntPtr pResult);

		[DllImport("ntdsapi", CharSet = CharSet.Auto)]
		public static extern uint DsUnBind(int phDS);

		/// <summary>
		/// lpnLength counts characters. On ERROR_MORE_DATA it returns the size needed.
		/// </summary>
		[DllImport("mpr", CharSet = CharSet.Auto)]
		public static extern int WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);

		/// <summary>
		/// A null lpUsername connects with the current user's credentials.
		/// </summary>
		[DllImport("mpr", CharSet = CharSet.Auto)]
		public static extern int WNetAddConnection2(NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);

		/// <summary>
		/// When fForce is true, the connection is dropped even with files still open on it.
		/// </summary>
		[DllImport("mpr", CharSet = CharSet.Auto)]
		public static extern int WNetCancelConnection2(string lpName, int dwFlags, bool fForce);
	}

	/// <summary>
	/// A network resource, as passed to WNetAddConnection2.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public class NETRESOURCE
	{
		/// <summary>
		/// The field order follows the native NETRESOURCE. Fill it from the constants declared
		/// above.
		/// </summary>
		public int Scope;
		public int Type;
		public int DisplayType;
		public int Usage;
		public string LocalName;
		public string RemoteName;
		public string Comment;
		public string Provider;
	}

	public class ResourceDisplaytype
	{
		public const int RESOURCEDISPLAYTYPE_SHARE = 0x00000003;
	}

	public class ResourceUsage
	{
		public const int RESOURCEUSAGE_CONNECTABLE = 0x00000001;
	}

	/// <summary>
	/// Status codes of the network management functions.
	/// </summary>
	public class NERR
	{
		public const uint NERR_Success = 0;
		public const uint ERROR_ACCESS_DENIED = 5;
		/// <summary>
		/// More entries remain than the buffer held, or the buffer is too small.
		/// </summary>
		public const uint ERROR_MORE_DATA = 234;
	}

	/// <summary>
	/// The values come from the declaration order, 0 to 3, so the members must not be reordered.
	/// </summary>
	public enum NETSETUP_JOIN_STATUS
	{
		NetSetupUnknownStatus = 0,
		NetSetupUnjoined,
		NetSetupWorkGroupName,
		NetSetupDomainName
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct USER_INFO_1
	{
		public string usri1_name;
		public string usri1_password;
		public uint usri1_password_age;
		public uint usri1_priv;
		public string usri1_home_dir;
		public string usri1_comment;
		public uint usri1_flags;
		public string usri1_script_path;
	}

	/// <summary>
	/// The name is a pointer to a Unicode string, read with Marshal.PtrToStringUni.
	/// </summary>
	public struct LOCALGROUP_USERS_INFO_0
	{
		public IntPtr lgrui0_name;
	}

	public struct LOCALGROUP_INFO_1
	{
		public IntPtr lpszGroupName;
		public IntPtr lpszComment;
	}

	/// <summary>
	/// Laid out for level 2 of the group functions. The field order must stay as it is.
	/// </summary>
	public struct _GROUP_INFO_2
	{
		public IntPtr grpi3_name;
		public IntPtr grpi2_comment;
		public uint grpi2_group_id;
		public uint grpi2_attributes;
	}

	/// <summary>
	/// rItems points at cItems consecutive items, stepped by Marshal.SizeOf of DS_NAME_RESULT_ITEM.
	/// In a 64-bit process that is 4 + 4 padding + 8 + 8 = 24 bytes.
	/// </summary>
	public struct DS_NAME_RESULT
	{
		public uint cItems;
		public IntPtr rItems;
	}

	public struct DS_NAME_RESULT_ITEM
	{
		public uint status;
		public IntPtr pDomain;
		public IntPtr pName;
	}
}
