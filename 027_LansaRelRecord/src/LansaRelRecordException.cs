/*
 * Library exception that logs itself on creation unless its inner exception is one too, so
 * rewrapping logs only once.
 */
using System;

namespace LansaRel.Record
{
	public class LansaRelRecordException : Exception
	{
		internal LansaRelRecordException(string msg, Exception innerException)
			: base(msg, innerException)
		{
			if (!(innerException is LansaRelRecordException))
			{
				Log.MakeLog(this);
			}
		}
	}
}
