/*
 * Mode flags for DESKBANDINFO.dwModeFlags; NORMAL is zero, meaning no flags are set.
 */
namespace LansaRel.Win32.Shell
{
public enum DBIMF : int
{
    NORMAL =         0x0000,
    VARIABLEHEIGHT = 0x0008,
    DEBOSSED =       0x0020,
    BKCOLOR =        0x0040
} ;

}
