/*
 * Defines native dialog-template, message and rectangle layouts for Windows interop; DS holds the
 * dialog style bits stored in DLGTEMPLATE.style.
 */
namespace LansaRel.Win32.Winbase
{
	/// <summary>
	/// With Pack = 2, style sits at offset 0, extendedStyle at 4 and cdit at 8, and the shorts
	/// follow from offset 10.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public struct DLGTEMPLATE
	{
		public DS style;
		public uint extendedStyle;
		public ushort cdit;
		public short x;
		public short y;
		public short cx;
		public short cy;
		public short menuResource;
		public short windowClass;
		public short titleArray;
		public short fontPointSize;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string fontTypeface;
	}

	public enum DS : uint
	{
		SETFONT = 0x40,
		FIXEDSYS = 0x0008,
		DS_SETFONT = SETFONT
	}
	
	public struct MSG
	{
		public int hwnd;
		public int message;
		public int wParam;
		public int lParam;
		public int time;
		POINT pt;
	}
	
	public struct RECT
    {
    	public int left;
    	public int top;
    	public int right;
    	public int bottom;
    }
}
