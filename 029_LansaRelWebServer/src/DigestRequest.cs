/*
 * Builds the value of an HTTP Digest challenge header and makes the signed nonce that goes in it.
 * ToString creates a new nonce and writes realm, nonce, opaque, stale, algorithm and qop into one
 * string. The nonce is an expiry time, a '|' and an HMAC-SHA256 of that time under a random key
 * made once per process, all Base64-encoded with the padding removed. DigestResponse calls
 * SignNonce again to check a nonce that a client sends back.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace LansaRel.WebServer
{
	public class DigestRequest : AuthRequest
	{
		public DigestRequest()
		{
		}

		private string qop = "auth";
		private string algorithm = "MD5";
		private string nonce = "";
		private string opaque = "";
		private string charset = "utf-8";

		public override string ToString()
		{
			// Every call replaces the stored nonce, so the Nonce property holds the value from the
			// last challenge built and stays empty before the first one.
			nonce = GetCurrentNonce();
			opaque = "00000000";
			
			StringBuilder sb = new StringBuilder( "Digest" );
			
			sb.Append( " realm=\"" );
			sb.Append( realm );
			sb.Append( "\"" );

			sb.Append( ", nonce=\"" );
			sb.Append( nonce );
			sb.Append( "\"" );

			sb.Append( ", opaque=\"" );
			sb.Append( opaque );
			sb.Append( "\"" );

			sb.Append( ", stale=" );
			sb.Append( isStale ? "true" : "false" );

			sb.Append( ", algorithm=" );
			sb.Append( algorithm );

			sb.Append( ", qop=\"" );
			sb.Append( qop );
			sb.Append( "\"" );

			return sb.ToString();
		}

		protected virtual string GetCurrentNonce()
		{
			// The stamp is the moment the nonce expires, not the moment it was issued, so
			// IsValidNonce only has to compare it with the current time.
			DateTime ts = DateTime.Now + TimeSpan.FromMinutes( Server.NonceLifeTime );
            // The time stamp carries its signature with this server's private key, so that a
            // nonce the client makes up is refused (RFC 2617, 3.2.1).
            string newNonceStr = SignNonce(ts.ToString("G"));
            
			Encoding encoder = new ASCIIEncoding();
            Byte[] encodedNonce = encoder.GetBytes(newNonceStr);
            string b64Nonce = Convert.ToBase64String(encodedNonce);
            // The trailing '=' padding is dropped here, and IsValidNonce adds it back before
            // decoding.
            string newNonce = b64Nonce.TrimEnd('=');

            return newNonce;
		}

		/// <summary>
		/// The key exists only in memory, so a nonce issued before a process restart fails the
		/// signature check after it.
		/// </summary>
		private static readonly byte[] nonceKey = NewNonceKey();

		private static byte[] NewNonceKey()
		{
			byte[] key = new byte[32];
			new RNGCryptoServiceProvider().GetBytes(key);
			return key;
		}

		/// <summary>
		/// The result has the form "stamp|base64mac", and a check re-signs the part before the last
		/// '|' and compares the whole string, so a change to either part fails.
		/// </summary>
		internal static string SignNonce(string timeStamp)
		{
			using (HMACSHA256 hmac = new HMACSHA256(nonceKey))
				return timeStamp + "|" + Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(timeStamp)));
		}

		public string Qop
		{
            get { return qop; }
		}
		
		public string Algorithm
		{
			get { return algorithm; }
		}

		public string Nonce
		{
			get { return nonce; }
		}

		public string Opaque
		{
			get { return opaque; }
		}

		public string Charset
		{
			get{ return charset; }
		}
	}
}
