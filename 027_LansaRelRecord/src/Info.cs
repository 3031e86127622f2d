/*
 * Describes one item of type paper, video, audio or tape by name, description and location, plus
 * its disposal settings. The name is kept in the base id and the name it was created with in
 * oldId. Each setter, when the value really changes, passes the old value to ChangeItem and
 * records the kind of change in category. A pending Add is never replaced by a later edit.
 * CalculateDisposalDate derives the disposal date from the DisposalData rules and either the
 * creation or the modified date.
 */
using System;

namespace LansaRel.Record
{
	public class Info : BaseEntry
	{
		#region Variables_____________________________________________
		internal string name
		{
			get{ return id;}
			set{ id = value;}
		}

		internal string oldName
		{
			get{ return oldId;}
			set{ oldId = value;}
		}

		internal string description;
		internal string location;
		internal eInfoType type;
		internal DisposalData disposal;
		/// <summary>
		/// Only the latest edit is remembered, so editing Location and then Description leaves
		/// Description.
		/// </summary>
		internal eInfoCategory category;
		/// <summary>
		/// When true, CalculateDisposalDate returns DateTime.MinValue instead of computing a date.
		/// </summary>
		internal bool isDisposalInherited;

		public enum eInfoType
		{
			Paper,
			Video,
			Audio,
			Tape
		}

		public enum eInfoCategory
		{
			None,
			Add,
			Rename,
			Description, 
			Location, 
			Type, 
			IsDisposalInherited,
			DisposalDate
		}

		#endregion

		#region Constructors & Destructors____________________________
		/// <summary>
		/// A new Add item with a new DisposalData and disposal inherited; no name is set.
		/// </summary>
		public Info()
		{
			disposal = new DisposalData();
			creationDate = DateTime.Now;
			modifiedDate = DateTime.Now;
			isDisposalInherited = true;
			category = eInfoCategory.Add;
		}

		public Info(string name, string description, string location, eInfoType type, 
			DisposalData disposal,  bool isDisposalInherited)
		{
			// Old and current names start equal; the Name setter changes only the current one.
			this.name = oldName = name;
			this.description = description;
			this.location = location;
			this.type = type;
			this.disposal = disposal;
			this.category = eInfoCategory.Add;
			this.isDisposalInherited = isDisposalInherited;
			this.creationDate = DateTime.Now;
			this.modifiedDate = DateTime.Now;
		}

		internal Info(string name, string description, string location, eInfoType type, 
			DisposalData disposal, eInfoCategory category, bool isDisposalInherited)
		{
			this.name = oldName = name;
			this.description = description;
			this.location = location;
			this.type = type;
			this.disposal = disposal;
			this.category = category;
			this.isDisposalInherited = isDisposalInherited;
			this.creationDate = DateTime.Now;
			this.modifiedDate = DateTime.Now;
		}
		#endregion

		#region Properties____________________________________________
		public string Name
		{
			get{return name;}
			set{
				// The comparison is case-sensitive, unlike the lookup in InfoCollection, so a
				// change of letter case alone still counts as a rename.
				if(name != value)
				{
					object oldValue = name;
					name = value;
					ChangeItem(this, eCategory.Rename, oldValue);

					if(category != eInfoCategory.Add)
					{
						category = eInfoCategory.Rename;
					}
				}
			}
		}

		public string OldName
		{
			get{return oldName;}
		}

		public string Description
		{
			get{return description;}
			set{
				if(description != value)
				{
					object oldValue = description;
					description = value;
					ChangeItem(this, eCategory.Description, oldValue);

					if(category != eInfoCategory.Add)
					{
						category = eInfoCategory.Description;
					}
				}
			}
		}

		public string Location
		{
			get{return location;}
			set{
				if(location != value)
				{
					object oldValue = location;
					location = value;
					ChangeItem(this, eCategory.Location, oldValue);

					if(category != eInfoCategory.Add)
					{
						category = eInfoCategory.Location;
					}
				}
			}
		}

		public eInfoType Type
		{
			get{return type;}
			set{
				if(type != value)
				{
					object oldValue = type;
					type = value;
					ChangeItem(this, eCategory.Type, oldValue);

					if(category != eInfoCategory.Add)
					{
						category = eInfoCategory.Type;
					}
				}
			}
		}

		/// <summary>
		/// There is no setter, so edits made to the DisposalData object do not go through
		/// ChangeItem.
		/// </summary>
		public DisposalData Disposal
		{
			get{return disposal;}
		}

		public bool IsDisposalInherited
		{
			get{return isDisposalInherited;}
			set{
				if(isDisposalInherited != value)
				{
					object oldValue = isDisposalInherited;
					isDisposalInherited = value;
					ChangeItem(this, eCategory.IsDisposalInherited, oldValue);

					if(category != eInfoCategory.Add)
					{
						category = eInfoCategory.IsDisposalInherited;
					}
				}
			}
		}
		#endregion

		#region Public methods________________________________________
		/// <summary>
		/// calculate the dispose date 
		/// </summary>
		/// <returns>The expired date or MinValue if the date is inherited</returns>
		public DateTime CalculateDisposalDate()
		{
			try
			{
				if(isDisposalInherited)
				{
					return DateTime.MinValue;
				}

				// A Specified base date uses the stored date, defaulting it to now when it is
				// MinValue, and this path leaves category untouched.
				if(disposal.baseDate == DisposalData.eBaseDate.Specified)
				{
					if(disposal.date == DateTime.MinValue)
					{
						disposal.date = DateTime.Now;
					}
					return disposal.date = disposal.Date;
				}

				DateTime calculatedDate;
				// Any base date other than Creation counts from the modified date.
				if(disposal.baseDate == DisposalData.eBaseDate.Creation)
				{
					calculatedDate = creationDate;
				}
				else
				{
					calculatedDate = modifiedDate;
				}

				//first to check if we need to add the days,month and year.
				switch(disposal.offsetType)
				{
					case DisposalData.eOffsetType.Day:
						calculatedDate = calculatedDate.AddDays(disposal.offset);
						break;

					case DisposalData.eOffsetType.Month:
						calculatedDate = calculatedDate.AddMonths(disposal.offset);
						break;

					case DisposalData.eOffsetType.Year:
						calculatedDate = calculatedDate.AddYears(disposal.offset);
						break;
				}

				// Only the computed path records DisposalDate as the change; a pending Add is
				// kept.
				if(category != eInfoCategory.Add)
				{
					category = eInfoCategory.DisposalDate;
				}
				return disposal.Date = calculatedDate; 
			}
			catch(Exception e)
			{
				throw new LansaRelRecordException(e.Message, e);
			}
		}
		#endregion
	}
}
