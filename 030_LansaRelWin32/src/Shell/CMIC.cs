/*
 * Flag bits for the invocation record's fMask; cast them to UInt32 when storing, since that field
 * is unsigned.
 */
using System;

namespace LansaRel.Win32.Shell
{
[Flags]
public enum CMIC : uint
{
    MASK_ASYNCOK      = 0x00100000,
    MASK_FLAG_NO_UI   = 0x00000400,
    MASK_HOTKEY       = 0x00000020,
    MASK_ICON         = 0x00000010,
    MASK_NO_CONSOLE   = 0x00008000
} ;

}
