/*
 * Toolbar merge flags with the same values as the merge group in FCW.
 */
namespace LansaRel.Win32.Shell
{
public struct FCT
{
    public const uint MERGE        = 0x0001;
    public const uint CONFIGABLE   = 0x0002;
    public const uint ADDTOEND     = 0x0004;
};

}
