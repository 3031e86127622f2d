/*
 * Describes where a token came from: an eight-character name marshaled inline, then an LUID
 * identifier.
 */
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Security.Win32Structs
{
public struct TOKEN_SOURCE
{
    private const int TOKEN_SOURCE_LENGTH = 8;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst=TOKEN_SOURCE_LENGTH)]
    public char[]      Name;
    public LUID        Indentifier;
};

}
