/*
 * Adds HandleMenuMsg for owner-drawn and popup menu messages; COM calls through vtable slots, so
 * the first three methods must keep the IContextMenu order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("000214f4-0000-0000-c000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]  
public interface IContextMenu2
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    Int32 QueryContextMenu(IntPtr hmenu, UInt32 iMenu,
    Int32 idCmdFirst, Int32 idCmdLast, UInt32 uFlags);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 InvokeCommand(ref CMINVOKECOMMANDINFO ici);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetCommandString(Int32 idcmd, UInt32 uflags, IntPtr reserved,
    IntPtr pszName, Int32 cch);

    /// <summary>
    /// The owner window forwards its menu messages here so the handler can draw or fill submenus.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 HandleMenuMsg(UInt32 uMsg, IntPtr wParam, IntPtr lParam);
}

}
