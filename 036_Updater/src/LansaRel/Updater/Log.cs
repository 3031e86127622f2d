using System;
using System.IO;

namespace LansaRel.Updater
{
	/// <summary>
	/// Log Helper
	/// </summary>
	class Log
	{
		private static string _sPath = "";
      
		public static void SetLog(string vsPath)
		{
         // Has path
		   if ((vsPath != null) && (vsPath.Length > 0))
		   {
               // A failed directory creation is ignored; writes to the path then fail silently
               // inside Add.
               try
               {
                  // Check directory exists or not
                  if (!Directory.Exists(vsPath))
                     Directory.CreateDirectory(vsPath);
               }
               catch{}
               // The file name holds the month and year, so each month gets its own log file, e.g.
               // "LansaRel.Updater May, 2024.log".
               _sPath = vsPath + "\\LansaRel.Updater " + DateTime.Now.ToString("MMMM, yyyy") + ".log";
 	      }
	   }

		//Add data in file
		public static void Add(string vsMessage)
		{
         // Logging must never break the caller, so every write error is swallowed.
         try
         {
            //Check, if path is given...		
            if (_sPath.Length > 0)
            {
               //Write the log
               TextWriter twWriter = File.AppendText(_sPath);
               // The writer is closed without a finally block, so a failed write leaves it open
               // until collected.
               twWriter.WriteLine(vsMessage);
               twWriter.Close();
            }
         }
         catch{}
		}
	}
}
