namespace LansaRel.MSOutlook
{
	/// <summary>
	/// The add-in's options, by their value names under HKCU Software\TORTEZA\LansaRel\Outlook\Options;
	/// All comes last as their count.
	/// </summary>
	internal enum eOption
	{
		DisplayListView,
		ManualExtract,
		RemoveAfterExtract,
		AddMailConfirm,
		All
	}

	/// <summary>
	/// The actions of a folder rule, in the order of Criteria.Actions.
	/// </summary>
	public enum eActions
	{
		SendMessage,
		SendAttachment,
		Delete
	}

	/// <summary>
	/// The result written into an Outlook.log entry.
	/// </summary>
	internal enum eType
	{
		Success,
		Informational,
		Error,
		Failure
	}
}
