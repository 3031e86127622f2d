using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LansaRel.MSOutlook;
using LansaRel.Stubs.Outlook;
using Microsoft.Win32;
using Xunit;
using OL = Microsoft.Office.Interop.Outlook;

namespace LansaRel.Outlook.Tests
{
	// The example's part of Outlook (stubs/Outlook/Host): a store with an Inbox of two mails and
	// the folders the rules watch, an explorer on the Inbox and the add-in connected at startup.
	public class OutlookHost
	{
		public readonly OL.Application App;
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
			return (OL.MailItem)((OL.MailItem)App.Session.OpenSharedItem(file)).Move(Folder(folder));
		}
	}

	[Collection("Space")]
	public class OutlookTests : IClassFixture<OutlookHost>
	{
		readonly SpaceFixture fx;
		readonly OutlookHost host;

		public OutlookTests(SpaceFixture fx, OutlookHost host)
		{
			this.fx = fx;
			this.host = host;
		}

		static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		// The folder's rule set in the options form: messages (and attachments) to these spaces.
		void SetRule(string folder, bool delete, params string[] spaces)
		{
			OptionsForm form = new OptionsForm();
			form.Show();
			Find<TabControl>(form, "tabControl").SelectedIndex = 1;
			TreeView tree = Find<TreeView>(form, "foldersTreeView");
			tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == folder);
			CriteriaControlEx rule = Find<CriteriaControlEx>(form, "folderoption");
			rule.InitializeFolder(host.Folder(folder).EntryID, new ArrayList(spaces.Select(s => new SpaceData(s, "", null, null)).ToArray()), null, delete);
			rule.Changed = true;
			Find<Button>(form, "okBtn").PerformClick();
			form.Close();
		}

		string Status(OL.MailItem mail)
		{
			OL.UserProperty p = mail.UserProperties.Find("LansaRel", null);
			return p == null ? null : (string)p.Value;
		}

		static bool WaitFor(Func<bool> done)
		{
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
			Assert.Equal(1, Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Outlook\Options").GetValue("ManualExtract"));

			SetRule("Projects", true, "Archive");
			RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Office\Outlook\Folders\" + host.Folder("Projects").EntryID);
			Assert.Equal("1", key.GetValue(""));
			Assert.Equal("archive", key.GetSubKeyNames().Single().ToLower());
		}

		[Fact]
		public void ARuleExtractsArrivingMailToTheSpace()
		{
			SetRule("Rules", false, "Document Space");
			string subject = "Offer " + Guid.NewGuid().ToString("N");
			OL.MailItem mail = host.Deliver("Rules", subject, null);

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
	}
}
