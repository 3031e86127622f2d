/*
 * Watches a folder and adds each file that lands in it to a peer's document store, keeping its own
 * state in a hidden ".fs" subfolder of that folder. Load and Save move the settings between the
 * fields and ".fs" (Classification.xml for metadata, Configuration.config for the flags), and the
 * constructor calls Load at once. PickUp starts a background thread that enables a
 * FileSystemWatcher and then handles any existing file whose name is not yet in Files.lst. Each
 * created or renamed file after that gets its own thread through PickupThread. Every path ends in
 * PickupFile, which appends a record to Files.lst under a lock on this instance. Filesystem work
 * is bracketed by BeginImpersonation and EndImpersonation, which either impersonate a logged-on
 * account or open a network connection with the stored credentials.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;

using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Win32;
using LansaRel.Win32.AdvApi;
using LansaRel.Win32.Net;
using File = System.IO.File;
using API = LansaRel.Win32.AdvApi.API;

namespace LansaRel.Util
{
	public class PickupFolder
	{
		#region Private Members
		/// <summary>
		/// Folder being watched; for a mapped network drive the constructor replaces it with the
		/// result of Helper.GetConnection.
		/// </summary>
		private string folder;
		private FileSystemWatcher watcher;
		/// <summary>
		/// Lower-case file names that PickupFile ignores; the comparison lowers the incoming name
		/// first, so "Thumbs.db" is skipped too.
		/// </summary>
		private ArrayList specialFileNames;
		/// <summary>
		/// True only when the process runs as SYSTEM; the hToken getter clears it when logon fails,
		/// so the account is then used through a network connection instead.
		/// </summary>
		private bool useImpersonation;
		/// <summary>
		/// Cached logon token, zero until hToken logs on; the Account setter resets it so the next
		/// access logs on again.
		/// </summary>
		private IntPtr htoken;
		private Peer pr;
		private RDF rdf;
		private string account;
		/// <summary>
		/// Raw text of Classification.xml; metadataRdf parses it lazily into rdf.
		/// </summary>
		private string metadata;
		private bool wipeMetadata;
		private bool removeSource;
		private bool isActive;
		private string instanceName;
		/// <summary>
		/// For a folder "C:\Drop" this gives "C:\Drop\.fs"; every other state path below is built
		/// on it.
		/// </summary>
		private string fsPath
		{
			get
			{
				return folder + @"\.fs";
			}
		}
		private string classificationPath
		{
			get
			{
				return fsPath + @"\Classification.xml";
			}
		}
		private string configPath
		{
			get
			{
				return fsPath + @"\Configuration.config";
			}
		}
		/// <summary>
		/// One line per handled file in the form "name:documentID:base64 SHA-1"; Pickup reads only
		/// the part before the first colon.
		/// </summary>
		private string filesPath
		{
			get
			{
				return fsPath + @"\Files.lst";
			}
		}
		private string logPath
		{
			get
			{
				return fsPath + @"\.log";
			}
		}

		#endregion

		#region Properties
		public string Folder
		{
			get
			{
				return folder;
			}
		}
		/// <summary>
		/// Logs on lazily on first use when an encrypted account is set, and reuses the token
		/// afterwards.
		/// </summary>
		private IntPtr hToken
		{
			get
			{
				if (htoken == IntPtr.Zero && account != null && account != "")
				{
					string decrypted = Cryptography.Decrypt(account, "PICKUP_FOLDER_KEY_PLACEHOLDER");
					// The decrypted account must hold "username\npassword"; text without a newline
					// makes accounts[1] throw.
					string[] accounts = decrypted.Split('\n');
					string username = accounts[0];
					string password = accounts[1];
					// A name with a backslash or '@' is split at that character: "DOMAIN\bob" logs
					// on as user "bob" in domain "DOMAIN"; a plain name logs on with a null
					// domain.
					int lookAt = username.IndexOfAny(new char[] { '\\', '@' });
					if (lookAt == -1)
						API.LogonUser(username, null, password, API.LOGON32_LOGON_INTERACTIVE, LogonProvider.LOGON32_PROVIDER_DEFAULT, ref htoken);
					else
						API.LogonUser(username.Substring(lookAt + 1), username.Substring(0, lookAt), password, API.LOGON32_LOGON_INTERACTIVE, LogonProvider.LOGON32_PROVIDER_DEFAULT, ref htoken);
					// On logon failure the token stays zero and impersonation is turned off, which
					// sends BeginImpersonation to the network-connection branch.
					if (htoken == IntPtr.Zero)
						useImpersonation = false;
				}
				return htoken;
			}
		}
		/// <summary>
		/// Created once under a lock on this instance, since several pickup threads can reach it at
		/// the same time; the actor type is Agent when running as SYSTEM, otherwise User.
		/// </summary>
		private Peer peer
		{
			get
			{
				lock (this)
					if(pr == null)
						pr = Peers.Get(this.InstanceName, System.Security.Principal.WindowsIdentity.GetCurrent().IsSystem ? eActorType.Agent : eActorType.User, null, null);
				return pr;
			}
		}
		private RDF metadataRdf
		{
			get
			{
				// A parse failure is swallowed and leaves rdf null, so the getter returns null and
				// tries to parse again on the next access.
				if (rdf == null)
					try
					{
						rdf = new RDF(metadata);
					}
					catch
					{
					}
				return rdf;
			}
		}
		public string Account
		{
			get
			{
				return account;
			}
			set
			{
				// Only a changed value discards the cached token, so assigning the same account
				// again keeps the current logon.
				if (account != value)
				{
					account = value;
					htoken = IntPtr.Zero;
				}
			}
		}
		public string Metadata
		{
			get
			{
				return metadata;
			}
			set
			{
				metadata = value;
				// Clearing the parsed copy makes the next metadataRdf access reparse the new text.
				rdf = null;
			}
		}
		public bool WipeMetadata
		{
			get
			{
				return wipeMetadata;
			}
			set
			{
				wipeMetadata = value;
			}
		}
		public bool RemoveSource
		{
			get
			{
				return removeSource;
			}
			set
			{
				removeSource = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}
		public string InstanceName
		{
			get
			{
				return instanceName;
			}
			set
			{
				instanceName = value;
			}
		}
		#endregion
		#region Helpers

		/// <summary>
		/// A folder counts as a pickup folder once its ".fs" subfolder exists; CreateFSDirectory
		/// makes it during Save, logging or a pickup.
		/// </summary>
		public static bool IsPickupFolder(string folder)
		{
			return Directory.Exists(folder + @"\.fs");
		}

		private void AddAccountConnection()
		{
			if (account != null && account != "")
			{
				string decrypted = Cryptography.Decrypt(account, "PICKUP_FOLDER_KEY_PLACEHOLDER");
				string[] accounts = decrypted.Split('\n');
				string username = accounts[0];
				string password = accounts[1];
				// Opens a connection to the folder with the decrypted credentials;
				// EndImpersonation removes it again through Helper.RemoveConnection.
				Helper.AddConnection(folder, username, password, true);
			}
		}
		private void BeginImpersonation()
		{
			// hToken is evaluated first, so a logon is attempted whenever an account is set; if it
			// fails, useImpersonation becomes false and the else branch adds a connection instead.
			// When not running as SYSTEM, a successful token is not used for impersonation and the
			// connection branch runs.
			if (hToken != IntPtr.Zero && useImpersonation)
				System.Security.Principal.WindowsIdentity.Impersonate(hToken);
			else if (!useImpersonation)
				AddAccountConnection();
		}
		private void EndImpersonation()
		{
			try
			{
				// Reads the field rather than the property so no new logon happens; any error
				// while reverting or disconnecting is swallowed.
				if (htoken != IntPtr.Zero)
					API.RevertToSelf();
				else if (!useImpersonation)
					Helper.RemoveConnection(folder);
			}
			catch
			{
			}
		}
		#endregion
		#region .Ctor
		/// <summary>
		/// Pickup a local folder
		/// </summary>
		/// <param name="folder">Local folder</param>
		public PickupFolder(string instanceName, string folder) : this(instanceName, folder, null)
		{
		}
		
		/// <summary>
		/// Pickup a network folder
		/// </summary>
		/// <param name="folder">Network folder</param>
		/// <param name="account">Username to connect to network</param>
		public PickupFolder(string instanceName, string folder, string account)
		{
			this.instanceName = instanceName;
			this.folder = folder;
			this.account = account;
			this.isActive = true;
			// A mapped drive letter is turned into its network path; UNC paths and local paths
			// stay as given.
			if (Win32.Shell.API.PathIsNetworkPath(folder) && !Win32.Shell.API.PathIsUNC(folder))
				this.folder = Helper.GetConnection(folder);
			this.useImpersonation = System.Security.Principal.WindowsIdentity.GetCurrent().IsSystem;

			specialFileNames = new ArrayList();
			specialFileNames.Add("thumbs.db");
			specialFileNames.Add("desktop.ini");

			// Load runs last, so settings stored in an existing ".fs" override the IsActive
			// default of true set above.
			Load();
		}
		#endregion
		#region Load & Reload & Remove Methods
		/// <summary>
		/// Reads the metadata text and the three flags, assigning fields directly; a missing file
		/// leaves the current values in place.
		/// </summary>
		public void Load()
		{
			try
			{
				BeginImpersonation();
				if (File.Exists(classificationPath))
				{
					StreamReader file = new StreamReader(classificationPath);
					metadata = file.ReadToEnd();
					file.Close();
				}
				if (File.Exists(configPath))
				{
					XmlTextReader xmlFile1 = new XmlTextReader(configPath);
					try
					{
						while (xmlFile1.Read())
							if (xmlFile1.IsStartElement())
								switch (xmlFile1.Name)
								{
									case "WipeMetadata":
										// Convert.ToBoolean accepts "True"/"False" as Save writes
										// them; any other text throws, is caught below, and leaves
										// the remaining flags unread.
										wipeMetadata = Convert.ToBoolean(xmlFile1.ReadString());
										break;
									case "RemoveSource":
										removeSource = Convert.ToBoolean(xmlFile1.ReadString());
										break;
									case "IsActive":
										isActive = Convert.ToBoolean(xmlFile1.ReadString());
										break;
								}
						xmlFile1.Close();
					}
					catch
					{
						xmlFile1.Close();
					}
				}
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
			}
			// Runs after the catch, so impersonation or the connection is ended whether or not
			// loading failed.
			EndImpersonation();
		}
		/// <summary>
		/// Stops the watcher before deleting ".fs"; with Files.lst gone, a later PickUp treats
		/// every file in the folder as new.
		/// </summary>
		public void Remove()
		{
			UnPickUp();
			BeginImpersonation();
			try
			{
				Directory.Delete(fsPath, true);
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
			}
			EndImpersonation();
		}
		#endregion
		#region Save Method
		private void CreateFSDirectory()
		{
			if (!Directory.Exists(fsPath))
			{
				Directory.CreateDirectory(fsPath);
				DirectoryInfo info = new DirectoryInfo(fsPath);
				// The state folder is made hidden and writable so it is not listed as an ordinary
				// item and the list and log files can be written into it.
				info.Attributes = info.Attributes | FileAttributes.Hidden;
				info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
			}
		}
		/// <summary>
		/// Returns the Base64 SHA-1 of the file contents, or an empty string when the file cannot
		/// be opened (logged) or hashing fails (ignored).
		/// </summary>
		private string Digest(string filePath)
		{
			string hash = "";
			try
			{
				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					try
					{
						SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
						hash = Convert.ToBase64String(sha1.ComputeHash(fileStream));
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
			}
			return hash;

		}
		/// <summary>
		/// Never throws: any failure to create the folder or write the log is swallowed.
		/// </summary>
		private void AddLog(string message)
		{
			try
			{
				CreateFSDirectory();
				DateTime now = DateTime.Now;
				// GetFileNameWithoutExtension leaves "Pickup Folder" unchanged, and the month name
				// and year are appended, so one log file is kept per month inside ".fs".
				string FilePath = fsPath + @"\" + Path.GetFileNameWithoutExtension("Pickup Folder") + now.ToString(" MMMM, yyyy") + ".log";
				TextWriter tw = File.AppendText(FilePath);
				tw.WriteLine("-------------------------------------------------------------");
				tw.WriteLine("Date: {0}", now.ToString());
				tw.WriteLine(message);
				tw.Close();
			}
			catch
			{
			}
		}
		/// <summary>
		/// If the state folder cannot be created, impersonation is ended and the exception is
		/// rethrown to the caller; later failures are only logged.
		/// </summary>
		public void Save()
		{
			BeginImpersonation();
			try
			{
				CreateFSDirectory();
			}
			catch
			{
				EndImpersonation();
				throw;
			}
			try
			{
				// Classification.xml is written only when metadata is set, so a null value keeps
				// any existing file.
				if (metadata != null)
				{
					StreamWriter file = new StreamWriter(classificationPath);
					file.Write(metadata);
					file.Close();
				}
				XmlTextWriter xmlFile = new XmlTextWriter(configPath, System.Text.Encoding.UTF8);
				xmlFile.Formatting = System.Xml.Formatting.Indented;
				try
				{
					xmlFile.WriteStartDocument();
					xmlFile.WriteStartElement("Configuration");
					// bool.ToString writes "True" or "False", the same text that Load converts
					// back.
					xmlFile.WriteElementString("WipeMetadata", wipeMetadata.ToString());
					xmlFile.WriteElementString("RemoveSource", removeSource.ToString());
					xmlFile.WriteElementString("IsActive", isActive.ToString());
					xmlFile.WriteEndElement();
					xmlFile.WriteEndDocument();
					xmlFile.Flush();
					xmlFile.Close();
				}
				catch
				{
					xmlFile.Close();
				}
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
			}
			EndImpersonation();
		}
		#endregion
		#region PickUp & Unpickup Methods
		/// <summary>
		/// Runs on pickup threads as well as from Pickup, so its only shared write, appending to
		/// Files.lst, is done under a lock.
		/// </summary>
		internal void PickupFile(string filePath)
		{
			try
			{
				string fileName = System.IO.Path.GetFileName(filePath);
				// Names such as "desktop.ini" are skipped in any letter case because the name is
				// lowered before the lookup.
				if (this.specialFileNames.Contains(fileName.ToLower()))
					return;
				if (Directory.Exists(filePath))
					return;
				// A file that vanished before its turn throws here and ends up as a log entry
				// below.
				if (!File.Exists(filePath))
					throw new FileNotFoundException("", filePath);
				CreateFSDirectory();
				// Replaces the incoming path with the form that the directory listing reports for
				// the same name.
				filePath = Directory.GetFiles(folder, fileName)[0]; // To eliminate complex names
				// Tries up to ten reads one second apart so that a file still being copied is
				// given time to finish; after the tenth failure it continues anyway.
				for (int i = 0; i < 10; i++) // We give 10 chanses to put a lock on a file
				{
					try
					{
						FileStream Fi = File.OpenRead(filePath); // To be sure file is copied completely & whether others are not working on it
						Fi.Close();
						break;
					}
					catch
					{
						Thread.Sleep(1000); // Wait a sec
					}
				}
				// metadataRdf may be null when the classification text is missing or does not
				// parse.
				Document d1 = peer.Documents.Add(filePath, this.metadataRdf, wipeMetadata ? eAddDocumentOption.WipeMetadata : eAddDocumentOption.None);
				lock (this)
					using (StreamWriter sw = new StreamWriter(filesPath, File.Exists(filesPath)))
						sw.WriteLine(string.Format("{0}:{1}:{2}", Path.GetFileName(filePath), d1.ID.ToString(), Digest(filePath)));
				// The source is deleted only after its record is written, so a failure earlier in
				// this method leaves the file in place.
				if (removeSource)
					File.Delete(filePath);
				if (Core.Environment.DebugMode)
					this.AddLog(string.Format("'{0}' was picked up successfully", filePath));
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
				if (Core.Environment.DebugMode)
					this.AddLog(string.Format("Cannot pickup {0}", filePath));
			}
		}
		/// <summary>
		/// Returns at once; the scan and the watcher setup run on a new thread.
		/// </summary>
		public void PickUp()
		{
			System.Threading.Thread Th = new System.Threading.Thread(new System.Threading.ThreadStart(Pickup));
			Th.Start();
		}
		private void Pickup()
		{
			BeginImpersonation();
			try
			{
				// The watcher is created only once, so calling PickUp again after UnPickUp simply
				// turns events back on.
				if (this.watcher == null)
				{
					this.watcher = new FileSystemWatcher(folder);
					this.watcher.Created += new FileSystemEventHandler(watcher_Created);
					this.watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
				}
				// Events are enabled before the scan so files that arrive during the scan are
				// still reported.
				this.watcher.EnableRaisingEvents = true;

				string[] files = Directory.GetFiles(folder);
				ArrayList newFiles = new ArrayList();
				foreach (string filePath in files)
					newFiles.Add(Path.GetFileName(filePath));
				ArrayList pickedupFiles = new ArrayList();
				if (File.Exists(filesPath))
					using (StreamReader sr = new StreamReader(filesPath))
					{
						try
						{
							string fileName;
							while ((fileName = sr.ReadLine()) != null)
								pickedupFiles.Add(fileName.Split(':')[0].ToLower());
							// Names are compared in lower case; the i-- after RemoveAt keeps the
							// index on the element that slid into the removed slot.
							for (int i = 0; i < newFiles.Count; i++)
								if (pickedupFiles.Contains(newFiles[i].ToString().ToLower()))
									newFiles.RemoveAt(i--);
						}
						catch
						{
						}
					}
				if (newFiles.Count > 0)
				{
					CreateFSDirectory();
					string username = peer.Name;
					foreach (string fileName in newFiles)
						this.PickupFile(folder + '\\' + fileName);
				}
			}
			catch (Exception ex)
			{
				AddLog(ex.Message);
			}
			EndImpersonation();
		}
		/// <summary>
		/// Only disables events; the watcher is kept for a later PickUp, and nothing is done if
		/// PickUp never ran.
		/// </summary>
		public void UnPickUp()
		{
			if (this.watcher != null)
			{
				BeginImpersonation();
				this.watcher.EnableRaisingEvents = false;
				EndImpersonation();
			}
		}
		#endregion
		#region FileSystemWatcher Events
		private void watcher_Created(object sender, FileSystemEventArgs e)
		{
			this.watcher_Changed(e.FullPath);
		}

		private void watcher_Renamed(object sender, RenamedEventArgs e)
		{
			// A rename that only changes letter case, such as "a.txt" to "A.TXT", is ignored.
			if (string.Compare(e.OldName, e.Name, true) != 0)
				this.watcher_Changed(e.FullPath);
		}

		private void watcher_Changed(string fullPath)
		{
			// The PickupThread constructor starts its own thread, so no reference needs to be
			// kept.
			PickupThread thread = new PickupThread(fullPath, this);
		}
		#endregion
		#region Nested Class PickupThread
		/// <summary>
		/// Carries one file path to a thread of its own, so a slow file does not hold up the
		/// watcher's event handler.
		/// </summary>
		internal class PickupThread
		{
			private PickupFolder pickupFolder;
			private string filePath;
			public PickupThread(string filePath, PickupFolder pickupFolder)
			{
				this.pickupFolder = pickupFolder;
				this.filePath = filePath;
				Thread Th = new Thread(OnPickup);
				Th.Start();
			}
			private void OnPickup()
			{
				try
				{
					// Each thread begins impersonation for itself; a failure is ignored and the
					// pickup still runs under the process identity.
					pickupFolder.BeginImpersonation();
				}
				catch
				{
				}
				pickupFolder.PickupFile(this.filePath);
			}
		}
		#endregion
	}
}
