/*
 * Enums for web server choice and edition; LansaRelInternal shares LansaRel's value, so both
 * compare equal.
 */
namespace LansaRel.Core
{
    public enum eWebServerType
    {
		LansaRel,
        IIS,
        Default,
        LansaRelInternal = LansaRel
    }

    public enum eEdition
    {
        Professional,
        Home,
        Enterprise,
        SmallBusinessServer,
        Corporate
    }

}
