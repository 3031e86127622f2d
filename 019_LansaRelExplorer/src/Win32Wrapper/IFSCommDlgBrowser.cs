using System.Windows.Forms;

using LansaRel.Win32;

namespace LansaRel.Explorer.Win32Wrapper
{
/*
IShellBrowser defines a Windows Explorer window's browsing methods. Its 
methods can be called to browse to another folder, insert items into an 
Explorer window's view menu or toolbar and control the browser apperance
*/
	public interface IFSCommDlgBrowser: LansaRel.Win32.Shell.ICommDlgBrowser, LansaRel.Win32.Shell.IShellBrowser, LansaRel.Win32.Shell.IOleWindow
	{
	/*
	Return the S_ok if the list view owner need this special view stype for custom drawing etc.
	*/
		uint IncludeListViewStyle(
			int style);

	/*
	Return the E_failed if provider set need custom menu item, provider responsbile for
	their own menu command
	*/
		uint IncludeMenuItem(int menuItemID);	
	}
}
