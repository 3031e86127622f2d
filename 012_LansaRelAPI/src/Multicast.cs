/*
 * Finds responders by sending a 16-byte GUID to a UDP multicast group and collecting replies for a
 * clamped time window. A background thread fills receivedPackets with the payload of each reply
 * whose first 16 bytes match that GUID. GetUdpInfo reads that list once the socket is closed and
 * the thread is stopped. It keeps only replies that carry a Machine entry and are not already in
 * the result list.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;

namespace LansaRel.API
{
	internal class Multicast
	{
		public ArrayList GetUdpInfo (byte[] guid, int timeout, string ip, int serverPort, int ttl) 
		{
			ArrayList al = new ArrayList();
			try 
			{
				// The wait is clamped to between 100 and 7000 ms; for example, 50 becomes 100,
				// 9000 becomes 7000, and 2500 stays 2500.
				timeout = (timeout < 100)?100:(timeout > 7000?7000:timeout);
				IPAddress ipaddr;
				try {
					ipaddr = IPAddress.Parse(ip);
				} catch {
					ipaddr = IPAddress.Parse("226.254.82.220");
				}
				UdpClient2 c = new UdpClient2(guid, ipaddr, serverPort, ttl);
				c.Start();
				System.Threading.Thread.Sleep(timeout);
				c.Interrupt();
				// Dupe removal
				UdpInfo ui;
				foreach (byte[] b in c.receivedPackets)
				{
					ui = new UdpInfo (b);
					// Contains relies on UdpInfo equality to drop repeat answers from the same
					// responder.
					if (ui.Get(UdpInfo.EndPointPacket.Machine) != null && !al.Contains(ui))
					{
						al.Add (ui);
					}
				}
			} 
			catch {}
			return al;
		}

		private class UdpClient2 
		{
			UdpClient socket;
			byte[] guid;
			System.Guid serviceId;
			IPAddress ip;
			int port, ttl;
			System.Threading.Thread thread;
			public ArrayList receivedPackets;
			public UdpClient2 (byte[] guid, IPAddress ip, int port, int ttl)
			{
				socket = new UdpClient ();
				this.guid = guid;
				// new Guid(byte[]) needs exactly 16 bytes, matching the 16-byte prefix that
				// replies are checked against.
				serviceId = new System.Guid (guid);
				this.ip = ip;
				this.port = port;
				this.ttl = ttl;
				receivedPackets = new ArrayList ();
				thread = new System.Threading.Thread (new System.Threading.ThreadStart(Run));
			}

			public void Run ()
			{
				try {
					IPEndPoint ep = new IPEndPoint (ip, port);
					socket.Ttl = (short) ttl;
					socket.Send (guid, guid.Length, ep);
					// This loop has no exit of its own; it ends only when Interrupt closes the
					// socket and aborts the thread.
					while (true) {
						try {
							byte[] received = socket.Receive (ref ep);
							// Replies of 16 bytes or fewer cannot hold both the GUID and a
							// payload, so they are ignored.
							if (received.Length > 16) {
								MemoryStream ms = new MemoryStream (received);
								byte[] cguid = new byte[16];
								ms.Read (cguid, 0, 16);
								if (serviceId == new Guid (cguid)) {
									byte[] data = new byte[received.Length - 16];
									ms.Read (data, 0, received.Length - 16);
									receivedPackets.Add (data);
								}
								ms.Close ();
							}
						} catch {}
					}
				} catch {}
			}

			public void Start ()
			{
				thread.Start();
			}

			public void Interrupt ()
			{
				try { socket.Close (); } catch {}
				thread.Interrupt();
				thread.Abort();
			}
		}
	}
}
