using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LansaRel.ComDlg32;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Microsoft.Win32;
using LansaRel.Start.Tests;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using File = System.IO.File;
using RDF = LansaRel.Rdf.RDF;

namespace LansaRel.ComDlg32.Tests
{
	/// <summary>
	/// Test classes in the "Core" collection share one CoreFixture, and xUnit runs them one after
	/// another rather than in parallel.
	/// </summary>
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	/// <summary>
	/// The common dialogs (013) over the explorer's view of the local document space.
	/// </summary>
	[Collection("Core")]
	public class DialogTests
	{
		readonly CoreFixture core;

		public DialogTests(CoreFixture core)
		{
			this.core = core;
			// xUnit builds a new instance for each test, so events start and dialogs are prepared
			// before every test.
			Helpers.StartEvents();
			Helpers.PrepareDialogs(core.Root);
			// The user views the Document Space by nothing: its documents are listed.
			FoldersInfo.GetFolderInfo(LansaRel.Explorer.RC.MainLayout.DocumentSpace).SetViewBy(-1, -1);
		}

		/// <summary>
		/// Shows the dialog on a thread of its own; after two seconds the action runs on the
		/// dialog's thread and the dialog's result is returned.
		/// </summary>
		static DialogResult Show(Form dialog, Action<Form> action, Func<DialogResult> show = null)
		{
			// The dialog thread writes this and the test thread reads it only after Join returns,
			// so the write is always visible.
			DialogResult result = DialogResult.None;
			Thread thread = new Thread(() =>
			{
				// The timer is made on the dialog thread, so the modal loop of ShowDialog on that
				// thread dispatches its Tick. The test thread runs no message loop, so a timer
				// made there would never tick.
				Timer timer = new Timer { Interval = 2000 };
				// Stopped before the action runs, so the action runs once even if it pumps
				// messages for longer than the 2000 ms interval.
				timer.Tick += delegate { timer.Stop(); action(dialog); };
				timer.Start();
				result = show == null ? dialog.ShowDialog() : show();
			});
			// Windows Forms dialogs need a single-threaded apartment, and it must be set before
			// Start.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// If the action never closes the dialog, the test fails after 60 s instead of hanging;
			// the dialog thread is left running.
			Assert.True(thread.Join(60000));
			return result;
		}

		static ListViewItem Row(Form dialog, string name)
		{
			// First throws when no row has the name, so a missing row fails the test here.
			ListView files = ((ViewWindow)Control.FromHandle((IntPtr)Helpers.DialogField(dialog, "hwndFileView"))).FilelistView;
			return files.Items.Cast<ListViewItem>().First(item => item.Text == name);
		}

		// The names the dialog's folder view lists, "|"-joined; null when it has no view.
		static string Items(Form dialog)
		{
			ViewWindow view = Control.FromHandle((IntPtr)Helpers.DialogField(dialog, "hwndFileView")) as ViewWindow;
			// Rows "a" and "b" give "a|b|". A view with no rows gives "", which is distinct from
			// null for no view.
			return view == null ? null : string.Concat(view.FilelistView.Items.Cast<ListViewItem>().Select(item => item.Text + "|"));
		}

		[Fact]
		public void TheSaveDialogOpensOnTheRootOfTheLocalSpace()
		{
			// Every text ends in "|", so checking for "X|" does not match a longer text such as
			// "XY".
			string places = "";
			DialogResult result = Show(new SaveDocumentDialog(), d =>
			{
				PlaceToolBar bar = (PlaceToolBar)Helpers.DialogField(d, "placeToolBar");
				for (int i = 0; i < bar.ButtonCount; i++)
					places += bar.GetButtonAt(i).Text + "|";
				((Button)Helpers.DialogField(d, "buttonCancel")).PerformClick();
			});
			Assert.Equal(DialogResult.Cancel, result);
			Assert.Contains(LansaRel.Explorer.RC.MainLayout.LansaRel + "|", places);
			Assert.Contains(LansaRel.Explorer.RC.MainLayout.Workspace + "|", places);
		}

		[Fact]
		public void TheSaveDialogOpensAgainAtTheSizeItWasClosedAt()
		{
			// Opened and cancelled twice: the second reads the size the first left in the registry.
			int[] widths = new int[2];
			for (int i = 0; i < 2; i++)
			{
				// A for loop has one variable for all its iterations, so the closure captures this
				// copy to fix the slot it writes.
				int n = i;
				Show(new SaveDocumentDialog(), d =>
				{
					widths[n] = d.Width;
					((Button)Helpers.DialogField(d, "buttonCancel")).PerformClick();
				});
			}
			Assert.Equal(widths[0], widths[1]);
		}

		[Fact]
		public void WithASecondInstanceTheSaveDialogOpensOnTheRootListingIt()
		{
			// A second instance, as the folder view's New Space wizard makes one: its folder has no
			// folder type (no extension, so no icon) in the Look in list and the root's view, and
			// lists that instance's documents (none yet), not this space's.
			Document doc = core.Peer.Documents.Add(Helpers.NewFile("here"));
			// Instance names are qualified by the machine name.
			string name = System.Environment.MachineName + "\\Restore Copy";
			new LansaRel.Util.InstanceManager().Add(name, "Restore Copy", "Provider=SQLOLEDB;Data Source=" + CoreFixture.Server + ";User ID=sa;Password=LansaRel;Initial Catalog=LansaRelComDlgCopy;",
				core.Root + "CopyStorage", null, null, core.Root + "CopyCatalog", 2);
			// Its services, started as the wizard starts them.
			ApplicationInstances services = new ApplicationInstances();
			services.Start(name);
			try
			{
				Configuration cfg = new Configuration(name);
				foreach (int port in new[] { cfg.FileStoragePort, cfg.EventPort })
					Assert.True(Helpers.WaitFor(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); return true; } catch (System.Net.Sockets.SocketException) { return false; } }));
				FoldersInfo.Root.IsUpdate = false;
				string lookIn = "", items = null, copyItems = null;
				DialogResult result = Show(new SaveDocumentDialog(), d =>
				{
					foreach (TreeComboBox.Item item in ((TreeComboBox)Helpers.DialogField(d, "comboBoxLookIn")).Items)
						lookIn += item.Text + "|";
					items = Items(d);
					Helpers.LookIn(d, "Restore Copy");
					copyItems = Items(d);
					((Button)Helpers.DialogField(d, "buttonCancel")).PerformClick();
				});
				Assert.Equal(DialogResult.Cancel, result);
				// The leading "|" requires the entry not to be first in the Look in list.
				Assert.Contains("|Restore Copy|", lookIn);
				Assert.Contains("Restore Copy|", items);
				// "" rather than null: the view exists and lists no documents.
				Assert.Equal("", copyItems);
			}
			finally
			{
				// The instance's services are stopped before the instance itself is removed.
				services.Stop(name);
				new LansaRel.Util.InstanceManager().Remove(name, true);
				FoldersInfo.Root.IsUpdate = false;
			}
		}

		[Fact]
		public void TheOpenDialogReturnsTheDocumentChosenInTheSpace()
		{
			Document doc = core.Peer.Documents.Add(Helpers.NewFile("pick"));
			OpenDocumentDialog dialog = new OpenDocumentDialog();
			DialogResult result = Show(dialog, d =>
			{
				ListViewItem folder = Row(d, LansaRel.Explorer.RC.MainLayout.DocumentSpace);
				folder.Selected = true;
				// OnDoubleClick is protected, so it is called through reflection. The row is
				// selected first, so the double click opens that folder.
				typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(folder.ListView, new object[] { EventArgs.Empty });
				Row(d, doc.Name).Selected = true;
				((Button)Helpers.DialogField(d, "buttonOpen")).PerformClick();
			});
			Assert.Equal(DialogResult.OK, result);
			Assert.Equal(doc.Name, dialog.DocumentName);
			Assert.Equal(doc.ID, PIDLManager.GetPIDLData(dialog.SelItemPidls[0]).DocId);
			Assert.Equal(LansaRel.Explorer.RC.MainLayout.DocumentSpace, PIDLManager.GetFullPath(dialog.FullPidl));
		}

		[Fact]
		public void TheSaveDialogReturnsTheNameAndTheClassificationChosen()
		{
			// Six characters of a new GUID keep the schema name and URN apart from those of
			// earlier runs.
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
			Schema schema = core.Peer.Schemas.Add(eSchemaType.Application, "Project" + suffix, "", "http://example.org/schemas/Project" + suffix + "#", -1, -1);
			string client = schema.AddProp(new Schema.PropSpec { Label = "Client", Type = eSchemaPropSpecType.Text });
			core.Peer.Schemas.Update(schema);
			// Runs after the schema update and before the dialog is built.
			EPeers.InitLocalPeer();

			SaveDocumentDialog dialog = new SaveDocumentDialog { DocumentName = "offer.txt" };
			DialogResult result = Show(dialog, d =>
			{
				Helpers.LookIn(d, LansaRel.Explorer.RC.MainLayout.DocumentSpace);
				PropertyListView list = (PropertyListView)((Control)Helpers.DialogField(d, "classificationControl")).Controls[0];
				// Property rows are keyed "schemaID:propID".
				int row = list.GetItem(schema.ID + ":" + client).Index;
				list.SetItemValue(row, "Acme");
				list.SetItemChanged(row, true);
				((Button)Helpers.DialogField(d, "buttonOpen")).PerformClick();
			});
			Assert.Equal(DialogResult.OK, result);
			Assert.Equal("offer.txt", dialog.DocumentName);
			Assert.Equal(LansaRel.Explorer.RC.MainLayout.DocumentSpace, PIDLManager.GetFullPath(dialog.FullPidl));
			// The classification holds the value under subject 0 and predicate schema URN plus
			// property ID.
			Assert.Equal("Acme", ((RDF)dialog.Classification).GetObject(0, schema.Urn + client));
		}

		[Fact]
		public void TheSaveDialogsClassificationShowsEveryGroupUnderItsTitleAlsoScrolled()
		{
			string[] titles = null;
			int misplaced = -1;
			Show(new SaveDocumentDialog { DocumentName = "memo.doc" }, d =>
			{
				Helpers.LookIn(d, LansaRel.Explorer.RC.MainLayout.DocumentSpace);
				PropertyListView list = (PropertyListView)((Control)Helpers.DialogField(d, "classificationControl")).Controls[0];
				// Scrolled to the last row, each title overlay still sits on its own row.
				list.EnsureVisible(list.Items.Count - 1);
				ListViewItem[] rows = list.Items.Cast<ListViewItem>().Where(row => ((PropertyListView.Item)row.Tag).RowType == PropertyListView.RowType.TitleLine).ToArray();
				titles = rows.Select(row => ((Control)((PropertyListView.Item)row.Tag).Tag).Text.Trim()).ToArray();
				misplaced = rows.Count(row => ((Control)((PropertyListView.Item)row.Tag).Tag).Top != list.GetItemRect(row.Index).Top);
				((Button)Helpers.DialogField(d, "buttonCancel")).PerformClick();
			});
			// A title for each document class that has properties, Word among them.
			string[] groups = EPeers.GetPeer(FoldersInfo.GetFolderInfo(LansaRel.Explorer.RC.MainLayout.DocumentSpace).PeerIdx).Schemas.Cast<ESchema>()
				.Where(schema => schema.Schema.Type == eSchemaType.Application && schema.Properties.Count > 0).Select(schema => schema.Label).ToArray();
			// More than two groups, so the comparison covers several titles.
			Assert.True(groups.Length > 2);
			// Both lists are sorted, so only the set of labels and their count must match, not
			// their order.
			Assert.Equal(groups.OrderBy(label => label), titles.OrderBy(label => label));
			Assert.Equal(0, misplaced);
		}

		[Fact]
		public void TheFinalizeDialogGivesTheCommentTheDocumentIsFinalizedWith()
		{
			Document doc = core.Peer.Documents.Add(Helpers.NewFile("final"));
			FinalizeDocumentDialog dialog = new FinalizeDocumentDialog();
			DialogResult result = Show(dialog, d =>
			{
				d.Controls.Find("textBoxComment", true)[0].Text = "approved";
				((Button)d.Controls.Find("buttonFinalize", true)[0]).PerformClick();
			}, () => dialog.ShowDialog(doc, false, true, true));
			Assert.Equal(DialogResult.OK, result);
			// The dialog only collects the values; the document is finalized with them here.
			doc.Finalize(dialog.ExpiryDate, dialog.DeleteMinors, dialog.Comment);
			Assert.Equal(eDocumentStatus.Finalized, core.Peer.Documents.Get(doc.ID).Status);
			Assert.Equal("approved", core.Peer.Documents.Get(doc.ID).GetVersion(null).Comment);
		}

		[Fact]
		public void TheReportDialogClosesOnceTheStepsAreDone()
		{
			FinalizeReportDialog report = new FinalizeReportDialog(null, false);
			Assert.True(Helpers.WaitFor(() => report.Visible));
			Button close = (Button)report.Controls.Find("CloseBtn", true)[0];
			report.Inc(FinalizeReportDialog.Status.Success);
			// With these arguments, the first step leaves Close disabled and the second enables
			// it.
			Assert.False(close.Enabled);
			report.Inc(FinalizeReportDialog.Status.Success);
			Assert.True(close.Enabled);
			// The click goes through Invoke onto the report's own thread.
			report.Invoke(new Action(close.PerformClick));
			Assert.True(Helpers.WaitFor(() => !report.Visible));
		}
	}
}
