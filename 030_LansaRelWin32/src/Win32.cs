namespace LansaRel.Win32
{
	/// <summary>
	/// DDE messages and shell attributes, under the names callers use.
	/// </summary>
	public class Const
	{
		public const int WM_DDE_INITIATE = 0x03E0;
		public const int WM_DDE_TERMINATE = 0x03E1;
		public const int WM_DDE_ACK = 0x03E4;
		public const int WM_DDE_EXECUTE = 0x03E8;
		public const uint SFGAO_DROPTARGET = Shell.SFGAO.DROPTARGET;
	}

	/// <summary>
	/// List view messages, under the names callers use.
	/// </summary>
	public class msg
	{
		public const int LVM_SETIMAGELIST = (int)User.LVM.SETIMAGELIST;
		public const int LVM_GETHEADER = (int)User.LVM.GETHEADER;
		public const int LVSIL_SMALL = (int)User.LVSIL.SMALL;
		public const int WM_SETFONT = (int)User.WM.WM_SETFONT;
	}

	/// <summary>
	/// COL_SUBITEMS: the column format of IHeaderCtrl2.InsertColumn, left aligned (LVCFMT_LEFT).
	/// </summary>
	public class RESULTDATAITEM_I
	{
		public const int COL_SUBITEMS = 0x0000;
	}

	/// <summary>
	/// Message, show and execute constants, for callers that import them with using static.
	/// </summary>
	public static class Macros
	{
		public const uint WM_DRAWITEM = (uint)User.WM.WM_DRAWITEM;
		public const uint WM_MEASUREITEM = (uint)User.WM.WM_MEASUREITEM;
		public const uint WM_INITMENUPOPUP = (uint)User.WM.WM_INITMENUPOPUP;
		public const int SW_SHOWNORMAL = 1;
		public const Shell.SEE_MASK SEE_MASK_IDLIST = Shell.SEE_MASK.SEE_MASK_IDLIST;
		public const Shell.SEE_MASK SEE_MASK_CLASSNAME = Shell.SEE_MASK.SEE_MASK_CLASSNAME;
	}
}
