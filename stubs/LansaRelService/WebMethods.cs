// Stand-in for the LansaRelService web service of another machine's space: its web methods, each
// run on the served instance's local peer through the Core method that the proxy's caller stands for.
using System.Collections;
using LansaRel.Core;
using LansaRel.Rdf;

namespace LansaRelServiceStandIn
{
	public class WebMethods
	{
		readonly Peer peer;

		public WebMethods(Peer peer) { this.peer = peer; }

		static string Text(byte[] value) { return value == null ? null : System.Text.Encoding.UTF8.GetString(value); }

		// The actor as Actor(string, Peer) reads it; "" is the caller (the service's account).
		public string Actors_Get(string actorID)
		{
			Actor a = actorID == null || actorID.Length == 0 ? peer.Actor : peer.Actors.Get(actorID);
			return string.Format("<Actor><ID>{0}</ID><GlobalID>{1}</GlobalID><Name>{2}</Name><Domain>{3}</Domain><Type>{4}</Type><Privilege>{5}</Privilege><AccessLevel>{6}</AccessLevel></Actor>",
				Esc(a.ID), Esc(a.GlobalID), Esc(a.Name), Esc(a.Domain), a.Type, a.Privilege, a.AccessLevel);
		}

		static string Esc(string s) { return System.Security.SecurityElement.Escape(s ?? ""); }

		public object[] Peer_AccessLevels() { return peer.AccessLevels.Serialize().ToArray(); }

		public string Peer_DocumentsType() { return peer.DocumentsType.Serialize(); }

		public string Schemas_GetEx(string id) { return peer.Schemas.Get(id).Serialize(); }

		public string Documents_Add(string fileGuid, string businessRdf, eAddDocumentOption addOption)
		{
			return peer.Documents.Add(fileGuid, new RDF(businessRdf), addOption).Serialize();
		}

		public string Documents_Get(int docID) { return peer.Documents.Get(docID).Serialize(); }

		public string Documents_Search(byte[] rdql, byte[] contains) { return peer.Documents.Search(Text(rdql), Text(contains)).Xml; }

		public void Document_CheckOut(int id) { peer.Documents.Get(id).CheckOut(); }

		public void Document_UndoCheckOut(int id) { peer.Documents.Get(id).UndoCheckout(); }

		public void Document_CheckIn(int id, string fileGuid) { peer.Documents.Get(id).CheckIn(fileGuid, true); }

		public void Document_Rename(int id, string newName) { peer.Documents.Get(id).Rename(newName); }

		// Opening into the caller's workspace and returning it (the caller keeps the file).
		public int Document_Open(int id) { return peer.Documents.Get(id).Open(true); }

		public void Document_UndoOpen(int id, int actId) { peer.Documents.Get(id).UndoOpen(actId); }

		public bool Document_ReturnInitiated(int id, int actId, bool fileChanged, bool ignoreVersionChangeException, ref bool chkout)
		{
			return peer.Documents.Get(id).ReturnInitiated(actId, fileChanged, ignoreVersionChangeException, ref chkout);
		}

		public void Document_Return_Completed(int id, int actId) { peer.Documents.Get(id).ReturnCompleted(actId); }

		public object[] Document_EnumVersions(int id, eVersions versions)
		{
			ArrayList list = new ArrayList();
			Enumerator e = peer.Documents.Get(id).EnumVersions(versions);
			while (e.MoveNext())
				list.Add(((Version)e.Current).Serialize());
			return list.ToArray();
		}

		public string Document_GetVersion(int id, string version) { return peer.Documents.Get(id).GetVersion(version).Serialize(); }

		public string Document_Version_GetInfo(int docID, string version) { return peer.Documents.Get(docID).GetVersion(version).GetInfo().Serialize(); }

		// An activity as Activity.Serialize wrote it (Core's own, internal, constructor).
		Activity Activity(string serialized)
		{
			return (Activity)System.Activator.CreateInstance(typeof(Activity), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
				null, new object[] { peer, serialized }, null);
		}

		public string Activities_CollaborationAdd(string activity) { return peer.Activities.CollaborationAdd(Activity(activity)); }

		public void Activities_CollaborationDelete(string activity) { peer.Activities.CollaborationDelete(Activity(activity)); }

		public string Activities_Get(int actvID) { return peer.Activities.Get(actvID).Serialize(); }

		public string Activities__Get(eAction action, int docID, string version) { return peer.Activities.Get(action, docID, version).Serialize(); }
	}
}
