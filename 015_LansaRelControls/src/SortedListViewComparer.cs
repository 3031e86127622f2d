using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// Compares two rows of a SortedListView by the text of one column, read as the column's
	/// format. Text that does not read as a number or date sorts first.
	/// </summary>
	public class SortedListViewComparer : IComparer
	{
		private int column;
		private SortedListViewFormatType format;
		private SortOrder order;

		public SortedListViewComparer(int column, SortedListViewFormatType format, SortOrder order)
		{
			UpdateSortedComparer(column, format, order);
		}

		public void UpdateSortedComparer(int column, SortedListViewFormatType format, SortOrder order)
		{
			this.column = column;
			this.format = format;
			this.order = order;
		}

		public int Compare(object x, object y)
		{
			string a = CellText((ListViewItem)x), b = CellText((ListViewItem)y);
			int result;
			switch (format)
			{
				case SortedListViewFormatType.Numeric:
					result = ToNumber(a).CompareTo(ToNumber(b));
					break;
				case SortedListViewFormatType.Date:
					result = ToDate(a).CompareTo(ToDate(b));
					break;
				case SortedListViewFormatType.Custom:
					result = System.Collections.Comparer.Default.Compare(SortValue((ListViewItem)x), SortValue((ListViewItem)y));
					break;
				default:
					result = String.Compare(a, b, true, CultureInfo.CurrentCulture);
					break;
			}
			return order == SortOrder.Descending ? -result : result;
		}

		private string CellText(ListViewItem item)
		{
			return column < item.SubItems.Count ? item.SubItems[column].Text : "";
		}

		/// <summary>
		/// The cell's own sort value; a plain cell sorts by its text.
		/// </summary>
		private object SortValue(ListViewItem item)
		{
			if (column >= item.SubItems.Count)
				return null;
			ListViewSubItemEx cell = item.SubItems[column] as ListViewSubItemEx;
			return cell != null ? cell.SortValue : item.SubItems[column].Text;
		}

		/// <summary>
		/// Reads the first number in the text, so "1,024 KB" gives 1024.
		/// </summary>
		private static double ToNumber(string text)
		{
			double value;
			Match m = Regex.Match(text, @"-?[\d" + Regex.Escape(NumberFormatInfo.CurrentInfo.NumberGroupSeparator + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) + "]+");
			return m.Success && Double.TryParse(m.Value, NumberStyles.Number, CultureInfo.CurrentCulture, out value) ? value : Double.MinValue;
		}

		private static DateTime ToDate(string text)
		{
			DateTime value;
			return DateTime.TryParse(text, out value) ? value : DateTime.MinValue;
		}
	}
}
