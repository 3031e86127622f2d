/*
 * Dialog that lets a user map properties of Application and Business schemas onto properties of
 * the Common schema, then writes the result back to the peer's schemas. The constructor copies the
 * existing assignments into commitedCache, keyed by Common property ID, and fills both combo
 * boxes. Selecting index 0 in each combo raises its change handler, which builds the matching list
 * view. Add, RemoveCommon and RemoveSchema change only the cache and the list rows, and
 * ShowRelation recolours rows and gates the Add button after each change. Nothing reaches the peer
 * until OK runs Commit, which adds cached pairs the peer lacks and removes peer mappings the cache
 * no longer holds.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using LansaRel.Core;
using System.Collections.Generic;

namespace LansaRel.Admin
{
	/// <summary>
	/// Summary description for EditCommonProp.
	/// </summary>
	internal class EditCommonProp : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared peer whose schema set supplies every schema and property shown here and receives
		/// the mappings written by Commit.
		/// </summary>
		private Peer peer = GlobalDefinitions.peerInfo.Peer;

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblUnviewSchemas;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemoveCommon;
		private System.Windows.Forms.Button btnRemoveSchema;
		private System.Windows.Forms.ComboBox cmbSchemas;
		private System.Windows.Forms.Label lblCommon;
		private System.Windows.Forms.ComboBox cmbCommon;
		private System.Windows.Forms.ListView listViewCommon;
		private System.Windows.Forms.ColumnHeader chCommonProp;
		private System.Windows.Forms.ColumnHeader chCommonSchema;
		private System.Windows.Forms.ListView listViewSchemas;
		private System.Windows.Forms.ColumnHeader chSchemaProp;
		private System.Windows.Forms.ColumnHeader chSchmeaCommon;
		private System.Windows.Forms.Button btnHelp;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Last mouse-press position in the Common list, stored by listViewCommon_MouseDown.
		/// </summary>
		private int xClick = 0;
		private int yClick = 0;

		/// <summary>
		/// Pending mappings: each key is a Common property ID and each value is an ArrayList of
		/// CommonListViewItem rows (schema plus schema property) mapped to it. The Common list view
		/// shows these same objects, so removing a row by reference also removes it here.
		/// </summary>
		private Hashtable commitedCache = new Hashtable();
		/// <summary>
		/// Set by ShowRelation when the shown schema already has a property mapped to the selected
		/// Common property; while it is set, selecting an unmapped row does not enable Add.
		/// </summary>
		private bool disabled = false;

		public EditCommonProp()
		{
			InitializeComponent();
			LoadResources();

			// Every Common property gets a cache entry, even one with no assignments, so later
			// lookups by the selected Common property ID always find a list. Each assigned entry
			// has the schema ID as its key and the property ID as its value.
			foreach(string schema in ((Schema)peer.Schemas.Common).EnumProps().GetArrayList()) 
			{
				commitedCache[schema] = new ArrayList();
				foreach(DictionaryEntry entry in peer.Schemas.Common.GetAssigendProperties(schema))
				{
					Schema s = peer.Schemas.Get(entry.Key.ToString());
					((ArrayList)commitedCache[schema]).Add(new CommonListViewItem(s, s.GetProp(entry.Value.ToString())));
				}
			}

			foreach(string schema in commitedCache.Keys)
			{
				Schema.PropSpec spec = ((Schema)peer.Schemas.Common).GetProp(schema);
				this.cmbCommon.Items.Add(new CurrentSchemaProp(spec, spec.Label));
			}
			// Raises cmbCommon_SelectedIndexChanged, which loads the Common list from the cache
			// before any schema is selected; with no items in the combo this assignment throws.
			this.cmbCommon.SelectedIndex = 0;

			// Only Application and Business schemas, other than the one with ID Common, are
			// offered for mapping.
			foreach(Schema schema in peer.Schemas.Enum().GetArrayList())
			{
				if(schema.Type == eSchemaType.Application || schema.Type == eSchemaType.Business)
				{
					if(schema.ID != "Common")
					{
						cmbSchemas.Items.Add(new CurrentSchema(schema, schema.Label));
					}
				}
			}
			// Raises cmbSchemas_SelectedIndexChanged, which fills the schema property list and
			// marks existing mappings.
			this.cmbSchemas.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblCommon = new System.Windows.Forms.Label();
			this.cmbSchemas = new System.Windows.Forms.ComboBox();
			this.lblUnviewSchemas = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemoveCommon = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbCommon = new System.Windows.Forms.ComboBox();
			this.listViewCommon = new System.Windows.Forms.ListView();
			this.chCommonProp = new System.Windows.Forms.ColumnHeader();
			this.chCommonSchema = new System.Windows.Forms.ColumnHeader();
			this.listViewSchemas = new System.Windows.Forms.ListView();
			this.chSchemaProp = new System.Windows.Forms.ColumnHeader();
			this.chSchmeaCommon = new System.Windows.Forms.ColumnHeader();
			this.btnRemoveSchema = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCommon
			// 
			this.lblCommon.Location = new System.Drawing.Point(296, 8);
			this.lblCommon.Name = "lblCommon";
			this.lblCommon.Size = new System.Drawing.Size(160, 16);
			this.lblCommon.TabIndex = 2;
			this.lblCommon.Text = "lblCommon";
			// 
			// cmbSchemas
			// 
			this.cmbSchemas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSchemas.Location = new System.Drawing.Point(8, 24);
			this.cmbSchemas.Name = "cmbSchemas";
			this.cmbSchemas.Size = new System.Drawing.Size(250, 21);
			this.cmbSchemas.Sorted = true;
			this.cmbSchemas.TabIndex = 1;
			this.cmbSchemas.SelectedIndexChanged += new System.EventHandler(this.cmbSchemas_SelectedIndexChanged);
			// 
			// lblUnviewSchemas
			// 
			this.lblUnviewSchemas.Location = new System.Drawing.Point(8, 8);
			this.lblUnviewSchemas.Name = "lblUnviewSchemas";
			this.lblUnviewSchemas.Size = new System.Drawing.Size(160, 16);
			this.lblUnviewSchemas.TabIndex = 0;
			this.lblUnviewSchemas.Text = "lblSchemas";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(262, 120);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(32, 23);
			this.btnAdd.TabIndex = 5;
			this.btnAdd.Text = ">>";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemoveCommon
			// 
			this.btnRemoveCommon.Enabled = false;
			this.btnRemoveCommon.Location = new System.Drawing.Point(471, 232);
			this.btnRemoveCommon.Name = "btnRemoveCommon";
			this.btnRemoveCommon.TabIndex = 8;
			this.btnRemoveCommon.Text = "btnRemoveCommon";
			this.btnRemoveCommon.Click += new System.EventHandler(this.btnRemoveCommon_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(240, 277);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "btnCancel";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(128, 277);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 270);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(536, 3);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// cmbCommon
			// 
			this.cmbCommon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCommon.Location = new System.Drawing.Point(296, 24);
			this.cmbCommon.Name = "cmbCommon";
			this.cmbCommon.Size = new System.Drawing.Size(250, 21);
			this.cmbCommon.Sorted = true;
			this.cmbCommon.TabIndex = 3;
			this.cmbCommon.SelectedIndexChanged += new System.EventHandler(this.cmbCommon_SelectedIndexChanged);
			// 
			// listViewCommon
			// 
			this.listViewCommon.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chCommonProp,
            this.chCommonSchema});
			this.listViewCommon.FullRowSelect = true;
			this.listViewCommon.HideSelection = false;
			this.listViewCommon.Location = new System.Drawing.Point(296, 48);
			this.listViewCommon.Name = "listViewCommon";
			this.listViewCommon.Size = new System.Drawing.Size(250, 176);
			this.listViewCommon.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewCommon.TabIndex = 6;
			this.listViewCommon.View = System.Windows.Forms.View.Details;
			this.listViewCommon.SelectedIndexChanged += new System.EventHandler(this.listViewCommon_SelectedIndexChanged);
			// 
			// chCommonSchema
			// 
			this.chCommonSchema.Width = 160;
			// 
			// listViewSchemas
			// 
			this.listViewSchemas.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chSchemaProp,
            this.chSchmeaCommon});
			this.listViewSchemas.FullRowSelect = true;
			this.listViewSchemas.HideSelection = false;
			this.listViewSchemas.Location = new System.Drawing.Point(8, 48);
			this.listViewSchemas.Name = "listViewSchemas";
			this.listViewSchemas.Size = new System.Drawing.Size(250, 176);
			this.listViewSchemas.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewSchemas.TabIndex = 4;
			this.listViewSchemas.View = System.Windows.Forms.View.Details;
			this.listViewSchemas.SelectedIndexChanged += new System.EventHandler(this.listViewSchemaProps_SelectedIndexChanged);
			// 
			// chSchemaProp
			// 
			this.chSchemaProp.Width = 160;
			// 
			// btnRemoveSchema
			// 
			this.btnRemoveSchema.Enabled = false;
			this.btnRemoveSchema.Location = new System.Drawing.Point(8, 232);
			this.btnRemoveSchema.Name = "btnRemoveSchema";
			this.btnRemoveSchema.TabIndex = 7;
			this.btnRemoveSchema.Text = "btnRemoveSchema";
			this.btnRemoveSchema.Click += new System.EventHandler(this.btnRemoveSchema_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(352, 277);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.TabIndex = 12;
			this.btnHelp.Text = "btnHelp";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// EditCommonProp
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(554, 307);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnRemoveSchema);
			this.Controls.Add(this.listViewSchemas);
			this.Controls.Add(this.listViewCommon);
			this.Controls.Add(this.cmbCommon);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblCommon);
			this.Controls.Add(this.cmbSchemas);
			this.Controls.Add(this.lblUnviewSchemas);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnRemoveCommon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "EditCommonProp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.EditCommonProp_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Replaces the designer placeholder texts with localized strings from RC.
		/// </summary>
		private void LoadResources() 
		{
			this.Text = RC.CommonPropertiesDialog.Title;
			this.lblUnviewSchemas.Text = RC.CommonPropertiesDialog.AvailableSchemas;
			this.lblCommon.Text = RC.CommonPropertiesDialog.CommonProperties;
			this.chSchemaProp.Text = RC.CommonPropertiesDialog.SchemaProperty;
			this.chSchmeaCommon.Text = RC.CommonPropertiesDialog.CommonProperty;
			this.listViewCommon.Text = RC.Labels.AddToList;
			this.chCommonProp.Text = RC.CommonPropertiesDialog.SchemaProperty;
			this.chCommonSchema.Text = RC.CommonPropertiesDialog.Schema;
			this.btnRemoveSchema.Text = RC.CommonPropertiesDialog.SchemaRemove;
			this.btnRemoveCommon.Text = RC.CommonPropertiesDialog.CommonRemove;
			this.btnCancel.Text = RC.Labels.Cancel;
			this.btnOK.Text = RC.Labels.OK;
			this.btnHelp.Text = RC.Labels.Help;
		}

		/// <summary>
		/// Rebuilds the property list for the newly chosen schema, looking up each property's
		/// mapping in the cache through GetCommonProp, so unsaved edits stay visible after
		/// switching schemas. Selections are cleared first so the button states start over.
		/// </summary>
		private void cmbSchemas_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.listViewSchemas.Enabled = this.btnAdd.Enabled = true;
			this.listViewCommon.SelectedItems.Clear();
			this.listViewSchemas.SelectedItems.Clear();
			CurrentSchema schema = (CurrentSchema)cmbSchemas.SelectedItem;

			this.listViewSchemas.Items.Clear();
			foreach(string s in schema.Schema.EnumProps().GetArrayList())
			{
				Schema.PropSpec spec = schema.Schema.GetProp(s);
				listViewSchemas.Items.Add(new SchemaListViewItem(spec, GetCommonProp(schema.Schema, spec)));
			}
			this.ShowRelation();
		}

		/// <summary>
		/// Reloads the Common list with the cached rows for the selected Common property. These
		/// rows are the cache's own objects, so later removals by reference affect both the list
		/// and the cache.
		/// </summary>
		private void cmbCommon_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.listViewSchemas.Enabled = this.btnAdd.Enabled = true;
			this.listViewCommon.SelectedItems.Clear();
			this.listViewSchemas.SelectedItems.Clear();
			CurrentSchema schema = (CurrentSchema)cmbSchemas.SelectedItem;
			CurrentSchemaProp schemaProp = (CurrentSchemaProp)cmbCommon.SelectedItem;

			this.listViewCommon.Items.Clear();
			foreach(CommonListViewItem item in (ArrayList)commitedCache[schemaProp.SchemaProp.ID])
			{
				this.listViewCommon.Items.Add(item);
			}
			this.ShowRelation();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Add();
		}
		/// <summary>
		/// btnOK carries DialogResult.OK, so the dialog closes after this handler; if Commit
		/// throws, the message is shown and the result becomes Cancel.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				Commit();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.Cancel;
			}
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// A mapped row can only be removed. An unmapped row can be added only when ShowRelation
		/// found no existing mapping to the selected Common property. With no selection, both
		/// buttons are off.
		/// </summary>
		private void listViewSchemaProps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.listViewSchemas.SelectedItems.Count > 0)
			{
				if(((SchemaListViewItem)this.listViewSchemas.SelectedItems[0]).CommonSpec != null)
				{
					this.btnAdd.Enabled = false;
					this.btnRemoveSchema.Enabled = true;
				}
				else
				{
					this.btnAdd.Enabled = !disabled;
					this.btnRemoveSchema.Enabled = false;
				}
			}
			else
			{
				this.btnAdd.Enabled = false;
				this.btnRemoveSchema.Enabled = false;
			}
		}
		private void listViewCommon_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnRemoveCommon.Enabled = this.listViewCommon.SelectedItems.Count > 0;
		}

		/// <summary>
		/// Runs once the form is shown, after the constructor's combo selections have filled both
		/// lists.
		/// </summary>
		private void EditCommonProp_Load(object sender, System.EventArgs e)
		{
			ShowRelation();
		}

		private void listViewSchemas_DoubleClick(object sender, System.EventArgs e)
		{
		}

		private void listViewCommon_DoubleClick(object sender, System.EventArgs e)
		{
		}

		private void listViewCommon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.xClick = e.X;
			this.yClick = e.Y;
		}

		private void btnRemoveSchema_Click(object sender, System.EventArgs e)
		{
			RemoveSchema();
		}

		private void btnRemoveCommon_Click(object sender, System.EventArgs e)
		{
			RemoveCommon();
		}
		/// <summary>
		/// Recolours both lists for the selected Common property. The schema row mapped to it and
		/// its counterpart in the Common list turn ControlDark and are scrolled into view, and all
		/// other rows revert to Window. Finding such a row sets disabled and turns Add off, which
		/// keeps the shown schema from mapping a second property to the same Common property.
		/// Example: if schema Orders maps Code to the selected property, both the Code row and the
		/// Orders/Code row are darkened.
		/// </summary>
		private void ShowRelation()
		{
			this.disabled = false;
			foreach(CommonListViewItem item in listViewCommon.Items)
			{
				item.BackColor = SystemColors.Window;
			}

			if(cmbCommon.SelectedItem != null)
			{
				foreach(SchemaListViewItem schemaItem in listViewSchemas.Items)
				{
					if(schemaItem.CommonSpec != null && schemaItem.CommonSpec.ID == ((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp.ID)
					{
						schemaItem.BackColor = SystemColors.ControlDark;
						this.disabled = true;
						schemaItem.EnsureVisible();
						this.btnAdd.Enabled = false;
						foreach(CommonListViewItem item in listViewCommon.Items)
						{
							if(item.Schema.ID == ((CurrentSchema)cmbSchemas.SelectedItem).Schema.ID && item.Spec.ID == schemaItem.Spec.ID)
							{
								item.BackColor = SystemColors.ControlDark;
								item.EnsureVisible();
							}
							else
							{
								item.BackColor = SystemColors.Window;
							}
						}
					}
					else
					{
						schemaItem.BackColor = SystemColors.Window;
					}
				}
			}
		}

		/// <summary>
		/// Finds the schema list row for a Common list row. It returns that row only when the row's
		/// schema is the one shown and the schema row is mapped to the selected Common property;
		/// otherwise it returns null.
		/// </summary>
		private SchemaListViewItem GetSchemaListViewItem(CommonListViewItem lvItemCommon)
		{
			if(cmbCommon.SelectedItem != null && cmbSchemas.SelectedItem != null)
			{
				if(lvItemCommon.Schema.ID == ((CurrentSchema)cmbSchemas.SelectedItem).Schema.ID)
				{
					foreach(SchemaListViewItem schemaItem in listViewSchemas.Items)
					{
						if(schemaItem.Spec.ID == lvItemCommon.Spec.ID && schemaItem.CommonSpec.ID == ((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp.ID)
						{
							return schemaItem;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reverse lookup: returns the Common list row for a schema row mapped to the selected
		/// Common property, matching on the shown schema and the property ID, or null.
		/// </summary>
		private CommonListViewItem GetCommonListViewItem(SchemaListViewItem lvItemSchema)
		{
			if(cmbCommon.SelectedItem != null && lvItemSchema.CommonSpec != null)
			{
				if(lvItemSchema.CommonSpec.ID == ((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp.ID)
				{
					foreach(CommonListViewItem item in listViewCommon.Items)
					{
						if(item.Schema.ID == ((CurrentSchema)cmbSchemas.SelectedItem).Schema.ID && item.Spec.ID == lvItemSchema.Spec.ID)
						{
							return item;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Scans every cache list for the given schema and property and returns the Common property
		/// spec of the first key that holds the pair, or null when the property is unmapped.
		/// </summary>
		private Schema.PropSpec GetCommonProp(Schema schema, Schema.PropSpec spec)
		{
			foreach(string s in commitedCache.Keys)
			{
				foreach(CommonListViewItem item in (ArrayList)commitedCache[s])
				{
					if(item.Schema.ID == schema.ID && item.Spec.ID == spec.ID)
					{
						return ((Schema)peer.Schemas.Common).GetProp(s);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Maps the selected schema property to the selected Common property. A new row joins both
		/// the Common list and the cache list for that property, and the schema row records its
		/// CommonSpec so ShowRelation darkens it and disables Add. OK is enabled to mark pending
		/// changes.
		/// </summary>
		private void Add()
		{
			try
			{
				if(this.listViewSchemas.SelectedItems.Count > 0)
				{
					this.btnOK.Enabled = true;
					CurrentSchema schema = (CurrentSchema)cmbSchemas.SelectedItem;
					SchemaListViewItem schemaItem = (SchemaListViewItem)listViewSchemas.SelectedItems[0];

					CommonListViewItem item = new CommonListViewItem(schema.Schema, schemaItem.Spec);
					listViewCommon.Items.Add(item);

					schemaItem.CommonSpec = ((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp;
					((ArrayList)commitedCache[((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp.ID]).Add(item);

					ShowRelation();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Removes each selected Common row from the list and from the cache under the selected
		/// Common property; the cached object is the same instance, so removal by reference
		/// succeeds. If the row's schema is the one shown, its schema row loses its CommonSpec and
		/// can be mapped again.
		/// </summary>
		private void RemoveCommon()
		{
			try
			{
				foreach(CommonListViewItem item in listViewCommon.SelectedItems)
				{
					this.btnOK.Enabled = true;
					SchemaListViewItem schemaItem = GetSchemaListViewItem(item);
					listViewCommon.Items.Remove(item);
					if(schemaItem != null)
					{
						schemaItem.CommonSpec = null;
					}
					((ArrayList)commitedCache[((CurrentSchemaProp)cmbCommon.SelectedItem).SchemaProp.ID]).Remove(item);
				}
				ShowRelation();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Unmaps each selected schema row from the Common property it points to, which need not be
		/// the selected one. The cache entry is removed through a newly built CommonListViewItem,
		/// so ArrayList.Remove matches it by Equals rather than by reference. The Common list is
		/// then rebuilt from the cache.
		/// </summary>
		private void RemoveSchema()
		{
			try
			{
				CurrentSchema schema = (CurrentSchema)cmbSchemas.SelectedItem;

				foreach(SchemaListViewItem schemaItem in listViewSchemas.SelectedItems)
				{
					if(schemaItem.CommonSpec != null)
					{
						this.btnOK.Enabled = true;
						CommonListViewItem item = new CommonListViewItem(schema.Schema, schemaItem.Spec);
						((ArrayList)commitedCache[schemaItem.CommonSpec.ID]).Remove(item);
						schemaItem.CommonSpec = null;
						cmbCommon_SelectedIndexChanged(this, new EventArgs());
					}
				}
				ShowRelation();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Brings the peer in line with the cache for each Common property in two passes. The first
		/// pass adds each cached pair the peer does not list as assigned. The second removes each
		/// pair from GetMappedProperties that the cache no longer contains. Both passes compare
		/// newly built values, so they rely on value equality.
		/// </summary>
		private void Commit()
		{
			foreach(string commonProp in commitedCache.Keys) 
			{
				foreach(CommonListViewItem item in (ArrayList)commitedCache[commonProp])
				{
					if(!peer.Schemas.Common.GetAssigendProperties(commonProp).Contains(new DictionaryEntry(item.Schema.ID, item.Spec.ID)))
					{
						peer.Schemas.Common.Add(commonProp, item.Spec.ID, item.Schema.ID);
					}
				}
				
				foreach(DictionaryEntry entry in peer.Schemas.Common.GetMappedProperties(commonProp))
				{
					Schema schema = peer.Schemas.Get(entry.Key.ToString());
					Schema.PropSpec spec = schema.GetProp(entry.Value.ToString());
					if(!((ArrayList)commitedCache[commonProp]).Contains(new CommonListViewItem(schema, spec))) 
					{
						peer.Schemas.Common.Remove(commonProp, entry.Value.ToString(), entry.Key.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Opens the help topic for common mapping through the shared help hook.
		/// </summary>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			GlobalDefinitions.OnShowHelp(NodeFlag.CommonMapping);
		}

	}
}
