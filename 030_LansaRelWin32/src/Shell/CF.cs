/*
 * Standard clipboard format identifiers, used as FORMATETC.cfFormat.
 */
namespace LansaRel.Win32.Shell
{
public enum CF : uint
{
    TEXT            =   1,
    BITMAP          =    2,
    METAFILEPICT    =    3,
    SYLK            =    4,
    DIF             =    5,
    TIFF            =    6,
    OEMTEXT         =    7,
    DIB             =    8,
    PALETTE          =   9,
    PENDATA          =   10,
    RIFF             =   11,
    WAVE             =   12,
    UNICODETEXT      =   13,
    ENHMETAFILE      =   14,
    HDROP            =   15,
    /// <summary>
    /// CF_HDROP is an alias with the same value as HDROP, 15.
    /// </summary>
    CF_HDROP         =   HDROP,
    LOCALE           =   16,
    MAX              =   17,
    OWNERDISPLAY     =   0x0080,
    DSPTEXT          =   0x0081,
    DSPBITMAP        =   0x0082,
    DSPMETAFILEPICT  =   0x0083,
    DSPENHMETAFILE   =   0x008E,
    /// <summary>
    /// The FIRST/LAST pairs here mark out ranges of values: private formats run 0x0200–0x02FF and
    /// GDI object formats run 0x0300–0x03FF.
    /// </summary>
    PRIVATEFIRST     =   0x0200,
    PRIVATELAST      =   0x02FF,
    GDIOBJFIRST      =   0x0300,
    GDIOBJLAST       =   0x03FF
} ;


}
