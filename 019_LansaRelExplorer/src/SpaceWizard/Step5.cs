/*
 * Creates the space as soon as the page appears: Cancel is disabled and Do runs on a thread-pool
 * thread while the page shows progress. Do registers the instance from the Wizard's values, starts
 * the service under the same name and calls EPeers.GetPeer. Any exception is kept in doRaisedExp.
 * When Do ends, Done moves onto the UI thread and re-enables Cancel. It then either shows the
 * error and returns to Step1, or goes on to Step6.
 */
using System;
using Environment = System.Environment;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Util;

namespace LansaRel.Explorer.SpaceWizard
{
	public class Step5 : BaseStep 
	{
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelProgress;
		private System.Windows.Forms.ProgressBar progressBar1;

        private System.ComponentModel.Container components = null;

        public Step5()
        {
            InitializeComponent();

            StepTitle = RC.SpaceWizard.Step5.Title;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
        private void InitializeComponent()
        {
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelProgress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(24, 8);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(424, 48);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // labelProgress
            // 
            this.labelProgress.Location = new System.Drawing.Point(24, 90);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(344, 23);
            this.labelProgress.TabIndex = 1;
            this.labelProgress.Text = "";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(24, 110);
            this.progressBar1.Maximum = 6;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 20);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 2;
            // 
            // Step5
            // 
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.labelDescription);
            this.Name = "Step5";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step5_ShowStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelProgress, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.ResumeLayout(false);

        }
		#endregion

        private void Step5_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            Wizard.CancelEnabled = false;
            labelDescription.Text = string.Format(RC.SpaceWizard.Step5.Description,((Wizard)Wizard).SpaceName);
            progressBar1.Value = 0;
            // Clears an exception kept from an earlier run, so a retry is not reported as failing.
            doRaisedExp = null;
            MethodInvoker executer = new MethodInvoker(Do);
            // BeginInvoke on the delegate runs Do asynchronously, and Done is later called on that
            // background thread, not the UI thread.
            executer.BeginInvoke(new AsyncCallback(Done), null);
        }

        /// <summary>
        /// Written only by Do on the background thread and read by Done after Do has returned.
        /// </summary>
        private Exception doRaisedExp = null;
        private void Do()
        {
            try
            {
                LansaRel.Util.InstanceManager im = new LansaRel.Util.InstanceManager();
                im.OnInstanceManaging += new LansaRel.Util.InstanceManager.InstanceManaging(im_OnInstanceManaging);
                // The instance name is the machine name, a backslash and the space name, for
                // example "PC01\Docs".
                im.Add(Environment.MachineName + '\\' + ((Wizard)Wizard).SpaceName,((Wizard)Wizard).SpaceDescription,
                    ((Wizard)Wizard).ConnectionString,
                    ((Wizard)Wizard).FileStorageFolder,((Wizard)Wizard).Username,((Wizard)Wizard).Password,
                    ((Wizard)Wizard).CatalogFolder,2);

                // Do reports these two stages itself through the same handler the InstanceManager
                // subscription uses.
                im_OnInstanceManaging( new InstanceManagingEventArgs( "Starting services", "" ) );
                Global.LansaRelServiceControler.Start(Environment.MachineName + '\\' + ((Wizard)Wizard).SpaceName);
                im_OnInstanceManaging( new InstanceManagingEventArgs( "Preparing connection", "" ) );

                EPeers.GetPeer(((Wizard)Wizard).SpaceName);
            }
            catch( Exception exp )
            {
                doRaisedExp = exp;
            }
        }

        private void Done(IAsyncResult result)
        {
            if( this.InvokeRequired )
            {
                // Invoke blocks until the re-entered Done has run on the UI thread.
                this.Invoke(new AsyncCallback(Done),new object[]{result});
                return;
            }

            Wizard.CancelEnabled = true;
            if( doRaisedExp!=null ) {
                MessageBox.Show(doRaisedExp.Message,RC.SpaceWizard.Title,
                    MessageBoxButtons.OK,MessageBoxIcon.Error);
                Wizard.MoveTo("Step1");
                return;
            }

            NextStep = "Step6";
            Wizard.MoveNext();
        }

        private delegate bool IMEADelegate(InstanceManagingEventArgs e);
        /// <summary>
        /// Returns true after forwarding the call to the UI thread, and false after updating the
        /// bar directly.
        /// </summary>
        private bool im_OnInstanceManaging(InstanceManagingEventArgs e)
        {
            if( this.InvokeRequired )
            {
                this.Invoke(
                    new IMEADelegate(im_OnInstanceManaging),
                    new object[]{e});
                return true;
            }

            progressBar1.Value+=1;
            labelProgress.Text = e.Section;
            return false;
        }
    }
}
