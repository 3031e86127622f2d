/*
 * Wraps a LansaRelIdentity built from the same constructor arguments; IsInRole always returns
 * false, so the principal belongs to no role.
 */
using System;
using System.Security.Principal;

namespace LansaRel.WebServer
{
	public class LansaRelPrincipal : IPrincipal
	{
		/// <summary>
		/// Every constructor sets this field, so Identity is never null.
		/// </summary>
		private LansaRelIdentity _fidentity = null;

		public LansaRelPrincipal()
		{
			_fidentity = new LansaRelIdentity();
		}

		public LansaRelPrincipal( string name, IntPtr Token )
		{
			_fidentity = new LansaRelIdentity( name, Token );
		}
		
		public LansaRelPrincipal( string user_name, string password )
		{
			_fidentity = new LansaRelIdentity( user_name, password );
		}


        public IIdentity Identity
        {
			get { return _fidentity; }
        }

        public bool IsInRole(string role)
        {
			return false;
        }
    }
}
