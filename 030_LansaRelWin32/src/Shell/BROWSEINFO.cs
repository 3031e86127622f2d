/*
 * Input record for the folder browser dialog: owner, root, text buffers, flags, and the callback
 * with its data.
 */
using System;
using System.Runtime.InteropServices; 

namespace LansaRel.Win32.Shell
{
public struct BROWSEINFO
{
    public IntPtr hwndOwner;
    public IntPtr pidlRoot ;
    [MarshalAs(UnmanagedType.LPTStr)]
    public String pszDisplayName ;
    [MarshalAs(UnmanagedType.LPTStr)]
    public String lpszTitle ;
    public BIF ulFlags;
    /// <summary>
    /// Marshaled as a raw function pointer, so the caller must keep the delegate alive while the
    /// dialog runs.
    /// </summary>
    [MarshalAs(UnmanagedType.FunctionPtr)]
    public BFFCALLBACK lpfn; 
    public IntPtr lParam ;
    public int iImage ;
} ;

}
