/*
 * Pairs a disk source path with the destination path PutFolderContents computes for it.
 */
namespace LansaRel.Record
{
	internal class DataFileEntry
	{
		public string SrcPath;
		public string DestPath;

		public DataFileEntry(string SrcPath, string DestPath)
		{
			this.DestPath = DestPath;
			this.SrcPath = SrcPath;
		}
	}
}
