using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

/// <summary>
/// Native entry points used by this assembly; parameters are raw pointers, so callers must pin or
/// allocate memory that outlives each call.
/// </summary>
internal unsafe class Module
{
	public unsafe Module()
	{
	}
	/// <summary>
	/// SetLastError is false on all imports here, so Marshal.GetLastWin32Error does not report
	/// failures from these calls; return values must be checked instead.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int CloseHandle(
		void* p0);
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int DeviceIoControl(
		void* p0,
		uint p1,
		void* p2,
		uint p3,
		void* p4,
		uint p5,
		uint* p6,
		[Out] _OVERLAPPED* p7);
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* CreateFileW(
		[In] ushort* p0,
		uint p1,
		uint p2,
		[In] _SECURITY_ATTRIBUTES* p3,
		uint p4,
		uint p5,
		[In] void* p6);
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int GetDiskFreeSpaceW(
		[In] ushort* p0,
		[Out] uint* p1,
		[Out] uint* p2,
		[Out] uint* p3,
		[Out] uint* p4);
	[DllImport("kernel32", EntryPoint="GetVersionExW", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int GetVersionExW(
		[In, Out] _OSVERSIONINFOW* p0);
	/// <summary>
	/// Opens a compound file as an IStorage; the interface written to p5 must be released by the
	/// caller.
	/// </summary>
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int StgOpenStorage(
		[In] ushort* p0,
		[In] IStorage* p1,
		uint p2,
		[In] ushort** p3,
		uint p4,
		[Out] IStorage** p5);
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void CoUninitialize();
	/// <summary>
	/// Each successful LoadLibraryW needs a matching FreeLibrary call, otherwise the module stays
	/// loaded.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern HINSTANCE__* LoadLibraryW(
		[In] ushort* p0);
	/// <summary>
	/// Alternative to StgOpenStorage, chosen when UseStgOpenStorageEx is set; p6 selects the
	/// interface returned through p7.
	/// </summary>
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int StgOpenStorageEx(
		[In] ushort* p0,
		uint p1,
		uint p2,
		uint p3,
		[In] tagSTGOPTIONS* p4,
		[In] void* p5,
		[In] _GUID* p6,
		[Out] void** p7);
	/// <summary>
	/// Converts multibyte text to UTF-16; calling with p5 of zero returns the required buffer
	/// length in characters.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int MultiByteToWideChar(
		uint p0,
		uint p1,
		sbyte* p2,
		int p3,
		[Out] ushort* p4,
		int p5);
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int SystemTimeToFileTime(
		[In] _SYSTEMTIME* p0,
		[Out] _FILETIME* p1);

    [DllImport("kernel32", SetLastError = false, CallingConvention = CallingConvention.Winapi)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int FreeLibrary(
        HINSTANCE__* p0);
}
