namespace LansaRel.Explorer
{
	/// <summary>
	/// The target folder kinds DropTarget tells apart, by the folder flag of the drop target.
	/// Kinds that have no folder of their own in this namespace get negative values, so their
	/// cases never match.
	/// </summary>
	public enum CtrlType
	{
		ListView = FolderFlag.VirtualFolder,
		TreeView = FolderFlag.RealFolder,
		SearchResult = FolderFlag.Search,
		Recyclebin = FolderFlag.Shredder,
		CommonOrPersonalEtc = FolderFlag.DocumentSpace,
		Query = FolderFlag.LocalSpace,
		Adhoc = FolderFlag.RemoteSpace,
		CommonOrPersonalDocuments = FolderFlag.Templates,
		Favorites = FolderFlag.Favorites,
		History = FolderFlag.Workspace,
		Jobdesk = FolderFlag.Intray,
		Multiclass = FolderFlag.OutTray,
		RecyclebinTree = -2,
		Document = -3,
		Email = -4
	}

	/// <summary>
	/// The source areas DropTarget tells apart, by the root flag of the dragged items' folder.
	/// </summary>
	public enum SpecialPeer
	{
		Desktop = FolderFlag.Root,
		LansaRel = FolderFlag.DocumentSpace,
		MyComputer = FolderFlag.LocalSpace,
		JobDesk = FolderFlag.RemoteSpace,
		RecycleBin = FolderFlag.Shredder,
		Favorites = FolderFlag.Favorites,
		ControlPanel = -2,
		DeskDocument = -3,
		FavoriteMenu = -4
	}

	/// <summary>
	/// The commands a drop invokes on the context menu: every drop pastes (with the drop's move
	/// or copy), and EXPLORE opens the folder.
	/// </summary>
	public enum PopupMenu
	{
		DEFAULT_DROP = MenuItemID.Paste,
		FOLDER_DROP = MenuItemID.Paste,
		DOCUMENT_DROP = MenuItemID.Paste,
		LV_FOLDER_DROP = MenuItemID.Paste,
		SEARCH_DOCUMENT_DROP = MenuItemID.Paste,
		SEARCH_EMAIL_DROP = MenuItemID.Paste,
		EXPLORE = MenuItemID.Explore
	}
}
