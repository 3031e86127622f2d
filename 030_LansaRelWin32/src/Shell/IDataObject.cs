/*
 * OLE data transfer binding: describe a format with FORMATETC, check it with QueryGetData, then
 * fetch it with GetData or GetDataHere into an STGMEDIUM.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[ComImport]
[Guid("0000010e-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IDataObject
{
    /// <summary>
    /// The data object allocates the medium, and the caller must release the STGMEDIUM it gets
    /// back.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetData([In] ref FORMATETC pFE,
                   [In, Out] ref STGMEDIUM pStgMedium);

    /// <summary>
    /// Writes into a storage medium that the caller has already allocated.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetDataHere([In] ref FORMATETC pFormatetc,
                       [In, Out] ref STGMEDIUM pmedium);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 QueryGetData([In] ref FORMATETC pFormatetc);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetCanonicalFormatEtc([In] Int32 pFormatetcIn,
                                 [In, Out] ref Int32 pFormatetcOut);

    /// <summary>
    /// A nonzero fRelease gives ownership of the medium to the data object; zero leaves it with the
    /// caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 SetData([In] ref FORMATETC pFE, [In] ref STGMEDIUM pStgMedium,
                   [In] Int32 fRelease);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 EnumFormatEtc(Int32 dwDirection,
                         IntPtr ppenumFormatetc);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 DAdvise([In] Int32 pFE, [In] UInt32 advf,
                   [In] Object ppAdviseSink,
                   ref UInt32 pdwConnection);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 DUnadvise([In] UInt32 dwConnection);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 EnumDAdvise(ref Object ppEnumAdvise);
}

}
