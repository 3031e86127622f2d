/*
 * The special instance value -1, which selects the standard bitmaps of the common controls.
 */
namespace LansaRel.Win32.Shell
{
public enum HINST : int
{
    COMMCTRL        = -1
} ;

}
