/*
 * Declares a COM interface by its GUID for use from managed code. With InterfaceIsIUnknown, the
 * method order must match the native vtable, so members cannot be reordered. PreserveSig makes
 * each method return the raw HRESULT instead of throwing, so callers must check the int result
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
namespace ComReg
{
	[ComImport, Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae"), 
	 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IAssemblyCache
	{
		[PreserveSig()]
		int UninstallAssembly( 
			uint dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)]  string pszAssemblyName, 
			IntPtr pvReserved, 
			out uint pulDisposition);

		[PreserveSig()]
		int QueryAssemblyInfo( 
			uint dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, 
			IntPtr pAsmInfo);

		[PreserveSig()]
		int CreateAssemblyCacheItem( 
			uint dwFlags, 
			IntPtr pvReserved, 
			out IntPtr ppAsmItem, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);

		[PreserveSig()]
		int CreateAssemblyScavenger( 
			out object ppAsmScavenger);
			
		[PreserveSig()]
		int InstallAssembly( 
			uint dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath, 
			IntPtr pvReserved);
	}
}
