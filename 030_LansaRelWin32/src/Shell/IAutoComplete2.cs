/*
 * COM binding for the shell autocomplete object: Init attaches it to an edit window and a string
 * source, then Enable and SetOptions adjust it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("EAC04BC0-3791-11d2-BB95-0060977B464C")]
public interface IAutoComplete2
{
    /// <summary>
    /// With PreserveSig, each method returns the raw HRESULT instead of throwing, so compare it
    /// with the E constants.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 Init([In]  IntPtr hwndEdit,
        [MarshalAs(UnmanagedType.IUnknown)]   [In] Object punkACL,
        [MarshalAs(UnmanagedType.LPWStr)]     [In] String pwszRegKeyPath,
        [MarshalAs(UnmanagedType.LPWStr)]     [In] String pwszQuickComplete);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 Enable([In] Boolean fEnable);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 SetOptions([In]  UInt32 dwFlag);

    /// <summary>
    /// Writes the current option bits to pdwFlag.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetOptions([Out] out UInt32 pdwFlag);
}

}
