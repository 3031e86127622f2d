/*
 * Holds two groups of values: window identifiers, then merge flags that reuse 0x0001 and 0x0002,
 * so the two groups collide.
 */
namespace LansaRel.Win32.Shell
{
public struct FCW
{
    public const uint  STATUS     = 0x0001;
    public const uint  TOOLBAR    = 0x0002;
    public const uint  TREE       = 0x0003;
    public const uint  INTERNETBAR= 0x0006;
    public const uint  PROGRESS   = 0x0008;

    public const uint  MERGE      = 0x0001;
    public const uint  CONFIGABLE = 0x0002;
    public const uint  ADDTOEND   = 0x0004;
};

}
