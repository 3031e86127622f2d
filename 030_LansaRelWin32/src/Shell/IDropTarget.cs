/*
 * Drop target binding: DragEnter starts a drag over the target, DragOver repeats as the drag
 * moves, and DragLeave or Drop ends it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("00000122-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IDropTarget
{
    /// <summary>
    /// pdwEffect comes in with the effects the source allows and goes back with the chosen effect
    /// as DROPEFFECT bits.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 DragEnter(IntPtr pDataObject, [In] Int32 grfKeyState, 
                                [In]
                Winbase.POINT pt, [In, Out] ref Int32 pdwEffect);

    /// <summary>
    /// Gets no data object, so the object from DragEnter has to be kept in order to judge the drop.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 DragOver([In]    Int32 grfKeyState,  
                                [In]
                Winbase.POINT pt, [In, Out] ref Int32 pdwEffect);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 DragLeave();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 Drop(IntPtr pDataObject, [In] Int32 grfKeyState, 
                                [In]
                                Winbase.POINT pt, [In, Out] ref Int32 pdwEffect);
}

}
