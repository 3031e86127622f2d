/*
 * Band site interface hosting desk bands; the band IDs from EnumBands feed QueryBand,
 * SetBandState, RemoveBand and GetBandObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LansaRel.Win32.Shell
{
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("4CF504B0-DE96-11d0-8B3F-00A0C911E8E5")]
public interface IBandSite
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 AddBand([In] IntPtr punk);

    /// <summary>
    /// Maps a zero-based index to a band ID; passing indexes that rise from zero enumerates the
    /// bands until a failure HRESULT ends the sequence.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 EnumBands([In] Int32 uBand, [Out] out Int32 pdwBandID);

    /// <summary>
    /// pszName is a raw pointer to a wide buffer of cchName characters that the caller allocates
    /// and frees.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 QueryBand([In] Int32 dwBandID,
                     [Out] out IntPtr ppstb,                    
                     [Out] out Int32 pdwState,
                     [In] IntPtr pszName,  //  [In] LPWSTR
                     [In] Int32 cchName);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 SetBandState([In] Int32 dwBandID,
                        [In] Int32 dwMask,
                        [In] Int32 dwState);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 RemoveBand([In] Int32 dwBandID);

    /// <summary>
    /// riid names the requested interface; the pointer that comes back in ppv must be released by
    /// the caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetBandObject([In] Int32 dwBandID,
                         [In] ref Guid riid,
                         [Out] out IntPtr ppv);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 SetBandSiteInfo([In] IntPtr pbsinfo);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    UInt32 GetBandSiteInfo([In] IntPtr pbsinfo);
}

}
