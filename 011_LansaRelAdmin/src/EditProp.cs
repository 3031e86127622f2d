/*
 * A modal dialog that edits one schema property spec. The constructor loads the PropSpec's type,
 * label and flags into the controls, then disables the ones a system or internal schema must not
 * change. Choosing the auto-number type forces and locks the read-only choice through
 * CmbType_SelectedIndexChanged, which keeps the previous choice in that combo's Tag. On OK,
 * btnOK_Click maps the auto entries back to base types, confirms a type change and copies the
 * controls into the PropSpec. It then adds the property with orders past the existing ones, joins
 * it with a same-named property, or saves the edit, and on a refusal or failure it sets
 * DialogResult to None so the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Core;

namespace LansaRel.Admin
{
    internal class EditProp : System.Windows.Forms.Form
    {
        private Schema schema;
        /// <summary>
        /// The property being edited; btnOK_Click writes the controls' values into this same object
        /// before handing it to the schema. A null ID marks a property not yet in the schema.
        /// </summary>
        private Schema.PropSpec prop;

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.ComboBox CmbType;
        private System.Windows.Forms.Label lblType;
        /// <summary>
        /// Despite its prefix this is a Yes/No combo; index 0 is "Yes", which is the value the
        /// auto-number type forces.
        /// </summary>
        private System.Windows.Forms.ComboBox txtReadonlyFlag;
        private System.Windows.Forms.Label LblReadonlyFlag;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label LblViewCol;
        private System.Windows.Forms.ComboBox CmbViewCol;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.ComboBox comboBoxMandatory;
        private System.Windows.Forms.Label labelMandatory;

        private System.ComponentModel.Container components = null;

        public EditProp( Schema schema, Schema.PropSpec prop, bool inNewMode )
        {
            InitializeComponent();
            Load_Resources();

            this.schema = schema;
            this.prop = prop;

            // Auto entries are offered only for a new property outside the Common schema; they
            // land at indices 6 and 7, after the six base types.
            if( schema.ID != "Common" && prop.ID == null )
            {
                CmbType.Items.Add( RC.Labels.AutoNumber );
                CmbType.Items.Add( RC.Labels.AutoYear );
            }

            // Base types sit at indices 0 to 5 in enum order, so the enum value is the index.
            // Setting it fires CmbType_SelectedIndexChanged before Input_TextChanged is hooked.
            CmbType.SelectedIndex = (int) prop.Type;
            if( prop.IsAuto )
            {
                // For an existing property neither auto entry was added above, so only the
                // matching one is added here and it lands at index 6.
                if( prop.Type == eSchemaPropSpecType.Number && !CmbType.Items.Contains( RC.Labels.AutoNumber ) )
                    CmbType.Items.Add( RC.Labels.AutoNumber );
                if( prop.Type == eSchemaPropSpecType.DateTime && !CmbType.Items.Contains( RC.Labels.AutoYear ) )
                    CmbType.Items.Add( RC.Labels.AutoYear );
                CmbType.SelectedIndex = 6;
            }

            txtName.Text           = prop.Label;
            // Setting Text on a DropDownList combo selects the matching item; if the label matches
            // neither "Yes" nor "No", the index stays -1 and the checks below fall back to the
            // first item.
            comboBoxMandatory.Text = (prop.IsMandatory)  ? RC.Labels.Yes : RC.Labels.No;
            txtReadonlyFlag.Text   = (prop.IsReadonly)   ? RC.Labels.Yes : RC.Labels.No;
            CmbViewCol.Text        = (prop.AsColumnInView) ? RC.Labels.Yes : RC.Labels.No;

            if( comboBoxMandatory.SelectedIndex == -1 )
                comboBoxMandatory.SelectedIndex = 0;
            if( txtReadonlyFlag.SelectedIndex == -1 )
                txtReadonlyFlag.SelectedIndex = 0;
            if( CmbViewCol.SelectedIndex == -1 )
                CmbViewCol.SelectedIndex = 0;

            // some elements cannot be edited
            if( schema.Type == eSchemaType.System && !inNewMode )
            {
                this.CmbType.Enabled          = false;
                this.txtReadonlyFlag.Enabled  = false;
            }

            // this is the common schema
            if( schema.Type == eSchemaType.Internal )
            {
                this.CmbType.Enabled            = false;
                this.comboBoxMandatory.Enabled  = false;
                this.txtReadonlyFlag.Enabled    = false;
                if( prop.ID == "Name" )
                    CmbViewCol.Enabled = false;
            }

            // set-up the button for add button: when the name becomes not null the button will be enabled
            // so if the user decids not to add, at least, a name he cannot to anything
            this.txtName.TextChanged                     += new EventHandler( Input_TextChanged );
            // These handlers are attached only after the initial values are loaded, so filling
            // them in does not enable OK; the first change made in the dialog does.
            this.CmbType.SelectedIndexChanged            += new EventHandler( Input_TextChanged );
            this.comboBoxMandatory.SelectedIndexChanged  += new EventHandler( Input_TextChanged );
            this.txtReadonlyFlag.SelectedIndexChanged    += new EventHandler( Input_TextChanged );
            this.CmbViewCol.SelectedIndexChanged         += new EventHandler( Input_TextChanged );
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Private Methods

        private void Load_Resources()
        {
            // The ampersand gives the name label a mnemonic key; a label passes focus to the next
            // control in tab order, which here is txtName.
            this.lblName.Text           = "&" + RC.Labels.Name;
            this.lblType.Text           = RC.SchemaPropertiesDialog.TypeLabel;
            this.labelMandatory.Text    = RC.SchemaPropertiesDialog.MandatoryFlagLabel;
            this.LblReadonlyFlag.Text   = RC.SchemaPropertiesDialog.ReadonlyFlagLabel;
            this.LblViewCol.Text        = RC.SchemaPropertiesDialog.ColumnViewLabel;
            this.CmbViewCol.Text        = "";

            this.btnOK.Text             = RC.Labels.OK;
            this.btnCancel.Text         = RC.Labels.Cancel;

            this.Text                   = RC.SchemaPropertiesDialog.EditPropTitle;
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// CmbType's items must stay in eSchemaPropSpecType order because the constructor and
        /// btnOK_Click cast between the enum and the selected index. btnOK starts disabled and
        /// carries DialogResult.OK, so a click closes the dialog unless the handler resets
        /// DialogResult to None.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.CmbType = new System.Windows.Forms.ComboBox();
            this.lblType = new System.Windows.Forms.Label();
            this.txtReadonlyFlag = new System.Windows.Forms.ComboBox();
            this.LblReadonlyFlag = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CmbViewCol = new System.Windows.Forms.ComboBox();
            this.LblViewCol = new System.Windows.Forms.Label();
            this.comboBoxMandatory = new System.Windows.Forms.ComboBox();
            this.labelMandatory = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(8, 16);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(88, 16);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "lblName";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(96, 16);
            this.txtName.MaxLength = 64;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(176, 20);
            this.txtName.TabIndex = 1;
            this.txtName.Text = "";
            // 
            // CmbType
            // 
            this.CmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbType.Items.AddRange(new object[] {
                                                         eEnums.Get( eSchemaPropSpecType.Text ),
                                                         eEnums.Get( eSchemaPropSpecType.Number ),
                                                         eEnums.Get( eSchemaPropSpecType.DateTime ),
                                                         eEnums.Get( eSchemaPropSpecType.YesNo ),
                                                         eEnums.Get( eSchemaPropSpecType.TrueFalse ),
                                                         eEnums.Get( eSchemaPropSpecType.Memo )} );
            this.CmbType.Location = new System.Drawing.Point(96, 48);
            this.CmbType.Name = "CmbType";
            this.CmbType.Size = new System.Drawing.Size(176, 21);
            this.CmbType.TabIndex = 3;
            this.CmbType.SelectedIndexChanged += new System.EventHandler(this.CmbType_SelectedIndexChanged);
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(8, 48);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(88, 16);
            this.lblType.TabIndex = 2;
            this.lblType.Text = "lblType";
            // 
            // txtReadonlyFlag
            // 
            this.txtReadonlyFlag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.txtReadonlyFlag.Items.AddRange(new object[] {
                                                                 "Yes",
                                                                 "No"} );
            this.txtReadonlyFlag.Location = new System.Drawing.Point(96, 112);
            this.txtReadonlyFlag.Name = "txtReadonlyFlag";
            this.txtReadonlyFlag.Size = new System.Drawing.Size(176, 21);
            this.txtReadonlyFlag.TabIndex = 7;
            // 
            // LblReadonlyFlag
            // 
            this.LblReadonlyFlag.Location = new System.Drawing.Point(8, 112);
            this.LblReadonlyFlag.Name = "LblReadonlyFlag";
            this.LblReadonlyFlag.Size = new System.Drawing.Size(88, 16);
            this.LblReadonlyFlag.TabIndex = 6;
            this.LblReadonlyFlag.Text = "LblReadonlyFlag";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(53, 192);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(173, 192);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "btnCancel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.comboBoxMandatory,
                                                                                    this.labelMandatory,
                                                                                    this.CmbViewCol,
                                                                                    this.LblViewCol,
                                                                                    this.txtReadonlyFlag,
                                                                                    this.lblName,
                                                                                    this.CmbType,
                                                                                    this.txtName,
                                                                                    this.lblType,
                                                                                    this.LblReadonlyFlag} );
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(288, 176);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // CmbViewCol
            // 
            this.CmbViewCol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbViewCol.Items.AddRange(new object[] {
                                                            "Yes",
                                                            "No"} );
            this.CmbViewCol.Location = new System.Drawing.Point(96, 144);
            this.CmbViewCol.Name = "CmbViewCol";
            this.CmbViewCol.Size = new System.Drawing.Size(176, 21);
            this.CmbViewCol.TabIndex = 9;
            // 
            // LblViewCol
            // 
            this.LblViewCol.Location = new System.Drawing.Point(8, 144);
            this.LblViewCol.Name = "LblViewCol";
            this.LblViewCol.Size = new System.Drawing.Size(88, 16);
            this.LblViewCol.TabIndex = 8;
            this.LblViewCol.Text = "LblViewCol";
            // 
            // comboBoxMandatory
            // 
            this.comboBoxMandatory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMandatory.Items.AddRange(new object[] {
                                                                   "Yes",
                                                                   "No"} );
            this.comboBoxMandatory.Location = new System.Drawing.Point(96, 80);
            this.comboBoxMandatory.Name = "comboBoxMandatory";
            this.comboBoxMandatory.Size = new System.Drawing.Size(176, 21);
            this.comboBoxMandatory.TabIndex = 5;
            // 
            // labelMandatory
            // 
            this.labelMandatory.Location = new System.Drawing.Point(8, 80);
            this.labelMandatory.Name = "labelMandatory";
            this.labelMandatory.Size = new System.Drawing.Size(88, 16);
            this.labelMandatory.TabIndex = 4;
            this.labelMandatory.Text = "labelMandatory";
            // 
            // EditProp
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(306, 224);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.groupBox1,
                                                                          this.btnCancel,
                                                                          this.btnOK} );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditProp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // do validations before closing just to know if it is possible execute
            try
            {
                // Entries past index 5 are the auto types. They are mapped back to their base type
                // so the index matches eSchemaPropSpecType again. Changing the index fires
                // CmbType_SelectedIndexChanged, so the choice saved in Tag is dropped first and
                // the forced read-only setting is kept when it is read below.
                prop.IsAuto = CmbType.SelectedIndex > 5 ? true : false;
                txtReadonlyFlag.Tag = null;
                if( CmbType.Text.Trim() == RC.Labels.AutoNumber )
                    CmbType.SelectedIndex = 1;
                if( CmbType.Text.Trim() == RC.Labels.AutoYear )
                    CmbType.SelectedIndex = 0;

                #region Validate type
                // A new property takes the chosen type without asking; an existing one needs
                // confirmation to change type.
                if( prop.ID == null )
                    prop.Type = (eSchemaPropSpecType) CmbType.SelectedIndex;
                else if( (int) prop.Type != CmbType.SelectedIndex )
                {
                    if( DialogResult.Yes == MessageBox.Show( RC.Messages.ChangePropType, RC.MainLayout.LansaRel,
                                                             MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) )
                        prop.Type = (eSchemaPropSpecType) CmbType.SelectedIndex;
                    else
                    {
                        // The OK button's DialogResult would otherwise close the form; None keeps
                        // it open with focus on the type.
                        DialogResult = DialogResult.None;
                        CmbType.Focus();
                        return;
                    }
                }
                #endregion

                // Kept so the rename check below can tell whether the label actually changed.
                string oldName = prop.Label;
                prop.Label            = txtName.Text.Trim();
                prop.IsMandatory      = comboBoxMandatory.Text == RC.Labels.Yes;
                prop.IsReadonly       = txtReadonlyFlag.Text == RC.Labels.Yes;
                prop.AsColumnInView   = CmbViewCol.Text.Trim() == RC.Labels.Yes;

                // Example: existing ViewByOrder values 2 and 5 with the new one at 0. 2 >= 0 gives
                // 3, then 5 >= 3 gives 6, so the new property ends one past the highest in either
                // visiting order; a starting value above every existing one is kept.
                if( prop.ID == null )
                {
                    Enumerator en = schema.EnumProps();
                    while( en.MoveNext() )
                    {
                        Schema.PropSpec existingProp = schema.GetProp( en.Current.ToString() );
                        if( existingProp.ViewByOrder >= prop.ViewByOrder )
                            prop.ViewByOrder = existingProp.ViewByOrder + 1;
                        if( existingProp.DisplayOrder >= prop.DisplayOrder )
                            prop.DisplayOrder = existingProp.DisplayOrder + 1;
                    }
                    schema.AddProp( prop );
                }
                else
                {
                    Enumerator en = schema.EnumProps();
                    // Joining is offered only for user schemas. Both comparisons ignore case, so a
                    // rename that changes only letter case never matches.
                    if( schema.ID != "Common" && schema.Type != eSchemaType.Internal && schema.Type != eSchemaType.System )
                        while( en.MoveNext() )
                        {
                            Schema.PropSpec existingProp = schema.GetProp( en.Current.ToString() );
                            if( string.Compare( oldName, prop.Label, true ) != 0 &&
                                string.Compare( existingProp.Label, prop.Label, true ) == 0 )
                            {
                                // Declining leaves the loop and saves the rename through EditProp
                                // below.
                                if( DialogResult.Yes != MessageBox.Show(
                                    string.Format( RC.Messages.JoinExistingSchemaPropertyConfirm, prop.Label, oldName ),
                                    RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) )
                                    break;

                                #region Join property if the user has given an existing name
                                // Confirming merges through JoinProperties, copies back the label
                                // the schema now holds, and returns without calling EditProp; the
                                // dialog then closes with OK.
                                schema.JoinProperties( prop.ID, prop.Label, false );
                                prop.Label = schema.GetProp( prop.ID ).Label;
                                return;
                                #endregion
                            }
                        }
                    schema.EditProp( prop.ID, prop );
                }
            }
            catch( Exception ex )
            {
                // Any exception from the steps above is shown here, and the dialog stays open with
                // focus on the name.
                MessageBox.Show( ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error );
                this.DialogResult = DialogResult.None;
                this.txtName.Focus();
            }
        }

        private void Input_TextChanged(object sender, System.EventArgs e)
        {
            // OK needs a non-blank name; whitespace alone counts as empty.
            this.btnOK.Enabled = this.txtName.Text.Trim().Length > 0;
        }

        private void CmbType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only AutoNumber locks read-only; AutoYear goes through the else branch. The old
            // index is stored in Tag so that leaving AutoNumber restores it; btnOK_Click clears
            // Tag first so the forced "Yes" survives its own index change.
            if( CmbType.SelectedItem.ToString() == RC.Labels.AutoNumber )
            {
                txtReadonlyFlag.Tag = txtReadonlyFlag.SelectedIndex;
                txtReadonlyFlag.SelectedIndex = 0;
                txtReadonlyFlag.Enabled = false;
            }
            else
            {
                if( txtReadonlyFlag.Tag != null )
                {
                    // A saved -1, meaning nothing was selected, is not restored.
                    if( (int) txtReadonlyFlag.Tag >= 0 )
                        txtReadonlyFlag.SelectedIndex = (int) txtReadonlyFlag.Tag;
                    txtReadonlyFlag.Tag = null;
                }
                txtReadonlyFlag.Enabled = true;
            }
        }
    }
}
