/*
 * Handles HTTP Negotiate authentication. NegoRequest yields the bare challenge, and NegoResponse
 * processes the client's Authorization header. The constructor strips the scheme, base64-decodes
 * the token and creates a ServerContext over a Negotiate server credential. ContinueNegoResponse
 * feeds later tokens into that same context through Accept. After each step, a context that needs
 * another round has its token stored base64-encoded for the next challenge. Otherwise the client
 * token and user name are kept for Principal. Undecodable tokens end a step silently, while other
 * exceptions are logged and rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;

using LansaRel.WebServer.Negotiate;
using LansaRel.WebServer.Negotiate.Credential;

namespace LansaRel.WebServer
{
    public class NegoRequest : AuthRequest
    {
        public NegoRequest() { isStale = false; }

        public override string ToString()
        {
            StringBuilder headers = new StringBuilder();
            // The challenge carries only the scheme name, with no token, which starts the
            // exchange.
            headers.Append("Negotiate\r\n");
            return headers.ToString();
        }
    }

    /// <summary> Encapsulates an authentication request after it has been received. </summary>
    public class NegoResponse : AuthResponse
    {
        private byte[] token;
        private ServerContext _ServerContext = null;
        Package securityPackage = Package.Negotiate;
        ServerCredential _ServerCredential;

        /// <summary> Gets the Answer token from the authorization field in the HTTP header 
        /// given in the constructor</summary>
        public string GetTokenFromHeader(string auth)
        {
            if (auth == null || auth.Length == 0)
                return null;
            auth = auth.Trim();
            // The match is case-sensitive and requires at least one character after the scheme.
            // Substring then skips the scheme plus one separator: "Negotiate abcd" gives "abcd".
            if (auth.Length <= "Negotiate".Length || auth.IndexOf("Negotiate", 0) != 0)
                return null;
            auth = auth.Substring("Negotiate".Length + 1);
            return auth;
        }

        /// <summary> Infers a Negotiate answer received in the authorization field in the 
        /// HTTP header. </summary>
        public NegoResponse(string auth)
        {
            // The credential is acquired before the header is checked, so it exists even when the
            // token is invalid.
            this._ServerCredential = new ServerCredential(this.securityPackage);

            auth = GetTokenFromHeader(auth);

            isStale = false;
            // Created before the try so that Principal can look up "name" even after a failed
            // decode; the ListDictionary indexer returns null for a missing key.
            responseInfo = new System.Collections.Specialized.ListDictionary();

            //If we got an undecodable token, the authentication failed.
            try
            {
                token = Convert.FromBase64String(auth);

                if (this._ServerContext == null)
                {
                    this._ServerContext = new ServerContext(_ServerCredential, token);
                }

                // Records whether the client must send another token.
                this._continueProcessing = this._ServerContext.ContinueProcessing;

                if (this._ServerContext.ContinueProcessing)
                {
                    // GetLength(0) is the length of the one-dimensional token, so the whole token
                    // is encoded.
                    this._Token = Convert.ToBase64String(this._ServerContext.Token, 0, this._ServerContext.Token.GetLength(0));
                }
                else
                {
                    // Negotiation is complete, so the client's security token and user name are
                    // kept for Principal.
                    this._ClientToken = this._ServerContext.ClientSecurityToken;
                    this.responseInfo.Add("name", this._ServerContext.Name);
                }
            }
            //If not correctly padded, the authentication also failed.
            catch (FormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (Exception e)
            {
                // MakeLog writes regardless of debug mode; throw keeps the original stack trace.
                Log.MakeLog(e);
                throw;
            }

        }

        /// <summary> Infers the next part of the authorization field. *
        /// </summary>
        public void ContinueNegoResponse(string auth)
        {
            // Keeps the raw header before the scheme is stripped.
            _rawString = auth;

            auth = GetTokenFromHeader(auth);

            //If we got an undecodable token, the authentication failed.
            try
            {
                token = Convert.FromBase64String(auth);

                // Requires the constructor to have created the context from an earlier token.
                this._ServerContext.Accept(token);

                this._continueProcessing = this._ServerContext.ContinueProcessing;

                if (this._ServerContext.ContinueProcessing)
                {
                    this._Token = Convert.ToBase64String(this._ServerContext.Token, 0, this._ServerContext.Token.GetLength(0));
                }
                else
                {
                    this._ClientToken = this._ServerContext.ClientSecurityToken;
                    this.responseInfo.Add("name", this._ServerContext.Name);
                }
            }
            //If not correctly padded, the authentication also failed.
            catch (FormatException)
            {
            }
            catch (Exception e)
            {
                Log.MakeLog(e);
                throw;
            }
        }

        public override string ToString()
        {
            StringBuilder headers = new StringBuilder();
            headers.Append("Negotiate");
            // Example: a Token of "abcd" gives "Negotiate abcd\r\n".
            headers.Append(" " + Token);
            headers.Append("\r\n");
            return headers.ToString();
        }

        public override LansaRelPrincipal Principal()
        {
            // No name means negotiation has not finished or has failed, so there is no principal.
            if (this.responseInfo["name"] == null)
                return null;
            LansaRelPrincipal p = new LansaRelPrincipal(
                this.responseInfo["name"].ToString(), this._ClientToken
                );
            return p;
        }
    }
}
