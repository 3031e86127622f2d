/*
 * Value type grouping a document id, a path, a peer display name and a fully qualified path. It is
 * copied on assignment.
 */
namespace LansaRel.MSOffice
{
	public struct RecentFile
	{
		public int DocId;
		public string Path;
		public string PeerDisplayName;
		public string FullyQualifiedPath;

		public RecentFile(int docId, string path, string peerDisplayName, string fullyQualifiedPath)
		{
			DocId = docId;
			Path = path;
			PeerDisplayName = peerDisplayName;
			FullyQualifiedPath = fullyQualifiedPath;
		}
	}
}
