/*
 * Toolbar button style values; BUTTON is zero, so a bitwise AND test can never detect it.
 */
namespace LansaRel.Win32.Shell
{
public enum BTNS : int
{
    BUTTON          = 0x0000,
    SEP             = 0x0001,
    CHECK           = 0x0002,
    GROUP           = 0x0004,
    /// <summary>
    /// CHECKGROUP is 0x6, which is GROUP (0x4) ORed with CHECK (0x2).
    /// </summary>
    CHECKGROUP      = (GROUP | CHECK),
    DROPDOWN        = 0x0008,
    AUTOSIZE        = 0x0010,
    NOPREFIX        = 0x0020,
    SHOWTEXT        = 0x0040, // ignored unless TBSTYLE_EX_MIXEDBUTTONS is set
    WHOLEDROPDOWN   = 0x0080, 
    EX_MIXEDBUTTONS = 0x08,                       
    EX_HIDECLIPPEDBUTTONS = 0x10
} ;         

}
