/*
 * Wraps a column value with a type tag so result-pane rows can be sorted with Compare and shown
 * with ToString. Long values hold sizes or file times, where -1 means no value and displays as
 * empty.
 */
using LansaRel.Win32.Shell;
using System;
using System.Text;

namespace LansaRel.Admin
{
	internal class OriginalType
	{
		private MyTypes Type;
		public Object Value;

		public OriginalType(MyTypes Type, Object Value)
		{
			this.Type = Type;
			this.Value = Value;
		}	//Constructor

		/// <summary>
		/// Dispatches on the other value's type. Two -1 values return -2 rather than 0, and for
		/// size and date types -1 otherwise sorts lowest. LongDateForTime compares only the time of
		/// day, so 08:00 Friday sorts before 09:00 Monday. A failed cast falls through to string
		/// comparison.
		/// </summary>
		public int Compare(OriginalType X)
		{
			try 
			{
				switch (X.Type)
				{
					case MyTypes.LongSize:
					case MyTypes.LongDate:
					case MyTypes.LongDateForDate:
					{
						if (((long)this.Value==-1) && ((long)X.Value == -1))
							return -2;
						
						if ((long)this.Value > (long)X.Value)
							return 1;

						if ((long)this.Value < (long)X.Value)
							return -1;
						
						return 0;
					}
					
					case MyTypes.LongDateForTime:
					{
						if (((long)this.Value==-1) && ((long)X.Value == -1))
							return -2;

						if ((long)this.Value == -1)
							return -1;

						if ((long)X.Value == -1)
							return 1;

						DateTime X1 = DateTime.FromFileTime((long)Value);
						DateTime X2 = DateTime.FromFileTime((long)X.Value);
						TimeSpan T1 = X1.TimeOfDay;
						TimeSpan T2 = X2.TimeOfDay;
						if (T1 > T2)
							return 1;

						if (T1 < T2)
							return -1;

						return 0;
					}
				}
			}
			catch
			{
			}

			return String.Compare((string)this.Value, (string)X.Value);
		}


		/// <summary>
		/// A non-long value makes this cast throw, which is ignored. Formatting errors fall back to
		/// the default object text.
		/// </summary>
		public override String ToString()
		{
			try 
			{
				if ((long)this.Value==-1)
					return "";
			}
			catch
			{
			}
			
			if (null == this.Value)
				return "";

			try
			{
				StringBuilder buf;
				switch (Type)
				{
					case MyTypes.LongSize:
					{
						buf = new StringBuilder(64);
						API.StrFormatKBSize((long)this.Value, buf, 64);
						return buf.ToString();
					}

					case MyTypes.LongDate:
					{
						// FromFileTime converts to local time.
						DateTime dt = DateTime.FromFileTime((long)this.Value);
						return dt.ToString();
					}

					case MyTypes.LongDateForDate:
					{
						DateTime dt = DateTime.FromFileTime((long)this.Value);
						return dt.ToShortDateString();
					}

					case MyTypes.LongDateForTime:
					{
						return DateTime.FromFileTime((long)this.Value).ToLongTimeString();
					}

					case MyTypes.Version:
					{
						return LansaRel.Core.Version.Trim((string)this.Value);
					}

					default:
					{
						return Value.ToString();
					}
				}//switch
			}
			catch
			{
				return base.ToString();
			}
		}
	}
}
