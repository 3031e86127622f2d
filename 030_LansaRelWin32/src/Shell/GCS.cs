namespace LansaRel.Win32.Shell
{
public enum GCS : uint
{
    /// <summary>
    /// The W forms are the A forms plus UNICODE (4), for example HELPTEXTW = 1 | 4 = 5.
    /// </summary>
    VERBA	    = 0x00000000,  // canonical verb
    HELPTEXTA	= 0x00000001,  // help text (for status bar)
    VALIDATEA	= 0x00000002,  // validate command exists
    VERBW	    = 0x00000004,  // canonical verb (unicode)
    HELPTEXTW	= 0x00000005,  // help text (unicode version)
    VALIDATEW	= 0x00000006,  // validate command exists (unicode)
    UNICODE     = 0x00000004
} ;

}
