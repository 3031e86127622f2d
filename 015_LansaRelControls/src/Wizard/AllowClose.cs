namespace LansaRel.Controls
{
	/// <summary>
	/// The values are distinct bits, so several sources can be combined in one flag value.
	/// </summary>
	internal enum eAskedFrom
	{
		DocumentSpace	=	0x0001,
		Shredder		=	0x0002,
		MyWorkSpace		=	0x0004,
		InTray			=	0x0008,
		Schemas			=	0x0010
	}


	/// <summary>
	/// Sets whether closing the wizard asks for confirmation. The wizard base itself acts only on
	/// Ask, AskIfNotFinish and AskCancelThread; the values from Yes on are single bits that wizards
	/// combine (Yes | Prompt) and handle in their own Closing handlers.
	/// </summary>
	public enum AllowClose
	{
		Ask					=	0,
		AskIfNotFinish		=	1,
		AlwaysAllow			=	2,
		AskCancelThread		=	3,
		UserPrompt			=	4,
		Yes					=	0x10,
		Prompt				=	0x20,
		OK_ONLY				=	0x40,
		None				=	0x80,
		Peer				=	0x100,
		Remote				=	0x200
	}

}
