/*
 * Discovers peers on the network by multicast and caches what each of them announced. EnumPeers
 * queries the multicast locator and builds a UdpInfo from each reply by decrypting its endpoint
 * properties. It stores each UdpInfo in the shared static CollectedPeerSettings table and returns
 * the active peers as actor IDs. GetUdpInfo searches that table by one chosen field and, on a
 * miss, rediscovers once and searches again; GetIP, GetName, FindDuplicatedProductID and
 * LookupEnterpriseServers are built on it. CollaborateSendDocument records a document send as a
 * collaboration activity on the document's peer, the receiver and the local peer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.DirectoryServices;
using LansaRel.Multicast;

namespace LansaRel.Core
{
	/// <summary>
	/// Holds one peer's announced endpoint settings; a constructor fills every field once, and
	/// ActorPeer reads the fields directly.
	/// </summary>
	internal class UdpInfo
	{
		private const string Key			= ApplicationInstances.EndpointKey;
		public	string	_ip;
		public	bool	_status;
		public	eWebServerType	_wsType;
		public	int		_port;
		public	string	_protocol;
		public	string	_user;
		public	string	_instanceName;
		public	string	_sid;
		public	string	_webRoot;
		public	string	_strProductIDHash;
		public	string _description;
		public  int    _remainedSeatCount;
		public  string _version;
		public  string _licenseRoot;

		/// <summary>
		/// Reads thirteen positional properties from the reply. A missing property falls back to a
		/// default, and a present one is decrypted with the endpoint key, except the product ID
		/// hash at index 8, which is stored as received. Any exception here, such as from
		/// Enum.Parse or Convert.ToInt32 on a bad value, is caught by EnumPeers, which skips that
		/// reply.
		/// </summary>
		public UdpInfo(ServiceLocator.HostResponse response)
		{
			// Decrypt data and set values
			string strData = response.EndpointProperties[0] as string;
			string strWsType = response.EndpointProperties[1] as string;
			string strPort = response.EndpointProperties[2] as string;
			string strProtocol = response.EndpointProperties[3] as string;
			string strUser = response.EndpointProperties[4] as string;
			string strDesc = response.EndpointProperties[5] as string;
			string strFsDesc = response.EndpointProperties[6] as string;
			string strWebRoot	= response.EndpointProperties[7] as string;

			string pidHash =  response.EndpointProperties[8] as string;
			string desc		=	response.EndpointProperties[9] as string;
			string seat		=	response.EndpointProperties[10] as string;
			string ver		=	response.EndpointProperties[11] as string;
			string licRoot  =   response.EndpointProperties[12] as string;

			this._ip			= response.IPAddress.ToString();
			// The peer counts as active only when the decrypted status is exactly "1", and
			// EnumPeers lists only active peers.
			this._status		= strData		== null ? false: Cryptography.Decrypt(strData, Key).Equals("1");
			this._protocol		= strProtocol	== null ? "http": Cryptography.Decrypt(strProtocol, Key);
			this._user			= strUser		== null ? string.Empty: Cryptography.Decrypt(strUser, Key);
			this._sid			= strDesc		== null ? string.Empty: Cryptography.Decrypt(strDesc, Key);
			// Without a name the peer is identified by its IP, which then also becomes its cache
			// key.
			this._instanceName	= strFsDesc		== null ? response.IPAddress.ToString(): Cryptography.Decrypt(strFsDesc, Key);
			this._webRoot		= strWebRoot	== null ? Peers.LocalPeer.Config.WebServerVirtualRoot: Cryptography.Decrypt(strWebRoot, Key);
			strWsType			= strWsType		== null ? Key: Cryptography.Decrypt(strWsType, Key);
			this._wsType		= (eWebServerType)Enum.Parse(typeof(eWebServerType), strWsType);
			strPort				= strPort		== null ? Peers.LocalPeer.Config.WebServerPort.ToString(): Cryptography.Decrypt(strPort, Key);
			this._port			= Convert.ToInt32(strPort);
			this._strProductIDHash	=	pidHash		== null	?	string.Empty:	pidHash;
			this._description	=	desc			== null	?	"":	Cryptography.Decrypt(desc, Key);
			// A seat count of -1 marks a peer that sent none; LookupEnterpriseServers treats 0 or
			// more as a license server.
			this._remainedSeatCount = seat			== null	?	-1:	Convert.ToInt32(Cryptography.Decrypt(seat, Key));
			this._version		=	ver				== null ?	"": Cryptography.Decrypt(ver, Key);
			this._licenseRoot	=	licRoot			== null ?	Environment.DefaultEnterpriseLicenseRoot: Cryptography.Decrypt(licRoot, Key);
		}

		/// <summary>
		/// Builds an entry for a peer given by hand rather than discovered; it starts inactive with
		/// no seat count.
		/// </summary>
		public UdpInfo(string instanceName, string ip, string protocol,  string virtualWebRoot, int port, eWebServerType type)
		{

				_instanceName    = (instanceName == null || instanceName == "")?	System.Environment.MachineName: instanceName;
				// GetIP may resolve a name through the cache, the local host or a rediscovery; if
				// it returns null, the raw argument is kept.
				_ip				 = (_ip = ActorPeer.GetIP(ip))	== null? ip: _ip;
				_status			 = false;
				_protocol		 = protocol;
				_user			 = string.Empty;
				_sid			 = string.Empty;
				_webRoot		 = virtualWebRoot;
				_wsType			 = type;
				_strProductIDHash = string.Empty;
				_port			  = port;
				_description	  =	string.Empty;
				_remainedSeatCount = -1;
				_version	      =	string.Empty;
				_licenseRoot	  =	"";
		}
	}

	internal class ActorPeer
	{
		/// <summary>
		/// EnumPeers keys this table by upper-cased instance name, while AddUdpInfo uses the name
		/// as given. For that reason, the default lookup in GetUdpInfo also compares each entry's
		/// name and IP without regard to case.
		/// </summary>
		private static Hashtable CollectedPeerSettings = new Hashtable();

		internal static Enumerator EnumPeers()
		{
			Enumerator enumerator = new Enumerator();
			try
			{
				ServiceLocator.HostResponse[] data = ServiceLocator.LocateService(Environment.MulticastServiceId, Environment.MulticastClientTimeout, 
					Environment.MulticastIP, Environment.MulticastServerPort);
				if(data != null && data.Length >0)
				{
					foreach(ServiceLocator.HostResponse response in data)
					{
						try
						{
							UdpInfo udpInfo = new UdpInfo(response);
							// Every parsed reply is cached, active or not, and a later reply with
							// the same upper-cased name replaces the earlier one.
							CollectedPeerSettings[udpInfo._instanceName.ToUpper()] = udpInfo;
							if(udpInfo._status)
								enumerator.Add(string.Format("{0}|{1}{2}", (int)eActorType.Peer
									, response.IPAddress, (udpInfo._instanceName.IndexOf('\\') != -1 ?
									"\\" + udpInfo._instanceName.Split('\\')[1]:"")));
						}
						catch
						{
							// A reply that cannot be parsed is skipped so that the remaining peers
							// are still listed.
							continue;
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException) {}
			catch (SocketException) {}
			catch (Exception exception)
			{
				// Other failures are logged, and the enumerator is still returned with whatever
				// was added before the failure.
				Log.MakeLog(exception);
			}
			if(Environment.DebugMode)
				DumpToLogFile();
			return enumerator;
		}

		internal static UdpInfo GetUdpInfo(string instance)
		{
			// Parses the numeric string -1; unless EndPointPacket has a member with that value,
			// the search takes the default branch, which matches by cache key, IP or name.
			return GetUdpInfo((EndPointPacket)Enum.Parse(typeof(EndPointPacket), "-1"), instance, false);
		}

		internal static void AddUdpInfo(UdpInfo udpInfo)
		{
			// The key is not upper-cased here, so the exact-key lookup in GetUdpInfo finds this
			// entry only if the name is already upper case; the default branch's name comparison
			// still matches it.
			CollectedPeerSettings[udpInfo._instanceName] = udpInfo;
		}

		/// <summary>
		/// Returns the first cached entry whose chosen field equals match; Hashtable order is
		/// undefined, so any one of several matches may come back. On a miss with nestedCall false,
		/// peers are rediscovered and the search runs once more with nestedCall true, which ends
		/// the recursion.
		/// </summary>
		internal static UdpInfo GetUdpInfo(EndPointPacket info, string match, bool nestedCall)
		{
			foreach(UdpInfo udp in CollectedPeerSettings.Values)
			{
				switch(info)
				{
					case EndPointPacket.Protocol:
						if(udp._protocol == match)
							return udp;
						break;
					case EndPointPacket.User:
						if(udp._user == match)
							return udp;
						break;
					case EndPointPacket.Sid:
						if(udp._sid == match)
							return udp;
						break;
					case EndPointPacket.WebRoot:
						if(udp._webRoot == match)
							return udp;
						break;
					case EndPointPacket.WSType:
						if(udp._wsType == (eWebServerType)Enum.Parse(typeof(eWebServerType), match))
							return udp;
						break;
					case EndPointPacket.ProductIDHash:
						// Skips the local peer and its named instances, so a matching hash belongs
						// to another machine.
						if(udp._instanceName != Peers.LocalPeer.Name && !udp._instanceName.StartsWith(Peers.LocalPeer.Name + "\\") && udp._strProductIDHash == match)
							return udp;
						break;
					case EndPointPacket.Port:
						if(udp._port == int.Parse(match))
							return udp;
						break;
					case EndPointPacket.Description:
						if(udp._description == match)
							return udp;
						break;
					case EndPointPacket.InstanceName:
						string ip = (match != null ? match.Split('\\')[0]: null);
						string instance	= (match != null ? match.IndexOf('\\') != -1 ? match.Split('\\')[1]: null: null);
						if((udp._ip.ToUpper() == ip.ToUpper() || udp._instanceName.ToUpper() == ip.ToUpper())
							&& (instance == null && udp._instanceName.IndexOf('\\') == -1 || instance != null && udp._instanceName.ToUpper().EndsWith('\\' + instance.ToUpper())))
							return udp;
						break;
					case EndPointPacket.Version:
						if(udp._version == match)
							return udp;
						break;
					case EndPointPacket.Count:
						// Ignores match and returns any peer that has at least one seat left.
						if(udp._remainedSeatCount > 0)
							return udp;
						break;
					case EndPointPacket.LicenseRoot:
						if(udp._licenseRoot == match)
							return udp;
						break;
					default:
						// Tries the upper-cased key first, then compares match with the current
						// entry's IP and name.
						if(CollectedPeerSettings.ContainsKey(match.ToUpper()))
							return (UdpInfo)CollectedPeerSettings[match.ToUpper()];
						if(match.ToUpper() == udp._ip.ToUpper() || match.ToUpper() == udp._instanceName.ToUpper())
							return udp;
						break;
				}
			}
			if(!nestedCall)
			{
				// EnumPeers adds or replaces cache entries without clearing the cache.
				EnumPeers();
				return GetUdpInfo(info, match, true);
			}
			if(Environment.DebugMode && info != EndPointPacket.ProductIDHash)
				Log.MakeLog(new Exception(string.Format(RC.Messages.UdpInfoNotFound, match, info.ToString() == "-1" ? EndPointPacket.InstanceName: info)));
			return null;
		}

		/// <summary>
		/// Writes one log line per cached peer; EnumPeers calls it only in debug mode.
		/// </summary>
		private static void DumpToLogFile()
		{
			string dump = "";
			foreach(UdpInfo udp in CollectedPeerSettings.Values)
			{
				dump = string.Format(RC.Messages.UdpDumpFormat,
					udp._instanceName, udp._ip, udp._version, udp._description,
					udp._user, udp._sid, udp._status, udp._wsType, udp._webRoot, udp._port, 
					udp._protocol, udp._remainedSeatCount, udp._licenseRoot, udp._strProductIDHash);
				Log.Add("LansaRel.Udp.log", RC.LogHeaders.Udp, dump);
			}
		}

		private static bool IsIP(string IP)
		{
			try
			{
				// Accepts only text with exactly four dot-separated parts that also parses as an
				// address, so IPv6 text and short forms such as "10.1" return false.
				return IP != null && IP.Split('.').Length == 4 && IPAddress.Parse(IP) != null;
			}
			catch
			{
				return false;
			}
		}

		internal static string GetIP(string instanceName)
		{
			if(IsIP(instanceName))
				return instanceName;
			if(Peers.IsLocalPeer(instanceName))
				return Dns.GetHostByName(System.Environment.MachineName).AddressList[0].ToString();
			UdpInfo udpInfo = GetUdpInfo(instanceName);
			// If no peer is found even after rediscovery, the part before the first backslash is
			// returned; "host\inst" gives "host".
			return udpInfo != null ? udpInfo._ip:  instanceName.Split('\\')[0];
		}

		internal static string GetName(string instance)
		{
			string ip = instance != null ? instance.Split('\\')[0]: null;
			string name = instance != null ? instance.IndexOf('\\') != -1 ? instance.Split('\\')[1]: null: null;
			if(Peers.IsLocalPeer(ip))
				return System.Environment.MachineName + (name == null ? "": "\\" + name);
			// Names that are not IPs are returned unchanged; only IPs are translated to instance
			// or host names.
			if(!IsIP(ip))
				return instance;
			UdpInfo info = GetUdpInfo(EndPointPacket.InstanceName, instance, false);
			if( info != null)
				return info._instanceName;
			// Falls back to reverse DNS and keeps the instance suffix; if the lookup fails, the
			// input is returned as it was.
			try{return Dns.GetHostEntry(ip).HostName + (name == null ? "": "\\" + name);} catch{}
			return instance;
		}

		internal static string FindDuplicatedProductID(string prodIDHash)
		{
			UdpInfo duplicatedPeer= null;
			// Empty hashes and the default corporate hash are never reported as duplicates;
			// otherwise the name of another peer announcing the same hash is returned, and an
			// empty string means none.
			if(prodIDHash != "" && prodIDHash != Edition.DefaultCorporatePIDHash)
				duplicatedPeer = GetUdpInfo(EndPointPacket.ProductIDHash, prodIDHash, false);
			if(duplicatedPeer != null)
				return duplicatedPeer._instanceName;
			return "";
		}

		internal static ArrayList LookupEnterpriseServers()
		{
			// Clearing first means only peers answering this query are considered.
			CollectedPeerSettings.Clear();
			EnumPeers();
			ArrayList dest = new ArrayList();
			bool atLeastOneLicense = false;
			bool atLeastOneSeat = false;
			string assignedServer = Edition.CorporateServer;
			foreach(UdpInfo udp in CollectedPeerSettings.Values)
			{
				// The assigned corporate server goes first and satisfies both checks whatever its
				// seat count.
				if(assignedServer == udp._instanceName)
				{
					dest.Insert(0, udp._instanceName);//always first
					atLeastOneSeat = true;
					atLeastOneLicense = true;
				}
				else if(udp._remainedSeatCount >=0)
				{
					atLeastOneLicense = true;
					// Other servers are offered only with seats left and only as default instances
					// with no backslash in the name; a seat count of 0 still counts as a license.
					if(udp._remainedSeatCount > 0 && udp._instanceName.IndexOf('\\') == -1)
					{
						dest.Add(udp._instanceName);
						atLeastOneSeat = true;
					}
				}
			}
			// A missing license is reported before a full seat count.
			if(!atLeastOneLicense)
				throw new Exception(RC.Messages.LicenseServerNotFound);
			if(!atLeastOneSeat)
				throw new Exception(RC.Messages.LicenseReachedMaxSeat);
			return dest;
		}

		/// <summary>
		/// Inserts the same Activity on the document's peer, then on the receiver as an expert
		/// send, then on the local peer as a plain send, changing its Action and actor fields
		/// between inserts. Returns the collaboration ID assigned by the first insert.
		/// </summary>
		internal static string CollaborateSendDocument(Document doc, Actor reciverActorPeer
			, Actor reciverActor, string comment, bool isReadonly)
		{
			//----insert activity----
			Activity activity	= new Activity(Peers.LocalPeer);
			activity.Action		= eAction.Send;
			activity.PeerName	= Peers.LocalPeer.Name;
			activity.ActorIP	= Peers.LocalPeer.IP;
			activity.ActTime	= DateTime.Now;
			activity.Comment	= comment;
			activity.DeAction	= eAction.ENull;
			activity.DeActTime	= DateTime.Now;
			activity.ID			= 0;
			activity.IsActive	= true;
			activity.DIDTemp	= 0;
			activity.DocID		= doc.ID;
			activity.DocName	= doc.Name;
			activity.DocSize	= doc.Size;
			activity.DocVersion = doc.LastVersion;
			activity.ReciverACRID	= reciverActor.ID;
			activity.ReciverActorName = (reciverActor.Type == eActorType.Peer ? reciverActor.Name: reciverActor.FullName);
			activity.ReciverPeerIP	= reciverActorPeer.GlobalID;
			activity.ReciverPeerName = reciverActorPeer.Name;
			activity.SourcePeerIP	= doc.Peer.IP;
			activity.SourcePeerName	= doc.Peer.Name;
			activity.ActorID		= doc.Peer.Actor.ID;
			activity.ActorName		= doc.Peer.Actor.FullName;
			// Keeping this ID on the activity makes the later inserts belong to the same
			// collaboration.
			activity.CollaborationID = doc.Peer.Activities.CollaborationAdd(activity);
			// After the first insert, the actor becomes the local peer's actor unless the
			// document's peer is the local peer.
			Peer peer			= doc.Peer.Name == Peers.LocalPeer.Name? doc.Peer: Peers.LocalPeer;
			activity.ActorID		= peer.Actor.ID;
			activity.ActorName		= peer.Actor.FullName;
			//-----------------------
			Peer reciverPeer = null;
			try
			{
				reciverPeer = Peers.GuestGet(reciverActorPeer.Name, null);
				activity.Action = isReadonly ? eAction.ExpertSendReadOnly: eAction.ExpertSend;
				reciverPeer.Activities.CollaborationAdd(activity);
				activity.Action = eAction.Send;
				Peers.LocalPeer.Activities.CollaborationAdd(activity);
				return activity.CollaborationID;
			}
			catch (Exception exp)
			{
				// Removes the records already inserted on the receiver and the document's peer;
				// UnauthorizedException then passes through unchanged, and any other exception is
				// wrapped.
				if(reciverPeer != null)
					reciverPeer.Activities.CollaborationDelete(activity);
				doc.Peer.Activities.CollaborationDelete(activity);
				if(exp is UnauthorizedException)
					throw;
				throw new LansaRelException(exp.Message, exp);
			}
		}
	}
}
