// Stand-in for Outlook as the host of the LansaRel add-in (024), and the short example of its part:
// `outlook.exe [store folder]` opens the message store (a folder whose subfolders hold .eml files;
// a new store gets an Inbox with two sample mails), opens an explorer on the Inbox, connects the
// add-in (LansaRelOutlook.Connect) the way Outlook does at startup, and shows the Inbox. The
// selected mails are the explorer's selection; the menus are the command bars the add-in filled,
// and choosing an item clicks its button. File > New Mail opens an inspector on a new mail;
// File > Deliver adds a message file to the Inbox as an arriving mail.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using OL = Microsoft.Office.Interop.Outlook;

namespace LansaRel.Stubs.Outlook
{
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			string store = args.Length > 0 ? args[0] : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "OutlookStore");
			if (!Directory.Exists(Path.Combine(store, "Inbox")))
			{
				Directory.CreateDirectory(Path.Combine(store, "Inbox"));
				WriteMail(Path.Combine(store, "Inbox", "1.eml"), "Quarterly report", null);
				WriteMail(Path.Combine(store, "Inbox", "2.eml"), "Minutes", "minutes.txt");
			}
			Application.Run(new ExplorerForm(Start(store)));
		}

		/// <summary>Opens the store with an explorer on the Inbox and connects the add-in.</summary>
		public static OL.Application Start(string store)
		{
			OL.Application app = new OL.Application(store);
			app.Explorers.Add(app.Session.GetDefaultFolder(OL.OlDefaultFolders.olFolderInbox), null);
			Array custom = new object[0];
			LansaRel.MSOutlook.Connect addin = new LansaRel.MSOutlook.Connect();
			addin.OnConnection(app, Extensibility.ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);
			return app;
		}

		/// <summary>Clicks the add-in's button of that tag on the given command bars.</summary>
		public static void Click(CommandBars bars, string tag)
		{
			((CommandBarButton)bars["Menu Bar"].FindControl(Type.Missing, Type.Missing, tag, Type.Missing, true)).Execute();
		}

		public static void WriteMail(string path, string subject, string attachment)
		{
			string text = "From: Ann Lee <ann@example.org>\r\nTo: Bo Chan <bo@example.org>\r\nSubject: " + subject
				+ "\r\nDate: Mon, 7 Dec 2026 09:30:00 +0000\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.org>\r\nMIME-Version: 1.0\r\n";
			if (attachment == null)
				text += "Content-Type: text/plain\r\n\r\n" + subject + "\r\n";
			else
				text += "Content-Type: multipart/mixed; boundary=b\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\n" + subject
					+ "\r\n--b\r\nContent-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=" + attachment
					+ "\r\nContent-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(subject + " attached\r\n")) + "\r\n--b--\r\n";
			File.WriteAllText(path, text);
		}
	}

	/// <summary>The host's menus: the command bars' popups, whose buttons are clicked when chosen.</summary>
	class Menus
	{
		public static void Fill(Menu menu, CommandBars bars)
		{
			foreach (CommandBarControl c in bars["Menu Bar"].Controls)
			{
				CommandBarPopup popup = c as CommandBarPopup;
				if (popup == null)
					continue;
				MenuItem item = new MenuItem(popup.Caption);
				item.Popup += delegate
				{
					item.MenuItems.Clear();
					foreach (CommandBarControl b in popup.Controls)
					{
						CommandBarButton button = (CommandBarButton)b;
						MenuItem sub = new MenuItem(button.Caption, delegate { button.Execute(); });
						sub.Enabled = button.Enabled;
						item.MenuItems.Add(sub);
					}
				};
				item.MenuItems.Add("");
				menu.MenuItems.Add(item);
			}
		}
	}

	class ExplorerForm : Form
	{
		private OL.Application app;
		private OL.Explorer explorer;
		private ListView list = new ListView();

		public ExplorerForm(OL.Application app)
		{
			this.app = app;
			explorer = app.ActiveExplorer();
			Text = "Outlook - " + explorer.CurrentFolder.Name;
			Size = new System.Drawing.Size(640, 400);
			Menu = new MainMenu();
			MenuItem file = Menu.MenuItems.Add("&File");
			file.MenuItems.Add("&New Mail", delegate { ((OL.MailItem)app.CreateItem(OL.OlItemType.olMailItem)).Display(false); });
			file.MenuItems.Add("&Deliver...", OnDeliver);
			file.MenuItems.Add("E&xit", delegate { Close(); });
			Menus.Fill(Menu, explorer.CommandBars);
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.Columns.Add("From", 160);
			list.Columns.Add("Subject", 300);
			list.Columns.Add("Received", 140);
			list.SelectedIndexChanged += OnSelect;
			Controls.Add(list);
			app.Inspectors.NewInspector += delegate(OL.Inspector i) { BeginInvoke((MethodInvoker)delegate { new InspectorForm(i).Show(); }); };
			explorer.CurrentFolder.Items.ItemAdd += delegate { BeginInvoke((MethodInvoker)Fill); };
			Fill();
		}

		private void Fill()
		{
			list.Items.Clear();
			foreach (OL.MailItem mail in explorer.CurrentFolder.Items)
			{
				ListViewItem row = new ListViewItem(new string[] { mail.SenderName, mail.Subject, mail.ReceivedTime.ToString() });
				row.Tag = mail;
				list.Items.Add(row);
			}
		}

		private void OnSelect(object sender, EventArgs e)
		{
			explorer.ClearSelection();
			foreach (ListViewItem row in list.SelectedItems)
				explorer.AddToSelection(row.Tag);
		}

		private void OnDeliver(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Message files|*.eml";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				((OL.MailItem)app.Session.OpenSharedItem(dialog.FileName)).Move(explorer.CurrentFolder);
		}
	}

	class InspectorForm : Form
	{
		public InspectorForm(OL.Inspector inspector)
		{
			OL.MailItem mail = (OL.MailItem)inspector.CurrentItem;
			Text = mail.Subject.Length > 0 ? mail.Subject : "Untitled - Message";
			Size = new System.Drawing.Size(480, 320);
			Menu = new MainMenu();
			Menus.Fill(Menu, inspector.CommandBars);
			ListBox attachments = new ListBox();
			attachments.Dock = DockStyle.Fill;
			Controls.Add(attachments);
			Activated += delegate
			{
				inspector.Activate();
				attachments.Items.Clear();
				foreach (OL.Attachment a in mail.Attachments)
					attachments.Items.Add(a.FileName);
			};
			Closed += delegate { inspector.Close(OL.OlInspectorClose.olDiscard); };
		}
	}
}
