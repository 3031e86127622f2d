using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using LansaRel.MSOutlook;
using LansaRel.Start.Tests;
using LansaRel.Stubs.Outlook;
using Microsoft.Win32;
using Xunit;
using File = System.IO.File;
using OL = Microsoft.Office.Interop.Outlook;

namespace LansaRel.Outlook.Tests
{
	// The example's part of Outlook (stubs/Outlook/Host): a store with an Inbox of two mails and
	// the folders the rules watch, an explorer on the Inbox and the add-in connected at startup.
	public class OutlookHost
	{
		public readonly OL.Application App;
		/// <summary>
		/// A fresh store per host; its subfolders become the session's folders.
		/// </summary>
		public readonly string Store = Path.Combine(Path.GetTempPath(), "outlooktest-" + Guid.NewGuid().ToString("N"));

		public OutlookHost()
		{
			foreach (string folder in new[] { "Inbox", "Rules", "Backup", "Projects" })
				Directory.CreateDirectory(Path.Combine(Store, folder));
			Program.WriteMail(Path.Combine(Store, "Inbox", "1.eml"), "Quarterly report", null);
			Program.WriteMail(Path.Combine(Store, "Inbox", "2.eml"), "Minutes", "minutes.txt");
			App = Program.Start(Store);
		}

		public OL.MAPIFolder Folder(string name)
		{
			return App.Session.Folders.Cast<OL.MAPIFolder>().First(f => f.Name == name);
		}

		// A mail arrives in the folder.
		public OL.MailItem Deliver(string folder, string subject, string attachment)
		{
			string file = Path.Combine(Store, Guid.NewGuid().ToString("N") + ".eml");
			Program.WriteMail(file, subject, attachment);
			// OpenSharedItem loads the .eml, Move files it in the folder and returns the moved
			// item.
			return (OL.MailItem)((OL.MailItem)App.Session.OpenSharedItem(file)).Move(Folder(folder));
		}
	}

	/// <summary>
	/// Declared here so that tests sharing CoreFixture run one after another on one instance.
	/// </summary>
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	[Collection("Core")]
	public class OutlookTests : IClassFixture<OutlookHost>
	{
		readonly CoreFixture fx;
		readonly OutlookHost host;
		/// <summary>
		/// Static because xUnit builds a new instance per test; the setup below runs once for the
		/// class.
		/// </summary>
		static bool prepared;

		public OutlookTests(CoreFixture fx, OutlookHost host)
		{
			this.fx = fx;
			this.host = host;
			if (prepared)
				return;
			prepared = true;
			// The icons, folder types and events that the common dialogs' view of the space needs.
			Helpers.StartEvents();
			string icon = Path.Combine(Path.GetTempPath(), "lansarel-folder.png");
			using (Bitmap bmp = new Bitmap(32, 32))
				bmp.Save(icon, System.Drawing.Imaging.ImageFormat.Png);
			foreach (string ext in LansaRel.Explorer.Global.FolderExt.Where(e => e != null))
			{
				// Each folder extension gets a ProgID whose DefaultIcon is the generated png.
				Registry.ClassesRoot.CreateSubKey(ext).SetValue("", "LansaRel" + ext);
				Registry.ClassesRoot.CreateSubKey("LansaRel" + ext + @"\DefaultIcon").SetValue("", icon);
			}
			Directory.CreateDirectory(fx.Root + "Ico");
			// The icons are copied from the build output, relative to the test binaries.
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Ico")))
				File.Copy(file, fx.Root + "Ico/" + Path.GetFileName(file), true);
			EPeers.InitLocalPeer();
			// The user views the Document Space by nothing: its documents are listed.
			FoldersInfo.GetFolderInfo(LansaRel.Explorer.RC.MainLayout.DocumentSpace).SetViewBy(-1, -1);
		}

		static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		// The folder's rule set in the options form: messages (and attachments) to these spaces.
		void SetRule(string folder, bool delete, params string[] spaces)
		{
			// Selects the folder on the second tab, sets its rule and confirms with OK, which
			// stores it.
			OptionsForm form = new OptionsForm();
			form.Show();
			Find<TabControl>(form, "tabControl").SelectedIndex = 1;
			TreeView tree = Find<TreeView>(form, "foldersTreeView");
			tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == folder);
			CriteriaControlEx rule = Find<CriteriaControlEx>(form, "folderoption");
			rule.InitializeFolder(host.Folder(folder).EntryID, new ArrayList(spaces.Select(s => new SpaceData(s, "", null, null)).ToArray()), null, delete);
			// Marked changed, as an edit by the user would be.
			rule.Changed = true;
			Find<Button>(form, "okBtn").PerformClick();
			form.Close();
		}

		string Status(OL.MailItem mail)
		{
			// The add-in's status is a user property named LansaRel; null while the mail is
			// untouched.
			OL.UserProperty p = mail.UserProperties.Find("LansaRel", null);
			return p == null ? null : (string)p.Value;
		}

		static bool WaitFor(Func<bool> done)
		{
			// Up to 300 tries 100 ms apart, about 30 seconds; the last check decides.
			for (int i = 0; i < 300 && !done(); i++)
				Thread.Sleep(100);
			return done();
		}

		LansaRel.Rdf.RDF FindInSpace(string name)
		{
			return fx.Peer.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'" + name
				+ "' Using File for <http://www.lansarel.com/schemas/File#>", null);
		}

		[Fact]
		public void TheOptionsFormKeepsTheExtractOptionsAndAFolderRule()
		{
			OptionsForm form = new OptionsForm();
			form.Show();
			Find<RadioButton>(form, "radioButtonManualy").Checked = true;
			Find<Button>(form, "applyBtn").PerformClick();
			form.Close();
			// ManualExtract is stored as the number 1.
			Assert.Equal(1, Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Outlook\Options").GetValue("ManualExtract"));

			SetRule("Projects", true, "Archive");
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Office\Outlook\Folders\" + host.Folder("Projects").EntryID);
			Assert.Equal("1", key.GetValue(""));
			// The space is stored as a subkey; its case is not relied on.
			Assert.Equal("archive", key.GetSubKeyNames().Single().ToLower());
		}

		[Fact]
		public void ARuleExtractsArrivingMailToTheSpace()
		{
			SetRule("Rules", false, "Document Space");
			string subject = "Offer " + Guid.NewGuid().ToString("N");
			OL.MailItem mail = host.Deliver("Rules", subject, null);

			// Extraction runs asynchronously, so the document is polled for.
			Assert.True(WaitFor(() => FindInSpace(subject + ".msg").Subjects.Count == 1));
			LansaRel.Core.Document doc = fx.Peer.Documents.Get((int)FindInSpace(subject + ".msg").Subjects[0]);
			Assert.Equal(subject, doc.GetPropertyValue("EMail", "Subject"));
			Assert.True(WaitFor(() => Status(mail) == "Imported"));
		}

		// One of the rule's spaces can't be reached: the mail is extracted to the other one, but it
		// is not deleted although the rule says so.
		[Fact]
		public void AMailIsKeptWhenASpaceOfItsRuleFails()
		{
			SetRule("Backup", true, "Document Space", "Nowhere");
			string subject = "Invoice " + Guid.NewGuid().ToString("N");
			OL.MailItem mail = host.Deliver("Backup", subject, "invoice.txt");

			Assert.True(WaitFor(() => Status(mail) == "Imported - Att Not Imported"));
			Assert.Single(FindInSpace(subject + ".msg").Subjects);
			Assert.Contains(mail, host.Folder("Backup").Items.Cast<object>());
		}

		// Runs the click on an STA thread of its own whose timer answers the message boxes (their
		// texts are returned) and does the next step on the common dialog that is open.
		static string Drive(Action click, params Action<Form>[] steps)
		{
			string boxes = "";
			var todo = new System.Collections.Generic.Queue<Action<Form>>(steps);
			// The dialogs start at the root (no last visited folder) and at their own size.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel\ComDlg32", false);
			Thread thread = new Thread(() =>
			{
				// A Forms timer runs on this thread's message loop, which keeps pumping while the
				// modal dialogs of click are open.
				var timer = new System.Windows.Forms.Timer { Interval = 2000 };
				timer.Tick += delegate
				{
					boxes += Helpers.AnswerBoxes(DialogResult.OK);
					// A dialog is used once it has listed the folder it opened on.
					Form dialog = Helpers.Forms().OfType<LansaRel.ComDlg32.CommonDialog>().FirstOrDefault(f => f.Visible);
					if (dialog != null && todo.Count > 0 && Listed((Control)Field(dialog, "mainWindowControl")))
						todo.Dequeue()(dialog);
				};
				timer.Start();
				click();
				timer.Stop();
			});
			// Forms dialogs need an STA thread.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Fails the test if the click does not finish within two minutes.
			Assert.True(thread.Join(120000));
			return boxes;
		}

		static bool Listed(Control c)
		{
			// Searches the control tree for a ListView with at least one item.
			return c is ListView && ((ListView)c).Items.Count > 0 || c.Controls.Cast<Control>().Any(Listed);
		}

		static object Field(Form dialog, string name)
		{
			// Private fields are read by reflection; a renamed field makes GetField return null
			// and the call throw.
			return typeof(LansaRel.ComDlg32.CommonDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		}

		// The user picks the document space in "Look in", then types the name (if any) and presses Open/Save.
		static void InSpace(Form dialog, string name)
		{
			TreeComboBox combo = (TreeComboBox)Field(dialog, "comboBoxLookIn");
			combo.SelectedIndex = combo.Items.Cast<TreeComboBox.Item>().ToList().FindIndex(item => item.Text == LansaRel.Explorer.RC.MainLayout.DocumentSpace);
			// Setting SelectedIndex does not raise SelectionChangeCommitted, so the handler is
			// invoked as a user pick would.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });
			if (name != null)
				((ComboBox)Field(dialog, "comboBoxFileName")).Text = name;
			((Button)Field(dialog, "buttonOpen")).PerformClick();
		}

		OL.MailItem Inbox(string subject)
		{
			return host.Folder("Inbox").Items.Cast<OL.MailItem>().First(m => m.Subject == subject);
		}

		void Select(params string[] subjects)
		{
			// The add-in's commands act on this selection.
			OL.Explorer explorer = host.App.ActiveExplorer();
			explorer.ClearSelection();
			foreach (string subject in subjects)
				explorer.AddToSelection(Inbox(subject));
		}

		[Fact]
		public void TwoSelectedMailsAreSavedToTheSpace()
		{
			Select("Quarterly report", "Minutes");
			string boxes = Drive(() => Program.Click(host.App.ActiveExplorer().CommandBars, "OutlookSaveFS"), d => InSpace(d, null));
			Assert.Contains("2 item(s) were added to LansaRel.", boxes);
			foreach (string subject in new[] { "Quarterly report", "Minutes" })
			{
				LansaRel.Core.Document doc = fx.Peer.Documents.Get((int)FindInSpace(subject + ".msg").Subjects[0]);
				Assert.Equal(subject, doc.GetPropertyValue("EMail", "Subject"));
				Assert.StartsWith("Imported", Status(Inbox(subject)));
			}
		}

		[Fact]
		public void TheAttachmentOfTheSelectedMailIsSavedToTheSpace()
		{
			Select("Minutes");
			string boxes = Drive(() => Program.Click(host.App.ActiveExplorer().CommandBars, "OutlookSaveAttachmentFS"), d => InSpace(d, null));
			Assert.Contains("1 item(s) were added to LansaRel.", boxes);
			LansaRel.Core.Document doc = fx.Peer.Documents.Get((int)FindInSpace("minutes.txt").Subjects[0]);
			string copy = Path.GetTempFileName();
			doc.GetVersion(null).File.CopyTo(copy);
			Assert.Equal("Minutes attached\r\n", File.ReadAllText(copy));
			Assert.EndsWith(" - Att Imported", Status(Inbox("Minutes")));
		}

		[Fact]
		public void ADocumentOfTheSpaceIsAttachedToANewMail()
		{
			LansaRel.Core.Document doc = fx.Peer.Documents.Add(Helpers.NewFile("terms"));
			OL.MailItem mail = (OL.MailItem)host.App.CreateItem(OL.OlItemType.olMailItem);
			mail.Display(false);
			string boxes = Drive(() => Program.Click(host.App.ActiveInspector().CommandBars, "InsertAttachmentToMail"), d => InSpace(d, doc.Name));
			// Attaching shows no message box.
			Assert.Equal("", boxes);
			// Outlook attachments are indexed from 1.
			Assert.Equal(doc.Name, mail.Attachments[1].FileName);
		}
	}
}
