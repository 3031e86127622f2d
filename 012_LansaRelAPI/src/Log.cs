/*
 * Appends error reports to monthly text files under the user's local application data folder.
 * MakeLog labels an entry with the name and version of the exception type's assembly. All writes
 * go through the four-argument Add.
 */
using System;
using System.Resources;

namespace LansaRel.API
{
    /// <summary>
    /// 記錄前端程式所拋出之錯誤訊息
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Cached once LogPath first builds it.
        /// </summary>
        private static string logPath;

        /// <summary>
        /// 取得記錄檔案所存放的位置
        /// </summary>
        public static string LogPath
        {
            get
            {
                if (logPath == null)
                {
                    // The directory is created on first access; CreateDirectory does nothing if it
                    // already exists.
                    logPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\LansaRel\Log\";
                    System.IO.Directory.CreateDirectory(logPath);
                }
                return logPath;
            }
        }

        internal static void MakeLog(Exception exp)
        {
            Add(exp, exp.GetType().Assembly.GetName().Name, exp.GetType().Assembly.GetName().Version.ToString());
        }


        /// <summary>
        /// 記錄程式使用上所拋出的訊息
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="name"></param>
        /// <param name="version"></param>
        public static void Add(Exception exp, string name, string version)
        {
            Add("LansaRel.log", name, version, exp);
        }

        /// <summary>
        /// 記錄程式使用上所拋出的訊息
        /// </summary>
        public static void Add(string logFileName, string name, string version, Exception exp)
        {
            try
            {
                // One timestamp serves both the file name and the Date line, and the month name
                // follows the current culture.
                DateTime Current = DateTime.Now;
                // One file per month, e.g. "LansaRel.log" becomes "LansaRel May, 2024.log". The
                // name needs a dot, and only its first two parts are used.
                string LogFileLocation = LogPath + logFileName.Split('.')[0] + Current.ToString(" MMMM, yyyy") + "." + logFileName.Split('.')[1];
                // Each entry is appended to the file, and any error while writing is swallowed, so
                // logging never throws to the caller.
                System.IO.TextWriter textwriter = System.IO.File.AppendText(LogFileLocation);
                textwriter.WriteLine("-------------------------------------------------------------");
                textwriter.WriteLine(string.Format("{0} {1}", name, version));
                textwriter.WriteLine(string.Format("Date: {0}", Current.ToString()));
                // Only the message of exp itself is written; stack traces come from its inner
                // exception chain.
                textwriter.WriteLine(exp.Message);
                if (exp.InnerException != null)
                    textwriter.WriteLine(TraceException(exp.InnerException));
                textwriter.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recurses to the innermost exception first, so the chain is written from innermost to
        /// outermost, each entry with its type, message and stack trace.
        /// </summary>
        private static string TraceException(Exception exception)
        {
            string message = string.Empty;
            if (exception.InnerException != null)
                message += TraceException(exception.InnerException);
            message += string.Format("{0} : {1}\r\n{2}\r\n", exception.GetType().ToString(), exception.Message, exception.StackTrace);
            return message;
        }
       
    }
}
