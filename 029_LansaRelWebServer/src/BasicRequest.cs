/*
 * Builds the Basic scheme challenge; for example, realm "Web" renders as Basic realm="Web"
 * followed by CRLF.
 */
using System.Text;

namespace LansaRel.WebServer
{
	public class BasicRequest : AuthRequest
	{
		public BasicRequest()
		{
			isStale = false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder( "Basic" );
			
			sb.Append( " realm=\"" );
			sb.Append( realm );
			sb.Append( "\"" );

			sb.Append( "\r\n" );

			return sb.ToString();
		}
	}
}
