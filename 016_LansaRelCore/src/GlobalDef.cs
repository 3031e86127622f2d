using System;

namespace LansaRel.Core
{
	/// <summary>
	/// Names shared with the hosted parts; the web server reads them by reflection.
	/// </summary>
	public class GlobalDef
	{
		/// <summary>
		/// Log file of the web server, in the install's Log folder.
		/// </summary>
		public static string LogLansaRelWebServer = "LansaRel.WebServer.log";
	}
}
