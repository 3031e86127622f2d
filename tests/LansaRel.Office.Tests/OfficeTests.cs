using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Extensibility;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using LansaRel.MSOffice;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;
using Control = System.Windows.Forms.Control;
using ListView = System.Windows.Forms.ListView;
using ListViewItem = System.Windows.Forms.ListViewItem;
using WordApp = Microsoft.Office.Interop.Word;

namespace LansaRel.Office.Tests
{
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	/// <summary>
	/// The host's part: the notification service the explorer subscribes to (as fshost hosts it),
	/// a host application handed to the add-in as Office does, and clicks on the add-in's menu.
	/// </summary>
	static class Host
	{
		static bool started;

		public static void Start(CoreFixture core)
		{
			if (!started)
			{
				started = true;
				Hashtable props = new Hashtable();
				props["name"] = "Events";
				props["port"] = CoreFixture.EventPort;
				BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
				provider.TypeFilterLevel = TypeFilterLevel.Full;
				ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), provider), false);
				RemotingServices.Marshal(new LansaRel.Events.EventObject(), "LansaRelEvents");

				LansaRel.Start.Tests.Helpers.PrepareDialogs(core.Root);
			}
			EPeers.InitLocalPeer();
		}

		public static WordApp.Application Word()
		{
			return Connected(new WordApp.Application());
		}

		/// <summary>The host application with the add-in connected, as Office connects it.</summary>
		public static T Connected<T>(T app)
		{
			Array custom = null;
			new Connect().OnConnection(app, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
			return app;
		}

		/// <summary>The texts of the message boxes answered OK (here or by a Pick still answering).</summary>
		static string answered = "";

		/// <summary>The texts of the message boxes shown while the action runs, each answered OK.</summary>
		public static string Boxes(Action action)
		{
			answered = "";
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
			answer.Tick += (s, e) => answered += LansaRel.Start.Tests.Helpers.AnswerBoxes(System.Windows.Forms.DialogResult.OK);
			answer.Start();
			action();
			answer.Stop();
			return answered;
		}

		public static CommandBarButton Item(_CommandBars bars, string tag)
		{
			return (CommandBarButton)bars.FindControl(Type.Missing, Type.Missing, tag, Type.Missing);
		}

		public static void Click(_CommandBars bars, string tag)
		{
			Item(bars, tag).Execute();
		}

		/// <summary>Runs the host's message loop until the condition holds or 10 s have passed.</summary>
		public static bool Until(Func<bool> done)
		{
			for (DateTime end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; Thread.Sleep(50))
				System.Windows.Forms.Application.DoEvents();
			return done();
		}

		/// <summary>
		/// The user's part in a dialog the add-in shows: once a form of type T is open, the action
		/// runs on it (on the form's thread).
		/// </summary>
		public static void When<T>(Action<T> action) where T : System.Windows.Forms.Form
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				foreach (System.Windows.Forms.Form form in LansaRel.Start.Tests.Helpers.Forms())
					if (form is T && form.Visible)
					{
						timer.Stop();
						form.Invoke(action, form);
						return;
					}
			};
			timer.Start();
		}

		public static void Press(System.Windows.Forms.Form form, string name)
		{
			((System.Windows.Forms.Button)form.Controls.Find(name, true)[0]).PerformClick();
		}

		/// <summary>
		/// The user's part in the finalize report, which the add-in shows on a thread of its own:
		/// once all steps are done (Close enabled) Close is pressed, so its message loop has ended
		/// before the next test opens windows.
		/// </summary>
		public static void CloseReport()
		{
			System.Windows.Forms.Form report = null;
			Assert.True(Until(() => (report = LansaRel.Start.Tests.Helpers.OpenForm("FinalizeReportDialog")) != null
				&& report.Controls.Find("CloseBtn", true)[0].Enabled));
			report.Invoke(new Action(() => Press(report, "CloseBtn")));
			Assert.True(Until(() => LansaRel.Start.Tests.Helpers.OpenForm("FinalizeReportDialog") == null));
		}

		/// <summary>
		/// The user's part in the next open or save dialog (013): the folder is picked in "Look
		/// in"; in an open dialog the document's item is selected and Open pressed, in a save dialog
		/// the name is typed into "File name" and Save pressed. Message boxes of the next 10 s
		/// are answered OK.
		/// </summary>
		public static void Pick(string folder, string name)
		{
			// The dialog starts at the root (no last visited folder) and at its own size.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel\ComDlg32", false);
			When<LansaRel.ComDlg32.CommonDialog>(dialog =>
			{
				Until(() => Find(dialog, folder) != null);
				LansaRel.Start.Tests.Helpers.LookIn(dialog, folder);
				if (dialog is LansaRel.ComDlg32.SaveDocumentDialog)
					dialog.Controls.Find("comboBoxFileName", true)[0].Text = name;
				else
				{
					ListViewItem item = null;
					Until(() => (item = Find(dialog, name)) != null);
					item.Selected = true;
				}
				Press(dialog, "buttonOpen");
				if (dialog.Visible)
					Press(dialog, "buttonCancel");

				System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
				int ticks = 0;
				answer.Tick += (s, e) =>
				{
					answered += LansaRel.Start.Tests.Helpers.AnswerBoxes(System.Windows.Forms.DialogResult.OK);
					if (++ticks == 50)
						answer.Stop();
				};
				answer.Start();
			});
		}

		static ListViewItem Find(Control control, string name)
		{
			return control is ListView ? ((ListView)control).Items.Cast<ListViewItem>().FirstOrDefault(item => item.Text == name)
				: control.Controls.Cast<Control>().Select(child => Find(child, name)).FirstOrDefault(item => item != null);
		}

		/// <summary>A document added to the store.</summary>
		public static Document Stored(CoreFixture core, string name, string text)
		{
			string dir = Path.Combine(Path.GetTempPath(), "office-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, name), text);
			return core.Peer.Documents.Add(Path.Combine(dir, name));
		}

		/// <summary>A stored document that an earlier session opened, first in the add-in's recent files.</summary>
		public static Document Recent(CoreFixture core, string name, string text)
		{
			Document doc = Stored(core, name, text);
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Office\Recent");
			foreach (string value in key.GetValueNames())
				key.DeleteValue(value);
			key.SetValue("0", doc.ID + "|" + EPeers.GetPeer(0).DisplayName + "|" + RC.MainLayout.DocumentSpace + "|" + name);
			key.Close();
			return doc;
		}

		public static string Text(Document doc)
		{
			string copy = Path.GetTempFileName();
			System.IO.File.Delete(copy);
			doc.GetVersion(null).File.CopyTo(copy);
			return new WordApp.Application().Documents.Open(copy, false, false).Text;
		}
	}

	[Collection("Core")]
	public class OfficeTests
	{
		readonly CoreFixture core;

		public OfficeTests(CoreFixture core)
		{
			this.core = core;
			Host.Start(core);
		}

		[Fact]
		public void TheMenuListsTheRecentStoredFiles()
		{
			Host.Recent(core, "recent.txt", "recent");
			WordApp.Application word = Host.Word();
			CommandBarPopup menu = (CommandBarPopup)word.CommandBars.FindControl(Type.Missing, Type.Missing, "MenuFS", Type.Missing);
			Assert.Equal("LansaRelMenu", menu.CommandBar.Name);
			Assert.Equal(OfficeRC.ContextMenu.Open, ((CommandBarButton)menu.Controls[1]).Caption);
			Assert.Equal("&1 recent.txt", Host.Item(word.CommandBars, "FSRecent0").Caption);
			Assert.False(Host.Item(word.CommandBars, "FSRecent1").Visible);
		}

		[Fact]
		public void ADocumentOpensFromTheStoreThroughTheOpenDialog()
		{
			Document doc = Host.Stored(core, "picked.doc", "picked from the store");
			WordApp.Application word = Host.Word();

			Host.Pick(RC.MainLayout.DocumentSpace, "picked.doc");
			Host.Click(word.CommandBars, "OpenFromFS");

			Assert.Equal("picked from the store", word.ActiveDocument.Text);
			Assert.Equal(doc.ID, LansaRel.MSOffice.Global.GetLansaRelOdi(word.ActiveDocument.FullName).Doc.ID);
			Assert.Equal("&1 picked.doc", Host.Item(word.CommandBars, "FSRecent0").Caption);
		}

		[Fact]
		public void ANewDocumentIsSavedIntoTheStoreWithItsProperties()
		{
			WordApp.Application word = Host.Word();
			object missing = Type.Missing;
			WordApp.Document draft = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
			draft.Content.Text = "Quarterly figures";
			draft.BuiltInDocumentProperties["Title"] = "Q3 report";

			// With no licence installed, the explorer's add command may show its expiry box (answered), then stores.
			Host.Pick(RC.MainLayout.DocumentSpace, "quarter.doc");
			Host.Click(word.CommandBars, "SaveInFS");

			// The draft is closed and the stored document opened in its place.
			Assert.Equal(1, word.Documents.Count);
			Document doc = LansaRel.MSOffice.Global.GetLansaRelOdi(word.ActiveDocument.FullName).Doc;
			Assert.Equal("quarter.doc", doc.Name);
			Assert.Equal("Quarterly figures", Host.Text(doc));
			// The host's Title is the stored document's MsWord Title, written into the file by the Office driver.
			Assert.Equal("Q3 report", core.Peer.Documents.Get(doc.ID).GetPropertyValue("MsWord", "Title"));
			Assert.Equal("Q3 report", doc.GetVersion(null).GetInfo().GetObject(doc.ID, core.Peer.Schemas.Get("MsWord").Urn + "Title"));
		}

		[Fact]
		public void AStoredFileIsInsertedIntoTheActiveDocument()
		{
			Host.Stored(core, "insert-me.txt", " and the inserted part");
			WordApp.Application word = Host.Word();
			object name = Path.GetTempFileName(), missing = Type.Missing;
			System.IO.File.WriteAllText((string)name, "the letter");
			word.Documents.Open(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

			Host.Pick(RC.MainLayout.DocumentSpace, "insert-me.txt");
			Host.Click(word.CommandBars, "InsertToFS");

			Assert.Equal("the letter and the inserted part", word.ActiveDocument.Text);
		}

		[Fact]
		public void CompareMergesAStoredVersionIntoTheActiveDocument()
		{
			Host.Stored(core, "theirs.doc", " + their changes");
			Host.Recent(core, "mine.doc", "my text");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");

			Host.Pick(RC.MainLayout.DocumentSpace, "theirs.doc");
			Host.Click(word.CommandBars, "CompareFS");

			Assert.Equal(1, word.Documents.Count);
			Assert.Equal("my text + their changes", word.ActiveDocument.Text);
			Assert.False(Connect.InMerge);
		}

		[Fact]
		public void ARecentFileOpensFromTheStore()
		{
			Document doc = Host.Recent(core, "opened.txt", "from the store");
			WordApp.Application word = Host.Word();
			Assert.False(Host.Item(word.CommandBars, "CloseFS").Enabled);

			Host.Click(word.CommandBars, "FSRecent0");

			Assert.Equal("from the store", word.ActiveDocument.Text);
			Assert.Equal(doc.ID, LansaRel.MSOffice.Global.GetLansaRelOdi(word.ActiveDocument.FullName).Doc.ID);
			Assert.True(Host.Item(word.CommandBars, "CloseFS").Enabled);
		}

		[Fact]
		public void CloseReturnsTheChangedDocumentAsANewVersion()
		{
			Document doc = Host.Recent(core, "returned.txt", "one");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");
			word.ActiveDocument.Content.Text = "one and two";

			Host.Click(word.CommandBars, "CloseFS");

			Assert.Equal(0, word.Documents.Count);
			Assert.Equal(2, doc.EnumVersions(eVersions.All).GetArrayList().Count);
			Assert.Equal("one and two", Host.Text(core.Peer.Documents.Get(doc.ID)));
		}

		[Fact]
		public void CloseAndReturnIsDisabledOnceTheLastDocumentIsClosed()
		{
			string file = Path.GetTempFileName();
			WordApp.Application word = Host.Word();
			word.Documents.Open(file, false, true);
			Excel.Application excel = Host.Connected(new Excel.Application());
			excel.Workbooks.Open(file, null, null, null, null, null, null, null, null, null, null, null, null);

			Host.Click(word.CommandBars, "CloseFS");
			Host.Click(excel.CommandBars, "CloseFS");

			Assert.Equal(0, word.Documents.Count + excel.Workbooks.Count);
			Assert.False(Host.Item(excel.CommandBars, "CloseFS").Enabled);
			// Word's add-in checks half a second later that no document is left.
			Assert.True(Host.Until(() => !Host.Item(word.CommandBars, "CloseFS").Enabled));
		}

		[Fact]
		public void SaveAsOfAStoredVersionSavesItBack()
		{
			Document doc = Host.Recent(core, "intercepted.txt", "first");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");
			WordApp.Document opened = word.ActiveDocument;
			opened.Content.Text = "second";

			// The user's Save As: Word asks the add-in (DocumentBeforeSave), which cancels it and
			// saves the document back into the store a moment later.
			object name = Path.Combine(Path.GetTempPath(), "elsewhere.txt"), missing = Type.Missing;
			opened.SaveAs(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

			Assert.Equal(doc.GetLocalPath(LansaRel.MSOffice.Global.GetLansaRelOdi(opened.FullName).OpenAct.ID), opened.FullName);
			Assert.True(Host.Until(() => core.Peer.Documents.Get(doc.ID).VersionCount == 2));
			Assert.Equal("second", Host.Text(core.Peer.Documents.Get(doc.ID)));
		}

		[Fact]
		public void FieldsOfAStoredWordDocumentAreRefreshedFromItsMetadata()
		{
			Document doc = Host.Recent(core, "fields.txt", "Name: {lansarel:File:Name:0 }");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");
			WordApp.Document opened = word.ActiveDocument;

			Assert.True(Host.Until(() => opened.Variables.Item("lansarel:File:Name:0").Value == "fields.txt"));
		}

		[Fact]
		public void FinalizeReturnsAndFinalizesTheStoredDocument()
		{
			Document doc = Host.Recent(core, "final.txt", "draft");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");
			word.ActiveDocument.Content.Text = "final text";

			Host.When<LansaRel.ComDlg32.FinalizeDocumentDialog>(dialog => Host.Press(dialog, "buttonFinalize"));
			Host.Click(word.CommandBars, "FinalizeFS");

			Assert.Equal(0, word.Documents.Count);
			Assert.Equal(eDocumentStatus.Finalized, core.Peer.Documents.Get(doc.ID).Status);
			Assert.Equal("final text", Host.Text(core.Peer.Documents.Get(doc.ID)));
			Host.CloseReport();
		}

		[Fact]
		public void FinalizeAddsThePdfExportToTheStore()
		{
			Document doc = Host.Recent(core, "contract.doc", "signed");
			WordApp.Application word = Host.Word();
			Host.Click(word.CommandBars, "FSRecent0");

			Host.When<LansaRel.ComDlg32.FinalizeDocumentDialog>(dialog =>
			{
				((System.Windows.Forms.CheckBox)dialog.Controls.Find("checkBoxExport2Pdf", true)[0]).Checked = true;
				Host.Press(dialog, "buttonFinalize");
			});
			Host.Click(word.CommandBars, "FinalizeFS");

			Assert.Equal(eDocumentStatus.Finalized, core.Peer.Documents.Get(doc.ID).Status);
			// The host's PDF export is filed into the store on a thread of its own.
			LansaRel.Rdf.RDF found = null;
			Assert.True(Host.Until(() => (found = core.Peer.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'contract.doc.pdf'"
				+ " Using File for <http://www.lansarel.com/schemas/File#>", null)).Subjects.Count == 1));
			Assert.StartsWith("%PDF-1.4", Host.Text(core.Peer.Documents.Get((int)found.Subjects[0])));
			Host.CloseReport();
		}

		[Fact]
		public void AStoredProjectThatCannotBeSavedIsReported()
		{
			Host.Recent(core, "plan.mpp", "plan");
			MSProject.Application project = Host.Connected(new MSProject.Application());
			Host.Click(project.CommandBars, "FSRecent0");
			System.IO.File.SetAttributes(project.ActiveProject.FullName, FileAttributes.ReadOnly);

			Assert.Contains("denied", Host.Boxes(() => Host.Click(project.CommandBars, "SaveFS")));
		}

		[Fact]
		public void AStoredPresentationThatCannotBeSavedIsReported()
		{
			Host.Recent(core, "slides.ppt", "slides");
			Microsoft.Office.Interop.PowerPoint.Application powerPoint = Host.Connected(new Microsoft.Office.Interop.PowerPoint.Application());
			Host.Click(powerPoint.CommandBars, "FSRecent0");
			System.IO.File.SetAttributes(powerPoint.ActivePresentation.FullName, FileAttributes.ReadOnly);
			// Saved in place only where policy enforces it (else the add-in asks for a new version).
			RegistryKey policy = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Policies\LansaRel\Options");
			policy.SetValue("Enforce", 1);
			try
			{
				Assert.Contains("denied", Host.Boxes(() => Host.Click(powerPoint.CommandBars, "SaveFS")));
			}
			finally
			{
				policy.DeleteValue("Enforce");
			}
		}

		[Fact]
		public void AnUnknownHostIsRefused()
		{
			Array custom = null;
			Assert.Throws<NotSupportedException>(() => new Connect().OnConnection(new object(), ext_ConnectMode.ext_cm_AfterStartup, null, ref custom));
		}
	}
}
