/*
 * Wraps the native pointer to the default ACL that the token holds.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_DEFAULT_DACL
{
   public IntPtr DefaultDacl; // ACL
};

}
