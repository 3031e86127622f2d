using System;
using System.ComponentModel;
using LansaRel.Core;
using LansaRel.Controls;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using LansaRel.Events;
using LansaRel.Rdf;

namespace LansaRel.Explorer
{
	public struct ViewByItem
	{
		public int SchemaIdx;
		public int PropIdx;
		public string PropValue;
		public ViewByItem(int schemaIdx, int propIdx)
		{
			SchemaIdx = schemaIdx;
			PropIdx = propIdx;
			PropValue = "";
		}
		public ViewByItem(int schemaIdx, int propIdx, string propValue)
		{
			SchemaIdx = schemaIdx;
			PropIdx = propIdx;
			PropValue = propValue;
		}
	}

	public struct SchemaUpdateInfo
	{
		public enum UpdateType{Add, Remove, Update};
		public string PeerDisplayName;
		public string SchemaID;
		public UpdateType Type;
		public SchemaUpdateInfo(string peerDisplayName, string schemaID, UpdateType type)
		{
			PeerDisplayName = peerDisplayName;
			SchemaID = schemaID;
			Type = type;
		}
	}

	/// <summary>
	/// ESchema.
	/// </summary>
	public class ESchema
	{
		private bool viewbyOrderValid;
		private int[] propertiesViewbyOrder;

		public Schema Schema;
		public EPeer ePeer;

		public int [] PropertiesViewbyOrder
		{
			get
			{
				if(!viewbyOrderValid)
					SetPropertiesViewbyOrder();
				return propertiesViewbyOrder;
			}
		}
		public System.Collections.ArrayList Properties;
		public int Index;
		public string ID;
		public string Label;
		public eSchemaType Type;
		public int ViewByOrder;
		public int DisplayOrder;
		public string Urn;
		public string Description;
		public bool Enable;
		public bool FullDisplayName;

		public ESchema(EPeer ePeer, Schema schema, int index)
		{
			Schema = schema;
			this.ePeer = ePeer;
			Properties = new System.Collections.ArrayList();
			// Fixed size of 100 caps how many view-by entries this schema can hold.
			propertiesViewbyOrder = new int[100];
			Index = index;

			ID = schema.ID;
			Label = schema.Label;
			Type = schema.Type;
			Description = schema.Description;
			Urn = schema.Urn;
			ViewByOrder = schema.ViewByOrder;
			DisplayOrder = schema.DisplayOrder;
			Enable = schema.Enable;
			FullDisplayName = schema.FullDisplayName;
			Enumerator enProps = schema.EnumProps();
			while(enProps.MoveNext())
				Properties.Add(schema.GetProp(enProps.Current.ToString()));

			int count = Properties.Count;
			Schema.PropSpec [] props = new Schema.PropSpec[count];
			int [] orders = new int[count];
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				props[x] = spec;
				// Fields with no display order are given 100 + position, so they sort after
				// ordered fields in their original order, e.g. the third unordered field gets 103.
				orders[x++] = spec.DisplayOrder == -1 ? 100 + x : spec.DisplayOrder;
			}
			// Sorts the fields by their keys in place, so Properties ends up in display order.
			Array.Sort(orders, props);

			Properties.Clear();
			for(x = 0; x < count; x++)
				Properties.Add(props[x]);
			// Computed after sorting because the stored indices refer to positions in the sorted
			// Properties list.
			SetPropertiesViewbyOrder();
		}

		public void RefreshPropertiesViewbyOrder()
		{
			// Recomputed lazily when PropertiesViewbyOrder is next read.
			viewbyOrderValid = false;
		}

		/// <summary>
		/// Fills propertiesViewbyOrder with Properties indices sorted by ViewByOrder, padding
		/// unused slots with -1.
		/// </summary>
		private void SetPropertiesViewbyOrder()
		{
			int [] viewby = new int[100];
			int [] viewbyIdx = new int[100];
			int x = 0;
			int k = 0;
			int i;
			for(i = 0; i < 100; i++)
				propertiesViewbyOrder[i] = -1;
			for(i = 0; i < 100; i++)
			{
				// Unused slots get int.MaxValue, so after the sort they fall behind the k real
				// entries.
				viewby[i] = viewbyIdx[i] = int.MaxValue;
			}
			foreach(Schema.PropSpec spec in Properties)
			{
				if(spec.ViewByOrder != -1)
				{
					// Skips a field that is mapped to an enabled common schema, so it does not
					// show as its own grouping.
					if(!ePeer.Peer.Schemas.Common.Enable || ePeer.Peer.Schemas.Common.FindAssignedCommon(Schema.ID, spec.ID) == null)
					{
						viewby[k] = spec.ViewByOrder;
						viewbyIdx[k++] = x;
					}
				}
				x++;
			}

			// Ties in ViewByOrder may come out in any order, since Array.Sort is not stable.
			Array.Sort(viewby, viewbyIdx);
			for(i = 0; i < k; i++)
				propertiesViewbyOrder[i] = viewbyIdx[i];

			viewbyOrderValid = true;
		}

		public int GetPropIdx(string propId)
		{
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				// IDs match without regard to case; the first match wins and -1 means not found.
				if(string.Compare(spec.ID, propId, true) == 0)
					return x;
				x++;
			}
			return -1;
		}
		public Schema.PropSpec GetProp(string propId)
		{
			Schema.PropSpec retVal = null;
			foreach(Schema.PropSpec spec in Properties)
			{
				if(string.Compare(spec.ID, propId, true) == 0)
				{
					retVal = spec;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Labels match without regard to case; the first match wins and -1 means not found.
		/// </summary>
		public int GetPropIdxByLabel(string label)
		{
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				if(string.Compare(spec.Label, label, true) == 0)
					return x;
				x++;
			}
			return -1;
		}
	}

	/// <summary>
	/// The spaces (peers) the explorer shows, by index. Index 0 is the local peer once
	/// InitLocalPeer ran. Spaces added by the user are kept under HKCU ...\Peers\<name> (value
	/// PeerServer, and Username/Password when remembered); the Peers key's default value names
	/// the default space ("" for the local one).
	/// </summary>
	public class EPeers
	{
		public static ArrayList Peers = new ArrayList();

		private const string PeersRegPath = RC.LansaRelRegPath + "Peers";
		private static Hashtable guests = new Hashtable();
		private static Hashtable sessionCredentials = new Hashtable();
		private static ProgressDialog yesToAllPrgs = null;

		public static void Initialize()
		{
			lock (Peers)
			{
				Peers.Clear();
				guests.Clear();
			}
		}

		public static EPeer GetPeer(int peerIdx)
		{
			return (EPeer)Peers[peerIdx];
		}

		/// <summary>
		/// Index of the space, connecting it when it is not connected yet.
		/// </summary>
		public static int GetPeer(string name)
		{
			return GetPeer(name, true);
		}

		public static int GetPeer(string name, bool connect)
		{
			int idx = FindPeer(name);
			if (idx != -1 || !connect)
				return idx;

			if (IsLocalName(name))
			{
				InitLocalPeer();
				return 0;
			}

			string server, username, password;
			if (ReadPeer(name, out server, out username, out password))
			{
				Peer peer = server.StartsWith("http", StringComparison.OrdinalIgnoreCase) ?
					LansaRel.Core.Peers.Get(server, name, username, password) :
					LansaRel.Core.Peers.Get(server, eActorType.User, username, password);
				return AddPeer(peer, name, false);
			}

			// An instance on this computer, named without the computer part.
			if (string.Compare(name, System.Environment.MachineName, true) == 0 || LansaRel.Core.Peers.IsDefaultInstance(name))
			{
				InitLocalPeer();
				return 0;
			}
			foreach (string instance in ApplicationInstances.Enum())
			{
				if (string.Compare(instance, System.Environment.MachineName + "\\" + name, true) == 0)
					return AddPeer(LansaRel.Core.Peers.Get(instance, eActorType.User, null, null), name, false);
			}
			return -1;
		}

		/// <summary>
		/// Index of a connected space by name, or -1.
		/// </summary>
		public static int FindPeer(string name)
		{
			lock (Peers)
			{
				if (IsLocalName(name))
					return Peers.Count > 0 && GetPeer(0).Peer != null ? 0 : -1;
				for (int i = 0; i < Peers.Count; i++)
				{
					EPeer ePeer = GetPeer(i);
					if (ePeer.Peer != null && !ePeer.IsGuest && string.Compare(ePeer.DisplayName, name, true) == 0)
						return i;
				}
			}
			return -1;
		}

		private static bool IsLocalName(string name)
		{
			return name == null || name.Length == 0 ||
				Peers.Count > 0 && GetPeer(0).Peer != null && string.Compare(GetPeer(0).DisplayName, name, true) == 0;
		}

		/// <summary>
		/// Connects the local peer as index 0.
		/// </summary>
		public static void InitLocalPeer()
		{
			lock (Peers)
			{
				if (Peers.Count > 0 && GetPeer(0).Peer != null)
					return;
				Peer local = LansaRel.Core.Peers.LocalPeer;
				EPeer ePeer = new EPeer(local, local.Name, false);
				if (Peers.Count == 0)
					Peers.Add(ePeer);
				else
					Peers[0] = ePeer;
			}
		}

		/// <summary>
		/// Whether the local peer can be reached (it is connected if it was not yet).
		/// </summary>
		public static bool IsLocalPeerAlive
		{
			get
			{
				try
				{
					InitLocalPeer();
				}
				catch (Exception)
				{
				}
				return Peers.Count > 0 && GetPeer(0).Peer != null;
			}
		}

		/// <summary>
		/// Adds a connected peer under a display name, or returns the index it already has.
		/// </summary>
		public static int AddPeer(Peer peer, string displayName, bool isGuest)
		{
			lock (Peers)
			{
				for (int i = 0; i < Peers.Count; i++)
				{
					EPeer ePeer = GetPeer(i);
					if (ePeer.Peer == peer || ePeer.IsGuest == isGuest && ePeer.Peer != null && string.Compare(ePeer.DisplayName, displayName, true) == 0)
						return i;
				}
				if (Peers.Count == 0)
					Peers.Add(new EPeer(null, "", false));
				Peers.Add(new EPeer(peer, displayName, isGuest));
				return Peers.Count - 1;
			}
		}

		/// <summary>
		/// The peer a collaboration came from, reached as a guest of the actor; the local peer for
		/// a local source.
		/// </summary>
		public static int AddPeer(string sourcePeerName, string actorId)
		{
			if (sourcePeerName == null || sourcePeerName.Length == 0 || LansaRel.Core.Peers.IsDefaultInstance(sourcePeerName))
			{
				InitLocalPeer();
				return 0;
			}
			string key = sourcePeerName.ToLower() + "\n" + actorId;
			lock (Peers)
			{
				if (guests.Contains(key))
					return (int)guests[key];
			}
			int idx = AddPeer(LansaRel.Core.Peers.GuestGet(sourcePeerName, actorId), sourcePeerName, true);
			lock (Peers)
			{
				guests[key] = idx;
			}
			return idx;
		}

		/// <summary>
		/// Registers a space and connects it; false (with a message) when the name is taken or
		/// the connection fails.
		/// </summary>
		public static bool AddPeer(string server, string name, string username, string password, bool rememberPassword)
		{
			if (Exist(name))
			{
				MessageBox2.Show(string.Format(RC.Messages.PeerAlreadyAdded, name), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			RegistryKey key = Registry.CurrentUser.CreateSubKey(PeersRegPath + "\\" + name);
			key.SetValue("Name", name);
			key.SetValue("PeerServer", server);
			if (username != null && username.Length != 0)
				key.SetValue("Username", username);
			if (rememberPassword && password != null)
				key.SetValue("Password", ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
			key.Close();
			sessionCredentials[name.ToLower()] = password;

			try
			{
				if (GetPeer(name, true) != -1)
					return true;
			}
			catch (Exception e)
			{
				ExceptionWrapper.Show(e, null, RC.Exceptions.GetPeer, name);
			}
			return false;
		}

		private static bool ReadPeer(string name, out string server, out string username, out string password)
		{
			server = username = password = null;
			RegistryKey key = Registry.CurrentUser.OpenSubKey(PeersRegPath + "\\" + name);
			if (key == null)
				return false;
			server = (string)key.GetValue("PeerServer", name);
			username = (string)key.GetValue("Username", null);
			byte[] stored = key.GetValue("Password", null) as byte[];
			key.Close();

			if (stored != null)
				password = Encoding.UTF8.GetString(ProtectedData.Unprotect(stored, null, DataProtectionScope.CurrentUser));
			else if (sessionCredentials.Contains(name.ToLower()))
				password = (string)sessionCredentials[name.ToLower()];
			return true;
		}

		/// <summary>
		/// Removes a space from the list and from the registry.
		/// </summary>
		public static bool RemovePeer(string name)
		{
			bool removed = false;
			lock (Peers)
			{
				int idx = FindPeer(name);
				if (idx > 0)
				{
					// Indexes of the other peers stay valid: the entry is left as an unconnected
					// placeholder.
					Peers[idx] = new EPeer(null, name, false);
					removed = true;
				}
			}
			RegistryKey key = Registry.CurrentUser.OpenSubKey(PeersRegPath, true);
			if (key != null)
			{
				if (key.OpenSubKey(name) != null)
				{
					key.DeleteSubKeyTree(name);
					removed = true;
				}
				if (string.Compare((string)key.GetValue("", ""), name, true) == 0)
					key.DeleteValue("", false);
				key.Close();
			}
			sessionCredentials.Remove(name.ToLower());
			return removed;
		}

		public static bool Exist(string name)
		{
			foreach (string peer in EnumPeers())
				if (string.Compare(peer, name, true) == 0)
					return true;
			return false;
		}

		/// <summary>
		/// Names of the registered spaces.
		/// </summary>
		public static ArrayList EnumPeers()
		{
			return new ArrayList(EnumPeersInfo().Keys);
		}

		/// <summary>
		/// Registered spaces: name to peer server.
		/// </summary>
		public static Hashtable EnumPeersInfo()
		{
			// Registry key names are case-insensitive (and Mono keeps them lower-case), so the
			// table is too and the name as typed is kept in the key's Name value.
			Hashtable peers = new Hashtable(StringComparer.OrdinalIgnoreCase);
			RegistryKey key = Registry.CurrentUser.OpenSubKey(PeersRegPath);
			if (key != null)
			{
				foreach (string name in key.GetSubKeyNames())
				{
					RegistryKey sub = key.OpenSubKey(name);
					peers[(string)sub.GetValue("Name", name)] = sub.GetValue("PeerServer", name);
					sub.Close();
				}
				key.Close();
			}
			return peers;
		}

		/// <summary>
		/// The registry key (with a trailing backslash) where the explorer keeps settings of the
		/// space of this index.
		/// </summary>
		public static string GetPeerRegKey(int peerIdx)
		{
			return PeersRegPath + "\\" + GetPeer(peerIdx).DisplayName + "\\";
		}

		public static string DefaultPeerName
		{
			get
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(PeersRegPath);
				if (key == null)
					return "";
				string name = (string)key.GetValue("", "");
				key.Close();
				return name;
			}
			set
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(PeersRegPath);
				key.SetValue("", value == null ? "" : value);
				key.Close();
			}
		}

		public static EPeer DefaultPeer
		{
			get
			{
				int idx = GetPeer(DefaultPeerName, true);
				return idx == -1 ? null : GetPeer(idx);
			}
		}

		public static bool DefaultPeerSupports(Peer.eNewFeature feature)
		{
			EPeer peer = DefaultPeer;
			return peer != null && peer.Peer.Supports(feature);
		}

		/// <summary>
		/// A space name for the wizard: not empty, no invalid characters and, when newSpace, not
		/// registered yet. Tells the user why not.
		/// </summary>
		public static bool ValidateSpaceName(string name, bool newSpace)
		{
			string message = null;
			if (name.Length == 0)
				message = RC.Messages.EmptyNamePropmt;
			else if (name.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) != -1)
				message = string.Format(RC.AddPeerDialog.InvalidCharInPeerName, name);
			else if (newSpace && Exist(name))
				message = string.Format(RC.Messages.PeerAlreadyAdded, name);

			if (message == null)
				return true;
			MessageBox2.Show(message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		/// <summary>
		/// A typed space address ("computer" or "computer\\instance").
		/// </summary>
		public static bool ValidateSpace(string space)
		{
			string computer = space.Split('\\')[0];
			string message = null;
			if (computer.Length == 0)
				message = RC.Messages.EmptyNamePropmt;
			else if (computer.Length > 15)
				message = string.Format(RC.AddPeerDialog.LongComputerName, 15);
			else if (computer.IndexOfAny(new char[] { '/', ':', '*', '?', '"', '<', '>', '|', ' ' }) != -1)
				message = string.Format(RC.AddPeerDialog.InvalidCharInPeerName, space);

			if (message == null)
				return true;
			MessageBox2.Show(message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		/// <summary>
		/// Routes the peer's events to the explorer's views.
		/// </summary>
		public static void SetPeerEvent(Peer peer)
		{
			EventServer es = peer.EventServer;
			if (es == null)
				return;
			EventSink sink = new EventSink(peer.Name);
			try
			{
				Subscribe(es, sink);
			}
			catch (System.Runtime.Remoting.RemotingException)
			{
				// The peer's notification service is not reachable: the views then show changes
				// when they are refreshed rather than as they happen.
			}
			catch (System.Net.Sockets.SocketException)
			{
			}
		}

		private static void Subscribe(EventServer es, EventSink sink)
		{
			es.PeerStatusChanged += new PeerStatusChangedEventHandler(sink.OnPeerStatusChanged);
			es.AccessLevelChanged += new AccessLevelChangedEventHandler(sink.OnAccessLevelChanged);
			es.AccessLevelActorChanged += new AccessLevelActorChangedEventHandler(sink.OnAccessLevelActorChanged);
			es.ActorPrivilegeChanged += new ActorPrivilegeChangedEventHandler(sink.OnActorPrivilegeChanged);
			es.AssociatedDocumentTypeChanged += new AssociatedDocumentTypeChangedEventHandler(sink.OnAssociatedDocumentTypeChanged);
			es.AssociatedDriverChanged += new AssociatedDriverChangedEventHandler(sink.OnAssociatedDriverChanged);
			es.DocumentRenamed += new DocumentRenamedEventHandler(sink.OnDocumentRenamed);
			es.DocumentAdded += new DocumentAddedEventHandler(sink.OnDocumentAdded);
			es.DocumentStatusChanged += new DocumentStatusChangedEventHandler(sink.OnDocumentStatusChanged);
			es.DocumentDeletedChanged += new DocumentDeletedChangedEventHandler(sink.OnDocumentDeletedChanged);
			es.DocumentAccessLevelChanged += new DocumentAccessLevelChangedEventHandler(sink.OnDocumentAccessLevelChanged);
			es.DocumentOpened += new DocumentOpenedEventHandler(sink.OnDocumentOpened);
			es.DocumentReturned += new DocumentReturnedEventHandler(sink.OnDocumentReturned);
			es.DocumentVersionCountChanged += new DocumentVersionCountChangedEventHandler(sink.OnDocumentVirsionCountChanged);
			es.DocumentExpiryDateChanged += new DocumentExpiryDateChangedEventHandler(sink.OnDocumentExpiryDateChanged);
			es.CollaborationReceived += new CollaborationReceivedEventHandler(sink.OnCollaborationReceived);
			es.CollaborationReceivedDeActive += new CollaborationReceivedDeActiveEventHandler(sink.OnCollaborationReceivedDeActive);
			es.CollaborationSent += new CollaborationSentEventHandler(sink.OnCollaborationSent);
			es.CollaborationSentDeActive += new CollaborationSentDeActiveEventHandler(sink.OnCollaborationSentDeActive);
			es.SchemaAdded += new SchemaAddedEventHandler(sink.OnSchemaAdded);
			es.SchemaRemoved += new SchemaRemovedEventHandler(sink.OnSchemaRemoved);
			es.SchemaUpdated += new SchemaUpdatedEventHandler(sink.OnSchemaUpdated);
		}

		/// <summary>
		/// Adds a file to the peer; when a document of that name exists the user chooses to
		/// replace it (as a new version), skip it (No) or stop (Cancel).
		/// </summary>
		public static DialogResult AddDocument(ProgressDialog prgs, Peer peer, string path, RDF rdf, eAddDocumentOption option, out Document doc)
		{
			doc = null;
			try
			{
				doc = peer.Documents.Add(path, rdf, option);
				return DialogResult.OK;
			}
			catch (DocumentAlreadyExistException e)
			{
				FileInfo fi = new FileInfo(path);
				DialogResult res = ConfirmReplace(prgs, e.Document, fi.Length, fi.LastWriteTime);
				if (res != DialogResult.Yes)
					return res;
				e.Document.CheckIn(path, true);
				doc = e.Document;
				return DialogResult.OK;
			}
		}

		/// <summary>
		/// Copies a document to the peer, as AddDocument(path) does for files.
		/// </summary>
		public static DialogResult AddDocument(ProgressDialog prgs, Peer peer, Document source, RDF rdf, eAddDocumentOption option, out Document doc)
		{
			doc = null;
			try
			{
				doc = peer.Documents.Add(source, rdf, option);
				return DialogResult.OK;
			}
			catch (DocumentAlreadyExistException e)
			{
				DialogResult res = ConfirmReplace(prgs, e.Document, source.Size,
					DateTime.FromFileTime(Convert.ToInt64(source.GetPropertyValue("File", "LastWriteTime"))));
				if (res != DialogResult.Yes)
					return res;
				string tmp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				Directory.CreateDirectory(tmp);
				tmp = Path.Combine(tmp, source.Name);
				try
				{
					source.GetVersion(null).File.CopyTo(tmp);
					e.Document.CheckIn(tmp, true);
				}
				finally
				{
					System.IO.File.Delete(tmp);
					Directory.Delete(Path.GetDirectoryName(tmp));
				}
				doc = e.Document;
				return DialogResult.OK;
			}
		}

		private static DialogResult ConfirmReplace(ProgressDialog prgs, Document existing, long srcSize, DateTime srcModified)
		{
			if (prgs != null && prgs == yesToAllPrgs)
				return DialogResult.Yes;

			if (prgs != null) prgs.Stop();
			ConfirmReplaceForm confirmer = new ConfirmReplaceForm(existing.Name, prgs != null && prgs.Count > 1);
			DialogResult res = confirmer.Show(existing.Size,
				DateTime.FromFileTime(Convert.ToInt64(existing.GetPropertyValue("File", "LastWriteTime"))), srcSize, srcModified);
			if (prgs != null) prgs.Start();

			switch (res)
			{
				case DialogResult.OK:
					yesToAllPrgs = prgs;
					return DialogResult.Yes;
				case DialogResult.Cancel:
					if (prgs != null) prgs.End();
					return DialogResult.Cancel;
				default:
					return res;
			}
		}

		/// <summary>
		/// Fetches a received document into the local space and opens it.
		/// </summary>
		public static Document PickUpReceived(ProgressDialog prgs, string actorId, int activityId, out int openActId)
		{
			InitLocalPeer();
			return LansaRel.Core.Peers.LocalPeer.Documents.PickUpReceived(actorId, activityId, out openActId);
		}

		/// <summary>
		/// Returns (checks in) an opened document of the open activity.
		/// </summary>
		public static void ReturnDocument(ProgressDialog prgs, Document doc, int openActId, bool ignoreVersionChangeException)
		{
			doc.Return(openActId, ignoreVersionChangeException);
		}
	}
}
