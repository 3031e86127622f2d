/*
 * Shows the wizard's last page, with a text summary of what the backup or restore in Step4
 * achieved. When the step is shown, it compares the success counters kept on Global.BR with the
 * totals stored in Global. It writes one line for each copied count and one for each failed count
 * into a multiline text box. The page is marked finished and its next step is named FINISHED, so
 * the wizard ends here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Controls;

namespace LansaRel.BackupRestore
{
	public class Step5 : LansaRel.Controls.BaseStep
	{

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelFinish;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxSummary;
        private System.Windows.Forms.Label labelSummary;

        public Step5()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            this.Cursor = Cursors.Default;

			StepTitle = RC.Step5.Title;			
            StepDescription = RC.Step5.Description;					

            labelDescription.Text = RC.Step5.Description;
            labelFinish.Text = RC.Step5.ClickFinish;		
            labelSummary.Text = RC.Step5.Summary;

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
            this.labelFinish = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxSummary = new System.Windows.Forms.TextBox();
            this.labelSummary = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            this.Description.Text = "Description";
            // 
            // labelFinish
            // 
            this.labelFinish.Location = new System.Drawing.Point(24, 170);
            this.labelFinish.Name = "labelFinish";
            this.labelFinish.Size = new System.Drawing.Size(296, 23);
            this.labelFinish.TabIndex = 1;
            this.labelFinish.Text = "labelFinish";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(24, 8);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(424, 80);
            this.labelDescription.TabIndex = 4;
            this.labelDescription.Text = "labelDescription";
            // 
            // textBoxSummary
            // 
            this.textBoxSummary.Location = new System.Drawing.Point(24, 66);
            this.textBoxSummary.Multiline = true;
            this.textBoxSummary.Name = "textBoxSummary";
            this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxSummary.Size = new System.Drawing.Size(424, 86);
            this.textBoxSummary.TabIndex = 6;
            this.textBoxSummary.Text = "";
            // 
            // labelSummary
            // 
            this.labelSummary.Location = new System.Drawing.Point(24, 42);
            this.labelSummary.Name = "labelSummary";
            this.labelSummary.TabIndex = 5;
            this.labelSummary.Text = "labelSummary";
            // 
            // Step5
            // 
            this.Controls.Add(this.textBoxSummary);
            this.Controls.Add(this.labelSummary);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelFinish);
            this.IsFinished = true;
            this.Name = "Step5";
            this.NextStep = "FINISHED";
            this.StepDescription = "Description";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step5_ShowStep);
            this.Controls.SetChildIndex(this.labelFinish, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelSummary, 0);
            this.Controls.SetChildIndex(this.textBoxSummary, 0);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Only defers to the base class; finishing needs no work specific to this step.
        /// </summary>
        protected override void OnFinish()
        {
            base.OnFinish();
        }

        private void Step5_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            try
            {

                string sSummary = string.Empty;
                // Each line is the count followed directly by the resource text and a line break.
                string sMask = "{0}{1}\r\n";

                // Backup mode reports four categories. Each adds a copied line when its counter is
                // above zero, and a failed line when the counter differs from the stored total.
                if (Global.bDoBackup == true)
                {
                    if (Global.BR.iStorageAdded > 0)
                    {
                        sSummary += string.Format(sMask, Global.BR.iStorageAdded, RC.Step5.FileStorageCopied);
                    }
                    if (Global.BR.iStorageAdded != Global.iTotalDocStorage)
                    {
                        // The failed count is the total minus the items added: with 10 reported
                        // and 7 added, the line reads 3 followed by the failed text.
                        sSummary += string.Format(sMask, Global.iTotalDocStorage - Global.BR.iStorageAdded, RC.Step5.FileStorageFailed);
                    }

                    if (Global.BR.iCatalogAdded > 0)
                    {
                        sSummary += string.Format(sMask, Global.BR.iCatalogAdded, RC.Step5.CatalogIndexCopied);
                    }
                    if (Global.BR.iCatalogAdded != Global.iTotalCatalogIndex)
                    {
                        sSummary += string.Format(sMask, Global.iTotalCatalogIndex - Global.BR.iCatalogAdded, RC.Step5.CatalogIndexFailed);
                    }

                    if (Global.BR.iDatabaseAdded > 0)
                    {
                        sSummary += string.Format(sMask, Global.BR.iDatabaseAdded, RC.Step5.DatabaseCopied);
                    }
                    if (Global.BR.iDatabaseAdded != Global.iTotalDatabase)
                    {
                        sSummary += string.Format(sMask, Global.iTotalDatabase - Global.BR.iDatabaseAdded, RC.Step5.DatabaseFailed);
                    }

                    if (Global.BR.iConfigAdded > 0)
                    {
                        sSummary += string.Format(sMask, Global.BR.iConfigAdded, RC.Step5.ConfigurationCopied);
                    }
                    if (Global.BR.iConfigAdded != Global.iTotalConfig)
                    {
                        sSummary += string.Format(sMask, Global.iTotalConfig - Global.BR.iConfigAdded, RC.Step5.ConfigurationFailed);
                    }
                }
                else
                {
                    // Restore mode has a single category: the files extracted, compared with the
                    // total reported by the restore events.
                    if (Global.BR.iFileExtracted > 0)
                    {
                        sSummary += string.Format(sMask, Global.BR.iFileExtracted, RC.Step5.ExtractingCopied);
                    }
                    if (Global.BR.iFileExtracted != Global.iTotalRestore)
                    {
                        sSummary += string.Format(sMask, Global.iTotalRestore - Global.BR.iFileExtracted, RC.Step5.ExtractingFailed);
                    }
                }

                // When no line was added, for example when every counter equals its total of zero,
                // the single no-files message is shown instead.
                if (sSummary == string.Empty)
                {
                    sSummary += RC.Step5.NoFileCopied;
                }

                // Every ampersand is removed from the finished text before it is displayed.
                textBoxSummary.Text = sSummary.Replace("&","");
            }
            catch (Exception ex)
            {
                // An error while building the text is shown in a message box, and the summary box
                // keeps its previous text.
                MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

}
