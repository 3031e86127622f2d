using System;
using System.Runtime.InteropServices;
using LansaRel.Win32.Security;

namespace LansaRel.Win32.Kernel
{
	/// <summary>
	/// kernel32 functions.
	/// </summary>
	public class API
	{
		[DllImport("kernel32", SetLastError = true)]
		public static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);

		[DllImport("kernel32")]
		public static extern uint GetCurrentProcessId();

		[DllImport("kernel32")]
		public static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// A private mirror of the native struct. Its bool marshals as a 4-byte BOOL.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct SECURITY_ATTRIBUTES
		{
			public int nLength;
			public IntPtr lpSecurityDescriptor;
			public bool bInheritHandle;
		}

		/// <summary>
		/// Returns zero on failure. If the named mutex already exists, a handle to it is returned,
		/// the last error is ERROR_ALREADY_EXISTS, and bInitialOwner is ignored.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "CreateMutex", CharSet = CharSet.Auto, SetLastError = true)]
		static extern IntPtr CreateMutex(ref SECURITY_ATTRIBUTES lpMutexAttributes, bool bInitialOwner, string lpName);

		/// <summary>
		/// lpMutexAttributes must not be null. A null SecurityDescriptor gives the mutex default
		/// security.
		/// </summary>
		public static IntPtr CreateMutex(SecurityAttributes lpMutexAttributes, bool bInitialOwner, string lpName)
		{
			SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
			// The native call requires the struct's own size here.
			sa.nLength = Marshal.SizeOf(typeof(SECURITY_ATTRIBUTES));
			sa.lpSecurityDescriptor = lpMutexAttributes.SecurityDescriptor == null ? IntPtr.Zero : lpMutexAttributes.SecurityDescriptor.handle;
			sa.bInheritHandle = lpMutexAttributes.InheridHandles;
			IntPtr mutex = CreateMutex(ref sa, bInitialOwner, lpName);
			// Only the descriptor's raw handle went into the call. This keeps the object that owns
			// it reachable until CreateMutex has returned.
			GC.KeepAlive(lpMutexAttributes.SecurityDescriptor);
			return mutex;
		}

		[DllImport("kernel32", SetLastError = true)]
		public static extern bool ReleaseMutex(IntPtr hMutex);

		/// <summary>
		/// A dwMilliseconds of -1 waits forever. The result tells signalled, abandoned, timed-out
		/// and failed waits apart.
		/// </summary>
		[DllImport("kernel32", SetLastError = true)]
		public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

		[DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		[DllImport("kernel32", SetLastError = true)]
		public static extern bool SetEvent(IntPtr hEvent);

		/// <summary>
		/// Each add raises the atom's reference count, so it needs a matching GlobalDeleteAtom.
		/// Zero means failure.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Auto)]
		public static extern UInt16 GlobalAddAtom(string lpString);

		[DllImport("kernel32")]
		public static extern UInt16 GlobalAddAtom(IntPtr lpString);

		[DllImport("kernel32")]
		public static extern UInt16 GlobalDeleteAtom(UInt16 nAtom);

		[DllImport("kernel32")]
		public static extern IntPtr GlobalAlloc(int uFlags, int dwBytes);

		[DllImport("kernel32")]
		public static extern IntPtr GlobalFree(IntPtr hMem);

		/// <summary>
		/// Moveable memory must be locked to get a usable pointer, and then unlocked again.
		/// </summary>
		[DllImport("kernel32")]
		public static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32")]
		public static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("kernel32")]
		public static extern IntPtr LocalFree(IntPtr hMem);

		[DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		/// <summary>
		/// The destination must have room for the whole source and its terminator.
		/// </summary>
		[DllImport("kernel32")]
		public static extern IntPtr lstrcpy(IntPtr lpString1, IntPtr lpString2);
	}
}
