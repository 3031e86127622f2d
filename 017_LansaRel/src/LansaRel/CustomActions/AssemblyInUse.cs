/*
 * Scans running processes for one with a given module loaded and shows them in a modal dialog
 * where the user can kill one, retry or continue. IsFSExploreeInUse must run before the form is
 * shown, because it fills ProcessList and the Load handler copies that list into the list box.
 * CloseBtn_Click relies on list-box rows and ProcessList entries sharing the same order. Try Again
 * and Continue close the dialog with Retry and Cancel.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace LansaRel.CustomActions
{
	public class AssemblyInUse : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button TryBtn;
		private System.Windows.Forms.Button ContinueBtn;
		private System.Windows.Forms.Label DescriptionLable;
		private System.Windows.Forms.Button CloseBtn;
		private System.Windows.Forms.ListBox ProcessBox;
		private System.ComponentModel.Container components = null;
		public string Title
		{
			set
			{
				Text = value;
			}
		}
		/// <summary>
		/// Row i of ProcessBox is the name of entry i here, so a list-box index is used directly as
		/// an index into this list.
		/// </summary>
		private ArrayList ProcessList = new ArrayList();
		public AssemblyInUse()
		{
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
			this.ContinueBtn = new System.Windows.Forms.Button();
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
			this.TryBtn.Location = new System.Drawing.Point(197, 184);
			this.TryBtn.Name = "TryBtn";
			this.TryBtn.Size = new System.Drawing.Size(88, 23);
			this.TryBtn.TabIndex = 1;
			this.TryBtn.Text = "&Try Again";
			// 
			// ContinueBtn
			// 
			this.ContinueBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ContinueBtn.Location = new System.Drawing.Point(302, 184);
			this.ContinueBtn.Name = "ContinueBtn";
			this.ContinueBtn.Size = new System.Drawing.Size(88, 23);
			this.ContinueBtn.TabIndex = 2;
			this.ContinueBtn.Text = "&Continue";
			// 
			// DescriptionLable
			// 
			this.DescriptionLable.Location = new System.Drawing.Point(8, 8);
			this.DescriptionLable.Name = "DescriptionLable";
			this.DescriptionLable.Size = new System.Drawing.Size(472, 40);
			this.DescriptionLable.TabIndex = 3;
			this.DescriptionLable.Text = "The following processes are using assembly which the installer must update. You" +
				" can either close the process and click \"Try Again\", or click \"Continue\" so th" +
				"at the installer continues the installation, and replace these files when your" +
				" system restarts.";
			// 
			// CloseBtn
			// 
			this.CloseBtn.Location = new System.Drawing.Point(94, 184);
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
			this.Controls.Add(this.ContinueBtn);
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

		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
			if (ProcessBox.SelectedItems.Count >0)
			{
				try
				{
					((System.Diagnostics.Process)ProcessList[ProcessBox.SelectedIndices[0]]).Kill();
					// Only the first selected row is handled. If Kill throws, this line is skipped
					// and the row keeps its text.
					ProcessBox.Items[ProcessBox.SelectedIndices[0]]=ProcessBox.Items[ProcessBox.SelectedIndices[0]].ToString()+"[Closed]";
				}
				catch
				{
				}
			}
		}

		private void AssemblyInUse_Load(object sender, System.EventArgs e)
		{
			ProcessBox.Items.Clear();
			
			if (ProcessList != null)
			{
				for (int i=0;i<ProcessList.Count;i++)
				{
					ProcessBox.Items.Add(((System.Diagnostics.Process)ProcessList[i]).ProcessName);
				}
			}
			
			if (ProcessBox.Items.Count > 0)
			{
				ProcessBox.SelectedIndex = 0;
			}
		}

		public bool IsFSExploreeInUse()
		{
			// Clearing first means each call reflects only the latest scan.
			ProcessList.Clear();

			System.Diagnostics.Process[] pl = System.Diagnostics.Process.GetProcesses();
			for (int i=0;i<pl.Length;i++)
			{
				if (pl[i].ProcessName != "msiexec")
				{
					try
					{
						// Reading Modules can throw for some processes; the catch skips that
						// process rather than stopping the scan.
						for (int j=0;j<pl[i].Modules.Count;j++)
						{
							// The break adds each matching process at most once.
							if (pl[i].Modules[j].ModuleName.ToLower() == "lansarel.explorer.dll")
							{
								ProcessList.Add(pl[i]);
								break;
							}
						}										
					}
					catch {}
				}
			}

			if (ProcessList.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
