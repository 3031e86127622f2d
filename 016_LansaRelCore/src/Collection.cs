using System;
using System.Collections;

namespace LansaRel.Core
{
	/// <summary>
	/// Base of the typed collections: holds the items, counts, copies and enumerates them.
	/// </summary>
	public abstract class Collection : ICollection
	{
		protected ArrayList items = new ArrayList();

		public int Count
		{
			get { return items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return items.SyncRoot; }
		}
	}
}
