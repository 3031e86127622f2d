/*
 * Adds HandleMenuMsg2 after the IContextMenu2 methods; the declaration order fixes the vtable
 * slots, so the methods must not be reordered.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("BCFCE0A0-EC17-11d0-8D10-00A0C90F2719")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]  
public interface IContextMenu3
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    Int32 QueryContextMenu(IntPtr hmenu, UInt32 iMenu,
    Int32 idCmdFirst, Int32 idCmdLast, UInt32 uFlags);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 InvokeCommand(ref CMINVOKECOMMANDINFO ici);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetCommandString(Int32 idcmd, UInt32 uflags, IntPtr reserved,
    IntPtr pszName, Int32 cch);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 HandleMenuMsg(UInt32 uMsg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Unlike HandleMenuMsg, this returns a value through plResult, which the window procedure
    /// should return for the message.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 HandleMenuMsg2(UInt32 uMsg, IntPtr wParam, IntPtr lParam, out IntPtr plResult);
}

}
