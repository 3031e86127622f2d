/*
 * Provides a base wizard page as a user control that stores its title and the names of its
 * previous and next steps, and raises a change event whenever one of those is set. Assigning the
 * Wizard property subscribes the step to that wizard's four button events and routes each click to
 * a virtual OnNext, OnBack, OnCancel or OnFinish. OnNext raises ValidateStep and calls MoveNext
 * only when no handler cancelled. Steps are linked by name strings, and the FinishStep sentinel
 * marks the last one. The show, reset and closing events are raised through internal Fire methods.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

namespace LansaRel.Controls
{
	/// <summary>
	/// Summary description for BaseStep.
	/// </summary>
	[DefaultEvent("ShowStep")]
	public class BaseStep : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Keys into the control's Events list, so each event costs storage only once a handler is
		/// attached.
		/// </summary>
		static private object stepTitleChanged		= new object();
		static private object previousStepChanged	= new object();
		static private object nextStepChanged		= new object();
		static private object showStep				= new object();
		static private object resetStep				= new object();
		static private object validateStep			= new object();
		static private object beforeClosingStep		= new object();
		static private object afterClosingStep		= new object();

		/// <summary>
		/// Sentinel NextStep value; IsFinished compares against it, so no real step may use this
		/// name.
		/// </summary>
		public const string FinishStep = "FINISHED";

		/// <summary>
		/// Change this only through the Wizard property, so that subscriptions to the wizard's
		/// button events stay paired with it.
		/// </summary>
		private BaseWizard	wizard;
		private string		title			= "";
		/// <summary>
		/// An empty string means no link has been set, and setting IsFinished to false also writes
		/// an empty NextStep.
		/// </summary>
		private string		previousStep	= "";
		private string		nextStep		= "";
		/// <summary>
		/// StepDescription reads and writes this label's Text directly, so the description is never
		/// stored separately and raises no changed event.
		/// </summary>
		protected System.Windows.Forms.Label Description;

		/// <summary>
		/// InitializeComponent never assigns this, so it stays null unless a derived class creates
		/// it, which is why Dispose checks it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructors
		public BaseStep()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// The base Dispose also disposes child controls such as the Description label.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.Description.BackColor = System.Drawing.SystemColors.Control;
			this.Description.Location = new System.Drawing.Point(8, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(456, 32);
			this.Description.TabIndex = 0;
			this.Description.Text = "Enter Step Description Here";
			// 
			// BaseStep
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.Description);
			this.Name = "BaseStep";
			this.Size = new System.Drawing.Size(478, 260);
			this.Load += new System.EventHandler(this.BaseStep_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion 
		#region Public Properties
		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Gets/Sets the text that will be displayed in the white portion above the step"),
		DefaultValue("Step Title")
		]
		public string StepTitle
		{
			get
			{ 
				return title;
			}
			set
			{
				// The event is raised on every assignment, even when the new title equals the old
				// one.
				title = value;
				OnStepTitleChanged(EventArgs.Empty);
			}
		}
		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Gets/Sets the text of the description label at the top of the step")
		]
		public string StepDescription
		{
			get { return Description.Text; }
			set { Description.Text = value; }
		}
		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Gets/Sets the previous step in the wizard process"),
		DefaultValue("")
		]
		public string PreviousStep
		{
			get 
			{ 
				return previousStep;
			}
			set
			{
				previousStep = value;
				OnPreviousStepChanged(EventArgs.Empty);
			}
		}
		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Gets/Sets the next step in the wizard process"),
		DefaultValue("")
		]
		public string NextStep
		{
			get 
			{ 
				return nextStep;
			}
			set
			{
				nextStep = value;
				OnNextStepChanged(EventArgs.Empty);
			}
		}
		[
		Browsable(false)
		]
		public BaseWizard Wizard
		{
			get
			{ 
				return wizard;
			}
			set
			{
				// Detaching before replacing avoids the step reacting to buttons of two wizards,
				// or twice to one.
				if ( wizard != null )
				{
					DetachWizard();
				}
				// The order matters: DetachWizard runs before this line so it unsubscribes from
				// the old wizard, and AttachWizard runs after it because it reads the new value
				// back through the Wizard property.
				wizard = value;
				if ( value != null )
				{
					AttachWizard();
				}
			}
		}

		private void DetachWizard()
		{
			// Removal works because a new delegate with the same target and method compares equal
			// to the one added in AttachWizard.
			this.Wizard.NextClicked -= new EventHandler(Wizard_OnNextClicked);
			this.Wizard.BackClicked -= new EventHandler(Wizard_OnBackClicked);
			this.Wizard.CancelClicked -= new EventHandler(Wizard_OnCancelClicked);
			this.Wizard.FinishClicked -= new EventHandler(Wizard_OnFinishClicked);
		}

		/// <summary>
		/// Each call adds one subscription per event, and the Wizard setter keeps this to one,
		/// since reassigning the same wizard detaches it and then attaches it again.
		/// </summary>
		private void AttachWizard()
		{
			this.Wizard.NextClicked += new EventHandler(Wizard_OnNextClicked);
			this.Wizard.BackClicked += new EventHandler(Wizard_OnBackClicked);
			this.Wizard.CancelClicked += new EventHandler(Wizard_OnCancelClicked);
			this.Wizard.FinishClicked += new EventHandler(Wizard_OnFinishClicked);
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Gets/Sets whether this is the last step of the wizard"),
		DefaultValue(false)
		]
		public bool IsFinished
		{
			// Setting true overwrites NextStep directly without raising NextStepChanged; setting
			// false clears any real next step too.
			get 
			{ 
				// The comparison is ordinal and case-sensitive, so a NextStep of "FINISHED" gives
				// true while "finished" gives false.
				return nextStep == FinishStep; 
			}
			set
			{
				if ( value ) nextStep = FinishStep;
				else nextStep = "";
			}
		}

		#endregion
		#region Events

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired when the NextStep property has changed")
		]
		public event EventHandler NextStepChanged
		{
			// Handlers live in the control's EventHandlerList under the static key, and adding the
			// same delegate twice makes it run twice.
			add {Events.AddHandler(nextStepChanged, value);}
			remove {Events.RemoveHandler(nextStepChanged, value);}
		}

		protected virtual void OnNextStepChanged(EventArgs e)
		{
			// The lookup returns null when no handler is attached, so nothing is raised in that
			// case.
			EventHandler eh = (EventHandler)Events[nextStepChanged];
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired when the PreviousStep property has changed")
		]
		public event EventHandler PreviousStepChanged
		{
			add {Events.AddHandler(previousStepChanged, value);}
			remove {Events.RemoveHandler(previousStepChanged, value);}
		}

		protected virtual void OnPreviousStepChanged(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[previousStepChanged];
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired when the StepTitle property has changed")
		]
		public event EventHandler StepTitleChanged
		{
			add {Events.AddHandler(stepTitleChanged, value);}
			remove {Events.RemoveHandler(stepTitleChanged, value);}
		}

		protected virtual void OnStepTitleChanged(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[stepTitleChanged];
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard"),
		Browsable(true),
		Description("Fired every time the step is shown in the wizard")
		]
		public event ShowStepEventHandler ShowStep
		{
			add {Events.AddHandler(showStep, value);}
			remove {Events.RemoveHandler(showStep, value);}
		}

		protected virtual void OnShowStep(ShowStepEventArgs e)
		{
			ShowStepEventHandler eh = (ShowStepEventHandler)Events[showStep];
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard"),
		Browsable(true),
		Description("Fired when the step needs to reset itself, this is fired when the wizard is reset and when the wizard is first shown")
		]
		public event EventHandler ResetStep
		{
			add {Events.AddHandler(resetStep, value);}
			remove {Events.RemoveHandler(resetStep, value);}
		}

		protected virtual void OnResetStep(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[resetStep];
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired when moving to the next step")
		]
		public event CancelEventHandler ValidateStep
		{
			add {Events.AddHandler(validateStep, value);}
			remove {Events.RemoveHandler(validateStep, value);}
		}


		/// <summary>
		/// Any handler may set Cancel to keep the wizard on this step.
		/// </summary>
		protected virtual void OnValidateStep(CancelEventArgs e)
		{
			CancelEventHandler eh = (CancelEventHandler)Events[validateStep];
			// All handlers share one CancelEventArgs, so a later handler sees an earlier handler's
			// Cancel value and can overwrite it.
			if ( eh != null ) eh(this, e);
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired when the wizard is about to close, before any close prompt")
		]
		public event CancelEventHandler BeforeClosingStep
		{
			add {Events.AddHandler(beforeClosingStep, value);}
			remove {Events.RemoveHandler(beforeClosingStep, value);}
		}

		[
		Category("Wizard Step"),
		Browsable(true),
		Description("Fired after the close prompts; Cancel tells whether the wizard stays open")
		]
		public event CancelEventHandler AfterClosingStep
		{
			add {Events.AddHandler(afterClosingStep, value);}
			remove {Events.RemoveHandler(afterClosingStep, value);}
		}
		#endregion

		#region Wizard event handlers
		/// <summary>
		/// Each button handler ignores its sender and arguments and defers to a virtual method, so
		/// derived steps override OnNext and the others rather than these.
		/// </summary>
		private void Wizard_OnNextClicked(object o, EventArgs e)
		{
			OnNext();
		}

		private void Wizard_OnCancelClicked(object o, EventArgs e)
		{
			OnCancel();
		}

		private void Wizard_OnBackClicked(object o, EventArgs e)
		{
			OnBack();
		}

		private void Wizard_OnFinishClicked(object o, EventArgs e)
		{
			OnFinish();
		}

		private void BaseStep_Load(object sender, System.EventArgs e)
		{
			// Demands unrestricted window access when the control loads and throws a
			// SecurityException if the caller lacks it.
			UIPermission permission = new UIPermission( UIPermissionWindow.AllWindows );
			permission.Demand();
		}
		#endregion

		#region Virtual methods for running the wizard
		protected virtual void OnNext()
		{
			// Fresh arguments are created on each click, so Cancel starts false and the wizard
			// moves on unless a handler sets it.
			CancelEventArgs e = new CancelEventArgs();
			OnValidateStep(e);
			// A step without a wizard validates but never moves.
			if ( ! e.Cancel && wizard != null )
			{
				this.Wizard.MoveNext();
			}
		}

		protected virtual void OnBack()
		{
			// Unlike OnNext there is no null check, so Back needs an attached wizard.
			this.Wizard.MoveBack();
		}

		/// <summary>
		/// Left empty so derived steps can add their own cancel handling.
		/// </summary>
		protected virtual void OnCancel()
		{
		}

		protected virtual void OnFinish()
		{
			// Finish closes the wizard directly, without raising ValidateStep first.
			this.Wizard.Close();
		}
		#endregion

		#region Internal helper methods
		internal void FireShowEvent(ShowStepEventArgs e)
		{
			// This goes through the virtual OnShowStep, so a derived step's override runs before
			// or instead of the attached handlers.
			OnShowStep(e);
		}

		internal void FireBeforeClosingStep(CancelEventArgs e)
		{
			// Unlike show and reset, the closing events have no virtual On method, so only
			// attached handlers take part. The caller reads e.Cancel after this returns.
			CancelEventHandler eh = (CancelEventHandler)Events[beforeClosingStep];
			if ( eh != null ) eh(this, e);
		}

		internal void FireAfterClosingStep(CancelEventArgs e)
		{
			CancelEventHandler eh = (CancelEventHandler)Events[afterClosingStep];
			if ( eh != null ) eh(this, e);
		}

		internal void FireResetStepEvent()
		{
			// Being internal, this and the other Fire methods can be called only from code in this
			// assembly.
			OnResetStep(EventArgs.Empty);
		}
		#endregion
	}
}
