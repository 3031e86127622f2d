namespace FileSepherSetup.Wizard
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Design-time default event for the step, so double-clicking a step in the designer wires a
	/// ShowStep handler.
	/// </summary>
	[DefaultEvent("ShowStep")]
	public class BaseStep : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Set the NextStep property to this value to finish and close the wizard all together
		/// </summary>
		public const string FinishStep = "FINISHED";

		/// <summary>
		/// The current wizard attached to this step
		/// </summary>
		private BaseWizard			wizard;
		/// <summary>
		/// The default description displayed on the top of the page
		/// </summary>
		protected System.Windows.Forms.Label Description;
		// Used to keep track of various events
		private static object stepTitleChanged = new object();
		/// <summary>
		/// Each object is only an identity key into the component's Events list; static so all
		/// steps share one key per event and no per-instance delegate fields are needed.
		/// </summary>
		private static object previousStepChanged = new object();
		private static object nextStepChanged = new object();
		private static object showStep = new object();
		private static object resetStep = new object();
		private static object validateStep = new object();
		// The step title, used to update the top label
		private string title = "";
		// The step the precedes this one in the wizard process
		private string previousStep = "";
		// The step that follows this one in the wizard process
		private string nextStep = "";

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Designer setup runs first so Description exists before any derived constructor writes to
		/// it.
		/// </summary>
		public BaseStep()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only dispose managed children on an explicit Dispose; on the finalizer path other
			// objects may already be gone.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.Description = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Description.Location = new System.Drawing.Point(8, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(456, 32);
			this.Description.TabIndex = 0;
			this.Description.Text = "Enter Step Description Here";
			// 
			// BaseStep
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.Description);
			this.Name = "BaseStep";
			this.Size = new System.Drawing.Size(478, 260);
			this.Load += new System.EventHandler(this.BaseStep_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets/Sets the text that will be displayed in the white portion above the step
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Gets/Sets the text that will be displayed in the white portion above the step")]
		[DefaultValue("Step Title")]
		public string StepTitle
		{
			get 
			{
				return this.title;
			}
			set
			{
				// Fires on every set, even when the value is unchanged, so listeners must tolerate
				// repeat calls.
				this.title = value;
				// Alert the wizard that the title has changed
				OnStepTitleChanged(EventArgs.Empty);
			}
		}


		/// <summary>
		/// Gets/Sets the previous step in the wizard process
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Gets/Sets the previous step in the wizard process")]
		[DefaultValue("")]
		public string PreviousStep
		{
			get
			{
				return this.previousStep;
			}
			set
			{
				this.previousStep = value;
				// Raised unconditionally so the wizard can re-evaluate its Back button whenever
				// the link is reassigned.
				OnPreviousStepChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/Sets the next step in the wizard process
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Gets/Sets the next step in the wizard process")]
		[DefaultValue("")]
		public string NextStep
		{
			get 
			{
				return this.nextStep;
			}
			set
			{
				this.nextStep = value;
				// Raised unconditionally; derived steps reassign NextStep while being shown, and
				// the wizard relies on this to refresh its buttons.
				OnNextStepChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Hidden from the designer because the wizard is assigned at run time and the step
		/// subscribes to its buttons on assignment.
		/// </summary>
		[Browsable(false)]
		public BaseWizard Wizard
		{
			get
			{
				return this.wizard;
			}
			set
			{
				// First, detach listeners if we already had a wizard
				if (this.wizard != null) 
				{
					// Unsubscribe from the old wizard before replacing it; otherwise one click
					// would drive both the old and new wizard, and the old wizard would keep this
					// step alive.
					DetachWizard();
				}
				// Assign before attaching, since AttachWizard reads this.Wizard rather than the
				// value passed in.
				this.wizard = value;
				if (value != null) 
				{
					AttachWizard();
				}
			}
		}

		private void DetachWizard() 
		{
			this.Wizard.NextClicked -= new System.EventHandler(this.Wizard_OnNextClicked);
			this.Wizard.BackClicked -= new System.EventHandler(this.Wizard_OnBackClicked);
			this.Wizard.FinishClicked -= new System.EventHandler(this.Wizard_OnFinishClicked);
		}

		private void AttachWizard() 
		{
			// Every step attached to the same wizard receives each click, so the OnNext/OnBack
			// handlers act for every attached step, not just the visible one.
			this.Wizard.NextClicked += new System.EventHandler(this.Wizard_OnNextClicked);
			this.Wizard.BackClicked += new System.EventHandler(this.Wizard_OnBackClicked);
			this.Wizard.FinishClicked += new System.EventHandler(this.Wizard_OnFinishClicked);
		}

		/// <summary>
		/// Gets/Sets whether this is the last step of the wizard
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Gets/Sets whether this is the last step of the wizard")]
		[DefaultValue(false)]
		public bool IsFinished
		{
			get 
			{
				// The sentinel "FINISHED" in NextStep is the only signal; setting NextStep to that
				// string directly has the same effect.
				return this.nextStep == BaseStep.FinishStep;
			}
			set
			{
				if (value) 
				{
					// Writes the field directly, so NextStepChanged is not raised here, unlike the
					// NextStep setter.
					this.nextStep = BaseStep.FinishStep;
				} 
				else 
				{
					// Clearing always empties NextStep, discarding whatever step name was there
					// before it was marked finished.
					this.nextStep = "";
				}
			}
		}

		/// <summary>
		/// Fired when the NextStep property has changed
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Fired when the NextStep property has changed")]
		public event System.EventHandler NextStepChanged
		{
			add
			{
				this.Events.AddHandler(nextStepChanged, value);
			}
			remove
			{
				this.Events.RemoveHandler(nextStepChanged, value);
			}
		}

		/// <summary>
		/// Called when the NextStep property has changed
		/// </summary>
		protected virtual void OnNextStepChanged(System.EventArgs e)
		{
			System.EventHandler handler = (System.EventHandler)this.Events[nextStepChanged];
			if (handler != null)
				handler(this, e);
		}


		/// <summary>
		/// Fired when the PreviousStep property has changed
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Fired when the PreviousStep property has changed")]
		public event System.EventHandler PreviousStepChanged
		{
			add
			{
				this.Events.AddHandler(previousStepChanged, value);
			}
			remove
			{
				this.Events.RemoveHandler(previousStepChanged, value);
			}
		}

		/// <summary>
		/// Called when the PreviousStep property has changed
		/// </summary>
		protected virtual void OnPreviousStepChanged(System.EventArgs e)
		{
			System.EventHandler handler = (System.EventHandler)this.Events[previousStepChanged];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Fired when the StepTitle property has changed
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Fired when the StepTitle property has changed")]
		public event System.EventHandler StepTitleChanged
		{
			add
			{
				this.Events.AddHandler(stepTitleChanged, value);
			}
			remove
			{
				this.Events.RemoveHandler(stepTitleChanged, value);
			}
		}

		/// <summary>
		/// Called when the StepTitle property has changed
		/// </summary>
		protected virtual void OnStepTitleChanged(System.EventArgs e)
		{
			System.EventHandler handler = (System.EventHandler)this.Events[stepTitleChanged];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Fired every time the step is shown in the wizard
		/// </summary>
		[Browsable(true)]
		[Category("Wizard")]
		[Description("Fired every time the step is shown in the wizard")]
		public event System.EventHandler ShowStep
		{
			add
			{
				this.Events.AddHandler(showStep, value);
			}
			remove
			{
				this.Events.RemoveHandler(showStep, value);
			}
		}

		/// <summary>
		/// Called when the ShowStep event has been fired
		/// </summary>
		protected virtual void OnShowStep(System.EventArgs e)
		{
			System.EventHandler handler = (System.EventHandler)this.Events[showStep];

			// Make sure none of the label controls has the focus because of the double-line 
			// bug in the Label control itself
			this.SelectNextControl(this, true, true, true, true);
			
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Fired when the step needs to reset itself, this is fired when the wizard
		/// is reset and when the wizard is first shown 
		/// </summary>
		[Browsable(true)]
		[Category("Wizard")]
		[Description("Fired when the step needs to reset itself, this is fired when the wizard is reset and when the wizard is first shown")]
		public event System.EventHandler ResetStep
		{
			add
			{
				this.Events.AddHandler(resetStep, value);
			}
			remove
			{
				this.Events.RemoveHandler(resetStep, value);
			}
		}

		/// <summary>
		/// Called when the ResetStep event has been fired
		/// </summary>
		protected virtual void OnResetStep(System.EventArgs e)
		{
			System.EventHandler handler = (System.EventHandler)this.Events[resetStep];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Fired when moving to the next step
		/// </summary>
		[Browsable(true)]
		[Category("Wizard Step")]
		[Description("Fired when moving to the next step")]
		public event System.ComponentModel.CancelEventHandler ValidateStep
		{
			add
			{
				this.Events.AddHandler(validateStep, value);
			}
			remove
			{
				this.Events.RemoveHandler(validateStep, value);
			}
		}
		
		/// <summary>
		/// Called when the ValidateStep event has been fired
		/// </summary>
		protected virtual void OnValidateStep(System.ComponentModel.CancelEventArgs e)
		{
			System.ComponentModel.CancelEventHandler handler = (System.ComponentModel.CancelEventHandler)this.Events[validateStep];
			if (handler != null)
				handler(this, e);
		}

		private void Wizard_OnNextClicked(object o, System.EventArgs e)
		{
			OnNext();
		}

		private void Wizard_OnBackClicked(object o, System.EventArgs e)
		{
			OnBack();
		}

		private void Wizard_OnFinishClicked(object o, System.EventArgs e)
		{
			OnFinish();
		}

		private void BaseStep_Load(object sender, System.EventArgs e)
		{
			// Demands permission to use all windows; a SecurityException here aborts loading the
			// step under restricted trust.
			System.Security.Permissions.UIPermission permission = new System.Security.Permissions.UIPermission(System.Security.Permissions.UIPermissionWindow.AllWindows);
			permission.Demand();
		}

		protected virtual void OnNext() 
		{
			CancelEventArgs e = new CancelEventArgs();
			// Any ValidateStep handler may set Cancel to keep the wizard on this step; Back and
			// Finish skip validation.
			OnValidateStep(e);
			if (! e.Cancel) 
			{
				// Only reached when no handler cancelled.
				this.Wizard.MoveNext();
			}
		}

		protected virtual void OnBack() 
		{
			// Validation not required to move back
			this.Wizard.MoveBack();
		}

		protected virtual void OnFinish() 
		{
			// Validation not required to close
			this.Wizard.Close();
		}

		/// <summary>
		/// This fires the ShowStep event, this is called internally by the Wizard.ShowStep method
		/// </summary>
		internal void FireShowEvent() 
		{
			OnShowStep(EventArgs.Empty);
		}

		/// <summary>
		/// This fires the ResetStep event, this is called internally by the Wizard.ResetStep 
		/// method
		/// </summary>
		internal void FireResetStepEvent() 
		{
			OnResetStep(EventArgs.Empty);
		}
	}
}
