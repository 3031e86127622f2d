/*
 * List of history records looked up by their Index property rather than by list position.
 */
using System;

namespace LansaRel.Record
{
	public class HistoryItemCollection : Collection
	{
		internal HistoryItemCollection()
		{
		}

		new public HistoryItem this[int index]
		{
			get
			{
				// Linear scan that returns null when no item has that Index.
				foreach (HistoryItem item in items)
				{
					if (item.Index == index)
					{
						return item;
					}
				}
				return null;
			}
		}

		internal int Add(HistoryItem item)
		{
			return items.Add(item);
		}

		internal int Add(string source, string category, string user, DateTime date, string type, 
			string description, bool success)
		{
			// The count before insertion is used as Index, so items added this way get 0, 1, 2 and
			// so on.
			return Add(new HistoryItem(source, category, user, date, type, 
			description, success) { Index = items.Count });
		}

		new internal void Clear()
		{
			items.Clear();
		}
	}
}
