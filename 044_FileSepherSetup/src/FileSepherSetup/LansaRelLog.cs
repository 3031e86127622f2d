/*
 * Appends timestamped, multi-line records to a log file in the user's temporary folder. Each Log
 * overload builds its record through MakeString, then Write appends the record followed by a
 * dashed separator line. The level defaults to Success, and becomes Exception whenever an
 * exception object is passed. WriteLine appends raw text without the separator. File errors in the
 * writers are swallowed, so logging never throws to the caller.
 */
using System;
using System.IO;

namespace FileSepherSetup
{
	public class LansaRelLog
	{
		public enum LogingType
		{
			Success = 0,
			Fail = 1,
			Information = 2,
			Warning = 3,
			Exception = 4
		}
		public const string LogFile = "LansaRel Setup.log";
		public const string TechnicalLogFile = "LansaRel Setup Detail.log";
		/// <summary>
		/// Path.GetTempPath returns a path ending in a directory separator, so plain concatenation
		/// gives a file directly inside the temp folder.
		/// </summary>
		public static string LogFilePath
		{
			get { return Path.GetTempPath() + LogFile; }
		}
		public static string TechnicalLogFilePath
		{
			get { return Path.GetTempPath() + TechnicalLogFile; }
		}

		public static void Log(string message)
		{
			string strlog = MakeString(message, LogingType.Success, null);
			Write(strlog);
		}

		public static void Log(string message, LogingType type)
		{
			string strlog = MakeString(message, type, null);
			Write(strlog);
		}

		/// <summary>
		/// Only the runtime type name of the object is recorded, and the level is always Exception
		/// whatever the object is.
		/// </summary>
		public static void Log(string message, object ExceptionClass)
		{
			string strlog = MakeString(message, LogingType.Exception, ExceptionClass);
			Write(strlog);
		}

		private static void Write(string strlog)
		{
			try
			{
				// File.AppendText creates the file if it is missing, and the file is reopened for
				// every entry rather than held open between calls.
				TextWriter writer = File.AppendText(LogFilePath);
				writer.WriteLine(strlog);
				writer.WriteLine("-------------------------------------------------------------");

				writer.Close();
			}
			catch 
			{
			}
		}
		public static void WriteLine(string message)
		{
			try
			{
				TextWriter writer = File.AppendText(LogFilePath);
				writer.WriteLine(message);
				writer.Close();
			}
			catch 
			{
			}
		}
		/// <summary>
		/// Example record for ("disk full", Fail, null): "Date: &lt;now&gt;\r\nDescription: disk
		/// full\r\nType: Fail\r\n". The "Exception Type" line appears only when the object is
		/// non-null, and an empty string is returned if building fails.
		/// </summary>
		public static string MakeString(string message, LogingType type, object ExceptionClass)
		{
			string logString = "";
			try
			{
				DateTime date = DateTime.Now;
				logString = "Date: " + date.ToString() + "\r\n";
				logString = logString + "Description: " + message + "\r\n";
				if (ExceptionClass != null)
				{
					logString = logString + "Exception Type: " + ExceptionClass.GetType().ToString() + "\r\n";
				}
				logString = logString + "Type: " + type.ToString() + "\r\n";
			}
			catch 
			{
			}
			return logString;
		}
	}
}
