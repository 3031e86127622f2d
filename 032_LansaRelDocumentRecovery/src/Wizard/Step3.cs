/*
 * Builds the page where the user chooses the destination folder, which defaults to a subfolder of
 * the user's Documents folder. Next checks that the path is rooted and short enough, and offers to
 * create the folder if it is missing. It then routes to Step4 or Step5 from the source bits that
 * Step2 exposes. Any failure shows a message and keeps the user on this page with the text
 * selected.
 */
namespace LansaRel.DocumentRecovery.Wizard
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
  using System.IO;

  using LansaRel.Controls;  
    
	internal class Step3 : BaseStep
	{
		/// <summary>
		/// OnNext requires at least reservedLocations characters to remain below maxPathLength.
		/// Paths longer than 238 characters are therefore rejected.
		/// </summary>
		const int maxPathLength = 260;
		const int reservedLocations = 22;

		/// <summary>
		/// The default is a LansaRel folder under the user's Documents folder.
		/// </summary>
		private string destinationPath = Environment.GetFolderPath( 
			System.Environment.SpecialFolder.Personal ) + "\\LansaRel";

		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.TextBox txtBoxDestination;
		private System.Windows.Forms.Label lblDestination;
		private System.ComponentModel.Container components = null;

		public string DestinationPath
		{
			get
			{
				return destinationPath;
			}
		}

		public int MaxPathLength
		{
			get
			{
				return maxPathLength;
			}
		}

		public int ReservedLocations
		{
			get
			{
				return reservedLocations;
			}
		}

		public Step3()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// initial text
			InitiateText();

		}

		private void InitiateText()
		{
			Description.Text = RC.Step3.Description;
			StepTitle = RC.Step3.Title;
			lblDestination.Text = RC.Step3.DestinationLabel;
			btnBrowse.Text = RC.Step3.Browse;
			txtBoxDestination.Text = destinationPath;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnBrowse = new System.Windows.Forms.Button();
			this.txtBoxDestination = new System.Windows.Forms.TextBox();
			this.lblDestination = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(391, 63);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(87, 23);
			this.btnBrowse.TabIndex = 3;
			this.btnBrowse.Text = "btnBrowse";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// txtBoxDestination
			// 
			this.txtBoxDestination.Location = new System.Drawing.Point(72, 64);
			this.txtBoxDestination.Name = "txtBoxDestination";
			this.txtBoxDestination.Size = new System.Drawing.Size(312, 20);
			this.txtBoxDestination.TabIndex = 2;
			this.txtBoxDestination.Text = "txtBoxDestination";
			// 
			// lblDestination
			// 
			this.lblDestination.Location = new System.Drawing.Point(8, 64);
			this.lblDestination.Name = "lblDestination";
			this.lblDestination.Size = new System.Drawing.Size(72, 16);
			this.lblDestination.TabIndex = 1;
			this.lblDestination.Text = "lblDestination";
			// 
			// Step3
			// 
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtBoxDestination);
			this.Controls.Add(this.lblDestination);
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.PreviousStep = "Step2";
			this.ShowStep += new ShowStepEventHandler(this.Step3_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblDestination, 0);
			this.Controls.SetChildIndex(this.txtBoxDestination, 0);
			this.Controls.SetChildIndex(this.btnBrowse, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			SHBrowseForFolderEx myfolder = new SHBrowseForFolderEx();
			if(myfolder.Show(Handle, RC.Labels.SelectFolderLabel))
			{
				txtBoxDestination.Text = myfolder.SelectedPath;
			}
		}

		private void Step3_ShowStep(object sender, System.EventArgs e)
		{		
		}

		/// <summary>
		/// When GlobalDefinition.callFormCmd is set, Back skips Step2 and returns to Step1.
		/// </summary>
		protected override void OnBack()
		{
			if(GlobalDefinition.callFormCmd)
			{
				PreviousStep = "Step1";
			}
			base.OnBack ();
		}

		/// <summary>
		/// The field is overwritten before validation, so DestinationPath returns the typed text
		/// even when this method rejects it.
		/// </summary>
		protected override void OnNext()
		{
			destinationPath = txtBoxDestination.Text;

			try
			{
				if( Path.IsPathRooted( destinationPath) )
				{
          // Example: a 240-character path leaves 260 - 240 = 20, which is below 22, so the catch
          // below reports the error.
          if( ( maxPathLength - destinationPath.Length ) < reservedLocations )
            throw new PathTooLongException();

					if( !Directory.Exists( destinationPath ) )
					{
						// Answering No returns without advancing and without showing an error.
						if( MessageBox.Show( string.Format( RC.Messages.FolderNotExist,
							destinationPath ), RC.Labels.WizardTitle, MessageBoxButtons.YesNo,
							MessageBoxIcon.Question ) == DialogResult.Yes )
						{
              Directory.CreateDirectory( destinationPath );
						}
						else
						{
							return;
						}
					}

				}
				else
				{
						// A relative path is rejected through the same catch and message box as
						// the other errors.
						throw new Exception( RC.Messages.FolderIsInvalid );
				}

				// Step4 only applies to Document Space or Shredder sources. Otherwise the wizard
				// jumps straight to the summary. In command mode NextStep keeps its designer
				// value.
				if(!GlobalDefinition.callFormCmd)
				{
					// determine the next step
					Step2 step2 = this.Wizard.GetStep( "Step2" ) as Step2;
					
					bool hasDocSpace = ( ( step2.AskFrom & 0x1 ) == 0x1 ) ;
					bool hasShredder = ( ( step2.AskFrom  & 0x2 ) == 0x2 ) ;

					if( hasDocSpace || hasShredder )
					NextStep = "Step4";
					else
						NextStep = "Step5";

				}
				base.OnNext ();
			}
			catch( Exception e1 )
			{
				// This also catches failures from Directory.CreateDirectory. The page stays put
				// and the entry is selected for editing.
				MessageBox.Show( e1.Message, RC.Labels.WizardTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop );
				txtBoxDestination.Focus();
				txtBoxDestination.SelectAll();
			}
		}
	}
}
