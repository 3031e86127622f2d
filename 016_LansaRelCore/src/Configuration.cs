/*
 * Reads and writes the settings of one named instance, which are kept in XML files under a
 * directory derived from the instance name, and caches each value in a field after its first read.
 * Reads go through GetDefinition or GetWebServerDefinition, which create the ConfigXmlFile readers
 * on demand. Writes go through SetDefinition or SetWebServerDefinition, which check the Windows
 * administrator role and the peer's privilege, save the file, reload the file and clear the
 * caches, then notify the peer's event server. The database connection string is stored encrypted
 * with the Windows product id as key. Its provider sets the database type, which decides how
 * special field names are quoted.
 */
using System;
using System.IO;
using System.Xml;
using System.ServiceProcess;
using System.Collections;
using System.Data;
using System.DirectoryServices;
using System.Web;
using System.Security.Principal;

using Microsoft.Win32;

using LansaRel.Core;

namespace LansaRel.Core 
{
	public class Configuration 
	{

		#region Properties
		private string configPath = null;
		/// <summary>
		/// Computed once from name. For example, with config directory "C:\Cfg\" and name
		/// "HOST\Sales" the result is "C:\Cfg.Sales\", and a plain name gives "C:\Cfg\". The
		/// trailing backslash is trimmed first so the suffix attaches to the directory name itself.
		/// </summary>
		public string ConfigPath 
		{
			get 
			{
				if (configPath == null)
					configPath = String.Format(@"{0}{1}{2}\", Environment.Path.Config.TrimEnd(new char[] {'\\'}), name.IndexOf('\\') == -1 ? "" : ".", name.IndexOf('\\') == -1 ? "" : name.Split('\\')[1]);
				return configPath;
			}
		}
		public string ConfigFile 
		{
			get { return ConfigPath + "Instance.config"; }
		}
		public string WebServerConfigFile 
		{
			get { return ConfigPath + "WebServer.config"; }
		}
		public string FileStorageConfigFile 
		{
			get { return ConfigPath + "FileStorageServer.config"; }
		}
		public string NotificationConfigFile 
		{
			get { return ConfigPath + "NotificationServer.config"; }
		}

		#region FileStorage
		private int fileStoragePort = 0;
		/// <summary>
		/// Zero means not loaded yet. Any read or parse failure caches 8182, so the file is not
		/// read again until Initialize resets the field. The setter goes through SetDefinition,
		/// which writes the port to the channel element of FileStorageConfigFile instead of the
		/// instance file.
		/// </summary>
		public int FileStoragePort 
		{
			get 
			{
				if (fileStoragePort == 0)
					try { fileStoragePort = Convert.ToInt32(GetDefinition("FileStoragePort")); }
					catch { fileStoragePort = 8182; }
				return fileStoragePort;
			}
			set { fileStoragePort = (int)SetDefinition("FileStoragePort", value); }
		}

		private string fileStoragePath = null;
		/// <summary>
		/// Normalized to exactly one trailing backslash. On failure the field stays null, so each
		/// later access tries the file again.
		/// </summary>
		public string FileStoragePath
		{
			get
			{
				if (fileStoragePath == null)
					try { fileStoragePath = GetDefinition("FileStoragePath").TrimEnd(new char[] {'\\'}) + "\\"; }
					catch { fileStoragePath = null; }
				return fileStoragePath;
			}
		}

		private string fileStorageCatalogPath = null;
		public string FileStorageCatalogPath
		{
			get
			{
				if (fileStorageCatalogPath == null)
					try { fileStorageCatalogPath = GetDefinition("FileStorageCatalogPath").TrimEnd(new char[] {'\\'}) + "\\"; }
					catch { fileStorageCatalogPath = null; }
				return fileStorageCatalogPath;
			}
		}

		private string fileStorageCatalogName = null;
		public string FileStorageCatalogName
		{
			// "LansaRel" for a plain name, or "LansaRel.Sales" for "HOST\Sales".
			get { return fileStorageCatalogName == null ? fileStorageCatalogName = "LansaRel" + (name.IndexOf('\\') == -1 ? "" : "." + name.Split('\\')[1]) : fileStorageCatalogName; }
		}

		private string rawFileStorageAccount = null;
		/// <summary>
		/// Stored encrypted and decrypted here. An empty stored value stays empty, and any failure,
		/// including a decryption failure, caches "". In the setter the field is assigned after
		/// SetDefinition, because SetDefinition calls Initialize, which clears this cache.
		/// </summary>
		internal string RawFileStorageAccount
		{
			get 
			{
				if (rawFileStorageAccount == null)
					try 
					{
						rawFileStorageAccount = GetDefinition("FileStorageAccount");
						if (rawFileStorageAccount != "")
							rawFileStorageAccount = Cryptography.Decrypt(rawFileStorageAccount, Environment.WindowsProductId.ToString());
					}
					catch { rawFileStorageAccount = ""; }
				return rawFileStorageAccount;
			}
			set 
			{ 
				SetDefinition("FileStorageAccount", value == "" ? "" : Cryptography.Encrypt(value, Environment.WindowsProductId.ToString()));
				rawFileStorageAccount = value;
			}
		}
		public string FileStorageAccount 
		{
			get { return RawFileStorageAccount.Split('\n')[0]; }
			set { RawFileStorageAccount = value; }
		}
		#endregion
		#region WebServer
		/// <summary>
		/// Typed as object so that null can mean "not loaded" for an enum value. Only "IIS",
		/// compared case-insensitively, selects IIS, and every other value or a failed read gives
		/// the other type.
		/// </summary>
		private object webServerType = null;
		public eWebServerType WebServerType
		{
			get
			{
				if (webServerType == null)
					try { webServerType = GetWebServerDefinition("Type").ToUpper() == "IIS" ? eWebServerType.IIS : eWebServerType.LansaRel; }
					catch { webServerType = eWebServerType.LansaRel; }
				return (eWebServerType)webServerType;
			}
		}

		private string webServerProtocol = null;
		public string WebServerProtocol
		{
			get
			{
				if (webServerProtocol == null)
					try { webServerProtocol = GetWebServerDefinition("Protocol"); }
					catch { webServerProtocol = "http"; }
				return webServerProtocol;
			}
		}

		private string webServerVirtualRoot = null;
		public string WebServerVirtualRoot
		{
			get
			{
				// Normalized to a single leading and trailing slash, so "app/" becomes "/app/".
				// The fallback uses the last folder of the root path, so "C:\Prog\X\" gives "/X/".
				if (webServerVirtualRoot == null)
					try { webServerVirtualRoot = "/" + GetWebServerDefinition("VirtualRoot").Trim(new char[] {'/'}) + "/"; }
					catch { webServerVirtualRoot = "/" + System.IO.Path.GetFileName(Environment.Path.Root.TrimEnd(new char[] {'\\'})) + "/"; }
				return webServerVirtualRoot;
			}
			set { webServerVirtualRoot = (string)SetWebServerDefinition("VirtualRoot", "/" + value.Trim(new char[] {'/'}) + "/"); }
		}

		private string webServerPhysicalPath = null;
		public string WebServerPhysicalPath
		{
			get
			{
				if (webServerPhysicalPath == null)
					try { webServerPhysicalPath = GetWebServerDefinition("PhysicalPath").TrimEnd(new char[] {'\\'}) + "\\"; }
					catch { webServerPhysicalPath = Environment.Path.Root + @"Inetpub\LansaRel Service\"; }
				return webServerPhysicalPath;
			}
		}
		#region License Virtual Root
		private string licenseVirtualRoot = null;
		public string LicenseVirtualRoot
		{
			get
			{
				// Outside the Enterprise edition the getter returns "" without caching, and the
				// setter does nothing.
				if (Core.Edition.Get() != eEdition.Enterprise)
					return "";
				if (licenseVirtualRoot == null)
					try { licenseVirtualRoot = "/" + GetWebServerDefinition("LicenseVirtualRoot").Trim(new char[] {'/'}) + "/"; }
					catch { licenseVirtualRoot = "/LansaRel License/"; }
				return licenseVirtualRoot;
			}
			set 
			{ 
				if (Core.Edition.Get() != eEdition.Enterprise)
					return;
				licenseVirtualRoot = (string)SetWebServerDefinition("LicenseVirtualRoot", "/" + value.Trim(new char[] {'/'}) + "/"); 
			}
		}

		private string licensePhysicalPath = null;
		public string LicensePhysicalPath
		{
			get
			{
				if (Core.Edition.Get() != eEdition.Enterprise)
					return "";
				if (licensePhysicalPath == null)
					try { licensePhysicalPath = GetWebServerDefinition("LicensePhysicalPath").TrimEnd(new char[] {'\\'}) + "\\"; }
					catch { licensePhysicalPath = Environment.Path.Root + @"Inetpub\License Service\"; }
				return licensePhysicalPath;
			}
		}
		#endregion

		#region WebServerAuthenticationMethod
		private string webServerAuthenticationMethod = null;
		public string WebServerAuthenticationMethod
		{
			get
			{
				if (webServerAuthenticationMethod == null)
					try { webServerAuthenticationMethod = GetWebServerDefinition("AuthenticationMethod").ToLower(); }
					catch { webServerAuthenticationMethod = "basic"; }
				return webServerAuthenticationMethod;
			}
			set { webServerAuthenticationMethod = (string)SetWebServerDefinition("AuthenticationMethod", value.ToLower()); }
		}
		#endregion
		#region WebServerPort
		private int webServerport = 0;

		public int WebServerPort
		{
			get 
			{
				if (webServerport == 0)
				{
					// The port comes from the config file for the non-IIS type or for https,
					// matched case-insensitively. Otherwise it is read from the ServerBindings of
					// IIS site 1 through ADSI.
					if (WebServerType == eWebServerType.LansaRel || String.Compare(WebServerProtocol, "https", true) == 0)
						try { webServerport = Convert.ToInt32(GetWebServerDefinition("Port")); }
						catch { webServerport = 1121; }
					else
					{
						DirectoryEntry d = null;
						try
						{
							d = new DirectoryEntry("IIS://" + System.Environment.MachineName + "/W3SVC/1");
							string s = null;

							// ServerBindings can be a single string or an array, and only the
							// first binding is used. A binding has the form "ip:port:host", so
							// ":80:" gives 80. Any failure gives 80, and the directory entry is
							// closed in finally.
							if (d.Properties["ServerBindings"].Value is string)
								s = d.Properties["ServerBindings"].Value.ToString();
							else
							{
								Array a = (Array)d.Properties["ServerBindings"].Value;
								s = a.GetValue(0).ToString();
							}

							webServerport = Convert.ToInt32(s.Split(':')[1]);
						}
						catch { webServerport = 80; }
						finally { if (d != null) d.Close(); }
					}
				}
				return webServerport;
			}
			// The value is persisted only for the non-IIS type. For IIS the assignment is silently
			// ignored.
			set { if (WebServerType == eWebServerType.LansaRel) webServerport = (int)SetWebServerDefinition("Port", value); }
		}
		#endregion
		#endregion
		#region EventPort
		private int eventPort = 0;
		public int EventPort 
		{
			get 
			{
				if (eventPort == 0)
					try { eventPort = Convert.ToInt32(GetDefinition("EventPort")); }
					catch { eventPort = 9798; }
				return eventPort;
			}
			set { eventPort = (int)SetDefinition("EventPort", value); }
		}
		#endregion

		#region OleDBConnectionString
		public string RawConnectionString
		{
			get { try { return GetDefinition("ConnectionString"); } catch { return ""; } }
		}
		private string oledbconnectionstring = null;
		/// <summary>
		/// Decrypted on first access. A failure throws InvalidDBConnection and leaves the field
		/// null, so the next access tries again. Each successful load also refreshes databaseType
		/// from the Provider key.
		/// </summary>
		internal string OleDBConnectionString 
		{
			get 
			{
				if (oledbconnectionstring == null)
				{
					try { oledbconnectionstring = Cryptography.Decrypt(RawConnectionString, Environment.WindowsProductId.ToString()); }
					catch { throw new Exception(RC.Messages.InvalidDBConnection); }

					databaseType = GetDatabaseType(GetConnectionStringValue(oledbconnectionstring, "Provider"));

					// Outside the Enterprise edition, if the MsSql server cannot be reached, this
					// tries the local "LansaRel" named instance. It persists that instance only
					// if it verifies. If the configured server is already on this machine, it only
					// waits 5 seconds and keeps the string.
					if (databaseType == eDatabaseType.MsSql && Edition.Get() != eEdition.Enterprise)
					{
						try { DBCommand.Verify(oledbconnectionstring); }
						catch 
						{
							string server = GetConnectionStringValue(oledbconnectionstring, "Data Source");
							if (server.ToUpper().StartsWith(System.Environment.MachineName.ToUpper() + @"\"))
								System.Threading.Thread.Sleep(5000);
							else
								try
								{
									string connectionString = SetConnectionStringValue(oledbconnectionstring, "Data Source", System.Environment.MachineName + @"\LansaRel");
									DBCommand.Verify(connectionString);
									// Going through the property setter persists the replacement
									// encrypted and stores it in the field, so the return below
									// gives the new string.
									OleDBConnectionString = connectionString;
								}
								catch {}
						}
					}
				}
				return oledbconnectionstring; 
			}
			set
			{
				SetDefinition("ConnectionString", Cryptography.Encrypt(value, Environment.WindowsProductId.ToString()));
				oledbconnectionstring = value;
				databaseType = GetDatabaseType(GetConnectionStringValue(oledbconnectionstring, "Provider"));
			}
		}

		/// <summary>
		/// Only these two provider names map to Oracle. Null and every other value give MsSql.
		/// </summary>
		public static eDatabaseType GetDatabaseType(string provider)
		{
			switch (provider != null ? provider.ToUpper() : null)
			{
				case "ORAOLEDB.ORACLE.1":
				case "MSDAORA":
					return eDatabaseType.Oracle;
			}
			return eDatabaseType.MsSql;
		}

		private eDatabaseType databaseType = eDatabaseType.MsSql;
		internal eDatabaseType DatabaseType{ get{ return databaseType; } }

		/// <summary>
		/// For Oracle these identifiers are returned in double quotes and the numeric type becomes
		/// Number. Other database types get the bare names and bigint.
		/// </summary>
		internal string SpecialFieldAudit{ get{ return databaseType != eDatabaseType.Oracle ? "Audit" : "\"Audit\"";} }
		internal string SpecialFieldComment{ get{ return databaseType != eDatabaseType.Oracle ? "Comment" : "\"Comment\"";} }
		internal string SpecialFieldSize{ get{ return databaseType != eDatabaseType.Oracle ? "Size" : "\"Size\"";} }
		internal string SpecialTypeNumber{ get{ return databaseType != eDatabaseType.Oracle ? "bigint" : "Number";} }

		/// <summary>
		/// Returns a compact form without the password: type, Data Source, Initial Catalog (only
		/// for MsSql) and User ID, separated by semicolons.
		/// </summary>
		public string ConnectionString
		{
			get
			{ 
				eDatabaseType dbtype = GetDatabaseType(Configuration.GetConnectionStringValue(OleDBConnectionString, "Provider")); 
				return eEnums.Get(dbtype) + ';' + Configuration.GetConnectionStringValue(OleDBConnectionString, "Data Source") + ';' +
					(dbtype == eDatabaseType.MsSql ? Configuration.GetConnectionStringValue(OleDBConnectionString, "Initial Catalog") + ';' : "") +
					Configuration.GetConnectionStringValue(OleDBConnectionString, "User ID");
			}
			set
			{
				// Parts are read as server;database;user, with an optional fourth part for the
				// password. With exactly three parts, the password is taken from the current
				// connection string.
				string[] values = value.Split(';');
				string passText;
				// This is the previous string, kept so it can be restored if the new database
				// turns out not to be a LansaRel one.
				try { passText = OleDBConnectionString; } catch { passText = ""; }
				bool nameExists = false;
				string password = values.Length == 3 ? Configuration.GetConnectionStringValue(passText, "Password", out nameExists) : values[3];
				// The nameExists flag is needed because a missing key returns "LansaRel", not
				// null.
				if (values.Length == 3 && !nameExists)
					throw new LansaRelException(RC.Messages.PasswordRequired, null);

				// The test string has no catalog, so verifying it first reports server or
				// credential errors as they are. A failure of the second check is then reported as
				// a bad database name. Swapping the two checks would blame the database name for
				// every failure.
				MakeConnectionString(values[0], values[1], values[2], password, out string connectionString, out string testConnectionString);
				try { DBCommand.Verify(testConnectionString); }
				catch (Exception x) { throw new LansaRelException(x.Message, x); }
				try { DBCommand.Verify(connectionString); }
				catch (Exception x) { throw new LansaRelException(String.Format(RC.Messages.InvalidDatabaseName, values[1]), x); }
				OleDBConnectionString = connectionString;

				// Used as a probe of the new database. Only a DatabaseConnectionFailed message
				// restores the previous string and throws. Other exceptions are ignored.
				try { Peers.Get(name, eActorType.User, null, null); }
				catch (Exception x) 
				{ 
					if (x.Message == RC.Messages.DatabaseConnectionFailed)
					{
						OleDBConnectionString = passText;
						throw new LansaRelException(RC.Messages.InvalidLansaRelDatabase, x);
					}
				} 

				try
				{
					// For the default instance the encrypted string is also written to the
					// registry value "PID". Any registry failure is ignored.
					if (Peers.IsDefaultInstance(name))
					{
						RegistryKey regkey = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\InstallRoot");
						regkey.SetValue("PID", Cryptography.Encrypt(connectionString, Environment.WindowsProductId.ToString()));
						regkey.Close();
					}
				}
				catch {}
			}
		}
		public static string MakeConnectionString(string ServerName, string DBName, string UserName, string Password)
		{
			string test, connection;
			MakeConnectionString(ServerName, DBName, UserName, Password, out connection, out test);
			return connection;
		}
		/// <summary>
		/// GetDatabaseType receives the database name here. Oracle strings get no Initial Catalog,
		/// so for Oracle both outputs are equal. For example, S, D, u, p give
		/// "Provider=SQLOLEDB;Data Source=S;User ID=u;Password=p;Initial Catalog=D;".
		/// </summary>
		public static void MakeConnectionString(string server, string database, string username, string password, out string connectionString, out string test)
		{
			bool isOracle = GetDatabaseType(database) == eDatabaseType.Oracle;
			test = String.Format("Provider={0};Data Source={1};User ID={2};Password={3};", isOracle ? "ORAOLEDB.ORACLE.1" : "SQLOLEDB", server, username, password);
			connectionString = test;
			if (!isOracle)
				connectionString += String.Format("Initial Catalog={0};", database);
		}
		/// <summary>
		/// Verifies the catalog-less string and returns the full one. Any failure from Verify
		/// reaches the caller.
		/// </summary>
		public static string TestConnectionString(string server, string database, string username, string password)
		{
			string connectionString, tesString;
			MakeConnectionString(server, database, username, password, out connectionString, out tesString);
			DBCommand.Verify(tesString);
			return connectionString;
		}
		public static string GetConnectionStringValue(string connectionString, string name){ return GetConnectionStringValue(connectionString, name, out bool nameExists); }
		/// <summary>
		/// Keys are trimmed and compared case-insensitively, and the first match wins. The value is
		/// everything after the first '=', so it may itself contain '='.
		/// </summary>
		public static string GetConnectionStringValue(string connectionString, string name, out bool succeeded)
		{
			succeeded = false;
			if (connectionString != null)
				foreach (string item in connectionString.Split(';'))
				{
					string nameItem = item.Split('=')[0].Trim();
					if (String.Compare(nameItem, name, true) == 0)
					{
						succeeded = true;
						return item.Substring(item.IndexOf('=') + 1).Trim();
					}
				}
			// A missing key or a null string yields "LansaRel". Use the out flag to tell this
			// apart from a real value.
			return "LansaRel";
		}
		/// <summary>
		/// Every occurrence of the matching segment's text is replaced, and the key is rewritten
		/// with the casing of name. A null value leaves an empty segment, for example "A=1;;C=3".
		/// If no key matches, the string is returned unchanged.
		/// </summary>
		public static string SetConnectionStringValue(string connectionString, string name, string value)
		{
			foreach (string item in connectionString.Split(';'))
			{
				string[] nameValue = item.Split('=');
				if (String.Compare(nameValue[0].Trim(), name, true) == 0)
					return connectionString.Replace(item, value == null ? "" : name + "=" + value);
			}
			return connectionString;
		}
		#endregion


		#region Description
		private string description;
		public string Description
		{
			get
			{
				if (description == null)
					try { description = GetDefinition("Description"); }
					catch { description = ""; }
				return description;
			}
			set { description = (string)SetDefinition("Description", value); }
		}
		#endregion

		#region AuditEnabled
		/// <summary>
		/// Typed as object so that null means "not loaded". A missing or unparsable value caches
		/// false.
		/// </summary>
		private object auditEnabled;
		public bool AuditEnabled 
		{
			get
			{
				if (auditEnabled == null)
					try { auditEnabled = Convert.ToBoolean(GetDefinition("AuditEnabled")); }
					catch { auditEnabled = false; }
				return (bool)auditEnabled;
			}
			set { auditEnabled = SetDefinition("AuditEnabled", value); }
		}
		#endregion

		private ArrayList pickupFolders = null;
		/// <summary>
		/// Read directly from ConfigFile with XmlDocument, not through cxFile. A load failure
		/// propagates. Each entry pairs the folder path, as key, with the Account attribute or
		/// null. A node that fails is skipped.
		/// </summary>
		public ArrayList PickupFolders
		{
			get 
			{
				if (pickupFolders == null)
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(ConfigFile);
					XmlNodeList nodes = doc.GetElementsByTagName("PickupFolder");
					pickupFolders = new ArrayList();
					for (int i = 0; i < nodes.Count; i++) 
					{
						try 
						{
							string account = null;
							try{ account = nodes.Item(i).Attributes["Account"].InnerText; } catch {}
							pickupFolders.Add( new DictionaryEntry( nodes.Item(i).InnerText, account));
						}
						catch {}
					}
				}
				return pickupFolders;
			}
			// The setter only requires the administrator role when no peer is set. It neither
			// reloads caches nor notifies the event server.
			set 
			{
				CheckRole_Privilege(peer);
				XmlDocument doc = new XmlDocument();
				doc.Load(ConfigFile);

				XmlNode node = doc.SelectSingleNode(@"configuration/PickupFolders");
				if (node != null)
					node.RemoveAll();
				else
				{
					XmlElement root = doc.DocumentElement;
					root.InsertAfter(doc.CreateElement("PickupFolders"), root.LastChild);
					node = doc.SelectSingleNode(@"configuration/PickupFolders");
				}

				foreach (DictionaryEntry item in value)
				{
					XmlElement elem = doc.CreateElement("PickupFolder");
					elem.InnerText = item.Key.ToString();
					if (item.Value != null)
						elem.SetAttribute("Account", item.Value.ToString());
					// Each element is inserted after the current first child. The list A, B, C is
					// therefore saved as A, C, B, but the field keeps the given order until the
					// next reload.
					node.InsertAfter(elem, node.FirstChild);
				}
				doc.Save(ConfigFile);
				pickupFolders = value;
			}
		}

		#endregion

		#region Initialization
		/// <summary>
		/// Reloads the instance file and clears the cached instance fields, so the next reads go
		/// back to the files. Web server fields are left alone. If loading fails, the fields are
		/// not cleared.
		/// </summary>
		internal void Initialize()
		{
			try
			{
				cxFile = new ConfigXmlFile(ConfigFile);
				fileStoragePort = 0;
				fileStoragePath = fileStorageCatalogPath = rawFileStorageAccount = null;
				eventPort = 0;
				oledbconnectionstring = description = null;
				auditEnabled = null;
			}
			catch(Exception x)
			{
                // A missing file or directory is reported as InstanceNotFound with the short
                // instance name. For example, "HOST\Sales" is reported as "Sales".
                if (x is System.IO.FileNotFoundException || x is System.IO.DirectoryNotFoundException)
					throw new LansaRelException(string.Format(RC.Messages.InstanceNotFound, name.IndexOf('\\') == -1 ? name : name.Split('\\')[1]), null);
				throw;
			}
		}
		internal void InitializeWebServer()
		{
			// Falls back to the shared WebServer.config in the base config directory when the
			// instance has no file of its own. Only the port, virtual root and authentication
			// method caches are cleared.
			webServerCxFile = new ConfigXmlFile(System.IO.File.Exists(WebServerConfigFile) ? WebServerConfigFile : Environment.Path.Config + "WebServer.config");
			webServerport = 0;
			webServerVirtualRoot = webServerAuthenticationMethod = null;
		}
		#endregion

		#region Peer settings read and write
		private ConfigXmlFile cxFile = null;
		private ConfigXmlFile webServerCxFile = null;
		private string name = null;
		private Peer peer = null;

		/// <summary>
		/// The two port keys skip cxFile. On every call they read the "port" attribute of the
		/// "channel" element from their own file.
		/// </summary>
		private string GetDefinition(string key)
		{
			if (key == "EventPort" || key == "FileStoragePort")
			{
				ConfigXmlFile cxf = new ConfigXmlFile(key == "EventPort" ? NotificationConfigFile : FileStorageConfigFile);
				return cxf.GetNodeAttribute("channel", "port").Value;
			}
			if (cxFile == null)
				Initialize();
			return cxFile[key];
		}
		private string GetWebServerDefinition(string key)
		{
			if (webServerCxFile == null)
				InitializeWebServer();
			return webServerCxFile[key];
		}

		/// <summary>
		/// ConnectionString and the two port keys skip the peer checks. Every other key needs a
		/// peer holding ManagePeerConfiguration. After that, every key requires the Windows
		/// administrator role. The value is returned unchanged so that setters can cache it.
		/// </summary>
		internal object SetDefinition(string key, object value)
		{
			bool specialCase = false;
			switch (key)
			{
				case "ConnectionString":
					break;
				case "EventPort":
				case "FileStoragePort":
					specialCase = true;
					break;
				default:
					if (peer == null)
						throw new LansaRelException(RC.Messages.MustbeAdmin, null);
					peer.Actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
					break;
			}
			CheckRole_Privilege(null);
			if (specialCase)
			{
				ConfigXmlFile cxf = new ConfigXmlFile(key == "EventPort" ? NotificationConfigFile : FileStorageConfigFile);
				cxf.GetNodeAttribute("channel", "port").Value = value.ToString();
				cxf.Save();
			}
			else
			{
				if (cxFile == null)
					Initialize();
				cxFile[key] = value.ToString();
				cxFile.Save();
			}
			// Reloads the file and clears the caches after every save, which is why callers assign
			// their field after this call returns.
			Initialize();
			if (peer != null) peer.EventServer.OnPeerSettingsChanged(null);
			return value;
		}
		/// <summary>
		/// Always requires a peer, and CheckRole_Privilege then checks both the administrator role
		/// and the peer's privilege.
		/// </summary>
		private object SetWebServerDefinition(string key, object value)
		{
			if (peer == null)
				throw new LansaRelException(RC.Messages.MustbeAdmin, null);
			CheckRole_Privilege(peer);
			if (webServerCxFile == null)
				InitializeWebServer();
			webServerCxFile[key] = value.ToString();
			webServerCxFile.Save();
			InitializeWebServer();
			if (peer != null) peer.EventServer.OnPeerSettingsChanged(null);
			return value;
		}
		#endregion
		#region Security
		internal static void CheckRole_Privilege(Peer peer)
		{
			WindowsIdentity user = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(user);
			if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
				throw new LansaRelException(RC.Messages.MustbeAdmin, null);
			if (peer != null) peer.Actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
		}
		#endregion

		#region Object Creation
		/// <summary>
		/// An instance built from a name alone has no peer. Writes of ordinary keys then throw
		/// MustbeAdmin, and no change notifications are sent.
		/// </summary>
		public Configuration(string name) { this.name = name; }
		public Configuration(Peer peer) : this(peer.Name) 
		{ 
			this.peer = peer; 
		}
		/// <summary>
		/// Fills the caches so the getters mostly return them without touching files. Because
		/// configPath is "", file paths become bare names such as "Instance.config". Zero ports are
		/// still read on first access, while an empty connection string is not decrypted.
		/// </summary>
		internal Configuration(Peer peer, SerializeConfig serialize) : this(peer.Name) 
		{ 
			DeSerializeClass(serialize);
		}
		#endregion

		#region Serialization Support
		public class SerializeConfig 
		{
			public int eventPort;
			public string description;
			public string fileStoragePath;
		}
		/// <summary>
		/// Goes through the getters, so this call may read the config files.
		/// </summary>
		public Configuration.SerializeConfig SerializeClass()
		{
			SerializeConfig serialize = new SerializeConfig();
			serialize.eventPort = EventPort;
			serialize.description = Description;
			serialize.fileStoragePath = FileStoragePath;			
			return serialize;
		}
		internal void DeSerializeClass(SerializeConfig serialize)
		{
			eventPort = serialize.eventPort;
			description = serialize.description == null ? "" : serialize.description;
			auditEnabled = false;
			configPath = "";
			rawFileStorageAccount = "";
			fileStorageCatalogName = "";
			fileStorageCatalogPath = "";
			fileStoragePath = serialize.fileStoragePath == null ? "" : serialize.fileStoragePath;
			fileStoragePort = 0;
			oledbconnectionstring = "";
			webServerAuthenticationMethod = "none";
			webServerPhysicalPath = "";
			webServerport = 0;
			webServerProtocol = "";
			webServerType = eWebServerType.Default;
			webServerVirtualRoot = "";
		}
		#endregion
	}
}
