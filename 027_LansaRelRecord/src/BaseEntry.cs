using System;

namespace LansaRel.Record
{
	/// <summary>
	/// BaseEntry is a base class from which all entry classes are derived. 
	/// </summary>
	public class BaseEntry
	{
		#region public definitions

		/// <summary>
		/// Values line up with the first members of eFactCategory and eFileFactCategory, so those
		/// are cast into this type and back when raised.
		/// </summary>
		public enum eCategory
		{
			None =0,
			Add				,//= 1
			Rename			,//= 2
			Description		,//= 3, the members from Description on line up with Info.eInfoCategory
			Location		,//= 4
			Type			,//= 5
			IsDisposalInherited,//= 6
			Value			,
			Information		,
		}


		/// <summary>
		/// oldValue holds whatever the raiser passes: the old path on a rename, the new stream on a
		/// content change, the statement on a statement event.
		/// </summary>
		public delegate void ItemChangeEventHandler (object item, eCategory category, object oldValue);
		public event ItemChangeEventHandler ItemChanged;

		#endregion

		#region internal vars

		internal string						id;//The records id
		internal string						oldId;
		internal DateTime					modifiedDate;
		internal DateTime					creationDate;
		internal bool						changed;

		#endregion	
		
		#region publick read-only properties

		/// <summary>
		/// Get the unique(!) ID for this record.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Get the creation date.
		/// </summary>
		public DateTime CreationDate
		{
			get {return creationDate;}
		}

		/// <summary>
		/// Get the last modified date.
		/// </summary>
		public DateTime ModifiedDate
		{
			get {return modifiedDate;}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Starts with an empty id; both dates take the construction time.
		/// </summary>
		public BaseEntry()
		{
			id = ""; 
			modifiedDate = DateTime.Now;
			creationDate = DateTime.Now;
		}

		/// <summary>
		/// Marks the entry changed even when nobody is subscribed to ItemChanged.
		/// </summary>
		internal void	ChangeItem		(object item, eCategory category, object oldValue)
		{
			changed = true;
			if (ItemChanged != null) 
			{
				ItemChanged(item, category, oldValue);
			}
		}

		#endregion		
	}
}
