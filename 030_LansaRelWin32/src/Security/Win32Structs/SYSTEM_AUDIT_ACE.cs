/*
 * Audit ACE layout: the header and access mask, then SidStart, where an inline SID begins.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct SYSTEM_AUDIT_ACE
{
    public ACE_HEADER Header;
    public AccessType Mask;
    public UInt32     SidStart;
};

}
