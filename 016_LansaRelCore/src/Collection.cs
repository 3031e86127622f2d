using System;
using System.Collections;

namespace LansaRel.Core
{
	/// <summary>
	/// Base of the typed collections: holds the items, counts and enumerates them.
	/// </summary>
	public abstract class Collection : IEnumerable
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
	}
}
