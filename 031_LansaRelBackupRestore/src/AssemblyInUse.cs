/*
 * Finds running processes that have the module "lansarel.explorer.dll" loaded and shows them in a
 * dialog so the user can end them or retry. IsFSExplorerInUse must run before the form is shown:
 * it fills ProcessList, and the Load handler copies those processes' names into the list box in
 * the same order. That shared ordering lets the Close Process handler map a selected row back to
 * its Process object. Try Again closes the dialog with DialogResult.Retry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.BackupRestore
{
	/// <summary>
	/// Summary description for AssemblyInUse.
	/// </summary>
	public class AssemblyInUse : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button TryBtn;
		private System.Windows.Forms.Label DescriptionLable;

		/// <summary>
		/// Write-only; sets the window caption.
		/// </summary>
		public string Title
		{
			set{this.Text = value;}
		}
		private System.Windows.Forms.Button CloseBtn;
		private System.Windows.Forms.ListBox ProcessBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Member variables
		private ArrayList ProcessList = new ArrayList();

		public AssemblyInUse()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.ProcessBox = new System.Windows.Forms.ListBox();
			this.TryBtn = new System.Windows.Forms.Button();
			this.DescriptionLable = new System.Windows.Forms.Label();
			this.CloseBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ProcessBox
			// 
			this.ProcessBox.Location = new System.Drawing.Point(8, 64);
			this.ProcessBox.Name = "ProcessBox";
			this.ProcessBox.Size = new System.Drawing.Size(464, 95);
			this.ProcessBox.TabIndex = 0;
			// 
			// TryBtn
			// 
			this.TryBtn.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.TryBtn.Location = new System.Drawing.Point(253, 184);
			this.TryBtn.Name = "TryBtn";
			this.TryBtn.Size = new System.Drawing.Size(88, 23);
			this.TryBtn.TabIndex = 1;
			this.TryBtn.Text = "&Try Again";
			// 
			// DescriptionLable
			// 
			this.DescriptionLable.Location = new System.Drawing.Point(8, 8);
			this.DescriptionLable.Name = "DescriptionLable";
			this.DescriptionLable.Size = new System.Drawing.Size(472, 40);
			this.DescriptionLable.TabIndex = 3;
			this.DescriptionLable.Text = "The following processes are using assembly which the installer must update. You " +
				"can either close the process and click \"Try Again\", or click \"Continue\" so th" +
				"at the installer continues the installation, and replace these files when your " +
				"system restarts.";
			// 
			// CloseBtn
			// 
			this.CloseBtn.Location = new System.Drawing.Point(142, 184);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.Size = new System.Drawing.Size(88, 23);
			this.CloseBtn.TabIndex = 4;
			this.CloseBtn.Text = "&Close Process";
			this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
			// 
			// AssemblyInUse
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(482, 221);
			this.Controls.Add(this.CloseBtn);
			this.Controls.Add(this.DescriptionLable);
			this.Controls.Add(this.TryBtn);
			this.Controls.Add(this.ProcessBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssemblyInUse";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Assembly In Use";
			this.Load += new System.EventHandler(this.AssemblyInUse_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes the selected process.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
			if (this.ProcessBox.SelectedItems.Count > 0)
			{
				try
				{
					((System.Diagnostics.Process)ProcessList[ProcessBox.SelectedIndices[0]]).Kill();
					// Row index equals ProcessList index because Load adds names in list order, so
					// selecting the second row kills ProcessList[1]; the row stays listed with the
					// marker appended.
					this.ProcessBox.Items[ProcessBox.SelectedIndices[0]] += "[Closed]";
				}
				catch {}
			}
		}

		#region Overridables

		private void AssemblyInUse_Load(object sender, System.EventArgs e)
		{
			this.ProcessBox.Items.Clear();
			if (ProcessList != null)
				for (int i = 0; i < ProcessList.Count; i++)
                    ProcessBox.Items.Add(((System.Diagnostics.Process)ProcessList[i]).ProcessName);
			
			// Preselecting the first row gives Close Process a target without a click.
			if(ProcessBox.Items.Count > 0)
				this.ProcessBox.SelectedIndex = 0;
		}
		#endregion

		#region Core members
		public bool IsFSExplorerInUse()
		{
			// Clearing first stops repeated scans from piling up duplicate entries.
			this.ProcessList.Clear();
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
			for (int i = 0; i < processes.Length; i++)
			{
				if (processes[i].ProcessName != "msiexec")
				{
					// Reading Modules can throw for processes the caller cannot inspect; the catch
					// below skips those as non-matches.
					try
					{
						for (int j = 0; j < processes[i].Modules.Count; j++)
						{
							// The name match is exact and case-sensitive.
							if (processes[i].Modules[j].ModuleName == "lansarel.explorer.dll")
							{
								this.ProcessList.Add(processes[i]);
								// Stopping at the first match adds each process only once.
								break;
							}
						}
					}
					catch{}
				}
			}
			if (ProcessList.Count > 0)
				return true;
			else
				return false;
		}
		#endregion
	}
}
