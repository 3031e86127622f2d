/*
 * Modal dialog that splits a schema's properties into an ordered "viewed" list and an "unviewed"
 * list, then writes the chosen order back to the schema. The constructor fills both ListBoxes from
 * the schema, sorted by ViewByOrder, and then selects the first item in each. Add, remove and move
 * actions shift CurrentSchemaProp items between the lists and renumber ViewByOrder on the PropSpec
 * each item holds. OK sends every property back through schema.EditProp. Both lists record the
 * mouse-down point so a double-click only acts when it lands on the selected item.
 */
namespace LansaRel.Admin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using LansaRel.Core;
	using System.ComponentModel;


	internal class PropertyViewOrder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblViewableProps;
		private System.Windows.Forms.Button btnMoveDown;
		private System.Windows.Forms.Button btnMoveUp;
		private System.Windows.Forms.Label lblAvailableProps;
		private System.Windows.Forms.Button btnAddToViewOrder;
		private System.Windows.Forms.Button btnRemoveViewOrder;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Last mouse-down position, relative to whichever list was pressed. Both lists share one
		/// handler, so these hold the most recent press in either list.
		/// </summary>
		private int xClick = 0;
		private int yClick = 0;
		private System.ComponentModel.Container components = null;
		private LansaRel.Core.Schema schema;
		private System.Windows.Forms.ListBox listViewedProps;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox listUnviewedProps;
		
		public PropertyViewOrder(LansaRel.Core.Schema schema)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent, because it sets Text on the controls created there.
			LoadResources();

			this.schema = schema;
			FillSchemaProperties();
			// Runs after the lists are filled, since it depends on their item counts.
			SetSelections();
		}
		

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblViewableProps = new System.Windows.Forms.Label();
			this.btnMoveDown = new System.Windows.Forms.Button();
			this.btnMoveUp = new System.Windows.Forms.Button();
			this.listViewedProps = new System.Windows.Forms.ListBox();
			this.lblAvailableProps = new System.Windows.Forms.Label();
			this.btnAddToViewOrder = new System.Windows.Forms.Button();
			this.btnRemoveViewOrder = new System.Windows.Forms.Button();
			this.listUnviewedProps = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(215, 277);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			// 
			// lblViewableProps
			// 
			this.lblViewableProps.Location = new System.Drawing.Point(216, 8);
			this.lblViewableProps.Name = "lblViewableProps";
			this.lblViewableProps.TabIndex = 4;
			this.lblViewableProps.Text = "lblViewableProps";
			this.lblViewableProps.Size = new System.Drawing.Size(160, 16);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Enabled = false;
			this.btnMoveDown.Location = new System.Drawing.Point(301, 240);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.TabIndex = 7;
			this.btnMoveDown.Text = "btnMoveDown";
			this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Enabled = false;
			this.btnMoveUp.Location = new System.Drawing.Point(216, 240);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.TabIndex = 6;
			this.btnMoveUp.Text = "btnMoveUp";
			this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
			// 
			// listViewedProps
			// 
			this.listViewedProps.Location = new System.Drawing.Point(216, 24);
			this.listViewedProps.Name = "listViewedProps";
			this.listViewedProps.TabIndex = 5;
			this.listViewedProps.Size = new System.Drawing.Size(160, 212);
			this.listViewedProps.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewedProps_MouseDown);
			this.listViewedProps.DoubleClick += new System.EventHandler(this.listViewedProps_DoubleClick);
			this.listViewedProps.SelectedIndexChanged += new System.EventHandler(this.listViewedProps_SelectedIndexChanged);
			// 
			// lblAvailableProps
			// 
			this.lblAvailableProps.Location = new System.Drawing.Point(8, 8);
			this.lblAvailableProps.Name = "lblAvailableProps";
			this.lblAvailableProps.TabIndex = 0;
			this.lblAvailableProps.Text = "lblAvailableProps";
			this.lblAvailableProps.Size = new System.Drawing.Size(160, 16);
			// 
			// btnAddToViewOrder
			// 
			this.btnAddToViewOrder.Enabled = false;
			this.btnAddToViewOrder.Location = new System.Drawing.Point(176, 96);
			this.btnAddToViewOrder.Name = "btnAddToViewOrder";
			this.btnAddToViewOrder.TabIndex = 2;
			this.btnAddToViewOrder.Text = ">>";
			this.btnAddToViewOrder.Size = new System.Drawing.Size(32, 23);
			this.btnAddToViewOrder.Click += new System.EventHandler(this.btnAddToViewOrder_Click);
			// 
			// btnRemoveViewOrder
			// 
			this.btnRemoveViewOrder.Enabled = false;
			this.btnRemoveViewOrder.Location = new System.Drawing.Point(176, 128);
			this.btnRemoveViewOrder.Name = "btnRemoveViewOrder";
			this.btnRemoveViewOrder.TabIndex = 3;
			this.btnRemoveViewOrder.Text = "<<";
			this.btnRemoveViewOrder.Size = new System.Drawing.Size(32, 23);
			this.btnRemoveViewOrder.Click += new System.EventHandler(this.btnRemoveViewOrder_Click);
			// 
			// listUnviewedProps
			// 
			this.listUnviewedProps.Location = new System.Drawing.Point(8, 24);
			this.listUnviewedProps.Name = "listUnviewedProps";
			this.listUnviewedProps.TabIndex = 1;
			this.listUnviewedProps.Size = new System.Drawing.Size(160, 212);
			this.listUnviewedProps.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewedProps_MouseDown);
			this.listUnviewedProps.DoubleClick += new System.EventHandler(this.listUnviewedProps_DoubleClick);
			this.listUnviewedProps.SelectedIndexChanged += new System.EventHandler(this.listUnviewedProps_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(95, 277);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 9;
			this.btnOK.Text = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 23);
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(8, 270);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Size = new System.Drawing.Size(368, 3);
			// 
			// PropertyViewOrder
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 307);

			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblViewableProps);
			this.Controls.Add(this.btnMoveDown);
			this.Controls.Add(this.btnMoveUp);
			this.Controls.Add(this.listViewedProps);
			this.Controls.Add(this.lblAvailableProps);
			this.Controls.Add(this.btnAddToViewOrder);
			this.Controls.Add(this.btnRemoveViewOrder);
			this.Controls.Add(this.listUnviewedProps);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertyViewOrder";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

		private void LoadResources()
		{
			btnMoveDown.Text = RC.Labels.MoveDown;
			btnMoveUp.Text = RC.Labels.MoveUp;
			lblAvailableProps.Text = RC.ViewOrderDialogs.AvailableProps;
			lblViewableProps.Text = RC.ViewOrderDialogs.ViewableProps;
			btnAddToViewOrder.Text = RC.Labels.AddToList;
			btnRemoveViewOrder.Text = RC.Labels.RemoveFromList;
			btnCancel.Text = RC.Labels.Cancel;
			btnOK.Text = RC.Labels.OK;

			// init stuff
			this.Text = RC.ViewOrderDialogs.PropertyViewOrderTitle;
		}


		/// <summary>
		/// Move Up stays disabled because index 0 is selected. Setting SelectedIndex also raises
		/// the SelectedIndexChanged handlers, which recompute the same buttons.
		/// </summary>
		private void SetSelections()
		{
			if (this.listViewedProps.Items.Count > 0)
			{
				this.btnRemoveViewOrder.Enabled = true;
				this.listViewedProps.SelectedIndex = 0;
				if (this.listViewedProps.Items.Count > 1)
				{
					this.btnMoveDown.Enabled = true;
				}
			}

			if (this.listUnviewedProps.Items.Count > 0)
			{
				this.btnAddToViewOrder.Enabled = true;
				this.listUnviewedProps.SelectedIndex = 0;
			}
		}


		/// <summary>
		/// Properties with an empty name are skipped, and ViewByOrder -1 puts a property in the
		/// unviewed list. Viewed items are insertion-sorted: with existing orders 2 and 5, a
		/// property with order 4 goes before the 5, and one with order 7 reaches the last index and
		/// is appended. On a tie, the new item goes before the existing one.
		/// </summary>
		private void FillSchemaProperties()
		{
			Enumerator enumerator = schema.EnumProps();
			string curProp;
			Schema.PropSpec prop = null;

			// clear list boxes
			if (this.listViewedProps.Items.Count > 0)
				this.listViewedProps.Items.Clear();
			if (this.listUnviewedProps.Items.Count > 0)
				this.listUnviewedProps.Items.Clear();

			try
			{
				while(enumerator.MoveNext())
				{
					curProp = enumerator.Current.ToString();
					if (curProp != "")
					{
						prop = schema.GetProp(curProp);
						object currentSchemaProp = new CurrentSchemaProp(prop,prop.Label);
						if (prop.ViewByOrder == -1)
							this.listUnviewedProps.Items.Add(currentSchemaProp);
						else 
						{
							int lbcount = this.listViewedProps.Items.Count;
							if (lbcount == 0)
								this.listViewedProps.Items.Add(currentSchemaProp);
							else
							{
								for (int i=0; i<lbcount; ++i)
								{
									if (((CurrentSchemaProp)this.listViewedProps.Items[i]).SchemaProp.ViewByOrder >= prop.ViewByOrder)
									{
										this.listViewedProps.Items.Insert(i,currentSchemaProp);
										break;
									}
									else if (i == lbcount - 1)
									{
										this.listViewedProps.Items.Add(currentSchemaProp);
										break;
									}
								}
							}
						}
					}
				}
				// Compacts the sorted orders to 0..n-1, so 2, 4, 5 become 0, 1, 2. If an exception
				// occurs, the lists may be only partly filled when the message box shows.
				Set_ListPropViewedOrders();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}


		/// <summary>
		/// Makes each viewed property's ViewByOrder equal its list index, keeping orders contiguous
		/// after any insert, remove or swap.
		/// </summary>
		private void Set_ListPropViewedOrders()
		{
			Schema.PropSpec prop;
			for (int i=0; i<this.listViewedProps.Items.Count; ++i)
			{
				prop = ((CurrentSchemaProp)this.listViewedProps.Items[i]).SchemaProp;
				prop.ViewByOrder = i;
			}
		}


		/// <summary>
		/// The selected unviewed item is appended to the viewed list, so its order is simply the
		/// new last index and the other items need no renumbering.
		/// </summary>
		private void AddToViewOrder()
		{
			try 
			{
				if (this.listUnviewedProps.SelectedItems.Count > 0)
				{
					object curItem = this.listUnviewedProps.SelectedItem;
					this.listViewedProps.Items.Add(curItem);
					this.listViewedProps.SelectedIndex = this.listViewedProps.Items.Count - 1;
					int nextSel = this.listUnviewedProps.SelectedIndex;
					// Keeps the next selection in range. With 3 items and index 2 selected,
					// nextSel becomes 1. With index 0 selected it stays 0, which will be the item
					// that shifts up. With a single item it becomes -1, but then the list is empty
					// and no selection is set.
					if (nextSel >= this.listUnviewedProps.Items.Count - 1)
						nextSel--;
					this.listUnviewedProps.Items.Remove(curItem);
					if (this.listUnviewedProps.Items.Count > 0)
						this.listUnviewedProps.SelectedIndex = nextSel;

					Schema.PropSpec curProp =((CurrentSchemaProp)curItem).SchemaProp;
					curProp.ViewByOrder = this.listViewedProps.Items.Count - 1;
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}


		/// <summary>
		/// Mirror of AddToViewOrder. The removed property gets -1, and the remaining viewed items
		/// are renumbered to close the gap: orders 0, 1, 2 with 1 removed become 0, 1.
		/// </summary>
		private void RemoveViewOrder()
		{
			try
			{
				if (this.listViewedProps.SelectedItems.Count > 0) 
				{
					object curItem = this.listViewedProps.SelectedItem;
					this.listUnviewedProps.Items.Add(curItem);
					this.listUnviewedProps.SelectedIndex = this.listUnviewedProps.Items.Count - 1;
					int nextSel = this.listViewedProps.SelectedIndex;
					if (nextSel >= this.listViewedProps.Items.Count - 1)
						nextSel--; //be one below the last item
					this.listViewedProps.Items.Remove(curItem);
					if (this.listViewedProps.Items.Count > 0)
						this.listViewedProps.SelectedIndex = nextSel;

					Schema.PropSpec curProp = ((CurrentSchemaProp)curItem).SchemaProp;
					curProp.ViewByOrder = -1;
					Set_ListPropViewedOrders();
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
		}
		
		
		
		//-------------------------------------------------------------------------
		//-----------         CONTROL EVENT HANDLING
		//-------------------------------------------------------------------------


		private void btnAddToViewOrder_Click(object sender, System.EventArgs e)
		{
			// DateTime properties are refused with a message and stay in the unviewed list. OK is
			// enabled only after an actual add.
			CurrentSchemaProp prop =(CurrentSchemaProp)this.listUnviewedProps.SelectedItems[0];
			// Date fields cannot be made viewable.
			if (prop.SchemaProp.Type == eSchemaPropSpecType.DateTime)
			{
				MessageBox.Show(RC.Messages.ViewableTypeLimit,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			else 
			{			
				AddToViewOrder();
				this.btnOK.Enabled = true;
			}
		}


		private void btnRemoveViewOrder_Click(object sender, System.EventArgs e)
		{
			RemoveViewOrder();
			this.btnOK.Enabled = true;
		}


		/// <summary>
		/// Swaps the selected item with the one above it. For index 2: the item is removed,
		/// reinserted at 1, and reselected at 1. The handler is then called directly to refresh the
		/// button states, and the orders are renumbered.
		/// </summary>
		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			// item's moving up in the list of viewable ones, decrement
			int iCurrent = this.listViewedProps.SelectedIndex;
			if (iCurrent < 0)
				return;
			object curItem = this.listViewedProps.SelectedItem;
			this.listViewedProps.Items.RemoveAt(iCurrent);
			this.listViewedProps.Items.Insert(iCurrent-1,curItem);
			this.listViewedProps.SelectedIndex = iCurrent-1;

			this.listViewedProps_SelectedIndexChanged(sender,e);
			Set_ListPropViewedOrders();
			this.btnOK.Enabled = true;
		}


		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			// item's moving down in the list of viewable ones, increment
			int iCurrent = this.listViewedProps.SelectedIndex;
			if (iCurrent < 0)
				return;
			// Moves the item below up into the current slot rather than moving the selected item
			// down; the net effect is the same swap. With index 1 selected in 3 items, the item at
			// 2 goes to 1 and the selection becomes 2, the originally selected item.
			object curItem = this.listViewedProps.Items[iCurrent+1];
			this.listViewedProps.Items.RemoveAt(iCurrent+1);
			this.listViewedProps.Items.Insert(iCurrent,curItem);
			this.listViewedProps.SelectedIndex = iCurrent+1;

			this.listViewedProps_SelectedIndexChanged(sender,e);
			Set_ListPropViewedOrders();
			this.btnOK.Enabled = true;
		}


		private void listViewedProps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// if the first item is selected, you cannot move it up
			// disable move up on first item
			this.btnRemoveViewOrder.Enabled = (this.listViewedProps.SelectedIndex >= 0);
			// Move Down is only recomputed while something is selected; with no selection it keeps
			// its previous state.
			this.btnMoveUp.Enabled = (this.listViewedProps.SelectedIndex > 0);
			if (this.listViewedProps.SelectedIndex > -1)
				this.btnMoveDown.Enabled = (this.listViewedProps.SelectedIndex + 1 < this.listViewedProps.Items.Count);
		}


		/// <summary>
		/// Every property is written back by ID. Unviewed ones are set to -1 again before the
		/// write. OK starts disabled and is enabled only by an add, remove or move.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				Schema.PropSpec curProp;
				for (int i=0; i<this.listViewedProps.Items.Count; ++i)
				{
					curProp = ((CurrentSchemaProp)this.listViewedProps.Items[i]).SchemaProp;
					this.schema.EditProp(curProp.ID,curProp);
				}

				for (int i=0; i<this.listUnviewedProps.Items.Count; ++i)
				{
					curProp = ((CurrentSchemaProp)this.listUnviewedProps.Items[i]).SchemaProp;
					curProp.ViewByOrder = -1; //unviewable
					this.schema.EditProp(curProp.ID,curProp);
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
				// Replaces the button's OK result, so the caller sees the dialog as cancelled when
				// a write fails.
				this.DialogResult = DialogResult.Cancel;
			}
		}


		private void listUnviewedProps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnAddToViewOrder.Enabled = (this.listUnviewedProps.SelectedIndex >= 0);
		}


		private void listViewedProps_DoubleClick(object sender, System.EventArgs e)
		{
			// Compares the stored mouse-down point with the selected item's rectangle, so a
			// double-click on blank space below the items does nothing.
			if (this.listViewedProps.Items.Count > 0) 
				if (this.listViewedProps.GetItemRectangle(this.listViewedProps.SelectedIndex).Contains(xClick,yClick))
				{
					RemoveViewOrder();
					this.btnOK.Enabled = true;
				}
		}


		private void listUnviewedProps_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.listUnviewedProps.Items.Count > 0) 
				if (this.listUnviewedProps.GetItemRectangle(this.listUnviewedProps.SelectedIndex).Contains(xClick,yClick))
				{
					// Goes through the button handler so the DateTime check also applies to
					// double-clicks.
					this.btnAddToViewOrder_Click(sender,e);
				}
		}


		/// <summary>
		/// The coordinates are relative to the list control, matching the space that
		/// GetItemRectangle uses.
		/// </summary>
		private void listViewedProps_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			xClick = e.X;
			yClick = e.Y;
		}
	}


	/// <summary>
	/// Pairs a PropSpec with its label. ToString supplies the text the ListBox shows.
	/// </summary>
	internal class CurrentSchemaProp
	{
		private Schema.PropSpec schemaProp;
		private string label;


		public CurrentSchemaProp(Schema.PropSpec schemaProp, string sLabel)
		{
			this.schemaProp = schemaProp;
			this.label = sLabel;
		}


		public Schema.PropSpec SchemaProp
		{
			get 
			{
				return this.schemaProp;
			}
		}


		public string Label
		{
			get
			{
				return this.label;
			}
		}

		public override string ToString()
		{
			return label;
		}


		public override int GetHashCode()
		{
			return Label.GetHashCode();
		}


		/// <summary>
		/// Equality is by label alone, so two properties with the same label count as equal
		/// wherever the lists search by item, such as Items.Remove.
		/// </summary>
		public override bool Equals(Object o)
		{
			return (Label == ((CurrentSchemaProp)o).Label);
		}
	}
}
