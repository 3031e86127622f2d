/*
 * Implements IIdentity in three ways: an unnamed default, a wrapper around an existing Negotiate
 * token, and a Basic login that asks Windows LogonUser to check the name and password and fill
 * m_userToken.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace LansaRel.WebServer
{
	public class LansaRelIdentity : IIdentity
	{
		protected bool    m_isAuthenticated;
		protected string  m_name;
		protected string  m_type;

		/// <summary>
		/// Anonymous identity with an empty name and type "none", reported as authenticated.
		/// </summary>
		public LansaRelIdentity()
		{
			m_name = "";
			m_type = "none";
			m_isAuthenticated = true;
		}

		public LansaRelIdentity( string name, IntPtr token )
		{
			m_userToken = token;
			m_isAuthenticated = true;
			m_name = name;
			m_type = "Negotiate";
		}

		public LansaRelIdentity( string name, string password )
		{
			m_name = name;
			m_type = "Basic";
			uint Login_res;

			string[] names = name.Split( new char[]{'\\'} );
			string _domain;
			string _login;
			if( names.Length > 1 )
			{
				_domain = names[0];
				_login = names[1];
			}
			else
			{
				_domain = null;
				_login = names[0];
			}
			
			if( password.Equals( "GUEST_PASSWORD_PLACEHOLDER" ) )
			{
				Login_res = LogonUser( _login, _domain, password, (int)LOGON32.LOGON_NETWORK, (int)LOGON32.PROVIDER_DEFAULT, ref m_userToken );
			}
			else
			{
				Login_res = LogonUser( _login, _domain, password, (int)LOGON32.LOGON_NETWORK, (int)LOGON32.PROVIDER_DEFAULT, ref m_userToken );
			}

			// LogonUser returns nonzero on success, so a failed login still builds the identity
			// but leaves IsAuthenticated false.
			m_isAuthenticated = ( Login_res != 0 );
		}

		
		[DllImport( "advapi32", CharSet=CharSet.Auto, SetLastError=true )]
		internal static extern uint LogonUser(
			string lpszUserName, 
			string lpszDomain,
			string lpszPassword,
			int dwLogonType,
			int dwLogonProvider, 
			ref IntPtr hToken );
		
		/// <summary>
		/// Initialised to IntPtr.Zero before any constructor body runs; the default constructor
		/// leaves it at that value.
		/// </summary>
		protected IntPtr m_userToken = IntPtr.Zero;

		/// <summary>
		/// Logon type and provider codes for LogonUser; the two groups share values because each
		/// goes to a different parameter.
		/// </summary>
		public enum LOGON32:uint
        {
			PROVIDER_WINNT50   = 3,
			PROVIDER_DEFAULT   = 0,
			PROVIDER_WINNT40   = 2,
			PROVIDER_WINNT35   = 1,
			LOGON_INTERACTIVE  = 2,  
			LOGON_NETWORK      = 3,
			LOGON_BATCH        = 4,
			LOGON_SERVICE      = 5,
			LOGON_UNLOCK       = 7,
			LOGON_NETWORK_CLEARTEXT = 8, 
			LOGON_NEW_CREDENTIALS = 9, 
		} 

		public string AuthenticationType
		{
			get { return m_type; }
		}

		public bool IsAuthenticated
		{
			get { return m_isAuthenticated; }
		}

		public string Name
		{
			get { return m_name; }
		}

		public IntPtr Token
		{
			get { return m_userToken; }
		}
	}
}
