/*
 * Wizard page where the user picks a document storage folder and a catalog index folder for the
 * new space. On forward entry, both boxes are prefilled with defaults under Environment.Path.Root,
 * built from the space name stored by the previous page. Next is enabled only while both boxes
 * hold non-blank text. Validation normalises each path, prepares the storage folder, refuses a
 * network catalog path and then prepares the catalog folder. Only when all of these succeed are
 * the folders and any credentials gathered along the way copied onto the Wizard.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using Environment = LansaRel.Core.Environment;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Summary description for Step2.
	/// </summary>
    public class Step2 : LansaRel.Controls.BaseStep
    {
        private Label labelDescription;
        private Label labelStoragFolder;
        private TextBox textBoxStorageFolder;
        private Button buttonBrowse1;
        private Label labelCatalogFolder;
        private TextBox textBoxCatalogFolder;
        private Button buttonBrowse2;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        public Step2()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // TITLES
            StepTitle = RC.SpaceWizard.Step2.Title;
            labelDescription.Text = RC.SpaceWizard.Step2.Description;
            labelStoragFolder.Text = RC.SpaceWizard.Step2.StorageFolder;
            buttonBrowse1.Text = RC.SpaceWizard.Step2.Browse1;
            labelCatalogFolder.Text = RC.SpaceWizard.Step2.CatalogFolder;
            buttonBrowse2.Text = RC.SpaceWizard.Step2.Browse2;
        }

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxStorageFolder = new System.Windows.Forms.TextBox();
            this.labelStoragFolder = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonBrowse1 = new System.Windows.Forms.Button();
            this.buttonBrowse2 = new System.Windows.Forms.Button();
            this.textBoxCatalogFolder = new System.Windows.Forms.TextBox();
            this.labelCatalogFolder = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            // 
            // textBoxStorageFolder
            // 
            this.textBoxStorageFolder.Location = new System.Drawing.Point(24, 104);
            this.textBoxStorageFolder.Name = "textBoxStorageFolder";
            this.textBoxStorageFolder.Size = new System.Drawing.Size(344, 20);
            this.textBoxStorageFolder.TabIndex = 2;
            this.textBoxStorageFolder.Text = "";
            this.textBoxStorageFolder.TextChanged += new System.EventHandler(this.textBoxs_TextChanged);
            // 
            // labelStoragFolder
            // 
            this.labelStoragFolder.Location = new System.Drawing.Point(24, 80);
            this.labelStoragFolder.Name = "labelStoragFolder";
            this.labelStoragFolder.Size = new System.Drawing.Size(328, 16);
            this.labelStoragFolder.TabIndex = 1;
            this.labelStoragFolder.Text = "labelStoragFolder";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(24, 8);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(424, 56);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // buttonBrowse1
            // 
            this.buttonBrowse1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowse1.Location = new System.Drawing.Point(378, 104);
            this.buttonBrowse1.Name = "buttonBrowse1";
            this.buttonBrowse1.TabIndex = 3;
            this.buttonBrowse1.Text = "Browse";
            this.buttonBrowse1.Click += new System.EventHandler(this.buttonBrowse1_Click);
            // 
            // buttonBrowse2
            // 
            this.buttonBrowse2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowse2.Location = new System.Drawing.Point(378, 184);
            this.buttonBrowse2.Name = "buttonBrowse2";
            this.buttonBrowse2.TabIndex = 6;
            this.buttonBrowse2.Text = "Browse";
            this.buttonBrowse2.Click += new System.EventHandler(this.buttonBrowse2_Click);
            // 
            // textBoxCatalogFolder
            // 
            this.textBoxCatalogFolder.Location = new System.Drawing.Point(24, 184);
            this.textBoxCatalogFolder.Name = "textBoxCatalogFolder";
            this.textBoxCatalogFolder.Size = new System.Drawing.Size(344, 20);
            this.textBoxCatalogFolder.TabIndex = 5;
            this.textBoxCatalogFolder.Text = "";
            this.textBoxCatalogFolder.TextChanged += new System.EventHandler(this.textBoxs_TextChanged);
            // 
            // labelCatalogFolder
            // 
            this.labelCatalogFolder.Location = new System.Drawing.Point(24, 160);
            this.labelCatalogFolder.Name = "labelCatalogFolder";
            this.labelCatalogFolder.Size = new System.Drawing.Size(328, 16);
            this.labelCatalogFolder.TabIndex = 4;
            this.labelCatalogFolder.Text = "labelCatalogFolder";
            // 
            // Step2
            // 
            this.Controls.Add(this.buttonBrowse2);
            this.Controls.Add(this.textBoxCatalogFolder);
            this.Controls.Add(this.labelCatalogFolder);
            this.Controls.Add(this.buttonBrowse1);
            this.Controls.Add(this.textBoxStorageFolder);
            this.Controls.Add(this.labelStoragFolder);
            this.Controls.Add(this.labelDescription);
            this.Name = "Step2";
            this.NextStep = "Step3";
            this.PreviousStep = "Step1";
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step2_ValidateStep);
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step2_ShowStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelStoragFolder, 0);
            this.Controls.SetChildIndex(this.textBoxStorageFolder, 0);
            this.Controls.SetChildIndex(this.buttonBrowse1, 0);
            this.Controls.SetChildIndex(this.labelCatalogFolder, 0);
            this.Controls.SetChildIndex(this.textBoxCatalogFolder, 0);
            this.Controls.SetChildIndex(this.buttonBrowse2, 0);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Both text boxes share this handler; whitespace-only input counts as empty.
        /// </summary>
        private void textBoxs_TextChanged(object sender, System.EventArgs e)
        {
            Wizard.NextEnabled = textBoxStorageFolder.Text.Trim() != "" 
                && textBoxCatalogFolder.Text.Trim() != "";
        }

        private void buttonBrowse1_Click(object sender, System.EventArgs e)
        {
            SHBrowseForFolderEx folderDialog = new SHBrowseForFolderEx();
            // The text box changes only when the folder dialog reports a selection, so a cancelled
            // dialog leaves the current path intact.
            if (folderDialog.Show(Handle, RC.SpaceWizard.Step2.SelectStorageFolder))
            {
                textBoxStorageFolder.Text = folderDialog.SelectedPath;
            }
        }

        private void buttonBrowse2_Click(object sender, System.EventArgs e)
        {
            SHBrowseForFolderEx folderDialog = new SHBrowseForFolderEx();
            if (folderDialog.Show(Handle, RC.SpaceWizard.Step2.SelectCatalogFolder))
            {
                textBoxCatalogFolder.Text = folderDialog.SelectedPath;
            }
        }

        private void Step2_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The defaults are rebuilt here exactly as Step2_ShowStep builds them; for
                // example, space name Sales gives Root + Document Storage.Sales\. Each chosen
                // folder is then compared with its default, ignoring case.
                string defaultFileStorageRoot = Environment.Path.Root + "Document Storage." + ((Wizard)Wizard).SpaceName + "\\";
                string defaultCatalogRoot = Environment.Path.Root + "CatalogIndex." + ((Wizard)Wizard).SpaceName + "\\";
                // Trailing backslashes collapse to exactly one, so D:\Docs\\ and D:\Docs both
                // become D:\Docs\, which matches the trailing backslash of the defaults in the
                // comparison.
                string storageFolder = textBoxStorageFolder.Text.Trim().TrimEnd('\\') + '\\';
                string catalogFolder = textBoxCatalogFolder.Text.Trim().TrimEnd('\\') + '\\';
                // username and password start as null and are passed by ref to both PrepareFolder
                // calls. Values set while preparing the storage folder are therefore carried into
                // the catalog call and then saved.
                string username = null;
                string password = null;
                // Check Folders
                if (!FileStoragePage.PrepareFolder(storageFolder, ref username, ref password,
                    string.Compare(defaultFileStorageRoot, storageFolder, true) != 0))
                {
                    textBoxStorageFolder.Focus();
                    e.Cancel = true;
                    return;
                }
                // Check Catalog folder
                if (API.PathIsNetworkPath(catalogFolder))
                {
                    // A catalog folder on a network path is refused before PrepareFolder is tried,
                    // and the page stays open with focus on that box.
                    MessageBox.Show(RC.SpaceWizard.Step2.InvalidCatalogFolder, RC.MainLayout.LansaRel,
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxCatalogFolder.Focus();
                    e.Cancel = true;
                    return;
                }
                if (!FileStoragePage.PrepareFolder(catalogFolder, ref username, ref password,
                    string.Compare(defaultCatalogRoot, catalogFolder, true) != 0))
                {
                    textBoxCatalogFolder.Focus();
                    e.Cancel = true;
                    return;
                }
                // Save Values
                ((Wizard)Wizard).FileStorageFolder = storageFolder;
                ((Wizard)Wizard).CatalogFolder = catalogFolder;
                ((Wizard)Wizard).Username = username;
                ((Wizard)Wizard).Password = password;
            }
            catch (Exception exc)
            {
                // Any exception from building paths or preparing folders is shown and cancels the
                // step, so the Wizard keeps its previous folder values.
                MessageBox.Show(exc.Message, RC.SpaceWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        private void Step2_ShowStep(object sender, ShowStepEventArgs e)
        {
            // Only forward navigation resets the boxes, so coming back from a later page keeps the
            // user's edits. Assigning a different Text raises TextChanged, which refreshes the
            // Next button.
            if (e.Direction == BaseWizard.StepDirection.Forward)
            {
                textBoxStorageFolder.Text = Environment.Path.Root + "Document Storage." + ((Wizard)Wizard).SpaceName + "\\";
                textBoxCatalogFolder.Text = Environment.Path.Root + "CatalogIndex." + ((Wizard)Wizard).SpaceName + "\\";
            }
        }
    }
}
