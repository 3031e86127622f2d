namespace LansaRel.Win32.Shell
{
/// <summary>
/// Which items IShellView.GetItemObject returns an object for.
/// </summary>
public enum SVGIO : uint
{
    SVGIO_BACKGROUND = 0x00000000,
    SVGIO_SELECTION  = 0x00000001,
    SVGIO_ALLVIEW    = 0x00000002
} ;

}
