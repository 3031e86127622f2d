/*
 * Hosts a set of named wizard steps in a Windows Forms dialog, shows one step at a time in a
 * panel, and sets the Back, Next and Cancel buttons from the shown step's previous and next step
 * names. On load it raises LoadSteps so handlers can add steps, then resets every step and shows
 * the step named by FirstStepName. Every switch goes through SetCurrentStep, which unhooks the old
 * step and hooks the new one, refreshes the title and buttons, and tells the step which direction
 * it was reached from. Button clicks raise internal events and do not move between steps; moves
 * happen only through MoveNext, MoveBack, MoveTo or SetCurrentStep. Closing is gated by
 * AllowClose, which may prompt, and a session-end message makes the prompt answer yes without
 * asking.
 */
#region Using Directives
using System;
using System.Windows.Forms; // Form
using System.ComponentModel; // Container
using System.Security.Permissions;
using System.Collections.Specialized;
using System.Drawing;
using System.Management;
#endregion

namespace LansaRel.Controls
{	
	/// <summary>Summary description for Wizard Base Form.</summary>
	[DefaultEvent("LoadSteps")]
	public partial class BaseWizard : System.Windows.Forms.Form
	{
		#region Data
		/// <summary>
		/// The step shown in panelStep; IsFinish and the button-state handlers read it without a
		/// null check, so they expect a step to be shown.
		/// </summary>
		private BaseStep				currentStep;
		private WizardStepDictionary	steps;
		protected System.Windows.Forms.Panel wizardTop;
		private System.Windows.Forms.Label title;
		public System.Windows.Forms.Button cancel;
		protected System.Windows.Forms.Button back;
		public System.Windows.Forms.Button next;
		protected System.Windows.Forms.Panel panelStep;
		private EtchedLine topLine;
		private EtchedLine bottomLine;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set by WndProc and read by AskToClose; nothing in this class clears it again.
		/// </summary>
		private bool shutdown; // set when the session is ending
		private System.Collections.Specialized.StringCollection InstallStates =
			new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Win32 message asking whether the session may end; ENDSESSION_CLOSEAPP is the lParam flag
		/// checked with it in WndProc.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x0011;
		private const int ENDSESSION_CLOSEAPP = 0x0001;

		/// <summary>
		/// Values 0 to 6 line up with the DriveType numbers of WMI Win32_LogicalDisk, which
		/// DetermineDriveType casts directly; UNC_Network_Drive is set only by that method's own
		/// check for a leading double backslash.
		/// </summary>
		public enum DriveType : uint
		{
			Unknown = 0,
			No_Root_Directory,
			Removable_Disk,
			Local_Disk,
			Network_Drive,
			Compact_Disc,
			RAM_Disk,
			UNC_Network_Drive
		}

		/// <summary>
		/// How the shown step was reached; Back only through MoveBack, every other move is Forward.
		/// </summary>
		public enum StepDirection
		{
			Forward,
			Back
		}
		/// <summary>
		/// MoveBack sets this to Back, AttachStep passes it to the step's show event and then puts
		/// it back to Forward.
		/// </summary>
		private StepDirection direction = StepDirection.Forward;

		/// <summary>
		/// Never null, since the FirstStepName setter maps null to an empty string, which OnLoad
		/// rejects.
		/// </summary>
		private string firstStep = "";
		protected string firstButtonText = "Finish";
		private LansaRel.Controls.AllowClose allowClose = LansaRel.Controls.AllowClose.AlwaysAllow;

		#endregion

		#region Code
		#region Constructor

		/// <summary>
		/// The step dictionary is created after InitializeComponent, and the Back caption comes
		/// from resources instead of the designer.
		/// </summary>
		public BaseWizard()
		{
			InitializeComponent();
			this.steps		= new WizardStepDictionary();
			this.back.Text	= RC.Labels.Back;
		}

		#endregion

		#region Dispose(...)

		/// <summary> 
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BaseWizard));
			this.wizardTop = new System.Windows.Forms.Panel();
			this.title = new System.Windows.Forms.Label();
			this.topLine = new EtchedLine();
			this.bottomLine = new EtchedLine();
			this.cancel = new System.Windows.Forms.Button();
			this.back = new System.Windows.Forms.Button();
			this.next = new System.Windows.Forms.Button();
			this.panelStep = new System.Windows.Forms.Panel();
			this.wizardTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardTop
			// 
			this.wizardTop.BackColor = System.Drawing.Color.White;
			this.wizardTop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wizardTop.BackgroundImage")));
			this.wizardTop.Controls.Add(this.title);
			this.wizardTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.wizardTop.Location = new System.Drawing.Point(0, 0);
			this.wizardTop.Name = "wizardTop";
			this.wizardTop.Size = new System.Drawing.Size(494, 68);
			this.wizardTop.TabIndex = 0;
			// 
			// title
			// 
			this.title.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.title.BackColor = System.Drawing.Color.Transparent;
			this.title.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.title.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.title.Location = new System.Drawing.Point(16, 0);
			this.title.Name = "title";
			this.title.Size = new System.Drawing.Size(360, 70);
			this.title.TabIndex = 3;
			this.title.Text = "Step Text";
			this.title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// topLine
			// 
			this.topLine.BackColor = System.Drawing.SystemColors.Control;
			this.topLine.Dock = System.Windows.Forms.DockStyle.Top;
			this.topLine.Location = new System.Drawing.Point(0, 68);
			this.topLine.Name = "topLine";
			this.topLine.Size = new System.Drawing.Size(494, 2);
			this.topLine.TabIndex = 8;
			// 
			// bottomLine
			// 
			this.bottomLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.bottomLine.BackColor = System.Drawing.SystemColors.Control;
			this.bottomLine.Location = new System.Drawing.Point(0, 340);
			this.bottomLine.Name = "bottomLine";
			this.bottomLine.Size = new System.Drawing.Size(494, 2);
			this.bottomLine.TabIndex = 7;
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(206, 348);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(88, 23);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// back
			// 
			this.back.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.back.Location = new System.Drawing.Point(302, 348);
			this.back.Name = "back";
			this.back.Size = new System.Drawing.Size(88, 23);
			this.back.TabIndex = 1;
			this.back.Click += new System.EventHandler(this.back_Click);
			// 
			// next
			// 
			this.next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.next.Location = new System.Drawing.Point(398, 348);
			this.next.Name = "next";
			this.next.Size = new System.Drawing.Size(88, 23);
			this.next.TabIndex = 0;
			this.next.Text = "Next >";
			this.next.Click += new System.EventHandler(this.next_Click);
			// 
			// panelStep
			// 
			this.panelStep.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelStep.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelStep.Location = new System.Drawing.Point(8, 72);
			this.panelStep.Name = "panelStep";
			this.panelStep.Size = new System.Drawing.Size(478, 260);
			this.panelStep.TabIndex = 6;
			// 
			// BaseWizard
			// 
			this.AcceptButton = this.next;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(494, 379);
			this.Controls.Add(this.panelStep);
			this.Controls.Add(this.next);
			this.Controls.Add(this.back);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.bottomLine);
			this.Controls.Add(this.topLine);
			this.Controls.Add(this.wizardTop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 404);
			this.Name = "BaseWizard";
			this.Text = "Wizard Title";
			this.Load += new System.EventHandler(this.BaseWizard_Load);
			this.wizardTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties

		
		[Category("Wizard"), 
		DefaultValue("Step Title"), 
		Browsable(true), 
		Description("Gets/Sets the text that is displayed in the white area next to the logo")]
		public string Title
		{
			get { return this.title.Text; }
			set { this.title.Text = value; }
		}

		[Category("Wizard"), 
		DefaultValue(true), 
		Browsable(true), 
		Description("Gets/Sets whether the back button will be enabled")]
		public bool BackEnabled
		{
			get { return this.back.Enabled; }
			set	{ this.back.Enabled = value; }
		}

		[Category("Wizard"), 
		DefaultValue(true), 
		Browsable(true), 
		Description("Gets/Sets whether the next button will be enabled")]
		public bool NextEnabled
		{
			get { return this.next.Enabled; }
			set	
			{ 
				this.next.Enabled = value; 
				// Focus moves to Next when it is enabled, so Enter and the keyboard act on it,
				// unless it is in the step (a step enabling Next as the user types keeps it).
				if (value == true && !this.panelStep.ContainsFocus)
					this.next.Focus();
			}
		}

		[Category("Wizard"), 
		DefaultValue(true), 
		Browsable(true), 
		Description("Gets/Sets whether the cancel button will be enabled")]
		public bool CancelEnabled
		{
			get { return this.cancel.Enabled; }
			set	{ this.cancel.Enabled = value; }
		}

		[Category("Wizard"), 
		DefaultValue(""), 
		Browsable(true), 
		Description("Gets/Sets the name of the first step of the wizard")]
		public virtual string FirstStepName
		{
			get { return this.firstStep; }
			set { if (value == null) value = ""; this.firstStep = value; }
		}

		[Category("Wizard"), 
		DefaultValue(LansaRel.Controls.AllowClose.AlwaysAllow), 
		Browsable(true), 
		Description("Gets/Sets the kind of closing allowed")]
		public LansaRel.Controls.AllowClose AllowClose
		{
			get { return allowClose; }
			set { this.allowClose = value; }
		}

		[Browsable(false)]
		protected WizardStepDictionary Steps
		{
			get { return this.steps; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Moves to the step named by the current step's NextStep; a name of "" or "FINISHED" with
		/// no matching step makes SetCurrentStep(string) throw.
		/// </summary>
		public void MoveNext()
		{
			if (this.currentStep != null)
				this.SetCurrentStep( this.currentStep.NextStep );
		}

		/// <summary>
		/// Direction is set before the null check, so with no current step the next step shown, by
		/// any route, still reports Back.
		/// </summary>
		public void MoveBack()
		{
			this.direction = StepDirection.Back;
			if (this.currentStep != null)
				this.SetCurrentStep( this.currentStep.PreviousStep );
		}

		public void MoveTo(string step)
		{
			this.SetCurrentStep(step);
		}

		public void AddStep(string name, BaseStep step)
		{
			this.Steps[name] = step;
		}

		public BaseStep GetStep(string name)
		{
			return this.Steps[name];
		}

		/// <summary>
		/// Removes only when the lookup gives a non-null step, and returns whatever the lookup
		/// gave.
		/// </summary>
		public BaseStep RemoveStep(string name)
		{
			BaseStep step = this.Steps[name];

			if (step != null)
				this.Steps.Remove(name);

			return step;
		}

		/// <summary>
		/// Raises the reset event on every registered step, not only the shown one; OnLoad calls it
		/// before the first step is shown.
		/// </summary>
		public void ResetSteps()
		{
			WizardStepDictionary.WizardStepDictionaryEnumerator iter = this.Steps.GetEnumerator();
			
			while (iter.MoveNext())
			{
				iter.Value.FireResetStepEvent();
			}
		}

		/// <summary>
		/// Throws ArgumentException for a null or empty name and for a name the dictionary maps to
		/// null.
		/// </summary>
		public void SetCurrentStep(string name)
		{
			if (name == null || name == "")
				throw new ArgumentException("Step is null or empty", "step");
			
			BaseStep	step = this.steps[name];
							
			if (step == null)
				throw new ArgumentException("Step does not contain the name of a step in the wizard", "name");
			
			this.SetCurrentStep(step);
		}

		/// <summary>
		/// For "\\\\srv\\share" the first two characters are two backslashes, giving
		/// UNC_Network_Drive; for "C:\\data" WMI is queried for device "C:" and its DriveType is
		/// cast. A WMI failure leaves Unknown, but sPath must be non-null and at least two
		/// characters long, because Substring runs outside the try.
		/// </summary>
		public static DriveType DetermineDriveType( string sPath )
		{
			DriveType drvType = DriveType.Unknown;

			if( sPath != string.Empty )
			{
				string sDrive = sPath.Substring(0,2);
				if( sDrive == "\\\\" )
				{
					drvType = DriveType.UNC_Network_Drive;
				}
				else
				{
					try
					{
						ManagementObject oMgmtObject = new ManagementObject( "win32_logicaldisk.deviceid=\""+sDrive+"\"" );
						oMgmtObject.Get();
						drvType = (DriveType)oMgmtObject["DriveType"];
					}
					catch {}
				}
				
			}
			
			return drvType;
				
		}

		#endregion

		/// <summary>
		/// Layout is suspended so removing the old step control and adding the new one take effect
		/// in a single layout pass; step itself is not checked and AttachStep dereferences it.
		/// </summary>
		protected void SetCurrentStep(BaseStep step)
		{
			this.SuspendLayout();			
			if (this.currentStep != null)
				this.DetatchStep();

			this.currentStep = step;

			this.AttachStep();
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Unhooking first means later title or next/previous changes from the old step no longer
		/// touch the wizard's title or buttons.
		/// </summary>
		private void DetatchStep()
		{
			this.currentStep.StepTitleChanged -= new EventHandler( this.OnStepTitleChanged );
			this.currentStep.NextStepChanged -= new EventHandler(this.OnNextStepChanged);
			this.currentStep.PreviousStepChanged -= new EventHandler(this.OnPreviousStepChanged);
			this.panelStep.Controls.Remove(this.currentStep);
			this.currentStep.Wizard = null;
		}

		/// <summary>
		/// Wizard is set before anything else so the step's handlers can reach the wizard. The
		/// title is set and the control added, the buttons are set from the step's names, the show
		/// event gets the direction, and resetting to Forward means only the move straight after
		/// MoveBack reports Back.
		/// </summary>
		private void AttachStep()
		{
			this.currentStep.Wizard				= this;
			this.currentStep.StepTitleChanged	+= new EventHandler( this.OnStepTitleChanged );
			this.currentStep.NextStepChanged	+= new EventHandler( this.OnNextStepChanged );
			this.currentStep.PreviousStepChanged+= new EventHandler( this.OnPreviousStepChanged );

			this.OnStepTitleChanged(null, EventArgs.Empty);

			this.panelStep.Controls.Add( this.currentStep );

			this.OnPreviousStepChanged (null, EventArgs.Empty);
			this.OnNextStepChanged	(null, EventArgs.Empty);	
			this.currentStep.FireShowEvent(new ShowStepEventArgs(this.direction));
			this.direction = StepDirection.Forward;
		}

		#region Event Handlers

		private void OnStepTitleChanged(object o, EventArgs e)
		{
			this.Title = this.currentStep.StepTitle;
		}

		/// <summary>
		/// Static key objects identify each event's handler list in the inherited Events
		/// collection.
		/// </summary>
		private static object backClicked = new object();

		[Browsable(false)]
		internal event EventHandler BackClicked
		{
			add		{ this.Events.AddHandler(backClicked, value); }
			remove	{ this.Events.RemoveHandler(backClicked, value); }
		}

		protected virtual void OnBackClicked(EventArgs e)
		{
			EventHandler eh = (Events[BaseWizard.backClicked] as EventHandler);
			if (eh != null) eh(this, e);
		}

		private void back_Click(object sender, System.EventArgs e)
		{
			this.OnBackClicked(EventArgs.Empty);
		}

		private static object nextClicked = new object();

		internal event EventHandler NextClicked
		{
			add		{ this.Events.AddHandler(nextClicked, value); }
			remove	{ this.Events.RemoveHandler(nextClicked, value); }
		}

		protected virtual void OnNextClicked(EventArgs e)
		{
			EventHandler eh = (Events[BaseWizard.nextClicked] as EventHandler);
			if (eh != null) eh(this, e);
		}

		/// <summary>
		/// While the current step's NextStep is "FINISHED" the Next button, labelled Close by
		/// SetFinish, raises FinishClicked in place of NextClicked.
		/// </summary>
		private void next_Click(object sender, System.EventArgs e)
		{
			if ( ! this.IsFinish )
				OnNextClicked(EventArgs.Empty);
			else
				this.OnFinishClicked (EventArgs.Empty);
		}

		private static object cancelClicked = new object();

		[Browsable(false)]
		internal event EventHandler CancelClicked
		{
			add		{ this.Events.AddHandler(cancelClicked, value); }
			remove	{ this.Events.RemoveHandler(cancelClicked, value); }
		}

		protected virtual void OnCancelClicked(EventArgs e)
		{
			EventHandler eh = (Events[BaseWizard.cancelClicked] as EventHandler);
			if (eh != null) eh(this, e);
		}

		/// <summary>
		/// The Cancel button carries DialogResult.Cancel, which would end a modal dialog; under
		/// AskCancelThread it is reset to None so the form stays open and CancelClicked handlers
		/// decide. Otherwise Cancel is kept, which closes a modal form, and a modeless form needs
		/// an explicit Close.
		/// </summary>
		private void cancel_Click(object sender, System.EventArgs e)
		{
			if (allowClose == LansaRel.Controls.AllowClose.AskCancelThread)
			{
				this.DialogResult = DialogResult.None;
				OnCancelClicked(EventArgs.Empty);
			}
			else
			{
				this.DialogResult = DialogResult.Cancel;
				if (!this.Modal)
					this.Close();
			}
		}

		private static object finishClicked = new object();

		[Browsable(false)]
		internal event EventHandler FinishClicked
		{
			add     { Events.AddHandler(finishClicked, value); }
			remove  { Events.RemoveHandler(finishClicked, value); }
		}
		
		/// <summary>
		/// After the handlers run, closing is set to AlwaysAllow so a close that follows Finish is
		/// not prompted.
		/// </summary>
		protected virtual void OnFinishClicked(EventArgs e)
		{
			EventHandler eh = (Events[BaseWizard.finishClicked] as EventHandler);
			if (eh != null) eh(this, e);

			this.allowClose = LansaRel.Controls.AllowClose.AlwaysAllow;
		}

		private static object loadSteps = new object();

		[Category("Wizard"),
		Browsable(true),
		Description("Fired when the wizard should add the initial steps to the wizard")]
		public event EventHandler LoadSteps
		{
			add     { Events.AddHandler(loadSteps, value); }
			remove  { Events.RemoveHandler(loadSteps, value); }
		}
		
		protected virtual void OnLoadSteps(EventArgs e)
		{
			EventHandler eh = (Events[BaseWizard.loadSteps] as EventHandler);
			if (eh != null) eh(this, e);
		}

		/// <summary>
		/// base.OnLoad raises Load, so the permission demand in BaseWizard_Load runs before
		/// LoadSteps; FirstStepName is checked only after handlers had the chance to set it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (!this.DesignMode)
			{
				this.OnLoadSteps(EventArgs.Empty);

				if ( "" == this.FirstStepName)
					throw new InvalidOperationException("FirstStepName must be be a non-empty string.");

				this.ResetSteps();
				this.SetCurrentStep(this.FirstStepName);
			}
		}

		protected void SetFinish(bool finish)
		{
			if (finish)
				this.next.Text = RC.Labels.Close;
			else
				this.next.Text = RC.Labels.Next;
		}

		/// <summary>
		/// "FINISHED" in NextStep marks the last step; reading this with no current step throws.
		/// </summary>
		[Browsable(false)]
		protected bool IsFinish
		{
			get
			{
				return ("FINISHED" == this.currentStep.NextStep);
			}
		}
		/// <summary>
		/// In the Ask and AskIfNotFinish cases the prompt's answer overwrites any Cancel the step
		/// set in its before-closing event; AskIfNotFinish prompts only when NextStep is not
		/// "FINISHED".
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// The current step hears of the close before any prompt and of the outcome after it.
			if (this.currentStep != null)
				this.currentStep.FireBeforeClosingStep(e);
			switch (this.AllowClose)
			{
				case LansaRel.Controls.AllowClose.AlwaysAllow:
					break;
				case LansaRel.Controls.AllowClose.AskIfNotFinish:
					if (!this.IsFinish)
						e.Cancel = !AskToClose();
					break;
				case LansaRel.Controls.AllowClose.Ask:
					e.Cancel = !AskToClose();
					break;
			}
			base.OnClosing(e);
			if (this.currentStep != null)
				this.currentStep.FireAfterClosingStep(e);
		}

		protected override void WndProc(ref Message m) 
		{
			// Intercepts the system-level close events

			if (m.Msg == WM_QUERYENDSESSION && (int)m.LParam == ENDSESSION_CLOSEAPP) {
				// shutting down
				shutdown = true;
			}
			// Only an lParam equal to ENDSESSION_CLOSEAPP sets the flag, after which AskToClose
			// returns true without showing the question box.
			base.WndProc(ref m);
		}

		/// <summary>
		/// Returns true at once during session end; otherwise true only when the user answers Yes.
		/// </summary>
		private bool AskToClose()
		{
			if (shutdown) 
			{
				return true;
			}
			DialogResult dr = MessageBox.Show(RC.Messages.QuitPrompt, RC.Labels.WizardTitle, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (dr == DialogResult.Yes) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// Back is enabled exactly when the current step names a previous step.
		/// </summary>
		private void OnPreviousStepChanged(object sender, EventArgs e)
		{
			if (this.currentStep.PreviousStep == "")
				this.BackEnabled = false;
			else
				this.BackEnabled = true;
		}

		/// <summary>
		/// An empty NextStep disables Next and keeps the Next caption, "FINISHED" enables it with
		/// the Close caption, and any other name enables it with the Next caption.
		/// </summary>
		private void OnNextStepChanged(object sender, EventArgs e)
		{
			if (this.currentStep.NextStep == "")
			{
				this.SetFinish(false);
				this.NextEnabled = false;
			}
			else if (this.currentStep.NextStep == "FINISHED")
			{
				this.NextEnabled = true;
				this.SetFinish(true);
			}
			else
			{
				this.NextEnabled = true;
				this.SetFinish(false);
			}
		}
		#endregion

		/// <summary>
		/// Demand throws a SecurityException when the callers lack permission to use all windows,
		/// which stops the load before any step is added.
		/// </summary>
		private void BaseWizard_Load(object sender, System.EventArgs e)
		{
			UIPermission ui = new 
				UIPermission(UIPermissionWindow.AllWindows);
			ui.Demand();
		}
		#endregion
	}
}
