/*
 * Drives the services of a served instance through the shared ServicesFixture: file storage over
 * TCP remoting, content search, the image driver, event notification, the web server's digest and
 * basic logins, pickup folders, import and export, and the instance manager. Tests share fx.Peer
 * and the scratch folder fx.Temp. The web server and pickup tests first write the settings the
 * host reads, then launch it with fx.Start(service type, port).
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Rdf;
using LansaRel.Util;
using Xunit;
using File = System.IO.File;

namespace LansaRel.Services.Tests
{
	[Collection("Services")]
	public class ServicesTests
	{
		/// <summary>
		/// {0} is filled with a Like pattern over the file name: a GUID tag plus % keeps the search
		/// to one test's own files, and an exact name matches only the copies of that file.
		/// </summary>
		const string Criteria = "Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'{0}' Using File for <http://www.lansarel.com/schemas/File#>";
		readonly ServicesFixture fx;
		public ServicesTests(ServicesFixture fx) { this.fx = fx; }

		/// <summary>
		/// Each file goes into its own new GUID-named folder, so tests can reuse a name such as
		/// note.txt without clashing, and the returned path keeps the given name.
		/// </summary>
		string NewFile(string name, string text)
		{
			string dir = fx.Temp + Guid.NewGuid().ToString("N") + "/";
			Directory.CreateDirectory(dir);
			File.WriteAllText(dir + name, text);
			return dir + name;
		}

		[Fact]
		public void StorageServiceWritesReadsAndListsAFile()
		{
			Configuration cfg = new Configuration(ServicesFixture.Name);
			// The proxy points at the storage object on the port from the instance's settings; the
			// two properties are set through it before any file call.
			var storage = (LansaRel.FileStorage.FileStorage)Activator.GetObject(typeof(LansaRel.FileStorage.FileStorage), "tcp://127.0.0.1:" + cfg.FileStoragePort + "/FileStorage");
			storage.ConnectionString = "decafbad-baad-baad-baad-decafbaaaaad";
			storage.FileStoragePath = cfg.FileStoragePath;
			// The first argument is the stored name, the second the local file whose content is
			// written; the same stored name must then appear in the list and read back as
			// "stored".
			Assert.True(storage.FileWrite("900_000.001_note_txt", NewFile("note.txt", "stored")));
			Assert.Contains("900_000.001_note_txt", storage.GetFileList().Cast<string>());
			using (var reader = new StreamReader(storage.FileOpen("900_000.001_note_txt")))
				Assert.Equal("stored", reader.ReadToEnd());
		}

		[Fact]
		public void ContentSearchFindsTheStoredDocumentsHoldingTheWord()
		{
			Peer peer = fx.Peer;
			string tag = Guid.NewGuid().ToString("N");
			Document holding = peer.Documents.Add(NewFile(tag + "-report.txt", "Quarterly Revenue rose by a tenth."));
			Document other = peer.Documents.Add(NewFile(tag + "-memo.txt", "Costs fell by a tenth."));
			// The tag pattern leaves only this test's two files as candidates; the lower-case word
			// "revenue" is expected to find the report's "Revenue" and not the memo, which lacks
			// the word.
			var found = peer.Documents.Search(string.Format(Criteria, tag + "%"), "revenue").Subjects.Cast<int>().ToList();
			Assert.Contains(holding.ID, found);
			Assert.DoesNotContain(other.ID, found);
		}

		[Fact]
		public void AddedImageKeepsTheImageDriversWidth()
		{
			string path = NewFile("photo.jpg", "");
			// The empty file is overwritten with a 64 by 48 JPEG, so the driver is expected to
			// record the width as the string "64".
			using (var bitmap = new System.Drawing.Bitmap(64, 48))
				bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
			Document doc = fx.Peer.Documents.Add(path);
			Assert.Equal("64", doc.GetPropertyValue("Image", "Width"));
		}

		[Fact]
		public void NotificationServiceDeliversAnEventOfAnotherClient()
		{
			Peer peer = fx.Peer;
			EventServer subscriber = new EventServer();
			// The subscriber is a second client on the instance's event port, so the event raised
			// by the peer's add must reach another connection.
			Assert.True(subscriber.Connect("127.0.0.1", new Configuration(ServicesFixture.Name).EventPort));
			int added = 0;
			ManualResetEvent done = new ManualResetEvent(false);
			// The handler runs off the test thread: added is written before done is set, and
			// WaitOne caps the wait at ten seconds.
			subscriber.DocumentAdded += (s, e) => { added = e.DocId; done.Set(); };
			Document doc = peer.Documents.Add(NewFile("event.txt", "event"));
			Assert.True(done.WaitOne(10000));
			Assert.Equal(doc.ID, added);
		}

		[Fact]
		public void WebServerTakesOnlyItsOwnDigestNonce()
		{
			Configuration cfg = new Configuration(ServicesFixture.Name);
			int port = ServicesFixture.FreePort();
			// The host reads its port, virtual root, folder and login method from this file, so it
			// is written before fx.Start.
			File.WriteAllText(cfg.WebServerConfigFile, "<configuration><Type>LansaRel</Type><Port>" + port + "</Port><VirtualRoot>/SvcTest/</VirtualRoot>"
				+ "<PhysicalPath>" + fx.Temp + "</PhysicalPath><AuthenticationMethod>digest</AuthenticationMethod></configuration>");
			fx.Start(2, port);
			// The Authorization header carries only user name, nonce and uri, with no response, so
			// every request is refused with 401; only the stale flag of the returned
			// WWW-Authenticate header shows whether the nonce was accepted.
			Func<string, string> challenge = nonce => {
				var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/SvcTest/a.txt");
				if (nonce != null)
					request.Headers["Authorization"] = "Digest username=\"digestuser\", nonce=\"" + nonce + "\", uri=\"/SvcTest/a.txt\"";
				var e = Assert.Throws<WebException>(() => request.GetResponse());
				return e.Response.Headers["WWW-Authenticate"];
			};
			// Without credentials the server issues a nonce; sent back it yields stale=false.
			string issued = System.Text.RegularExpressions.Regex.Match(challenge(null), "nonce=\"([^\"]*)\"").Groups[1].Value;
			Assert.Contains("stale=false", challenge(issued));
			// A Base64 date a year ahead has the form of a nonce but was not issued by this
			// server, so it must yield stale=true.
			string madeUp = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(DateTime.Now.AddYears(1).ToString("G")));
			Assert.Contains("stale=true", challenge(madeUp));
		}

		[Fact]
		public void WebServerServesAFileWithBasicAuthentication()
		{
			Configuration cfg = new Configuration(ServicesFixture.Name);
			int port = ServicesFixture.FreePort();
			string web = fx.Temp + "Web/";
			Directory.CreateDirectory(web);
			File.WriteAllText(web + "hello.txt", "served");
			File.WriteAllText(cfg.WebServerConfigFile, "<configuration><Type>LansaRel</Type><Port>" + port + "</Port><VirtualRoot>/SvcTest/</VirtualRoot>"
				+ "<PhysicalPath>" + web + "</PhysicalPath><AuthenticationMethod>basic</AuthenticationMethod></configuration>");
			var host = fx.Start(2, port);
			Assert.False(host.HasExited);

			// The right password downloads "served"; the same user with a wrong password must get
			// 401 Unauthorized.
			WebClient client = new WebClient { Credentials = new NetworkCredential("webuser", "secret") };
			Assert.Equal("served", client.DownloadString("http://127.0.0.1:" + port + "/SvcTest/hello.txt"));
			client.Credentials = new NetworkCredential("webuser", "wrong");
			var refused = Assert.Throws<WebException>(() => client.DownloadString("http://127.0.0.1:" + port + "/SvcTest/hello.txt"));
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
		}

		[Fact]
		public void PickupFolderAddsADroppedFileWithItsClassification()
		{
			string folder = fx.Temp + "Pickup";
			Directory.CreateDirectory(folder);
			RDF classification = new RDF();
			// The EDMS Path saved with the pickup folder is expected on each document it adds.
			classification.SetStatement(0, "http://www.lansarel.com/schemas/EDMS#Path", "Pickup/Invoices");
			PickupFolder pickup = new PickupFolder(ServicesFixture.Name, folder) { Metadata = classification.Xml };
			pickup.Save();
			Configuration cfg = new Configuration(ServicesFixture.Name);
			// The folder is listed as a pickup folder in the instance settings before the host of
			// type 3 starts.
			cfg.PickupFolders = new ArrayList { new DictionaryEntry(folder, null) };
			fx.Start(3, 0);
			File.WriteAllText(folder + "/dropped.txt", "dropped");
			string name = null;
			// Polls up to 100 times at 300 ms (about 30 s) for .fs/Files.lst, expected to read
			// "dropped.txt:" then the new document's id, parsed after the colon.
			for (int i = 0; i < 100 && name == null; i++)
			{
				Thread.Sleep(300);
				if (File.Exists(folder + "/.fs/Files.lst"))
					name = File.ReadAllText(folder + "/.fs/Files.lst");
			}
			Assert.StartsWith("dropped.txt:", name);
			Document doc = fx.Peer.Documents.Get(Convert.ToInt32(name.Split(':')[1]));
			Assert.Equal("dropped.txt", doc.Name);
			Assert.Equal("Pickup/Invoices", doc.GetPropertyValue("EDMS", "Path"));
		}

		[Fact]
		public void ExportsAndImportsDocumentsAndSchemas()
		{
			Peer peer = fx.Peer;
			string name = "exported-" + Guid.NewGuid().ToString("N") + ".txt";
			RDF metadata = new RDF();
			metadata.SetStatement(0, "http://www.lansarel.com/schemas/EDMS#Path", "Export/" + name);
			peer.Documents.Add(NewFile(name, "export me"), metadata);
			string folder = fx.Temp + "Export";

			// Export writes the schema file, a metadata file for the EDMS Path property and the
			// content under a prefixed "_" + name file.
			ImportExport export = new ImportExport { Source = peer, Destination = folder };
			Assert.True(export.Schemas.Select("EDMS"));
			export.Documents.Criteria = string.Format(Criteria, name);
			export.Do();
			Assert.True(File.Exists(folder + "/Schema.EDMS.xml"));
			Assert.Contains("Export/" + name, File.ReadAllText(folder + "/Metadata.EDMS.Path.xml"));
			string exported = Directory.GetFiles(folder, "*_" + name).Single();
			Assert.Equal("export me", File.ReadAllText(exported));

			// Importing the folder back into the same peer adds a second copy, so the exact-name
			// search must then find 2 documents.
			ImportExport import = new ImportExport { Source = folder, Destination = peer };
			Assert.True(import.Schemas.Select("EDMS"));
			import.Documents.Criteria = string.Format(Criteria, name);
			import.Do();
			Assert.Equal(2, peer.Documents.Search(string.Format(Criteria, name), null).Subjects.Count);
		}

		[Fact]
		public void InstanceManagerCreatesAndRemovesAnInstance()
		{
			string name = System.Environment.MachineName + "\\NewTest";
			string cnn = ServicesFixture.ConnectionString("LansaRelNewTest");
			InstanceManager manager = new InstanceManager();
			ArrayList steps = new ArrayList();
			// Records each reported section and returns false; Add is expected to report four.
			manager.OnInstanceManaging += e => { steps.Add(e.Section); return false; };
			manager.Add(name, "New", cnn, fx.Temp + "NewStorage", null, null, fx.Temp + "NewCatalog", (int)eWebServerType.Default);

			Configuration cfg = new Configuration(name);
			Assert.Equal(4, steps.Count);
			// The settings keep the connection string encrypted; Decrypt must give back the one
			// passed to Add.
			Assert.Equal(cnn, InstanceManager.Decrypt(cfg.RawConnectionString));
			Assert.NotEqual(InstanceManager.DefaultInstanceConfig.FileStoragePort, cfg.FileStoragePort);
			Assert.True(Directory.Exists(fx.Temp + "NewStorage"));
			// The new database must hold one RDF_Schema row per embedded resource under
			// LansaRel.Util.Instance.Schemas.
			Assert.Equal(typeof(InstanceManager).Assembly.GetManifestResourceNames().Count(r => r.StartsWith("LansaRel.Util.Instance.Schemas.")), ServicesFixture.Scalar("LansaRelNewTest", "select count(*) from RDF_Schema"));
			Assert.Contains(name, ApplicationInstances.Enum().Cast<string>());

			// Removing with true must delete the settings folder and the database, so the later
			// query throws.
			manager.Remove(name, true);
			Assert.False(Directory.Exists(cfg.ConfigPath.Replace('\\', '/')));
			Assert.ThrowsAny<Exception>(() => ServicesFixture.Scalar("LansaRelNewTest", "select count(*) from RDF_Schema"));
		}

		[Fact]
		public void InstanceManagerRefusesAnUnreachableDatabase()
		{
			string name = System.Environment.MachineName + "\\BadTest";
			// Nothing listens on a fresh free port, and Connect Timeout=3 makes the failure come
			// within seconds.
			string cnn = "Provider=SQLOLEDB;Data Source=127.0.0.1," + ServicesFixture.FreePort() + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelBadTest;Connect Timeout=3;";
			try
			{
				Assert.ThrowsAny<Exception>(() => new InstanceManager().Add(name, "Bad", cnn, fx.Temp + "BadStorage", null, null, fx.Temp + "BadCatalog", (int)eWebServerType.Default));
				// With the database unreachable no storage folder may be made.
				Assert.False(Directory.Exists(fx.Temp + "BadStorage"));
			}
			finally
			{
				// The test expects Add to have left the instance's settings folder, which is
				// deleted here; Delete throws if it is absent.
				Directory.Delete(new Configuration(name).ConfigPath.Replace('\\', '/'), true);
			}
		}

		[Fact]
		public void FshostEndsForAnUnknownServiceType()
		{
			// For service type 7 the host process is expected to exit by itself within 20 seconds.
			Assert.True(fx.Start(7, 0).WaitForExit(20000));
		}
	}
}
