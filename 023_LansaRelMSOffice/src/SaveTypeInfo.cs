/*
 * Value pair of a numeric save format id and its description.
 */
namespace LansaRel.MSOffice
{
	public struct SaveTypeInfo
	{
		public int FormatId;
		public string Description;

		public SaveTypeInfo(int iFormatId, string iDescription)
		{
			FormatId = iFormatId;
			Description = iDescription;
		}
	}
}
