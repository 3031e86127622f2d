using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Explorer;
using LansaRel.Win32.Shell;
using Xunit;

namespace LansaRel.Remote.Tests
{
	// 019's folder view on the remote space, which the settings name as the default space.
	[Collection("Remote")]
	public class ExplorerTests
	{
		readonly RemoteFixture fx;
		public ExplorerTests(RemoteFixture fx) { this.fx = fx; }

		// The items of the view's Document Space, viewed by nothing (or by document type), with the
		// remote space as the default space; the remote document's item id, when named.
		static List<string> Browse(string name, Action<ShellFolder, IntPtr> withItem, bool byType = false)
		{
			string saved = EPeers.DefaultPeerName;
			EPeers.DefaultPeerName = RemoteFixture.Space;
			try
			{
				FolderInfo spaceInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
				EPeer peer = EPeers.GetPeer(spaceInfo.PeerIdx);
				spaceInfo.SetViewBy(byType ? peer.FILESchemaIdx : -1, byType ? peer.FILEExtensionIdx : -1);
				Assert.True(peer.Peer.IsRemote);
				IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(spaceInfo);
				// (as the view-by command refreshes the folder)
				ShellFolder.UPDATE_DIR(pidl, spaceInfo, true);
				ShellFolder space = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
				IEnumIDList items;
				Assert.Equal(0u, space.EnumObjects(IntPtr.Zero, (uint)(SHCONTF.FOLDERS | SHCONTF.NONFOLDERS), out items));
				List<string> names = new List<string>();
				IntPtr[] item = new IntPtr[1];
				int fetched;
				while (items.Next(1, item, out fetched) == 0 && fetched == 1)
				{
					names.Add(PIDLManager.GetPIDLData(item[0]).Name);
					if (names[names.Count - 1] == name)
						withItem(space, item[0]);
				}
				PIDLManager.Delete(pidl);
				return names;
			}
			finally
			{
				EPeers.DefaultPeerName = saved;
			}
		}

		static string NewFile(string text)
		{
			string file = Path.Combine(Path.GetTempPath(), "viewed" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void TheDocumentSpaceOfTheViewBrowsesTheRemoteDefaultSpace()
		{
			string file = NewFile("viewed");
			fx.Remote.Documents.Add(file);
			Assert.Contains(Path.GetFileName(file), Browse(null, null));
		}

		[Fact]
		public void ViewedByDocumentTypeATypeWithNoSchemaOpensOnItsDocuments()
		{
			// .txt is of the type Text, whose schema the fixture removed from the space.
			string file = NewFile("typed");
			fx.Remote.Documents.Add(file);
			List<string> inText = new List<string>();
			Browse("Text", (space, item) =>
			{
				Guid iid = typeof(IShellFolder).GUID;
				IntPtr folder;
				IEnumIDList docs;
				Assert.Equal(0u, space.BindToObject(item, IntPtr.Zero, ref iid, out folder));
				Assert.Equal(0u, ((ShellFolder)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(folder)).EnumObjects(IntPtr.Zero, (uint)(SHCONTF.FOLDERS | SHCONTF.NONFOLDERS), out docs));
				IntPtr[] doc = new IntPtr[1];
				int fetched;
				while (docs.Next(1, doc, out fetched) == 0 && fetched == 1)
					inText.Add(PIDLManager.GetPIDLData(doc[0]).Name);
			}, true);
			Assert.Contains(Path.GetFileName(file), inText);
		}

		static System.Windows.Forms.MenuItem Item(Menu.MenuItemCollection items, string text)
		{
			foreach (System.Windows.Forms.MenuItem item in items)
				if (item.Text.Replace("&", "") == text.Replace("&", ""))
					return item;
			throw new InvalidOperationException("No menu item " + text);
		}

		[Fact]
		public void WithNoKeyTheViewOffersNoSendingToPeers()
		{
			string file = NewFile("not to peers");
			fx.Remote.Documents.Add(file);
			List<string> sendTo = new List<string>();
			Browse(Path.GetFileName(file), (space, item) =>
			{
				System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
				new LansaRel.Explorer.ContextMenu(space, new[] { item }, 1).QueryContextMenu(popup, 0, 0, 0x7FFF, 0x10000000u);
				foreach (System.Windows.Forms.MenuItem command in Item(popup.MenuItems, RC.ContextMenu.SendTo).MenuItems)
					sendTo.Add(command.Text);
			});
			// Sending to users, peers and Messenger are edition features; mail is not.
			Assert.Contains(RC.ContextMenu.SendToMailRecipient, sendTo);
			Assert.DoesNotContain(RC.ContextMenu.SendToNetworkPeer, sendTo);
			Assert.DoesNotContain(RC.ContextMenu.SendToMSNUser, sendTo);
		}

		[Fact]
		public void TheViewsSendToMailRecipientMailsTheRemoteDocument()
		{
			string outbox = Path.Combine(Path.GetTempPath(), "outbox" + Guid.NewGuid().ToString("N")), book = outbox + ".wab";
			Directory.CreateDirectory(book);
			System.IO.File.WriteAllText(Path.Combine(book, "contacts.txt"), "Friend\tfriend@example.org\n");
			System.Environment.SetEnvironmentVariable("WAB_STANDIN", book);
			System.Environment.SetEnvironmentVariable("MAPI_STANDIN", outbox);
			string file = NewFile("mailed from the view");
			fx.Remote.Documents.Add(file);
			List<string> shown = new List<string>();
			string boxes = "";
			Browse(Path.GetFileName(file), (space, item) =>
			{
				System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
				new LansaRel.Explorer.ContextMenu(space, new[] { item }, 1).QueryContextMenu(popup, 0, 0, 0x7FFF, 0x10000000u);
				System.Windows.Forms.MenuItem mail = Item(Item(popup.MenuItems, RC.ContextMenu.SendTo).MenuItems, RC.ContextMenu.SendToMailRecipient);
				typeof(System.Windows.Forms.MenuItem).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mail, new object[] { EventArgs.Empty });
				// Message boxes are answered OK; the send options dialog too, any other form is noted and closed.
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += delegate
				{
					boxes += LansaRel.Start.Tests.Helpers.AnswerBoxes(DialogResult.OK);
					foreach (Form form in LansaRel.Start.Tests.Helpers.Forms())
						if (form.Modal && form.Visible && form.GetType().Name != "MessageBoxForm")
						{
							shown.Add(form.Text);
							if (form.AcceptButton != null) form.AcceptButton.PerformClick(); else form.Close();
						}
				};
				timer.Start();
				Item(mail.MenuItems, "Friend").PerformClick();
				timer.Stop();
			});
			// With no key the command shows the licence message and goes on (an error would have shown
			// another box); only the send options were asked.
			Assert.Equal("The licence has expired.\n", boxes);
			Assert.Single(shown);
			// The mail goes out on a thread of its own.
			string attachment = null;
			for (int i = 0; i < 100 && attachment == null; i++, System.Threading.Thread.Sleep(100))
				if (Directory.Exists(outbox))
					attachment = Directory.GetFiles(outbox, Path.GetFileName(file), SearchOption.AllDirectories).FirstOrDefault();
			Assert.Equal("mailed from the view", System.IO.File.ReadAllText(attachment));
		}
	}
}
