using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LansaRel.Acrobat;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Xunit;

namespace LansaRel.Office.Tests
{
	/// <summary>
	/// The Acrobat plug-in's part: it asks the bridge (IAcrobat) about the PDF it shows.
	/// </summary>
	[Collection("Core")]
	public class AcrobatTests
	{
		readonly CoreFixture core;

		public AcrobatTests(CoreFixture core)
		{
			this.core = core;
			Host.Start(core);
		}

		/// <summary>A document of the store opened into the workspace, as the explorer opens it (the
		/// test instance has no PDF schema, so the file is a text file).</summary>
		OpenDocInfo OpenPdf(string name)
		{
			Document doc = Host.Recent(core, name, "%PDF-1.4\n%%EOF\n");
			OpenDocInfo odi = new OpenDocInfo(doc, Peers.LocalPeer.Activities.Get(doc.Open()), true,
				Process.GetCurrentProcess().Id, Process.GetCurrentProcess().ProcessName, true, false, false);
			LansaRel.Explorer.Global.OpenDocs.Add(odi);
			return odi;
		}

		[Fact]
		public void AnOpenStoredPdfIsInTheStoreUntilClosed()
		{
			IAcrobat acrobat = new LansaRelAcrobat();
			OpenDocInfo odi = OpenPdf("viewed.txt");

			Assert.True(acrobat.IsInLansaRel(odi.LocalPath));
			Assert.False(acrobat.IsOpenVersion(odi.LocalPath));
			Assert.False(acrobat.IsInLansaRel(odi.LocalPath + ".elsewhere.pdf"));

			LansaRel.Explorer.Global.OpenDocs.Remove(odi);
			acrobat.LansaRelClose(odi.LocalPath);
			Assert.False(acrobat.IsInLansaRel(odi.LocalPath));
		}

		[Fact]
		public void APdfOpensFromTheStoreThroughTheOpenDialog()
		{
			Document doc = Host.Stored(core, "manual.pdf", "%PDF-1.4\n%%EOF\n");
			IAcrobat acrobat = new LansaRelAcrobat();

			Host.Pick(LansaRel.Explorer.RC.MainLayout.DocumentSpace, "manual.pdf");
			string path = acrobat.LansaRelOpen().TrimEnd('\n');

			Assert.True(acrobat.IsInLansaRel(path));
			Assert.Equal(doc.ID, LansaRel.MSOffice.Global.GetLansaRelOdi(path).Doc.ID);
		}

		[Fact]
		public void APdfIsSavedIntoTheStoreThroughTheSaveDialog()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, "scanned.pdf");
			System.IO.File.WriteAllText(path, "%PDF-1.4\n%%EOF\n");
			IAcrobat acrobat = new LansaRelAcrobat();

			// The save dialog, then the bridge's prompt that the file is closed (answered OK).
			Host.Pick(LansaRel.Explorer.RC.MainLayout.DocumentSpace, "scan.pdf");
			string saved = acrobat.LansaRelSave(path, path, "");

			// The viewer goes on with the stored document's workspace copy, checked out.
			Assert.True(acrobat.IsInLansaRel(saved), "Saved as '" + saved + "'");
			LansaRel.Rdf.RDF found = core.Peer.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'scan.pdf'"
				+ " Using File for <http://www.lansarel.com/schemas/File#>", null);
			Assert.Equal(eDocumentStatus.CheckedOut, core.Peer.Documents.Get((int)Assert.Single(found.Subjects)).Status);
		}

		/// <summary>
		/// A PDF that an earlier session saved into the store (opened into the workspace and checked
		/// out, as the bridge's save leaves it) is opened from the store again and finalized in one
		/// session of the viewer, through the example host.
		/// </summary>
		[Fact]
		public void ASavedPdfIsOpenedAndFinalizedInOneSession()
		{
			Document doc = Host.Stored(core, "report.pdf", "%PDF-1.4\n%%EOF\n");
			doc.Open();
			doc.CheckOut();

			// The open dialog and the finalize dialog. The bridge's questions come on the progress
			// dialog's thread while this one waits for them: message boxes of the next 20 s are
			// answered Yes, else OK, from another thread.
			Host.Pick(LansaRel.Explorer.RC.MainLayout.DocumentSpace, "report.pdf");
			Host.When<LansaRel.ComDlg32.FinalizeDocumentDialog>(dialog => Host.Press(dialog, "buttonFinalize"));
			System.Threading.Tasks.Task.Run(() =>
			{
				for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(200))
					foreach (System.Windows.Forms.Form box in LansaRel.Start.Tests.Helpers.Forms().Where(f => f.GetType().Name == "MessageBoxForm"))
						try
						{
							System.Windows.Forms.Button[] buttons = box.Controls.OfType<System.Windows.Forms.Button>().ToArray();
							System.Windows.Forms.Button answer = buttons.FirstOrDefault(b => b.Text == "Yes") ?? buttons.First(b => b.Text == "OK");
							box.Invoke(new Action(answer.PerformClick));
						}
						catch (Exception)
						{
							// (closed meanwhile)
						}
			});
			object code = System.Reflection.Assembly.Load("OfficeHost").EntryPoint.Invoke(null,
				new object[] { new[] { "acrobat", "open", "-", "finalize", "-", "close", "-" } });
			Host.CloseReport();

			Assert.Equal(0, code);
			Assert.Equal(eDocumentStatus.Finalized, core.Peer.Documents.Get(doc.ID).Status);
		}

		[Fact]
		public void ACancelledFinalizeKeepsThePdfOpen()
		{
			IAcrobat acrobat = new LansaRelAcrobat();
			OpenDocInfo odi = OpenPdf("kept.txt");

			acrobat.RemoveOdi(odi.LocalPath);
			Assert.False(LansaRel.Explorer.Global.OpenDocs.Contains(odi));
			acrobat.LansaRelFinalize(odi.LocalPath, true);
			Assert.True(LansaRel.Explorer.Global.OpenDocs.Contains(odi));
		}
	}
}
