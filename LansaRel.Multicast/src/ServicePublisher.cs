using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;

namespace LansaRel.Multicast
{
	/// <summary>
	/// Answers service lookups: listens on the multicast group (and on the port itself, so that
	/// lookups sent to the loopback address are heard) and replies to each request for its service
	/// ID with one packet per published endpoint.
	/// </summary>
	public class ServicePublisher
	{
		private Guid serviceId;
		private string multicastIP;
		private int port;
		private int ttl;
		private int servicePort;
		private ArrayList endpoints = ArrayList.Synchronized(new ArrayList());
		private UdpClient listener;
		private Thread thread;

		public ServicePublisher(Guid serviceId, string multicastIP, int port, int ttl, int servicePort)
		{
			this.serviceId = serviceId;
			this.multicastIP = multicastIP;
			this.port = port;
			this.ttl = ttl;
			this.servicePort = servicePort;
		}

		/// <summary>
		/// Adds an endpoint: a table of properties keyed by EndPointPacket slot.
		/// </summary>
		public void AddServiceEndpoint(Hashtable properties)
		{
			endpoints.Add(properties);
		}

		/// <summary>
		/// Removes the endpoints holding the given value among their properties.
		/// </summary>
		public void RemoveServiceEndpoint(string value)
		{
			lock (endpoints.SyncRoot)
			{
				for (int i = endpoints.Count - 1; i >= 0; i--)
					foreach (object v in ((Hashtable)endpoints[i]).Values)
						if (v != null && string.Compare(v.ToString(), value, true) == 0)
						{
							endpoints.RemoveAt(i);
							break;
						}
			}
		}

		/// <summary>
		/// Starts answering lookups; a second call while running does nothing.
		/// </summary>
		public void PublishServiceEndpoint()
		{
			lock (this)
			{
				if (thread != null)
					return;
				listener = new UdpClient();
				listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Client.Bind(new IPEndPoint(IPAddress.Any, port));
				try
				{
					listener.JoinMulticastGroup(IPAddress.Parse(multicastIP), ttl);
				}
				catch (SocketException) {}
				catch (ArgumentException) {}	// a unicast address (127.0.0.1): no group to join
				thread = new Thread(new ThreadStart(Listen));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		/// <summary>
		/// Stops answering lookups.
		/// </summary>
		public void StopThePresses()
		{
			lock (this)
			{
				if (listener != null)
					listener.Close();
				listener = null;
				thread = null;
			}
		}

		private void Listen()
		{
			UdpClient client = listener;
			while (client == listener && client != null)
			{
				try
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					byte[] request = client.Receive(ref from);
					if (request.Length != 16 || new Guid(request) != serviceId)
						continue;
					object[] copy;
					lock (endpoints.SyncRoot)
						copy = endpoints.ToArray();
					foreach (Hashtable properties in copy)
					{
						byte[] reply = Packet.Write(serviceId, servicePort, properties);
						client.Send(reply, reply.Length, from);
					}
				}
				catch (ObjectDisposedException) { return; }
				catch (SocketException) { if (client != listener) return; }
			}
		}
	}

	/// <summary>
	/// Reply packet: service ID, service port and the endpoint properties.
	/// </summary>
	internal class Packet
	{
		internal static byte[] Write(Guid serviceId, int servicePort, Hashtable properties)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(serviceId.ToByteArray());
			writer.Write(servicePort);
			writer.Write(properties.Count);
			foreach (DictionaryEntry entry in properties)
			{
				writer.Write(Convert.ToInt32(entry.Key));
				writer.Write(entry.Value == null ? "" : entry.Value.ToString());
			}
			writer.Flush();
			return stream.ToArray();
		}

		internal static bool Read(byte[] data, Guid serviceId, out int servicePort, out Hashtable properties)
		{
			servicePort = 0;
			properties = null;
			try
			{
				BinaryReader reader = new BinaryReader(new MemoryStream(data));
				if (new Guid(reader.ReadBytes(16)) != serviceId)
					return false;
				servicePort = reader.ReadInt32();
				int count = reader.ReadInt32();
				properties = new Hashtable();
				for (int i = 0; i < count; i++)
				{
					int key = reader.ReadInt32();
					properties[key] = reader.ReadString();
				}
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}
