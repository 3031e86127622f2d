using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Controls;
using LansaRel.Explorer.Win32Wrapper;


using LansaRel.Util;

using LansaRel.Core;



namespace LansaRel.Explorer
{
	/// <summary>
	/// Zero means no status text is shown in the search list.
	/// </summary>
	internal enum eSearchListViewText
	{
		None = 0,
		
		/// <summary>
		/// Enter criteria and press search
		/// </summary>
		EnterCriteria = 1,

		/// <summary>
		/// No Item Found....
		/// </summary>
		NoItemFound = 2,

		/// <summary>
		/// Searching....
		/// </summary>
		Searching = 3
	}

	/// <summary>
	/// This is to handle the ctrl dlg msg go directly to IExplorerCtrl, 
	/// then check the Explorer controls pUnk and hwnd match
	/// </summary>
	public delegate void MessageEventHandler(object Sender, ref Message msg, ref bool Handled);

	/// <summary>
	/// This is invoked after a change is epplied
	/// </summary>
	public delegate void ChangeApplied();

    internal interface IPropertyPage
    {
        void FillData();
        int GetApplyProgressCount();
        bool Apply();
    }

    /// <summary>
    /// End comes last so it can serve as the option count or loop bound; add new options before it.
    /// </summary>
    public enum eOption
    {
        ShowGhostFolders,
        ShowFiles,
        ShowFullPathInViewByBar,
        RemotePeersUnderRoot,
        ShowHints,
        DisplayPreview,
        NewDocumentInheritMyAccessLevel,
        StopAutoViewByMinReached,
        AutoViewByMinDocuments,
        ReturnConfirm,
        FinalizeConfirm,
        ReadOnlyConfirm,
        ReadOnly,
        PackageConfirm,
        Package,
        CheckoutConfirm,
        AddDuplicateEmailConfirm,
        AutoClassifyConfirm,
        AutoReject,
        AutoFetch,
        ImportEmptyStaticFolders,
        MigrateKeepStaticFolder,
        RefreshPeerAlive,
        RetrievalBarHideLastItem,
        RetrievalBarShowAppOnType,
        HideSendToUser,
        ShowVersionsMenu,
        HideVersionsRestore,
        ShowViewFolderPrefix,
        ShowUnClassifiedPrefix,
        SortLogical,
        DisableFSRecord,
        AutoAssociateWriteThumbnailRenew,
        UseDefaultViewDocumentCount,
        BlockSameEmailClient,
        UseLocalProxy,
        ForbidChangeDocumentsExpiryDate,
        ForbidChangeDocumentsAccessLevel,
        End
    }

    public enum DropContextCmd
    {
        /// <summary>
        /// Values are fixed numbers so they stay stable when stored or passed as integers.
        /// </summary>
        None = 0,
        Move = 1,
        Copy = 2,
        MoveCopy = 3,
        CopyMove = 4,
        Other = 5,

        /// <summary>
        /// Pasting files given by path (014 Command.SaveDocuments): moved in, or copied in.
        /// </summary>
        MoveDocument = Move,
        AddDocument = Copy
    }

    /// <summary>
    /// The values are single bits (1 through 0x80), so flags combine with bitwise OR and are tested
    /// with AND; a new flag needs the next unused bit.
    /// </summary>
    public enum FolderInfoFlag
    {
        None = 0,
        Folders = 1,
        Files = 2,
        Size = 4,
        Count = 8,
        AllCount = 0x0010,
        ActHistory = 0x0020,
        NOGETUP = 0x0040,
        AdvSort = 0x0080,
        TrashSize = 0x0100,
        IgnoreVFolders = 0x0200,
        GetUnClassified = 0x0400,
        Counting = Size | Count,
        SizeAndCount = Size | Count,
        AllSubFoldersCountsFiles = AllCount
    }

    //
    // Summary:
    //     Represents options for the condition used in a RDF Query Language (RDQL) query.
    //     Specifies what to look for in the search.
    public enum RDQLCond
    {
        /// <summary>
        /// Members have no explicit values, so their order sets their numbers; insert new ones only
        /// at the end.
        /// </summary>
        Equal,
        NotEqual,
        IN,
        NotIN,
        Like,
        NotLike,
        LT,
        GT,
        LTE,
        GTE,
    }

    public enum RDQLStm
    {
        /// <summary>
        /// Numbers are explicit, so reordering members keeps stored values; None stays last at 8.
        /// </summary>
        Select = 0,
        Distinct = 1,
        IsNull = 2,
        IsNullOR = 3,
        Sum = 4,
        Count = 5,
        OrderByAsc = 6,
        OrderByDesc = 7,
        None = 8			//  this is for describe where cond, doesn't do anything
    }
    /// <summary>
    /// Which part of the browser's menu bar ShellView fills through ViewWindow.DoContextMenu
    /// (the menu kind bits of QueryContextMenu's flags): File gets the item commands, Edit the
    /// edit commands, View the view commands and Help the help commands.
    /// </summary>
    public enum FCS : uint
    {
        FCS_FILE = 0,
        FCS_EDIT = 0x00020000,
        FCS_HELP = 0x00040000,
        FCS_TOOLS = 0x00080000
    }

    /// <summary>
    /// WM_COMMAND codes the view-by bar sends to its view window: turning the bar off.
    /// </summary>
    internal enum VIEW
    {
        VIEW_TURNON = MenuItemID.ViewbyBar
    }

    /// <summary>
    /// Notification code (high word of WM_COMMAND's wParam) of the view-by history list closing
    /// its drop-down, CBN_CLOSEUP.
    /// </summary>
    internal enum WMREALCOMMAND
    {
        SendPath = 8
    }
}
