/*
 * Declares only the group count; the native group entries that follow it in memory are not part of
 * this struct.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_GROUPS
{
    public UInt32 GroupCount;
}

}
