/*
 * Base for collections that report changes: each internal method sets changed, then raises its
 * event only when a handler is attached.
 */
namespace LansaRel.Record
{
	public class Updateable
	{
		#region public definitions

		public delegate void ItemAddEventHandler (object item);
		public delegate void ItemChangeEventHandler(object item, BaseEntry.eCategory category, object oldValue);
		public delegate void ItemRemoveEventHandler(object item);
		public event ItemAddEventHandler ItemAdded;
		public event ItemRemoveEventHandler ItemRemoved;
		public event ItemChangeEventHandler ItemChanged;
		
		#endregion

		#region internal variables

		internal bool changed;															// Indicate a change at the object.
		#endregion
		
		#region -internal methods

		internal void ItemAddBase(object item)
		{
			changed = true;
			if (ItemAdded != null) ItemAdded(item);
		}

		internal void ItemRemoveBase(object item)
		{
			changed = true;
			if (ItemRemoved != null) ItemRemoved(item);
		}

		/// <summary>
		/// FactCollection forwards each contained Fact's ItemChanged here, so a subscriber to the
		/// collection also sees changes made to its entries.
		/// </summary>
		internal void ItemChangeBase(object item, BaseEntry.eCategory category, object oldValue)
		{
			changed = true;
			if (ItemChanged != null) ItemChanged(item, category, oldValue);
		}
		
		#endregion

		#region public methods

		public Updateable(){}

		#endregion
	}
}
