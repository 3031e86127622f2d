using System;
using System.Collections.Generic;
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
	// The view's context-menu commands, clicked as a user clicks them in the folder view.
	[Collection("Explorer")]
	public class CommandTests
	{
		readonly ExplorerFixture core;

		public CommandTests(ExplorerFixture core)
		{
			this.core = core;
		}

		// The folder at this path of the namespace (a document space and the shredder, viewed by
		// nothing, list their documents themselves).
		static ShellFolder Folder(string path)
		{
			FolderInfo info = FoldersInfo.GetFolderInfo(path);
			if (info.Flag == FolderFlag.DocumentSpace || info.Flag == FolderFlag.Shredder)
				info.SetViewBy(-1, -1);
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(info);
			return new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
		}

		static IntPtr[] Item(ShellFolder folder, string name)
		{
			IEnumIDList items;
			folder.EnumObjects(IntPtr.Zero, (uint)(SHCONTF.FOLDERS | SHCONTF.NONFOLDERS), out items);
			IntPtr[] item = new IntPtr[1];
			int fetched;
			while (items != null && items.Next(1, item, out fetched) == 0 && fetched == 1)
				if (PIDLManager.GetPIDLData(item[0]).Name == name)
					return item;
			return null;
		}

		static System.Windows.Forms.MenuItem Find(Menu.MenuItemCollection items, string text)
		{
			foreach (System.Windows.Forms.MenuItem item in items)
			{
				if (item.Text.Replace("&", "") == text.Replace("&", ""))
					return item;
				// A submenu is filled as it opens.
				if (item.IsParent)
					typeof(System.Windows.Forms.MenuItem).GetMethod("OnPopup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item, new object[] { EventArgs.Empty });
				System.Windows.Forms.MenuItem sub = Find(item.MenuItems, text);
				if (sub != null)
					return sub;
			}
			return null;
		}

		// Right-click on the items (or the folder's background) and click the command; the
		// dialogs shown meanwhile are answered by act (when it returns true) or with their default
		// button, and returned as "title: texts".
		static List<string> Click(ShellFolder folder, IntPtr[] items, string text, Func<Form, bool> act = null)
		{
			System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
			new ContextMenu(folder, items, items == null ? 0 : items.Length).QueryContextMenu(popup, 0, 0, 0x7FFF, 0x10000000u);
			System.Windows.Forms.MenuItem command = Find(popup.MenuItems, text);
			Assert.True(command != null, text + " is not in the menu");
			return Answered(command.PerformClick, act);
		}

		// Runs job; the dialogs shown meanwhile are answered as Click answers them.
		static List<string> Answered(Action job, Func<Form, bool> act = null)
		{
			act = act ?? (f => false);
			List<string> shown = new List<string>();
			DateTime quiet = DateTime.MaxValue;
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				// Mono can list a form before its window exists or after it is gone, and a form of another
				// thread that comes or goes breaks the listing (that tick is skipped).
				List<Form> forms;
				try { forms = new List<Form>(Application.OpenForms.Cast<Form>()); }
				catch (InvalidOperationException) { return; }
				foreach (Form form in forms)
					if (form.Modal && form.IsHandleCreated && !form.IsDisposed)
					{
						quiet = DateTime.MaxValue;
						string text = form.Text + ": " + Texts(form);
						if (!shown.Contains(text))
							shown.Add(text);
						form.BeginInvoke(new MethodInvoker(delegate { if (act(form)) return; if (form.AcceptButton != null) form.AcceptButton.PerformClick(); else form.Close(); }));
					}
			};
			timer.Start();
			try
			{
				job();
				// What the command started on other threads may still show its messages.
				for (quiet = DateTime.Now.AddSeconds(1.5); DateTime.Now < quiet; System.Threading.Thread.Sleep(50))
				{
					Application.DoEvents();
					if (quiet == DateTime.MaxValue)
						quiet = DateTime.Now.AddSeconds(1.5);
				}
			}
			finally
			{
				timer.Dispose();
			}
			return shown;
		}

		static string Texts(Control control)
		{
			string s = "";
			System.Reflection.FieldInfo text = control.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			if (text != null)
				s += text.GetValue(control) + "|";
			foreach (Control c in control.Controls)
				s += c.Text + "|" + Texts(c);
			return s;
		}

		static BrowserForm Open(string path)
		{
			Folder(path);
			BrowserForm form = new BrowserForm("/e,::" + ShellFolder.guid + "\\" + path);
			form.Show();
			return form;
		}

		static string Added(Peer peer, string prefix, out Document doc)
		{
			string file = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, prefix);
			doc = peer.Documents.Add(file);
			return Path.GetFileName(file);
		}

		[Fact]
		public void UndoCheckoutChecksTheDocumentBackIn()
		{
			Document doc;
			string name = Added(core.Peer, "undo", out doc);
			doc.CheckOut();
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.UndoCheckout);
			Assert.Equal(eDocumentStatus.CheckedIn, core.Peer.Documents.Get(doc.ID).Status);
		}

		[Fact]
		public void ReturnFromTheWorkspaceAddsAVersion()
		{
			Document doc;
			string name = Added(core.Peer, "return", out doc);
			string version = doc.LastVersion;
			int openAct = doc.Open(false, false);
			using (BrowserForm form = Open(RC.MainLayout.Workspace))
			{
				IntPtr[] item = Item(form.Folder, name);
				Assert.NotNull(item);
				System.IO.File.AppendAllText(OpenDocInfo.GetLocalPath(core.Peer.Activities.Get(openAct)), " edited");
				Click(form.Folder, item, RC.ContextMenu.Return);
				Assert.Null(Item(Folder(RC.MainLayout.Workspace), name));
			}
			Assert.NotEqual(version, core.Peer.Documents.Get(doc.ID).LastVersion);
		}

		[Fact]
		public void AShreddedDocumentIsRestoredFromTheShredder()
		{
			Document doc;
			string name = Added(core.Peer, "restore", out doc);
			// With no licence (no eFeature.Remove) the view's Shred sends the document to the
			// shredder, as the Delete key does.
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.Shred);
			Assert.Null(Item(Folder(RC.MainLayout.DocumentSpace), name));
			using (BrowserForm form = Open(RC.MainLayout.Shredder))
			{
				IntPtr[] item = Item(form.Folder, name);
				Assert.NotNull(item);
				Click(form.Folder, item, RC.ContextMenu.Restore);
			}
			Assert.NotNull(Item(Folder(RC.MainLayout.DocumentSpace), name));
		}

		[Fact]
		public void AFavoriteIsRemovedFromFavoritesNotShredded()
		{
			Document doc;
			string name = Added(core.Peer, "favorite", out doc);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				Click(form.Folder, Item(form.Folder, name), RC.MainLayout.Favorites);
			ShellFolder favorites = Folder(RC.MainLayout.Workspace + "\\" + RC.MainLayout.Favorites);
			System.Windows.Forms.ContextMenu popup = new System.Windows.Forms.ContextMenu();
			new ContextMenu(favorites, Item(favorites, name), 1).QueryContextMenu(popup, 0, 0, 0x7FFF, 0x10000000u);
			Assert.NotNull(Find(popup.MenuItems, RC.ContextMenu.RemoveFromFavorites));
			Assert.Null(Find(popup.MenuItems, RC.ContextMenu.Shred));
		}

		[Fact]
		public void PasteIntoTheFolderCopiedFromIsRefused()
		{
			Document doc;
			string name = Added(core.Peer, "paste", out doc);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.Copy);
				Assert.Contains(Click(form.Folder, null, RC.ContextMenu.Paste), shown => shown.Contains(RC.Messages.PreventSourceSameDest));
			}
		}

		[Fact]
		public void TheRootPropertiesOpenTheSheetOfItsHandler()
		{
			using (BrowserForm form = Open(""))
			{
				List<string> shown = Click(form.Folder, null, RC.ContextMenu.Properties);
				string sheet = Assert.Single(shown, text => text.Contains("|Apply|Cancel|OK|"));
				// The pages' titles (RC's built-in texts: no language file is installed).
				Assert.Contains("General|", sheet);
				Assert.Contains("Options|", sheet);
				Assert.Contains("File Types|", sheet);
				// Unregistered, the edition has no alerts page.
				Assert.DoesNotContain("Alerts|", sheet);
			}
		}

		[Fact]
		public void TheDocumentSpacesTotalSizeIsTheSumOfItsDocumentsSizes()
		{
			Document doc;
			Added(core.Peer, "size", out doc);
			// The documents listed in the space and in its static folders.
			Func<ShellFolder, long> size = null;
			size = delegate(ShellFolder folder)
			{
				IEnumIDList items;
				folder.EnumObjects(IntPtr.Zero, (uint)(SHCONTF.FOLDERS | SHCONTF.NONFOLDERS), out items);
				long sum = 0;
				IntPtr[] item = new IntPtr[1];
				int fetched;
				while (items.Next(1, item, out fetched) == 0 && fetched == 1)
				{
					PIDLDATA data = PIDLManager.GetPIDLData(item[0]);
					IntPtr pidl = PIDLManager.Concatinate(folder.pidlFQ, item[0]);
					sum += !data.IsFolder ? data.DocSize : data.FolderFlag == FolderFlag.RealFolder ? size(new ShellFolder(pidl, PIDLManager.GetLastItem(pidl))) : 0;
				}
				return sum;
			};
			long total = size(Folder(RC.MainLayout.DocumentSpace));
			int waited = 0;
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				Assert.Contains(Click(form.Folder, null, RC.ContextMenu.Properties, delegate(Form sheet)
				{
					// The General page fills on the sheet's first activation, which Xvfb with no
					// window manager does not give: another page is picked, then General again,
					// and the sheet is read on the next tick.
					foreach (TabControl pages in sheet.Controls.Find("tabControlProperties", true))
						if (waited++ == 0)
						{
							pages.SelectedIndex = 1;
							pages.SelectedIndex = 0;
							return true;
						}
					return false;
				}), shown => shown.Contains("(" + total.ToString("N0") + " bytes)"));
		}

		[Fact]
		public void ADocumentPastedIntoANewFolderIsFiledThere()
		{
			Document doc;
			string name = Added(core.Peer, "filed", out doc);
			string folder = RC.ContextMenu.New.Replace("&", "") + " " + RC.ContextMenu.Folder.Replace("&", "") + "\r";
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				Click(form.Folder, null, RC.ContextMenu.Folder);
				Click(form.Folder, null, RC.ContextMenu.Refresh);
				IntPtr[] created = Item(form.Folder, folder);
				Assert.NotNull(created);
				Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.Copy);

				// Opened as a double click opens it, through the browser.
				((IShellBrowser)form).BrowseObject(created[0], 0x1000);
				Application.DoEvents();
				Click(form.Folder, null, RC.ContextMenu.Paste);
				Assert.NotNull(Item(form.Folder, name));
			}
		}

		[Fact]
		public void AFolderDraggedOntoItselfStaysRefusedWhileItMoves()
		{
			string folder = RC.ContextMenu.New.Replace("&", "") + " " + RC.ContextMenu.Folder.Replace("&", "") + "\r";
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				Click(form.Folder, null, RC.ContextMenu.Folder);
				Click(form.Folder, null, RC.ContextMenu.Refresh);
				IntPtr[] created = Item(form.Folder, folder);
				IntPtr pidl = PIDLManager.Concatinate(form.Folder.pidlFQ, created[0]);
				LansaRel.Win32.Shell.IDropTarget target = new DropTarget(new ShellFolder(pidl, PIDLManager.GetLastItem(pidl)));
				// The folder, dragged from the space, as the view's data object carries it.
				string ids = new LansaRelDataFormat(form.Folder.pidlFQ, created, LansaRelDataFormat.eType.DragDrop).ShellIDList;
				IntPtr data = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(new DataObject(LansaRelDataFormat.ShellIDListArrayFormat.Name, new MemoryStream(System.Text.Encoding.ASCII.GetBytes(ids))));
				int effect = (int)(DragDropEffects.Copy | DragDropEffects.Move);
				target.DragEnter(data, 0, new LansaRel.Win32.Winbase.POINT(), ref effect);
				Assert.Equal(0, effect);
				target.DragOver(0, new LansaRel.Win32.Winbase.POINT(), ref effect);
				Assert.Equal(0, effect);
			}
		}

		[Fact]
		public void FilesDraggedAfterADocumentsDragAreTakenAsFiles()
		{
			Document doc;
			string name = Added(core.Peer, "drag", out doc);
			ShellFolder space = Folder(RC.MainLayout.DocumentSpace);
			LansaRel.Win32.Shell.IDropTarget target = new DropTarget(space);
			// The document dragged over its own space and away, then a file dragged in.
			string ids = new LansaRelDataFormat(space.pidlFQ, Item(space, name), LansaRelDataFormat.eType.DragDrop).ShellIDList;
			IntPtr data = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(new DataObject(LansaRelDataFormat.ShellIDListArrayFormat.Name, new MemoryStream(System.Text.Encoding.ASCII.GetBytes(ids))));
			int effect = (int)(DragDropEffects.Copy | DragDropEffects.Move);
			target.DragEnter(data, 0, new LansaRel.Win32.Winbase.POINT(), ref effect);
			target.DragLeave();
			data = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(new DataObject(DataFormats.FileDrop, new[] { Path.Combine(Path.GetTempPath(), "dragged.txt") }));
			effect = (int)(DragDropEffects.Copy | DragDropEffects.Move);
			target.DragEnter(data, 0, new LansaRel.Win32.Winbase.POINT(), ref effect);
			Assert.Equal((int)DragDropEffects.Copy, effect);
		}

		[Fact]
		public void ADroppedFileIsAddedAndTheSourceKeepsItsDataObject()
		{
			string file = Path.Combine(Path.GetTempPath(), "dropped" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, "dropped");
			LansaRel.Win32.Shell.IDropTarget target = new DropTarget(Folder(RC.MainLayout.DocumentSpace));
			IntPtr data = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(new DataObject(DataFormats.FileDrop, new[] { file }));
			int effect = (int)(DragDropEffects.Copy | DragDropEffects.Move);
			target.DragEnter(data, 0, new LansaRel.Win32.Winbase.POINT(), ref effect);
			Answered(delegate { target.Drop(data, 0, new LansaRel.Win32.Winbase.POINT(), ref effect); });
			Assert.NotNull(Item(Folder(RC.MainLayout.DocumentSpace), Path.GetFileName(file)));
			// The source's own reference is still there beside a new one.
			Assert.Equal(2, System.Runtime.InteropServices.Marshal.AddRef(data));
		}

		// The publishing site's host (PublishingHost) and the SMTP server that .ci/run installs
		// (aiosmtpd, keeping each message as a file under mail's new/), on the fixture's ports,
		// while run runs.
		static void Publishing(string mail, Action run)
		{
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", "PublishingHost.exe");
			start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			start.UseShellExecute = false;
			System.Diagnostics.ProcessStartInfo smtp = new System.Diagnostics.ProcessStartInfo("aiosmtpd", "-n -l localhost:" + ExplorerFixture.SmtpPort + " -c aiosmtpd.handlers.Mailbox " + mail);
			smtp.UseShellExecute = false;
			using (System.Diagnostics.Process host = System.Diagnostics.Process.Start(start))
			using (System.Diagnostics.Process server = System.Diagnostics.Process.Start(smtp))
			{
				try
				{
					for (int i = 0; i < 100 && !(Listening(ExplorerFixture.PublishingPort) && Listening(ExplorerFixture.SmtpPort)); i++)
						System.Threading.Thread.Sleep(100);
					run();
				}
				finally
				{
					foreach (System.Diagnostics.Process process in new[] { host, server })
						if (!process.HasExited)
							process.Kill();
				}
			}
		}

		// Answers the publishing wizard: Next through every step (the recipients step gets one
		// address), each step shown first given to act, and Cancel where it stops after publishing
		// or where act returns true.
		static Func<Form, bool> Wizard(Func<Control, bool> act = null)
		{
			bool published = false;
			return delegate(Form wizard)
			{
				Control[] next = wizard.Controls.Find("next", true);
				if (next.Length == 0)
					return false;
				// After publishing (Step7) the wizard is left by Cancel where it stops.
				foreach (Control step in wizard.Controls.Find("panelStep", true)[0].Controls)
					if (step.Visible && (step.Name == "Step7" || step.GetType().Name == "Step7"))
						published = true;
					else if (step.Visible && published && !next[0].Enabled || step.Visible && published && step.GetType().Name == "Step1" || step.Visible && act != null && act(step))
					{
						((Button)wizard.Controls.Find("cancel", true)[0]).PerformClick();
						return true;
					}
				Control[] users = wizard.Controls.Find("comboUsers", true);
				if (users.Length == 1 && users[0].Visible && ((ListView)wizard.Controls.Find("listViewUsers", true)[0]).Items.Count == 0)
				{
					users[0].Text = "reader@example.com";
					((Button)wizard.Controls.Find("btnAdd", true)[0]).PerformClick();
				}
				if (next[0].Enabled)
					((Button)next[0]).PerformClick();
				return true;
			};
		}

		// The count that the query gives for the document in the tests' database.
		static int Count(string sql, int did)
		{
			using (System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection("Data Source=" + CoreFixture.Server + ";User ID=sa;Password=LansaRel;Initial Catalog=" + ExplorerFixture.Database + ";"))
			{
				cnn.Open();
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, cnn);
				cmd.Parameters.AddWithValue("@did", did);
				return Convert.ToInt32(cmd.ExecuteScalar());
			}
		}

		// Publishes the documents to a new public list of that name: Everyone may view them.
		static void Publish(Peer peer, string list, params Document[] docs)
		{
			PublishList publishList = new PublishList(0, list, false);
			foreach (Document doc in docs)
			{
				PublishDocument document = new PublishDocument(doc.ID, doc.Name, 0, 0);
				document.ExternalUserAccesses.Everyone.Permission = (int)PublishList.ePermission.View;
				publishList.Documents.Add(document);
			}
			peer.PublishServer.Publish(publishList);
		}

		[Fact]
		public void ThePublishingWizardPublishesADocument()
		{
			Document doc;
			string name = Added(core.Peer, "publish", out doc);
			string mail = Path.Combine(Path.GetTempPath(), "mail" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Publishing(mail, delegate
			{
				using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				{
					// The document's type folder of the space grouped by document type, as it is by default.
					FolderInfo space = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
					EPeer peer = EPeers.GetPeer(space.PeerIdx);
					int schemaIdx = space.ViewBySchemaIdx, propIdx = space.ViewByPropIdx;
					space.SetViewBy(peer.FILESchemaIdx, peer.FILEExtensionIdx);
					space.IsUpdate = false;
					Click(form.Folder, Item(form.Folder, peer.GetESchema(core.Peer.DocumentsType.Get(".txt")).Label), RC.ContextMenu.Publish, Wizard());
					space.SetViewBy(schemaIdx, propIdx);
					space.IsUpdate = false;
				}
			});
			Assert.Equal(1, Count("Select Count(*) From PublishDocument Where DID = @did", doc.ID));
			// The recipient's mail, with the list's link, reached the SMTP server.
			Assert.Contains(Directory.GetFiles(Path.Combine(mail, "new")), file =>
				System.IO.File.ReadAllText(file).Contains("To: reader@example.com") && System.IO.File.ReadAllText(file).Contains("Default.aspx?pl="));
		}

		[Fact]
		public void AManualPasswordTypedInTheWizardIsMailedToTheRecipient()
		{
			Document doc;
			string name = Added(core.Peer, "manual", out doc);
			string mail = Path.Combine(Path.GetTempPath(), "mail" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Publishing(mail, delegate
			{
				using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
					Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.Publish, Wizard(delegate(Control step)
					{
						if (step.GetType().Name != "Step4")
							return false;
						DataGridView grid = (DataGridView)step.Controls.Find("gviewPassword", true)[0];
						// The type list's last choice.
						object manual = ((DataGridViewComboBoxColumn)grid.Columns[2]).Items[2];
						// Step 4 shown again after Next: the wizard did not go on.
						if (manual.Equals(grid.Rows[0].Cells[2].Value))
							return true;
						// Restricted, Manual picked as the recipient's type (which opens the password
						// cell), the password typed and the cell left.
						((RadioButton)step.Controls.Find("radioResticted", true)[0]).Checked = true;
						grid.Rows[0].Cells[2].Value = manual;
						TextBox box = grid.EditingControl as TextBox;
						if (box != null)
							box.Text = "Typed45";
						grid.EndEdit();
						return false;
					}));
			});
			Assert.Contains(Directory.GetFiles(Path.Combine(mail, "new")), file =>
				System.IO.File.ReadAllText(file).Contains("To: reader@example.com") && System.IO.File.ReadAllText(file).Contains("Password: Typed45"));
		}

		[Fact]
		public void ThePublishersFolderListsAPublishedList()
		{
			Document doc, other;
			string name = Added(core.Peer, "listed", out doc);
			Added(core.Peer, "other", out other);
			string list = "List " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Publishing(Path.Combine(Path.GetTempPath(), "mail" + Guid.NewGuid().ToString("N").Substring(0, 6)), delegate
			{
				Publish(core.Peer, list, doc, other);
				// Each document of the public list is read with the access that it was published with.
				Assert.All(core.Peer.PublishServer.SearchPublishList(core.Peer.Actor.Name).Single(pl => pl.Name == list).Documents.Cast<PublishDocument>(),
					document => Assert.Equal((int)PublishList.ePermission.View, document.ExternalUserAccesses.Everyone.Permission));
				Answered(delegate
				{
					// The publisher's folder is listed in Published.
					Assert.NotNull(Item(Folder(RC.MainLayout.Published), core.Peer.Actor.Name));
					using (BrowserForm form = Open(RC.MainLayout.Published + "\\" + core.Peer.Actor.Name))
					{
						// The view's publish list control: the list as a group, its document as a row.
						ListView rows = Descendants(form).OfType<PublishControl>().Single().Controls.OfType<ListView>().Single();
						Assert.Contains(rows.Groups.Cast<ListViewGroup>(), group => group.Header == list && group.Items.Cast<ListViewItem>().Any(row => row.Text == name));
					}
				});
			});
		}

		[Fact]
		public void ThePublishersListsAreReadAfterAPublicListsLastDocumentIsStopped()
		{
			Document doc;
			Added(core.Peer, "stopped", out doc);
			string list = "List " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Publishing(Path.Combine(Path.GetTempPath(), "mail" + Guid.NewGuid().ToString("N").Substring(0, 6)), delegate
			{
				Publish(core.Peer, list, doc);
				core.Peer.PublishServer.StopPublish(core.Peer.PublishServer.SearchPublishList(doc.ID).Single(pl => pl.Name == list));
				Assert.DoesNotContain(core.Peer.PublishServer.SearchPublishList(core.Peer.Actor.Name), pl => pl.Name == list);
			});
		}

		[Fact]
		public void OnlyAUserWithThePublishPrivilegeCanPublishIntoTheProfilesFolder()
		{
			FolderInfo profiles = new FolderInfo(null, "Profiles", FolderFlag.PUBLIC_SPACE_PROFILES, FoldersInfo.NoViewByItem);
			Assert.True(EPeers.DefaultPeer.HasPrivilage(ePrivilege.publish_profile));
			Assert.True(profiles.IsPublishContainAble);
		}

		[Fact]
		public void StopPublishRightAfterRepublishInThePropertiesStopsTheRepublishedDocument()
		{
			Document doc;
			string name = Added(core.Peer, "republish", out doc);
			string list = "List " + Guid.NewGuid().ToString("N").Substring(0, 6);
			string mail = Path.Combine(Path.GetTempPath(), "mail" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Publishing(mail, delegate
			{
				// A restricted list with one recipient (ID 1 in the list).
				PublishList publishList = new PublishList(0, list, true);
				publishList.ExternalUsers.Add("reader@example.com");
				PublishDocument document = new PublishDocument(doc.ID, name, 0, 0);
				document.ExternalUserAccesses.Add(new ExternalUserAccess(1, (int)PublishList.ePermission.View, "for your information"));
				publishList.Documents.Add(document);
				core.Peer.PublishServer.Publish(publishList);
				// The document's Publish page, Republish and then Stop Publish (each confirmed), OK.
				bool picked = false;
				using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
					Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.Properties, delegate(Form sheet)
					{
						foreach (TabControl pages in sheet.Controls.Find("tabControlProperties", true))
						{
							if (!picked)
							{
								pages.SelectedIndex = 0;
								pages.SelectedTab = pages.TabPages["tabPagePublish"];
								return picked = true;
							}
							Control republish = sheet.Controls.Find("btnRepublish", true)[0];
							if (!republish.Enabled)
								return true;
							((Button)republish).PerformClick();
							((Button)sheet.Controls.Find("btnStopPublish", true)[0]).PerformClick();
						}
						return false;
					});
			});
			Assert.Equal(0, Count("Select Count(*) From PublishListDocument, PublishDocument Where PublishDocument.ID = PublishListDocument.PLDID And PublishDocument.DID = @did", doc.ID));
			// The republish mail names the list and its publisher.
			Assert.Contains(Directory.GetFiles(Path.Combine(mail, "new")), file =>
				System.IO.File.ReadAllText(file).Contains("Subject: Republished documents: " + list) && System.IO.File.ReadAllText(file).Contains(core.Peer.Actor.Name + " of "));
		}

		static IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
		}

		[Fact]
		public void CreateShortcutWritesALinkIntoTheChosenFolder()
		{
			Document doc;
			string name = Added(core.Peer, "link", out doc);
			string target = Path.Combine(Path.GetTempPath(), "links" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Directory.CreateDirectory(target);
			// The folder dialog opens on the folder last sent to.
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\SentDocuments"))
				key.SetValue("", target);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
				Click(form.Folder, Item(form.Folder, name), RC.ContextMenu.CreateShortcut);
			Assert.Single(Directory.GetFiles(target, "*.fslnk"));
		}

		[Fact]
		public void AShortcutsMenuGetsItsOpenItem()
		{
			// The shell asks the shortcut's handler for its items in a normal context menu.
			IntPtr menu = LansaRel.Win32.User.API.CreatePopupMenu();
			((IContextMenu_0)new LansaRelShortcut()).QueryContextMenu(menu, 0, 100, 0x7FFF, 0);
			Assert.Equal(101u, LansaRel.Win32.User.API.GetMenuItemID(menu, 0));
			LansaRel.Win32.User.API.DestroyMenu(menu);
		}

		[Fact]
		public void AShortcutToAFolderWithBracesInItsNameOpens()
		{
			string dir = Path.Combine(Path.GetTempPath(), "Budget {draft} " + Guid.NewGuid().ToString("N").Substring(0, 6));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(Path.Combine(dir, "plan.txt"), "plan");
			string link = dir + ".fslnk";
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				// The folder is pasted into the space as a drop pastes it.
				CMINVOKECOMMANDINFO paste = new CMINVOKECOMMANDINFO { verb = MenuItemID.Paste, parameters = dir };
				Answered(() => new ContextMenu(form.Folder, null, 0).InvokeCommand(ref paste));
				Click(form.Folder, null, RC.ContextMenu.Refresh);
				// Its shortcut, as Create Shortcut writes a folder's: folder type, no document, peer, path.
				FolderInfo folder = FoldersInfo.FindFolderInfo(PIDLManager.GetFullPath(PIDLManager.Concatinate(form.Folder.pidlFQ, Item(form.Folder, Path.GetFileName(dir) + "\r")[0]), true));
				System.IO.File.WriteAllText(link, Global.FolderExt[folder.Flag] + "\n0\n" + core.Peer.Name + "\n" + folder.FullyQualifiedPath + "\n");
			}
			// The shell resolves the shortcut through its handler, which opens the folder's menu.
			object shortcut = new LansaRelShortcut();
			((IPersistFile)shortcut).Load(link, 0);
			Assert.DoesNotContain(Answered(() => ((IShellLinkW)shortcut).Resolve(IntPtr.Zero, 0)), shown => shown.Contains("correct format"));
		}

		[Fact]
		public void AddDocumentsAddsTheFilesPickedInTheFileChooser()
		{
			string dir = Path.Combine(Path.GetTempPath(), "pick" + Guid.NewGuid().ToString("N").Substring(0, 6));
			Directory.CreateDirectory(dir);
			string[] files = { Path.Combine(dir, "first.txt"), Path.Combine(dir, "second.txt") };
			foreach (string file in files)
				System.IO.File.WriteAllText(file, file);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				// The chooser's file name box gets both paths, then its Open is clicked.
				Click(form.Folder, null, RC.ContextMenu.AddDocuments, delegate(Form dialog)
				{
					foreach (ComboBox box in dialog.Controls.OfType<ComboBox>())
						if (box.DropDownStyle != ComboBoxStyle.DropDownList)
							box.Text = "\"" + string.Join("\" \"", files) + "\"";
					return false;
				});
				foreach (string file in files)
					Assert.NotNull(Item(Folder(RC.MainLayout.DocumentSpace), Path.GetFileName(file)));
			}
		}

		[Fact]
		public void AnEntryGivenAnotherActorReturnsTheRightsThatItsListShows()
		{
			using (EditPermissionEntryForm form = new EditPermissionEntryForm(EPeers.DefaultPeer, core.Peer.Actor.ID, core.Peer.Actor.FullName, (int)ePermission.ReadData, 0, false, true))
			{
				form.Show();
				// Change, and the picker's first account is chosen.
				Answered(((Button)form.Controls.Find("buttonChange", true)[0]).PerformClick, delegate(Form picker)
				{
					foreach (ListView accounts in picker.Controls.OfType<ListView>())
						accounts.Items[0].Selected = true;
					return false;
				});
				Assert.True(form.IsActorChanged);
				Assert.Equal(((LansaRel.Controls.CheckedListBoxPNEx)form.Controls.Find("checkedListBoxPrms", true)[0]).Pos, form.Allow);
			}
		}

		[Fact]
		public void AnEntryAllowedFullAccessNoLongerDeniesARightThatItDenied()
		{
			using (EditPermissionEntryForm form = new EditPermissionEntryForm(EPeers.DefaultPeer, core.Peer.Actor.ID, core.Peer.Actor.FullName, 0, (int)ePermission.ReadData, false, true))
			{
				form.Show();
				// Allow is ticked on Full, the first row; Read Data's deny goes off.
				((CheckBox)form.Controls.Find("CustomCheckListBox0", true)[0].Controls["CheckBox1"]).Checked = true;
				Assert.Equal((int)ePermission.Full, form.Allow);
				Assert.Equal(0, form.DisAllow);
			}
		}

		[Fact]
		public void ADocumentRenamedInTheViewCanBeRenamedAgain()
		{
			Document doc;
			string name = Added(core.Peer, "rename", out doc);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				ListView list = form.Folder.ShlView.viewWindow.FilelistView;
				foreach (string to in new[] { "renamed" + name, "again" + name })
				{
					// The refreshes that the notifier posts for the document added or renamed before
					// are run first, as a message loop would: one still queued when Enter is pressed
					// lists the folder again before the new name is set, which ends the edit unrenamed.
					for (int i = 0; i < 20; i++, System.Threading.Thread.Sleep(50))
						Application.DoEvents();
					// F2 on the selected document, the new name typed into its label and Enter.
					list.Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
					Key(list, Keys.F2);
					object items = typeof(ListView).GetField("item_control", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(list);
					TextBox box = (TextBox)items.GetType().GetField("edit_text_box", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(items);
					box.Text = to;
					Key(box, Keys.Enter);
					Application.DoEvents();
					Assert.Contains(list.Items.Cast<ListViewItem>(), item => item.Text == to && PIDLManager.GetPIDLData((IntPtr)item.Tag).Name == to);
					name = to;
				}
			}
			Assert.Equal(name, core.Peer.Documents.Get(doc.ID).Name);
		}

		[Fact]
		public void ARefreshWhileANameIsEditedKeepsTheViewAndListsTheChange()
		{
			Document doc;
			string name = Added(core.Peer, "edited", out doc);
			using (BrowserForm form = Open(RC.MainLayout.DocumentSpace))
			{
				ViewWindow view = form.Folder.ShlView.viewWindow;
				view.FilelistView.Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
				Key(view.FilelistView, Keys.F2);
				string added = Added(core.Peer, "edited", out doc);
				// Two notifications' refreshes, posted from the notifier's thread.
				System.Threading.Thread notifier = new System.Threading.Thread(() =>
				{
					view.UpdateViewItems(SHCNE.UPDATEITEM, null, doc, IntPtr.Zero);
					view.UpdateViewItems(SHCNE.UPDATEITEM, null, doc, IntPtr.Zero);
				});
				notifier.Start();
				notifier.Join();
				for (int i = 0; i < 20; i++, System.Threading.Thread.Sleep(50))
					Application.DoEvents();
				Assert.Contains(view.FilelistView.Items.Cast<ListViewItem>(), item => item.Text == added && PIDLManager.GetPIDLData((IntPtr)item.Tag).Name == added);
			}
		}

		[Fact]
		public void AClickOnTheRetrievalBarOfAViewBrowsedToTakesTheKeys()
		{
			using (BrowserForm form = Open(""))
			{
				// Opened as a double click opens it, through the browser.
				((IShellBrowser)form).BrowseObject(Item(form.Folder, RC.MainLayout.DocumentSpace)[0], 0x1000);
				Application.DoEvents();
				// A click on the bar's text box (WM_LBUTTONDOWN and WM_LBUTTONUP at 5,5, as Mono
				// passes them to it) gives it the keyboard focus, so what is typed goes there.
				Control box = Descendants(form.Folder.ShlView.viewWindow).Single(c => c.Name == "textBoxViewby");
				foreach (int msg in new[] { 0x201, 0x202 })
					typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
						.Invoke(box, new object[] { Message.Create(box.Handle, msg, (IntPtr)(0x202 - msg), (IntPtr)0x50005) });
				Assert.True(box.Focused);
			}
		}

		static void Key(Control control, Keys key)
		{
			control.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { new KeyEventArgs(key) });
		}

		[Fact]
		public void UnregisteredTheNewSpaceWizardDoesNotOpen()
		{
			using (BrowserForm form = Open(""))
			{
				List<string> shown = Click(form.Folder, Item(form.Folder, RC.MainLayout.DocumentSpace), RC.ContextMenu.AddNewSpace);
				// Only the evaluation notice every command gives; no edition creates spaces.
				Assert.All(shown, text => Assert.Contains("The licence has expired.", text));
			}
		}

		static bool Listening(int port)
		{
			try
			{
				using (new System.Net.Sockets.TcpClient("127.0.0.1", port))
					return true;
			}
			catch (System.Net.Sockets.SocketException)
			{
				return false;
			}
		}
	}
}
