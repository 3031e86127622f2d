/*
 * Managed signature for the callback that the folder browser dialog sends its messages to.
 */
using System;

namespace LansaRel.Win32.Shell
{

public delegate Int32 BFFCALLBACK(IntPtr hwnd, UInt32 uMsg, IntPtr lParam, IntPtr lpData);

}
