/*
 * Tests single controls of the controls library, each hosted in a form the test creates, and
 * checks what a user would see after driving them. Protected handlers such as OnColumnClick and
 * OnKeyDown are reached through small subclasses, and inner controls are found by walking the
 * control tree. xUnit creates a new instance per test, so each test gets its own temp folder from
 * the constructor, deleted again by Dispose; the constructor also sets the install-root registry
 * value when it is missing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Controls.Outlook;
using LansaRel.Record;
using LansaRel.Record.Viewer;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Tests
{
    public class ControlsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "controls-" + Guid.NewGuid().ToString("N"));

        public ControlsTests()
        {
            Directory.CreateDirectory(dir);
            // The viewer finds its icons under the install root named in the registry (build/).
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\TORTEZA\LansaRel\InstallRoot"))
                if (key.GetValue("Path") == null)
                    key.SetValue("Path", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/")));
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Depth-first over Controls, returning the first match in child order, or null when none
        /// is found.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void RecordEditedInViewerSavesAndReloads()
        {
            string path = Path.Combine(dir, "r.fsrc"), doc = Path.Combine(dir, "a.txt");
            File.WriteAllText(doc, "hello");
            var record = new LansaRelRecord();
            // One file and one user-defined statement are saved and the record closed before the
            // view opens the same path.
            record.Files.Add(doc, "a.txt", true, "first");
            record.Metadata.Add("UserDefined", "Title", "Draft", Statement.eType.Text);
            record.Save(path);
            record.Close();

            using (var form = new Form())
            {
                var view = new LansaRelRecordView(path);
                form.Controls.Add(view);
                form.Show();
                Find<NavigationPane>(view).SelectedIndex = 3; // Classification
                Find<MetadataView>(view).StatementCollection["UserDefined", "Title"].Value = "Final";
                Assert.True(view.IsChanged);
                view.Save();
                view.Close(false);
            }

            var reloaded = new LansaRelRecord();
            reloaded.Load(path);
            // Loading from disk again proves the edit was saved and the file kept.
            Assert.Equal("Final", reloaded.Metadata["UserDefined", "Title"].Value);
            Assert.Single(reloaded.Files);
            reloaded.Close();
        }

        class ClickableList : SortedListView
        {
            /// <summary>
            /// Exposes the protected OnColumnClick so a test can sort without a real header click.
            /// </summary>
            public void ClickColumn(int column) { OnColumnClick(new ColumnClickEventArgs(column)); }
        }

        [Fact]
        public void SortedListSortsByClickedColumn()
        {
            using (var form = new Form())
            {
                var list = new ClickableList { View = View.Details };
                list.Columns.Add("Name");
                list.Columns.Add("Size");
                // Size is compared as a number: sizes 3, 20, 100 give c, b, a, whereas as strings
                // "100" < "20" < "3" would give a, b, c.
                list.SetColumnsFormat(new[] { SortedListViewFormatType.String, SortedListViewFormatType.Numeric });
                foreach (var row in new[] { new[] { "b", "20" }, new[] { "a", "100" }, new[] { "c", "3" } })
                    list.Items.Add(new ListViewItem(row));
                form.Controls.Add(list);
                form.Show();

                list.ClickColumn(1);
                Assert.Equal(new[] { "c", "b", "a" }, Names(list));
                // The reverse order by size, 100, 20, 3, is a, b, c.
                list.ClickColumn(1); // the same column again sorts the other way
                Assert.Equal(new[] { "a", "b", "c" }, Names(list));
                list.ClickColumn(0);
                Assert.Equal(new[] { "a", "b", "c" }, Names(list));
            }
        }

        static string[] Names(ListView list)
        {
            var names = new string[list.Items.Count];
            for (int i = 0; i < names.Length; i++) names[i] = list.Items[i].Text;
            return names;
        }

        class KeyedPropertyList : PropertyListView
        {
            /// <summary>
            /// Exposes the protected OnKeyDown; F2 on the selected item opens the editor.
            /// </summary>
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        }

        /// <summary>
        /// Xlib calls, so this test needs an X11 display.
        /// </summary>
        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] static extern int XTranslateCoordinates(IntPtr display, IntPtr from, IntPtr to, int x, int y, out int toX, out int toY, out IntPtr child);

        [Fact]
        public void PropertyEditorIsTopmostOverTheValue()
        {
            using (var form = new Form { Size = new Size(400, 300) })
            {
                var list = new KeyedPropertyList { Dock = DockStyle.Fill };
                form.Controls.Add(list);
                list.AddItem(new PropertyListView.Item("Title", "Draft"));
                form.Show();
                list.Items[0].Selected = true;
                list.Key(Keys.F2);
                Application.DoEvents();

                // The editor is taken as the list's first child control.
                Control editor = list.Controls[0];
                Assert.True(editor.Visible && editor.Focused);
                // The X window that is drawn and clicked at the value's centre: the deepest mapped one there.
                Rectangle value = list.Items[0].SubItems[1].Bounds;
                IntPtr display = XOpenDisplay(IntPtr.Zero), window = list.Handle, child;
                int x, y;
                // A nonzero result with a child window means the point lies inside that child, so
                // the loop descends from the list to the deepest window at the value's centre.
                while (XTranslateCoordinates(display, list.Handle, window, value.X + value.Width / 2, value.Y + value.Height / 2, out x, out y, out child) != 0 && child != IntPtr.Zero)
                    window = child;
                XCloseDisplay(display);
                // Equal only when the editor's own window is on top at that point.
                Assert.Equal(editor.Handle, window);
            }
        }

        class TestWizard : BaseWizard
        {
            public TestWizard()
            {
                // Steps are only registered when LoadSteps fires; FirstStepName picks the one
                // shown first.
                FirstStepName = "One";
                LoadSteps += delegate
                {
                    AddStep("One", new BaseStep { StepTitle = "one", NextStep = "Two" });
                    AddStep("Two", new BaseStep { StepTitle = "two", PreviousStep = "One", NextStep = BaseStep.FinishStep });
                };
            }
        }

        [Fact]
        public void WizardMovesNextAndBackBetweenSteps()
        {
            using (var wizard = new TestWizard())
            {
                wizard.Show();
                Assert.Equal("one", wizard.Title);
                Assert.False(wizard.BackEnabled);

                // Starts as Back so the Forward check proves the handler really ran.
                BaseWizard.StepDirection shown = BaseWizard.StepDirection.Back;
                wizard.GetStep("Two").ShowStep += (s, e) => shown = e.Direction;
                wizard.next.PerformClick();
                Assert.Equal("two", wizard.Title);
                Assert.Equal(BaseWizard.StepDirection.Forward, shown);
                Assert.True(wizard.BackEnabled);

                wizard.GetStep("One").ShowStep += (s, e) => shown = e.Direction;
                wizard.MoveBack();
                Assert.Equal("one", wizard.Title);
                Assert.Equal(BaseWizard.StepDirection.Back, shown);
                // Set before the using block ends so closing the wizard is allowed.
                wizard.AllowClose = AllowClose.AlwaysAllow;
            }
        }

        [Fact]
        public void PickedSelfGetsThePrincipalSelfSid()
        {
            // A well-known principal comes back from the picker by name only, without a SID path.
            Assert.Equal("S-1-5-10", DirectoryObjectPicker.WellKnownSID.GetWellKnownSID("Self"));
        }

        [Fact]
        public void CancelledPickerReturnsCancelAndNoAccounts()
        {
            var picker = new DirectoryObjectPicker { MultiSelect = false };
            bool cancel = false;
            EventHandler answer = (s, e) =>
            {
                // Runs on each idle pass; the first modal form found gets its first list entry
                // selected and is closed with OK or Cancel according to cancel.
                foreach (Form dialog in Application.OpenForms)
                    if (dialog.Modal)
                    {
                        Find<ListView>(dialog).Items[0].Selected = true;
                        dialog.DialogResult = cancel ? DialogResult.Cancel : DialogResult.OK;
                        return;
                    }
            };
            Application.Idle += answer;
            try
            {
                Assert.Equal(DialogResult.OK, picker.ShowDialog(IntPtr.Zero));
                Assert.Single(picker.SelectedObjects);
                cancel = true;
                Assert.Equal(DialogResult.Cancel, picker.ShowDialog(IntPtr.Zero));
                // Cancelling must also leave no selected objects from the earlier OK.
                Assert.Empty(picker.SelectedObjects);
            }
            finally { Application.Idle -= answer; }
        }

        [Fact]
        public void RowsLeftOutOfASmallerDisabledMaskCanBeCheckedAgain()
        {
            using (var list = new CheckedListBoxPNEx())
            {
                list.AddItem("Read", 1);
                list.AddItem("Write", 2);
                list.PosDisabled = 3; // one entry inherits both rights
                list.PosDisabled = 1; // the next inherits Read only
                // After narrowing the mask to value 1 alone, the check box reached here by
                // position and name must be enabled again.
                Assert.True(list.Controls[0].Controls[1].Controls["CheckBox1"].Enabled);
            }
        }
    }
}
