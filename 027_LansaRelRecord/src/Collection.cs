/*
 * Holds entries in a protected ArrayList and inherits the add, remove and change events and the
 * changed flag from Updateable, so derived collections store items in items and raise
 * notifications through the inherited methods. Enumeration walks items directly.
 */
using System;
using System.Collections;
using System.Security.Principal;

namespace LansaRel.Record
{
	public class Collection	:	Updateable, IList 	
	{
		#region protected vars

		/// <summary>
		/// Shared with derived collections, which add, remove and look up entries here.
		/// </summary>
		protected ArrayList items;					// internal storage.

		#endregion

		#region public methods

		public Collection()
		{
			items = new ArrayList();
		}

		public Collection(int capacity)
		{
			items = new ArrayList(capacity);
		}
		#endregion
		
		#region implemntation of IEnumerable
		/// <summary>
		/// Enumerates the live list, so changing items during a foreach over the collection makes
		/// the ArrayList enumerator throw.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
		#endregion

		#region implemntation of ICollection

		#region not supported yet...
		/// <summary>
		/// The ICollection and IList members are implemented explicitly, so they are reached only
		/// through an interface reference.
		/// </summary>
		bool ICollection.IsSynchronized 
		{
			get { return true; }
		}
		object ICollection.SyncRoot 
		{
			get { return null; }
		}
		void ICollection.CopyTo(Array array, int index)
		{
		}
		#endregion
		#endregion

		#region implemntation of IList
		
		#region "not supported yet..."
		bool IList.IsFixedSize 
		{
			get { return true; }
		}
		bool IList.IsReadOnly 
		{
			get { return true; }
		}
		object IList.this	[int index] 
		{
			get 
			{
				return null;
			}
			set 
			{
			}
		}

		int IList.Add(object value)
		{
			return (0);
		}
		void IList.Clear()
		{
		}
		bool IList.Contains(object value)
		{
			return (true);
		}
		int IList.IndexOf(object value)
		{
			return (0);
		}
		void IList.Insert(int index, object value)
		{
		}
		void IList.Remove(object value)
		{
		}
		void IList.RemoveAt(int index)
		{
		}


		#endregion
		#endregion
		
		#region public properties

		/// <summary>
		/// The amount of record items in the collection.
		/// </summary>
		public int Count 
		{
			get { return items.Count; }
		}
		#endregion
	}
}
