/*
 * Command identifier ranges for shell view, browser and global menus, plus the global menu IDs
 * derived from GLOBALFIRST.
 */
namespace LansaRel.Win32.Shell
{
public struct FCIDM
{
    /// <summary>
    /// Each FIRST/LAST pair is inclusive; for example, shell view commands span 0x0 through 0x7fff.
    /// </summary>
    public const int SHVIEWFIRST      = 0x0;
    public const int SHVIEWLAST       = 0x7fff;
    public const int BROWSERFIRST     = 0xA000;
    public const int BROWSERLAST      = 0xBF00;
    public const int GLOBALFIRST      = 0x8000;
    public const int GLOBALLAST       = 0x9fff;

    /// <summary>
    /// Each menu ID is an offset from GLOBALFIRST, e.g. MENU_EDIT = 0x8000 + 0x40 = 0x8040, and all
    /// stay within GLOBALLAST (0x9fff).
    /// </summary>
    public const int MENU_FILE        = (FCIDM.GLOBALFIRST + 0x0000);
    public const int MENU_EDIT        = (FCIDM.GLOBALFIRST + 0x0040);
    public const int MENU_VIEW        = (FCIDM.GLOBALFIRST + 0x0080);
    public const int MENU_VIEW_SEP_OPTIONS = (FCIDM.GLOBALFIRST + 0x0081);
    public const int MENU_TOOLS       = (FCIDM.GLOBALFIRST + 0x00c0);
    public const int MENU_TOOLS_SEP_GOTO   = (FCIDM.GLOBALFIRST + 0x00c1);
    public const int MENU_HELP        = (FCIDM.GLOBALFIRST + 0x0100);
    public const int MENU_FIND        = (FCIDM.GLOBALFIRST + 0x0140);
    public const int MENU_EXPLORE     = (FCIDM.GLOBALFIRST + 0x0150);
    public const int MENU_FAVORITES   = (FCIDM.GLOBALFIRST + 0x0180);
};

}
