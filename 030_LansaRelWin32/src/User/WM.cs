namespace LansaRel.Win32.User
{
	/// <summary>
	/// Window messages. Callers name some with the WM_ prefix and some without; each message is
	/// listed once, under the name its callers use.
	/// </summary>
	public enum WM : uint
	{
		WM_PAINT = 0x000F,
		WM_SETFONT = 0x0030,
		WM_DRAWITEM = 0x002B,
		WM_MEASUREITEM = 0x002C,
		SETTINGCHANGE = 0x001A,
		WM_NOTIFY = 0x004E,
		WM_KEYDOWN = 0x0100,
		WM_INITDIALOG = 0x0110,
		WM_HSCROLL = 0x0114,
		WM_INITMENUPOPUP = 0x0117,
		WM_COMMAND = 0x0111,
		LBUTTONDOWN = 0x0201,
		RBUTTONDOWN = 0x0204
	}
}
