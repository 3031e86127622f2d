/*
 * Identifiers for standard bitmap sets, used with HINST.COMMCTRL to load toolbar images.
 */
namespace LansaRel.Win32.Shell
{
public enum IDB : int
{
    STD_SMALL_COLOR  = 0x0000,
    STD_LARGE_COLOR  = 0x0001,
    VIEW_SMALL_COLOR = 0x0004,
    VIEW_LARGE_COLOR = 0x0005,
    HIST_SMALL_COLOR = 0x0008,
    HIST_LARGE_COLOR = 0x0009
} ;

}
