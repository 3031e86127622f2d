/*
 * Appends setup log entries to a file in the user's temp folder. Each Log overload builds a text
 * block with MakeString and passes it to Write, which appends the block followed by a dashed
 * separator line. The plain overload tags entries as Success. The object overload tags them as
 * Exception and records the object's type name. Write and MakeString both catch all errors, so a
 * Log call does not throw because of a file or formatting problem.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;

namespace LansaRel.CustomActions
{
	internal class LansaRelLog
	{
		public const string LogFile = "LansaRel Setup.log";
		public const string TechnicalLogFile = "LansaRel Setup Detail.log";
		public static string LogFilePath
		{
			// GetTempPath ends with a directory separator, so plain concatenation gives a valid
			// file path.
			get{ return Path.GetTempPath().ToString()+LogFile; }
		}
		public static string TechnicalLogFilePath
		{
			get{ return Path.GetTempPath().ToString()+TechnicalLogFile; }
		}
		public enum LogingType
		{
			Success = 0,
			Fail=1,
			Information=2,
			Warning=3,
			Exception=4
		}

		#region public methods
		public static void Log(string message)
		{
			string s = MakeString(message, LansaRelLog.LogingType.Success, null);
			Write(s);
		}
		public static void Log(string message, LogingType type)
		{
			string s = MakeString(message, type, null);
			Write(s);
		}
		public static void Log(string message, object ExceptionClass)
		{
			string s = MakeString(message, LansaRelLog.LogingType.Exception, ExceptionClass);
			Write(s);
		}
		static void Write(string strlog)
		{
			try
			{
				TextWriter tw = File.AppendText(LogFilePath);
				tw.WriteLine(strlog);
				tw.WriteLine("-------------------------------------------------------------");
				tw.Close();
			}
			catch
			{
			}

		}

		public static string MakeString(string message, LogingType type, object ExceptionClass)
		{
			string s="";
			try
			{
				DateTime now = DateTime.Now;
				s = "Date: " + now.ToString() + "\r\n";
				s += "Description: "+message+"\r\n";
				if (ExceptionClass != null)
					s += "Exception Type: " + ExceptionClass.GetType().ToString()+ "\r\n";
				s += "Type: " + type.ToString()+ "\r\n";
			}
			catch
			{}
			return s;
		}
		#endregion
	}
}
