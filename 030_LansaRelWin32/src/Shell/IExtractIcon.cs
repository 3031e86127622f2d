/*
 * Icon extraction binding: GetIconLocation gives a file and an index, then Extract loads the large
 * and small icons for them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("000214EB-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IExtractIcon
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetIconLocation(uint uFlags, IntPtr szIconFile,
        uint cchMax, out int iIndex, out uint Flags);

    /// <summary>
    /// nIconSize holds the large size in its low word and the small size in its high word; 32 and
    /// 16 give 0x00100020.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 Extract(IntPtr pszFile, int nIconIndex,
        out IntPtr hiconLarge, out IntPtr hiconSmall,
        int nIconSize);

}

}
