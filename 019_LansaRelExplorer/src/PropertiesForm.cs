/*
 * Builds a tabbed properties dialog for one or more shell items passed as PIDLs, all of which must
 * come from the same peer. The constructor reads the first item's data, resolves the peer and adds
 * tab pages according to whether the selection is folders or documents, the edition's features,
 * the user's permissions and the peer's privileges. Each page is a control implementing
 * IPropertyPage. FillData runs on first activation and on every tab change, and OK or Apply calls
 * Apply on the pages in a fixed order and then selects the failing tab if any. Documents are
 * loaded lazily into a shared cache, progress drives a shared progress bar, and the last selected
 * tab is kept per user in the registry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32;
using LansaRel.Util;
using LansaRel.Events;
using LansaRel.Rdf;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
    public class PropertiesForm : System.Windows.Forms.Form
    {
        #region designer component

        #region designer variables

        private System.Windows.Forms.TabControl tabControlProperties;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TabPage tabPageHistory;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TabPage tabPageSecurity;
        private System.Windows.Forms.TabPage tabPageAudit;
        private System.Windows.Forms.TabPage tabPageLansaRel;
        private System.Windows.Forms.TabPage tabPageGenerals;
        private System.Windows.Forms.TabPage tabPageFolderGeneral;
        private System.Windows.Forms.TabPage tabPageIntrayOptions;
        private System.Windows.Forms.TabPage tabPageVersions;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.TabPage tabPageDocType;
        private System.Windows.Forms.TabPage tabPageHints;
        private System.Windows.Forms.TabPage tabPageFileStorage;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tabPagePublish;
        private System.Windows.Forms.ProgressBar progressBar;

        #endregion designer variables

        /// <summary>
        /// Basic constructor which designs the appearance of the control.
        /// </summary>
        public PropertiesForm(ShellFolder sfFolder, FolderInfo fInfo, IntPtr[] pidls)
        {
            // These public fields are read by the page controls, so they must be set before any
            // page is constructed below.
            this.pidls = pidls;
            this.fInfo = fInfo;
            this.sfFolder = sfFolder;

            InitializeComponent();

            // The document cache must exist before Document0 or HasPermission are used further
            // down the constructor.
            documents = new ArrayList();

            // The first item sets the title, the peer and the branch taken below; with an empty
            // array pidls[0] throws IndexOutOfRangeException.
            data = PIDLManager.GetPIDLData(pidls[0]);
            // Under a workspace the peer comes from the item's own PeerIdx, otherwise from the
            // containing folder's info.
            ePeer = EPeers.GetPeer(FolderFlag.IsUnderWorkSpace(fInfo.RootFlag) ? data.PeerIdx : fInfo.PeerIdx);

            if (data.IsFolder)
            {
                // Carriage returns are stripped so a multi-line name still gives a one-line window
                // title.
                this.Text = PIDLManager.GetPIDLData(pidls[0]).Name.Replace("\r", "");
            }
            else
            {
                SHFILEINFO info = new SHFILEINFO();
                // For a document the title uses the display name the shell reports for the file
                // name, read back from szDisplayName.
                API.SHGetFileInfo(data.Name, 128, ref info, Marshal.SizeOf(info.GetType()), 0x000000200 | 0x000000010);
                this.Text = info.szDisplayName;
            }
            // For example "a.doc Properties" for one item, or "a.doc, ... Properties" when several
            // are selected.
            this.Text += (pidls.Length > 1 ? ", ... " : " ") + RC.PropertiesDialog.Properties;

            bool isfolder = false;
            Multiple = pidls.Length > 1;
            // Starts true only when there is at least one item, and any item that is neither a
            // real nor a virtual folder clears it.
            AllAreFolder = pidls.Length > 0;
            foreach (IntPtr pidl in pidls)
            {
                PIDLDATA thisdata = PIDLManager.GetPIDLData(pidl);
                if (thisdata.IsFolder) isfolder = true;
                // Folder & LessonFolder
                if (thisdata.FolderFlag != FolderFlag.RealFolder && thisdata.FolderFlag != FolderFlag.VirtualFolder)
                    AllAreFolder = false;

                // A mixed-peer selection throws here, before any tab is added, so the form is
                // never built.
                if (data.PeerIdx != thisdata.PeerIdx)
                    throw new Exception(RC.PropertiesDialog.DifferentSourcePeers);
            }

            // Folder-only pages are used for a single folder; a multiple selection that contains a
            // folder falls to the last branch.
            FolderProperty = isfolder && pidls.Length == 1;

            // The first branch covers folder-only selections, the second a single folder of
            // another kind, and the last documents or mixed selections.
            if (AllAreFolder)
            {
                if (Multiple)
                    AddTabPage(tabPageGenerals, new GeneralsPage(this));
                else
                    AddTabPage(tabPageFolderGeneral, new FolderGeneralPage(this));

                AddTabPage(tabPageLansaRel, new LansaRelPage(this));
            }
            else if (FolderProperty)
            {
                AddTabPage(tabPageFolderGeneral, new FolderGeneralPage(this));
                // Security, audit, document type, storage and hint pages exist only for folders in
                // a peer space; an intray folder gets only its options page.
                if (FolderFlag.IsPeerSpace(data.FolderFlag))
                {
                    if (Edition.Support(eFeature.Permissions))
                    {
                        // The Security page needs either permission. HasPermission checks
                        // Document0, which for a peer-space folder is document 0 of the peer.
                        if (HasPermission(ePermission.ChangePermissions) || HasPermission(ePermission.MakeOwner))
                        {
                            AddTabPage(tabPageSecurity, new SecurityPage(this));
                        }
                    }

                    if (Edition.Support(eFeature.Audits) && ePeer.HasPrivilage(ePrivilege.ChangeAuditPoint))
                    {
                        AddTabPage(tabPageAudit, new AuditPage(this));
                    }

                    // Document type and file storage pages are only offered for a local peer.
                    if (!ePeer.Peer.IsRemote)
                    {
                        AddTabPage(tabPageDocType, new DocumentTypePage(this));
                        AddTabPage(tabPageFileStorage, new FileStoragePage(this));
                    }

                    AddTabPage(tabPageHints, new HintPage(this));
                }
                else if (data.FolderFlag == FolderFlag.Intray)
                {
                    AddTabPage(tabPageIntrayOptions, new IntrayOptionsPage(this));
                }
            }
            else
            {
                // Loads and caches the first item's document, which the version check below reads.
                Document document = Document0;
                // A single document with DocSize -1024 turns the dialog into an insert-field form.
                // OK moves to Cancel's place, Cancel moves to Apply's place, Apply is hidden, and
                // only the LansaRel page is shown.
                if (data.DocSize == -1024)
                {
                    ActAsInsertFieldForm = true;
                    this.Text = RC.PropertiesDialog.InsertField;
                    buttonOk.Location = buttonCancel.Location;
                    buttonCancel.Location = buttonApply.Location;
                    buttonApply.Visible = false;
                    AddTabPage(tabPageLansaRel, new LansaRelPage(this));
                    // Returning here skips restoring the saved tab and never hooks
                    // SelectedIndexChanged, so only the first activation fills the page.
                    return;
                }
                else
                {
                    if (Multiple)
                    {
                        AddTabPage(tabPageGenerals, new GeneralsPage(this));
                    }
                    else
                    {
                        AddTabPage(tabPageGeneral, new GeneralPage(this));
                        if (ePeer.HasPrivilage(ePrivilege.ViewHistory))
                        {
                            AddTabPage(tabPageHistory, new HistoryPage(this));
                        }
                        // Versions are shown only for a document that is neither deleted nor
                        // expired.
                        if (document.Deleted == eDelete.NULL && document.Expired == false)
                        {
                            AddTabPage(tabPageVersions, new VersionsPage(this));
                        }
                    }

                    // isfolder can still be true here when several items mixing folders and
                    // documents are selected; then only the combined General page is shown.
                    if (!isfolder)
                    {
                        if (Edition.Support(eFeature.Permissions))
                        {
                            if (HasPermission(ePermission.ChangePermissions) || HasPermission(ePermission.MakeOwner))
                            {
                                AddTabPage(tabPageSecurity, new SecurityPage(this));
                            }
                        }

                        if (Edition.Support(eFeature.Audits) && ePeer.HasPrivilage(ePrivilege.ChangeAuditPoint))
                        {
                            AddTabPage(tabPageAudit, new AuditPage(this));
                        }

                        if (!Multiple && ePeer.Peer.Supports(LansaRel.Core.Peer.eNewFeature.Publish))
                            AddTabPage(tabPagePublish, new PublishPage(this));

                        // The LansaRel page is only added when the first document grants Write.
                        if (HasPermission(ePermission.Write))
                            AddTabPage(tabPageLansaRel, new LansaRelPage(this));
                    }
                }
            }

            // The saved tab is selected before the change handler is attached, so this does not
            // fill the page; the first fill happens on activation.
            tabControlProperties.SelectedIndex = SelectedTabIndex;
            tabControlProperties.SelectedIndexChanged += new System.EventHandler(this.tabControlProperties_SelectedIndexChanged);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is used to set the location, the size and other properties
        /// of the associated controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlProperties = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.tabPageGenerals = new System.Windows.Forms.TabPage();
            this.tabPageFolderGeneral = new System.Windows.Forms.TabPage();
            this.tabPageIntrayOptions = new System.Windows.Forms.TabPage();
            this.tabPageAudit = new System.Windows.Forms.TabPage();
            this.tabPageLansaRel = new System.Windows.Forms.TabPage();
            this.tabPageHistory = new System.Windows.Forms.TabPage();
            this.tabPageSecurity = new System.Windows.Forms.TabPage();
            this.tabPageVersions = new System.Windows.Forms.TabPage();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.tabPageDocType = new System.Windows.Forms.TabPage();
            this.tabPageHints = new System.Windows.Forms.TabPage();
            this.tabPageFileStorage = new System.Windows.Forms.TabPage();
            this.tabPagePublish = new System.Windows.Forms.TabPage();
            this.tabControlProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlProperties
            // 
            this.tabControlProperties.Location = new System.Drawing.Point(4, 8);
            this.tabControlProperties.Name = "tabControlProperties";
            this.tabControlProperties.SelectedIndex = 0;
            this.tabControlProperties.Size = new System.Drawing.Size(352, 375);
            this.tabControlProperties.TabIndex = 0;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Size = new System.Drawing.Size(344, 349);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            // 
            // tabPageGenerals
            // 
            this.tabPageGenerals.Location = new System.Drawing.Point(4, 22);
            this.tabPageGenerals.Name = "tabPageGenerals";
            this.tabPageGenerals.Size = new System.Drawing.Size(344, 349);
            this.tabPageGenerals.TabIndex = 8;
            this.tabPageGenerals.Text = "General";
            // 
            // tabPageFolderGeneral
            // 
            this.tabPageFolderGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageFolderGeneral.Name = "tabPageFolderGeneral";
            this.tabPageFolderGeneral.Size = new System.Drawing.Size(344, 349);
            this.tabPageFolderGeneral.TabIndex = 9;
            this.tabPageFolderGeneral.Text = "General";
            // 
            // tabPageIntrayOptions
            // 
            this.tabPageIntrayOptions.Location = new System.Drawing.Point(4, 22);
            this.tabPageIntrayOptions.Name = "tabPageIntrayOptions";
            this.tabPageIntrayOptions.Size = new System.Drawing.Size(344, 349);
            this.tabPageIntrayOptions.TabIndex = 10;
            this.tabPageIntrayOptions.Text = "Options";
            // 
            // tabPageAudit
            // 
            this.tabPageAudit.Location = new System.Drawing.Point(4, 22);
            this.tabPageAudit.Name = "tabPageAudit";
            this.tabPageAudit.Size = new System.Drawing.Size(344, 349);
            this.tabPageAudit.TabIndex = 6;
            this.tabPageAudit.Text = "Audit";
            // 
            // tabPageLansaRel
            // 
            this.tabPageLansaRel.Location = new System.Drawing.Point(4, 22);
            this.tabPageLansaRel.Name = "tabPageLansaRel";
            this.tabPageLansaRel.Size = new System.Drawing.Size(344, 349);
            this.tabPageLansaRel.TabIndex = 5;
            this.tabPageLansaRel.Text = "LansaRel";
            // 
            // tabPageHistory
            // 
            this.tabPageHistory.Location = new System.Drawing.Point(4, 22);
            this.tabPageHistory.Name = "tabPageHistory";
            this.tabPageHistory.Size = new System.Drawing.Size(344, 349);
            this.tabPageHistory.TabIndex = 4;
            this.tabPageHistory.Text = "History";
            // 
            // tabPageSecurity
            // 
            this.tabPageSecurity.Location = new System.Drawing.Point(4, 22);
            this.tabPageSecurity.Name = "tabPageSecurity";
            this.tabPageSecurity.Size = new System.Drawing.Size(344, 349);
            this.tabPageSecurity.TabIndex = 1;
            this.tabPageSecurity.Text = "Security";
            // 
            // tabPageVersions
            // 
            this.tabPageVersions.Location = new System.Drawing.Point(4, 22);
            this.tabPageVersions.Name = "tabPageVersions";
            this.tabPageVersions.Size = new System.Drawing.Size(344, 349);
            this.tabPageVersions.TabIndex = 0;
            this.tabPageVersions.Text = "Versions";
            // 
            // buttonOk
            // 
            this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOk.Location = new System.Drawing.Point(120, 389);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(200, 389);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonApply
            // 
            this.buttonApply.AccessibleRole = System.Windows.Forms.AccessibleRole.Equation;
            this.buttonApply.Enabled = false;
            this.buttonApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonApply.Location = new System.Drawing.Point(280, 389);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "&Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(6, 392);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(100, 16);
            this.progressBar.TabIndex = 4;
            this.progressBar.Visible = false;
            // 
            // tabPageDocType
            // 
            this.tabPageDocType.Location = new System.Drawing.Point(4, 22);
            this.tabPageDocType.Name = "tabPageDocType";
            this.tabPageDocType.Size = new System.Drawing.Size(344, 349);
            this.tabPageDocType.TabIndex = 0;
            this.tabPageDocType.Text = "Doc Type";
            // 
            // tabPageHints
            // 
            this.tabPageHints.Location = new System.Drawing.Point(4, 22);
            this.tabPageHints.Name = "tabPageHints";
            this.tabPageHints.Size = new System.Drawing.Size(344, 349);
            this.tabPageHints.TabIndex = 1;
            this.tabPageHints.Text = "Hints";
            // 
            // tabPageFileStorage
            // 
            this.tabPageFileStorage.Location = new System.Drawing.Point(4, 22);
            this.tabPageFileStorage.Name = "tabPageFileStorage";
            this.tabPageFileStorage.Size = new System.Drawing.Size(344, 349);
            this.tabPageFileStorage.TabIndex = 2;
            this.tabPageFileStorage.Text = "FileStorage";
            // 
            // tabPagePublish
            // 
            this.tabPagePublish.Location = new System.Drawing.Point(4, 22);
            this.tabPagePublish.Name = "tabPagePublish";
            this.tabPagePublish.Size = new System.Drawing.Size(344, 349);
            this.tabPagePublish.TabIndex = 3;
            this.tabPagePublish.Text = "Publish";
            // 
            // PropertiesForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(362, 418);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tabControlProperties);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesForm";
            this.ShowInTaskbar = false;
            this.Text = "Properties";
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.Activated += new System.EventHandler(this.PropertiesForm_Activated);
            this.tabControlProperties.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion designer component

        /// <summary>
        /// Replaces the designer's fixed captions with localized strings, and keeps Apply disabled
        /// until a page reports a change.
        /// </summary>
        private void PropertiesForm_Load(object sender, System.EventArgs e)
        {

            tabPageGeneral.Text = RC.PropertiesDialog.General;
            tabPageGenerals.Text = RC.PropertiesDialog.General;
            tabPageFolderGeneral.Text = RC.PropertiesDialog.General;
            tabPageIntrayOptions.Text = RC.PropertiesDialog.Options;
            tabPageHistory.Text = RC.PropertiesDialog.History;
            tabPageVersions.Text = RC.PropertiesDialog.VersionsTitle;
            tabPageSecurity.Text = RC.PropertiesDialog.Security;
            tabPageAudit.Text = RC.PropertiesDialog.Audit;
            tabPagePublish.Text = RC.PropertiesDialog.Publish;
            tabPageLansaRel.Text = RC.PropertiesDialog.LansaRel;
            tabPageDocType.Text = RC.DocTypeDialog.Title;
            tabPageHints.Text = RC.HintDialog.Title;
            tabPageFileStorage.Text = RC.FileStorageDialog.Title;

            buttonOk.Text = RC.Labels.OK;
            buttonCancel.Text = RC.Labels.Cancel;
            buttonApply.Text = RC.Labels.Apply;
            buttonApply.Enabled = false;
        }
        internal void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without applying; anything already saved with Apply stays saved.
            this.Close();
        }

        internal void buttonOk_Click(object sender, System.EventArgs e)
        {
            // The dialog stays open when any page fails, leaving the failing tab selected by
            // Apply.
            if (Apply())
                this.Close();
        }

        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // After a successful apply the button stays disabled until a page sets Changed again.
            if (Apply())
                buttonApply.Enabled = false;
        }

        public bool Changed
        {
            set
            {
                // ApplyDisabled overrides any change notification and keeps the button off.
                buttonApply.Enabled = ApplyDisabled ? false : value;
            }
        }

        public int progress
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                // The range is set and the bar shown only when resetting to 0 with more than 4
                // steps. For example, with counts 10 the bar runs 0..10 and hides when the value
                // reaches 10. With counts 3 it is never shown.
                if (value == 0 && counts > 4)
                {
                    progressBar.Minimum = 0;
                    progressBar.Maximum = counts;
                    progressBar.Visible = true;
                }
                progressBar.Value = value;
                if (value == counts)
                {
                    // Reaching the total hides the bar, and Apply sets this even after an
                    // exception.
                    progressBar.Visible = false;
                }
            }
        }

        /// <summary>
        /// Maps the tab name saved under the current user's registry key to the index of that tab
        /// in this dialog, or writes the current tab's name.
        /// </summary>
        private int SelectedTabIndex
        {
            get
            {
                // By default this opens the LansaRel tab when present, otherwise the first tab.
                int tabIndex = tabControlProperties.TabPages.Contains(tabPageLansaRel) ? tabControlProperties.TabPages.IndexOf(tabPageLansaRel) : 0;
                try
                {
                    Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TORTEZA\\LansaRel\\MRV", true);
                    if (registry != null)
                    {
                        // A missing value makes GetValue return null, so ToString throws; the
                        // empty catch then returns the default index.
                        string tabName = registry.GetValue("FilePropertyTab").ToString().ToLower();
                        if (tabName == tabPageSecurity.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageSecurity))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageSecurity);
                        }
                        else if (tabName == tabPageHistory.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageHistory))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageHistory);
                        }
                        else if (tabName == tabPageVersions.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageVersions))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageVersions);
                        }
                        else if (tabName == tabPageAudit.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageAudit))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageAudit);
                        }
                        else if (tabName == tabPageIntrayOptions.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageIntrayOptions))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageIntrayOptions);
                        }
                        else if (tabName == tabPageDocType.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageDocType))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageDocType);
                        }
                        else if (tabName == tabPageHints.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageHints))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageHints);
                        }
                        else if (tabName == tabPageFileStorage.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPageFileStorage))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPageFileStorage);
                        }
                        else if (tabName == tabPagePublish.Name.ToLower() && tabControlProperties.TabPages.Contains(tabPagePublish))
                        {
                            tabIndex = tabControlProperties.TabPages.IndexOf(tabPagePublish);
                        }
                        else if (tabName == tabPageGeneral.Name.ToLower() || tabName == tabPageGenerals.Name.ToLower() || tabName == tabPageFolderGeneral.Name.ToLower())
                        {
                            tabIndex = 0;
                        }
                        registry.Close();
                    }
                }
                catch
                {
                }
                return tabIndex;
            }
            // The assigned value is ignored; the setter always stores the Name of the tab that is
            // selected at that moment.
            set
            {
                try
                {
                    // CreateSubKey creates the key when missing, so the first apply also creates
                    // the setting.
                    Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TORTEZA\\LansaRel\\MRV");
                    registry.SetValue("FilePropertyTab", tabControlProperties.SelectedTab.Name);
                    registry.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Makes activation fill the first page only once, not every time the dialog regains focus.
        /// </summary>
        private bool firstActivation = true;
        private void tabControlProperties_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            FillPageData();
        }

        /// <summary>
        /// The page becomes Controls[0] of its tab, which FillPageData and ApplyTabPage cast to
        /// IPropertyPage. Tabs appear in the order they are added.
        /// </summary>
        private void AddTabPage(TabPage tabPage, Control page)
        {
            tabPage.Controls.Add(page);
            tabControlProperties.TabPages.Add(tabPage);
        }

        private void FillPageData()
        {
            try
            {
                // Restores the dialog's default OK and Cancel buttons each time a page is filled.
                AcceptButton = buttonOk;
                CancelButton = buttonCancel;
                // Get the tab page the user selected.
                TabPage tabPage = tabControlProperties.TabPages[tabControlProperties.SelectedIndex];
                ((IPropertyPage)tabPage.Controls[0]).FillData();
            }
            catch (Exception ex)
            {
                // Errors from a page's FillData are reported in a message box rather than thrown,
                // and focus goes back to the tab strip.
                MessageBox2.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                tabControlProperties.Focus();
            }
        }

        /// <summary>
        /// Set to -1 at the start of Apply; ApplyTabPage overwrites it for each failing tab, so the
        /// last failing one is selected.
        /// </summary>
        private int errorTabIndex;
        // return false if error occur
        private bool ApplyTabPage(TabPage tabPage)
        {
            bool retVal = true;
            // Tabs that were never added are skipped and count as success.
            if (tabControlProperties.TabPages.Contains(tabPage))
            {
                try
                {
                    retVal = ((IPropertyPage)tabPage.Controls[0]).Apply();
                    if (!retVal)
                        errorTabIndex = tabControlProperties.TabPages.IndexOf(tabPage);
                }
                catch
                {
                    // The tab is recorded before rethrowing so Apply can select it; the exception
                    // ends Apply's sequence and skips the remaining pages.
                    errorTabIndex = tabControlProperties.TabPages.IndexOf(tabPage);
                    throw;
                }
            }
            return retVal;
        }

        private bool Apply()
        {
            bool retVal = true;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                errorTabIndex = -1;
                // Saves the current tab to the registry, so the next dialog opens on it.
                SelectedTabIndex = tabControlProperties.SelectedIndex;

                int counts = 0;
                foreach (TabPage tabPage in tabControlProperties.TabPages)
                {
                    // Each page reports how many progress steps its Apply will take. For example,
                    // pages reporting 3 and 5 give 8, which is above 4, so the bar is shown.
                    counts += ((IPropertyPage)tabPage.Controls[0]).GetApplyProgressCount();
                }
                // The field must hold the total before progress is reset to 0, because the setter
                // reads it to size the bar.
                this.counts = counts;
                progress = 0;

                // Pages are applied in this fixed order. Some results are not folded into retVal,
                // but a false return still sets errorTabIndex, which makes Apply return false
                // below.
                ApplyTabPage(tabPageIntrayOptions);
                retVal = ApplyTabPage(tabPageSecurity);
                ApplyTabPage(tabPageAudit);
                ApplyTabPage(tabPageVersions);
                ApplyTabPage(tabPageLansaRel);
                retVal &= ApplyTabPage(tabPageDocType);
                ApplyTabPage(tabPageHints);
                ApplyTabPage(tabPageFileStorage);
                retVal &= ApplyTabPage(tabPageGeneral);
                retVal &= ApplyTabPage(tabPageGenerals);
                retVal &= ApplyTabPage(tabPageFolderGeneral);
            }
            catch (Exception ex)
            {
                retVal = false;
                ExceptionWrapper.Show(ex);
            }
            // Completes and hides the progress bar whether or not a page threw.
            this.progress = this.counts;
            Cursor.Current = Cursors.Default;
            if (errorTabIndex != -1)
            {
                // Switches to the tab that failed so the user sees its error.
                tabControlProperties.SelectedIndex = errorTabIndex;
                retVal = false;
            }
            return retVal;
        }

        private void PropertiesForm_Activated(object sender, System.EventArgs e)
        {
            if (firstActivation)
            {
                firstActivation = false;
                FillPageData();
            }
        }

        /// <summary>
        /// Keys.LButton | Keys.Back equals Keys.Tab, so these checks match Ctrl+Tab, which moves
        /// forward, and Ctrl+Shift+Tab, which moves back. Other keys return false so the caller
        /// keeps processing them.
        /// </summary>
        internal bool ProcessedCmdKey(Keys keyData)
        {
            bool retVal;
            if (keyData == (Keys.LButton | Keys.Back | Keys.Control))
                retVal = true;
            else if (keyData == (Keys.LButton | Keys.Back | Keys.Shift | Keys.Control))
                retVal = false;
            else
                return false;

            // handle Ctrl-Tab
            int count = tabControlProperties.TabPages.Count;
            if (retVal)
            {
                // Wraps around: with 3 tabs, moving forward from index 2 goes to 0 and moving back
                // from 0 goes to 2.
                if (tabControlProperties.SelectedIndex < count - 1)
                    tabControlProperties.SelectedIndex++;
                else
                    tabControlProperties.SelectedIndex = 0;
            }
            else
            {
                if (tabControlProperties.SelectedIndex > 0)
                    tabControlProperties.SelectedIndex--;
                else
                    tabControlProperties.SelectedIndex = count - 1;
            }

            return true;
        }

        #region property var nd methods

        /// <summary>
        /// State shared with the page controls; data holds the first item's PIDL data.
        /// </summary>
        public ShellFolder sfFolder;
        public IntPtr[] pidls;
        public FolderInfo fInfo;
        public EPeer ePeer;
        public PIDLDATA data;
        public bool Multiple;
        public bool AllAreFolder;
        public bool FolderProperty;
        public bool ActAsInsertFieldForm;
        public string InsertingField;
        public bool ApplyDisabled;
        /// <summary>
        /// Total progress steps used by the progress setter; set by Apply and by Documents.
        /// </summary>
        public int counts;
        /// <summary>
        /// Cache of loaded documents filled by Document0 and Documents, and created empty in the
        /// constructor.
        /// </summary>
        private ArrayList documents;

        /// <summary>
        /// For a folder item inside a peer space this returns the peer's document 0. Otherwise it
        /// resolves the item's real data and fetches the document by DocId.
        /// </summary>
        public Document GetDocument(IntPtr pidl)
        {
            PIDLDATA data = PIDLManager.GetPIDLData(pidl);
            if (data.IsFolder && FolderFlag.IsPeerSpace(this.data.FolderFlag))
            {
                return ePeer.Peer.Documents.Get(0);
            }
            if (EnumIDList.FillRealData(this.sfFolder.RootFlag, ref data))
            {
                // When FillRealData succeeds, the form's shared ePeer is replaced with the item's
                // peer, which affects later calls on this form.
                this.ePeer = EPeers.GetPeer(data.PeerIdx);
            }
            return ePeer.Peer.Documents.Get(data.DocId);
        }

        public Document Document0
        {
            get
            {
                // Fetches the first item's document once and reuses it afterwards.
                if (documents.Count == 0)
                {
                    documents.Add(GetDocument(pidls[0]));
                }
                return (Document)documents[0];
            }
        }

        public ArrayList Documents
        {
            get
            {
                // For folder selections the list holds the documents found inside the folders, not
                // the folders themselves.
                if (AllAreFolder)
                {
                    if (documents.Count == 0)
                    {
                        ArrayList bases = new ArrayList();
                        foreach (IntPtr pidl0 in pidls)
                        {
                            RDQL rdql = new RDQL(PIDLManager.GetPIDLData(pidl0).PeerIdx);
                            // Each folder gets its own query on its peer; GetFolderInfo adds that
                            // folder's conditions using the fully qualified PIDL.
                            rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, RDQLStm.Select);
                            IntPtr pidlSelected = PIDLManager.Concatinate(sfFolder.pidlFQ, pidl0);
                            FoldersInfo.GetFolderInfo(pidlSelected, rdql);
                            // The concatenated PIDL is only needed for GetFolderInfo and is
                            // deleted right after.
                            PIDLManager.Delete(pidlSelected);
                            RDF rdf = ePeer.Peer.Documents.Search(rdql.Query, "");
                            // The subjects of the search result are document ids, which are then
                            // loaded one by one with progress.
                            bases.AddRange(rdf.Subjects);
                        }
                        counts = bases.Count;
                        progress = 0;
                        foreach (int i in bases)
                        {
                            documents.Add(ePeer.Peer.Documents.Get(i));
                            progress++;
                        }
                        progress = counts;
                    }
                }
                else
                {
                    // Only documents not yet cached are loaded, so one already fetched by
                    // Document0 is not fetched again.
                    if (documents.Count < pidls.Length)
                    {
                        counts = pidls.Length;
                        progress = 0;
                        // Resetting to 0 first lets the bar appear, then it jumps to what is
                        // cached. For example, with 5 items and Document0 cached it starts at 1
                        // and loads 4 more.
                        progress = documents.Count;
                        for (int i = documents.Count; i < pidls.Length; i++)
                        {
                            documents.Add(GetDocument(pidls[i]));
                            progress++;
                        }
                        progress = counts;
                    }
                }
                return documents;
            }
        }

        /// <summary>
        /// Checks only the first selected document, even when several items are selected.
        /// </summary>
        public bool HasPermission(ePermission prms)
        {
            Document document = Document0;
            try
            {
                // Any exception from CheckPermission is taken to mean the permission is not
                // granted.
                Document0.CheckPermission(prms);
                return true;
            }
            catch
            {
            }
            return false;
        }

        #endregion property var and methods
    }
}
