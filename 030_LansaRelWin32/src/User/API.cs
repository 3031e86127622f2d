/*
 * Declares user32 entry points for C# callers, plus a few window constants, a MAKELONG helper,
 * DrawText flags and the HDITEM layout. SendMessage, DrawText and other functions are declared
 * several times over one native entry point, differing only in how wParam, lParam or the flags are
 * marshaled, so the argument types pick the overload. A few declarations take window handles as
 * int rather than IntPtr. CharSet.Auto makes the string-taking functions bind to their
 * wide-character forms on current Windows.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using LansaRel.Win32.Winbase;

namespace LansaRel.Win32.User
{
	/// <summary>
	/// user32 functions.
	/// </summary>
	public class API
	{
		/// <summary>
		/// Negative indexes select the style words of the window itself, not its extra window
		/// bytes, in GetWindowLong and SetWindowLong.
		/// </summary>
		public const int GWL_STYLE = -16;
		public const int GWL_EXSTYLE = -20;
		public const int WS_EX_CONTROLPARENT = (int)WS_EX.CONTROLPARENT;
		/// <summary>
		/// Progress bar style bit; the bar must carry it before PBM_SETMARQUEE has a visible
		/// effect.
		/// </summary>
		public const int PBS_MARQUEE = 0x08;
		/// <summary>
		/// PBM.SETMARQUEE is 0x0400 + 10, that is 0x040A.
		/// </summary>
		public const int PBM_SETMARQUEE = PBM.SETMARQUEE;
		public const int LVM_SETIMAGELIST = (int)LVM.SETIMAGELIST;

		/// <summary>
		/// Return true to keep EnumWindows going, false to stop it early.
		/// </summary>
		public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

		/// <summary>
		/// The 32-bit value with low in the low word and high in the high word.
		/// </summary>
		public static int MAKELONG(int low, int high)
		{
			// Low is masked to 16 bits and high is shifted up, so MAKELONG(5, 2) is 0x00020005 and
			// MAKELONG(-1, 1) is 0x0001FFFF; bits of high above 16 are shifted out.
			return (high << 16) | (low & 0xFFFF);
		}

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, int lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, TVM Msg, int wParam, ref TVITEM lParam);

		/// <summary>
		/// lpdwResult is a pointer to the result slot, or IntPtr.Zero when the result is not
		/// needed.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SendMessageTimeout(IntPtr hWnd, uint Msg, int wParam, int lParam, int fuFlags, int uTimeout, IntPtr lpdwResult);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// A packed DDE lParam is released with FreeDDElParam once the receiver has unpacked it.
		/// </summary>
		[DllImport("user32")]
		public static extern IntPtr PackDDElParam(int msg, IntPtr uiLo, IntPtr uiHi);

		[DllImport("user32")]
		public static extern bool UnpackDDElParam(int msg, IntPtr lParam, out IntPtr puiLo, out IntPtr puiHi);

		[DllImport("user32")]
		public static extern bool FreeDDElParam(int msg, IntPtr lParam);

		[DllImport("user32")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32")]
		public static extern IntPtr GetActiveWindow();

		[DllImport("user32")]
		public static extern IntPtr SetActiveWindow(IntPtr hWnd);

		[DllImport("user32")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32")]
		public static extern bool ShowWindow(int hWnd, int nCmdShow);

		[DllImport("user32")]
		public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

		[DllImport("user32")]
		public static extern bool GetWindowRect(int hWnd, ref RECT lpRect);

		/// <summary>
		/// Takes the handle as int, like ShowWindow and GetWindowRect; GetWindowLong further down
		/// takes an IntPtr instead.
		/// </summary>
		[DllImport("user32")]
		public static extern int GetWindowLongA(int hWnd, int nIndex);

		[DllImport("user32")]
		public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int MessageBox(IntPtr hWnd, string lpText, string lpCaption, uint uType);

		[DllImport("user32")]
		public static extern int GetSystemMetrics(int nIndex);

		[DllImport("user32")]
		public static extern bool ExitWindowsEx(uint uFlags, int dwReason);

		[DllImport("user32")]
		public static extern bool TranslateMessage(ref MSG lpMsg);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr DispatchMessage(ref MSG lpmsg);

		[DllImport("user32")]
		public static extern IntPtr CreateMenu();

		[DllImport("user32")]
		public static extern IntPtr CreatePopupMenu();

		[DllImport("user32")]
		public static extern bool DestroyMenu(IntPtr hMenu);

		[DllImport("user32")]
		public static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);

		[DllImport("user32")]
		public static extern int GetMenuItemCount(IntPtr hMenu);

		[DllImport("user32")]
		public static extern uint GetMenuItemID(IntPtr hMenu, int nPos);

		/// <summary>
		/// cbSize of the MENUITEMINFO must be set to its marshaled size before the call, and fMask
		/// picks the fields read or written.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern bool GetMenuItemInfo(IntPtr hMenu, uint uItem, bool fByPosition, ref MENUITEMINFO lpmii);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern bool InsertMenuItem(IntPtr hMenu, int uItem, bool fByPosition, ref MENUITEMINFO lpmii);

		/// <summary>
		/// With TPM_RETURNCMD in uFlags the chosen command ID comes back as the result; otherwise
		/// it is sent to hWnd.
		/// </summary>
		[DllImport("user32")]
		public static extern int TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hWnd, IntPtr prcRect);

		/// <summary>
		/// The copy is a separate icon that the caller frees with DestroyIcon.
		/// </summary>
		[DllImport("user32")]
		public static extern IntPtr CopyIcon(IntPtr hIcon);

		[DllImport("user32")]
		public static extern bool DrawIconEx(IntPtr hdc, int xLeft, int yTop, IntPtr hIcon, int cxWidth, int cyWidth, int istepIfAniCur, IntPtr hbrFlickerFreeDraw, int diFlags);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int DrawText(IntPtr hdc, string lpString, int nCount, ref RECT lpRect, uint uFormat);

		/// <summary>
		/// The StringBuilder overload lets DT_MODIFYSTRING write the changed text back.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int DrawText(IntPtr hdc, StringBuilder lpString, int nCount, ref RECT lpRect, uint uFormat);

		[DllImport("user32")]
		public static extern int FillRect(IntPtr hDC, ref RECT lprc, IntPtr hbr);
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32")]
		public static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

		/// <summary>
		/// Each DC from GetDC is given back with ReleaseDC on the same window.
		/// </summary>
		[DllImport("user32")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Same entry point as the uint overloads, taking the typed DT flags.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int DrawText(IntPtr hdc, string lpString, int nCount, ref RECT lpRect, DT uFormat);

		[DllImport("user32")]
		public static extern int GetScrollPos(IntPtr hWnd, int nBar);

		[DllImport("user32")]
		public static extern int SetWindowLongA(int hWnd, int nIndex, int dwNewLong);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// lpBitmapName as IntPtr lets a numeric resource ID be passed in place of a name.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern IntPtr LoadBitmap(IntPtr hInstance, IntPtr lpBitmapName);

		[DllImport("user32")]
		public static extern int GetSysColor(int nIndex);

		/// <summary>
		/// The same format name yields the same ID in every process of the session.
		/// </summary>
		[DllImport("user32", CharSet = CharSet.Auto)]
		public static extern UInt32 RegisterClipboardFormat(string lpszFormat);

		/// <summary>
		/// A negative result means the key is down; the low bit reports a toggle key's state.
		/// </summary>
		[DllImport("user32")]
		public static extern short GetKeyState(int nVirtKey);
	}

	/// <summary>
	/// DrawText format flags.
	/// </summary>
	[Flags]
	public enum DT : uint
	{
		SINGLELINE = 0x00000020,
		/// <summary>
		/// Measures the text and stretches the rectangle to fit without drawing; with SINGLELINE
		/// only the width grows.
		/// </summary>
		CALCRECT = 0x00000400
	}

	/// <summary>
	/// A header control item.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HDITEM
	{
		/// <summary>
		/// Bits that say which of the following fields the header control reads or fills.
		/// </summary>
		public int mask;
		public int cxy;
		public IntPtr pszText;
		public IntPtr hbm;
		/// <summary>
		/// Size of the buffer pszText points to, used when reading an item's text.
		/// </summary>
		public int cchTextMax;
		public int fmt;
		public IntPtr lParam;
		public int iImage;
		public int iOrder;
		public int type;
		public IntPtr pvFilter;
	}
}
