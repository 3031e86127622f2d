using System;
using System.IO;
using LansaRel.Core;
using LansaRel.Rdf;
using Xunit;

namespace LansaRel.Remote.Tests
{
	[Collection("Remote")]
	public class RemotePeerTests
	{
		readonly RemoteFixture fx;
		public RemotePeerTests(RemoteFixture fx) { this.fx = fx; }

		static string NewFile(string name, string text)
		{
			string dir = Path.Combine(Path.GetTempPath(), "remotetest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, name), text);
			return Path.Combine(dir, name);
		}

		static string Content(Document doc)
		{
			using (Stream s = doc.GetVersion(null).File.Open())
				return new StreamReader(s).ReadToEnd();
		}

		[Fact]
		public void ConnectsToARemotePeer()
		{
			Assert.True(fx.Remote.IsRemote);
			Assert.Equal(System.Environment.UserName, fx.Remote.Actor.Name);
		}

		[Fact]
		public void AddsAndGetsARemoteDocument()
		{
			Document doc = fx.Remote.Documents.Add(NewFile("remote.txt", "over the wire"));
			Document again = fx.Remote.Documents.Get(doc.ID);
			Assert.Equal("remote.txt", again.Name);
			Assert.Equal("over the wire", Content(again));
		}

		[Fact]
		public void BrowsesAndSearchesRemoteDocuments()
		{
			string name = "find-" + Guid.NewGuid().ToString("N") + ".txt";
			Document doc = fx.Remote.Documents.Add(NewFile(name, "x"));
			RDF found = fx.Remote.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'" + name
				+ "' Using File for <http://www.lansarel.com/schemas/File#>", null);
			Assert.Equal(new System.Collections.ArrayList { doc.ID }, found.Subjects);
			RDF all = fx.Remote.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) Using File for <http://www.lansarel.com/schemas/File#>", null);
			Assert.Contains(doc.ID, all.Subjects.ToArray());
		}

		[Fact]
		public void ChecksOutAndInARemoteDocument()
		{
			Document doc = fx.Remote.Documents.Add(NewFile("edit.txt", "one"));
			doc.CheckOut();
			Assert.Equal(eDocumentStatus.CheckedOut, fx.Remote.Documents.Get(doc.ID).Status);
			doc.CheckIn(NewFile("edit.txt", "two two"), true);
			Document again = fx.Remote.Documents.Get(doc.ID);
			Assert.Equal(eDocumentStatus.CheckedIn, again.Status);
			Assert.Equal(2, again.VersionCount);
			Assert.Equal("two two", Content(again));
		}

		[Fact]
		public void OpensARemoteDocumentIntoTheWorkspaceAndReturnsIt()
		{
			// The view's Open and Return: the copy in the workspace comes back as a new version.
			Document doc = fx.Remote.Documents.Add(NewFile("work.txt", "draft"));
			int act = doc.Open(false);
			System.IO.File.WriteAllText(doc.GetLocalPath(act), "final text");
			doc.Return(act, false);
			Document again = fx.Remote.Documents.Get(doc.ID);
			Assert.Equal(eDocumentStatus.CheckedIn, again.Status);
			Assert.Equal("final text", Content(again));
		}

		[Fact]
		public void AnUnknownRemoteDocumentFails()
		{
			Assert.ThrowsAny<LansaRelException>(() => fx.Remote.Documents.Get(999999));
		}
	}
}
