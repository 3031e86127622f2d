/*
 * Gives access to message texts and shared constants for the library. The static constructor loads
 * the Messages element under Root from "LansaRel.Core.xml" in the configuration folder. GetMessage
 * looks up a child element of that node by key. Message properties catch any lookup failure and
 * return built-in text instead. Log appends exception messages to a monthly file in the log
 * folder, and Const holds file-name parts and query templates.
 */
using System;
using System.IO;
using System.Xml;

using LansaRel.Core;
using File = System.IO.File;

namespace LansaRel.Util
{
	#region RC
	/// <summary>
	/// Provides the Messages of this library
	/// </summary>
	internal class RC
	{
		#region Private Members
		/// <summary>
		/// Stays null when the XML file cannot be loaded, since Initialize swallows every error.
		/// </summary>
		private static System.Xml.XmlNode MessageRow;
		#endregion
		#region .Cctor
		static RC()
		{
			Initialize();
		}
		#endregion
		#region Initialize
		/// <summary>
		/// Loads the messages.
		/// </summary>
		internal static void Initialize()
		{
			try
			{
				XmlDocument messagesDoc = new XmlDocument();
				messagesDoc.Load(Core.Environment.Path.Config + "LansaRel.Core.xml");
				XmlNode messagesNode = messagesDoc["Root"];
				MessageRow = messagesNode["Messages"];
			}
			catch { }
		}
		#endregion
		#region Messages
		internal class Messages
		{
			#region Application Messages
			public static string MustbeAdmin
			{
				get
				{
					try { return RC.GetMessage("MustbeAdmin"); }
					catch { return "You need to be logged on as an administrator or a member of the built-in Windows' administrators group.\r\nIf you do not have administrative privileges for your computer, please contact your system administrator."; }
				}
			}
			#endregion
		}
		#endregion
		#region Log
		public static void Log(Exception exp)
		{
			try
			{
				string FilePath = Core.Environment.Path.Log;
				if (!Directory.Exists(FilePath))
					Directory.CreateDirectory(FilePath);
				// Writes to a monthly file such as "LansaRel.ImportExport March, 2024.log".
				FilePath += "LansaRel.ImportExport" + " " + DateTime.Now.ToString("MMMM, yyyy") + ".log";
				TextWriter tw = File.AppendText(FilePath);
				tw.WriteLine("-------------------------------------------------------------");
				tw.WriteLine("Date: {0}", DateTime.Now.ToString());
				tw.WriteLine(exp.Message);
				tw.Close();
			}
			catch
			{
			}
		}
		#endregion
		#region GetMessage
		/// <summary>
		/// Throws when the messages failed to load or the key is absent, so callers wrap it in a
		/// try with a fallback. Literal "\r" and "\n" in the XML text become real line breaks.
		/// </summary>
		internal static string GetMessage(string key)
		{
			string str = "";
			str = MessageRow[key].InnerText;
			str = str.Replace(@"\r", "\r");
			str = str.Replace(@"\n", "\n");
			return str;
		}
		#endregion
		#region Const
		internal class Const
		{
			#region Format
			internal class Format
			{
				internal const string Schema = "Schema";
				internal const string Metadata = "Metadata";
				internal const string Ext = "xml";
			}
			#endregion
			#region Criteria
			internal class Criteria
			{
				internal const string All = "Select ?A1 From * Where (?X, <File:Name>, ?A1) Using File for <http://www.lansarel.com/schemas/File#>";
				/// <summary>
				/// {0} is the prefix, {1} the property name and {2} the namespace URI bound to that
				/// prefix.
				/// </summary>
				internal const string Dictionary = "Select DISTINCT ?A1 From * Where (?X, <{0}:{1}>, ?A1) Using {0} for <{2}>";
			}
			#endregion
		}
		#endregion
	}
	#endregion
}
