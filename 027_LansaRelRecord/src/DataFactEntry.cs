/*
 * Pairs a fact's old and current names with a stream holding its description.
 */
namespace LansaRel.Record
{
	internal class DataFactEntry
	{
		public string oldName;
		public string currentName;
		public System.IO.Stream description;

		public DataFactEntry(string oldName, string currentName, System.IO.Stream description)
		{
			this.oldName = oldName;
			this.currentName = currentName;
			this.description = description;
		}
	}
}
