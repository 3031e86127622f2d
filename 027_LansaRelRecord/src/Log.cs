/*
 * Appends exception reports to a text file under the log folder, with one file per month, when
 * logging is turned on in the config file. Environment reads the DebugMode and LogEnabled flags
 * from that XML file once and caches them. A missing or unreadable value counts as false. In debug
 * mode, reports for exceptions that have an inner exception also carry the full chain of stack
 * traces.
 */
using System;

namespace LansaRel.Record
{
	class Log
	{
		private class Environment
		{
			/// <summary>
			/// Boxed so that null means the flag has not been read yet.
			/// </summary>
			static object debugMode;
			static object logEnabled;
			static System.Xml.XmlNode configuration;

			public static bool DebugMode
			{
				get
				{
					if(debugMode == null)
					{
						try
						{
							debugMode = Convert.ToBoolean(GetDefinition("DebugMode"));
						}
						catch
						{
							debugMode = false;
						}
					}
					return (bool)debugMode;
				}
			}

			public static bool LogEnabled
			{
				get
				{
					if(logEnabled == null)
					{
						try
						{
							logEnabled = Convert.ToBoolean(GetDefinition("LogEnabled"));
						}
						catch
						{
							logEnabled = false;
						}
					}
					return (bool)logEnabled;
				}
			}

			static string GetDefinition(string key)
			{
				try
				{
					// If Load fails, configuration stays null and the next lookup tries again.
					if(configuration == null)
					{
						System.Xml.XmlDocument config = new System.Xml.XmlDocument();
						config.Load(RC.ConfigPath + "LansaRel.config");
						configuration = config["configuration"];
					}
					// A missing key makes the indexer return null, and the resulting error is
					// rethrown as InvalidGlobalDef, which both flags treat as false.
					return configuration[key].InnerText;
				}
				catch(Exception e)
				{
					throw new Exception("InvalidGlobalDef", e);
				}
			}
		}

		static string asmFileVersion;

		internal static string AsmFileVersion
		{
			get
			{
				if(asmFileVersion == null)
				{
					asmFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(
						System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
				}
				return asmFileVersion;
			}
		}

		internal static void MakeLog(Exception exp)
		{
			System.Reflection.AssemblyName asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
			Log.Add(exp, asmName.Name, AsmFileVersion);
		}


		public static void Add(Exception exp, string name, string version)
		{
			Add("LansaRel.Record.log", exp, name, version);
		}

		public static void Add(string logName, Exception exp, string name, string version)
		{
			// Any failure while logging is swallowed, so callers never see a logging error.
			try
			{
				if(Environment.LogEnabled)
				{
					string path = RC.LogPath;

					if(!System.IO.Directory.Exists(path))
					{
						System.IO.Directory.CreateDirectory(path);
					}

					DateTime now = DateTime.Now;
					// Adds the month and year to the file name, e.g. "LansaRel.Record.log"
					// becomes "LansaRel.Record March, 2024.log" under the current culture.
					path = path + System.IO.Path.GetFileNameWithoutExtension(logName) + 
						now.ToString(" MMMM, yyyy") + System.IO.Path.GetExtension(logName);

					System.IO.TextWriter writer = System.IO.File.AppendText(path);

					writer.WriteLine("-------------------------------------------------------------");
					writer.WriteLine("{0} {1}", name, version);
					writer.WriteLine("Date: {0}", now.ToString());
					writer.WriteLine(exp.Message);

					// The trace is written only when debug mode is on and an inner exception
					// exists.
					if(Environment.DebugMode && exp.InnerException != null)
					{
						writer.WriteLine(string.Format("{0} : {1}\r\n{2}\r\n", 
							exp.GetType().ToString(), exp.Message, TraceException(exp)));
					}

					writer.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Recurses into the inner chain first, so the innermost exception comes first, each as
		/// type, message and stack trace.
		/// </summary>
		static string TraceException(Exception exception)
		{
			string message = string.Empty;

			if(exception.InnerException != null)
			{
				message += TraceException(exception.InnerException);
			}

			message += string.Format("{0} : {1}\r\n{2}\r\n",
				exception.GetType().ToString(), 
				exception.Message,
				exception.StackTrace);

			return message;
		}
	}
}
