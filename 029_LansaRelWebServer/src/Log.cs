/*
 * Writes diagnostic lines through a core assembly that is loaded by reflection from the
 * installation folder recorded in the local machine registry. The assembly, the debug flag, the
 * log file name and the file version are each looked up on first use and then cached in static
 * fields. The request, response and authentication overloads return early unless the core's debug
 * flag is on. Otherwise they build a tab-separated line and pass it, with the log file name and
 * the column header, to the core's static Add. Exception logging goes through MakeLog whether or
 * not debug mode is on, and any failure inside logging is swallowed.
 */
using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;

namespace LansaRel.WebServer
{
    // This class prints content to LansaRel's log file on the DEBUG setup.
    class Log
    {
        /// <summary>
        /// Column heading passed with every line; each line begins with a type word such as
        /// Request, Response or Auth.
        /// </summary>
        private const string logHeader = "Type,\t\tRemote,\t\tCookie,\t\t\t\t\t\tAuthorization,\t\t\t\tHost,\t\t\tConnection,\tStatus,\tContent-Length,\tSOAPAction,\t\t\t\tContent-Type,\t\t\tUser-Agent";
        private static Assembly fscore = null;
        /// <summary>
        /// Held as object so that null means the flag has not been read yet, unlike a plain bool.
        /// </summary>
        private static object debugMode = null;

        private static string logLansaRelWebServer = null;

        private static Assembly FSCore
        {
            get
            {
                if (fscore == null)
                {
                    // If the key is absent, null is returned without caching, so the next access
                    // tries the registry again.
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\InstallRoot");
                    if (regKey == null) { return null; }
                    // A missing Path value yields an empty string, which makes the load below look
                    // for Bin directly under the current drive root.
                    string lansarelRoot = regKey.GetValue("Path", "").ToString();
                    regKey.Close();
                    // Trailing backslashes are trimmed so that a stored path with or without one
                    // gives a single separator before "Bin".
                    lansarelRoot = lansarelRoot.TrimEnd(new char[] { '\\' }) + "\\Bin\\";
                    fscore = Assembly.LoadFrom(lansarelRoot + @"LansaRel.Core.dll");
                }
                return fscore;
            }
        }

        public static bool DebugMode
        {
            get
            {
                if (debugMode == null)
                {
                    // When the core cannot be found, false is reported but not cached, so later
                    // calls retry the load.
                    if (FSCore == null) { return false; }
                    Type appType;
                    appType = FSCore.GetType("LansaRel.Core.Environment");
                    // Reads a static property (no target object); the boxed result is cached and
                    // must be a bool for the cast below.
                    debugMode = appType.InvokeMember("DebugMode", BindingFlags.GetProperty, null, null, null);
                }
                return (bool)debugMode;
            }
        }

        public static string LogLansaRelWebServer
        {
            get
            {
                if (logLansaRelWebServer == null)
                {
                    Type appType;
                    appType = FSCore.GetType("LansaRel.Core.GlobalDef");
                    // Unlike DebugMode this reads a static field, not a property.
                    logLansaRelWebServer = (string)appType.InvokeMember("LogLansaRelWebServer", BindingFlags.GetField, null, null, null);
                }
                return logLansaRelWebServer;
            }
        }

        public static void Add(string logFileName, string fieldNames, string log)
        {
            try
            {
                // Any exception is discarded, including the null reference when the core assembly
                // cannot be found.
                Type appType = FSCore.GetType("LansaRel.Core.Log");
                appType.InvokeMember("Add", BindingFlags.InvokeMethod, null, null,
                    new object[] { logFileName, fieldNames, log });
            }
            catch
            {
            }
        }

        // This method prints the webserver's version and exceptions to the log.
        private static void Add(Exception exp, string name, string version)
        {
            try
            {
                // InvokeMember picks the core's Add overload from the runtime argument types, here
                // Exception, string, string.
                Type appType = FSCore.GetType("LansaRel.Core.Log");
                appType.InvokeMember("Add", BindingFlags.InvokeMethod, null, null,
                    new object[] { exp, name, version });
            }
            catch
            {
            }
        }

        static string asmFileVersion = null;
        internal static string AsmFileVersion
        {
            get
            {
                if (asmFileVersion == null)
                {
                    // Taken from the file's version resource, which can differ from the assembly
                    // Version.
                    asmFileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                }
                return asmFileVersion;
            }
        }

        internal static void MakeLog(Exception exp)
        {
            try
            {
                // Logs the executing assembly's simple name with its file version.
                AssemblyName assemblyname = Assembly.GetExecutingAssembly().GetName();
                string name = assemblyname.Name;
                string version = assemblyname.Version.ToString();
                Add(exp, name, AsmFileVersion);
            }
            catch
            {
            }
        }

        // This method prints requests and responses information to the log.
        public static void Add(int statusCode, int contentLength, string moreHeaders)
        {
            if (!DebugMode) { return; }
            try
            {
                // Example: 404, 0 and "" give "Response,\t404-Not Found,\t0,\t".
                string sb = "Response,\t" + statusCode + "-" + System.Web.HttpWorkerRequest.GetStatusDescription(statusCode) + ",\t" +
                        contentLength + ",\t" + moreHeaders;
                Add(LogLansaRelWebServer, logHeader, sb);
            }
            catch
            {
            }
        }

        // This method prints authentication information to the log.
        public static void Add(System.Security.Principal.IIdentity identity)
        {
            if (!DebugMode) { return; }
            try
            {
                // Records the identity name and whether IsAuthenticated was true.
                string str = "Auth,\t\tLogon user,\t" +
                    identity.Name + ",\t" + (identity.IsAuthenticated ? "succeeded" : "failed");
                Add(LogLansaRelWebServer, logHeader, str);
            }
            catch
            {
            }
        }

        // This method parsed Request headers into a log string.
        public static void Add(System.Collections.ArrayList headerByteStrings, string ip)
        {
            if (!DebugMode) { return; }
            try
            {
                string content = "Request";
                content += ",\t" + ip;
                // Walks from the last entry to the first, so values are written in reverse of list
                // order.
                for (int i = headerByteStrings.Count - 1; i > -1; i--)
                {
                    ByteString headerByteString = (ByteString)headerByteStrings[i];
                    // Empty entries and entries of 512 bytes or more are left out.
                    if (headerByteString.Length < 512 && headerByteString.Length > 0)
                    {
                        string headerStr = headerByteString.GetString();
                        // Keeps the text after the first colon, trimmed: "Host: server:80" gives
                        // "server:80"; a line with no colon is kept whole because IndexOf returns
                        // -1.
                        content += ",\t" + headerStr.Substring(headerStr.IndexOf(':') + 1).Trim();
                    }
                }
                Add(LogLansaRelWebServer, logHeader, content);
            }
            catch
            {
            }
        }
    }
}
