using System;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// Listens to the header control of a SortedListView: passes mouse moves on to the list,
	/// shows the list's header context menu, and redraws the sort arrow after a divider
	/// double-click has sized a column back.
	/// </summary>
	public class SortedListViewHeaderHook : NativeWindow
	{
		private const int WM_CONTEXTMENU = 0x007B;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDBLCLK = 0x0203;

		private SortedListView listView;
		private ContextMenu contextMenu;

		public SortedListViewHeaderHook(SortedListView listView, ContextMenu contextMenu, IntPtr hHeader)
		{
			this.listView = listView;
			this.contextMenu = contextMenu;
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_CONTEXTMENU:
					// The list's own HeaderContextMenu may have been set after the hook was made.
					contextMenu = listView.HeaderContextMenu;
					if (contextMenu != null)
					{
						contextMenu.Show(listView, listView.PointToClient(Control.MousePosition));
						return;
					}
					break;
				case WM_MOUSEMOVE:
					listView.DoHeaderMouseMove();
					break;
			}

			base.WndProc(ref m);

			if (m.Msg == WM_LBUTTONDBLCLK && listView.Comparer != null)
				listView.UpdateSortColumn();
		}
	}
}
