/*
 * Modal dialog that shows one audit row from the MMC result pane as read-only fields, with Up and
 * Down buttons that move through the pane and reload those fields. The constructor takes label
 * captions from the RC resource strings and values from columns 0 to 6 of the row it is given.
 * Each button handler asks the console's IResultData which row has focus, moves focus and
 * selection one index up or down, and offers to wrap at either end. It then asks for the focused
 * row again and reads its ResultItem from Component.resultItems by lParam. The pane's focus is the
 * only position the dialog uses, since it keeps no index of its own.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;


using Util = LansaRel.Util;
using LansaRel.Win32.MMC;

#endregion

namespace LansaRel.Admin
{
	/// <summary>
	/// Show Audit Properties
	/// </summary>
	internal class AuditProp : System.Windows.Forms.Form
	{
		// Form controls
		private System.Windows.Forms.TabControl tabControl;
		/// <summary>
		/// Each value TextBox sits at the same y position as its caption Label and is borderless
		/// and read-only, so it looks like a label but its text can still be selected and copied.
		/// </summary>
		private System.Windows.Forms.TabPage tabPage;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox lblDID;
		private System.Windows.Forms.TextBox lblIsSucc;
		private System.Windows.Forms.TextBox lblLogTime;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox lblAudit;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox lblACRID;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox lblVer;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label lblDes;
		private System.Windows.Forms.Label labeIsSuccess;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox lblLogDate;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;

		// Console
		private IConsole2 consol;

		// ResultItem
		private ResultItem item;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Create the Audit Properties
		/// </summary>
		/// <param name="item"></param>
		public AuditProp(ResultItem item, IConsole2 consol)
		{
			// The controls must exist before their Text can be set, so InitializeComponent has to
			// run first.
			this.InitializeComponent();
			this.consol = consol;
			this.item = item;

			//
			// Show Audit Properties in proper language.
			//
			this.btnUp.Text				= RC.Labels.Up;
			this.btnDown.Text			= RC.Labels.Down;
			this.label1.Text			= RC.Labels.Name + ":";
			this.label12.Text			= RC.Labels.Version + ":";
			this.label10.Text			= RC.Labels.User + ":";
			this.label8.Text			= RC.Labels.Category + ":";
			this.label2.Text			= RC.Labels.Date +":";
			this.label6.Text	        = RC.Labels.Time + ":";
			this.labeIsSuccess.Text		= RC.Labels.Successful + ":";
			this.lblDes.Text			= RC.Labels.Description + ":";

			// The column order sets the meaning of each field: 0 name, 1 version, 2 user, 3
			// category, 4 date, 5 time, 6 success flag, matching the captions set above. Both
			// button handlers repeat the same mapping.
			this.lblDID.Text			= item.Columns[0].ToString();	
			this.lblVer.Text			= item.Columns[1].ToString();
			this.lblACRID.Text			= item.Columns[2].ToString();			
			this.lblAudit.Text			= item.Columns[3].ToString();
			this.lblLogDate.Text		= item.Columns[4].ToString();
			this.lblLogTime.Text		= item.Columns[5].ToString();
			this.lblIsSucc.Text			= item.Columns[6].ToString();

			this.tabPage.Text			= RC.MainLayout.Audit;
			this.Text					= RC.Labels.AuditProperties;
			this.btnOK.Text				= RC.Labels.OK;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer code never assigns components, so it stays null here and the null check
			// skips disposing it.
			if( disposing )
			{
				if( components != null )
					components.Dispose();			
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
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage = new System.Windows.Forms.TabPage();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.lblLogDate = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.labeIsSuccess = new System.Windows.Forms.Label();
			this.lblDes = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lblVer = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.lblACRID = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.lblAudit = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.lblLogTime = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.lblIsSucc = new System.Windows.Forms.TextBox();
			this.lblDID = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage);
			this.tabControl.Location = new System.Drawing.Point(6, 7);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(376, 296);
			this.tabControl.TabIndex = 0;
			// 
			// tabPage
			// 
			this.tabPage.Controls.Add(this.btnDown);
			this.tabPage.Controls.Add(this.btnUp);
			this.tabPage.Controls.Add(this.lblLogDate);
			this.tabPage.Controls.Add(this.label2);
			this.tabPage.Controls.Add(this.labeIsSuccess);
			this.tabPage.Controls.Add(this.lblDes);
			this.tabPage.Controls.Add(this.txtDescription);
			this.tabPage.Controls.Add(this.lblVer);
			this.tabPage.Controls.Add(this.label12);
			this.tabPage.Controls.Add(this.lblACRID);
			this.tabPage.Controls.Add(this.label10);
			this.tabPage.Controls.Add(this.lblAudit);
			this.tabPage.Controls.Add(this.label8);
			this.tabPage.Controls.Add(this.lblLogTime);
			this.tabPage.Controls.Add(this.label6);
			this.tabPage.Controls.Add(this.lblIsSucc);
			this.tabPage.Controls.Add(this.lblDID);
			this.tabPage.Controls.Add(this.label1);
			this.tabPage.Location = new System.Drawing.Point(4, 22);
			this.tabPage.Name = "tabPage";
			this.tabPage.Size = new System.Drawing.Size(368, 270);
			this.tabPage.TabIndex = 0;
			// 
			// btnDown
			// 
			this.btnDown.Location = new System.Drawing.Point(312, 46);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(48, 24);
			this.btnDown.TabIndex = 15;
			this.btnDown.Text = "btnDown";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			this.btnUp.Location = new System.Drawing.Point(312, 13);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(48, 24);
			this.btnUp.TabIndex = 14;
			this.btnUp.Text = "btnUp";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// lblLogDate
			// 
			this.lblLogDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblLogDate.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblLogDate.Location = new System.Drawing.Point(72, 96);
			this.lblLogDate.Name = "lblLogDate";
			this.lblLogDate.ReadOnly = true;
			this.lblLogDate.Size = new System.Drawing.Size(280, 13);
			this.lblLogDate.TabIndex = 9;
			this.lblLogDate.Text = "lblLogDate";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 8;
			this.label2.Text = "label2";
			// 
			// labeIsSuccess
			// 
			this.labeIsSuccess.Location = new System.Drawing.Point(8, 136);
			this.labeIsSuccess.Name = "labeIsSuccess";
			this.labeIsSuccess.Size = new System.Drawing.Size(64, 16);
			this.labeIsSuccess.TabIndex = 12;
			this.labeIsSuccess.Text = "labeIsSuccess";
			// 
			// lblDes
			// 
			this.lblDes.Location = new System.Drawing.Point(8, 160);
			this.lblDes.Name = "lblDes";
			this.lblDes.Size = new System.Drawing.Size(88, 16);
			this.lblDes.TabIndex = 16;
			this.lblDes.Text = "lblDes";
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(8, 176);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDescription.Size = new System.Drawing.Size(352, 88);
			this.txtDescription.TabIndex = 17;
			this.txtDescription.Text = "";
			// 
			// lblVer
			// 
			this.lblVer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblVer.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblVer.Location = new System.Drawing.Point(72, 36);
			this.lblVer.Name = "lblVer";
			this.lblVer.ReadOnly = true;
			this.lblVer.Size = new System.Drawing.Size(232, 13);
			this.lblVer.TabIndex = 3;
			this.lblVer.Text = "lblVer";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(8, 36);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(64, 16);
			this.label12.TabIndex = 2;
			this.label12.Text = "label12";
			// 
			// lblACRID
			// 
			this.lblACRID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblACRID.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblACRID.Location = new System.Drawing.Point(72, 56);
			this.lblACRID.Name = "lblACRID";
			this.lblACRID.ReadOnly = true;
			this.lblACRID.Size = new System.Drawing.Size(232, 13);
			this.lblACRID.TabIndex = 5;
			this.lblACRID.Text = "lblACRID";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 56);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(64, 16);
			this.label10.TabIndex = 4;
			this.label10.Text = "label10";
			// 
			// lblAudit
			// 
			this.lblAudit.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblAudit.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblAudit.Location = new System.Drawing.Point(72, 76);
			this.lblAudit.Name = "lblAudit";
			this.lblAudit.ReadOnly = true;
			this.lblAudit.Size = new System.Drawing.Size(232, 13);
			this.lblAudit.TabIndex = 7;
			this.lblAudit.Text = "lblAudit";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 76);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(64, 16);
			this.label8.TabIndex = 6;
			this.label8.Text = "label8";
			// 
			// lblLogTime
			// 
			this.lblLogTime.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblLogTime.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblLogTime.Location = new System.Drawing.Point(72, 116);
			this.lblLogTime.Name = "lblLogTime";
			this.lblLogTime.ReadOnly = true;
			this.lblLogTime.Size = new System.Drawing.Size(280, 13);
			this.lblLogTime.TabIndex = 11;
			this.lblLogTime.Text = "lblLogTime";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 116);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 16);
			this.label6.TabIndex = 10;
			this.label6.Text = "label6";
			// 
			// lblIsSucc
			// 
			this.lblIsSucc.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblIsSucc.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblIsSucc.Location = new System.Drawing.Point(72, 136);
			this.lblIsSucc.Name = "lblIsSucc";
			this.lblIsSucc.ReadOnly = true;
			this.lblIsSucc.Size = new System.Drawing.Size(280, 13);
			this.lblIsSucc.TabIndex = 13;
			this.lblIsSucc.Text = "lblIsSucc";
			// 
			// lblDID
			// 
			this.lblDID.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lblDID.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.lblDID.Location = new System.Drawing.Point(72, 16);
			this.lblDID.Name = "lblDID";
			this.lblDID.ReadOnly = true;
			this.lblDID.Size = new System.Drawing.Size(232, 13);
			this.lblDID.TabIndex = 1;
			this.lblDID.Text = "lblDID";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "label1";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(151, 307);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "btnOK";
			// 
			// AuditProp
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(388, 335);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuditProp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.tabControl.ResumeLayout(false);
			this.tabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion	
		#region Event Handlers
		/// <summary>
		/// Show the previous set of information generated from the result items collection.
		/// NOTE: At the beginning the user may choose to continue from the last result item.
		/// </summary>
		private void btnUp_Click(object sender, System.EventArgs e)
		{
			// The console object is cast to IResultData to reach the result pane's item API.
			IResultData results = this.consol as IResultData;
			RESULTDATAITEM item = new RESULTDATAITEM();
			item.mask		= (uint)(Constants.RDI_FLAGS.RDI_STATE|Constants.RDI_FLAGS.RDI_INDEX);
			// An nIndex of -1 with the RDIS_FOCUSED state makes GetNextItem search from the start
			// of the pane for the focused row. It writes that row's index and lParam back into the
			// struct.
			item.nIndex     = -1;
			item.nState	    = Constants.RDI_STATE.RDIS_FOCUSED;
			results.GetNextItem(ref item);

			int iIndex;
			// This is the last valid index: with 5 items it is 4.
			int resultsCount = Component.resultItems.Count - 1;
			// An index of 0 cannot go lower, so the user is asked whether to wrap to the last
			// item. With 5 items, Yes gives index 4 and No leaves focus and fields unchanged.
			if (item.nIndex > 0)
			{
				iIndex = item.nIndex - 1;
			}
			else 
			{
				if (DialogResult.Yes == MessageBox.Show(RC.Messages.ReachedBeginningPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					iIndex = resultsCount;
				else 
					return;
			}

			// The pane is told to scroll so the newly focused row stays visible.
			results.ModifyViewStyle(Constants.MMC_RESULT_VIEW_STYLE.MMC_ENSUREFOCUSVISIBLE, 0);
			// The target row is given both focus and selection, so the pane highlight matches the
			// row the dialog shows.
			results.ModifyItemState(iIndex, 0, (uint)(Constants.RDI_STATE.RDIS_FOCUSED|Constants.RDI_STATE.RDIS_SELECTED), 0);

			// The focused row is queried again, not derived from iIndex, so the lParam read below
			// belongs to the row that actually received focus.
			item = new RESULTDATAITEM();
			item.mask		= (uint)(Constants.RDI_FLAGS.RDI_STATE|Constants.RDI_FLAGS.RDI_INDEX);
			item.nIndex     = -1;
			item.nState	    = Constants.RDI_STATE.RDIS_FOCUSED;
			results.GetNextItem(ref item);

			// The row's lParam is the key into Component.resultItems that gives the ResultItem
			// whose columns fill the dialog.
			ResultItem resItem = (ResultItem)Component.resultItems[item.lParam];
			this.lblDID.Text				= resItem.Columns[0].ToString();
			this.lblVer.Text				= resItem.Columns[1].ToString();
			this.lblACRID.Text				= resItem.Columns[2].ToString();
			this.lblAudit.Text				= resItem.Columns[3].ToString();
			this.lblLogDate.Text			= resItem.Columns[4].ToString();
			this.lblLogTime.Text			= resItem.Columns[5].ToString();
			this.lblIsSucc.Text				= resItem.Columns[6].ToString();
		}
		
		/// <summary>
		/// Show the next set of information generated from the result items collection.
		/// NOTE: At the end the user may choose to continue from the first result item.
		/// </summary>
		private void btnDown_Click(object sender, System.EventArgs e)
		{
			IResultData results = this.consol as IResultData;
			RESULTDATAITEM item = new RESULTDATAITEM();
			item.mask		= (uint)(Constants.RDI_FLAGS.RDI_STATE|Constants.RDI_FLAGS.RDI_INDEX);
			item.nIndex     = -1;
			item.nState	    = Constants.RDI_STATE.RDIS_FOCUSED;
			results.GetNextItem(ref item);

			int iIndex;
			int resultsCount = Component.resultItems.Count - 1;
			// Any index below the last one steps forward. With 5 items, index 3 moves to 4, and
			// index 4 triggers the wrap prompt, where Yes goes to 0.
			if (item.nIndex < resultsCount)
			{
				iIndex = item.nIndex + 1;
			}
			else 
			{
				if (DialogResult.Yes == MessageBox.Show(RC.Messages.ReachedEndPrompt, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					iIndex = 0;
				else 
					return;
			}

			// The rest of this handler mirrors btnUp_Click: scroll, refocus, query the focused row
			// again, and refill the fields from columns 0 to 6.
			results.ModifyViewStyle(Constants.MMC_RESULT_VIEW_STYLE.MMC_ENSUREFOCUSVISIBLE, 0);
			results.ModifyItemState(iIndex, 0, (uint)(Constants.RDI_STATE.RDIS_FOCUSED|Constants.RDI_STATE.RDIS_SELECTED), 0);

			item = new RESULTDATAITEM();
			item.mask		= (uint)(Constants.RDI_FLAGS.RDI_STATE|Constants.RDI_FLAGS.RDI_INDEX);
			item.nIndex     = -1;
			item.nState	    = Constants.RDI_STATE.RDIS_FOCUSED;
			results.GetNextItem(ref item);

			ResultItem resItem = (ResultItem)Component.resultItems[item.lParam];
			this.lblDID.Text				= resItem.Columns[0].ToString();
			this.lblVer.Text				= resItem.Columns[1].ToString();
			this.lblACRID.Text				= resItem.Columns[2].ToString();
			this.lblAudit.Text				= resItem.Columns[3].ToString();
			this.lblLogDate.Text			= resItem.Columns[4].ToString();
			this.lblLogTime.Text			= resItem.Columns[5].ToString();
			this.lblIsSucc.Text				= resItem.Columns[6].ToString();
		}

		#endregion		
	}
}
