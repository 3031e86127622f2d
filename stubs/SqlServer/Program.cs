// Stand-in for Microsoft SQL Server (and its SQL Browser): a TDS 7.4 listener on 127.0.0.1 that
// System.Data.SqlClient connects to. Each statement runs on PostgreSQL through Npgsql.
// Usage: dotnet SqlServer.dll PORT "Host=...;Username=...;Password=...;Database=postgres" [INSTANCE]
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
			string pg = args.Length > 1 ? args[1] : "Host=127.0.0.1;Username=lansarel;Password=LansaRel;Database=postgres";
			string instance = args.Length > 2 ? args[2] : "LANSAREL";

			// SQL Browser: answers the port of the named instance, so "HOST\LANSAREL" reaches this listener.
			try
			{
				var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
				Task.Run(() => Browser(udp, instance, port));
			}
			catch (SocketException) { }

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				Task.Run(() => new Session(client, pg).Run());
			}
		}

		static void Browser(UdpClient udp, string instance, int port)
		{
			while (true)
			{
				IPEndPoint from = null;
				byte[] req = udp.Receive(ref from);
				// CLNT_UCAST_INST (4) names one instance; CLNT_UCAST_EX (3) asks for all of them.
				if (req.Length == 0 || (req[0] != 4 && req[0] != 3)) continue;
				if (req[0] == 4 && !string.Equals(Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0'), instance, StringComparison.OrdinalIgnoreCase)) continue;
				byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance +
					";IsClustered;No;Version;11.0.0.0;tcp;" + port + ";;");
				var resp = new byte[3 + text.Length];
				resp[0] = 5;
				BitConverter.GetBytes((ushort)text.Length).CopyTo(resp, 1);
				text.CopyTo(resp, 3);
				udp.Send(resp, resp.Length, from);
			}
		}
	}
}
