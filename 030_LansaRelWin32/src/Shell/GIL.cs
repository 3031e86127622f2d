/*
 * Icon flags for IExtractIcon.GetIconLocation; OPENICON and SIMULATEDOC share the value 0x0001.
 */
namespace LansaRel.Win32.Shell
{
public enum GIL : int
{
    NOTFILENAME =   0x0008,
    OPENICON    =   0x0001,
    FORSHELL    =   0x0002,
    SIMULATEDOC =   0x0001,
    DONTCACHE   =   0x0010
} ;

}
