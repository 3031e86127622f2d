global using AllowClose = LansaRel.Controls.AllowClose;

namespace FileSepherSetup.Wizard
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// Wizard form of the setup: a title band, the panel that holds the current BaseStep and the
	/// Cancel, Back and Next buttons. Steps are registered by name in the LoadSteps handler.
	/// </summary>
	public class BaseWizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Values 0 to 6 follow System.IO.DriveType (the WMI DriveType numbering); UNC_Network_Drive
		/// is given for a path that starts with "\\".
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

		private Hashtable steps = new Hashtable();
		private BaseStep currentStep;
		private Label title = new Label();
		private Panel panelStep = new Panel();
		private Button cancel = new Button();
		private Button back = new Button();
		private Button next = new Button();
		/// <summary>
		/// Text of the Next button on the last step.
		/// </summary>
		protected string finishButtonText = "Finish";

		public BaseWizard()
		{
			Panel top = new Panel();
			top.BackColor = System.Drawing.Color.White;
			top.Dock = DockStyle.Top;
			top.Height = 68;
			title.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			title.SetBounds(16, 0, 460, 68);
			title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			top.Controls.Add(title);
			panelStep.SetBounds(8, 72, 478, 260);
			panelStep.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			cancel.SetBounds(206, 348, 88, 23);
			back.SetBounds(302, 348, 88, 23);
			next.SetBounds(398, 348, 88, 23);
			cancel.Anchor = back.Anchor = next.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancel.Text = "Cancel";
			back.Text = "< Back";
			next.Text = "Next >";
			cancel.Click += delegate { Close(); };
			back.Click += delegate { Raise(BackClicked); };
			next.Click += delegate
			{
				// Finishing closes the wizard without the quit prompt.
				if (IsFinish)
				{
					AllowClose = AllowClose.AlwaysAllow;
					Raise(FinishClicked);
				}
				else
					Raise(NextClicked);
			};
			Controls.AddRange(new Control[] { panelStep, next, back, cancel, top });
			AcceptButton = next;
			CancelButton = cancel;
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
		}

		public string FirstStepName { get; set; } = "";

		public AllowClose AllowClose { get; set; } = AllowClose.AlwaysAllow;

		public bool NextEnabled
		{
			get { return next.Enabled; }
			set { next.Enabled = value; }
		}

		public bool BackEnabled
		{
			get { return back.Enabled; }
			set { back.Enabled = value; }
		}

		public event EventHandler LoadSteps;
		internal event EventHandler NextClicked, BackClicked, FinishClicked;

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private bool IsFinish
		{
			get { return currentStep != null && currentStep.NextStep == BaseStep.FinishStep; }
		}

		public void AddStep(string name, BaseStep step)
		{
			steps[name] = step;
		}

		/// <summary>
		/// Null when no step has that name.
		/// </summary>
		public BaseStep GetStep(string name)
		{
			return (BaseStep)steps[name];
		}

		public void MoveNext()
		{
			SetCurrentStep(currentStep.NextStep);
		}

		public void MoveBack()
		{
			SetCurrentStep(currentStep.PreviousStep);
		}

		public void SetCurrentStep(string name)
		{
			BaseStep step = GetStep(name);
			if (step == null)
				throw new ArgumentException("Step does not contain the name of a step in the wizard", "name");

			// Only the shown step is in the panel and wired to the buttons.
			if (currentStep != null)
			{
				currentStep.StepTitleChanged -= new EventHandler(OnStepChanged);
				currentStep.NextStepChanged -= new EventHandler(OnStepChanged);
				currentStep.PreviousStepChanged -= new EventHandler(OnStepChanged);
				panelStep.Controls.Remove(currentStep);
				currentStep.Wizard = null;
			}
			currentStep = step;
			step.Wizard = this;
			step.StepTitleChanged += new EventHandler(OnStepChanged);
			step.NextStepChanged += new EventHandler(OnStepChanged);
			step.PreviousStepChanged += new EventHandler(OnStepChanged);
			panelStep.Controls.Add(step);
			OnStepChanged(step, EventArgs.Empty);
			// The step's ShowStep handlers run last, so they can change the buttons just set.
			step.FireShowEvent();
		}

		private void OnStepChanged(object sender, EventArgs e)
		{
			title.Text = currentStep.StepTitle;
			back.Enabled = currentStep.PreviousStep != "";
			next.Enabled = currentStep.NextStep != "";
			next.Text = IsFinish ? finishButtonText : "Next >";
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Raise(LoadSteps);
			if (FirstStepName == "")
				throw new InvalidOperationException("FirstStepName must be a non-empty string.");
			foreach (BaseStep step in steps.Values)
				step.FireResetStepEvent();
			SetCurrentStep(FirstStepName);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (AllowClose == AllowClose.Ask || (AllowClose == AllowClose.AskIfNotFinish && !IsFinish))
				e.Cancel = MessageBox.Show(this, RC.Wizard.QuitWizard, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
			base.OnClosing(e);
		}

		/// <summary>
		/// The drive type of the path's root; any failure gives Unknown.
		/// </summary>
		public static DriveType DetermineDriveType(string path)
		{
			if (path.StartsWith("\\\\"))
				return DriveType.UNC_Network_Drive;
			try
			{
				return (DriveType)new DriveInfo(Path.GetPathRoot(path.Replace('\\', Path.DirectorySeparatorChar))).DriveType;
			}
			catch
			{
				return DriveType.Unknown;
			}
		}

		/// <summary>
		/// Shows the shell folder dialog; "" when it is cancelled.
		/// </summary>
		public string BrowseForFolder(string caption)
		{
			Win32Api.BROWSEINFO bi = new Win32Api.BROWSEINFO();
			bi.hwndOwner = Handle;
			bi.lpszTitle = caption;
			bi.ulFlags = Win32Api.BIF.RETURNONLYFSDIRS | Win32Api.BIF.USENEWUI;
			IntPtr pidl = Win32Api.SHBrowseForFolder(ref bi);
			StringBuilder path = new StringBuilder(260);
			if (pidl == IntPtr.Zero || !Win32Api.SHGetPathFromIDList(pidl, path))
				return "";
			return path.ToString();
		}
	}
}
