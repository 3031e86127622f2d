using System;

namespace LansaRel.Win32.Security.Win32Structs
{
/// <summary>
/// Only the count is declared, so each privilege entry must be read at an offset after it.
/// </summary>
public struct TOKEN_PRIVILEGES
{
    public UInt32 PrivilegeCount;
    // One or more privileges follow.
};

}
