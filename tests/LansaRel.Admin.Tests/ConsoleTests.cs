/*
 * Drives the administration snap-in end to end through a console window and checks each result
 * twice: in the console's rows and in the state read back through Core (Peers, Configuration,
 * PickupFolder). A job that opens modal windows is wrapped in a Dialogs queue built before the
 * menu command runs, and afterwards Pending must be zero, so an answer that never met its window
 * fails the test. All tests share the fixture's database and settings, so new names carry random
 * suffixes, and the service and email log filter are put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Win32.MMC;
using Mmc;
using Xunit;

namespace LansaRel.Admin.Tests
{
	// Each job is run from the console stand-in as a user runs it: select a node, pick a menu item
	// or verb, answer the dialogs that open. The snap-in (ComponentData/Component) hands each step
	// to 011's view of the node.
	[Collection("Admin")]
	public class ConsoleTests
	{
		readonly AdminFixture fx;
		public ConsoleTests(AdminFixture fx) { this.fx = fx; }

		static string NewFile(string name, string text)
		{
			// Each file gets its own GUID-named folder, so repeated names such as "saved.txt"
			// never collide.
			string dir = Path.Combine(Path.GetTempPath(), "admintest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		static int RowOf(ConsoleWindow console, string name)
		{
			// Matches on the first column only and gives -1 when no row matches, which tests use
			// both to fail early and to prove a row has gone.
			return console.Rows.FindIndex(r => r[0] == name);
		}

		[Fact]
		public void TheTreeFollowsTheEditionCheckWithNoLicence()
		{
			ConsoleWindow console = fx.OpenConsole();
			Assert.Contains(AdminFixture.InstanceName, console.ChildNames(console.Root));
			TreeNode space = console.SelectPath(AdminFixture.InstanceName);
			// Security (users, roles, access levels), Audit (the logs), Expired and Shredder
			// need a licence that supports them; with none installed they are not offered.
			Assert.False(Edition.Support(eFeature.Security) || Edition.Support(eFeature.Audit) || Edition.Support(eFeature.ExpireWarnings) || Edition.Support(eFeature.Shredder));
			Assert.Equal(new[] { "Classification", "Versions", "Configuration" }, console.ChildNames(space));
			console.SelectPath(AdminFixture.InstanceName, "Classification");
			Assert.Equal(new[] { "System", "Application", "Business", "Common" }, console.Rows.Select(r => r[0]).ToArray());
		}

		[Fact]
		public void ShowsTheClassificationViews()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Classification", "System");
			Assert.Null(console.LastError);
			Assert.Contains(console.Rows, r => r[0] == fx.Peer.Schemas.Get("File").Label);
			console.SelectPath(AdminFixture.InstanceName, "Classification", "Common");
			Assert.Null(console.LastError);
			console.SelectPath(AdminFixture.InstanceName, "Classification", "Business");
			Assert.Null(console.LastError);
			// A new business schema and the schema orders are features of a licensed edition.
			Assert.DoesNotContain("&New Business Schema", console.MenuItems());
		}

		[Fact]
		public void CreatesAnApplicationSchemaWithTheWizardAndEditsIt()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Classification", "Application");
			// Six GUID characters keep the label unique in the shared database; the lowercased
			// label doubles as the new file extension.
			string label = "Drawings" + Guid.NewGuid().ToString("N").Substring(0, 6);
			using (Dialogs dialogs = new Dialogs().Then("SchemaWizard", form =>
			{
				SchemaWizard.SchemaWizard wizard = (SchemaWizard.SchemaWizard)form;
				Dialogs.Field<RadioButton>(wizard.GetStep("Step1"), "RadioNew").Checked = true;
				Dialogs.Field<TextBox>(wizard.GetStep("Step1"), "txtExtension").Text = label.ToLower();
				// Each wizard step is filled before the next click that leaves it.
				wizard.next.PerformClick();
				Dialogs.Field<TextBox>(wizard.GetStep("Step2"), "text_Label").Text = label;
				Dialogs.Field<TextBox>(wizard.GetStep("Step2"), "text_Urn").Text = "http://example.org/" + label + "#";
				wizard.next.PerformClick();
			}))
			{
				console.RunMenu("&New Application Schema");
				Assert.Equal(0, dialogs.Pending);
			}
			int row = RowOf(console, label);
			Assert.True(row >= 0, string.Join(", ", console.Rows.Select(r => r[0])));
			// DocumentsType maps an extension with its leading dot to a schema ID, so this proves
			// the wizard registered the extension for the new schema.
			Assert.Equal(SchemaIdOf(label), Peers.Get(AdminFixture.InstanceName).DocumentsType.Get("." + label.ToLower()));

			// Its properties: a new description, and the display order of its properties.
			console.SelectRows(row);
			using (Dialogs dialogs = new Dialogs().Then("SchemaProp", prop =>
			{
				Dialogs.Field<TextBox>(prop, "textBoxDescription").Text = "technical drawings";
				Dialogs.Click(prop, "btnOK");
			}))
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			// The row is looked up again because its index may change after the properties dialog;
			// column 1 shows the description.
			Assert.Equal("technical drawings", console.Rows[RowOf(console, label)][1]);
			// A fresh Peers.Get reads the stored schema, not the console's copy.
			Assert.Equal("technical drawings", Peers.Get(AdminFixture.InstanceName).Schemas.Get(SchemaIdOf(label)).Description);
		}

		[Fact]
		public void TypingTheNewSchemasNameKeepsEveryCharacter()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Classification", "Application");
			string label = "Typed" + Guid.NewGuid().ToString("N").Substring(0, 6);
			string typed = null;
			using (Dialogs dialogs = new Dialogs().Then("SchemaWizard", form =>
			{
				SchemaWizard.SchemaWizard wizard = (SchemaWizard.SchemaWizard)form;
				Dialogs.Field<RadioButton>(wizard.GetStep("Step1"), "RadioNew").Checked = true;
				Dialogs.Field<TextBox>(wizard.GetStep("Step1"), "txtExtension").Text = label.ToLower();
				wizard.next.PerformClick();
				TextBox name = Dialogs.Field<TextBox>(wizard.GetStep("Step2"), "text_Label");
				name.Focus();
				// Type sends each character to the focused control as a window message, so unlike
				// setting Text this checks the box keeps every keystroke.
				Dialogs.Type(wizard, label);
				typed = name.Text;
				wizard.next.PerformClick();
			}))
			{
				console.RunMenu("&New Application Schema");
				Assert.Equal(0, dialogs.Pending);
			}
			// Captured in the callback and compared only after the dialog has closed.
			Assert.Equal(label, typed);
			Assert.True(RowOf(console, label) >= 0, string.Join(", ", console.Rows.Select(r => r[0])));
		}

		[Fact]
		public void SetsTheDisplayOrderOfASchemasProperties()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Classification", "System");
			console.SelectRows(RowOf(console, fx.Peer.Schemas.Get("File").Label));
			string moved = null, title = null;
			// The display order form opens from a click inside the properties answer; because
			// answers run after the timer tick, a later tick answers it while btnDisplayOrder's
			// click is still running, and btnOK is clicked once it returns.
			using (Dialogs dialogs = new Dialogs()
				.Then("SchemaProp", prop =>
				{
					title = prop.Text;
					Dialogs.Click(prop, "btnDisplayOrder");
					Dialogs.Click(prop, "btnOK");
				})
				.Then("DisplayOrderForm", order =>
				{
					ListBox list = Dialogs.Field<ListBox>(order, "listPropsSchemas");
					// Moving the first entry down one place is expected to leave it with
					// DisplayOrder 1, as asserted below.
					list.SelectedIndex = 0;
					moved = list.Items[0].ToString();
					Dialogs.Click(order, "btnMoveDown");
					Dialogs.Click(order, "btnOK");
				}))
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Equal(fx.Peer.Schemas.Get("File").Label + " Properties", title);
			Schema file = Peers.Get(AdminFixture.InstanceName).Schemas.Get("File");
			// Property IDs are enumerated as strings, empty ones skipped, and the moved property
			// is found by label.
			Assert.Contains(file.EnumProps().GetArrayList().Cast<object>().Select(o => o.ToString()).Where(id => id != ""),
				id => file.GetProp(id).Label == moved && file.GetProp(id).DisplayOrder == 1);
		}

		[Fact]
		public void MapsACommonPropertyToASchemaProperty()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Classification", "Common");
			console.SelectRows(RowOf(console, "Mapping"));
			string[] mapped = null;
			// Common → Mapping → Properties, with the common Title chosen; act does the rest.
			Action<Action<Form>> open = act =>
			{
				using (Dialogs dialogs = new Dialogs().Then("EditCommonProp", map =>
				{
					ComboBox common = Dialogs.Field<ComboBox>(map, "cmbCommon");
					common.SelectedIndex = common.FindStringExact("Title");
					act(map);
				}))
				{
					console.RunMenu("P&roperties");
					Assert.True(dialogs.Pending == 0, console.StatusText);
				}
			};
			open(map =>
			{
				ComboBox schemas = Dialogs.Field<ComboBox>(map, "cmbSchemas");
				schemas.SelectedIndex = schemas.FindStringExact(fx.Peer.Schemas.Get("PDF").Label);
				// Selecting the PDF schema's Title and clicking Add maps it to the common Title
				// chosen in open.
				Dialogs.Field<ListView>(map, "listViewSchemas").Items.Cast<ListViewItem>().First(i => i.Text == "Title").Selected = true;
				Dialogs.Click(map, "btnAdd");
				Dialogs.Click(map, "btnOK");
			});
			// GetMappedProperties yields schema ID and property name pairs, here expected as
			// ("PDF", "Title").
			Assert.Contains(new System.Collections.DictionaryEntry("PDF", "Title"), fx.Peer.Schemas.Common.GetMappedProperties("Title").Cast<System.Collections.DictionaryEntry>());
			// Opened again, the dialog lists the saved mapping.
			open(map =>
			{
				// Each row is read as "name/second column" to compare with the saved mapping.
				mapped = Dialogs.Field<ListView>(map, "listViewCommon").Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[1].Text).ToArray();
				Dialogs.Click(map, "btnCancel");
			});
			Assert.Equal(new[] { "Title/" + fx.Peer.Schemas.Get("PDF").Label }, mapped);
		}

		/// <summary>
		/// Linear search by label; the first match wins and null comes back when no schema carries
		/// the label.
		/// </summary>
		string SchemaIdOf(string label)
		{
			Peer peer = Peers.Get(AdminFixture.InstanceName);
			foreach (Schema schema in peer.Schemas.Enum().GetArrayList())
				if (schema.Label == label)
					return schema.ID;
			return null;
		}

		[Fact]
		public void RestoresRemovedVersions()
		{
			// The document gets two versions, then its first listed version is collapsed so that
			// exactly one removed version shows in the Versions view.
			Document doc = fx.Peer.Documents.Add(NewFile("plan-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt", "one"));
			doc.CheckOut();
			doc.CheckIn(NewFile(doc.Name, "two two"), true);
			string first = ((LansaRel.Core.Version)doc.EnumVersions(eVersions.All).GetArrayList()[0]).DocumentVersion;
			doc.Collaps(first, false);
			Assert.Single(doc.EnumVersions(eVersions.Removed).GetArrayList());

			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Versions");
			int row = RowOf(console, doc.Name);
			Assert.True(row >= 0, string.Join(", ", console.Rows.Select(r => r[0])));
			console.SelectRows(row);
			// One Yes answers the restore confirmation.
			using (Dialogs dialogs = new Dialogs().ThenMessage(DialogResult.Yes))
			{
				console.RunMenu("&Restore");
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Equal(-1, RowOf(console, doc.Name));
			// Core lists no removed versions any more (an empty Removed listing is null).
			Assert.Null(Peers.Get(AdminFixture.InstanceName).Documents.Get(doc.ID).EnumVersions(eVersions.Removed));
		}

		ConsoleWindow OpenConfiguration()
		{
			ConsoleWindow console = fx.OpenConsole();
			console.SelectPath(AdminFixture.InstanceName, "Configuration");
			Assert.Null(console.LastError);
			return console;
		}

		[Fact]
		public void StartsAndStopsAService()
		{
			ConsoleWindow console = OpenConfiguration();
			// The Configuration node lists exactly five rows; column 2 of a row shows the service
			// status.
			Assert.Equal(5, console.Rows.Count);
			int row = RowOf(console, console.Rows.First(r => r[0].Contains("Notification"))[0]);
			Assert.Equal("Stopped", console.Rows[row][2]);
			console.SelectRows(row);
			console.RunMenu("&Start");
			// The stop runs in finally so a failing assertion still leaves the Notification
			// service stopped for later tests.
			try
			{
				Assert.Equal("Started", console.Rows[row][2]);
				// Asked through a new local ApplicationInstances, independent of the console's
				// view.
				Assert.True(new ApplicationInstances().IsRunning(ApplicationInstances.eServiceType.Notification, AdminFixture.InstanceName));
			}
			finally
			{
				console.SelectRows(row);
				console.RunMenu("St&op");
			}
			Assert.Equal("Stopped", console.Rows[row][2]);
		}

		[Fact]
		public void ChangesTheEventPort()
		{
			ConsoleWindow console = OpenConfiguration();
			console.SelectRows(RowOf(console, console.Rows.First(r => r[0].Contains("Notification"))[0]));
			using (Dialogs dialogs = new Dialogs().Then("InputDialogEx", input =>
			{
				// Set assigns the dialog's Val property by reflection, public or not; setting
				// DialogResult then closes the modal dialog.
				Dialogs.Set(input, "Val", "21995");
				input.DialogResult = DialogResult.OK;
			}))
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Equal(21995, new LansaRel.Core.Configuration(AdminFixture.InstanceName).EventPort);
		}

		[Fact]
		public void ChangesTheWebServerSettings()
		{
			ConsoleWindow console = OpenConfiguration();
			console.SelectRows(RowOf(console, console.Rows.First(r => r[0].Contains("Web"))[0]));
			using (Dialogs dialogs = new Dialogs().Then("WebServerProp", web =>
			{
				// Port takes an int, so the boxed 8089 matches; SetValue throws when the value's
				// type does not fit.
				Dialogs.Set(web, "Port", 8089);
				Dialogs.Set(web, "VirtualRoot", "/lansarel/");
				web.DialogResult = DialogResult.OK;
			}))
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			LansaRel.Core.Configuration config = new LansaRel.Core.Configuration(AdminFixture.InstanceName);
			Assert.Equal(8089, config.WebServerPort);
			Assert.Equal("/lansarel/", config.WebServerVirtualRoot);
		}

		[Fact]
		public void ChangesTheDatabaseConnection()
		{
			ConsoleWindow console = OpenConfiguration();
			int row = RowOf(console, console.Rows.First(r => r[0].Contains("Database"))[0]);
			console.SelectRows(row);
			using (Dialogs dialogs = new Dialogs()
				.Then("DatabaseProp", db =>
				{
					// Only the password is set; the other fields keep the dialog's current values,
					// so the saved connection still names the test database.
					Dialogs.Set(db, "Password", "LansaRel");
					Dialogs.Click(db, "buttonOK");
				})
				.ThenMessage(DialogResult.Yes)		// set the connection?
				.ThenMessage(DialogResult.No))		// restart now?
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Contains(AdminFixture.Database, new LansaRel.Core.Configuration(AdminFixture.InstanceName).ConnectionString);
		}

		[Fact]
		public void KeepsTheDatabaseConnectionWhenTheNewOneFails()
		{
			string before = new LansaRel.Core.Configuration(AdminFixture.InstanceName).ConnectionString;
			ConsoleWindow console = OpenConfiguration();
			console.SelectRows(RowOf(console, console.Rows.First(r => r[0].Contains("Database"))[0]));
			Form dialog = null;
			using (Dialogs dialogs = new Dialogs()
				.Then("DatabaseProp", db =>
				{
					dialog = db;
					// Port 1 is given so the connection attempt gets no answer and the error path
					// runs.
					Dialogs.Set(db, "Server", "127.0.0.1,1");
					Dialogs.Click(db, "buttonOK");
				})
				.ThenMessage(DialogResult.Yes)		// set the connection?
				.Then("MessageBoxForm", error =>	// the server does not answer: the dialog stays open
				{
					error.DialogResult = DialogResult.OK;
					// The error box and the still-open properties dialog are closed in the same
					// answer; the stored connection must equal the one read before.
					dialog.DialogResult = DialogResult.Cancel;
				}))
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Equal(before, new LansaRel.Core.Configuration(AdminFixture.InstanceName).ConnectionString);
		}

		[Fact]
		public void MovesTheStorageFolder()
		{
			Document doc = fx.Peer.Documents.Add(NewFile("stored.txt", "kept"));
			string other = fx.Root + "Storage-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "/";
			Directory.CreateDirectory(other);
			ConsoleWindow console = OpenConfiguration();
			console.SelectRows(RowOf(console, console.Rows.First(r => r[0].Contains("Storage"))[0]));
			using (Dialogs dialogs = new Dialogs().Then("FileStorageProperty", storage =>
			{
				Dialogs.Field<TextBox>(storage, "textBoxPath").Text = other;
				Dialogs.Click(storage, "buttonOk");
			}).ThenMessage(DialogResult.Yes))		// move the storage there?
			{
				console.RunMenu("P&roperties");
				Assert.Equal(0, dialogs.Pending);
			}
			// Both paths are compared with forward slashes and no trailing separator.
			Assert.Equal(other.TrimEnd('/'), new LansaRel.Core.Configuration(AdminFixture.InstanceName).FileStoragePath.Replace('\\', '/').TrimEnd('/'));
		}

		[Fact]
		public void AddsEditsAndRemovesAPickupFolder()
		{
			string folder = fx.Root + "Pickup-" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Directory.CreateDirectory(folder);
			ConsoleWindow console = OpenConfiguration();
			int row = RowOf(console, console.Rows.First(r => r[0].Contains("Pickup"))[0]);
			// Add: the folder is picked in the folder browser.
			console.SelectRows(row);
			// The folder browser shows as a form whose "owner" field holds the
			// FolderBrowserDialog, whose path and OK button are reached by reflection.
			PickupJob(console, prop => Dialogs.Click(prop, "buttonAddFolder"), d => d.Then("DialogForm", browser =>
			{
				FolderBrowserDialog owner = Dialogs.Field<FolderBrowserDialog>(browser, "owner");
				owner.SelectedPath = folder;
				Dialogs.Click(owner, "okButton");
			}));
			Assert.Contains(new LansaRel.Core.Configuration(AdminFixture.InstanceName).PickupFolders.Cast<System.Collections.DictionaryEntry>(), f => (string)f.Key == folder);
			// Adding must register the folder both in the instance's configuration and as a pickup
			// folder.
			Assert.True(LansaRel.Util.PickupFolder.IsPickupFolder(folder));
			// Edit: remove the source after pickup.
			console.SelectRows(row);
			// The identity function queues no extra answers.
			PickupJob(console, prop => Dialogs.Field<CheckBox>(prop, "checkBoxRemoveSource").Checked = true, d => d);
			Assert.True(new LansaRel.Util.PickupFolder(AdminFixture.InstanceName, folder).RemoveSource);
			// Remove.
			console.SelectRows(row);
			PickupJob(console, prop => Dialogs.Click(prop, "buttonRemoveFolder"), d => d.ThenMessage(DialogResult.Yes));
			Assert.DoesNotContain(new LansaRel.Core.Configuration(AdminFixture.InstanceName).PickupFolders.Cast<System.Collections.DictionaryEntry>(), f => (string)f.Key == folder);
			Assert.False(LansaRel.Util.PickupFolder.IsPickupFolder(folder));
			// Removed only after both checks, so a failed test leaves the folder under the root.
			Directory.Delete(folder);
		}

		// Opens the pickup folder properties, does the change (the windows it opens get inner's
		// answers), and closes with OK, not restarting the pickup service.
		static void PickupJob(ConsoleWindow console, Action<Form> change, Func<Dialogs, Dialogs> inner)
		{
			// inner extends the queue after the properties answer, so its answers follow that
			// dialog and the restart question's No is always answered last.
			using (Dialogs dialogs = inner(new Dialogs().Then("PickupFolderProp", prop =>
			{
				change(prop);
				Dialogs.Click(prop, "buttonOK");
			})).ThenMessage(DialogResult.No))		// restart the pickup service now?
			{
				console.RunMenu("P&roperties");
				// Seen lists every window met, to show which answer was left over.
				Assert.True(dialogs.Pending == 0, string.Join("; ", dialogs.Seen));
			}
		}

		// The email log (Audit, a node of a licensed edition) shows Log\Outlook*.log, one file
		// for each row given; its view is driven as the console's component drives it.
		EmailLog ShowEmailLog(params string[] rows)
		{
			// Old Outlook logs are deleted so the view shows only the rows given.
			string log = Path.Combine(fx.Root, "Log");
			Directory.CreateDirectory(log);
			foreach (string old in Directory.GetFiles(log, "Outlook*.log"))
				System.IO.File.Delete(old);
			// Each row becomes its own file: a header line and one tab-separated record whose
			// first field is that row; for example rows[1] goes to "Outlook 1.log" as mail1.doc.
			for (int i = 0; i < rows.Length; i++)
				System.IO.File.WriteAllText(Path.Combine(log, "Outlook " + i + ".log"), "Date Time\tVersion\tName\tCategory\tSource\tModule\tUser\tSpace\tType\tDescription\n"
					+ rows[i] + "\t4.2\tmail" + i + ".doc\tAdd\tsubject\tExtract\tuser\tSpace\tSuccess\tadded\n");
			EmailLog view = new EmailLog(fx.OpenConsole());
			view.Show();
			return view;
		}

		static string[] Names(EmailLog view)
		{
			// Sorted so the check does not depend on the view's row order.
			return ((ConsoleWindow)view.console).Rows.Select(r => r[0]).OrderBy(n => n).ToArray();
		}

		// Runs the Filter command (6): the given day only, or no range.
		static void FilterEmailLog(EmailLog view, DateTime? day)
		{
			using (Dialogs dialogs = new Dialogs().Then("Filteration", filter =>
			{
				// With chkDuration cleared no range applies; with a day, both pickers get it so
				// the range covers that single day.
				Dialogs.Field<CheckBox>(filter, "chkDuration").Checked = day != null;
				if (day != null)
					Dialogs.Field<DateTimePicker>(filter, "dateTimePickerFrom").Value = Dialogs.Field<DateTimePicker>(filter, "dateTimePickerTo").Value = day.Value;
				Dialogs.Click(filter, "btnOk");
			}))
			{
				// Command runs synchronously; the timer answers the filter window from inside its
				// modal loop.
				view.Command(6, null, false);
				Assert.Equal(0, dialogs.Pending);
			}
		}

		// Answers a file dialog with the path, as typed into its name box.
		static Action<Form> Choose(string path)
		{
			return form =>
			{
				// The file dialog's form keeps the FileDialog in "owner"; typing into its name box
				// and pressing the open/save button picks the path.
				FileDialog owner = Dialogs.Field<FileDialog>(form, "owner");
				Dialogs.Field<ComboBox>(owner, "fileNameComboBox").Text = path;
				Dialogs.Click(owner, "openSaveButton");
			};
		}

		[Fact]
		public void FiltersTheEmailLogByDate()
		{
			// Two rows on different days, so filtering by the first one's day must leave only
			// mail0.doc.
			EmailLog view = ShowEmailLog("2024-03-01 10:00:00", "2024-05-01 10:00:00");
			try
			{
				FilterEmailLog(view, new DateTime(2024, 3, 1));
				Assert.Equal(new[] { "mail0.doc" }, Names(view));
			}
			finally
			{
				// The range is removed even when the assertion fails.
				FilterEmailLog(view, null);
			}
		}

		[Fact]
		public void OpensTheEmailLogSavedBeforeClearing()
		{
			EmailLog view = ShowEmailLog("2024-03-01 10:00:00");
			ConsoleWindow console = (ConsoleWindow)view.console;
			// The first row is kept to compare with the row read back from the saved file.
			string[] shown = console.Rows[0];
			string saved = NewFile("saved.txt", "");
			// Only the unique path is kept: the file must not exist when the log is saved there.
			System.IO.File.Delete(saved);
			// Yes answers the question whether to save first, then the file dialog picks the path.
			using (Dialogs dialogs = new Dialogs().ThenMessage(DialogResult.Yes).Then("DialogForm", Choose(saved)))
			{
				view.Command(8, null, false);		// Clear, saving the log first
				Assert.Equal(0, dialogs.Pending);
			}
			Assert.Empty(console.Rows);
			using (Dialogs dialogs = new Dialogs().Then("DialogForm", Choose(saved)))
			{
				view.Command(7, null, false);		// Open
				Assert.True(dialogs.Pending == 0 && console.Rows.Count == 1, string.Join("; ", dialogs.Seen));
			}
			// The reopened row must equal the one shown before clearing, field by field.
			Assert.Equal(shown, console.Rows[0]);
		}

		[Fact]
		public void SavesTheWholeEmailLogBeforeClearingAFilteredOne()
		{
			EmailLog view = ShowEmailLog("2024-03-01 10:00:00", "2024-05-01 10:00:00");
			string saved = NewFile("saved.txt", "");
			System.IO.File.Delete(saved);
			try
			{
				FilterEmailLog(view, new DateTime(2024, 3, 1));
				using (Dialogs dialogs = new Dialogs().ThenMessage(DialogResult.Yes).Then("DialogForm", Choose(saved)))
				{
					view.Command(8, null, false);		// Clear, saving the log first
					Assert.Equal(0, dialogs.Pending);
				}
			}
			finally
			{
				FilterEmailLog(view, null);
			}
			// Clearing deletes the Outlook log files themselves.
			Assert.Empty(Directory.GetFiles(Path.Combine(fx.Root, "Log"), "Outlook*.log"));
			// The saved file's first line is skipped as a header; both names must be in it
			// although the view showed only mail0.doc.
			Assert.Equal(new[] { "mail0.doc", "mail1.doc" }, System.IO.File.ReadLines(saved).Skip(1).Select(l => l.Split('\t')[0]).OrderBy(n => n).ToArray());
		}
	}
}
