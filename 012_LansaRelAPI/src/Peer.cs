using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace LansaRel.API
{
	/// <summary>
	/// A document space. Without a url it is opened through the installed LansaRel.Core, whose
	/// objects are called by reflection (local mode); with a url every call goes to the peer's
	/// web service (e.g. http://host/LansaRel).
	/// </summary>
	public class Peer
	{
		private string name;
		private string url;
		private string username;
		private string password;

		/// <summary>
		/// LansaRel.Core.Peer and its Documents; null in web-service mode.
		/// </summary>
		internal object epeer;
		internal object edocuments;

		/// <summary>
		/// Client of the peer's web service; null in local mode.
		/// </summary>
		internal LansaRelService.LansaRel lansaRelWebReference;

		private Documents documents;
		private Metadata metadata;
		private DocumentsType documentsType;
		private SchemaCollection schemas;

		/// <summary>
		/// Opens the space name ("machine" or "machine\instance") as username/password, or as the
		/// current user when username is null.
		/// </summary>
		public Peer(string name, string url, string username, string password)
		{
			this.name = name;
			this.url = url;
			this.username = username;
			this.password = password;
			try
			{
				if (url == null || url.Length == 0)
				{
					Type peers = Assembly.Load("LansaRel.Core").GetType("LansaRel.Core.Peers", true);
					epeer = peers.InvokeMember("Get", BindingFlags.InvokeMethod, System.Type.DefaultBinder, null, new object[] { url, name, username, password });
					edocuments = epeer.GetType().GetProperty("Documents").GetValue(epeer, null);
				}
				else
					Refresh();
			}
			catch (Exception e)
			{
				throw new LansaRelException(e);
			}
			documents = new Documents(this, edocuments);
			metadata = new Metadata(this);
			schemas = new SchemaCollection(this);
		}

		public string Name { get { return name; } }
		public Documents Documents { get { return documents; } }
		public Metadata Metadata { get { return metadata; } }
		public SchemaCollection Schemas { get { return schemas; } }

		public DocumentsType DocumentsType
		{
			get
			{
				if (documentsType == null)
					documentsType = new DocumentsType(this, epeer == null ? null : epeer.GetType().GetProperty("DocumentsType").GetValue(epeer, null));
				return documentsType;
			}
		}

		/// <summary>
		/// (Re)connects the web service client, with a new session.
		/// </summary>
		internal void Refresh()
		{
			LansaRelService.LansaRel service = new LansaRelService.LansaRel();
			service.Url = url.TrimEnd('/') + "/LansaRel.asmx";
			if (username != null && username.Length > 0)
				service.Credentials = new NetworkCredential(username, password);
			else
				service.Credentials = CredentialCache.DefaultCredentials;
			service.CookieContainer = new CookieContainer();
			lansaRelWebReference = service;
		}

		/// <summary>
		/// Puts a file on the web service's site under the name fileGuid, for a later Documents_Add.
		/// </summary>
		internal void Upload(Stream stream, string fileGuid)
		{
			WebClient client = new WebClient();
			client.Credentials = lansaRelWebReference.Credentials;
			using (Stream upload = client.OpenWrite(url.TrimEnd('/') + "/Upload/" + Uri.EscapeDataString(fileGuid), "PUT"))
				stream.CopyTo(upload);
		}

		/// <summary>
		/// A new, empty LansaRel.Rdf.RDF, as the local peer takes metadata.
		/// </summary>
		internal object GetNewRdf()
		{
			return Assembly.Load("LansaRel.Rdf").CreateInstance("LansaRel.Rdf.RDF");
		}

		/// <summary>
		/// The value of a LansaRel.Core enum from "TypeName.Value", e.g. "eAddDocumentOption.None".
		/// </summary>
		internal static object EnumParse(string value)
		{
			string typeName = value.Substring(0, value.IndexOf('.'));
			foreach (Type type in Assembly.Load("LansaRel.Core").GetTypes())
			{
				if (type.IsEnum && type.Name == typeName)
					return Enum.Parse(type, value.Substring(typeName.Length + 1));
			}
			throw new ArgumentException(value, "value");
		}
	}
}
