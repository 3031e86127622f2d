using System;
using System.IO;
using System.Security.Principal;
using LansaRel.Core;
using LansaRel.Rdf;
using Xunit;

namespace LansaRel.Core.Tests
{
	[Collection("Core")]
	public class DocumentTests
	{
		readonly CoreFixture fx;
		public DocumentTests(CoreFixture fx) { this.fx = fx; }

		internal static string NewFile(string name, string text)
		{
			// Each call gets its own directory, so equal names, like versioned.txt twice, never
			// collide.
			string dir = Path.Combine(Path.GetTempPath(), "coretest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void AddsAndGetsADocumentWithDriverMetadata()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("report.txt", "quarterly report"));
			Document again = fx.Peer.Documents.Get(doc.ID);
			Assert.Equal("report.txt", again.Name);
			// "quarterly report" is 16 ASCII characters; WriteAllText writes UTF-8 without BOM,
			// giving 16 bytes.
			Assert.Equal(16, again.Size);
			Assert.Equal(".txt", again.GetPropertyValue("File", "Extension"));
		}

		[Fact]
		public void SearchesByRdql()
		{
			// The GUID in the name makes the Like pattern match this document only.
			Document doc = fx.Peer.Documents.Add(NewFile("searchme-" + Guid.NewGuid().ToString("N") + ".txt", "x"));
			RDF found = fx.Peer.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'" + doc.Name
				+ "' Using File for <http://www.lansarel.com/schemas/File#>", null);
			Assert.Equal(new System.Collections.ArrayList { doc.ID }, found.Subjects);
			Assert.Equal(doc.Name, found.GetObject(doc.ID, "http://www.lansarel.com/schemas/File#Name"));
		}

		[Fact]
		public void CountsTheDocumentsOfEachDistinctValue()
		{
			// The folder view's grouping query: each value of the property with its documents' count.
			string ext = ".c" + Guid.NewGuid().ToString("N").Substring(0, 6);
			fx.Peer.Documents.Add(NewFile("one" + ext, "1"));
			fx.Peer.Documents.Add(NewFile("two" + ext, "2"));
			RDF found = fx.Peer.Documents.Search("Select DISTINCT ?A1, Count From * Where (?X, <File:Extension>, ?A1) And ?A1 = N'" + ext
				+ "' Using File for <http://www.lansarel.com/schemas/File#>", null);
			// The grouped row is read at subject 1.
			Assert.Equal(ext, found.GetObject(1, "http://www.lansarel.com/schemas/File#Extension"));
			// The count comes back as the string "2".
			Assert.Equal("2", found.GetObject(1, "http://www.lansarel.com/schemas/EDMS#Count"));
		}

		[Fact]
		public void OpensAndReturnsADocument()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("open.txt", "open me"));
			int actId = doc.Open();
			Assert.True(System.IO.File.Exists(doc.GetLocalPath(actId).Replace('\\', '/')));
			doc.UndoOpen(actId);
		}

		[Fact]
		public void ChecksOutChecksInAndKeepsVersions()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("versioned.txt", "one"));
			doc.CheckOut();
			Assert.Equal(eDocumentStatus.CheckedOut, doc.Status);
			doc.CheckIn(NewFile("versioned.txt", "two two"), true);
			Assert.Equal(eDocumentStatus.CheckedIn, doc.Status);
			// One version from Add and one from CheckIn.
			Assert.Equal(2, doc.EnumVersions(eVersions.All).GetArrayList().Count);
			// "two two" is 7 bytes: the size follows the checked-in version.
			Assert.Equal(7, fx.Peer.Documents.Get(doc.ID).Size);
		}

		[Fact]
		public void RenamesDeletesAndRestores()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("old.txt", "name"));
			doc.Rename("new.txt");
			Assert.Equal("new.txt", fx.Peer.Documents.Get(doc.ID).Name);
			doc.Delete(eDelete.Shred);
			// Deleted reports the last delete action applied.
			Assert.Equal(eDelete.Shred, fx.Peer.Documents.Get(doc.ID).Deleted);
			doc.Delete(eDelete.UnShred);
			Assert.Equal(eDelete.UnShred, fx.Peer.Documents.Get(doc.ID).Deleted);
		}

		[Fact]
		public void FinalizesAndCancels()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("final.txt", "done"));
			doc.Finalize("approved");
			Assert.Equal(eDocumentStatus.Finalized, fx.Peer.Documents.Get(doc.ID).Status);
			doc.CancelFinalizing();
			Assert.Equal(eDocumentStatus.CheckedIn, fx.Peer.Documents.Get(doc.ID).Status);
		}

		[Fact]
		public void SetsPermissionAndAudit()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("secure.txt", "s"));
			// ReadData is allowed and Delete is denied for Everyone.
			doc.SetPermission("S-1-1-0", (int)ePermission.ReadData, (int)ePermission.Delete);
			int allowed = 0, denied = 0;
			doc.GetPermission("S-1-1-0", ref allowed, ref denied);
			Assert.Equal((int)ePermission.ReadData, allowed);
			Assert.Equal((int)ePermission.Delete, denied);
			doc.SetAudit("S-1-1-0", (int)eAudit.Delete, 0);
			int success = 0, fail = 0;
			doc.GetAudit("S-1-1-0", ref success, ref fail);
			Assert.Equal((int)eAudit.Delete, success);
		}

		[Fact]
		public void LogsActivities()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("logged.txt", "l"));
			doc.CheckOut();
			RDF active = fx.Peer.Activities.Search(eAction.CheckOut, eActivityType.ActiveOnly);
			// DID holds the document ID as a string.
			Assert.Contains(active.Subjects.ToArray(), s => active.GetObject((int)s, "http://www.lansarel.com/schemas/Activity#DID") == doc.ID.ToString());
			doc.UndoCheckout();
			Assert.NotEqual(0, ActivityLog.Enum(fx.Peer, DateTime.MinValue, DateTime.MaxValue).GetArrayList().Count);
		}

		[Fact]
		public void RefusesACheckOutHeldByAnother()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("held.txt", "h"));
			doc.CheckOut();
			Peer other = Peers.Get(CoreFixture.InstanceName, new GenericIdentity("nobody"));
			// The check-out is held by the fixture's actor, so another identity is refused.
			Assert.Throws<AlreadyDoneException>(() => other.Documents.Get(doc.ID).CheckOut());
		}
	}
}
