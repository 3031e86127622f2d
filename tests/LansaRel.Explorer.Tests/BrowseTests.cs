using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using LansaRel.Stubs.Explorer;
using LansaRel.Win32.Shell;
using Xunit;

namespace LansaRel.Explorer.Tests
{
	[Collection("Explorer")]
	public class BrowseTests
	{
		readonly ExplorerFixture core;

		public BrowseTests(ExplorerFixture core)
		{
			this.core = core;
		}

		/// <summary>
		/// Collects the display names of a folder's items; EnumObjects must return 0 (S_OK).
		/// </summary>
		static List<string> Names(ShellFolder folder, SHCONTF what)
		{
			IEnumIDList items;
			Assert.Equal(0u, folder.EnumObjects(IntPtr.Zero, (uint)what, out items));
			List<string> names = new List<string>();
			IntPtr[] item = new IntPtr[1];
			int fetched;
			// Stops at the first call that does not return 0 or fetches no item.
			while (items.Next(1, item, out fetched) == 0 && fetched == 1)
				names.Add(PIDLManager.GetPIDLData(item[0]).Name);
			return names;
		}

		// The host window's toolbar buttons after the view merged its own, by label.
		static Dictionary<string, ToolStripItem> Toolbar(Form form)
		{
			Dictionary<string, ToolStripItem> buttons = new Dictionary<string, ToolStripItem>();
			foreach (Control control in form.Controls)
				if (control is ToolStrip && !(control is StatusStrip))
					foreach (ToolStripItem item in ((ToolStrip)control).Items)
						buttons[item.Text] = item;
			return buttons;
		}

		[Fact]
		public void TheWindowOpensWithTheViewAndItsToolbar()
		{
			// Opens on the root by its guid, in Explorer's "/e,::" argument form.
			using (BrowserForm form = new BrowserForm("/e,::" + ShellFolder.guid))
			{
				form.Show();
				Dictionary<string, ToolStripItem> buttons = Toolbar(form);
				// Labels are compared without the "&" access-key marker.
				Assert.True(buttons.ContainsKey(RC.ContextMenu.Views.Replace("&", "")));
				// The root adds no documents.
				Assert.False(buttons[RC.ContextMenu.AddDocuments.Replace("&", "")].Enabled);
			}
		}

		[Fact]
		public void BrowsingToTheDocumentSpaceLetsDocumentsBeAdded()
		{
			// A path after the guid opens that subfolder.
			using (BrowserForm form = new BrowserForm("/e,::" + ShellFolder.guid + "\\" + RC.MainLayout.DocumentSpace))
			{
				form.Show();
				Assert.StartsWith(RC.MainLayout.DocumentSpace, form.Text);
				Assert.True(Toolbar(form)[RC.ContextMenu.AddDocuments.Replace("&", "")].Enabled);
			}
		}

		[Fact]
		public void TheDocumentSpaceShowsItsPropertyPages()
		{
			// The form gets only the last item of the id list, which is freed after the form has
			// been read.
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace));
			List<string> pages = new List<string>();
			using (PropertiesForm form = new PropertiesForm(new ShellFolder(), FoldersInfo.Root, new IntPtr[] { PIDLManager.GetLastItem(pidl) }))
				foreach (TabPage page in ((TabControl)form.Controls.Find("tabControlProperties", true)[0]).TabPages)
					pages.Add(page.Name);
			PIDLManager.Delete(pidl);

			Assert.Contains("tabPageFileStorage", pages);
			Assert.Contains("tabPageHints", pages);
			// With no licence the edition offers no security and audit pages.
			Assert.DoesNotContain("tabPageSecurity", pages);
		}

		[Fact]
		public void TheRootListsTheDocumentSpace()
		{
			Assert.Contains(RC.MainLayout.DocumentSpace, Names(new ShellFolder(), SHCONTF.FOLDERS));
		}

		[Fact]
		public void AnAddedDocumentIsListedInTheDocumentSpace()
		{
			// A random name keeps each test's document apart in the shared space.
			string file = Path.Combine(Path.GetTempPath(), "browse" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, "browse");
			core.Peer.Documents.Add(file);

			// Viewed by nothing, the space lists its documents itself (by document type, a file
			// of a type no document type claims has no folder).
			FolderInfo spaceInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
			spaceInfo.SetViewBy(-1, -1);
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(spaceInfo);
			ShellFolder space = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
			Assert.Contains(Path.GetFileName(file), Names(space, SHCONTF.FOLDERS | SHCONTF.NONFOLDERS));
			PIDLManager.Delete(pidl);
		}

		[Fact]
		public void ADocumentOfANewTypeAddsItsFolderToTheGroupedDocumentSpace()
		{
			// Grouped by document type, as the space is by default, and read once; the document
			// added afterwards is announced by the notification service.
			FolderInfo spaceInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
			EPeer peer = EPeers.GetPeer(spaceInfo.PeerIdx);
			// FolderInfo is shared with the other tests, so its view-by is saved here and restored
			// at the end.
			int schemaIdx = spaceInfo.ViewBySchemaIdx, propIdx = spaceInfo.ViewByPropIdx;
			spaceInfo.SetViewBy(peer.FILESchemaIdx, peer.FILEExtensionIdx);
			spaceInfo.IsUpdate = false;
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(spaceInfo);
			ShellFolder space = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
			// The folder name is the label of the schema .rtf maps to; it must be absent before
			// the add.
			string type = peer.GetESchema(core.Peer.DocumentsType.Get(".rtf")).Label;
			Assert.DoesNotContain(type, Names(space, SHCONTF.FOLDERS));

			string file = Path.Combine(Path.GetTempPath(), "type" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".rtf");
			System.IO.File.WriteAllText(file, "type");
			core.Peer.Documents.Add(file);
			// Polls every 100 ms for up to 10 seconds for the notification to arrive.
			for (int i = 0; i < 100 && !Names(space, SHCONTF.FOLDERS).Contains(type); i++)
				System.Threading.Thread.Sleep(100);
			Assert.Contains(type, Names(space, SHCONTF.FOLDERS));
			spaceInfo.SetViewBy(schemaIdx, propIdx);
			PIDLManager.Delete(pidl);
		}

		[Fact]
		public void ADocumentsContextMenuOffersFinalizeAndShred()
		{
			string file = Path.Combine(Path.GetTempPath(), "menu" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, "menu");
			core.Peer.Documents.Add(file);
			FolderInfo spaceInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
			spaceInfo.SetViewBy(-1, -1);
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(spaceInfo);
			ShellFolder space = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
			IEnumIDList items;
			space.EnumObjects(IntPtr.Zero, (uint)SHCONTF.NONFOLDERS, out items);
			IntPtr[] item = new IntPtr[1];
			int fetched;
			// Advances until the added document is current; item[0] then holds its id.
			while (items.Next(1, item, out fetched) == 0 && PIDLManager.GetPIDLData(item[0]).Name != Path.GetFileName(file)) { }

			System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
			// Commands are inserted at position 0 with ids from 0 up to 0x7FFF.
			new ContextMenu(space, item, 1).QueryContextMenu(popup, 0, 0, 0x7FFF, 0x10000000u);
			List<string> commands = new List<string>();
			foreach (System.Windows.Forms.MenuItem command in popup.MenuItems)
				commands.Add(command.Text);
			Assert.Contains(RC.ContextMenu.Finalize, commands);
			Assert.Contains(RC.ContextMenu.Shred, commands);
			PIDLManager.Delete(pidl);
		}

		[Fact]
		public void ASearchByNameFindsTheDocument()
		{
			string name = "search" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt";
			string file = Path.Combine(Path.GetTempPath(), name);
			System.IO.File.WriteAllText(file, "search");
			core.Peer.Documents.Add(file);
			SearchData search = new SearchData();
			search.Reset();
			search.Name = name;
			// Restricts the search to the Document Space.
			search.MainFolderFlag = FolderFlag.DocumentSpace;

			LansaRel.Rdf.RDF rdf = null;
			// GetFolder returns the search result through rdf.
			FoldersInfo.GetFolder(FoldersInfo.GetSpecialFolder(search.MainFolderFlag, null), search.RDQL, "", ref rdf);
			Assert.NotNull(rdf);
			// Column of the File#Name predicate in the result table.
			int nameIndex = rdf.GetPredicateIdx("http://www.lansarel.com/schemas/File#Name");
			Assert.Contains(rdf.DataTable.Rows.Cast<System.Data.DataRow>(), row => row[nameIndex].ToString() == name);
		}

		[Fact]
		public void AnUnknownSpaceIsNotConnected()
		{
			// GetPeer returns -1 for a name with no connected peer.
			Assert.Equal(-1, EPeers.GetPeer("NoSuchSpace" + Guid.NewGuid().ToString("N").Substring(0, 6)));
		}

		[Fact]
		public void AnUnknownFolderPathGivesNoIdList()
		{
			// An unknown path gives IntPtr.Zero, not an exception.
			Assert.Equal(IntPtr.Zero, ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetFolderInfo("No such folder")));
		}
	}
}
