/*
 * Codes for focus, selection and view changes that a shell view reports to its host.
 */
namespace LansaRel.Win32.Shell
{
public enum CDBOSC : int
{
    SETFOCUS   = 0x00000000,
    KILLFOCUS  = 0x00000001,
    SELCHANGE  = 0x00000002,
    VIEWCHANGE = 0x00000010
} ;

}
