namespace LansaRel.Explorer
{
	partial class PublishPage
	{
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.lblUserAccess = new System.Windows.Forms.Label();
			this.listViewPublishList = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chPublishedBy = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.lblPublishList = new System.Windows.Forms.Label();
			this.gviewUserAccesses = new LansaRel.Explorer.PublishWizard.SingleClickDataGridView();
			this.chImage = new System.Windows.Forms.DataGridViewImageColumn();
			this.chEmail = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.chView = new System.Windows.Forms.DataGridViewImageColumn();
			this.chReview = new System.Windows.Forms.DataGridViewImageColumn();
			this.chFinalize = new System.Windows.Forms.DataGridViewImageColumn();
			this.chComment = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnRepublish = new System.Windows.Forms.Button();
			this.btnStopPublish = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gviewUserAccesses)).BeginInit();
			this.SuspendLayout();
			// 
			// lblUserAccess
			// 
			this.lblUserAccess.AutoSize = true;
			this.lblUserAccess.Location = new System.Drawing.Point(8, 173);
			this.lblUserAccess.Name = "lblUserAccess";
			this.lblUserAccess.Size = new System.Drawing.Size(35, 13);
			this.lblUserAccess.TabIndex = 4;
			this.lblUserAccess.Text = "label1";
			// 
			// listViewPublishList
			// 
			this.listViewPublishList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chName,
				this.chPublishedBy,
				this.chDate});
			this.listViewPublishList.FullRowSelect = true;
			this.listViewPublishList.HideSelection = false;
			this.listViewPublishList.Location = new System.Drawing.Point(8, 30);
			this.listViewPublishList.MultiSelect = false;
			this.listViewPublishList.Name = "listViewPublishList";
			this.listViewPublishList.Size = new System.Drawing.Size(325, 100);
			this.listViewPublishList.TabIndex = 1;
			this.listViewPublishList.UseCompatibleStateImageBehavior = false;
			this.listViewPublishList.View = System.Windows.Forms.View.Details;
			this.listViewPublishList.SelectedIndexChanged += new System.EventHandler(this.listViewPublishList_SelectedIndexChanged);
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 115;
			// 
			// chPublishedBy
			// 
			this.chPublishedBy.Text = "Published By";
			this.chPublishedBy.Width = 70;
			// 
			// chDate
			// 
			this.chDate.Text = "Date";
			this.chDate.Width = 135;
			// 
			// lblPublishList
			// 
			this.lblPublishList.AutoSize = true;
			this.lblPublishList.Location = new System.Drawing.Point(8, 12);
			this.lblPublishList.Name = "lblPublishList";
			this.lblPublishList.Size = new System.Drawing.Size(35, 13);
			this.lblPublishList.TabIndex = 0;
			this.lblPublishList.Text = "label2";
			// 
			// gviewUserAccesses
			// 
			this.gviewUserAccesses.AllowUserToAddRows = false;
			this.gviewUserAccesses.AllowUserToDeleteRows = false;
			this.gviewUserAccesses.AllowUserToResizeColumns = false;
			this.gviewUserAccesses.AllowUserToResizeRows = false;
			this.gviewUserAccesses.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gviewUserAccesses.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gviewUserAccesses.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.gviewUserAccesses.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gviewUserAccesses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.chImage,
				this.chEmail,
				this.chView,
				this.chReview,
				this.chFinalize,
				this.chComment});
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gviewUserAccesses.DefaultCellStyle = dataGridViewCellStyle1;
			this.gviewUserAccesses.Location = new System.Drawing.Point(8, 191);
			this.gviewUserAccesses.Name = "gviewUserAccesses";
			this.gviewUserAccesses.RowHeadersVisible = false;
			this.gviewUserAccesses.RowTemplate.Height = 20;
			this.gviewUserAccesses.Size = new System.Drawing.Size(325, 149);
			this.gviewUserAccesses.TabIndex = 5;
			// 
			// chImage
			// 
			this.chImage.HeaderText = "";
			this.chImage.Name = "chImage";
			this.chImage.ReadOnly = true;
			this.chImage.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chImage.Width = 20;
			// 
			// chEmail
			// 
			this.chEmail.HeaderText = "Username";
			this.chEmail.Name = "chEmail";
			this.chEmail.ReadOnly = true;
			this.chEmail.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chEmail.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// chView
			// 
			this.chView.HeaderText = "View";
			this.chView.Name = "chView";
			this.chView.ReadOnly = true;
			this.chView.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chView.Width = 35;
			// 
			// chReview
			// 
			this.chReview.HeaderText = "Review";
			this.chReview.Name = "chReview";
			this.chReview.ReadOnly = true;
			this.chReview.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chReview.Width = 47;
			// 
			// chFinalize
			// 
			this.chFinalize.HeaderText = "Finalize";
			this.chFinalize.Name = "chFinalize";
			this.chFinalize.ReadOnly = true;
			this.chFinalize.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chFinalize.Width = 44;
			// 
			// chComment
			// 
			this.chComment.HeaderText = "Comment";
			this.chComment.Name = "chComment";
			this.chComment.ReadOnly = true;
			this.chComment.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.chComment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.chComment.Width = 77;
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = true;
			this.lblMessage.BackColor = System.Drawing.SystemColors.Window;
			this.lblMessage.Location = new System.Drawing.Point(17, 55);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(35, 13);
			this.lblMessage.TabIndex = 9;
			this.lblMessage.Text = "label1";
			// 
			// btnRepublish
			// 
			this.btnRepublish.Enabled = false;
			this.btnRepublish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRepublish.Location = new System.Drawing.Point(258, 140);
			this.btnRepublish.Name = "btnRepublish";
			this.btnRepublish.Size = new System.Drawing.Size(75, 23);
			this.btnRepublish.TabIndex = 3;
			this.btnRepublish.Text = "Republish";
			this.btnRepublish.Click += new System.EventHandler(this.btnRepublish_Click);
			// 
			// btnStopPublish
			// 
			this.btnStopPublish.Enabled = false;
			this.btnStopPublish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStopPublish.Location = new System.Drawing.Point(176, 140);
			this.btnStopPublish.Name = "btnStopPublish";
			this.btnStopPublish.Size = new System.Drawing.Size(75, 23);
			this.btnStopPublish.TabIndex = 2;
			this.btnStopPublish.Text = "Stop Publish";
			this.btnStopPublish.Click += new System.EventHandler(this.btnStopPublish_Click);
			// 
			// PublishPage
			// 
			this.Controls.Add(this.btnRepublish);
			this.Controls.Add(this.btnStopPublish);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblUserAccess);
			this.Controls.Add(this.listViewPublishList);
			this.Controls.Add(this.gviewUserAccesses);
			this.Controls.Add(this.lblPublishList);
			this.Name = "PublishPage";
			this.Size = new System.Drawing.Size(344, 360);
			((System.ComponentModel.ISupportInitialize)(this.gviewUserAccesses)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lblUserAccess;
		private System.Windows.Forms.ListView listViewPublishList;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chPublishedBy;
		private LansaRel.Explorer.PublishWizard.SingleClickDataGridView gviewUserAccesses;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label lblPublishList;
		private System.Windows.Forms.Button btnRepublish;
		private System.Windows.Forms.Button btnStopPublish;
		private System.Windows.Forms.DataGridViewImageColumn chImage;
		private System.Windows.Forms.DataGridViewTextBoxColumn chEmail;
		private System.Windows.Forms.DataGridViewImageColumn chView;
		private System.Windows.Forms.DataGridViewImageColumn chReview;
		private System.Windows.Forms.DataGridViewImageColumn chFinalize;
		private System.Windows.Forms.DataGridViewTextBoxColumn chComment;
		private System.Windows.Forms.ColumnHeader chDate;
	}
}
