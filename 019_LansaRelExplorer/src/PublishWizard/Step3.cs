/*
 * Collects the e-mail addresses that the publish list will be sent to. The combo box is seeded
 * once with Wizard.ExternalUsers. Add moves the typed or chosen address into the recipient list
 * after checking that it contains '@' and is not already listed, ignoring case. Remove moves an
 * address back into the combo box and drops it from PublishList.ExternalUsers. Validation appends
 * every listed address to PublishList.ExternalUsers. Next stays enabled only while the recipient
 * list has at least one entry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Core;

namespace LansaRel.Explorer.PublishWizard {
    public class Step3 : PublishBaseStep {

        private Label lblDescription;

        private ComboBox comboUsers;
        private Button btnAdd;
        private Button btnRemove;
        private Label lblExternalUsers;
        private ListView listViewUsers;

        /// <summary>
        /// InitializeComponent here does not assign this container, so it stays null and Dispose
        /// skips it.
        /// </summary>
        private Container components = null;
        private ColumnHeader columnHeader1;
        private Label lblListRecipient;

        /// <summary>
        /// Same rules as in the document step: the first selected index or -1, and -1 clears the
        /// selection.
        /// </summary>
        private int SelectedUserIndex {
            get {
                if (listViewUsers.SelectedIndices.Count > 0) {
                    return listViewUsers.SelectedIndices[0];
                } else {
                    return -1;
                }
            }
            set {
                if (value == -1) {
                    listViewUsers.SelectedIndices.Clear ();
                } else {
                    listViewUsers.Items[value].Selected = true;
                }
            }
        }

        public Step3 () {

            this.InitializeComponent ();

            this.StepTitle = RC.PublishWizard.Step3.Title;

            lblDescription.Text = RC.PublishWizard.Step3.Description;

            lblExternalUsers.Text = RC.PublishWizard.Step3.Contacts;
            lblListRecipient.Text = RC.PublishWizard.Step3.ListRecipients;
            btnAdd.Text = RC.Labels.Add;
            btnRemove.Text = RC.Labels.Remove;

            // The image list is built in code with a single user icon, which is the image index 0
            // given to every added recipient.
            this.listViewUsers.SmallImageList = new ImageList ();
            this.listViewUsers.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.listViewUsers.SmallImageList.Images.Add (new Icon(Core.Environment.Path.Icon + "User.ico").ToBitmap());
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent () {

            this.lblDescription = new System.Windows.Forms.Label();
            this.comboUsers = new System.Windows.Forms.ComboBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblExternalUsers = new System.Windows.Forms.Label();
            this.listViewUsers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lblListRecipient = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(24, 8);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(424, 48);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "labelDescription";
            // 
            // comboUsers
            // 
            this.comboUsers.FormattingEnabled = true;
            this.comboUsers.Location = new System.Drawing.Point(24, 76);
            this.comboUsers.Name = "comboUsers";
            this.comboUsers.Size = new System.Drawing.Size(227, 21);
            this.comboUsers.TabIndex = 2;
            this.comboUsers.TextChanged += new System.EventHandler(this.comboUsers_TextChanged);
            // 
            // btnAdd
            // 
            this.btnAdd.Enabled = false;
            this.btnAdd.Location = new System.Drawing.Point(256, 76);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new System.Drawing.Point(256, 122);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.TabIndex = 6;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblExternalUsers
            // 
            this.lblExternalUsers.AutoSize = true;
            this.lblExternalUsers.Location = new System.Drawing.Point(24, 58);
            this.lblExternalUsers.Name = "lblExternalUsers";
            this.lblExternalUsers.Size = new System.Drawing.Size(35, 13);
            this.lblExternalUsers.TabIndex = 1;
            this.lblExternalUsers.Text = "label1";
            // 
            // listViewUsers
            // 
            this.listViewUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            // A single column with no header, 220 pixels wide inside the 226-pixel list, makes the
            // list look like a plain list of addresses.
            this.listViewUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewUsers.Location = new System.Drawing.Point(24, 122);
            this.listViewUsers.Name = "listViewUsers";
            this.listViewUsers.Size = new System.Drawing.Size(226, 112);
            this.listViewUsers.TabIndex = 5;
            this.listViewUsers.UseCompatibleStateImageBehavior = false;
            this.listViewUsers.View = System.Windows.Forms.View.Details;
            this.listViewUsers.SelectedIndexChanged += new System.EventHandler(this.listViewUsers_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 220;
            // 
            // lblListRecipient
            // 
            this.lblListRecipient.AutoSize = true;
            this.lblListRecipient.Location = new System.Drawing.Point(24, 104);
            this.lblListRecipient.Name = "lblListRecipient";
            this.lblListRecipient.Size = new System.Drawing.Size(35, 13);
            this.lblListRecipient.TabIndex = 4;
            this.lblListRecipient.Text = "label1";
            // 
            // Step3
            // 
            this.Controls.Add(this.lblListRecipient);
            this.Controls.Add(this.listViewUsers);
            this.Controls.Add(this.lblExternalUsers);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.comboUsers);
            this.Controls.Add(this.lblDescription);
            this.Name = "Step3";
            this.NextStep = "Step4";
            this.PreviousStep = "Step2";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3_ShowStep);
            this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step3_ValidateStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.comboUsers, 0);
            this.Controls.SetChildIndex(this.btnAdd, 0);
            this.Controls.SetChildIndex(this.btnRemove, 0);
            this.Controls.SetChildIndex(this.lblExternalUsers, 0);
            this.Controls.SetChildIndex(this.listViewUsers, 0);
            this.Controls.SetChildIndex(this.lblListRecipient, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void Step3_ShowStep (object sender, ShowStepEventArgs e) {

            // Makes Enter on the form press Add. This is set on every show, since the form is
            // shared with the other steps.
            this.FindForm ().AcceptButton = btnAdd;

            // The combo box is seeded only while both lists are empty, so coming back does not
            // re-offer addresses already moved into the recipient list.
            if (comboUsers.Items.Count == 0 && listViewUsers.Items.Count == 0) {

                foreach (string externalUser in Wizard.ExternalUsers) {
                    comboUsers.Items.Add (externalUser);
                }

                if (comboUsers.Items.Count > 0) {
                    // Selecting the first entry sets the combo text, which raises TextChanged and
                    // enables Add.
                    comboUsers.SelectedIndex = 0;
                }
            }

            // Next is re-evaluated on every show, so it matches the current number of recipients.
            CheckValidity ();
        }

        private void CheckValidity () {

            Wizard.NextEnabled = listViewUsers.Items.Count > 0;
        }

        private void btnAdd_Click (object sender, EventArgs e) {

            string email = comboUsers.Text.Trim ();

            // The only format check is the presence of '@': "a@b" is accepted, while "ab" shows
            // the invalid-address message and adds nothing.
            if (email.IndexOf ('@') == -1) {
                MessageBox.Show (
                    RC.PublishWizard.InvalidEmail,
                    RC.PublishWizard.Title,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand
                );

            } else {
                foreach (ListViewItem item in listViewUsers.Items) {
                    // Duplicates are matched ignoring case, so "A@B" is rejected when "a@b" is
                    // listed. The early return leaves both lists unchanged.
                    if (String.Compare (item.Text, email, true) == 0) {
                        MessageBox.Show (
                            RC.PublishWizard.EmailAlreadyExist,
                            RC.PublishWizard.Title,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand
                        );
                        return;
                    }
                }

                listViewUsers.Items.Add (email, 0);

                // The added address is taken out of the combo box. The text is cleared and a
                // neighbour is selected: with 3 entries, removing index 2 selects index 1, and
                // removing the last remaining entry gives -1, which clears the selection.
                for (int i = 0; i < comboUsers.Items.Count; i++) {
                    if (String.Compare ((string) comboUsers.Items[i], email, true) == 0) {
                        comboUsers.Items.RemoveAt (i);
                        comboUsers.Text = String.Empty;
                        comboUsers.SelectedIndex = ((i < comboUsers.Items.Count) ? i : i-1);
                    }
                }
            }

            CheckValidity ();
        }

        private void btnRemove_Click (object sender, EventArgs e) {

            // This relies on a selected row: the Remove button is only enabled while
            // SelectedUserIndex is not -1.
            int selectedUserIndex = SelectedUserIndex;

            string email = listViewUsers.Items[selectedUserIndex].Text;
            listViewUsers.Items.RemoveAt (selectedUserIndex);

            // Reselects the same position, or the previous row if the last one went, as in the
            // document step.
            this.SelectedUserIndex = (selectedUserIndex < listViewUsers.Items.Count ? selectedUserIndex : selectedUserIndex - 1);

            // The address goes back into the combo box so it can be added again, unless an entry
            // differing only in case is already there.
            bool exist = false;
            foreach (string existEmail in comboUsers.Items) {
                if (String.Compare (existEmail, email, true) == 0) {
                    exist = true;
                }
            }

            if (!exist) {
                comboUsers.Items.Add (email);
            }

            // A previous validation may already have added this address to the publish list, so it
            // is removed there as well.
            PublishList.ExternalUsers.Remove (email);


            CheckValidity ();
        }

        private void comboUsers_TextChanged (object sender, EventArgs e) {

            // Text of only spaces counts as empty and keeps Add disabled.
            btnAdd.Enabled = comboUsers.Text.Trim ().Length > 0;
        }

        private void listViewUsers_SelectedIndexChanged (object sender, EventArgs e) {

            btnRemove.Enabled = this.SelectedUserIndex != -1;
        }

        private void Step3_ValidateStep (object sender, CancelEventArgs e) {

            // Every listed address is appended to the publish list. This handler never cancels, so
            // the step always lets the wizard continue.
            foreach (ListViewItem item in listViewUsers.Items) {
                PublishList.ExternalUsers.Add (item.Text);
            }
        }
    }
}
