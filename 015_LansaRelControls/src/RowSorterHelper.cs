namespace LansaRel.Controls
{
	/// <summary>
	/// The sort format of one column of a SortedListView.
	/// </summary>
	public class RowSorterHelper
	{
		private int column;
		private SortedListViewFormatType format;

		public RowSorterHelper(int column, SortedListViewFormatType format)
		{
			this.column = column;
			this.format = format;
		}

		public int Column
		{
			get { return column; }
		}

		public SortedListViewFormatType Format
		{
			get { return format; }
		}
	}
}
