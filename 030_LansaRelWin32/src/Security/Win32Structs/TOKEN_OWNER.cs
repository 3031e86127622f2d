/*
 * Holds a native pointer to the SID that a token makes the owner of new objects.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_OWNER
{
    public IntPtr Owner;
};

}
