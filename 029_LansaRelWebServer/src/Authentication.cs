/*
 * Factory that maps an eAuthMethod to a matching challenge object or credential parser; authNone
 * and any unlisted value yield null, so callers must check for null before use.
 */
namespace LansaRel.WebServer
{
	public class Authentication
	{
		public static AuthRequest newAuthRequest( eAuthMethod authenticationMethod )
		{
			switch( authenticationMethod )
			{
				case eAuthMethod.authNone:
					return null;
				case eAuthMethod.authBasic:
					return new BasicRequest();
				case eAuthMethod.authDigest:
					return new DigestRequest();
				case eAuthMethod.authNegotiate:
					return new NegoRequest();
			}
			return null;
		}

		/// <summary>
		/// method is passed on only to DigestResponse; auth is the credential header text the
		/// client sent, given to every parser.
		/// </summary>
		public static AuthResponse newAuthResponse( eAuthMethod authenticationMethod, string method, string auth )
		{
			switch( authenticationMethod )
			{
				case eAuthMethod.authNone:
					return null;
				case eAuthMethod.authBasic:
					return new BasicResponse( auth );
				case eAuthMethod.authDigest:
					return new DigestResponse( method, auth );
				case eAuthMethod.authNegotiate:
					return new NegoResponse( auth );
			}
			return null;
		}

        /// <summary>
        /// Only Negotiate has a continuation step, and other methods do nothing; authResponse must
        /// be the NegoResponse returned by newAuthResponse, or the cast throws.
        /// </summary>
        public static void ContinueAuthResponse( eAuthMethod authenticationMethod, AuthResponse authResponse, string method, string auth )
        {
            switch( authenticationMethod )
            {
                case eAuthMethod.authNegotiate:
                    ((NegoResponse)authResponse).ContinueNegoResponse( auth );
                    break;
            }
        }

    }
}
