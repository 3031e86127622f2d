/*
 * Enumerator over storage element statistics: Next fetches entries, Skip and Reset move the
 * position, and Clone copies it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("0000000d-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEnumSTATSTG
{
    /// <summary>
    /// Returns S_FALSE when fewer than celt entries were left; pceltFetched gives the count
    /// actually fetched.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    uint Next([In]        int celt,
              ref STATSTG rgelt,
              [Out]       out int pceltFetched);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    uint Skip([In] int celt);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    uint Reset();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    uint Clone(out IEnumSTATSTG ppenum);
}
}
