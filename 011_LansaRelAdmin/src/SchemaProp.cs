using System;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Core;

namespace LansaRel.Admin
{
	/// <summary>
	/// Properties of one schema: its names, status and property list, with the property, view
	/// order, display order and XML dialogs. The edits are made on a copy and saved on OK.
	/// </summary>
	internal class SchemaProp : System.Windows.Forms.Form
	{
		/// <summary>
		/// The schema as edited; read by the caller after OK.
		/// </summary>
		public Schema schema;

		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.TextBox textBoxDescription;
		private System.Windows.Forms.Label labelUrn;
		private System.Windows.Forms.TextBox textBoxUrn;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ComboBox comboBoxStatus;
		private System.Windows.Forms.CheckBox checkBoxFullDisplayName;
		private System.Windows.Forms.ListView listViewProps;
		/// <summary>
		/// The file extensions (without the dot) of an application schema.
		/// </summary>
		internal System.Windows.Forms.ListView lstvExtns;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnViewOrder;
		private System.Windows.Forms.Button btnDisplayOrder;
		private System.Windows.Forms.Button btnViewXml;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public SchemaProp(string schemaID)
		{
			InitializeComponent();
			Load_Resources();

			schema = new Schema(GlobalDefinitions.peerInfo.Peer.Schemas.Get(schemaID).Serialize());
			this.Text = string.Format(RC.SchemaPropertiesDialog.Title, schema.Label);
			textBoxName.Text = schema.Label;
			textBoxDescription.Text = schema.Description;
			textBoxUrn.Text = schema.Urn;
			comboBoxStatus.SelectedIndex = schema.Enable ? 0 : 1;
			checkBoxFullDisplayName.Checked = schema.FullDisplayName;
			FillProps();

			lstvExtns.Visible = schema.Type == eSchemaType.Application;
			System.Collections.ArrayList extensions = GlobalDefinitions.peerInfo.Peer.DocumentsType.GetTypeExtensions(schemaID);
			if (extensions != null)
				foreach (string ext in extensions)
					lstvExtns.Items.Add(ext.TrimStart('.'));
		}

		void Load_Resources()
		{
			labelName.Text = RC.Labels.Name;
			labelDescription.Text = RC.Labels.Description;
			labelUrn.Text = RC.Labels.URN;
			labelStatus.Text = RC.SchemaPropertiesDialog.Status;
			comboBoxStatus.Items.Add(RC.SchemaPropertiesDialog.Enabled);
			comboBoxStatus.Items.Add(RC.SchemaPropertiesDialog.Disabled);
			checkBoxFullDisplayName.Text = RC.SchemaPropertiesDialog.FullDisplayName;
			listViewProps.Columns.Add(RC.SchemaPropertiesDialog.ColumnViewCol, 150, HorizontalAlignment.Left);
			listViewProps.Columns.Add(RC.SchemaPropertiesDialog.TypeLabel, 90, HorizontalAlignment.Left);
			listViewProps.Columns.Add(RC.SchemaPropertiesDialog.MandatoryFlagCol, 70, HorizontalAlignment.Left);
			listViewProps.Columns.Add(RC.SchemaPropertiesDialog.ReadonlyFlagCol, 70, HorizontalAlignment.Left);
			lstvExtns.Columns.Add(RC.Labels.Extensions, 120, HorizontalAlignment.Left);
			btnAdd.Text = RC.Labels.Add;
			btnEdit.Text = RC.Labels.Properties;
			btnRemove.Text = RC.Labels.Remove;
			btnViewOrder.Text = RC.SchemaPropertiesDialog.ViewByOrder;
			btnDisplayOrder.Text = RC.SchemaPropertiesDialog.DisplayOrder;
			btnViewXml.Text = RC.SchemaPropertiesDialog.ViewXML;
			btnOK.Text = RC.Labels.OK;
			btnCancel.Text = RC.Labels.Cancel;
		}

		void FillProps()
		{
			listViewProps.Items.Clear();
			Enumerator props = schema.EnumProps();
			while (props.MoveNext())
			{
				string id = props.Current.ToString();
				if (id == "")
					continue;
				Schema.PropSpec prop = schema.GetProp(id);
				ListViewItem item = listViewProps.Items.Add(prop.Label);
				item.SubItems.Add(prop.Type.ToString());
				item.SubItems.Add(prop.IsMandatory ? RC.Labels.Yes : RC.Labels.No);
				item.SubItems.Add(prop.IsReadonly ? RC.Labels.Yes : RC.Labels.No);
				item.Tag = prop;
			}
		}

		void ShowEditProp(Schema.PropSpec prop, bool inNewMode)
		{
			if (new EditProp(schema, prop, inNewMode).ShowDialog() == DialogResult.OK)
				FillProps();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			ShowEditProp(new Schema.PropSpec(), true);
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			if (listViewProps.SelectedItems.Count > 0)
				ShowEditProp((Schema.PropSpec)listViewProps.SelectedItems[0].Tag, false);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			try
			{
				foreach (ListViewItem item in listViewProps.SelectedItems)
					schema.RemoveProp(((Schema.PropSpec)item.Tag).ID);
				FillProps();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnViewOrder_Click(object sender, EventArgs e)
		{
			new PropertyViewOrder(schema).ShowDialog();
		}

		private void btnDisplayOrder_Click(object sender, EventArgs e)
		{
			new DisplayOrderForm(schema).ShowDialog();
		}

		private void btnViewXml_Click(object sender, EventArgs e)
		{
			new ViewXml(schema.GetSchemaXml()).ShowDialog();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				schema.Label = textBoxName.Text;
				schema.Description = textBoxDescription.Text;
				schema.Enable = comboBoxStatus.SelectedIndex == 0;
				schema.FullDisplayName = checkBoxFullDisplayName.Checked;
				GlobalDefinitions.peerInfo.Peer.Schemas.Update(schema);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.None;
			}
		}

		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.labelUrn = new System.Windows.Forms.Label();
			this.textBoxUrn = new System.Windows.Forms.TextBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.comboBoxStatus = new System.Windows.Forms.ComboBox();
			this.checkBoxFullDisplayName = new System.Windows.Forms.CheckBox();
			this.listViewProps = new System.Windows.Forms.ListView();
			this.lstvExtns = new System.Windows.Forms.ListView();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnViewOrder = new System.Windows.Forms.Button();
			this.btnDisplayOrder = new System.Windows.Forms.Button();
			this.btnViewXml = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.labelName.Location = new System.Drawing.Point(8, 11);
			this.labelName.Size = new System.Drawing.Size(88, 16);
			this.textBoxName.Location = new System.Drawing.Point(100, 8);
			this.textBoxName.Size = new System.Drawing.Size(300, 20);
			this.labelDescription.Location = new System.Drawing.Point(8, 37);
			this.labelDescription.Size = new System.Drawing.Size(88, 16);
			this.textBoxDescription.Location = new System.Drawing.Point(100, 34);
			this.textBoxDescription.Size = new System.Drawing.Size(300, 20);
			this.labelUrn.Location = new System.Drawing.Point(8, 63);
			this.labelUrn.Size = new System.Drawing.Size(88, 16);
			this.textBoxUrn.Location = new System.Drawing.Point(100, 60);
			this.textBoxUrn.Size = new System.Drawing.Size(300, 20);
			this.textBoxUrn.ReadOnly = true;
			this.labelStatus.Location = new System.Drawing.Point(8, 89);
			this.labelStatus.Size = new System.Drawing.Size(88, 16);
			this.comboBoxStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStatus.Location = new System.Drawing.Point(100, 86);
			this.comboBoxStatus.Size = new System.Drawing.Size(120, 21);
			this.checkBoxFullDisplayName.Location = new System.Drawing.Point(230, 86);
			this.checkBoxFullDisplayName.Size = new System.Drawing.Size(170, 20);

			this.listViewProps.FullRowSelect = true;
			this.listViewProps.View = System.Windows.Forms.View.Details;
			this.listViewProps.Location = new System.Drawing.Point(8, 116);
			this.listViewProps.Size = new System.Drawing.Size(260, 180);
			this.lstvExtns.View = System.Windows.Forms.View.Details;
			this.lstvExtns.Location = new System.Drawing.Point(272, 116);
			this.lstvExtns.Size = new System.Drawing.Size(128, 180);
			this.listViewProps.DoubleClick += new System.EventHandler(this.btnEdit_Click);

			this.btnAdd.Location = new System.Drawing.Point(8, 304);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnEdit.Location = new System.Drawing.Point(88, 304);
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			this.btnRemove.Location = new System.Drawing.Point(168, 304);
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			this.btnViewOrder.Location = new System.Drawing.Point(8, 334);
			this.btnViewOrder.Size = new System.Drawing.Size(120, 23);
			this.btnViewOrder.Click += new System.EventHandler(this.btnViewOrder_Click);
			this.btnDisplayOrder.Location = new System.Drawing.Point(134, 334);
			this.btnDisplayOrder.Size = new System.Drawing.Size(120, 23);
			this.btnDisplayOrder.Click += new System.EventHandler(this.btnDisplayOrder_Click);
			this.btnViewXml.Location = new System.Drawing.Point(260, 334);
			this.btnViewXml.Size = new System.Drawing.Size(120, 23);
			this.btnViewXml.Click += new System.EventHandler(this.btnViewXml_Click);

			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(244, 370);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(325, 370);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(408, 402);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelName, this.textBoxName,
																		  this.labelDescription, this.textBoxDescription,
																		  this.labelUrn, this.textBoxUrn,
																		  this.labelStatus, this.comboBoxStatus, this.checkBoxFullDisplayName,
																		  this.listViewProps, this.lstvExtns,
																		  this.btnAdd, this.btnEdit, this.btnRemove,
																		  this.btnViewOrder, this.btnDisplayOrder, this.btnViewXml,
																		  this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
