/*
 * Shows the license agreement and holds the user's accept or decline choice. The wizard's Next
 * button is enabled only while the accept radio is checked. When the page is shown, it can
 * redirect Next to the feature step when email capture is supported. When Next is clicked, it can
 * skip directly to Step3 when no check page or email capture is needed.
 */
namespace FileSepherSetup.Wizard
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.ComponentModel;

	public class Step2 : BaseStep
	{
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.RadioButton NotAgreeRadio;
		private System.Windows.Forms.RadioButton AgreeRadio;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set from the constructor and cleared on the first ShowStep, so the automatic acceptance
		/// happens at most once.
		/// </summary>
		private bool	istartup;

		public bool Agreed
		{
			get
			{
				return AgreeRadio.Checked;
			}
		}

		public Step2(bool startup)
		{
			InitializeComponent();
			InitiateText();
			istartup = startup;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitiateText()
		{
			Description.Text		= RC.Step2.Description;
			StepTitle			= RC.Step2.Title;
			try
			{
				// The EULA file must sit beside the executable. Any failure to open or load it is
				// swallowed, which leaves the text box empty while the page still works.
				FileStream f = File.Open(Path.GetDirectoryName(Application.ExecutablePath) + "\\EULA.rtf" ,  FileMode.Open,  FileAccess.Read, FileShare.ReadWrite);
				richTextBox1.LoadFile(f , RichTextBoxStreamType.RichText);
				f.Close();
			}
			catch
			{
			}
			AgreeRadio.Text		= RC.Step2.Agree;
			NotAgreeRadio.Text	= RC.Step2.NotAgree;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.NotAgreeRadio = new System.Windows.Forms.RadioButton();
			this.AgreeRadio = new System.Windows.Forms.RadioButton();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(24, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(416, 24);
			this.Description.Text = "Please take a moment to read the license agreement.";
			// 
			// NotAgreeRadio
			// 
			this.NotAgreeRadio.Location = new System.Drawing.Point(24, 235);
			this.NotAgreeRadio.Name = "NotAgreeRadio";
			this.NotAgreeRadio.Size = new System.Drawing.Size(424, 22);
			this.NotAgreeRadio.TabIndex = 1;
			this.NotAgreeRadio.Text = "I &do not accept the terms of the license agreement";
			this.NotAgreeRadio.CheckedChanged += new System.EventHandler(this.NotAgreeRadio_CheckedChanged);
			// 
			// AgreeRadio
			// 
			this.AgreeRadio.Location = new System.Drawing.Point(24, 212);
			this.AgreeRadio.Name = "AgreeRadio";
			this.AgreeRadio.Size = new System.Drawing.Size(424, 22);
			this.AgreeRadio.TabIndex = 1;
			this.AgreeRadio.Text = "I &accept the terms of the license agreement";
			this.AgreeRadio.CheckedChanged += new System.EventHandler(this.AgreeRadio_CheckedChanged);
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(24, 32);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(424, 170);
			this.richTextBox1.TabIndex = 2;
			this.richTextBox1.TabStop = false;
			this.richTextBox1.Text = "";
			// 
			// Step2
			// 
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.NotAgreeRadio);
			this.Controls.Add(this.AgreeRadio);
			this.Name = "Step2";
			this.NextStep = "StepCheck";
			this.PreviousStep = "StepLicense";
			this.StepTitle = "License Agreement";
			this.ShowStep += new System.EventHandler(this.Step2_ShowStep);
			this.Controls.SetChildIndex(this.AgreeRadio, 0);
			this.Controls.SetChildIndex(this.NotAgreeRadio, 0);
			this.Controls.SetChildIndex(this.richTextBox1, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void NotAgreeRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio handlers read AgreeRadio rather than the sender, so either change gives
			// the same result.
			this.Wizard.NextEnabled	= AgreeRadio.Checked;
		}

		private void Step2_ShowStep(object sender, System.EventArgs e)
		{
			// In startup mode the agreement is pre-accepted on the first display only.
			if(istartup)
			{
				AgreeRadio.Checked = true;
				istartup = false;
			}
			StepFeature fStep = this.Wizard.GetStep("StepFeature") as StepFeature;
			if(fStep != null)
			{
				// Only consulted when a StepFeature is registered. Without email capture, the
				// feature step's email option is forced off.
				StepLicense sl = this.Wizard.GetStep("StepLicense") as StepLicense;
				if(sl.EmailCaptureSupported)
				{
					NextStep = "StepFeature";
				}
				else
				{
					fStep.EmailCaptureChecked = false;
				}
			}
			this.Wizard.NextEnabled	= AgreeRadio.Checked;
		}

		private void AgreeRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			this.Wizard.NextEnabled	= AgreeRadio.Checked;
		}

		/// <summary>
		/// When StepCheck needn't show and email capture is off, Next is rerouted to Step3. Step3's
		/// PreviousStep is set to "Step2" so that Back returns here. This happens before
		/// base.OnNext, so MoveNext uses the updated NextStep.
		/// </summary>
		protected override void OnNext()
		{
			StepCheck scheck = this.Wizard.GetStep("StepCheck") as StepCheck;
			StepLicense sl = this.Wizard.GetStep("StepLicense") as StepLicense;
			if((!scheck.PageMustShow()) && (!sl.EmailCaptureSupported))
			{
				Step3 step3 = this.Wizard.GetStep("Step3") as Step3;
				step3.PreviousStep = "Step2";
				this.NextStep = "Step3";
			}
			base.OnNext ();
		}
	}
}
