using System;
using System.Diagnostics;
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
			Host.Start();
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
