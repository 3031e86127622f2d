namespace LansaRel.Win32.Shell
{
/// <summary>
/// The FOLDERSETTINGS.ViewMode values (FOLDERVIEWMODE).
/// </summary>
public enum VIEWMODE : uint
{
    Icon      = 1,	// FVM_ICON
    SmallIcon = 2,	// FVM_SMALLICON
    List      = 3,	// FVM_LIST
    Detail    = 4	// FVM_DETAILS
} ;

}
