using System;
using System.IO;
using LansaRel.Core;
using LansaRel.Rdf;
using Xunit;

namespace LansaRel.Remote.Tests
{
	[Collection("Remote")]
	public class SendTests
	{
		readonly RemoteFixture fx;
		public SendTests(RemoteFixture fx) { this.fx = fx; }

		[Fact]
		public void SendsARemoteDocumentToAPeer()
		{
			Document doc = RemoteDocument(fx, "for you");
			string collaborationID = doc.CollaborationSendToActor((int)eActorType.Peer + "|127.0.0.1", null, "have a look", true);
			Assert.False(string.IsNullOrEmpty(collaborationID));
			RDF inTray = Peers.LocalPeer.Activities.Search(eAction.ExpertSendReadOnly, eActivityType.ActiveOnly);
			Assert.Contains(collaborationID, inTray.Xml);
		}

		static Document RemoteDocument(RemoteFixture fx, string text)
		{
			string path = Path.Combine(Path.GetTempPath(), "send-" + Guid.NewGuid().ToString("N") + ".txt");
			System.IO.File.WriteAllText(path, text);
			return fx.Remote.Documents.Add(path);
		}

		static string Temp()
		{
			string dir = Path.Combine(Path.GetTempPath(), "remotetest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void SendsARemoteDocumentByMail()
		{
			string outbox = Temp();
			System.Environment.SetEnvironmentVariable("MAPI_STANDIN", outbox);
			Document doc = RemoteDocument(fx, "by mail");
			fx.Remote.Documents.SendToActor((int)eActorType.Mail + "|someone@example.org", new System.Collections.ArrayList { doc }, "see attached", false, false);
			string attachment = null;
			for (int i = 0; i < 100 && attachment == null; i++, System.Threading.Thread.Sleep(100))
				foreach (string file in Directory.GetFiles(outbox, doc.Name, SearchOption.AllDirectories))
					attachment = file;
			Assert.Equal("by mail", System.IO.File.ReadAllText(attachment));
			Assert.Contains("someone@example.org", System.IO.File.ReadAllText(Path.Combine(Path.GetDirectoryName(attachment), "message.eml")));
		}

		[Fact]
		public void SendsARemoteDocumentByMessenger()
		{
			string messenger = Temp();
			System.Environment.SetEnvironmentVariable("MESSENGER_STANDIN", messenger);
			System.IO.File.WriteAllText(Path.Combine(messenger, "status.txt"), "MISTATUS_ONLINE");
			System.IO.File.WriteAllText(Path.Combine(messenger, "contacts.txt"), "friend@example.org\tFriend\tMISTATUS_ONLINE\n");
			Document doc = RemoteDocument(fx, "by messenger");
			fx.Remote.Documents.SendToActor((int)eActorType.MSN + "|friend@example.org", new System.Collections.ArrayList { doc }, "for you", false, false);
			Assert.Equal("by messenger", System.IO.File.ReadAllText(Path.Combine(messenger, "Received", "friend@example.org", doc.Name)));
		}

		[Fact]
		public void DiscoversAPeerOnThisMachineByMulticast()
		{
			// The version an install registers is announced with the endpoint; the installer's
			// registration is not written (through it the licence storage starts an evaluation).
			typeof(LansaRel.Core.Environment).GetField("version", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "1.3.189");
			ApplicationInstances instances = new ApplicationInstances();
			instances.Start();
			try
			{
				Enumerator peers = Peers.Enum();
				Assert.True(peers.MoveNext());
				Assert.StartsWith((int)eActorType.Peer + "|", (string)peers.Current);
			}
			finally
			{
				instances.Stop();
			}
		}
	}
}
