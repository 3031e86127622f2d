/*
 * Builds a wizard step where the user picks one of the wizard's available peers or types the name
 * of another space. Each forward entry refills the list with one row per peer, each tagged with
 * its Actor, plus a bold final row with a null Tag that stands for "another space". Selecting that
 * row shows the text box, and Next is enabled only while it holds non-blank text. On validation
 * the wizard receives either SelectedPeer or AnotherSpace, with the other set to null.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32;
using User = LansaRel.Win32.User;
using Shell = LansaRel.Win32.Shell;
using LansaRel.Util;
using LansaRel.Rdf;
using LansaRel.Events;

namespace LansaRel.Explorer.SpaceWizard
{
    /// <summary>
    /// Choose an available space or enter another one
    /// </summary>
    public class Step2_2 : BaseStep
	{
		#region Controls
		private Label labelDescription;
		private Label labelAnotherSpace;
		private ColumnHeader chName;
		private ColumnHeader chVersion;
		private ColumnHeader chDesc;
		private TextBox textBoxAnotherSpace;
		private ListView listViewServers;
		private Label labelSpaces;
		private System.ComponentModel.Container components = null;
		#endregion
	
        public Step2_2() 
        {
            InitializeComponent();

            // Localize
            StepTitle = RC.SpaceWizard.Step2_2.Title;
            labelDescription.Text = RC.SpaceWizard.Step2_2.Description;
            chName.Text = RC.Labels.Name;
            chDesc.Text = RC.Labels.Description;
            chVersion.Text = RC.SpaceWizard.Step2_2.Version;
            labelSpaces.Text = RC.SpaceWizard.Step2_2.Spaces;
            labelAnotherSpace.Text = RC.SpaceWizard.Step2_2.AnotherSpace;
            textBoxAnotherSpace.MaxLength = 255;

            // Small image list
            User.API.SendMessage(listViewServers.Handle, LansaRel.Win32.User.Declarations.Message.LVM_SETIMAGELIST, 1, Global.himlSmall.ToInt32());
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code generée par le Concepteur de composants
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxAnotherSpace = new System.Windows.Forms.TextBox();
			this.labelAnotherSpace = new System.Windows.Forms.Label();
			this.labelSpaces = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.listViewServers = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			this.chDesc = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// textBoxAnotherSpace
			// 
			this.textBoxAnotherSpace.AcceptsReturn = true;
			this.textBoxAnotherSpace.Location = new System.Drawing.Point(24, 236);
			this.textBoxAnotherSpace.Name = "textBoxAnotherSpace";
			this.textBoxAnotherSpace.Size = new System.Drawing.Size(408, 20);
			this.textBoxAnotherSpace.TabIndex = 4;
			this.textBoxAnotherSpace.Text = "";
			this.textBoxAnotherSpace.TextChanged += new System.EventHandler(this.textBoxAnotherSpace_TextChanged);
			// 
			// labelAnotherSpace
			// 
			this.labelAnotherSpace.Location = new System.Drawing.Point(24, 220);
			this.labelAnotherSpace.Name = "labelAnotherSpace";
			this.labelAnotherSpace.Size = new System.Drawing.Size(120, 16);
			this.labelAnotherSpace.TabIndex = 3;
			this.labelAnotherSpace.Text = "labelAnotherSpace";
			// 
			// labelSpaces
			// 
			this.labelSpaces.Location = new System.Drawing.Point(24, 56);
			this.labelSpaces.Name = "labelSpaces";
			this.labelSpaces.Size = new System.Drawing.Size(120, 16);
			this.labelSpaces.TabIndex = 1;
			this.labelSpaces.Text = "labelSpaces";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(448, 40);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
			// 
			// listViewServers
			// 
			this.listViewServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.chName,
																							   this.chVersion,
																							   this.chDesc});
			this.listViewServers.HideSelection = false;
			this.listViewServers.Location = new System.Drawing.Point(24, 72);
			this.listViewServers.MultiSelect = false;
			this.listViewServers.Name = "listViewServers";
			this.listViewServers.Size = new System.Drawing.Size(430, 144);
			this.listViewServers.TabIndex = 2;
			this.listViewServers.View = System.Windows.Forms.View.Details;
			this.listViewServers.SelectedIndexChanged += new System.EventHandler(this.listViewServers_SelectedIndexChanged);
			// 
			// chName
			// 
			this.chName.Width = 220;
			// 
			// chDesc
			// 
			this.chDesc.Width = 140;
			// 
			// Step2_2
			// 
			this.Controls.Add(this.listViewServers);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.textBoxAnotherSpace);
			this.Controls.Add(this.labelAnotherSpace);
			this.Controls.Add(this.labelSpaces);
			this.Name = "Step2_2";
			this.NextStep = "Step3_2";
			this.PreviousStep = "Step1_2";
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step2_2_ValidateStep);
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step2_2_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.labelSpaces, 0);
			this.Controls.SetChildIndex(this.labelAnotherSpace, 0);
			this.Controls.SetChildIndex(this.textBoxAnotherSpace, 0);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.listViewServers, 0);
			this.ResumeLayout(false);

		}
		#endregion

        #region Step validate
        private void Step2_2_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            // Refills only when arriving with the Forward direction, so coming back from a later
            // step keeps the user's earlier selection and text.
            if (e.Direction == BaseWizard.StepDirection.Forward)
            {
                // List available spaces
                listViewServers.Items.Clear();

                // Get an icon
                Shell.SHFILEINFO sfi = new Shell.SHFILEINFO();
                // SHGFI_USEFILEATTRIBUTES lets the shell resolve the icon from the name and
                // FILE_ATTRIBUTE_NORMAL without touching the disk; only sfi.iIcon is read
                // afterwards.
                Shell.API.SHGetFileInfo(Global.FolderExt[5], 
                    Shell.Declarations.FileAttribute.FILE_ATTRIBUTE_NORMAL, ref sfi,
                    System.Runtime.InteropServices.Marshal.SizeOf(sfi), Shell.Declarations.SHGFI.SHGFI_SYSICONINDEX | Shell.Declarations.SHGFI.SHGFI_USEFILEATTRIBUTES);

                // each peers
                foreach (Actor peer in ((Wizard)Wizard).AvailablePeers)
                {
                    // The Tag carries the Actor itself, which Step2_2_ValidateStep later hands to
                    // the wizard; a non-null Tag is what marks a row as a real peer.
                    listViewServers.Items.Add(new ListViewItem(new string[] { peer.Name, peer.Version, peer.Description }, sfi.iIcon)).Tag = peer;
                }

                // From another space ?
                {
                    // This row has no Tag, and both the validation and the selection handler treat
                    // a null Tag as the "another space" choice.
                    ListViewItem item = listViewServers.Items.Add(RC.SpaceWizard.Step2_2.ChooseAnotherSpace, sfi.iIcon);
                    item.Font = new Font(item.Font, FontStyle.Bold);

                    // Default
                    listViewServers.Items[0].Selected = true;

                    // Specified
                    if (((Wizard)Wizard).proposedPeer != null)
                    {
                        // MultiSelect is false, so a later Selected = true moves the single
                        // selection. The extra row stays selected unless some row's Name text
                        // equals the proposed value ignoring case, e.g. a proposed "docs" matches
                        // a peer named "Docs".
                        item.Selected = true;
                        textBoxAnotherSpace.Text = ((Wizard)Wizard).proposedPeer;

                        foreach (ListViewItem o in listViewServers.Items)
                        {
                            if (String.Compare(o.Text, ((Wizard)Wizard).proposedPeer, true) == 0)
                            {
                                o.Selected = true;
                                break;
                            }
                        }

                        ((Wizard)Wizard).proposedPeer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Validate.
        /// </summary>
		private void Step2_2_ValidateStep(object sender, CancelEventArgs e)
		{
			// Trims the text, asks EPeers.ValidateSpace to accept it, and cancels the step with
			// focus on the box when it refuses. It then stores exactly one of SelectedPeer or
			// AnotherSpace and sets the other to null.
			if (listViewServers.SelectedItems[0].Tag == null)
			{
                // Check
                if (EPeers.ValidateSpace(textBoxAnotherSpace.Text.Trim()) == false)
				{
                    textBoxAnotherSpace.Focus();
                    e.Cancel = true;
                    return;
				}
				((Wizard)Wizard).SelectedPeer = null;
                ((Wizard)Wizard).AnotherSpace = textBoxAnotherSpace.Text.Trim();
			}
			else
			{
                ((Wizard)Wizard).SelectedPeer = (Actor)listViewServers.SelectedItems[0].Tag;
                ((Wizard)Wizard).AnotherSpace = null;
            }
        }
        #endregion
        #region Controls
		private void listViewServers_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (listViewServers.SelectedItems.Count > 0)
            {
                // The chained assignment shows the label and text box only for the null-Tag row.
                // For that row, Next depends on non-blank text; for a peer row, Next is always
                // enabled.
                Wizard.NextEnabled = (labelAnotherSpace.Visible = textBoxAnotherSpace.Visible = (listViewServers.SelectedItems[0].Tag == null)) ? (textBoxAnotherSpace.Text.Trim().Length != 0) : true;
            }
            else
            {
                // With no selection, the text box is hidden and Next is disabled.
                Wizard.NextEnabled = labelAnotherSpace.Visible = textBoxAnotherSpace.Visible = false;
            }
        }

		private void textBoxAnotherSpace_TextChanged(object sender, EventArgs e)
		{
            // Whitespace-only text such as "   " trims to empty and keeps Next disabled.
            Wizard.NextEnabled = textBoxAnotherSpace.Text.Trim() != "";
		}
        #endregion
	}
}
