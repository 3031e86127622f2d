/*
 * Holds the Info items, found by position or by case-insensitive name, and keeps names unique. Add
 * subscribes the collection to each item's ItemChanged so edits reach ItemChangeBase. Adding and
 * removing are reported to ItemAddBase and ItemRemoveBase.
 */
using System;

namespace LansaRel.Record
{
	public class InfoCollection : Collection
	{
		#region Constructors & Destructors____________________________
		internal InfoCollection()
		{
		}
		#endregion

		#region Properties____________________________________________
		new public Info this[int index]
		{
			get
			{
				// An index past the end returns null instead of throwing.
				if(index > items.Count -1)
				{
					return null;
				}
				Info info = (Info)items[index];
				return info;
			}
		}

		public Info this[string name]
		{
			get
			{
				foreach(Info info in items)
				{
					// Case-insensitive, so "Tape1" and "TAPE1" name the same item.
					if(string.Compare(name, info.name, true) == 0)
					{
						return info;
					}
				}
				return null;
			}
		}
		#endregion

		#region Public methods________________________________________
		public int Add(string name, string description, string location, Info.eInfoType type, 
			DisposalData disposal, bool isDisposalInherited)
		{
			Info newInfo = new Info(name, description, location, type, disposal, isDisposalInherited);

			newInfo.modifiedDate = DateTime.Now;
			newInfo.creationDate = DateTime.Now;

			return Add(newInfo);
		}

		internal int Add(string name, string description, string location, Info.eInfoType type, 
			DisposalData disposal, Info.eInfoCategory category, DateTime creationDate, 
			DateTime modifiedDate, bool isDisposalInherited)
		{
			Info newInfo = new Info(name, description, location, type, disposal, category, isDisposalInherited);

			// Restores the given dates in place of the current time set by the constructor.
			newInfo.modifiedDate = modifiedDate;
			newInfo.creationDate = creationDate;
			return Add(newInfo);
		}

		public int Add(Info info)
		{
			//this is to check if the name is not duplicated
			if(this[info.name] != null)
			{
				throw new LansaRelRecordException(RC.Messages.DuplicateInfo, null);
			}

			// Removing the handler first means re-adding an Info that already had it leaves it
			// attached only once.
			info.ItemChanged -= new BaseEntry.ItemChangeEventHandler(info_ItemChanged);
			info.ItemChanged += new BaseEntry.ItemChangeEventHandler(info_ItemChanged);

			int result = items.Add(info);

			ItemAddBase(info);

			return result;
		}

		public void Remove(string name)
		{
			Info info = this[name];
			if(info == null)
			{
				throw new LansaRelRecordException(RC.Messages.ItemNotFound, null);
			}

			// Reported to the base before the item leaves the list.
			ItemRemoveBase(info);

			items.Remove(info);
		}
		#endregion

		#region Internal methods______________________________________
		private void info_ItemChanged(object item, BaseEntry.eCategory category, object oldValue)
		{
			ItemChangeBase(item, category, oldValue);
		}
		#endregion
	}
}
