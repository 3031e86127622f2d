/*
 * Declares raw-pointer P/Invoke entry points into kernel32 and ole32 for handles, device I/O, file
 * and disk queries, OS version, compound-file storage, COM shutdown, library loading, and text and
 * time conversion. Every member takes unmanaged pointers, so callers need an unsafe context and
 * must pin or allocate each buffer themselves. SetLastError is false throughout, so
 * Marshal.GetLastWin32Error does not report failures from these calls, and
 * SuppressUnmanagedCodeSecurity skips the runtime's unmanaged-code permission check.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

internal unsafe class Module
{
	/// <summary>
	/// Holds no state, and every other member is static, so an instance is never needed.
	/// </summary>
	public unsafe Module()
	{
	}
	/// <summary>
	/// Returns nonzero on success and zero on failure.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int CloseHandle(
		void* hObject);
	/// <summary>
	/// Passing null for lpOverlapped makes the call synchronous, and lpBytesReturned then receives
	/// the number of bytes written to lpOutBuffer.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int DeviceIoControl(
		void* hDevice,
		uint dwIoControlCode,
		void* lpInBuffer,
		uint nInBufferSize,
		void* lpOutBuffer,
		uint nOutBufferSize,
		uint* lpBytesReturned,
		[Out] _OVERLAPPED* lpOverlapped);
	/// <summary>
	/// On failure this returns INVALID_HANDLE_VALUE, the pointer with all bits set, not null, and a
	/// successful handle is released with CloseHandle.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* CreateFileW(
		[In] ushort* lpFileName,
		uint dwDesiredAccess,
		uint dwShareMode,
		[In] _SECURITY_ATTRIBUTES* lpSecurityAttributes,
		uint dwCreationDisposition,
		uint dwFlagsAndAttributes,
		[In] void* hTemplateFile);
	/// <summary>
	/// Free bytes are free clusters times sectors per cluster times bytes per sector; for example,
	/// 8 sectors of 512 bytes give 4096 bytes per cluster. The product can exceed the uint range,
	/// so it has to be formed in a 64-bit type.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int GetDiskFreeSpaceW(
		[In] ushort* lpRootPathName,
		[Out] uint* lpSectorsPerCluster,
		[Out] uint* lpBytesPerSector,
		[Out] uint* lpNumberOfFreeClusters,
		[Out] uint* lpTotalNumberOfClusters);
	/// <summary>
	/// The struct's dwOSVersionInfoSize field must hold the struct's size before the call, or the
	/// call fails.
	/// </summary>
	[DllImport("kernel32", EntryPoint="GetVersionExW", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int GetVersionExW(
		[In, Out] _OSVERSIONINFOW* lpVersionInformation);
	/// <summary>
	/// Opens a compound file as an IStorage; the interface written to ppstgOpen must be released by the
	/// caller.
	/// </summary>
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int StgOpenStorage(
		[In] ushort* pwcsName,
		[In] IStorage* pstgPriority,
		uint grfMode,
		[In] ushort** snbExclude,
		uint reserved,
		[Out] IStorage** ppstgOpen);
	/// <summary>
	/// Must balance an earlier successful COM initialization on the same thread.
	/// </summary>
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void CoUninitialize();
	/// <summary>
	/// Returns null on failure, and each successful load is matched by one FreeLibrary call.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern HINSTANCE__* LoadLibraryW(
		[In] ushort* lpLibFileName);
	/// <summary>
	/// Alternative to StgOpenStorage, chosen when UseStgOpenStorageEx is set; riid selects the
	/// interface returned through ppObjectOpen.
	/// </summary>
	[DllImport("ole32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int StgOpenStorageEx(
		[In] ushort* pwcsName,
		uint grfMode,
		uint stgfmt,
		uint grfAttrs,
		[In] tagSTGOPTIONS* pStgOptions,
		[In] void* pSecurityDescriptor,
		[In] _GUID* riid,
		[Out] void** ppObjectOpen);
	/// <summary>
	/// Converts multibyte text to UTF-16; calling with cchWideChar of zero returns the required buffer
	/// length in characters.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int MultiByteToWideChar(
		uint CodePage,
		uint dwFlags,
		sbyte* lpMultiByteStr,
		int cbMultiByte,
		[Out] ushort* lpWideCharStr,
		int cchWideChar);
	/// <summary>
	/// Returns zero when a SYSTEMTIME field is out of range.
	/// </summary>
	[DllImport("kernel32", SetLastError=false, CallingConvention=CallingConvention.Winapi)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int SystemTimeToFileTime(
		[In] _SYSTEMTIME* lpSystemTime,
		[Out] _FILETIME* lpFileTime);

    [DllImport("kernel32", SetLastError = false, CallingConvention = CallingConvention.Winapi)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int FreeLibrary(
        HINSTANCE__* hLibModule);
}
