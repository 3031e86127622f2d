/*
 * Tests the peer's administration through the shared peer of the "Core" collection fixture: access
 * levels and their actors, privilege checks, document-type drivers, moving the file storage, and
 * business schemas searched by property. Several tests read a change back through a peer got again
 * from Peers.Get. Names get a random six-character suffix, so tests sharing the one database do
 * not clash.
 */
using System;
using System.Security.Principal;
using LansaRel.Core;
using Xunit;

namespace LansaRel.Core.Tests
{
	[Collection("Core")]
	public class AdminTests
	{
		readonly CoreFixture fx;
		public AdminTests(CoreFixture fx) { this.fx = fx; }

		[Fact]
		public void ManagesAccessLevelsAndActors()
		{
			AccessLevel level = fx.Peer.AccessLevels.Add("Secret-" + Guid.NewGuid().ToString("N").Substring(0, 6), "test level");
			Peer reopened = Peers.Get(CoreFixture.InstanceName, eActorType.User, null, null);
			Assert.Equal(level.Name, reopened.AccessLevels.Get(level.Level).Name);
			// S-1-1-0 is the well-known Everyone SID; the entry read back pairs the level with its
			// allow flag.
			fx.Peer.AccessLevels.SetActor(level.Level, "S-1-1-0", true);
			Assert.Contains(new System.Collections.DictionaryEntry(level.Level, true), fx.Peer.AccessLevels.GetAccessLevels("S-1-1-0").ToArray());
			Assert.Equal("Everyone", fx.Peer.Actors.Get("S-1-1-0").Name);
		}

		[Fact]
		public void DeniesAMissingPrivilege()
		{
			// An identity unknown to the database gets Everyone's NormalUser privilege, but not
			// the privilege that adding an access level needs.
			Peer other = Peers.Get(CoreFixture.InstanceName, new GenericIdentity("nobody"));
			Assert.True(other.Actor.CheckPrivilege(ePrivilege.NormalUser));
			Assert.Throws<LessPrivilegeException>(() => other.AccessLevels.Add("Denied", "not allowed"));
		}

		[Fact]
		public void DeniesSettingADriverBeforeLoadingIt()
		{
			Peer other = Peers.Get(CoreFixture.InstanceName, new GenericIdentity("nobody"));
			// The core assembly fails driver validation, yet the privilege error is what comes
			// back, so the privilege check runs before the file is examined.
			Assert.Throws<LessPrivilegeException>(() => other.DocumentsType.SetDriver("Notes", typeof(Peer).Assembly.Location));
		}

		[Fact]
		public void SetsTheDriverOfADocumentType()
		{
			string driver = LansaRel.Core.Environment.Path.Drivers + "NTFSDriver.dll";
			DocumentsType.ValidateDriver(driver);
			fx.Peer.DocumentsType.Set(".cfg", "Notes");
			fx.Peer.DocumentsType.SetDriver("Notes", driver);
			Peer reopened = Peers.Get(CoreFixture.InstanceName, eActorType.User, null, null);
			Assert.Equal("Notes", reopened.DocumentsType.Get(".cfg"));
			Assert.EndsWith("NTFSDriver.dll", reopened.DocumentsType.GetDriver("Notes"));
		}

		[Fact]
		public void RefusesADriverThatFailsValidation()
		{
			Assert.ThrowsAny<Exception>(() => DocumentsType.ValidateDriver(typeof(Peer).Assembly.Location));
		}

		[Fact]
		public void MovesTheFileStorage()
		{
			Document doc = fx.Peer.Documents.Add(DocumentTests.NewFile("moved.txt", "moved"));
			string other = fx.Root + "Storage2/";
			long reported = 0;
			// The progress callback keeps the document count, so a nonzero value shows the move
			// went through documents.
			fx.Peer.ChangeStorage(other, null, null, (long count, long current, string name, ref bool cancel) => reported = count);
			try
			{
				Assert.NotEqual(0, reported);
				// The configured path may hold backslashes; both sides are normalised before
				// comparing.
				Assert.Equal(System.IO.Path.GetFullPath(other), System.IO.Path.GetFullPath(fx.Peer.Config.FileStoragePath.Replace('\\', '/')));
				Assert.True(doc.GetVersion().File.Exist());
			}
			finally
			{
				// Moving back in finally restores fx.Storage for the other tests even when an
				// assertion fails; the check after it shows the document survives the round trip.
				fx.Peer.ChangeStorage(fx.Storage, null, null, null);
			}
			Assert.True(doc.GetVersion().File.Exist());
		}

		[Fact]
		public void AddsASchemaAndSearchesItsProperty()
		{
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
			Schema schema = fx.Peer.Schemas.Add(eSchemaType.Business, "Project " + suffix, "test schema", "http://example.org/schemas/Project" + suffix + "#", -1, -1);
			Schema.PropSpec prop = new Schema.PropSpec();
			prop.Label = "Client";
			prop.Type = eSchemaPropSpecType.Text;
			prop.IsReadonly = false;
			string propID = schema.AddProp(prop);
			fx.Peer.Schemas.Update(schema);

			LansaRel.Rdf.RDF business = new LansaRel.Rdf.RDF();
			business.SetStatement(0, schema.Urn + propID, "Acme " + suffix);
			Document doc = fx.Peer.Documents.Add(DocumentTests.NewFile("project.txt", "p"), business);
			// The property is addressed as schemaID:propID, and the Using clause binds that ID to
			// the schema's URN; only the new document should match.
			LansaRel.Rdf.RDF found = fx.Peer.Documents.Search("Select ?A1 From * Where (?X, <" + schema.ID + ":" + propID + ">, ?A1) And ?A1 = N'Acme "
				+ suffix + "' Using " + schema.ID + " for <" + schema.Urn + ">", null);
			Assert.Equal(new System.Collections.ArrayList { doc.ID }, found.Subjects);
		}

		[Fact]
		public void ReadsSchemas()
		{
			Schema edms = fx.Peer.Schemas.Get("EDMS");
			Assert.Equal("http://www.lansarel.com/schemas/EDMS#", edms.Urn);
			Assert.Contains(fx.Peer.Schemas.Enum().GetArrayList().ToArray(), s => ((Schema)s).ID == "File");
		}
	}
}
