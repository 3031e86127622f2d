using System;
using System.Net;
using System.Threading;

namespace LansaRel.WebServer
{
	public enum eAuthMethod
	{
		authNone,
		authBasic,
		authDigest,
		authNegotiate
	}

	/// <summary>
	/// The lightweight web server of service type 2: serves the files under the physical path at
	/// http://127.0.0.1:port/virtualroot/, asking for the configured authentication.
	/// </summary>
	public class Server
	{
		public static string Realm = "LansaRel";
		// Minutes a Digest nonce stays valid.
		public static int NonceLifeTime = 10;

		private HttpListener listener = new HttpListener();
		internal string VirtualRoot, PhysicalPath;
		internal eAuthMethod AuthMethod;
		internal bool Debug;

		// authMethod is the configured name: "none", "basic", "digest" or "negotiate".
		public Server(int port, string virtualRoot, string physicalPath, string authMethod, bool debug)
		{
			VirtualRoot = virtualRoot;
			PhysicalPath = physicalPath;
			AuthMethod = (eAuthMethod)Enum.Parse(typeof(eAuthMethod), "auth" + authMethod, true);
			Debug = debug;
			listener.Prefixes.Add("http://127.0.0.1:" + port + virtualRoot);
		}

		public void Start()
		{
			listener.Start();
			Thread thread = new Thread(new ThreadStart(Listen));
			thread.IsBackground = true;
			thread.Start();
		}

		private void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(new WaitCallback(new Request(this, context).Process));
			}
		}
	}
}
