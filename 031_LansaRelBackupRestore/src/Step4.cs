/*
 * Runs the backup or restore chosen earlier in the wizard and shows its progress. When the step is
 * shown, handlers are attached to the progress events of the shared Global.BR object, and Do is
 * started on a thread-pool thread through the delegate's BeginInvoke. Do copies the paths and
 * options from Global onto Global.BR and calls Backup or Restore. Each progress event passes
 * through a handler into Refresh, which moves to the UI thread and advances two bars. When Do
 * ends, Done reports any error and always moves the wizard on to Step5.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Packaging;

namespace LansaRel.BackupRestore
{
	public class Step4 : LansaRel.Controls.BaseStep
	{
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label label2;
        private delegate void StringDelegate(string str);
        private delegate void IntDelegate(int num);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Number of phases the overall bar is split into: Do adds 4 for a backup and 1 for a
        /// restore before the work starts.
        /// </summary>
        private int cnt = 0;
        /// <summary>
        /// Index of the phase now running; Refresh uses it to place the overall bar at the start of
        /// a new phase, then advances it.
        /// </summary>
        private int current = 0;
		
        public Step4()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			StepTitle = RC.Step4.Title;			
			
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
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            this.Description.Text = "";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(408, 23);
            this.label1.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(24, 88);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 23);
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Step = 1;
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(24, 152);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(424, 23);
            this.progressBar2.Step = 1;
            this.progressBar2.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 128);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(408, 23);
            this.label2.TabIndex = 3;
            // 
            // Step4
            // 
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Name = "Step4";
            this.StepDescription = "";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step4_ShowStep);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.progressBar2, 0);
            this.ResumeLayout(false);

        }
		#endregion

        private void Step4_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            try
            {
                Global.BR.OnDocStorageBackup += new LansaRel.BackupRestore.BackupRestore.BackedUpObject(DocumentStorage_OnFolderBackedUp);
                Global.BR.OnCatalogIndexBackup += new LansaRel.BackupRestore.BackupRestore.BackedUpObject(CatalogIndex_OnFolderBackedUp);
                Global.BR.OnDatabaseBackup += new LansaRel.BackupRestore.BackupRestore.BackedUpObject(Database_OnDatabaseBackedUp);
                Global.BR.OnConfigBackup += new LansaRel.BackupRestore.BackupRestore.BackedUpObject(LansaRelConfiguration_OnConfigurationBackedUp);
                Global.BR.OnRestore += new LansaRel.BackupRestore.BackupRestore.BackedUpObject(LansaRelRestore_OnLansaRelRestore);

                // BeginInvoke returns at once and runs Do on a pool thread; Done is then called on
                // that thread when Do returns or throws.
                MethodInvoker doAction = new MethodInvoker(this.Do);
                doAction.BeginInvoke(new AsyncCallback(Done), null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void Do()
        {
            // Global.BR reads these settings during Backup or Restore, so they must be copied
            // before either is called.
            Global.BR.sPackagedFile = Global.sPackagedFile;
            Global.BR.sUnPakagedPath = Global.sUnPakagedPath;
            Global.BR.sInstanceName = Global.sInstanceName;
            Global.BR.ignoreDbBackupFile = Global.ignoreDbBackupFile;

            if (Global.bDoBackup)
            {	
                cnt += 4;
                Global.BR.Backup();
            }
            else
            {	
                cnt += 1;
                Global.BR.Restore();
            }

        }
        private void Done(IAsyncResult result)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run Done again with the same result, and
                // there InvokeRequired is false.
                AsyncCallback delCallback = new AsyncCallback(Done);
                object[] args = new object[] { result }; 
                this.Invoke(delCallback, args);
            }
            else
            {
                // EndInvoke throws the error that Do ended with, if any.
                try
                {
                    ((MethodInvoker)((System.Runtime.Remoting.Messaging.AsyncResult)result).AsyncDelegate).EndInvoke(result);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, RC.Wizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // This runs whether or not the work failed, so the summary step is shown in both
                // cases.
                NextStep = "Step5";
                Wizard.MoveNext();
            }
        }
        private bool Refresh( BackupRestoreEventArgs e, string name)
        {
            // The events come from Do's pool thread; like Done, the bars are updated on the UI thread.
            if (this.InvokeRequired)
                return (bool)this.Invoke(new Func<BackupRestoreEventArgs, string, bool>(Refresh), e, name);
            // Current is 0 on the first event of a phase. The overall bar is rescaled to cnt
            // phases of e.Total items each and set to the start of phase current, and the phase
            // bar is reset. Example: backup with cnt 4, Total 10, second phase: Maximum 40, Value
            // 1*10 = 10, then current becomes 2.
            if (e.Current == 0)
            {
                this.Cursor = Cursors.WaitCursor;

                progressBar1.Maximum = e.Total * cnt;
                progressBar1.Value = current++ * e.Total;

                progressBar2.Maximum = e.Total;
                progressBar2.Value = 0;

                label1.Text = name;
            }

            // Every event, including the first of a phase, moves both bars by one item; in the
            // example above the overall bar reads 11 after the second phase's first event.
            progressBar1.Value += 1;
            progressBar2.Value += 1;

            label2.Text = e.Name;

            return false; //Don't Cancel.
        }
        private bool DocumentStorage_OnFolderBackedUp(object sender, BackupRestoreEventArgs e)
        {
            // Step5 reads the totals stored here to work out how many items failed.
            Global.iTotalDocStorage = e.Total;

            return Refresh(e, RC.Step4.FileStorage);
        }
        private bool CatalogIndex_OnFolderBackedUp(object sender, BackupRestoreEventArgs e)
        {
            Global.iTotalCatalogIndex = e.Total;

            return Refresh(e, RC.Step4.CatalogIndex );
        }
        private bool Database_OnDatabaseBackedUp(object sender, BackupRestoreEventArgs e)
        {
            return Refresh(e, RC.Step4.Database);
        }
        private bool LansaRelConfiguration_OnConfigurationBackedUp(object sender, BackupRestoreEventArgs e)
        {
            return Refresh(e, RC.Step4.Configuration);
        }
        private bool LansaRelRestore_OnLansaRelRestore(object sender, BackupRestoreEventArgs e)
        {
            Global.iTotalRestore = e.Total;

            return Refresh(e, RC.Step4.Restore );
        }

    }
}
