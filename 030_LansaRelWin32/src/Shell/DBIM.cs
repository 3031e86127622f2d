/*
 * Bits that select which DESKBANDINFO fields a band is asked to fill.
 */
namespace LansaRel.Win32.Shell
{
public enum DBIM : int
{
    MINSIZE   = 0x0001,
    MAXSIZE   = 0x0002,
    INTEGRAL  = 0x0004,
    ACTUAL    = 0x0008,
    TITLE     = 0x0010,
    MODEFLAGS = 0x0020,
    BKCOLOR   = 0x0040
} ;

}
