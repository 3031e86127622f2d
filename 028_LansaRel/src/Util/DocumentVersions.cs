/*
 * Names three choices, All, Major and Last, for selecting which document versions apply.
 */
namespace LansaRel.Util
{
	public enum DocumentVersions
	{
		All,
		Major,
		Last
	}
}
