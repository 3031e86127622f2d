// Stand-in for the LansaRelService web service (LansaRel.asmx) that another machine's install hosts:
// a SOAP 1.1 (document/literal, wrapped) listener on 127.0.0.1 that answers the web methods of
// 016's proxy (LansaRel.Core.LansaRelService.LansaRel) by running them on a local instance through
// Core's own local path (WebMethods.cs).
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using LansaRel.Core;

namespace LansaRelServiceStandIn
{
	public class Service
	{
		const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		const string Ns = "http://www.lansarel.com/";

		readonly HttpListener listener = new HttpListener();
		readonly WebMethods methods;

		// Serves the instance ("" for this machine's default one) at http://127.0.0.1:port/<root>/LansaRel.asmx.
		public Service(int port, string instance)
		{
			methods = new WebMethods(Peers.Get(instance, eActorType.User, null, null));
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public static void Main(string[] args)
		{
			new Service(Convert.ToInt32(args[0]), args.Length > 1 ? args[1] : "");
			Console.WriteLine("LansaRelService on http://127.0.0.1:" + args[0] + "/LansaRel/LansaRel.asmx");
			Thread.Sleep(Timeout.Infinite);
		}

		void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				// Requests are answered one at a time, unlike an ASP.NET web service, which runs
				// them concurrently.
				lock (methods)
					Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			MemoryStream answer = new MemoryStream();
			XmlWriter w = XmlWriter.Create(answer, new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false) });
			w.WriteStartElement("soap", "Envelope", Soap);
			w.WriteStartElement("Body", Soap);
			try
			{
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlElement call = null;
				foreach (XmlNode node in request.GetElementsByTagName("Body", Soap)[0].ChildNodes)
					if (node is XmlElement) { call = (XmlElement)node; break; }
				// The method is chosen by the body element's name and the SOAPAction header is
				// ignored, unlike ASP.NET, which routes by that header.
				MethodInfo proxy = typeof(LansaRel.Core.LansaRelService.LansaRel).GetMethod(call.LocalName);
				MethodInfo method = typeof(WebMethods).GetMethod(call.LocalName);
				if (proxy == null || method == null)
					throw new MissingMethodException("Server did not recognize the value of HTTP Header SOAPAction: " + Ns + call.LocalName + ".");
				ParameterInfo[] ps = proxy.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					XmlElement arg = call[ps[i].Name, Ns];
					if (arg != null)
						args[i] = Serializer(Type(ps[i]), ps[i].Name).Deserialize(new XmlNodeReader(arg));
				}
				object result;
				try { result = method.Invoke(methods, args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
				w.WriteStartElement(call.LocalName + "Response", Ns);
				if (proxy.ReturnType != typeof(void))
					Serializer(proxy.ReturnType, call.LocalName + "Result").Serialize(w, result);
				for (int i = 0; i < ps.Length; i++)
					if (ps[i].ParameterType.IsByRef)
						Serializer(Type(ps[i]), ps[i].Name).Serialize(w, args[i]);
				w.WriteEndElement();
				context.Response.StatusCode = 200;
			}
			catch (Exception e)
			{
				// The proxy's caller (ExceptionWrapper.HandleWebException) reads the code and the actor.
				Console.Error.WriteLine(e.Message);
				w.WriteStartElement("Fault", Soap);
				w.WriteElementString("faultcode", e is DocumentAlreadyExistException ? "FS103" : e is DocumentAlreadyOpenException ? "FS101" : "soap:Server");
				w.WriteElementString("faultstring", e.Message);
				w.WriteElementString("faultactor", e.Message);
				w.WriteEndElement();
				context.Response.StatusCode = 500;
			}
			w.WriteEndElement();
			w.WriteEndElement();
			w.Flush();
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = answer.Length;
			context.Response.OutputStream.Write(answer.GetBuffer(), 0, (int)answer.Length);
			context.Response.Close();
		}

		static Type Type(ParameterInfo p)
		{
			return p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
		}

		static XmlSerializer Serializer(Type type, string element)
		{
			return new XmlSerializer(type, new XmlRootAttribute(element) { Namespace = Ns });
		}
	}
}
