/*
 * Shows a progress dialog with an animation and one or two folder icons. Callers fill in the
 * public progress bar and labels themselves. The constructor's from and to indexes pick icons from
 * Global.FolderOpenExt and also choose the animation and layout. Closing is blocked while
 * cancelAble is false.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Controls;

namespace LansaRel.Explorer
{
	/// <summary>
	/// ProgressDialogForm
	/// </summary>
	public class ProgressDialogForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancel;
		public System.Windows.Forms.ProgressBar progressBar1;
		public System.Windows.Forms.Label name;
		public System.Windows.Forms.Label fromTo;
		public System.Windows.Forms.Label remaining;
		public LansaRel.Controls.AnimatedPictureBox animatedPictureBox;
		private LansaRel.Controls.IconBox iconBox1;
		private LansaRel.Controls.IconBox iconBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Write-only. Setting it false makes the dialog refuse to close until it is set true
		/// again.
		/// </summary>
		public bool CancelAble{ set{ cancelAble = value; } }
		private bool cancelAble = true;

		public ProgressDialogForm(int from, int to)
		{
			InitializeComponent();
			this.Text = RC.ProgressDialog.Title;
			cancel.Text = RC.Labels.Cancel;

			// -1 hides the icon, -2 leaves it visible but with no icon set, and any other value
			// indexes Global.FolderOpenExt.
			if( from == -1 ) iconBox1.Visible=false;
			else if( from != -2 ) iconBox1.SetIconFromExtension(Global.FolderOpenExt[from]);

			if( to == -1 ) iconBox2.Visible=false;
			else if( to != -2 ) iconBox2.SetIconFromExtension(Global.FolderOpenExt[to]);

			// A to of -2 selects the single-icon layout with a different animation, and shifts the
			// remaining icon and the animation to fit.
			if( to == -2 ){
				iconBox2.Visible = false;
				animatedPictureBox.SetImage(Assembly.GetExecutingAssembly().GetManifestResourceStream(
							"LansaRel.Explorer.Res.FILEDELR.gif"));
				animatedPictureBox.Location = new Point(20, 6);
				iconBox1.Location = new Point(34, 26);
			}
			else {
				animatedPictureBox.SetImage(Assembly.GetExecutingAssembly().GetManifestResourceStream(
							"LansaRel.Explorer.Res.FILECOPY.gif"));
			}
			animatedPictureBox.PlayAnimate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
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
			this.cancel = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.name = new System.Windows.Forms.Label();
			this.fromTo = new System.Windows.Forms.Label();
			this.remaining = new System.Windows.Forms.Label();
			this.animatedPictureBox = new LansaRel.Controls.AnimatedPictureBox();
			this.iconBox1 = new LansaRel.Controls.IconBox();
			this.iconBox2 = new LansaRel.Controls.IconBox();
			this.SuspendLayout();
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(306, 100);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(64, 24);
			this.cancel.TabIndex = 0;
			this.cancel.Text = "Cancel";
			this.cancel.FlatStyle=FlatStyle.System;
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 100);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(289, 12);
			this.progressBar1.TabIndex = 1;
			this.progressBar1.Value = 1;
			// 
			// name
			// 
			this.name.Location = new System.Drawing.Point(8, 64);
			this.name.Name = "name";
			this.name.Size = new System.Drawing.Size(392, 16);
			this.name.TabIndex = 2;
			this.name.Text = "name";
			// 
			// fromTo
			// 
			this.fromTo.Location = new System.Drawing.Point(8, 80);
			this.fromTo.Name = "fromTo";
			this.fromTo.Size = new System.Drawing.Size(392, 16);
			this.fromTo.TabIndex = 3;
			this.fromTo.Text = "fromTo";
			// 
			// animatedPictureBox
			// 
			this.animatedPictureBox.Location = new System.Drawing.Point(20, 14);
			this.animatedPictureBox.Name = "animatedPictureBox";
			this.animatedPictureBox.Size = new System.Drawing.Size(260, 40);
			this.animatedPictureBox.TabIndex = 4;
			this.animatedPictureBox.TabStop = false;
			// 
			// iconBox1
			// 
			this.iconBox1.Location = new System.Drawing.Point(21, 24);
			this.iconBox1.Name = "iconBox1";
			this.iconBox1.Size = new System.Drawing.Size(32, 32);
			this.iconBox1.TabIndex = 5;
			this.iconBox1.TabStop = false;
			// 
			// iconBox2
			// 
			this.iconBox2.Location = new System.Drawing.Point(246, 24);
			this.iconBox2.Name = "iconBox2";
			this.iconBox2.Size = new System.Drawing.Size(32, 32);
			this.iconBox2.TabIndex = 6;
			this.iconBox2.TabStop = false;
			// 
			// remaining
			// 
			this.remaining.Location = new System.Drawing.Point(8, 118);
			this.remaining.Name = "remaining";
			this.remaining.Size = new System.Drawing.Size(300, 16);
			this.remaining.TabIndex = 7;
			this.remaining.Text = "";
			this.remaining.Visible = true;
			// 
			// ProgressDialogForm
			// 
			this.AcceptButton = this.cancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(378, 136);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.fromTo,
																		  this.name,
																		  this.progressBar1,
																		  this.cancel,
																		  this.iconBox1,
																		  this.iconBox2,
																		  this.animatedPictureBox,
																		  this.remaining});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressDialogForm";
			this.ShowInTaskbar = true;
			this.Text = "Transferring ...";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressDialogForm_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		private void cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ProgressDialogForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is raised for programmatic Close() as well, so code cannot close the dialog
			// either while cancelAble is false.
			e.Cancel = !cancelAble;
		}
	}
}
