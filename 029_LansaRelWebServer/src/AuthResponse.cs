/*
 * Base for parsed client credentials: a subclass constructor fills responseInfo, the raw header
 * text and the flags, and Principal then turns them into a LansaRelPrincipal.
 */
using System;
using System.Collections.Specialized;

namespace LansaRel.WebServer
{
	public abstract class AuthResponse
	{
		protected bool isStale = false;
		protected ListDictionary responseInfo;
		protected string _Token;
		protected IntPtr _ClientToken = IntPtr.Zero;

		protected bool _continueProcessing = false;

		protected string _rawString;

		protected AuthResponse()
		{}

		public abstract LansaRelPrincipal Principal();

		/// <summary>
		/// Returns null when the key is absent, as ListDictionary does; a subclass must create
		/// responseInfo before this is read.
		/// </summary>
		public string this[string key]
		{
			get
			{
				return (string)responseInfo[key];
			}			
		}

		public bool IsStale
		{
			get { return isStale; }
		}

		public string Token
		{
			get { return _Token; }
		}

		public string RawString
		{
			get { return _rawString; }
		}

		public bool ContinueProcessing
		{
			get { return _continueProcessing; }
		}
	}
}
