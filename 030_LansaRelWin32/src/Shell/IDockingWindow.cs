/*
 * Docking window binding: GetWindow and ContextSensitiveHelp come first, then the show, close and
 * border-resize methods; IDeskBand repeats them in the same order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("012dd920-7b26-11d0-8ca9-00a0c92dbfe8")]
public interface IDockingWindow
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetWindow(out IntPtr phwnd);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ContextSensitiveHelp([In] Boolean fEnterMode);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ShowDW([In] Boolean fShow);

    /// <summary>
    /// dwReserved has no meaning and is passed as zero.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 CloseDW([In]Int32 dwReserved);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ResizeBorderDW([In]IntPtr prcBorder,
                     [In]IntPtr punkToolbarSite,
                     [In] Boolean fReserved);
}

}
