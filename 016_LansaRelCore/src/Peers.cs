/*
 * Opens Peer connections to instances, checks them and caches them, and moves publish lists
 * between this library and a publishing service. The static constructor of Peers runs before any
 * Peers member is used. It registers a TCP remoting server channel, loads the client remoting
 * config and hooks assembly resolution. Each Get overload runs BeforeGet (licence and
 * remote-session checks), then builds a Peer, then runs AfterGet (privilege check, local-peer
 * capture and caching), in that order. PeersCache and _localPeer are static state shared by every
 * overload. PublishServer uses the nested Converter to map PublishList and PublishDocument to the
 * service types, attaching document content and metadata XML before it calls the service.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using LansaRel.Init;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Microsoft.Win32;

using System.Security.Principal;

namespace LansaRel.Core
{
    using PublishingService = global::LansaRel.Publishing.Core;

    /// <summary>
    /// Static entry point for getting Peer objects; every successful Get and GuestGet call stores
    /// its Peer in PeersCache.
    /// </summary>
    public class Peers
    {
        /// <summary>
        /// Passed to GetSystemMetrics in BeforeGet; the code treats a nonzero result as running
        /// inside a remote desktop session.
        /// </summary>
        private const int SM_REMOTESESSION = 0x1000;

        /// <summary>
        /// Runs once per AppDomain. Every exception is logged and swallowed, so Peers stays usable
        /// even when the channel cannot be registered.
        /// </summary>
        static Peers()
        {
            PeersCache = new Hashtable();
            _localPeer = null;
            try
            {
                // to register Fs server channel
                foreach (IChannel channel in ChannelServices.RegisteredChannels)
                {
                    // If a channel with this name is already registered, the constructor returns
                    // at once, which also skips the config file and the AssemblyResolve hook
                    // below.
                    if (channel.ChannelName == "LansaRelClients")
                        return;
                }
                {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "LansaRelClients";
                    // Tries ports upward from the lower bound until a registration succeeds; with
                    // a range starting at 5000 and port 5000 busy, the SocketException is caught
                    // and 5001 is tried next.
                    for (int i = Environment.ClientChannelPortRange[0]; ; i++)
                        try
                        {
                            properties["port"] = i;
                            // A provider serves one channel, so each attempt gets its own.
                            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                            // Full lets the binary formatter deserialize types such as object
                            // references and delegates, which the Low level rejects.
                            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
                            ChannelServices.RegisterChannel(new TcpServerChannel(properties, serverProvider), false);
                            break;
                        }
                        catch (SocketException e)
                        {
                            // Only a failure on the upper bound of the range is logged; failures
                            // on earlier ports are silent, and the loop continues past that port.
                            if (i == Environment.ClientChannelPortRange[1])
                                Log.MakeLog(new LansaRelException(string.Format(RC.Messages.ClientChannelPortConflicted, i), e));
                        }
                    // Loaded only after the server channel exists, and only on the path that
                    // registered it.
                    RemotingConfiguration.Configure(Environment.Path.PublishingClientConfigFile, false);
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
            }
            catch (Exception e)
            {
                Log.MakeLog(e);
            }
        }

        static Hashtable PeersCache;
        static Peer _localPeer;
        public static Peer LocalPeer
        {
            get
            {
                if (_localPeer == null)
                    _localPeer = Get(null, eActorType.User, null, null);
                return _localPeer;
            }
        }

        /// <summary>
        /// Resolves only assemblies that this assembly references, matching the simple name (the
        /// text before the first comma) case-insensitively. For a request "Foo, Version=..." it
        /// loads "&lt;Path&gt;\bin\Foo.dll", where Path is read from the registry. Any failure
        /// moves on to the next reference, and null lets the runtime report the load failure.
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            foreach (AssemblyName asm in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
            {
                if (string.Compare(asm.FullName.Split(',')[0], args.Name.Split(',')[0], true) == 0)
                {
                    try
                    {
                        RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\TORTEZA\LansaRel\InstallRoot");
                        string clientPath = regKey.GetValue("Path", "").ToString();
                        regKey.Close();
                        // Trimming first means that both "C:\App" and "C:\App\" become
                        // "C:\App\bin\".
                        clientPath = clientPath.TrimEnd('\\') + @"\bin\";
                        return Assembly.LoadFrom(clientPath + args.Name.Split(',')[0] + ".dll");
                    }
                    catch { continue; }
                }
            }
            return null;
        }

        public static Enumerator Enum()
        {
            return ActorPeer.EnumPeers();
        }

        /// <summary>
        /// True when the name matches the local peer's name or IP case-insensitively. It is also
        /// true when the local peer has no instance part and the name refers to this machine.
        /// Reading LocalPeer may open that peer through Get.
        /// </summary>
        public static bool IsDefaultInstance(string name)
        {
            return (
                    string.Compare(LocalPeer.Name, name, true) == 0 ||
                    string.Compare(LocalPeer.IP, name, true) == 0 ||
                    ((LocalPeer.Name.IndexOf('\\') == -1) && IsLocal(name))
                   );
        }

        /// <summary>
        /// Only the host part before the first backslash is tested, so "HOST\INST" is checked as
        /// "HOST".
        /// </summary>
        public static bool IsLocalPeer(string name)
        {
            if (name != null && name.IndexOf('\\') != -1)
                // Remove instance name portion
                name = name.Split('\\')[0];
            return IsLocal(name);
        }

        /// <summary>
        /// Null or empty names count as local, like the machine name, "loopback" and "localhost";
        /// only after those cheap tests does it fall through to a DNS lookup.
        /// </summary>
        private static bool IsLocal(string name)
        {
            return (
                      name == null ||
                      name == "" ||
                      string.Compare(name, System.Environment.MachineName, true) == 0 ||
                      string.Compare(name, "loopback", true) == 0 ||
                      string.Compare(name, "localhost", true) == 0 ||
                      string.Compare(name, "127.0.0.1") == 0 ||
                      IsLocalIP(name)
                    );
        }

        private static bool IsLocalIP(string ip)
        {
            // Resolves this machine's addresses through DNS on every call. It compares the text
            // exactly, so the argument must be written the way IPAddress.ToString formats it.
            foreach (IPAddress localIP in Dns.GetHostEntry(System.Environment.MachineName).AddressList)
                if ((localIP.ToString() == ip))
                    return true;

            return false;
        }

        // Common tasks before getting peer
        private static void BeforeGet(bool checkTerminal)
        {
            // Fails for an expired Enterprise licence whatever the session type. The
            // remote-session checks run only when checkTerminal is true; the IIdentity overload of
            // Get passes false.
            KeyManagement mngmnt = new KeyManagement();
            if (mngmnt.GetEdition() == (int)eEdition.Enterprise && mngmnt.IsExpired())
                throw new LansaRelException(RC.Messages.LicenseExpired, null);

            if((checkTerminal) && LansaRel.Win32.User.API.GetSystemMetrics(SM_REMOTESESSION) != 0)
            {// Is remote session?
                // A remote session without the complete licence type is logged to the event log
                // and refused. Failures to write the log are ignored, so the exception is still
                // thrown.
                if(mngmnt.LicenceType != (int)eLicenceType.CompleteVersion)
                { // is not complete version so can't allow remote sessions
                    try
                    {
                        EventLog.WriteEntry("LansaRel", RC.Messages.RemoteSessionPrevent, EventLogEntryType.Error);
                    }
                    catch{}
                    throw new Exception(RC.Messages.RemoteSessionPrevent);
                }
                // Refused only when the active session count exceeds the maximum. With a maximum
                // of 2, three sessions give RemoteSessionFull; with a maximum of 0, any session
                // gives RemoteSessionEmpty.
                if(mngmnt.iMaxTerminalConnection < LansaRel.Win32.WTS.API.GetActiveSessionsCount())
                { // number of connected remote sessions isn't accepted
                    string msg = (mngmnt.iMaxTerminalConnection == 0 ) ?
                                 RC.Messages.RemoteSessionEmpty :
                                 RC.Messages.RemoteSessionFull;
                    try
                    {
                        EventLog.WriteEntry("LansaRel", msg, EventLogEntryType.Error);
                    }
                    catch{}
                    throw new Exception(msg);
                }
            }
        }

        // Common tasks after getting peer
        private static void AfterGet(Peer peer)
        {
            // The privilege check comes first, so a peer whose actor lacks NormalUser is neither
            // made the local peer nor cached.
            peer.Actor.CheckPrivilege(ePrivilege.NormalUser);
            // The first non-remote peer named after this machine becomes LocalPeer, so a later
            // LocalPeer read does not open another connection.
            if (_localPeer == null && !peer.IsRemote && string.Compare(peer.Name, System.Environment.MachineName, true) == 0)
                _localPeer = peer;
            // save in Peers Cache table
            PeersCache[new DictionaryEntry(peer.Name.ToUpper(), peer.Actor.ID)] = peer;
        }
        
        /// <summary>
        /// Every failure, including a LansaRelException from BeforeGet, is rewrapped in a new
        /// LansaRelException that carries the same message.
        /// </summary>
        public static Peer Get(string instanceName, eActorType actorType, string username, string password)
        {
            try
            {
                BeforeGet(true);
                Peer peer = new Peer(instanceName, actorType, username, password);
                AfterGet(peer);
                return peer;
            }
            catch(Exception e)
            {
                throw new LansaRelException(e.Message, e);
            }
        }

        /// <summary>
        /// The instance opened as the current user.
        /// </summary>
        public static Peer Get(string instanceName)
        {
            return Get(instanceName, eActorType.User, null, null);
        }

        /// <summary>
        /// An empty url falls back to the instance-name overload. Otherwise the peer is opened from
        /// url and space. If that connection fails and space is not empty, space is retried as a
        /// plain instance name.
        /// </summary>
        public static Peer Get(string url, string space, string username, string password)
        {
            try
            {
                if (url == null || url.Length == 0)
                    return Get(space, eActorType.User, username, password);
                else
                {
                    BeforeGet(true);
                    Peer peer = null;
                    try
                    {
                        peer = new Peer(url, space, username, password);
                    }
                    // maybe /space is link to a server and not a virtualization
                    catch (UnderlyingConnectionFailedException)
                    {
                        if (space == null || space.Length == 0)
                            throw;
                        else
                            peer = new Peer(space, eActorType.User, username, password);
                    }
                    AfterGet(peer);
                    return peer;
                }
            }
            catch (Exception e)
            {
                throw new LansaRelException(e.Message, e);
            }
        }

        /// <summary>
        /// Skips the remote-session checks but keeps the licence expiry check, the privilege check
        /// and caching.
        /// </summary>
        public static Peer Get(string instanceName, IIdentity identity)
        {
            try
            {
                BeforeGet(false);
                Peer peer = new Peer(instanceName, identity);
                AfterGet(peer);
                return peer;
            }
            catch (Exception e)
            {
                throw new LansaRelException(e.Message, e);
            }
        }

        /// <summary>
        /// Uses a fixed guest account for the guest overload below.
        /// </summary>
        public static Peer GuestGet(string instanceName, string actorID)
        {
            return GuestGet(instanceName, actorID, @"fsguest\fsguest", "GUEST_PASSWORD");
        }

        /// <summary>
        /// Returns a cached peer before opening a new one. A null actorID accepts any cached actor
        /// for the instance, and Hashtable order decides which one is returned. No licence or
        /// privilege checks run, and _localPeer is not touched.
        /// </summary>
        public static Peer GuestGet(string instanceName, string actorID, string guestUsername, string guestPassword)
        {
            foreach(DictionaryEntry item in PeersCache)
            {
                // Cache keys are DictionaryEntry pairs of (upper-cased peer name, actor ID), as
                // AfterGet stores them.
                DictionaryEntry key = (DictionaryEntry)item.Key;
                if(key.Key.ToString() == instanceName.ToUpper())
                {
                    if (actorID != null && (actorID != key.Value.ToString()))
                        continue;
                    else
                        return (Peer)item.Value;
                }
            }

            Peer guestPeer = new Peer(instanceName, actorID, guestUsername, guestPassword, true);
            // Keyed by the name the Peer reports rather than by instanceName, so a later lookup
            // finds it only if the two match once upper-cased.
            PeersCache[new DictionaryEntry(guestPeer.Name.ToUpper(), guestPeer.Actor.ID)] = guestPeer;
            return guestPeer;
        }
    }

    /// <summary>
    /// DID holds the document ID in the peer; Publish and Republish read it back as DocID to fetch
    /// content. ID holds the ID the service gives the published entry.
    /// </summary>
    public class PublishDocument
    {
        public int ID;
        public int DID;
        public string Name;
        public long Size;
        public int Status;
        public ExternalUserAccessCollection ExternalUserAccesses;
        public PublishDocument()
        {
            ExternalUserAccesses = new ExternalUserAccessCollection();
        }
        public PublishDocument(int id, int did)
            : this()
        {
            ID = id;
            DID = did;
        }
        public PublishDocument(int did, string name, long size, int status)
            : this()
        {
            DID = did;
            Name = name;
            Size = size;
            Status = status;
        }
    }
    /// <summary>
    /// PublishDocument does not override Equals, so Contains and Remove match by reference, not by
    /// field values.
    /// </summary>
    public class PublishDocumentCollection : Collection
    {
        internal PublishDocumentCollection() { }
        public PublishDocument this[int index]
        {
            get
            {
                return (PublishDocument)items[index];
            }
        }
        public bool Contains(PublishDocument pd)
        {
            return items.Contains(pd);
        }
        public int Add(PublishDocument pd)
        {
            return items.Add(pd);
        }
        public void Remove(PublishDocument pd)
        {
            items.Remove(pd);
        }
    }
    /// <summary>
    /// Url, Publisher and PublishDate can be read but not set by callers; Converter fills them from
    /// the service's list.
    /// </summary>
    public class PublishList
    {
        public int ID;
        public string Name;
        public bool IsSecure;
        internal string url;
        internal string publisher;
        internal DateTime publishDate;
        public PublishDocumentCollection Documents;
        public ExternalUserCollection ExternalUsers;
        public string Url { get { return url; } }
        public string Publisher { get { return publisher; } }
        public DateTime PublishDate { get { return publishDate; } }
        public PublishList()
        {
            Documents = new PublishDocumentCollection();
            // The collection gets this list as its owner.
            ExternalUsers = new ExternalUserCollection(this);
        }
        public enum ePermission
        {
            View = 1,
            Review = 3,
            Finalize = 5
        }
        public PublishList(int id, string name, bool isSecure)
            : this()
        {
            ID = id;
            Name = name;
            IsSecure = isSecure;
        }
    }

    public class PublishServer
    {
        #region Conversions
        /// <summary>
        /// Converts in both directions between local types and PublishingService types. The
        /// document and list methods map null to null; the user and access methods read fields from
        /// their argument directly. Converting from the service sets document Status to 0.
        /// Converting to the service drops ExternalUser.ViewDate, since that constructor takes no
        /// date.
        /// </summary>
        class Converter
        {
            public static ExternalUserAccess ConvertExternalUserAccess(PublishingService.ExternalUserAccess eua)
            {
                return new ExternalUserAccess(eua.EUID, eua.Permission, eua.Comment);
            }
            public static ExternalUser ConvertExternalUser(PublishingService.ExternalUser eu)
            {
                return new ExternalUser(eu.ID, eu.Email, eu.Password, eu.ViewDate);
            }
            public static PublishDocument ConvertPublishDocument(PublishingService.PublishDocument pd)
            {
                PublishDocument result = null;
                if (pd != null)
                {
                    result = new PublishDocument(pd.DocID, pd.Name, pd.Size, 0);
                    result.ID = pd.ID;
                    // The Everyone access is kept apart from the per-user list and is copied back
                    // the same way on the reverse path.
                    result.ExternalUserAccesses.Everyone = ConvertExternalUserAccess(pd.EveryoneAccess);
                    foreach (PublishingService.ExternalUserAccess eua in pd.ExternalUserAccesses)
                    {
                        result.ExternalUserAccesses.Add(ConvertExternalUserAccess(eua));
                    }
                }
                return result;
            }
            public static PublishList ConvertPublishList(PublishingService.PublishList pl)
            {
                PublishList result = null;
                if (pl != null)
                {
                    result = new PublishList();
                    result.ID = pl.ID;
                    result.Name = pl.Name;
                    result.publisher = pl.FSUser;
                    result.IsSecure = pl.IsSecure;
                    result.url = pl.Url;
                    result.publishDate = pl.PublishDate;
                    foreach(PublishingService.ExternalUser eu in pl.ExternalUsers)
                    {
                        result.ExternalUsers.Add(ConvertExternalUser(eu));
                    }
                    // Set through the internal field; the reverse conversion reads it through the
                    // Everyone property.
                    result.ExternalUsers.everyone = ConvertExternalUser(pl.EveryoneUser);
                    foreach(PublishingService.PublishDocument pd in pl.Documents)
                    {
                        result.Documents.Add(ConvertPublishDocument(pd));
                    }
                }
                return result;
            }
            public static PublishingService.ExternalUserAccess ConvertExternalUserAccess(ExternalUserAccess eua)
            {
                return new PublishingService.ExternalUserAccess(eua.EUID, eua.Permission, eua.Comment);
            }
            public static PublishingService.ExternalUser ConvertExternalUser(ExternalUser eu)
            {
                return new PublishingService.ExternalUser(eu.ID, eu.Email, eu.Password);
            }
            public static PublishingService.PublishDocument ConvertPublishDocument(PublishDocument pd)
            {
                PublishingService.PublishDocument result = null;
                if (pd != null)
                {
                    result = new PublishingService.PublishDocument(pd.DID, pd.Name, pd.Size);
                    result.ID = pd.ID;
                    result.EveryoneAccess = ConvertExternalUserAccess(pd.ExternalUserAccesses.Everyone);
                    foreach (ExternalUserAccess eua in pd.ExternalUserAccesses)
                    {
                        result.ExternalUserAccesses.Add(ConvertExternalUserAccess(eua));
                    }
                }
                return result;
            }
            public static PublishingService.PublishList ConvertPublishList(PublishList pl)
            {
                PublishingService.PublishList result = null;
                if (pl != null)
                {
                    result = new PublishingService.PublishList();
                    result.ID = pl.ID;
                    result.Name = pl.Name;
                    result.FSUser = pl.publisher;
                    result.IsSecure = pl.IsSecure;
                    result.Url = pl.Url;
                    result.PublishDate = pl.PublishDate;
                    foreach (ExternalUser eu in pl.ExternalUsers)
                    {
                        result.ExternalUsers.Add(ConvertExternalUser(eu));
                    }
                    result.EveryoneUser = ConvertExternalUser(pl.ExternalUsers.Everyone);
                    foreach (PublishDocument pd in pl.Documents)
                    {
                        result.Documents.Add(ConvertPublishDocument(pd));
                    }
                }
                return result;
            }
        }
        #endregion
        /// <summary>
        /// The service proxy is created on first use and reused for the life of this PublishServer.
        /// </summary>
        PublishingService.PublishingService publishService
        {
            get
            { 
                if(ps == null)
                    ps = new PublishingService.PublishingService();
                return ps;
            }
        }
        PublishingService.PublishingService ps;
        Peer peer;

        /// <summary>
        /// Sorts schemas with DisplayOrder first, Application schemas after them, and "EDMS" last.
        /// Tracing x=Application, y=EDMS: the first test fails because y is "EDMS", the second
        /// returns -1, so Application comes first. Two ordinary schemas with DisplayOrder 3 and 1
        /// compare as 1, giving ascending order.
        /// </summary>
        class CompareSchema : IComparer<Schema>
        {
            #region IComparer Members
            public int Compare(Schema x, Schema y)
            {
                if (x.ID == "EDMS" || ((x.Type == eSchemaType.Application) && y.ID != "EDMS"))
                    return 1;
                if (y.ID == "EDMS" || y.Type == eSchemaType.Application)
                    return -1;
                return System.Collections.Comparer.Default.Compare(x.DisplayOrder, y.DisplayOrder);
            }

            #endregion
        }
        
        /// <summary>
        /// Every service call made by this instance passes this peer's name as the server name.
        /// </summary>
        internal PublishServer(Peer peer)
        {
            this.peer = peer;
        }

        public List<string> Publishers
        {
            get 
            { 
                return publishService.GetLansaRelUsers(peer.Name); 
            }
        }

        public List<ExternalUser> ExternalUsers
        {
            get 
            {
                List<ExternalUser> result = new List<ExternalUser>();
                foreach(PublishingService.ExternalUser eu in publishService.GetExternalUsers(peer.Name))
                    result.Add(Converter.ConvertExternalUser(eu));

                return result;
            }
        }

        public List<string> PublishListNames
        {
            get
            {
                return publishService.GetPublishListNames(peer.Name, peer.Actor.Name);
            }
        }

        /// <summary>
        /// Builds a Metadata element with one Schema element per enabled valid schema that has
        /// values, each holding Property elements with ID and Label attributes. Empty values are
        /// skipped, as are properties assigned to a common schema. From "EDMS" only AccessLevel is
        /// kept, written as the access level's name. DateTime values are stored as file times and
        /// written as long date strings. The declaration reads utf-16 because StringWriter reports
        /// that encoding.
        /// </summary>
        private string GetExpositoryMetadata(Document doc)
        {
            List<Schema> schemas = new List<Schema>();
            Schema schema;

            foreach (string id in doc.Metadata.ValidSchemas.GetArrayList())
            {
                schema = doc.Peer.Schemas.Get(id);
                if (schema.Enable)
                    schemas.Add(schema);
            }
            StringWriter resultWriter = new StringWriter();
            XmlTextWriter metadataNode = new XmlTextWriter(resultWriter);
            metadataNode.WriteStartDocument();
            metadataNode.WriteStartElement("Metadata");
            // Sorting here is why the metadata lists "EDMS" last.
            schemas.Sort(new CompareSchema());
            bool activeSchema;
            Schema.PropSpec prop;
            string propValue;
            foreach (Schema sch in schemas)
            {
                activeSchema = false;
                foreach (string pId in sch.EnumProps().GetArrayList())
                {
                    prop = sch.GetProp(pId);
                    propValue = doc.GetPropertyValue(sch.ID, pId);
                    if(propValue != null && propValue.Length != 0 && doc.Peer.Schemas.Common.FindAssignedCommon(sch.ID, pId) == null)
                    {
                        if (sch.ID == "EDMS" && pId != "AccessLevel")
                            continue;
                        if (sch.ID == "EDMS")
                            propValue = doc.Peer.AccessLevels.Get(Convert.ToInt32(propValue)).Name;
                        else if (prop.Type == eSchemaPropSpecType.DateTime)
                            propValue = DateTime.FromFileTime(Convert.ToInt64(propValue)).ToLongDateString();
                        // The Schema element is opened only when its first qualifying property
                        // appears, so a schema with no values leaves no empty element.
                        if(! activeSchema)
                        {
                            metadataNode.WriteStartElement("Schema");
                            activeSchema = true;
                            metadataNode.WriteAttributeString("ID", sch.ID);
                            metadataNode.WriteAttributeString("Label", sch.Label);
                        }
                        metadataNode.WriteStartElement("Property");
                        metadataNode.WriteAttributeString("ID", prop.ID);
                        metadataNode.WriteAttributeString("Label", prop.Label);
                        metadataNode.WriteValue(propValue);
                        metadataNode.WriteEndElement();
                    }
                }
                if(activeSchema)
                {
                    metadataNode.WriteEndElement();
                }
            }
            metadataNode.WriteEndElement();

            return resultWriter.ToString();
        }

        /// <summary>
        /// Stamps the list with this peer's name, the current actor and the current time, then
        /// attaches each document's latest version stream and metadata before calling the service.
        /// The finally block closes every stream already opened, even when a Get fails partway
        /// through the loop. Returns the service's result unchanged.
        /// </summary>
        public int Publish(PublishList publishList)
        {
            PublishingService.PublishList plo = Converter.ConvertPublishList(publishList);
            int result;

            try
            {
                plo.FSServer = peer.Name;
                plo.FSUser = peer.Actor.Name;
                plo.PublishDate = DateTime.Now;
                foreach (PublishingService.PublishDocument pd in plo.Documents)
                {
                    Document doc = peer.Documents.Get(pd.DocID);
                    // GetVersion(null) is used to get the version whose file is sent; the stream
                    // stays open until the service call ends.
                    pd.Content = doc.GetVersion(null).File.Get();
                    pd.Metadata = GetExpositoryMetadata(doc);
                }
                result = publishService.Publish(plo);
            }
            catch
            {
                throw;
            }
            finally
            {
                foreach (PublishingService.PublishDocument pd in plo.Documents)
                {
                    if (pd.Content != null)
                        pd.Content.Close();
                }
            }

            return result;
        }

        public List<PublishList> SearchPublishList(int docId)
        {
            List<PublishList> plolist = new List<PublishList>();
            foreach (PublishingService.PublishList plo in publishService.GetPublishLists(peer.Name, peer.Actor.Name, docId))
            {
                plolist.Add(Converter.ConvertPublishList(plo));
            }
            return plolist;
        }

        /// <summary>
        /// An empty publisher means the current actor. Naming another publisher requires
        /// ManageRoles, compared case-insensitively, so "ADMIN" and "admin" count as the same
        /// actor.
        /// </summary>
        public List<PublishList> SearchPublishList(string publisher)
        {
            List<PublishList> plolist = new List<PublishList>();
            if (publisher == null || publisher.Length == 0)
                publisher = peer.Actor.Name;
            if (string.Compare(publisher, peer.Actor.Name, true) != 0)
                peer.Actor.CheckPrivilege(ePrivilege.ManageRoles);
            foreach (PublishingService.PublishList plo in publishService.GetPublishLists(peer.Name, publisher))
            {
                plolist.Add(Converter.ConvertPublishList(plo));
            }
            return plolist;
        }

        /// <summary>
        /// Returns null when the service returns no list, through Converter's null mapping.
        /// </summary>
        public PublishList GetPublishList(int id)
        {
            return Converter.ConvertPublishList(publishService.GetPublishList(peer.Name, id));
        }

        public void StopPublish(PublishList publishList)
        {
            publishService.StopPublish(Converter.ConvertPublishList(publishList));
        }

        /// <summary>
        /// Works like Publish, but keeps the list's original PublishDate and refreshes each
        /// document's name and size from the peer. Streams are closed in finally, whatever the
        /// outcome.
        /// </summary>
        public void Republish(PublishList publishList)
        {
            PublishingService.PublishList plo = Converter.ConvertPublishList(publishList);
            try
            {
                plo.FSServer = peer.Name;
                plo.FSUser = peer.Actor.Name;
                foreach (PublishingService.PublishDocument pd in plo.Documents)
                {
                    Document doc = peer.Documents.Get(pd.DocID);
                    pd.Content = doc.GetVersion(null).File.Get();
                    pd.Metadata = GetExpositoryMetadata(doc);
                    // Refreshed so that the service receives the current name and size alongside
                    // the new content.
                    pd.Name = doc.Name;
                    pd.Size = doc.Size;
                }
                publishService.Republish(plo);
            }
            finally
            {
                foreach (PublishingService.PublishDocument pd in plo.Documents)
                {
                    if (pd.Content != null)
                        pd.Content.Close();
                }
            }
        }
    }
}
