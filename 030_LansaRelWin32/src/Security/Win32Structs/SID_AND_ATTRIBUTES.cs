/*
 * Pairs a native pointer to a SID with its attribute flags.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct SID_AND_ATTRIBUTES
{
    public IntPtr Sid;
    public UInt32 Attributes;
};

}
