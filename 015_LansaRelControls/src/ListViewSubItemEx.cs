using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// A list view cell with a sort value of its own, which a SortedListView column of format
	/// Custom sorts on instead of the shown text (for example a date shown as text, sorted by
	/// ticks).
	/// </summary>
	public class ListViewSubItemEx : ListViewItem.ListViewSubItem
	{
		private object sortValue;

		public ListViewSubItemEx(string text, object sortValue)
		{
			this.Text = text;
			this.sortValue = sortValue;
		}

		public object SortValue
		{
			get { return sortValue; }
		}
	}
}
