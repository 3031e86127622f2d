/*
 * Holds the six-byte SID identifier authority, marshaled inline as a fixed array.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Security.Win32Structs
{

public struct SID_IDENTIFIER_AUTHORITY
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=6)]
    public Byte[] Value;
};

}
