/*
 * Desk band binding; the window and docking methods come first, then GetBandInfo, matching the
 * native vtable in which this interface extends the docking window.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("EB0FE172-1A3A-11D0-89B3-00A0C90A90AC")]
public interface IDeskBand
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetWindow(out IntPtr phwnd);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ContextSensitiveHelp([In] Boolean fEnterMode);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ShowDW([In] Boolean fShow);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 CloseDW([In]Int32 dwReserved);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 ResizeBorderDW([In]IntPtr prcBorder,
                     [In]IntPtr punkToolbarSite,
                     [In]Boolean fReserved);

    /// <summary>
    /// Fills pdbi in place; set dwMask with DBIM bits first to choose the fields the band supplies.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetBandInfo(Int32 dwBandID, Int32 dwViewMode,
                       ref DESKBANDINFO pdbi);


}

}
