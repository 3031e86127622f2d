/*
 * Transient wizard page that lists the known peers in the background while a busy indicator runs,
 * then advances by itself. Showing the page starts EnumPeers asynchronously through a delegate.
 * The Done callback is marshalled back to the UI thread, where it stops the marquee, reports any
 * enumeration error and moves on to Step2_2. The peers other than the local one are left on the
 * Wizard as AvailablePeers, sorted by name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Win32.User;
using LansaRel.Controls;
using LansaRel.Controls.Utility;

namespace LansaRel.Explorer.SpaceWizard
{
	/// <summary>
	/// Summary description for Step1_2.
	/// </summary>
	public class Step1_2 : BaseStep
	{
        private ProgressBar progressBar1;
        private Label label1;
        private AnimatedPictureBox pictureBox1;

        #region PeerNameComparer
        class PeerNameComparer : IComparer
        {
            /// <summary>
            /// Orders Actor objects by Name with string.CompareTo; both arguments must be Actor
            /// instances or the cast throws.
            /// </summary>
            public int Compare(object x, object y)
            {
                return ((Actor)x).Name.CompareTo(((Actor)y).Name);
            }
        }
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

		public Step1_2()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            StepTitle = RC.SpaceWizard.Step1_2.Title;
            label1.Text = RC.SpaceWizard.Step1_2.Label1;
            pictureBox1.SetImage(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Search.gif"));
		}

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new LansaRel.Controls.AnimatedPictureBox();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Name = "Description";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(424, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(24, 56);
            this.progressBar1.Maximum = 4;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 13);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(196, 56);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(80, 50);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // Step1_2
            // 
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Name = "Step1_2";
            this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step1_2_ShowStep);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.ResumeLayout(false);

        }
		#endregion

        private void Step1_2_ShowStep(object sender, ShowStepEventArgs e)
        {
            // NextStep stays empty until Done sets it after enumeration finishes.
            NextStep = "";
            if (SystemEnvironment.IsThemeEnabled)
            {
                progressBar1.Value = 0;
                progressBar1.Visible = true;
                // With visual styles enabled, the progress bar is switched to marquee style and
                // animated with a 50 ms interval; otherwise the animated picture box serves as the
                // busy indicator.
                API.SetWindowLong(progressBar1.Handle, API.GWL_STYLE, API.GetWindowLong(progressBar1.Handle, API.GWL_STYLE) | API.PBS_MARQUEE);
                API.SendMessage(progressBar1.Handle, API.PBM_SETMARQUEE, (IntPtr)1, (IntPtr)50);
            }
            else
            {
                pictureBox1.Visible = true;
                pictureBox1.PlayAnimate();
            }
            try
            {
                MethodInvoker enumPeers = new MethodInvoker(EnumPeers);
                // The delegate itself is passed as the async state so that Done can call EndInvoke
                // on it.
                enumPeers.BeginInvoke(new AsyncCallback(Done), enumPeers);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, RC.SpaceWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void EnumPeers()
        {
            ((Wizard)Wizard).AvailablePeers = new ArrayList();
            Enumerator enumerator = Actors.Enum(eActorType.Peer);
            while (enumerator.MoveNext())
            {
                Actor actor = Peers.LocalPeer.Actors.GetInfo((string)enumerator.Current);
                if (!Peers.IsLocalPeer(actor.Name)) ((Wizard)Wizard).AvailablePeers.Add(actor);
            }
            ((Wizard)Wizard).AvailablePeers.Sort(new PeerNameComparer());
                           
        }

        private void Done(IAsyncResult result)
        {
            // The callback arrives on a pool thread, so it re-enters itself on the UI thread
            // before touching any control.
            if (InvokeRequired)
            {
                Invoke(new AsyncCallback(Done), new object[] { result });
                return;
            }
            API.SendMessage(progressBar1.Handle, API.PBM_SETMARQUEE, (IntPtr)0, (IntPtr)0);
            try
            {
                ((MethodInvoker)result.AsyncState).EndInvoke(result);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, RC.SpaceWizard.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            NextStep = "Step2_2";
            Wizard.MoveNext();
        }
    }
}
