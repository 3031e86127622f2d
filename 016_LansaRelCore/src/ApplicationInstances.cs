/*
 * Runs and tracks the per-instance service processes on this machine. Instances are found as valid
 * "Config*" folders under the root path, and each one gets four service types, each started as its
 * own FsHost process. Those processes are held in a static table keyed by service type, then by
 * the upper-cased instance name. Start and Stop drive the processes and also add or withdraw a
 * multicast endpoint record through this object's ServicePublisher. IsRunning reads the same
 * table, so it only knows about processes started by this host since the table was last rebuilt.
 * Nearly every failure is swallowed, so starting and stopping do not throw to callers.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using System.Runtime.Remoting.Lifetime;
using LansaRel.Multicast;
using System.Collections;
using System.Collections.Generic;
using LansaRel.Win32;
using System.Runtime.InteropServices;

namespace LansaRel.Core
{
    public class ApplicationInstances : MarshalByRefObject
	{
		/// <summary>
		/// Several names share each value, so Storage, FileStorage and FileStorageServer are
		/// interchangeable. The values 0–3 also index the Processes table and are passed to the
		/// host as the first command-line argument.
		/// </summary>
		public enum eServiceType { Storage = 0, FileStorage = 0, FileStorageServer = 0, Notification = 1, NotificationsServer = 1, Web = 2, WebServer = 2, WebService = 2, PickupFolder = 3, Import = 3, PickupUser = 3 }
		internal const string EndpointKey = "ENDPOINT_KEY_PLACEHOLDER";
		/// <summary>
		/// This is an instance field, so endpoints added through one ApplicationInstances object
		/// are published only by that object's publisher.
		/// </summary>
		private ServicePublisher udpPublisher = new ServicePublisher(Environment.MulticastServiceId, Environment.MulticastIP, Environment.MulticastServerPort, Environment.MulticastPacketTTL, Environment.ApplicationInstancesPort);

		/// <summary>
		/// A null lease makes the remoted object live for as long as the host does, so client
		/// proxies do not time out.
		/// </summary>
		public override object InitializeLifetimeService() { return null; }

		/// <summary>
		/// This table is null until first use and again after Stop(). Each inner table maps an
		/// upper-cased instance name to its Process, or to null when a start under another account
		/// failed.
		/// </summary>
		private static Hashtable processes;
		/// <summary>
		/// The table is built lazily with one inner Hashtable per service value 0–3, so lookups by
		/// (int)type never find a missing bucket after a rebuild.
		/// </summary>
		private static Hashtable Processes
		{
			get
			{
				if (processes == null)
				{
					processes = new Hashtable();
					processes[(int)eServiceType.Storage] = new Hashtable();
					processes[(int)eServiceType.Notification] = new Hashtable();
					processes[(int)eServiceType.Web] = new Hashtable();
					processes[(int)eServiceType.PickupFolder] = new Hashtable();
				}
				return processes;
			}
		}
		
		
		
		/// <summary>
		/// The name is accepted when it is the bare machine name or "MACHINE\suffix", compared
		/// case-insensitively. For example, on HOST both "host" and "HOST\Sales" pass, while
		/// "OTHER\Sales" fails.
		/// </summary>
		private static bool IsValidInstanceName(string name)
		{
            return (string.Compare(System.Environment.MachineName, name, true) == 0 || name.ToUpper().StartsWith(System.Environment.MachineName.ToUpper() + '\\'));
		}
        /// <summary>
        /// A folder counts only if it directly holds all three config files, matched without regard
        /// to case. Any IO error, such as a missing folder or denied access, gives false.
        /// </summary>
        private static bool IsValidConfigPath(string configPath)
        {
            try
            {
                ArrayList files = new ArrayList();
                foreach (string file in Directory.GetFiles(configPath))
                    files.Add(Path.GetFileName(file).ToLower());
                return
                    files.Contains("Instance.config".ToLower()) &&
                    files.Contains("NotificationServer.config".ToLower()) &&
					files.Contains("FileStorageServer.config".ToLower());
            }
            catch { return false; }
        }

		// used to start a process as different user with different password
		private static Process ProcessStartAsUser(string username, string password, string application, string commandLine)
		{
			string domain = null;
			if (username.IndexOf('\\') != -1)
			{
				domain = username.Split('\\')[0];
				username = username.Split('\\')[1];
			}

			Win32.AdvApi.StartUpInfo startInfo = new Win32.AdvApi.StartUpInfo();
			startInfo.cb = Marshal.SizeOf(startInfo);
            startInfo.lpTitle = null;
			// STARTF_USECOUNTCHARS makes dwYCountChars take effect, giving a console window 50
			// rows of buffer.
			startInfo.dwFlags = (int) Win32.AdvApi.STARTF.STARTF_USECOUNTCHARS;
			startInfo.dwYCountChars = 50;
			startInfo.lpDesktop = "";

			Win32.AdvApi.ProcessInformation processInformations;
			IntPtr hToken = IntPtr.Zero;
			Win32.AdvApi.API.LogonUser(
				username,
				domain,
				password,
				Win32.AdvApi.LogonType.LOGON32_LOGON_INTERACTIVE,
				Win32.AdvApi.LogonProvider.LOGON32_PROVIDER_DEFAULT,
				ref hToken);


			bool result = Win32.AdvApi.API.CreateProcessAsUser(hToken, application, commandLine, IntPtr.Zero, IntPtr.Zero, true, Win32.AdvApi.CreationFlags.CREATE_UNICODE_ENVIRONMENT | Win32.AdvApi.CreationFlags.NORMAL_PRIORITY_CLASS, IntPtr.Zero, null, ref startInfo, out processInformations);

			// The token is released once creation has been attempted, whether or not it succeeded.
			Win32.Kernel.API.CloseHandle(hToken);
			if (!result)
				return null;
			// The new process is looked up by its ID so callers get a managed Process object to
			// track and kill.
			return Process.GetProcessById(processInformations.dwProcessId);
		}
		/// <summary>
		/// Returns the base port for the type, bumped until no listed instance uses the candidate.
		/// For example, with instances on 8182
		/// and then 8183, storage gets 8184. PickupFolder has no base and stays 0, and any failure
		/// also returns 0.
		/// </summary>
		public static int NewPort(eServiceType type)
		{
			try
			{
				int port = 0;
				switch (type)
				{
					case eServiceType.Storage: port = 8182; break;
					case eServiceType.Notification: port = 9798; break;
					case eServiceType.Web: port = 1121; break;
				}

				int portInUse = 0;
				List<int> portsInUse = new List<int>();
				foreach (string instance in ApplicationInstances.Enum())
				{
					Configuration c = new Configuration(instance);
					switch (type)
					{
						case eServiceType.Storage: portInUse = c.FileStoragePort; break;
						case eServiceType.Notification: portInUse = c.EventPort; break;
						case eServiceType.Web: portInUse = c.WebServerPort; break;
					}

					portsInUse.Add(portInUse);
				}

				// Only exact matches are skipped, so gaps are reused. For example, storage ports
				// {8182, 8184} give 8183.
				while (portsInUse.Contains(port))
					port++;

				return port;
			}
			catch {}
			return 0;
		}
        /// <summary>
        /// Each qualifying folder yields the machine name, plus "\" and the text after the first
        /// dot when there is one. For example, "Config" gives "HOST" and "Config.Sales.EU" gives
        /// "HOST\Sales.EU". The split count of 2 keeps any later dots.
        /// </summary>
        public static ArrayList Enum()
        {
            ArrayList instances = new ArrayList();
            foreach (string configPath in Directory.GetDirectories(Environment.Path.Root, "Config*"))
                if(IsValidConfigPath(configPath))
                {
                    string dir = Path.GetFileName(configPath);
					instances.Add(System.Environment.MachineName + (dir.IndexOf('.') != -1 ? @"\" + dir.Split(new char[] { '.' }, 2)[1] : ""));
                }
            return instances;
        }

		/// <summary>
		/// Matching ignores case, and the disk is rescanned on every call.
		/// </summary>
		internal static bool Contains(string space)
		{
			foreach (string instance in ApplicationInstances.Enum())
				if (String.Compare(instance, space, true) == 0) return true;
			return false;
		}

		/// <summary>
		/// Every discovered instance is started and its endpoint is queued first. Publishing and
		/// the peer scan then run once, and their errors are ignored.
		/// </summary>
		public void Start()
		{
			foreach (string instanceName in Enum())
			{
				Start(eServiceType.Storage, instanceName);
				Start(eServiceType.Notification, instanceName);
				Start(eServiceType.Web, instanceName);
				Start(eServiceType.PickupFolder, instanceName);

				AddServiceEndpoint(instanceName);
			}

			try
			{
				udpPublisher.PublishServiceEndpoint();
				ActorPeer.EnumPeers();
			}
			catch  {}
		}


	
        /// <summary>
        /// The Home edition publishes no endpoint at all. Any configuration or encryption error
        /// drops this instance's endpoint silently.
        /// </summary>
        public void AddServiceEndpoint(string instanceName)
		{
			if (Edition.Get() == eEdition.Home)
				return;
			try
			{
                Configuration c = new Configuration(instanceName);
				Hashtable h = new Hashtable();
				// The integer keys are the published field identifiers (0: the services run). Numbers 4, 5 and 10 are
				// not used here, and key 12 is added for Enterprise only.
				h.Add(0, Cryptography.Encrypt("1", EndpointKey));
				h.Add(1, Cryptography.Encrypt(((int)c.WebServerType).ToString(), EndpointKey));
				h.Add(2, Cryptography.Encrypt(c.WebServerPort.ToString(), EndpointKey));
				h.Add(3,  Cryptography.Encrypt(c.WebServerProtocol, EndpointKey));
				h.Add(6, Cryptography.Encrypt(instanceName, EndpointKey));
				h.Add(7, Cryptography.Encrypt(c.WebServerVirtualRoot, EndpointKey));
				// The product ID hash is added as it is, unlike the other values, which are
				// encrypted with EndpointKey.
				h.Add(8, Edition.ProductIDHash);
				h.Add(9, Cryptography.Encrypt(c.Description, EndpointKey));
				h.Add(11, Cryptography.Encrypt(Environment.Version, EndpointKey));
				if (Edition.Get() == eEdition.Enterprise)
					h.Add(12, Cryptography.Encrypt(c.LicenseVirtualRoot, EndpointKey));
				udpPublisher.AddServiceEndpoint(h);
			}
			catch {}
		}

		/// <summary>
		/// This runs the same per-instance sequence as Start() but does not call
		/// PublishServiceEndpoint; the endpoint only joins the publisher's set.
		/// </summary>
		public void Start(string instanceName)
		{
            Start(eServiceType.Storage, instanceName);
			Start(eServiceType.Notification, instanceName);
			Start(eServiceType.Web, instanceName);
			Start(eServiceType.PickupFolder, instanceName);

			AddServiceEndpoint(instanceName);
		}
		public void Start(eServiceType type, string instanceName)
		{
			try
			{
				// Under the Home edition only Storage and Notification are started.
				if (Edition.Get() == eEdition.Home && (type != eServiceType.Notification && type != eServiceType.Storage) ) 
					return;
				
				if (IsValidInstanceName(instanceName))
				{
					// Quotes are stripped from the name so it stays a single quoted argument. For
					// example, Web for "HOST\Sales" gives ` 2 "HOST\Sales"`.
					string commandLine = string.Format(" {0} \"{1}\"", (int)type, instanceName.Replace("\"", ""));
					if (type == eServiceType.Storage)
					{
						Configuration c = new Configuration(instanceName);
						// A newline in the raw account means it holds "user\npassword", and the
						// storage host is first tried under that account.
						if (c.RawFileStorageAccount.IndexOf('\n') != -1)
						{
							((Hashtable)Processes[(int)type])[instanceName.ToUpper()] = ProcessStartAsUser(
                                c.RawFileStorageAccount.Split('\n')[0],
                                c.RawFileStorageAccount.Split('\n')[1],
								Environment.Path.FsHost, commandLine);

							// If the logon start produced a process, the work is done. Otherwise
							// the code falls back to mapping the storage path with the same
							// credentials and starting under the current account.
							if (((Hashtable)Processes[(int)type])[instanceName.ToUpper()] != null)
								return;

							try
							{
								// Existing connections to the storage path are dropped first so
								// the new one uses these credentials. If this fails, the error is
								// logged and storage is not started.
								Win32.Net.Helper.RemoveAllConnection(c.FileStoragePath.TrimEnd('\\'));
								Win32.Net.Helper.AddConnection(c.FileStoragePath.TrimEnd('\\'), c.RawFileStorageAccount.Split('\n')[0], c.RawFileStorageAccount.Split('\n')[1], true);
							}
							catch (Exception e)
							{
								Log.MakeLog(e);
								return;
							}
						}
					}
					((Hashtable)Processes[(int)type])[instanceName.ToUpper()] = Process.Start(Environment.Path.FsHost.Replace('\\', System.IO.Path.DirectorySeparatorChar), commandLine);
				}
			}
			catch {}
		}

		/// <summary>
		/// Publishing stops first, then every tracked process is killed, ignoring per-entry errors
		/// such as null entries. Clearing the table and setting it to null makes the next access
		/// rebuild empty buckets.
		/// </summary>
		public void Stop()
		{
			try
			{
				udpPublisher.StopThePresses();
			}
			catch { }
            foreach (Hashtable serviceTypeProcess in Processes.Values)
            {
                foreach (Process p in serviceTypeProcess.Values)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch { }
                }
            }
            Processes.Clear();
			processes = null;
		}
		/// <summary>
		/// Services stop in the reverse of start order, with storage last, and then the instance's
		/// endpoint is withdrawn.
		/// </summary>
		public void Stop(string instanceName)
		{
			Stop(eServiceType.PickupFolder, instanceName);
			Stop(eServiceType.Web, instanceName);
			Stop(eServiceType.Notification, instanceName);
            Stop(eServiceType.Storage, instanceName);
			try
			{
				udpPublisher.RemoveServiceEndpoint(instanceName);
			}
			catch { }
		}

        
		/// <summary>
		/// A tracked process is killed and forgotten. For storage with stored credentials, the
		/// network connection to the storage path is removed even when no process was tracked.
		/// </summary>
		public void Stop(eServiceType type, string instanceName)
		{
			try
			{
				if (IsValidInstanceName(instanceName))
				{
					Process p = (Process)((Hashtable)Processes[(int)type])[instanceName.ToUpper()];
					if (p != null)
					{
						p.Kill();
						((Hashtable)Processes[(int)type]).Remove(instanceName.ToUpper());
					}
					if (type == eServiceType.Storage)
					{
						Configuration c = new Configuration(instanceName);
						if (c.RawFileStorageAccount.IndexOf('\n') != -1)
							if (Win32.Net.Helper.CheckConnection(c.FileStoragePath.TrimEnd('\\')))
								Win32.Net.Helper.RemoveAllConnection(c.FileStoragePath.TrimEnd('\\'));
					}
				}
			}
			catch {}
		}
		/// <summary>
		/// Each step has its own try, so Start still runs when Stop fails.
		/// </summary>
		public void Restart(eServiceType type, string instanceName)
		{
			try
			{
				this.Stop(type, instanceName);
			}
			catch {}
			try
			{
                this.Start(type, instanceName);
			}
			catch {}
		}
        /// <summary>
        /// A tracked process that is alive counts as running. For Web without a live process, IIS
        /// mode reports the w3svc service state. If the web server config file is missing, the
        /// entry keyed by the bare machine name is checked instead.
        /// </summary>
        public bool IsRunning(eServiceType type, string instanceName)
        {
            try
            {
				if (!IsValidInstanceName(instanceName)) return false;
                Process p = (Process)((Hashtable)Processes[(int)type])[instanceName.ToUpper()];
                if (type == eServiceType.Web)
                {
                    if (p == null || p.HasExited)
                    {
                        Configuration c = new Configuration(instanceName);
                        if (c.WebServerType == eWebServerType.IIS)
                        {
                            ServiceController wvc = new ServiceController("w3svc");
                            bool ret = wvc.Status == ServiceControllerStatus.Running;
                            wvc.Close();
                            return ret;
                        }
                        if (!System.IO.File.Exists(c.WebServerConfigFile))
							p = (Process)((Hashtable)Processes[(int)type])[System.Environment.MachineName];
                    }
                }
                return p != null && !p.HasExited;
            }
            catch { return false; }
        }
		/// <summary>
		/// Instance liveness is judged only by its web service.
		/// </summary>
		public bool IsAlive(string instanceName)
		{
			return IsRunning(eServiceType.Web, instanceName);
		}
    }
}
