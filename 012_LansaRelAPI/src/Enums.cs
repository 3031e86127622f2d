namespace LansaRel.API
{
	/// <summary>
	/// Options to a document's addition; the values are those of the web service's
	/// eAddDocumentOption, since the two are cast through int.
	/// </summary>
	public enum AddDocumentOption
	{
		None,
		WipeMetadata,
		IgnoreCheckExistence,
	}

	/// <summary>
	/// The type of a schema; the names are those the peer reports.
	/// </summary>
	public enum SchemaType
	{
		Internal,
		System,
		Application,
		Business,
		None,
	}

	/// <summary>
	/// The value type of a schema's property; the names are those the peer reports.
	/// </summary>
	public enum SchemaPropertyType
	{
		Text,
		Number,
		DateTime,
		YesNo,
		TrueFalse,
		Memo,
	}

	/// <summary>
	/// Select terms of eRDQL.
	/// </summary>
	internal enum RDQLStm
	{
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
	/// Conditions of eRDQL; IN through NotLike must stay together in this order.
	/// </summary>
	internal enum RDQLCond
	{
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

	/// <summary>
	/// The user's options, by their value names under HKCU Software\TORTEZA\LansaRel\Options.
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
	}
}
