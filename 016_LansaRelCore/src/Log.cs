using System;
using SD = System.Diagnostics;
using System.Reflection;

namespace LansaRel.Core
{
	/// <summary>
	/// Provides methods and properties for writing lansaRel logs.
	/// </summary>
	public class Log
	{
		static string asmFileVersion = null;

		/// <summary>
		/// Writes a log that contains an exception and the name of the component thats gets the exception.
		/// </summary>
		/// <param name="exp">The exception to write.</param>
		/// <param name="name">The name of the component that throws the exception.</param>
		public static void Add(Exception exp, string name, string version)
		{
			Add("LansaRel.log", exp, name, version);
		}
		/// <summary>
		/// Writes a log to a specified file that contains an exception and the name of the component thats gets the exception.
		/// </summary>
		/// <param name="logName">The name of the file to write the log in.</param>
		/// <param name="exp">The exception to write.</param>
		/// <param name="name">The name of the component that throws the exception.</param>
		public static void Add(string logName, Exception exp, string name, string version)
		{
			try
			{
				if(Environment.LogEnabled)
				{
					string logFolderName = Environment.Path.Log;

					if(!System.IO.Directory.Exists(logFolderName)) 
						System.IO.Directory.CreateDirectory(logFolderName);

					DateTime now = DateTime.Now;
					// Logs roll monthly. "LansaRel.log" becomes a name of the form "LansaRel
					// <Month>, <year>.log", with the month name in the current culture.
					logFolderName = logFolderName + System.IO.Path.GetFileNameWithoutExtension(logName) + now.ToString(" MMMM, yyyy") + System.IO.Path.GetExtension(logName);

					System.IO.TextWriter logFile = System.IO.File.AppendText(logFolderName);
					logFile.WriteLine("-------------------------------------------------------------");
					logFile.WriteLine("LansaRel {0} , {1} {2}", Environment.Version, name, version);
					logFile.WriteLine("Date: {0}", now.ToString());
					
					// Context lines are best effort. A missing document, peer or actor is skipped
					// and does not stop the entry.
					if(exp is DocumentException) 
					{
						try
						{
							logFile.WriteLine("User: {0}", ((DocumentException)exp).Document.Peer.Actor.FullName);
							logFile.WriteLine("Document: {0}", ((DocumentException)exp).Document.Name);
						}
						catch
						{
						}
					}
					if(exp is LansaRelSoapException) 
					{
						try
						{
							logFile.WriteLine("User: {0}", ((LansaRelSoapException)exp).WebService.User.Identity.Name);
							logFile.WriteLine("Host: {0}", ((LansaRelSoapException)exp).WebService.Context.Request.UserHostName);
							if( ((LansaRelSoapException)exp).WebService.Session != null)
							{
								logFile.WriteLine("Session: {0}", ((LansaRelSoapException)exp).WebService.Session.SessionID);
								if((exp is WebServiceSessionExpiredException) && Environment.DebugMode)
									logFile.WriteLine(RC.Messages.SessionExpired);
							}
						}
						catch
						{
						}
					}

					logFile.WriteLine(exp.Message);
					// The full inner-exception chain and stack traces are written only in debug
					// mode.
					if(Environment.DebugMode && exp.InnerException != null)
						logFile.WriteLine("{0} : {1}\r\n{2}\r\n", exp.GetType().ToString(), exp.Message, TraceException(exp));

					logFile.Close();
				}
			}
			catch{}
		}

		/// <summary>
		/// The innermost exception is written first, and each outer one follows it.
		/// </summary>
		private static string TraceException(Exception exception)
		{
			string retval = string.Empty;
			if(exception.InnerException != null)
				retval += TraceException(exception.InnerException);
			retval += string.Format("{0} : {1}\r\n{2}\r\n", exception.GetType().ToString(), exception.Message, exception.StackTrace);

			return retval;
		}

		internal static string AsmFileVersion
		{
			get
			{
				// The value is read once from the file's version resource, not from the assembly
				// version.
				if(asmFileVersion == null)
					asmFileVersion = SD.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

				return asmFileVersion;
			}
		}
		internal static void MakeLog(Exception exp)
		{
			AssemblyName asm = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			Add(exp, asm.Name, AsmFileVersion);
		}

		internal static void Add(string logFileName, string fieldNames, System.Web.Services.WebService webService, string message)
		{
			string log;
			// Fields are comma-and-tab separated. "_" marks a request without a session.
			log = string.Format("{0},\t{1},\t{2},\t{3}", 
				webService.User.Identity.Name, 
				webService.Context.Request.UserHostName,
				(webService.Session==null)? "_": webService.Session.SessionID,
				message);

			Add(logFileName, fieldNames, log);
		}


		/// <summary>
		/// Writes a log to a specified file.
		/// </summary>
		/// <param name="logFileName">The name of the file to write the log in.</param>
		/// <param name="fieldNames">HeaderType of various parts of the log.</param>
		/// <param name="log">The log string to write.</param>
		public static void Add(string logFileName, string fieldNames, string log)
		{
			if(Environment.LogEnabled)
			{
				try
				{
					string logFolderName = Environment.Path.Log;

					if(!System.IO.Directory.Exists(logFolderName)) 
						System.IO.Directory.CreateDirectory(logFolderName);

					DateTime now = DateTime.Now;
					logFolderName = logFolderName + System.IO.Path.GetFileNameWithoutExtension(logFileName) + now.ToString(" MMMM, yyyy") + System.IO.Path.GetExtension(logFileName);

					// The existence check must happen before AppendText, which creates the file.
					// Otherwise the header would never be written.
					bool fileExists = System.IO.File.Exists(logFolderName);
					System.IO.TextWriter logFile = System.IO.File.AppendText(logFolderName);

					if(!fileExists)
					{
						// The header row is written only once, at the start of each new monthly
						// file.
						logFile.WriteLine(string.Format("{0},\t{1}", RC.LogHeaders.General, fieldNames));
						logFile.WriteLine(RC.LogHeaders.ExtraLine);
					}

					logFile.WriteLine("{0},\t{1},\t{2}", now.ToString(), Environment.Version, log);

					logFile.Close();
				}
				catch{}
			}
		}
	}
}
