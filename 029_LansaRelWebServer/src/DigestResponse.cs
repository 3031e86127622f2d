/*
 * Parses a Digest Authorization header into name/value pairs and checks the nonce it returns. The
 * constructor removes the scheme word, splits the rest into pairs and stores them in responseInfo,
 * which the indexer reads. Principal builds the RFC 2617 hashes from A1, A2 and the nonce fields,
 * then sets IsNonceStale through IsValidNonce. IsValidNonce undoes the encoding from DigestRequest
 * and checks both the signature and the expiry.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace LansaRel.WebServer
{
	public class DigestResponse : AuthResponse
	{
		private bool isNonceStale = false;

		private string httpMethod = "";

		public DigestResponse( string method, string auth )
		{
			httpMethod = method;
			responseInfo = new ListDictionary();

			// A null or empty header leaves responseInfo empty, so every indexer lookup finds
			// nothing.
			if( auth == null || auth.Length == 0 )
				return;

			auth = auth.Trim();

			_rawString = auth;

			// Substring(7) also skips the one character after "Digest", which is normally the
			// space.
			if( auth.Length < 7 || auth.IndexOf( "Digest", 0 ) != 0 )
				return;

			auth = auth.Substring( 7 );

			// Commas inside quoted values also split the text, and a piece that has no '=' is
			// skipped; ListDictionary.Add throws if a key appears twice.
			string[] sTok = auth.Split( new char[]{ ',' } );

			foreach( string s in sTok )
			{
				// A limit of 2 keeps any later '=' in the value, so uri="/a?b=c" is stored as
				// "/a?b=c".
				string[] nv = s.Split( new char[]{ '=' }, 2 );
				if( nv.Length < 2 )
					continue;
				string key = nv[0].Trim( new char[]{ ' ', '\"' } );
				string value = nv[1].Trim( new char[]{ ' ', '\"' } );
				responseInfo.Add( key, value );
			}
		}

		public override LansaRelPrincipal Principal()
		{
			string username = this[ "username" ];
			string userpass = "PASSWORD_PLACEHOLDER";

			if( username == null || !username.Equals("digestuser" ) )
				return null;

            // A1
            string A1 = string.Format( "{0}:{1}:{2}", username, Server.Realm, userpass );
            string MD5A1 = GetMD5HashBinHex( A1 );

            // A2
            string A2 = string.Format( "{0}:{1}", httpMethod, this["uri"] );
            string MD5A2 = GetMD5HashBinHex( A2 );

            string SB1;
            // When qop is present the hash covers nc, cnonce and qop as well; without qop the
            // shorter form has only HA1, nonce and HA2.
            if( this[ "qop" ] != null )
            {
                SB1 = string.Format( "{0}:{1}:{2}:{3}:{4}:{5}", MD5A1, this[ "nonce" ], this[ "nc" ], this[ "cnonce" ], this[ "qop" ], MD5A2 );
            }
            else
            {
                SB1 = string.Format( "{0}:{1}:{2}", MD5A1, this[ "nonce" ], MD5A2 );
            }

            GetMD5HashBinHex( SB1 );

			// The nonce field is required: if it is missing, IsValidNonce gets null and its Length
			// access throws before the try block.
			isNonceStale = !IsValidNonce( this["nonce"] );

			return null;

        }

		private static string GetMD5HashBinHex( string val )
		{
			Encoding encoder = new ASCIIEncoding();
            MD5 md5c = new MD5CryptoServiceProvider();
            byte[] encodedDigest = md5c.ComputeHash(encoder.GetBytes(val));
            string MD5 = "";
            // Writes the 16-byte digest as 32 lowercase hex digits, two for each byte, so 0x0A
            // becomes "0a".
            for( int i = 0; i < 16; i++ )
				MD5 += string.Format( "{0:x02}", encodedDigest[i] );
            return MD5;
		}
		
		public static bool IsValidNonce( string nonce )
		{
            DateTime nonce_since;

			// The padding is rebuilt to a multiple of four: a 22-character nonce gives 22 % 4 = 2,
			// so delta becomes 2 and the string is padded to 24.
			int delta = nonce.Length % 4;
			if (delta > 0)
				delta = 4 - delta;

			string encoded = nonce.PadRight( nonce.Length + delta, '='  );

			try
			{
				byte[] bD64 = Convert.FromBase64String( encoded );

				string decoded = (new ASCIIEncoding()).GetString( bD64  );
				int sign = decoded.LastIndexOf( '|' );
				if( sign < 0 || DigestRequest.SignNonce( decoded.Substring( 0, sign ) ) != decoded )
					return false;
				// Parsing uses the current culture, the same one ToString("G") used when the nonce
				// was made.
				nonce_since = DateTime.Parse( decoded.Substring( 0, sign ) );
			}
			catch( FormatException )
			{
				// Bad Base64 or a stamp that cannot be parsed counts as invalid, while any other
				// exception is logged and rethrown.
				return false;
			}
            catch(Exception e)
            {
                Log.MakeLog(e);
                throw;
            }

			return DateTime.Now <= nonce_since;
		}

		public string HttpMethod
		{
			get { return httpMethod; }
		}

		public bool IsNonceStale
		{
			get { return isNonceStale; }
			set { isNonceStale = value; }
		}
	}
}
