/*
 * Manages the first IIS web site (W3SVC/1) on the local machine through the IIS directory
 * provider. It reads that site's port and creates or removes a virtual directory under the site's
 * root. Creation adds the directory, sets its path and authentication flags, makes it an
 * application and commits. It then runs aspnet_regiis against the directory for the runtime this
 * assembly was built for. Each method closes its DirectoryEntry objects in finally blocks.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;

namespace LansaRel.CustomActions
{
	public class WebServer
	{
		#region Constructor

		public WebServer()
		{
		}

		#endregion
	
		#region Operations

		public static int IISGetDefaultWebSitePort()
		{
			DirectoryEntry dereader = null;
			string bindingstring;
			Array bindingarray;
			int port;
			try
			{
				dereader = new DirectoryEntry(@"IIS://" + Environment.MachineName + @"/W3SVC/1");
				// ServerBindings may come back as one string or as an array of strings; only the
				// first entry is used.
				if (dereader.Properties["ServerBindings"].Value is string)
				{
					bindingstring = dereader.Properties["ServerBindings"].Value.ToString();
				}
				else
				{
					bindingarray = (Array)dereader.Properties["ServerBindings"].Value;
					bindingstring = bindingarray.GetValue(0).ToString();
				}
				// Bindings have the form IP:port:host, so element 1 is the port; ":8080:" gives
				// 8080.
				port = Convert.ToInt32(bindingstring.Split(':')[1]);
			}
			catch
			{
				// Any failure, such as a missing site or an unparsable binding, falls back to port
				// 80.
				port = 80;
			}
			finally
			{
				if (dereader != null) 
				{
					dereader.Close();
				}
			}
			return port;
		}
		public static void IISCreateVirtualDirectory(string virtualRoot, string physicalPath, bool authAnonymous)
		{
			DirectoryEntry de = null;
			DirectoryEntry vr = null;
			// Create the virtual root.
			try
			{
				de = new DirectoryEntry(@"IIS://" + Environment.MachineName + @"/W3SVC/1/Root");
				// Trim('/') lets callers pass "/app/" or "app"; the new child takes its parent's
				// schema class.
				vr = de.Children.Add(virtualRoot.Trim('/'), de.SchemaClassName);
				vr.Properties["Path"].Insert(0, physicalPath);
				vr.Properties["AuthNTLM"][0] = true;
				vr.Properties["AuthBasic"][0] = true;
				vr.Properties["AuthAnonymous"][0] = authAnonymous;
				vr.Properties["AccessExecute"].Insert(0, 1);
				// Makes the new directory an application before both entries are committed.
				vr.Invoke("AppCreate", true);
				vr.CommitChanges();
				de.CommitChanges();
			}
			catch (Exception ex)
			{
                // Only this one COM error code is rethrown with an explanatory message; any other
                // failure is swallowed, and the method still goes on to the script-map step.
                if (ex is System.Runtime.InteropServices.COMException && ((System.Runtime.InteropServices.COMException)ex).ErrorCode == -2147023838)
                {
                    throw new Exception("The IIS service cannot be started, either because it is disabled or because it has no enabled devices associated with it. You can enable it and try again.", ex);
                }
			}
			finally
			{
				if (vr != null) vr.Close();
				if (de != null) de.Close();
			}

            try
            {
                // Script-map failures are ignored, so the directory stays in place even if
                // registration fails.
                AspNetUpdateScriptMap(virtualRoot.Trim('/'));
            }
            catch { }
            
        }

		public static void IISRemoveVirtualDirectory(string virtualRoot) 
		{
			DirectoryEntry de = null;
			DirectoryEntry vr = null;
			// Remove the virtual root if exists
			try
			{
				de = new DirectoryEntry(@"IIS://" + Environment.MachineName + @"/W3SVC/1/Root");
				vr = new DirectoryEntry(@"IIS://" + Environment.MachineName + @"/W3SVC/1/Root/" + virtualRoot.Trim('/'));
				// RefreshCache loads the child list before Remove; if the directory does not
				// exist, the throw is silently ignored.
				de.RefreshCache();
				de.Children.Remove(vr);
				de.CommitChanges();
			}
			catch
			{
			}
			finally
			{
				if (vr != null) vr.Close();
				if (de != null) de.Close();
			}
		}

		private static void AspNetUpdateScriptMap(string virtualRoot)
		{
			System.Text.StringBuilder aspnetRegIIS = new StringBuilder();
			using (RegistryKey netFramework = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework"))
			{
                if (netFramework != null)
                    aspnetRegIIS.Append(netFramework.GetValue("InstallRoot", "").ToString());
			}
			// If the .NET Framework key or its InstallRoot value is missing, the tool is not run.
			if (aspnetRegIIS.Length > 0)
			{
                aspnetRegIIS.Append(System.Reflection.Assembly.GetExecutingAssembly().ImageRuntimeVersion);
				aspnetRegIIS.Append("\\aspnet_regiis.exe");
				// Quotes are stripped from the name so that it cannot break out of the quoted
				// metabase path argument.
				ProcessStartInfo processInfo = new ProcessStartInfo(aspnetRegIIS.ToString(), string.Format("-s \"W3SVC/1/ROOT/{0}\"", virtualRoot.Replace("\"", "")));
				processInfo.CreateNoWindow = true;
				processInfo.WindowStyle = ProcessWindowStyle.Hidden;
				Process p = Process.Start(processInfo);
				// Blocks until the tool exits, so the script map is in place before the method
				// returns.
				p.WaitForExit();
			}
		}

		#endregion

	}
}
