/*
 * Edits disposal settings for a record and for each of its Infos, using a tree, a separate
 * DisposalVeiw editor and a read-only calendar that shows the resulting date. The tree has two
 * roots: key "-1" for the record and key "0", whose children are the Infos, each tagged with its
 * name. RefreshData rebuilds those children and subscribes to the Infos collection, so adds,
 * renames and removals update the tree as they happen; Dispose unsubscribes. FillList does nothing
 * until CreateViewWindow has created the editor. After that, each selection loads values into the
 * editor, and OnValueChange writes edits back and refreshes the calendar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Controls;

namespace LansaRel.Record.Viewer
{
	/// <summary>
	/// CreateViewWindow builds the separate editor panel; this control itself holds only the tree,
	/// the heading and the calendar.
	/// </summary>
	internal class DisposalControl: RecordViewItemControl, ICustomView
	{
        /// <summary>
        /// Created in CreateViewWindow and null before it; FillList returns early while it is null.
        /// </summary>
        private DisposalVeiw disposalView;
		/// <summary>
		/// Shown in place of the editor when the Info root (key "0") is selected.
		/// </summary>
		private System.Windows.Forms.Label infoRootLabel;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Disabled in the designer, so it only displays the date that FillList or OnValueChange
        /// works out.
        /// </summary>
        private System.Windows.Forms.MonthCalendar monthCalendar1;
        private GradientLable label1;
        private System.Windows.Forms.TreeView treeView1;




		/// <summary>
		/// Builds the two roots with the Expired icon (image 0): the record at key "-1" first, then
		/// the Infos at key "0", so Nodes[0] is the record node. The FillList inside RefreshData
		/// does nothing here because no editor exists yet.
		/// </summary>
		public DisposalControl(LansaRelRecordView parent) :  base(parent)
		{
			InitializeComponent();

            label1.Visible = treeView1.Visible = false;
            treeView1.ImageList = new ImageList();
			treeView1.ImageList.Images.Add(new Icon(RC.IconPath + "Expired.ico"));
			treeView1.ImageList.Images.Add(new Icon(RC.IconPath + "Information.ico"));
			treeView1.Nodes.Add((-1).ToString(), "Record Disposal", 0);
			treeView1.Nodes.Add("0", "Info Disposal", 0);
			RefreshData();			
        }

		/// <summary>
		/// Handles a rename. For Information items, oldValue is the previous name and is used to
		/// find the node; Text and Tag then both take the new name, so later lookups by name still
		/// match.
		/// </summary>
		private void Infos_ItemChanged(object item, Record.BaseEntry.eCategory category, object oldValue)
		{
            try
            {
                if (category == Record.BaseEntry.eCategory.Information)
                {
                    TreeNode node = treeView1.Nodes["0"];
                    Info inf = (Info)item;
                    TreeNode tn = FindNode((string)oldValue);
                    tn.Text = inf.Name;
                    tn.Tag = inf.Name;
                }
            }
            catch (Exception exp)
            {
                ExceptionWrapper.ShowExp(exp);
            }
		}

		/// <summary>
		/// Searches only the Info root's direct children, comparing tags without regard to case,
		/// and returns the first match or else the Info root itself. For example, with children
		/// tagged "Alpha" and "Beta", FindNode("beta") returns the Beta node and FindNode("Gamma")
		/// returns the root.
		/// </summary>
		private TreeNode FindNode(string name)
		{
			TreeNode node = treeView1.Nodes["0"];
			foreach (TreeNode tn in node.Nodes)
			{
				if (string.Compare((string)tn.Tag, name, true) == 0)
				{
					node = tn;
					break;
				}
			}
			return node;
		}

		private void Infos_ItemAdded(object item)
		{
            try
            {
                TreeNode root = treeView1.Nodes["0"];
                Info i = (Info)item;
                // Info nodes use image 1 (Information) both normally and when selected, and get an
                // empty key, so they are found by Tag rather than by key.
                TreeNode tn = root.Nodes.Add("", i.Name, 1, 1);
                tn.Tag = i.Name;
            }
            catch (Exception exp)
            {
                ExceptionWrapper.ShowExp(exp);
            }
        }

        private void Infos_ItemRemoved(object item)
        {
            try
            {
                TreeNode root = treeView1.Nodes["0"];
                Info i = (Info)item;
                TreeNode node = FindNode(i.Name);
                // FindNode returns the root when no child matches, and this check keeps the root
                // from being removed in that case.
                if (node != root)
                    node.Remove();
            }
            catch (Exception exp)
            {
                ExceptionWrapper.ShowExp(exp);
            }
        }

		/// <summary>
		/// Rebuilds the Info children in collection order, then reloads the editor for the current
		/// selection.
		/// </summary>
		public void RefreshData()
		{
			TreeNode root = treeView1.Nodes["0"];
			root.Nodes.Clear();
			foreach (Info i in Parent.lansaRelRecord.Infos)
				root.Nodes.Add("", i.Name, 1, 1).Tag = i.Name;

			root.Expand();			

			FillList();

			// Handlers from an earlier call are removed before these three are added.
			Parent.lansaRelRecord.Infos.ItemAdded	   -= new Record.Updateable.ItemAddEventHandler(Infos_ItemAdded);
			Parent.lansaRelRecord.Infos.ItemChanged  -= new Record.Updateable.ItemChangeEventHandler(Infos_ItemChanged);
			Parent.lansaRelRecord.Infos.ItemRemoved  -= new Record.Updateable.ItemRemoveEventHandler(Infos_ItemRemoved);
			Parent.lansaRelRecord.Infos.ItemAdded	   += new Record.Updateable.ItemAddEventHandler(Infos_ItemAdded);
			Parent.lansaRelRecord.Infos.ItemChanged  += new Record.Updateable.ItemChangeEventHandler(Infos_ItemChanged);
			Parent.lansaRelRecord.Infos.ItemRemoved  += new Record.Updateable.ItemRemoveEventHandler(Infos_ItemRemoved);
        }

		public void SelectItem(string name)
		{
		}

		/// <summary>
		/// The DisposalVeiw and the placeholder label both fill the same panel, and FillList
		/// switches which one is visible. Edits made in the view come back through OnValueChange.
		/// </summary>
		public Control CreateViewWindow()
		{
			DisposalVeiw.ValueChange vc = new DisposalVeiw.ValueChange(OnValueChange);

            disposalView = new DisposalVeiw(vc);
            disposalView.BorderStyle = BorderStyle.FixedSingle;
            disposalView.BackColor = SystemColors.Window;

			Panel ret = new Panel();
            disposalView.Dock = DockStyle.Fill;
            disposalView.BackColor = SystemColors.Window;
			ret.Controls.Add(disposalView);

			infoRootLabel = new Label();
			infoRootLabel.Text = "Please select an Info";
			infoRootLabel.Dock = DockStyle.Fill;
			infoRootLabel.Visible = false;
            infoRootLabel.BorderStyle = BorderStyle.FixedSingle;
            infoRootLabel.BackColor = SystemColors.Window;
			infoRootLabel.Padding = new Padding(6, 9, 0, 0);
			ret.Controls.Add(infoRootLabel);
			treeView1.Nodes["0"].Expand();
			// Selecting the record node raises AfterSelect, which runs FillList now that the
			// editor exists. The FillList call below covers the case where a node was already
			// selected.
			if (treeView1.SelectedNode == null)
			{		
				treeView1.SelectedNode = treeView1.Nodes[0];
			}

			FillList();			

			return ret;
		}

		/// <summary>
		/// Applies one named field to the selected node's DisposalData (the record's own for key
		/// "-1", otherwise the Info found by node text), then works out the date again for the
		/// calendar. The name strings must match what DisposalVeiw sends. A parse or conversion
		/// error goes to the catch and is shown, and the field keeps its earlier value.
		/// </summary>
		private void OnValueChange(string name, string value)
		{
            try{
			if (treeView1.SelectedNode == null)
				return;

			DisposalData data;
			Info i = null;
			if (treeView1.SelectedNode == treeView1.Nodes["-1"])
			{
				data = Parent.lansaRelRecord.Disposal;
			}
			else
			{
				i = Parent.lansaRelRecord.Infos[treeView1.SelectedNode.Text];
				data = i.Disposal;
			}
			if (name == "offset")
			{
				data.Offset = Convert.ToInt32(value);
			}
			if (name == "specificDate")
			{
				data.Date = DateTime.Parse(value);
			}
			if (name == "offsetType")
			{
				data.OffsetType = (DisposalData.eOffsetType)Enum.Parse(typeof(DisposalData.eOffsetType), value);				
			}
			if (name == "baseDate")
			{
				data.BaseDate = (DisposalData.eBaseDate)Enum.Parse(typeof(DisposalData.eBaseDate), value);				
			}
			if (name == "Inherited")
			{
				i.IsDisposalInherited = Convert.ToBoolean(value);
				if (i.Disposal == null)
					i.Disposal.Set(1, DisposalData.eOffsetType.Day, DisposalData.eBaseDate.Creation);
			}
			if (name == "AutoDisposal")
			{
				data.DisposalManager = Convert.ToBoolean(value);
			}
			// For the record, a Specified base date is shown as stored; otherwise the record
			// calculates the date. Info nodes always use the Info's own calculation.
			DateTime dtRef;
			if (treeView1.SelectedNode == treeView1.Nodes["-1"])
			{
				if (data.BaseDate == DisposalData.eBaseDate.Specified)
				{
					dtRef = data.Date;
				}
				else
				{
					dtRef = Parent.lansaRelRecord.CalculateDisposalDate();
				}
			}
			else
			{
				dtRef = i.CalculateDisposalDate();
			}
			monthCalendar1.SetDate(dtRef);
                }catch(Exception exp)
                {
                    ExceptionWrapper.ShowExp(exp);
                }
			
		}
		
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			FillList();
		}

		/// <summary>
		/// Loads the selected node into the editor. The Info root shows the placeholder, while the
		/// record root and the Info children show the editor. Once the editor exists, a node must
		/// be selected.
		/// </summary>
		private void FillList()
		{
			if (Parent.lansaRelRecord.Disposal == null || disposalView == null)
				return;

			// Reset first, so a node that sets no OffsetType shows Day. For an inherited Info this
			// is the only field reset; the other fields keep the previous node's values.
			disposalView.OffsetType = DisposalData.eOffsetType.Day;

			if (treeView1.SelectedNode.Parent == null)
			{
				if (treeView1.SelectedNode == treeView1.Nodes["0"])
				{
					disposalView.Visible = false;
					infoRootLabel.Visible = true;
					return;
				}
				infoRootLabel.Visible = false;
				disposalView.Visible = true;
				disposalView.IsRecord = true;
				DisposalData data = Parent.lansaRelRecord.Disposal;
				disposalView.Offset = data.Offset;
				disposalView.OffsetType = data.OffsetType;
				disposalView.BaseDate = data.BaseDate;
				disposalView.DisposalManager = data.DisposalManager;
				// SpecifiedDate is set only for a Specified base date, but the calendar shows
				// data.Date either way.
				if (data.BaseDate == DisposalData.eBaseDate.Specified)
				{
					disposalView.SpecifiedDate = data.Date;
				}
				monthCalendar1.SetDate(data.Date);
			}
			else
			{
				infoRootLabel.Visible = false;
				disposalView.Visible = true;
				disposalView.IsRecord = false;
				Info i = Parent.lansaRelRecord.Infos[treeView1.SelectedNode.Text];                
				if (!i.IsDisposalInherited)
				{
					disposalView.Offset = i.Disposal.Offset;
					disposalView.OffsetType = i.Disposal.OffsetType;
					disposalView.BaseDate = i.Disposal.BaseDate;
					disposalView.DisposalManager = i.Disposal.DisposalManager;
					if (i.Disposal.BaseDate == DisposalData.eBaseDate.Specified)
					{
						disposalView.SpecifiedDate = i.Disposal.Date;
					}
					monthCalendar1.SetDate(i.Disposal.Date);
					disposalView.DisposalInherited = false;
				}
				else
				{
					disposalView.DisposalInherited = i.IsDisposalInherited;
				}
			}				
        }

        /// <summary>
        /// Removing handlers with new delegate instances works because delegates with the same
        /// target and method compare equal. Without this step, the Infos collection would go on
        /// calling into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                Parent.lansaRelRecord.Infos.ItemAdded   -= new Record.Updateable.ItemAddEventHandler(Infos_ItemAdded);
                Parent.lansaRelRecord.Infos.ItemChanged -= new Record.Updateable.ItemChangeEventHandler(Infos_ItemChanged);
                Parent.lansaRelRecord.Infos.ItemRemoved -= new Record.Updateable.ItemRemoveEventHandler(Infos_ItemRemoved);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The calendar, heading and tree are added in reverse of their visual order because
        /// docking is laid out starting from the last control added. The calendar docks at the top,
        /// the heading sits under it, and the tree fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
            this.label1 = new LansaRel.Controls.GradientLable();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // monthCalendar1
            // 
            this.monthCalendar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.monthCalendar1.Enabled = false;
            this.monthCalendar1.Location = new System.Drawing.Point(0, 0);
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.ShowToday = false;
            this.monthCalendar1.ShowTodayCircle = false;
            this.monthCalendar1.TabIndex = 0;
            this.monthCalendar1.TitleBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.monthCalendar1.TitleForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // label1
            // 
            this.label1.BackColorGradientBegin = System.Drawing.Color.FromArgb(((int)(((byte)(196)))), ((int)(((byte)(218)))), ((int)(((byte)(250)))));
            this.label1.BackColorGradientEnd = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 155);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "All Disposal";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // treeView1
            // 
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(0, 173);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(200, 127);
            this.treeView1.TabIndex = 2;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // DisposalControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.monthCalendar1);
            this.Name = "DisposalControl";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);

        }
    }
}
