namespace LansaRel.DocumentRecovery.Wizard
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
	/// Sets whether closing the wizard asks for confirmation.
	/// </summary>
	internal enum AllowClose
	{
		Ask					=	0,
		AskIfNotFinish		=	1,
		AlwaysAllow			=	2,
		AskCancelThread		=	3
	}

}
