/*
 * Callbacks from a shell view into a common dialog host: the default command, state changes
 * (CDBOSC codes), and per-item filtering.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("000214F1-0000-0000-C000-000000000046")]
public interface ICommDlgBrowser
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 OnDefaultCommand( [In][Out] ref IntPtr ppshv );

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 OnStateChange( [In][Out] ref IntPtr ppshv, UInt32 uChange);

    /// <summary>
    /// Called once for each item pidl; S_OK keeps the item in the view and S_FALSE hides it.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 IncludeObject( [In][Out] ref IntPtr ppshv, IntPtr pidl);

}

}
