/*
 * Alarm ACE layout: the header, the access mask, then the first four bytes of an inline SID.
 */
using System;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct SYSTEM_ALARM_ACE
{
    public ACE_HEADER      Header;
    public AccessType      Mask;
    public UInt32          SidStart;
};

}
