using System;
using System.Net;
using System.Collections;
using System.Security.Principal;

using LansaRel.Rdf;
using LansaRel.Events;

namespace LansaRel.Core
{
	/// <summary>
	/// A document space (instance) opened by an actor. A local peer works on its database and
	/// file storage directly; a remote peer goes through the peer's web service.
	/// </summary>
	public class Peer
	{
		private const string FileStorageToken = "decafbad-baad-baad-baad-decafbaaaaad";

		private string name;
		private string ip;
		private bool isRemote;
		private bool isGuest;
		private string url;
		private string username;
		private string password;
		private Actor actor;
		private Configuration config;
		private EventServer eventServer;
		private RdfDB rdfDB;
		private Schemas schemas;
		private Documents documents;
		private Activities activities;
		private Actors actors;
		private AccessLevels accessLevels;
		private DocumentsType documentsType;
		private Audits audits;
		private Space documentSpace;
		private PublishServer publishServer;
		private global::LansaRel.FileStorage.FileStorage fileStorage;

		/// <summary>
		/// Client of the remote peer's web service; null for a local peer.
		/// </summary>
		internal LansaRelService.LansaRel lansarelService;

		#region Constructors

		/// <summary>
		/// Opens an instance ("machine" or "machine\instance"; empty for this machine's default
		/// instance) as the current user, or as username/password when given.
		/// </summary>
		internal Peer(string instanceName, eActorType actorType, string username, string password)
		{
			this.name = NormalizeName(instanceName);
			this.username = username;
			this.password = password;
			if (Peers.IsLocalPeer(this.name))
				InitLocal(username == null || username.Length == 0 ? WindowsIdentity.GetCurrent() : Logon(username, password));
			else
				InitRemote(null);
		}

		/// <summary>
		/// Opens the space of a peer's web service (url, e.g. http://host/LansaRel) as
		/// username/password.
		/// </summary>
		internal Peer(string url, string space, string username, string password)
		{
			this.name = space == null || space.Length == 0 ? new Uri(url).Host : space;
			this.username = username;
			this.password = password;
			InitRemote(url);
		}

		/// <summary>
		/// Opens a local instance as the given (authenticated) identity.
		/// </summary>
		internal Peer(string instanceName, IIdentity identity)
		{
			this.name = NormalizeName(instanceName);
			if (identity == null || !identity.IsAuthenticated)
				throw new LansaRelException(RC.Messages.UnknownUsernamePassword, null);
			InitLocal(identity);
		}

		/// <summary>
		/// Opens an instance as its guest account, for collaboration between peers; the actor is
		/// actorID when given.
		/// </summary>
		internal Peer(string instanceName, string actorID, string guestUsername, string guestPassword, bool guest)
		{
			this.name = NormalizeName(instanceName);
			this.isGuest = guest;
			this.username = guestUsername;
			this.password = guestPassword;
			if (Peers.IsLocalPeer(this.name))
			{
				InitLocal(WindowsIdentity.GetCurrent());
				if (actorID != null)
					this.actor = new Actor(this, actorID);
			}
			else
				InitRemote(null);
		}

		/// <summary>
		/// An empty name, "localhost", "loopback", "." and this machine's IPs stand for this
		/// machine; an instance part is kept.
		/// </summary>
		private static string NormalizeName(string instanceName)
		{
			if (instanceName == null || instanceName.Length == 0 || instanceName == ".")
				return System.Environment.MachineName;
			string[] parts = instanceName.Split(new char[] {'\\'}, 2);
			if (Peers.IsLocalPeer(parts[0]))
				return System.Environment.MachineName + (parts.Length == 2 ? "\\" + parts[1] : "");
			return instanceName;
		}

		/// <summary>
		/// Checks username ("domain\\name" or "name") and password; the identity of the account.
		/// </summary>
		private static IIdentity Logon(string username, string password)
		{
			string domain = null;
			string account = username;
			if (username.IndexOf('\\') != -1)
			{
				domain = username.Split('\\')[0];
				account = username.Split('\\')[1];
			}
			IntPtr token = IntPtr.Zero;
			ActorLAN.Logon(account, password, domain, ref token);
			return new GenericIdentity(username, "LogonUser");
		}

		private void InitLocal(IIdentity identity)
		{
			this.isRemote = false;
			this.ip = ActorPeer.GetIP(this.name);
			this.config = new Configuration(this);
			this.rdfDB = new RdfDB(this);
			this.actor = new Actor(this, identity);
			InitObjects();
			this.fileStorage = (global::LansaRel.FileStorage.FileStorage)Activator.GetObject(typeof(global::LansaRel.FileStorage.FileStorage),
				string.Format("tcp://{0}:{1}/FileStorage", "localhost", config.FileStoragePort));
			this.fileStorage.ConnectionString = FileStorageToken;
			this.fileStorage.FileStoragePath = config.FileStoragePath;
			this.fileStorage.IdxSrvCatalogName = config.FileStorageCatalogName;
		}

		/// <summary>
		/// A remote peer: its web service at url, or found by the instance's published endpoint.
		/// </summary>
		private void InitRemote(string url)
		{
			this.isRemote = true;
			if (url == null)
			{
				UdpInfo info = ActorPeer.GetUdpInfo(this.name);
				if (info == null)
					throw new UnderlyingConnectionFailedException(this.name, RC.Messages.WebSpecifiedPeerNotAccessible, null);
				url = string.Format("{0}://{1}:{2}/{3}", info._protocol, info._ip, info._port, info._webRoot.Trim('/'));
			}
			this.url = url.TrimEnd('/');
			this.ip = ActorPeer.GetIP(new Uri(this.url).Host);
			this.config = new Configuration(this.name);
			Initialize();
			InitObjects();
			// Files go to and from the peer's file storage service (uploads named guid_name).
			this.fileStorage = (global::LansaRel.FileStorage.FileStorage)Activator.GetObject(typeof(global::LansaRel.FileStorage.FileStorage),
				string.Format("tcp://{0}:{1}/FileStorage", this.ip, config.FileStoragePort));
			this.fileStorage.ConnectionString = FileStorageToken;
		}

		private void InitObjects()
		{
			// A remote peer's events come from the notification service of its machine, as its files
			// come from its file storage service.
			this.eventServer = new EventServer();
			this.eventServer.Connect(this.ip, config.EventPort);
			this.schemas = new Schemas(this);
			this.documents = new Documents(this);
			this.activities = new Activities(this);
			this.actors = new Actors(this);
			this.accessLevels = new AccessLevels(this);
			this.documentsType = new DocumentsType(this);
			this.audits = new Audits(this);
			this.publishServer = new PublishServer(this);
		}

		/// <summary>
		/// (Re)connects the web service client of a remote peer.
		/// </summary>
		internal void Initialize()
		{
			if (!isRemote)
				return;
			LansaRelService.LansaRel service = new LansaRelService.LansaRel();
			service.Url = this.url + "/LansaRel.asmx";
			service.Timeout = Environment.ClientTimeOut;
			if (username != null && username.Length > 0)
				service.Credentials = new NetworkCredential(username, password);
			else
				service.Credentials = CredentialCache.DefaultCredentials;
			service.CookieContainer = new CookieContainer();
			this.lansarelService = service;
			this.actor = new Actor(service.Actors_Get(""), this);
		}

		#endregion

		#region Properties

		public string Name { get { return name; } }
		public string IP { get { return ip; } }
		public bool IsRemote { get { return isRemote; } }
		public bool IsGuest { get { return isGuest; } }
		public Actor Actor { get { return actor; } }
		public Configuration Config { get { return config; } }
		public EventServer EventServer { get { return eventServer; } }
		internal RdfDB RdfDB { get { return rdfDB; } }
		public Schemas Schemas { get { return schemas; } }
		public Documents Documents { get { return documents; } }
		public Activities Activities { get { return activities; } }
		public Actors Actors { get { return actors; } }
		public AccessLevels AccessLevels { get { return accessLevels; } }
		public DocumentsType DocumentsType { get { return documentsType; } }
		public Audits Audits { get { return audits; } }
		public PublishServer PublishServer { get { return publishServer; } }
		internal global::LansaRel.FileStorage.FileStorage FileStorage { get { return fileStorage; } }

		/// <summary>
		/// The space's root document (ID 0), which holds the space-wide permissions and audits.
		/// </summary>
		public Space DocumentSpace
		{
			get
			{
				if (documentSpace == null)
					documentSpace = new Space(this, 0);
				return documentSpace;
			}
		}

		/// <summary>
		/// True for this machine's default instance.
		/// </summary>
		public bool IsDefaultInstance
		{
			get { return !isRemote && name.IndexOf('\\') == -1; }
		}

		#endregion

		/// <summary>
		/// True while the instance's file storage service answers on its port.
		/// </summary>
		public bool Status
		{
			get
			{
				try
				{
					using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
					{
						client.Connect("localhost", config.FileStoragePort);
						return true;
					}
				}
				catch (System.Net.Sockets.SocketException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Starts the instance's services (fshost processes).
		/// </summary>
		public void Start()
		{
			actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			new ApplicationInstances().Start(name);
		}

		/// <summary>
		/// Stops the instance's services that this process started.
		/// </summary>
		public void Stop()
		{
			actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			new ApplicationInstances().Stop(name);
		}

		/// <summary>
		/// Reports the move of one stored file: Count files in all, Current of them moved before
		/// this one; setting Cancel stops the move.
		/// </summary>
		public delegate void ChangeStorageProgressEvent(long Count, long Current, string Name, ref bool Cancel);

		/// <summary>
		/// Moves the file storage of this local peer to path, kept under the account
		/// username/password when one is given: every stored file is moved, then the instance
		/// settings name the new folder and account. A cancelled move puts the moved files back and
		/// keeps the settings.
		/// </summary>
		public void ChangeStorage(string path, string username, string password, ChangeStorageProgressEvent progress)
		{
			actor.CheckPrivilege(ePrivilege.ManagePeerConfiguration);
			string oldPath = config.FileStoragePath;
			path = path.TrimEnd('\\') + "\\";
			System.IO.Directory.CreateDirectory(path);
			ArrayList files = fileStorage.GetFileList();
			ArrayList moved = new ArrayList();
			bool cancel = false;
			foreach (string file in files)
			{
				if (progress != null)
					progress(files.Count, moved.Count, file, ref cancel);
				if (cancel)
					break;
				System.IO.File.Move(oldPath + file, path + file);
				moved.Add(file);
			}
			if (cancel)
			{
				foreach (string file in moved)
					System.IO.File.Move(path + file, oldPath + file);
				return;
			}
			config.SetDefinition("FileStoragePath", path);
			config.FileStorageAccount = username == null || username.Length == 0 ? "" : username + "\n" + password;
			fileStorage.FileStoragePath = config.FileStoragePath;
		}

		/// <summary>
		/// Features added in later versions of the peer's web service.
		/// </summary>
		public enum eNewFeature
		{
			MultiClient,
			Checkouts,
			AceessLevelFlag,
			AvailabelActors,
			Listing,
			Publish,
			Count,
			AdvancedRDQL,
		}

		/// <summary>
		/// A local peer runs this version and has every feature; a remote peer is not known to
		/// have any.
		/// </summary>
		public bool Supports(eNewFeature feature)
		{
			return !isRemote;
		}

		/// <summary>
		/// Gives the result columns of numbers and dates their types, so that they sort by value.
		/// </summary>
		internal void rdf_OnAddingPredicate(object sender, string predicate, out Type type)
		{
			type = typeof(string);
			try
			{
				string ns = Util.GetNamespace(predicate);
				string propID = Util.GetResourceName(predicate);
				foreach (Schema schema in schemas.Enum().GetArrayList())
				{
					if (string.Compare(schema.Urn, ns, true) == 0)
					{
						switch (schema.GetProp(propID).Type)
						{
							case eSchemaPropSpecType.Number:
								type = typeof(long);
								break;
							case eSchemaPropSpecType.DateTime:
								type = typeof(long);
								break;
						}
						return;
					}
				}
			}
			catch {}
		}
	}
}
