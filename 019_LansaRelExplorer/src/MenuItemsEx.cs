using System;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// A Windows Forms menu item that carries the command ID of the context menu item it shows.
	/// </summary>
	public class MenuItemEx : System.Windows.Forms.MenuItem
	{
		public int ID;

		public MenuItemEx(int id, string text) : base(text)
		{
			ID = id;
		}
	}

	/// <summary>
	/// Makes the Windows Forms items of a context menu (QueryContextMenu with the Windows Forms
	/// flag) and connects them to the context menu's handlers.
	/// </summary>
	public class MenuItemsEx
	{
		private EventHandler onClick;
		private MeasureItemEventHandler onMeasureItem;
		private DrawItemEventHandler onDrawItem;
		private EventHandler onPopup;

		public MenuItemsEx(EventHandler onClick, MeasureItemEventHandler onMeasureItem, DrawItemEventHandler onDrawItem, EventHandler onPopup)
		{
			this.onClick = onClick;
			this.onMeasureItem = onMeasureItem;
			this.onDrawItem = onDrawItem;
			this.onPopup = onPopup;
		}

		/// <summary>
		/// A popup item gets the popup handler (its children are filled when it opens), any other
		/// item the click handler; an owner-drawn item is measured and drawn by the context menu.
		/// </summary>
		public MenuItemEx GetMenuItemEx(int id, string text, bool ownerDraw, bool popup)
		{
			MenuItemEx item = new MenuItemEx(id, text);
			item.OwnerDraw = ownerDraw;
			if (ownerDraw)
			{
				item.MeasureItem += onMeasureItem;
				item.DrawItem += onDrawItem;
			}
			if (popup)
				item.Popup += onPopup;
			else
				item.Click += onClick;
			return item;
		}
	}
}
