/*
 * Appends messages to a log file in the folder given to SetLog, one file per month named with the
 * month and year, echoing to the console in console mode; write errors, including calls before
 * SetLog, are swallowed.
 */
using System;
using System.IO;

namespace LansaRel.BackupRestore
{
	public class Log
	{
		private static string _sPath;

		public static bool bConsoleMode = false;

		public static void SetLog(string vsPath)
		{
			_sPath = vsPath;
			if(!Directory.Exists(_sPath))
			{
				Directory.CreateDirectory(_sPath);
			}
			DateTime date=System.DateTime.Now;
			_sPath = vsPath + @"\LansaRel.BackupRestore " + date.ToString("MMMM, yyyy") + ".log";
		}

		public static void Add(string vsMessage)
		{
			try
			{
				TextWriter tw = File.AppendText(_sPath);
				tw.WriteLine(vsMessage);
				tw.Close();
				if (bConsoleMode)
				{
					Console.WriteLine(vsMessage);
				}
			}
			catch 
			{ 
			}
		}

	}

}
