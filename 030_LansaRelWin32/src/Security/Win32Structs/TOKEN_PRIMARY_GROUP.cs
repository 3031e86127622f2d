/*
 * Holds a native pointer to the primary group SID of a token.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_PRIMARY_GROUP
{
    public IntPtr PrimaryGroup;
};

}
