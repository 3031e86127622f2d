/*
 * Defines integer codes for the kinds of node in the explorer tree, alias names that map onto
 * those codes, and predicates that group codes by what a node of that kind allows: being opened,
 * added to, viewed by, searched or expanded. PIDLDATA carries one tree item. A folder item holds
 * its kind code and peer index. A document item holds its id, size, status, version count and peer
 * index instead.
 */
namespace LansaRel.Explorer
{
	public struct FolderFlag
	{
		/// <summary>
		/// Codes 0x0 to 0x12 are the distinct kinds the predicates below test. The aliases reuse
		/// these values, so two aliases of one kind cannot both be case labels in a single switch.
		/// </summary>
		public const int Root				= 0x0;
		public const int Workspace			= 0x1;
		public const int DocumentSpace		= 0x2;
		public const int LocalSpace			= 0x3;
		public const int RemoteSpaces		= 0x4;
		public const int RemoteSpace		= 0x5;
		public const int Templates			= 0x6;
		public const int Search				= 0x7;
		public const int Shredder			= 0x8;
		public const int Intray				= 0x9;
		public const int IntrayFull			= 0xA;
		public const int OutTray			= 0xB;
		public const int OutTrayFull		= 0xC;
		public const int VirtualFolder		= 0xD;
		public const int RealFolder			= 0xE;
		public const int GhostFolder		= 0xF;
		public const int Favorites			= 0x10;
		public const int Published			= 0x11;
		public const int Publisher			= 0x12;

		/// <summary>
		/// Other names the callers use for the kinds above.
		/// </summary>
		public const int ROOT				= Root;
		public const int Desktop			= Root;
		public const int WorkSpace			= Workspace;
		public const int WorkspaceTop		= Workspace;
		public const int HISROOT			= Shredder;
		public const int Space				= DocumentSpace;
		public const int DocSpace			= DocumentSpace;
		public const int DOCSPACE			= DocumentSpace;
		public const int PEERSPACE			= DocumentSpace;
		public const int DefaultPeerSpace	= DocumentSpace;
		public const int PRIVATE_SPACE		= LocalSpace;
		public const int Remote				= RemoteSpaces;
		public const int Peer				= RemoteSpace;
		public const int PEER				= RemoteSpace;
		public const int NetworkPeer		= RemoteSpace;
		public const int Template			= Templates;
		public const int TEMPLATEROOT		= Templates;
		public const int FSEARCH			= Search;
		public const int Searched			= Search;
		public const int Trash				= Shredder;
		public const int Recycle			= Shredder;
		public const int RecycleBox			= Shredder;
		public const int DocumentShredder	= Shredder;
		public const int InTray				= Intray;
		public const int InBox				= Intray;
		/// <summary>
		/// Unlike InBox and InTray, INBOXROOT resolves to Workspace, not Intray.
		/// </summary>
		public const int INBOXROOT			= Workspace;
		public const int ReceivedTop		= Intray;
		// The workspace's entries that carry the document id and keep their activity id apart
		// (EnumIDList), which removing a favorite reads: Favorites is not activity-ID based.
		public const int WSRECEIVERDOCS		= Favorites;
		/// <summary>
		/// RECEIVEDROOT resolves to IntrayFull, while SENTROOT resolves to OutTray rather than
		/// OutTrayFull.
		/// </summary>
		public const int RECEIVEDROOT		= IntrayFull;
		public const int Outtray			= OutTray;
		public const int OutBox				= OutTray;
		public const int SENTROOT			= OutTray;
		public const int WSSENDERDOCS		= OutTray;
		public const int ChildFolder		= VirtualFolder;
		public const int Virtual			= VirtualFolder;
		public const int ViewBy				= VirtualFolder;
		public const int View				= VirtualFolder;
		public const int ViewFolder			= VirtualFolder;
		public const int PRIVATE_SPACE_SEARCH_RESULTS = VirtualFolder;
		public const int Folder				= RealFolder;
		public const int Shared				= RealFolder;
		public const int PRIVATE_SPACE_STATICS = RealFolder;
		public const int GhostRealFolder	= GhostFolder;
		public const int Favorite			= Favorites;
		public const int FAVROOT			= Favorites;
		public const int DefaultPeerFavorites = Favorites;
		public const int PublishedFolders	= Published;
		public const int PublisherFolder	= Publisher;

		/// <summary>
		/// Kinds that only the callers name; they follow the values above.
		/// </summary>
		public const int GhostAppSchemaWithEDMS = 0x13;
		public const int DeletedActivityTop	= 0x14;
		public const int SubView			= 0x15;
		public const int MIGRATEROOT		= 0x16;
		public const int META_SPACE			= 0x17;
		public const int PUBLIC_SPACE_DRAFTS = 0x18;
		public const int PUBLIC_SPACE_LINKS	= 0x19;
		public const int PUBLIC_SPACE_PROFILES = 0x1A;
		public const int DefaultPeerMetadata = 0x1B;
		public const int GhostRoot			= 0x1C;
		public const int AvailablePeer		= 0x1D;
		public const int AuthPeers			= 0x1E;
		public const int PeersInfo			= 0x1F;
		public const int PrivilegesGroups	= 0x20;
		public const int CommunityNetworkPlaces = 0x21;
		public const int QuarantineItem		= 0x22;
		public const int UserProfile		= 0x23;
		public const int Constraint			= 0x24;
		public const int Branch				= 0x25;
		public const int All				= 0x26;
		public const int Email				= 0x27;
		public const int Document			= 0x28;
		public const int Query				= 0x29;
		public const int FSys				= 0x2A;
		public const int DataBase			= 0x2B;
		public const int PrintBox			= 0x2C;

		/// <summary>
		/// Values of FolderInfo.GhostFolderState.
		/// </summary>
		public struct GhostState
		{
			/// <summary>
			/// DontDefined sits outside the 0/1 pair, so it can mark a state that was never set.
			/// </summary>
			public const int DontDefined = -1;
			public const int HideGhost = 0;
			public const int DisplayGhost = 1;
		}

		/// <summary>
		/// Tests the same set as IsActivityIDBased plus Favorites.
		/// </summary>
		public static bool IsUnderWorkSpace(int flag)
		{
			switch(flag)
			{
				case Intray:
				case OutTray:
				case Workspace:
				case Favorites:
					return true;
			}
			return false;
		}

		public static bool IsActivityIDBased(int flag)
		{
			switch(flag)
			{
				case Intray:
				case OutTray:
				case Workspace:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tests the same set as IsActivityIDBased but is kept as its own method, so changing one
		/// does not change the other.
		/// </summary>
		public static bool IsHistoryAble(int flag)
		{
			switch(flag)
			{
				case Intray:
				case OutTray:
				case Workspace:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Examples: Shredder gives false, Root and RemoteSpaces give false through IsNoSpace,
		/// while Templates, VirtualFolder or an unlisted code such as 0x20 give true.
		/// </summary>
		public static bool IsOpenAbleRoot(int flag)
		{
			return (flag != Shredder && !IsNoSpace(flag));
		}

		public static bool IsAddAbleRoot(int flag)
		{
			return (flag == DocumentSpace || flag == LocalSpace || 
				flag == RemoteSpace || flag == Templates);
		}

		/// <summary>
		/// The view-by roots are the add-able roots plus Shredder; the arrays at the end of the
		/// struct list these same two sets by hand and must stay in step.
		/// </summary>
		public static bool IsViewByAbleRoot(int flag)
		{
			return (flag == DocumentSpace || flag == LocalSpace || 
				flag == RemoteSpace || flag == Templates || flag == Shredder);
		}

		/// <summary>
		/// Adds VirtualFolder and GhostFolder to the view-by roots, whereas IsSearchAble adds
		/// VirtualFolder and RealFolder. GhostFolder can therefore be viewed by but not searched,
		/// and RealFolder the reverse.
		/// </summary>
		public static bool IsViewByAble(int flag)
		{
			return (IsViewByAbleRoot(flag) || flag == VirtualFolder || flag == GhostFolder);
		}

		public static bool IsSearchAble(int flag)
		{
			return (IsViewByAbleRoot(flag) || flag == VirtualFolder || flag == RealFolder);
		}

		public static bool IsPeerSpace(int flag)
		{
			return (flag == DocumentSpace || flag == LocalSpace || flag == RemoteSpace);
		}

		public static bool IsPeerSpaceNoDocumentSpace(int flag)
		{
			return (flag == LocalSpace || flag == RemoteSpace);
		}

		/// <summary>
		/// Root, RemoteSpaces, Published and Publisher count as non-spaces; IsOpenAbleRoot rejects
		/// them.
		/// </summary>
		public static bool IsNoSpace(int flag)
		{
			switch(flag)
			{
				case Root:
				case RemoteSpaces:
				case Published:
				case Publisher:
					return true;
			}
			return false;
		}

		public static bool IsFolder(int flag)
		{
			return (flag == VirtualFolder || flag == RealFolder || flag == GhostFolder);
		}

		/// <summary>
		/// Only Search, Intray, OutTray and Favorites are leaves. Workspace, IntrayFull,
		/// OutTrayFull and any unlisted code return true.
		/// </summary>
		public static bool IsExpandAble(int flag)
		{
			switch(flag)
			{
				case Search:
				case Intray:
				case OutTray:
				case Favorites:
					return false;
			}
			return true;
		}

		public static bool IsInheritDefaultSpace(int flag)
		{
			return (flag == Templates || flag == Shredder);
		}

		/// <summary>
		/// These arrays mirror IsAddAbleRoot and IsViewByAbleRoot in the same order.
		/// </summary>
		public static int[] AddAbleRoots	= new int[] { DocumentSpace, LocalSpace, RemoteSpace, Templates };
		public static int[] ViewbyAbleRoots= new int[] { DocumentSpace, LocalSpace, RemoteSpace, Templates, Shredder };
	}

	public class PIDLDATA
	{
		public bool IsFolder;
		public int FolderFlag;
		public bool IsUnClassified;
		public int DocId;
		public long DocSize;
		public int DocStatus;
		public int DocVersionCount;
		public int PeerIdx;
		public string Name;
	
		public PIDLDATA()
		{
			IsFolder = false;
			FolderFlag = LansaRel.Explorer.FolderFlag.Root;
			PeerIdx = 0;
		}

		/// <summary>
		/// Sets only the id and peer index, leaving IsFolder false, FolderFlag 0 (equal to Root)
		/// and Name null.
		/// </summary>
		public PIDLDATA(int docId, int peerIdx)
		{
			DocId = docId;
			PeerIdx = peerIdx;
		}

		public PIDLDATA(string name)
		{
			IsFolder = false;
			FolderFlag = LansaRel.Explorer.FolderFlag.Root;
			PeerIdx = 0;
			Name = name;
		}

		/// <summary>
		/// The only constructor that marks the item as a folder.
		/// </summary>
		public PIDLDATA(string name, int folderFlag, int peerIdx)
		{
			IsFolder = true;
			FolderFlag = folderFlag;
			PeerIdx = peerIdx;
			Name = name;
		}

		public PIDLDATA(string name, int docId, long docSize, int docStatus, int docVersionCount, int peerIdx) 
			: this(name, docId, docSize, docStatus, docVersionCount, peerIdx, false) {}

		/// <summary>
		/// Document items leave FolderFlag at 0, which equals Root, so IsFolder, not FolderFlag,
		/// tells a document from the root.
		/// </summary>
		public PIDLDATA(string name, int docId, long docSize, int docStatus, int docVersionCount, int peerIdx, bool isUnClassified)
		{
			IsFolder = false;
			IsUnClassified = isUnClassified;
			DocId = docId;
			DocSize = docSize;
			DocStatus = docStatus;
			DocVersionCount = docVersionCount;
			PeerIdx = peerIdx;
			Name = name;
		}
	}
}
