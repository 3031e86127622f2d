using System;
using System.IO;
using LansaRel.API;
using LansaRel.Core.Tests;
using Xunit;

namespace LansaRel.API.Tests
{
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	[Collection("Core")]
	public class ApiTests
	{
		/// <summary>
		/// The unused fixture parameter makes xUnit create CoreFixture once for the "Core"
		/// collection before these tests run.
		/// </summary>
		public ApiTests(CoreFixture fx) { }

		[Fact]
		public void LocalPeerAddsGetsAndSearchesADocument()
		{
			string path = Path.Combine(Path.GetTempPath(), "api-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, "api test");
			// With no URL the peer works locally, not through the web service.
			var peer = new Peer(System.Environment.MachineName, null, null, null);

			Document added = peer.Documents.Add(path);
			Assert.Equal(Path.GetFileName(path), peer.Documents.Get(added.ID).Name);
			var metadata = new StatementCollection();
			metadata.Add("File", "Name", Path.GetFileName(path));
			Assert.Contains(peer.Documents.Search(metadata), d => d != null && d.ID == added.ID);
		}

		// Web-service mode: nothing listens on the port.
		[Fact]
		public void AddingAMissingFileIsRefused()
		{
			var peer = new Peer("nowhere", "http://127.0.0.1:9/LansaRel", null, null);
			// The missing file is refused before any request is made, since nothing answers at
			// this URL.
			Assert.Throws<ArgumentException>(() => peer.Documents.Add("/nonexistent/file.txt"));
		}

		[Fact]
		public void AnUnreachablePeerGivesLansaRelException()
		{
			var peer = new Peer("nowhere", "http://127.0.0.1:9/LansaRel", null, null);
			Assert.Throws<LansaRelException>(() => peer.Documents.Get(1));
		}
	}
}
