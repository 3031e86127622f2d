using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Core;

namespace LansaRel.Admin
{
	/// <summary>
	/// Which business schemas the view-by list offers, and in what order: a schema's ViewByOrder
	/// is its position in the viewable list, or -1 when it is not viewable.
	/// </summary>
	internal class SchemaViewOrder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelAvailable;
		private System.Windows.Forms.ListBox listAvailable;
		private System.Windows.Forms.Label labelViewable;
		private System.Windows.Forms.ListBox listViewable;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public SchemaViewOrder()
		{
			InitializeComponent();

			this.Text = RC.ViewOrderDialogs.SchemaViewOrderTitle;
			labelAvailable.Text = RC.ViewOrderDialogs.AvailableSchemas;
			labelViewable.Text = RC.ViewOrderDialogs.ViewableSchemas;
			btnAdd.Text = RC.Labels.AddToList;
			btnRemove.Text = RC.Labels.RemoveFromList;
			btnMoveUp.Text = RC.Labels.MoveUp;
			btnMoveDown.Text = RC.Labels.MoveDown;
			btnOK.Text = RC.Labels.OK;
			btnCancel.Text = RC.Labels.Cancel;

			FillSchemas();
		}

		void FillSchemas()
		{
			ArrayList viewable = new ArrayList();
			Enumerator schemas = GlobalDefinitions.peerInfo.Peer.Schemas.Enum();
			while (schemas.MoveNext())
			{
				Schema schema = (Schema)schemas.Current;
				if (schema.Type != eSchemaType.Business)
					continue;
				if (schema.ViewByOrder == -1)
					listAvailable.Items.Add(new CurrentSchema(schema, schema.Label));
				else
					viewable.Add(schema);
			}
			viewable.Sort(new ViewByOrderComparer());
			foreach (Schema schema in viewable)
				listViewable.Items.Add(new CurrentSchema(schema, schema.Label));
		}

		class ViewByOrderComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((Schema)x).ViewByOrder.CompareTo(((Schema)y).ViewByOrder);
			}
		}

		static void MoveSelected(ListBox from, ListBox to)
		{
			object item = from.SelectedItem;
			if (item == null)
				return;
			from.Items.Remove(item);
			to.SelectedIndex = to.Items.Add(item);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			MoveSelected(listAvailable, listViewable);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			MoveSelected(listViewable, listAvailable);
		}

		private void btnMove_Click(object sender, EventArgs e)
		{
			int index = listViewable.SelectedIndex;
			int to = index + (sender == btnMoveUp ? -1 : 1);
			if (index < 0 || to < 0 || to >= listViewable.Items.Count)
				return;
			object item = listViewable.Items[index];
			listViewable.Items.RemoveAt(index);
			listViewable.Items.Insert(to, item);
			listViewable.SelectedIndex = to;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
				for (int i = 0; i < listViewable.Items.Count; i++)
					SetViewByOrder(schemas, ((CurrentSchema)listViewable.Items[i]).Schema, i);
				foreach (CurrentSchema cs in listAvailable.Items)
					SetViewByOrder(schemas, cs.Schema, -1);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.DialogResult = DialogResult.Cancel;
			}
		}

		static void SetViewByOrder(Schemas schemas, Schema schema, int order)
		{
			if (schema.ViewByOrder == order)
				return;
			schema.ViewByOrder = order;
			schemas.Update(schema);
		}

		private void InitializeComponent()
		{
			this.labelAvailable = new System.Windows.Forms.Label();
			this.listAvailable = new System.Windows.Forms.ListBox();
			this.labelViewable = new System.Windows.Forms.Label();
			this.listViewable = new System.Windows.Forms.ListBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.labelAvailable.Location = new System.Drawing.Point(8, 8);
			this.labelAvailable.Size = new System.Drawing.Size(160, 16);
			this.listAvailable.Location = new System.Drawing.Point(8, 26);
			this.listAvailable.Size = new System.Drawing.Size(160, 212);
			this.labelViewable.Location = new System.Drawing.Point(264, 8);
			this.labelViewable.Size = new System.Drawing.Size(160, 16);
			this.listViewable.Location = new System.Drawing.Point(264, 26);
			this.listViewable.Size = new System.Drawing.Size(160, 212);

			this.btnAdd.Location = new System.Drawing.Point(176, 60);
			this.btnAdd.Size = new System.Drawing.Size(80, 23);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnRemove.Location = new System.Drawing.Point(176, 90);
			this.btnRemove.Size = new System.Drawing.Size(80, 23);
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			this.btnMoveUp.Location = new System.Drawing.Point(176, 150);
			this.btnMoveUp.Size = new System.Drawing.Size(80, 23);
			this.btnMoveUp.Click += new System.EventHandler(this.btnMove_Click);
			this.btnMoveDown.Location = new System.Drawing.Point(176, 180);
			this.btnMoveDown.Size = new System.Drawing.Size(80, 23);
			this.btnMoveDown.Click += new System.EventHandler(this.btnMove_Click);

			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(268, 250);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(349, 250);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(432, 282);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelAvailable, this.listAvailable,
																		  this.labelViewable, this.listViewable,
																		  this.btnAdd, this.btnRemove, this.btnMoveUp, this.btnMoveDown,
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
