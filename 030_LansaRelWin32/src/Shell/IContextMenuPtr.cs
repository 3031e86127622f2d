/*
 * A second binding to the same context menu interface ID; it differs only in that InvokeCommand
 * takes a raw pointer to the invocation record.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("000214e4-0000-0000-c000-000000000046")]
public interface IContextMenu_0
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    Int32 QueryContextMenu(IntPtr hmenu, UInt32 iMenu,
            Int32 idCmdFirst, Int32 idCmdLast, UInt32 uFlags);

    /// <summary>
    /// The caller allocates and frees the record behind ici; its layout must match
    /// CMINVOKECOMMANDINFO, with cbSize set.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 InvokeCommand(IntPtr ici);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetCommandString(Int32 idcmd, UInt32 uflags, IntPtr reserved,
            IntPtr pszName, Int32 cch);
}

}
