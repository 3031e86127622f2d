using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LansaRel.Win32.AdvApi
{
	/// <summary>
	/// advapi32 functions.
	/// </summary>
	public class API
	{
		/// <summary>
		/// Cast from the same SecurityLogonType value as LogonType's constant, so the two always
		/// agree.
		/// </summary>
		public const int LOGON32_LOGON_INTERACTIVE = (int)SecurityLogonType.LOGON32_LOGON_INTERACTIVE;

		/// <summary>
		/// cbSid and cchReferencedDomainName carry the buffer sizes in. When the buffers are too
		/// small, the call fails and they come back holding the sizes needed.
		/// </summary>
		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool LookupAccountName(string lpSystemName, string lpAccountName, IntPtr Sid, ref int cbSid, StringBuilder ReferencedDomainName, ref int cchReferencedDomainName, out int peUse);

		/// <summary>
		/// The result is declared as uint, so nonzero means success. SetLastError lets
		/// Marshal.GetLastWin32Error report the cause of a failure.
		/// </summary>
		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern uint LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

		[DllImport("advapi32", SetLastError = true)]
		public static extern bool RevertToSelf();

		/// <summary>
		/// cb in the StartUpInfo must be set to its marshalled size before the call.
		/// </summary>
		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, CreationFlags dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref StartUpInfo lpStartupInfo, out ProcessInformation lpProcessInformation);

		[DllImport("advapi32", SetLastError = true)]
		public static extern bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr TokenHandle);

		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, ref long lpLuid);

		/// <summary>
		/// This can return true even when not every privilege was assigned, so the last error has
		/// to be checked as well.
		/// </summary>
		[DllImport("advapi32", SetLastError = true)]
		public static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, bool DisableAllPrivileges, ref TokPriv1Luid NewState, int BufferLength, IntPtr PreviousState, IntPtr ReturnLength);

		/// <summary>
		/// The system allocates the returned string, and it is released with LocalFree.
		/// </summary>
		[DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern bool ConvertSidToStringSid(IntPtr pSID, ref IntPtr StringSid);
	}

	/// <summary>
	/// Logon types of LogonUser.
	/// </summary>
	public class LogonType
	{
		public const int LOGON32_LOGON_INTERACTIVE = (int)SecurityLogonType.LOGON32_LOGON_INTERACTIVE;
	}

	/// <summary>
	/// Logon providers of LogonUser.
	/// </summary>
	public class LogonProvider
	{
		/// <summary>
		/// Zero selects the system's default logon provider.
		/// </summary>
		public const int LOGON32_PROVIDER_DEFAULT = 0;
	}

	/// <summary>
	/// Flags of STARTUPINFO.dwFlags.
	/// </summary>
	public enum STARTF
	{
		/// <summary>
		/// dwXCountChars and dwYCountChars are read only when this flag is set.
		/// </summary>
		STARTF_USECOUNTCHARS = (int)StartUpInfoFlags.UseCountChars
	}

	/// <summary>
	/// Window station, desktop and window appearance of a new process.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public struct StartUpInfo
	{
		/// <summary>
		/// Must hold Marshal.SizeOf(typeof(StartUpInfo)). The field order follows STARTUPINFO and
		/// must not change.
		/// </summary>
		public int cb;
		public string lpReserved;
		public string lpDesktop;
		public string lpTitle;
		public int dwX;
		public int dwY;
		public int dwXSize;
		public int dwYSize;
		public int dwXCountChars;
		public int dwYCountChars;
		public int dwFillAttribute;
		public int dwFlags;
		public short wShowWindow;
		public short cbReserved2;
		public IntPtr lpReserved2;
		public IntPtr hStdInput;
		public IntPtr hStdOutput;
		public IntPtr hStdError;
	}
}
