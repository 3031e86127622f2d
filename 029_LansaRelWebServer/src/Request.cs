using System;
using System.IO;
using System.Net;

namespace LansaRel.WebServer
{
	/// <summary>
	/// One request: authenticates it with the server's method, then sends the file of the virtual
	/// root that the URL names.
	/// </summary>
	internal class Request
	{
		private Server server;
		private HttpListenerContext context;

		public Request(Server server, HttpListenerContext context)
		{
			this.server = server;
			this.context = context;
		}

		public void Process(object state)
		{
			HttpListenerResponse response = context.Response;
			int length = 0;
			try
			{
				if (Authenticate())
				{
					string file = server.PhysicalPath + Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(server.VirtualRoot.Length)).Replace('/', '\\');
					if (File.Exists(file))
					{
						byte[] content = File.ReadAllBytes(file);
						response.ContentType = System.Web.MimeMapping.GetMimeMapping(file);
						response.ContentLength64 = length = content.Length;
						response.OutputStream.Write(content, 0, length);
					}
					else
						response.StatusCode = 404;
				}
			}
			catch (Exception e)
			{
				Log.MakeLog(e);
				response.StatusCode = 500;
			}
			if (server.Debug)
				Log.Add(response.StatusCode, length, "");
			response.Close();
		}

		// Sends the challenge (401) and returns false unless the Authorization header logs on.
		private bool Authenticate()
		{
			AuthRequest challenge = Authentication.newAuthRequest(server.AuthMethod);
			if (challenge == null)
				return true;

			AuthResponse authResponse = null;
			string auth = context.Request.Headers["Authorization"];
			if (auth != null)
			{
				authResponse = Authentication.newAuthResponse(server.AuthMethod, context.Request.HttpMethod, auth);
				if (!authResponse.ContinueProcessing)
				{
					LansaRelPrincipal principal = authResponse.Principal();
					if (principal != null)
					{
						if (server.Debug)
							Log.Add(principal.Identity);
						if (principal.Identity.IsAuthenticated)
							return true;
					}
					if (authResponse is DigestResponse)
						challenge.IsStale = ((DigestResponse)authResponse).IsNonceStale;
				}
			}
			// A Negotiate exchange that goes on answers with the server's token instead.
			context.Response.AddHeader("WWW-Authenticate", (authResponse != null && authResponse.ContinueProcessing ? authResponse.ToString() : challenge.ToString()).Trim());
			context.Response.StatusCode = 401;
			return false;
		}
	}
}
