using System;

namespace LansaRel.Record
{
	/// <summary>
	/// A Disposal data object. This object can store and control a Fact's disposal parameters
	/// </summary>
	public class DisposalData
	{
		#region definitions

		/// <summary>
		/// Describe the date offset type.
		/// </summary>
		public enum eOffsetType
		{
			/// <summary>
			/// The offset is in days...
			/// </summary>
			Day,
			/// <summary>
			/// The offset is in months...
			/// </summary>
			Month,
			/// <summary>
			/// The offset is in years...
			/// </summary>
			Year,
			
		}
		/// <summary>
		/// Describe the base date type.
		/// </summary>
		public enum eBaseDate
		{
			/// <summary>
			/// The is based on the file's creation date.
			/// </summary>
			Creation,
			/// <summary>
			/// The date is based on the file's last modification.
			/// </summary>
			Modified,
			/// <summary>
			/// The date is based on the specified date...
			/// </summary>
			Specified,
		}

		#endregion

		#region internal varables

		/// <summary>
		/// Counted in units of offsetType from the date picked by baseDate.
		/// </summary>
		internal int				offset;					// the offset from the base date.
		internal eOffsetType		offsetType;				// the offset type
		internal eBaseDate			baseDate;				// the base date type.
		/// <summary>
		/// Only stored and compared here; no notification is raised by this class.
		/// </summary>
		internal bool				disposalManager;		// defined if a DM needs to be notified...
		internal DateTime			date;					// the disposal date itself.
		/// <summary>
		/// Set by every property setter when the value actually differs; never cleared in this
		/// class.
		/// </summary>
		internal bool				changed;
		#endregion

		#region ctor
		/// <summary>
		/// No user-outise constructor!
		/// </summary>
		internal DisposalData()
		{
			// Defaults to six months from construction, with offset and unit matching that (6,
			// Month) and the base set to Creation.
			date		= DateTime.Now.AddMonths(6);
			offset		= 6;
			offsetType	= eOffsetType.Month;
			baseDate	= eBaseDate.Creation;
		}
		#endregion

		#region public properties

		/// <summary>
		/// The amount to be added to the base date.
		/// </summary>
		public int Offset
		{
			get {return offset;}
			// Assigning the same value leaves changed untouched; the same pattern applies to each
			// setter below.
			set {if (offset != value) changed = true; offset = value;}
		}

		/// <summary>
		/// Type of the offset, day/month/year.
		/// </summary>
		public eOffsetType OffsetType
		{
			get {return offsetType;}
			set {if (offsetType != value) changed = true; offsetType = value;}
		}

		/// <summary>
		/// Determines what is the base date value (the creation date/last modified date/other date.
		/// </summary>
		public eBaseDate BaseDate
		{
			get {return baseDate;}
			set {if (baseDate != value) changed = true; baseDate = value;}
		}

		/// <summary>
		/// if equal to true... a Disposal Manager should be notified
		/// </summary>
		public bool DisposalManager
		{
			get {return disposalManager;}
			set {if (disposalManager != value) changed = true; disposalManager = value;}
		}

		/// <summary>
		/// The disposal date itself. (only valid if the BaseDate == eBaseDate.Specified
		/// </summary>
		public DateTime Date
		{
			get {return date;}
			set {if (date != value) changed = true; date = value;}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Sets all the disposal parameters.
		/// </summary>
		/// <param name="offset">Number from the base date.</param>
		/// <param name="offsetType">Unit type.</param>
		/// <param name="baseDate">Base date determination.</param>
		public DisposalData Set(int offset, eOffsetType offsetType, eBaseDate baseDate)
		{
			if (baseDate==eBaseDate.Specified) 
			{
				// Throws before any field is touched, so a rejected call changes nothing.
				throw new LansaRelRecordException("Cannot set to Specified via this method",null);
			}
			this.Offset		= offset;
			this.OffsetType	= offsetType;
			this.BaseDate	= baseDate;
			return this;
		}
		
		/// <summary>
		/// Sets the disposal date (and also sets the BaseDate to be eBaseDate.Specified.
		/// </summary>
		/// <param name="date"></param>
		public DisposalData Set (DateTime date)
		{
			// BaseDate is switched first; both assignments go through the setters so changed is
			// raised.
			this.BaseDate	= eBaseDate.Specified;
			this.Date		= date;
			return this;
		}
		
		/// <summary>
		/// Copies another disposal data object.
		/// </summary>
		/// <param name="disposal">object to copy from.</param>
		public DisposalData Set(DisposalData disposal)
		{
			this.DisposalManager	= disposal.disposalManager;
			this.BaseDate			= disposal.baseDate;
			this.Date				= disposal.date;
			this.Offset				= disposal.offset;
			this.OffsetType			= disposal.offsetType;

			return this;
		}

		/// <summary>
		/// A null argument or one of another type makes this throw instead of returning false.
		/// </summary>
		public override bool Equals(object obj)
		{
			DisposalData dd = (DisposalData)obj;
			if (disposalManager	!=	dd.disposalManager	) return false;
			if (baseDate		!=	dd.baseDate		)		return false;
			if (offset			!=	dd.offset		)		return	false;
			if (date			!=	dd.date			)		return false;
			if (offsetType		!=	dd.offsetType	)		return false;
			return true;
		}

		/// <summary>
		/// Uses reference hashing, so two objects that are Equal can still hash differently.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		#endregion
	}
}
