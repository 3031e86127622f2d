/*
 * Lets the user reorder either the business schemas of the current peer (when built with a null
 * schema) or the properties of one schema, by moving entries up and down in a single list box. The
 * constructor picks the mode, sets captions, and fills the list sorted by each entry's current
 * DisplayOrder. The move buttons swap neighbouring entries and enable OK, and the selection
 * handler keeps the move buttons in step with the selection. On OK, each entry's list index
 * becomes its new DisplayOrder: changed schemas are sent to the peer, and properties are written
 * back into the given schema through EditProp.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Core;

namespace LansaRel.Admin
{
	internal class DisplayOrderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListBox listPropsSchemas;
		private System.Windows.Forms.Label lblPropsSchemas;
		private LansaRel.Core.Schema schema = null; // null only if we are ordering schemas
		/// <summary>
		/// Schemas whose DisplayOrder SetSchemasDisplayOrder changed, each held once, later sent to
		/// the peer by UpdateSchemasDisplayOrders.
		/// </summary>
		private System.Collections.ArrayList ChangingSchemas = new ArrayList();

		public DisplayOrderForm(LansaRel.Core.Schema schema)
		{
			InitializeComponent();

			this.schema = schema;

			// LoadRC reads the schema field to choose captions, so the field must be assigned
			// before this call.
			LoadRC();
			if(schema == null)
				FillSchemas();
			else
				FillProperties();
		}

		private void LoadRC()
		{
			if(schema == null)
			{
				Text = RC.DisplayOrderDialog.SchemaDisplayOrdersTitle;
				lblPropsSchemas.Text = RC.DisplayOrderDialog.Schemas + ":";
			}
			else
			{
				Text = RC.DisplayOrderDialog.PropertyDisplayOrderTitle;
				lblPropsSchemas.Text = RC.DisplayOrderDialog.SchemaProperties + ":";
			}

			btnMoveDown.Text = RC.Labels.MoveDown;
			btnMoveUp.Text = RC.Labels.MoveUp;
			btnOK.Text = RC.Labels.OK;
			btnCancel.Text = RC.Labels.Cancel;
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
            this.listPropsSchemas = new System.Windows.Forms.ListBox();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.lblPropsSchemas = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listPropsSchemas
            // 
            this.listPropsSchemas.Location = new System.Drawing.Point(24, 24);
            this.listPropsSchemas.Name = "listPropsSchemas";
            this.listPropsSchemas.Size = new System.Drawing.Size(168, 212);
            this.listPropsSchemas.TabIndex = 1;
            this.listPropsSchemas.SelectedIndexChanged += new System.EventHandler(this.listPropsSchemas_SelectedIndexChanged);
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Enabled = false;
            this.btnMoveUp.Location = new System.Drawing.Point(205, 24);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.TabIndex = 2;
            this.btnMoveUp.Text = "btnMoveUp";
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Enabled = false;
            this.btnMoveDown.Location = new System.Drawing.Point(205, 56);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.TabIndex = 3;
            this.btnMoveDown.Text = "btnMoveDown";
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // lblPropsSchemas
            // 
            this.lblPropsSchemas.Location = new System.Drawing.Point(24, 8);
            this.lblPropsSchemas.Name = "lblPropsSchemas";
            this.lblPropsSchemas.Size = new System.Drawing.Size(160, 16);
            this.lblPropsSchemas.TabIndex = 0;
            this.lblPropsSchemas.Text = "lblPropsSchemas";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(120, 242);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "btnCancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(24, 242);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // DisplayOrderForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(290, 272);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblPropsSchemas);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.listPropsSchemas);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DisplayOrderForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DisplayOrderForm";
            this.ResumeLayout(false);

        }
		#endregion

		private void FillSchemas()
		{
			// Without a peer the list stays empty and the buttons keep their designer state,
			// disabled.
			if(GlobalDefinitions.peerInfo.Peer == null)
				return;

			LansaRel.Core.Schemas schemas = new LansaRel.Core.Schemas( GlobalDefinitions.peerInfo.Peer );
			LansaRel.Core.Enumerator schemaEnumerator = schemas.Enum(); 

			listPropsSchemas.Items.Clear();
			try
			{
				while( schemaEnumerator.MoveNext() )
				{
					LansaRel.Core.Schema schema = (LansaRel.Core.Schema)schemaEnumerator.Current;
					if(schema.Type == eSchemaType.Business)
					{
						int count = listPropsSchemas.Items.Count;
						// Builds the list as an insertion sort. Entries with DisplayOrder -1 are
						// appended in arrival order. Others go before the first entry whose order
						// is equal or higher, or at the end if there is none. For arriving orders
						// 2, 0, -1, 1 the list grows [2], [0,2], [0,2,-1], [0,1,2,-1].
						if( schema.DisplayOrder == -1 || count == 0)
							listPropsSchemas.Items.Add( new CurrentSchema( schema, schema.Label ) );
						else
						{
							for( int i = 0; i < count; i++)
							{ 
								if(((CurrentSchema)listPropsSchemas.Items[i]).Schema.DisplayOrder >= schema.DisplayOrder)
								{
									listPropsSchemas.Items.Insert( i, new CurrentSchema(schema, schema.Label));
									break;
								}

								if( i == count - 1)
									listPropsSchemas.Items.Add( new CurrentSchema( schema, schema.Label ) );
							}
						}
					}
				}

				// Selecting index 0 raises SelectedIndexChanged. With an empty list the handler is
				// called directly so the move buttons still match the empty selection.
				if(listPropsSchemas.Items.Count > 0)
					listPropsSchemas.SelectedIndex = 0;
				else
					listPropsSchemas_SelectedIndexChanged(this, new EventArgs());
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void FillProperties()
		{
			LansaRel.Core.Enumerator propsEnumerator = schema.EnumProps();
			string p;
			LansaRel.Core.Schema.PropSpec ps = null;

			listPropsSchemas.Items.Clear();
			try
			{
				while( propsEnumerator.MoveNext() )
				{
					p = propsEnumerator.Current.ToString();
					if(p == "")
						continue;

					ps = schema.GetProp(p);
					object item = new CurrentSchemaProp( ps, ps.Label );

					int count = listPropsSchemas.Items.Count;
					// Same insertion ordering as FillSchemas, keyed on the property's
					// DisplayOrder.
					if( ps.DisplayOrder == -1 || count == 0)
						listPropsSchemas.Items.Add( item );
					else
					{
						for( int i = 0; i < count; i++)
						{
							if(((CurrentSchemaProp)listPropsSchemas.Items[i]).SchemaProp.DisplayOrder >= ps.DisplayOrder)
							{
								listPropsSchemas.Items.Insert( i, item );
								break;
							}

							if( i == count - 1)
								listPropsSchemas.Items.Add( item );
						}
					}
				}
				if(listPropsSchemas.Items.Count > 0)
					listPropsSchemas.SelectedIndex = 0;
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			int index = listPropsSchemas.SelectedIndex;
			// The top entry (index 0) cannot move up, and neither can an empty selection (-1).
			if(index <= 0)
				return;

			object o = listPropsSchemas.SelectedItem;
			// Removing and reinserting the selected object moves it one place up. The selection is
			// then put back on its new index.
			listPropsSchemas.Items.RemoveAt(index);
			listPropsSchemas.Items.Insert( index - 1, o );

			// OK is enabled only after a move here or in btnMoveDown_Click, so an unchanged order
			// is never saved.
			btnOK.Enabled = true;
			listPropsSchemas.SelectedIndex = index - 1;
			listPropsSchemas_SelectedIndexChanged(this, new EventArgs());
		}

		private void listPropsSchemas_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnMoveUp.Enabled = listPropsSchemas.SelectedIndex > 0;
			// Move down is recomputed only while something is selected. With no selection it keeps
			// its previous state.
			if(listPropsSchemas.SelectedIndex > -1)
				btnMoveDown.Enabled = listPropsSchemas.SelectedIndex + 1 < listPropsSchemas.Items.Count;
		}

		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			int index = listPropsSchemas.SelectedIndex;
			if(index < 0 || index >= listPropsSchemas.Items.Count - 1)
				return;

			// The entry below the selection is lifted out and reinserted above it, which gives the
			// same swap. The selection then follows to index + 1.
			object o = listPropsSchemas.Items[index + 1];
			listPropsSchemas.Items.RemoveAt(index + 1);
			listPropsSchemas.Items.Insert( index, o );

			btnOK.Enabled = true;
			listPropsSchemas.SelectedIndex = index + 1;
			listPropsSchemas_SelectedIndexChanged(this, new EventArgs());
		}

		private void SetSchemasDisplayOrder()
		{
			for(int i = 0; i < listPropsSchemas.Items.Count; i++)
			{
				CurrentSchema cs = (CurrentSchema)listPropsSchemas.Items[i];
				// Only schemas whose stored order differs from their list index are renumbered and
				// queued, so unchanged schemas are not sent to the peer. Example: list [A(0),
				// C(2), B(1)] queues C as 1 and B as 2.
				if(cs.Schema.Type == eSchemaType.Business && cs.Schema.DisplayOrder != i)
				{
					cs.Schema.DisplayOrder = i;
					if(!ChangingSchemas.Contains( cs.Schema ) )
						ChangingSchemas.Add( cs.Schema );
				}
			}
		}

		private void UpdateSchemasDisplayOrders()
		{
			foreach(LansaRel.Core.Schema schema in ChangingSchemas)
			{
				GlobalDefinitions.peerInfo.Peer.Schemas.Update(schema);
			}
		}

		private void SetPropertiesDisplayOrder()
		{
			for(int i = 0; i < listPropsSchemas.Items.Count; i++)
			{
				LansaRel.Core.Schema.PropSpec ps = ((CurrentSchemaProp)listPropsSchemas.Items[i]).SchemaProp;
				// Unlike schemas, every property is renumbered and written back, whether its order
				// changed or not.
				ps.DisplayOrder = i;
				schema.EditProp( ps.ID, ps );
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				if(schema == null)
				{
					SetSchemasDisplayOrder();
					UpdateSchemasDisplayOrders();	
				}
				else
					SetPropertiesDisplayOrder();
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// btnOK closes the dialog with DialogResult.OK. On failure the result is
				// overwritten with Cancel so the caller does not treat the new order as saved.
				DialogResult = DialogResult.Cancel;
			}
			this.Cursor = Cursors.Default;
		}
	}
}
