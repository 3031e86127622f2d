using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace LansaRel.Multicast
{
	/// <summary>
	/// Finds the publishers of a service: sends a lookup to the multicast group and to the
	/// loopback address, and gathers the replies until the timeout.
	/// </summary>
	public class ServiceLocator
	{
		/// <summary>
		/// One published endpoint: the address that answered, its service port and its
		/// properties keyed by EndPointPacket slot.
		/// </summary>
		public class HostResponse
		{
			public IPAddress IPAddress;
			public int ServicePort;
			public Hashtable EndpointProperties;

			public HostResponse(IPAddress ipAddress, int servicePort, Hashtable endpointProperties)
			{
				IPAddress = ipAddress;
				ServicePort = servicePort;
				EndpointProperties = endpointProperties;
			}
		}

		/// <summary>
		/// timeout is in milliseconds.
		/// </summary>
		public static HostResponse[] LocateService(Guid serviceId, int timeout, string multicastIP, int port)
		{
			ArrayList result = new ArrayList();
			using (UdpClient client = new UdpClient(0))
			{
				byte[] request = serviceId.ToByteArray();
				try
				{
					client.Send(request, request.Length, new IPEndPoint(IPAddress.Parse(multicastIP), port));
				}
				catch (SocketException) {}
				if (!IPAddress.IsLoopback(IPAddress.Parse(multicastIP)))
					client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, port));

				DateTime end = DateTime.Now.AddMilliseconds(timeout);
				while (true)
				{
					int left = (int)(end - DateTime.Now).TotalMilliseconds;
					if (left <= 0)
						break;
					client.Client.ReceiveTimeout = left;
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					byte[] data;
					try
					{
						data = client.Receive(ref from);
					}
					catch (SocketException)
					{
						break;
					}
					int servicePort;
					Hashtable properties;
					if (Packet.Read(data, serviceId, out servicePort, out properties))
						result.Add(new HostResponse(from.Address, servicePort, properties));
				}
			}
			return (HostResponse[])result.ToArray(typeof(HostResponse));
		}
	}
}
