using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.AdvApi
{
	/// <summary>
	/// Values for the creation-flags argument of the CreateProcess family, combined with bitwise
	/// OR. The enum has no Flags attribute, so a combined value prints as a number. A PriorityFlags
	/// value goes into the same argument.
	/// </summary>
	public enum CreationFlags
	{
		/// <summary>
		/// The primary thread of the new process is created in a suspended state, 
		/// and does not run until the ResumeThread function is called.
		/// </summary>
		Suspended = 0x00000004,

		/// <summary>
		/// The new process has a new console, instead of inheriting its 
		/// parent's console (the default).
		/// </summary>
		NewConsole = 0x00000010,

		/// <summary>
		/// The new process is the root process of a new process group. 
		/// The process group includes all processes that are descendants of this root process. 
		/// The process identifier of the new process group is the same as the process identifier, which is returned in the lpProcessInformation parameter. 
		/// Process groups are used by the GenerateConsoleCtrlEvent function to enable sending a CTRL+C or CTRL+BREAK signal to a group of console processes.
		/// </summary>
		NewProcessGroup = 0x00000200,

		/// <summary>
		/// Windows NT/2000/XP: This flag is valid only when creating a 16-bit Windows-based application.
		/// If set, the new process runs in the private Virtual DOS Machine (VDM) for the current user. 
		/// As a result, it is insulated from other processes running in separate VDMs. 
		/// In addition, if this process is run in its own VDM process (the parent process
		/// is in a separate VDM) it can take advantage of all the capabilities of Win32 on Windows NT/2000/XP.
		/// If separate VDM support is not enabled in the registry, this flag is ignored.
		/// </summary>
		SeperateWOWVDM = 0x00000800,

		/// <summary>
		/// The environment block for the new process uses Unicode characters. 
		/// If this flag is not set, the environment block uses ANSI characters.
		/// </summary>
		UnicodeEnvironment = 0x00000400,
		/// <summary>
		/// The new process does not inherit the error mode of the calling process.
		/// </summary>
		DefaultErrorMode = 0x04000000,
		CREATE_UNICODE_ENVIRONMENT = UnicodeEnvironment,
		NORMAL_PRIORITY_CLASS = (int)PriorityFlags.NormalPriority
	}

	/// <summary>
	/// Passed as the logon-flags argument of CreateProcessWithLogonW. WithProfile loads the user's
	/// profile, and NetworkCredentialsOnly uses the given credentials only for network access.
	/// </summary>
	public enum LogonFlags
	{
		WithProfile = 1,
		NetworkCredentialsOnly = 2
	}

	/// <summary>
	/// Priority classes. Set at most one, OR-ed with CreationFlags into the same creation-flags
	/// value.
	/// </summary>
	public enum PriorityFlags
	{
		/// <summary>
		/// Process with an average priority. This is the default priority class for the process.
		/// </summary>
		NormalPriority = 0x00000020,
		/// <summary>
		/// Process whose threads run only when the system is idle. The threads of the process are preempted
		/// by the threads of any process running in a higher priority class. 
		/// An example is a screen saver. The idle-priority class is inherited by child processes.
		/// </summary>
		IdlePriority = 0x00000040,
		/// <summary>
		/// Process that performs time-critical tasks that must be executed immediately. The threads of the process
		/// preempt the threads of normal or idle priority class processes. 
		/// An example is the Task List, which must respond quickly when called by the user, regardless of the load on the operating sytem. 
		/// Use extreme care when using the high-priority class, because a high-priority class application can use nearly 
		/// all available CPU time.
		/// </summary>
		HighPriority = 0x00000080,
		/// <summary>
		/// Process that has the highest possible priority. The threads of the process preempt the threads of 
		/// all other processes, including operating system processes performing important tasks. 
		/// For example, a real-time process that executes for more than a very brief interval can cause disk caches 
		/// not to flush or cause the mouse to be unresponsive.
		/// </summary>
		RealTimePriority = 0x00000100,
		/// <summary>
		/// Windows 2000/XP: Process that is below normal priority.
		/// </summary>
		BelowNormalPriority = 0x00004000,
		/// <summary>
		/// Windows 2000/XP: Process that is above normal priority.
		/// </summary>
		AboveNormalPriority = 0x00008000
	}

	/// <summary>
	/// Contains information about a newly created process and its primary thread. 
	/// It is used with the CreateProcess, CreateProcessAsUser, CreateProcessWithLogonW, or CreateProcessWithTokenW function. 
	/// </summary>
	public struct ProcessInformation
	{
		/// <summary>
		/// The system fills these in. The caller owns both handles and must close each with
		/// CloseHandle. Field order must stay as is to match the native layout.
		/// </summary>
		public IntPtr hProcess;
		public IntPtr hThread;
		public int dwProcessId;
		public int dwThreadId;
	}

	public enum StartUpInfoFlags : uint
	{
		/// <summary>
		/// The wShowWindow member contains additional information.
		/// </summary>
		UseShowWindow = 0x00000001,
		/// <summary>
		/// The dwXSize and dwYSize members contain additional information.
		/// </summary>
		UseSize = 0x00000002,
		/// <summary>
		/// The dwX and dwY members contain additional information.
		/// </summary>
		UsePosition = 0x00000004,
		/// <summary>
		/// The dwXCountChars and dwYCountChars members contain additional information.
		/// </summary>
		UseCountChars = 0x00000008,
		/// <summary>
		/// The dwFillAttribute member contains additional information.
		/// </summary>
		UseFillAttribute = 0x00000010,
		/// <summary>
		/// The process should be run in full-screen mode.
		/// </summary>
		RunFullScreen = 0x00000020,
		/// <summary>
		/// The process is forced to run in feedback mode.
		/// </summary>
		ForceOnFeedback = 0x00000040,
		/// <summary>
		/// The process is forced to run in feedback mode with the off state.
		/// </summary>
		ForceOffFeedback = 0x00000080,
		/// <summary>
		/// The hStdInput, hStdOutput, and hStdError members contain additional information.
		/// </summary>
		UseStandardHandles = 0x00000100,
		/// <summary>
		/// The wHotKey member contains additional information.
		/// </summary>
		UseHotKey = 0x00000200,
		/// <summary>
		/// UseIcon and UseMonitor share 0x400, so a set bit cannot tell which was meant, and which
		/// enum name is printed for it is not fixed.
		/// </summary>
		UseIcon = 0x00000400,
		/// <summary>
		/// The hStdOutput member contains a handle to the monitor.
		/// </summary>
		UseMonitor = 0x00000400,
		/// <summary>
		/// The lpTitle member contains the path of a shortcut file.
		/// </summary>
		TitleShortcut = 0x0000800,
		Screensaver = 0x08000000
	}

	/// <summary>
	/// Pack = 1 keeps Luid at offset 4, matching the native single-entry privilege layout of 4 + 8
	/// + 4 = 16 bytes. Default packing would align the Int64 to offset 8 and make the structure 24
	/// bytes.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Object is instantiated in Advapi32.AdjustTokenPrivileges.")]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TokPriv1Luid
	{
		/// <summary>
		/// Number of privilege entries that follow. This structure holds exactly one, so Count
		/// should be 1.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "This field initializes the structure so is required, but it isn't referenced anywhere.")]
		public Int32 Count;
		/// <summary>
		/// The 64-bit LUID. Its low 32 bits land in the native LowPart because Windows stores it
		/// little-endian.
		/// </summary>
		public Int64 Luid;
		/// <summary>
		/// Attribute bits for the single privilege, such as whether it is enabled.
		/// </summary>
		public Int32 Attr;
	}
}
