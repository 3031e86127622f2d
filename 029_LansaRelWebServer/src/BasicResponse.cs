/*
 * Decodes a Basic credential header into username and password entries; a missing prefix or bad
 * Base64 leaves the dictionary empty, while any other error is logged and rethrown.
 */
using System;
using System.Text;
using System.Collections.Specialized;

namespace LansaRel.WebServer
{
	public class BasicResponse : AuthResponse
	{
		public BasicResponse( string auth )
		{
			_rawString = auth;
			isStale = false;

			responseInfo = new ListDictionary();

			if( auth == null || auth.Length == 0 )
				return;

			auth = auth.Trim();

			if( auth.Length < 6 || auth.IndexOf( "Basic", 0 ) != 0 )
				return;

			// Skips the five-letter scheme name and the one separator character after it, leaving
			// only the Base64 payload.
			auth = auth.Substring( 6 );

			byte[] bD64;
            
			try
			{
				bD64 = Convert.FromBase64String( auth );
				auth = (new ASCIIEncoding()).GetString( bD64  );
			}
			catch( FormatException )
			{
				return;
			}
            catch(Exception e)
            {
                Log.MakeLog(e);
                throw;
            }


			string[] sTok = auth.Split( new char[]{ ':' } );
			
			// Only decoded text with exactly one colon, such as "user:pw", yields entries; any
			// other text keeps the dictionary empty.
			if( sTok.Length == 2 )
			{
				responseInfo.Add( "username", sTok[0] );
				responseInfo.Add( "password", sTok[1] );
			}
		}

		public override LansaRelPrincipal Principal()
		{
			string username = this[ "username" ];
			string userpass = this[ "password" ];

			_continueProcessing = false;

			return new LansaRelPrincipal( username, userpass );
		}
	}
}
