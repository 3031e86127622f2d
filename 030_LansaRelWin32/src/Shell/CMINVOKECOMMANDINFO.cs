using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Shell
{
public struct CMINVOKECOMMANDINFO
{
    /// <summary>
    /// cbSize must be set to the marshaled size before the structure is passed.
    /// </summary>
    public UInt32 cbSize;         
    public UInt32 fMask;               
    public IntPtr hWnd;                    
    /// <summary>
    /// verb holds a command offset or a pointer to an ANSI verb string, so it is pointer-sized.
    /// </summary>
    public nint verb;                    
    /// <summary>
    /// Both strings marshal as ANSI, so non-ANSI characters are lost.
    /// </summary>
    [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
    public String parameters; 
    [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
    public String directory;              
    public Int32 Show;                    
    public UInt32 HotKey;                 
    public UInt32 hIcon;                  
};

}
