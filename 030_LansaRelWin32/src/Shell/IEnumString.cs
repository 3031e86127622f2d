using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// Enumerates strings, for example the completion list of an auto-complete object.
	/// </summary>
	[ComImport]
	[Guid("00000101-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumString
	{
		/// <summary>
		/// Returns S_OK only when all celt strings were fetched, otherwise S_FALSE. Each fetched
		/// IntPtr is a CoTaskMem string that the receiver frees.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Next(int celt, [In, Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] rgelt, out int pceltFetched);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Skip(int celt);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Reset();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Clone(out IEnumString ppenum);
	}
}
