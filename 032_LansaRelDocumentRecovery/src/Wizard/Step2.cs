/*
 * Builds the wizard page where the user picks which sources to recover from and, when there is
 * more than one, which space to use. The five check boxes are packed into the AskFrom bit mask,
 * which Step3 and Step5 read through Wizard.GetStep("Step2") to route and summarise the wizard.
 * The Advanced button edits the AdvancedDataInf instance owned by this step. Leaving with Next
 * writes the chosen space name into GlobalDefinition.PeerDisplayName and resolves
 * GlobalDefinition.ePeer on a separate thread under GlobalDefinition.lockVar.
 */
namespace LansaRel.DocumentRecovery.Wizard
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;

  using LansaRel.Core;
  using LansaRel.Explorer;
  using RC = LansaRel.DocumentRecovery.RC;
  using LansaRel.Controls;
	internal class Step2 : BaseStep
	{
		private System.Windows.Forms.CheckBox chkBoxShredder;
		private System.Windows.Forms.CheckBox chkBoxDocumentSpace;
		private System.Windows.Forms.CheckBox chkBoxInTray;
		private System.Windows.Forms.CheckBox chkBoxMyWorkSpace;
		private System.Windows.Forms.Button btnAdvanced;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Once a dialog has returned OK this stays true, even if a later dialog is cancelled.
		/// </summary>
		private bool advancedOptions = false;

		private EtchedLine lineFrame1;
		private System.Windows.Forms.CheckBox chkBoxSchemas;
		private System.Windows.Forms.Label labelSpace;
		private System.Windows.Forms.ComboBox comboBoxSpace;
		/// <summary>
		/// Created once in the constructor and passed to every AdvancedCriteria dialog, so edits
		/// build on the previous values.
		/// </summary>
		private AdvancedDataInf advancedData;

		public bool AdvancedOptions
		{
			get
			{
				return advancedOptions;
			}
		}

		public AdvancedDataInf AdvancedData
		{
			get
			{
				return advancedData;
			}
		}

		/// <summary>
		/// Bits: 0x1 Document Space, 0x2 Shredder, 0x4 My Workspace, 0x8 In Tray, 0x10 Schemas. For
		/// example, Document Space plus In Tray gives 0x1 | 0x8 = 0x9. Zero means nothing is
		/// checked.
		/// </summary>
		public int AskFrom
		{
			get
			{
				int AskFrom = 0;

				if (chkBoxDocumentSpace.Checked)
					AskFrom = AskFrom | 0x1;
				if (chkBoxShredder.Checked)
					AskFrom = AskFrom | 0x2;
				if (chkBoxMyWorkSpace.Checked)
					AskFrom = AskFrom | 0x4;
				if (chkBoxInTray.Checked)
					AskFrom = AskFrom | 0x8;
				if (chkBoxSchemas.Checked)
					AskFrom = AskFrom | 0x10;
				return AskFrom;
			}
		}


		public Step2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			advancedData = new AdvancedDataInf();

			//
			// Initial Text
			//
			InitiateText();

      foreach( string _item in ApplicationInstances.Enum() )
      {
        comboBoxSpace.Items.Add( _item );
      }
      
      // The selector appears only when there are at least two spaces. With one or none it is
      // hidden and SelectedItem stays null, so OnNext leaves PeerDisplayName unchanged.
      if( comboBoxSpace.Items.Count > 1 )
      {
        comboBoxSpace.SelectedIndex = 0;
      }
      else
      {
        labelSpace.Visible = comboBoxSpace.Visible = false;
      }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitiateText()
		{
			Description.Text = RC.Step2.Description;
			StepTitle = RC.Step2.Title;
			labelSpace.Text = RC.Step2.SelectSpace;
			chkBoxDocumentSpace.Text = RC.Step2.DocumentSpace;
			chkBoxInTray.Text = RC.Step2.InTray;
			chkBoxMyWorkSpace.Text = RC.Step2.MyWorkspace;
			chkBoxShredder.Text = RC.Step2.Shredder;
			btnAdvanced.Text = RC.Step2.Advanced;
			chkBoxSchemas.Text = RC.Step2.Schemas;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.btnAdvanced = new System.Windows.Forms.Button();
      this.chkBoxShredder = new System.Windows.Forms.CheckBox();
      this.chkBoxDocumentSpace = new System.Windows.Forms.CheckBox();
      this.chkBoxInTray = new System.Windows.Forms.CheckBox();
      this.chkBoxMyWorkSpace = new System.Windows.Forms.CheckBox();
      this.lineFrame1 = new EtchedLine();
      this.chkBoxSchemas = new System.Windows.Forms.CheckBox();
      this.labelSpace = new System.Windows.Forms.Label();
      this.comboBoxSpace = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // Description
      // 
      this.Description.Name = "Description";
      this.Description.Size = new System.Drawing.Size(416, 24);
      this.Description.Text = "Please take a moment to read the license agreement.";
      // 
      // btnAdvanced
      // 
      this.btnAdvanced.Location = new System.Drawing.Point(8, 112);
      this.btnAdvanced.Name = "btnAdvanced";
      this.btnAdvanced.Size = new System.Drawing.Size(80, 24);
      this.btnAdvanced.TabIndex = 5;
      this.btnAdvanced.Text = "btnAdvanced";
      this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
      // 
      // chkBoxShredder
      // 
      this.chkBoxShredder.Location = new System.Drawing.Point(8, 88);
      this.chkBoxShredder.Name = "chkBoxShredder";
      this.chkBoxShredder.Size = new System.Drawing.Size(300, 16);
      this.chkBoxShredder.TabIndex = 4;
      this.chkBoxShredder.Text = "Shredder";
      this.chkBoxShredder.CheckedChanged += new System.EventHandler(this.EnableBtns);
      // 
      // chkBoxDocumentSpace
      // 
      this.chkBoxDocumentSpace.Checked = true;
      this.chkBoxDocumentSpace.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkBoxDocumentSpace.Location = new System.Drawing.Point(8, 64);
      this.chkBoxDocumentSpace.Name = "chkBoxDocumentSpace";
      this.chkBoxDocumentSpace.Size = new System.Drawing.Size(300, 16);
      this.chkBoxDocumentSpace.TabIndex = 3;
      this.chkBoxDocumentSpace.Text = "Document Space";
      this.chkBoxDocumentSpace.CheckedChanged += new System.EventHandler(this.EnableBtns);
      // 
      // chkBoxInTray
      // 
      this.chkBoxInTray.Location = new System.Drawing.Point(8, 208);
      this.chkBoxInTray.Name = "chkBoxInTray";
      this.chkBoxInTray.Size = new System.Drawing.Size(300, 16);
      this.chkBoxInTray.TabIndex = 9;
      this.chkBoxInTray.Text = "chkBoxInTray";
      this.chkBoxInTray.CheckedChanged += new System.EventHandler(this.EnableBtns);
      // 
      // chkBoxMyWorkSpace
      // 
      this.chkBoxMyWorkSpace.Location = new System.Drawing.Point(8, 184);
      this.chkBoxMyWorkSpace.Name = "chkBoxMyWorkSpace";
      this.chkBoxMyWorkSpace.Size = new System.Drawing.Size(300, 16);
      this.chkBoxMyWorkSpace.TabIndex = 8;
      this.chkBoxMyWorkSpace.Text = "My Workspace";
      this.chkBoxMyWorkSpace.CheckedChanged += new System.EventHandler(this.EnableBtns);
      // 
      // lineFrame1
      // 
      this.lineFrame1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.lineFrame1.BackColor = System.Drawing.SystemColors.Control;
      this.lineFrame1.Location = new System.Drawing.Point(8, 168);
      this.lineFrame1.Name = "lineFrame1";
      this.lineFrame1.Size = new System.Drawing.Size(469, 3);
      this.lineFrame1.TabIndex = 7;
      this.lineFrame1.TabStop = false;
      // 
      // chkBoxSchemas
      // 
      this.chkBoxSchemas.Location = new System.Drawing.Point(8, 144);
      this.chkBoxSchemas.Name = "chkBoxSchemas";
      this.chkBoxSchemas.Size = new System.Drawing.Size(300, 16);
      this.chkBoxSchemas.TabIndex = 6;
      this.chkBoxSchemas.Text = "chkBoxSchemas";
      this.chkBoxSchemas.CheckedChanged += new System.EventHandler(this.EnableBtns);
      // 
      // labelSpace
      // 
      this.labelSpace.Location = new System.Drawing.Point(8, 34);
      this.labelSpace.Name = "labelSpace";
      this.labelSpace.Size = new System.Drawing.Size(75, 23);
      this.labelSpace.TabIndex = 1;
      this.labelSpace.Text = "Select Space";
      // 
      // comboBoxSpace
      // 
      this.comboBoxSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSpace.Location = new System.Drawing.Point(86, 32);
      this.comboBoxSpace.Name = "comboBoxSpace";
      this.comboBoxSpace.Size = new System.Drawing.Size(124, 21);
      this.comboBoxSpace.TabIndex = 2;
      this.comboBoxSpace.SelectionChangeCommitted += new System.EventHandler(this.comboBoxSpace_SelectionChangeCommitted);
      // 
      // Step2
      // 
      this.Controls.Add(this.comboBoxSpace);
      this.Controls.Add(this.labelSpace);
      this.Controls.Add(this.chkBoxSchemas);
      this.Controls.Add(this.lineFrame1);
      this.Controls.Add(this.btnAdvanced);
      this.Controls.Add(this.chkBoxShredder);
      this.Controls.Add(this.chkBoxDocumentSpace);
      this.Controls.Add(this.chkBoxInTray);
      this.Controls.Add(this.chkBoxMyWorkSpace);
      this.Name = "Step2";
      this.NextStep = "Step3";
      this.PreviousStep = "Step1";
      this.StepTitle = "License Agreement";
      this.Controls.SetChildIndex(this.Description, 0);
      this.Controls.SetChildIndex(this.chkBoxMyWorkSpace, 0);
      this.Controls.SetChildIndex(this.chkBoxInTray, 0);
      this.Controls.SetChildIndex(this.chkBoxDocumentSpace, 0);
      this.Controls.SetChildIndex(this.chkBoxShredder, 0);
      this.Controls.SetChildIndex(this.btnAdvanced, 0);
      this.Controls.SetChildIndex(this.lineFrame1, 0);
      this.Controls.SetChildIndex(this.chkBoxSchemas, 0);
      this.Controls.SetChildIndex(this.labelSpace, 0);
      this.Controls.SetChildIndex(this.comboBoxSpace, 0);
      this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Shared CheckedChanged handler for all five boxes. Next needs at least one source
		/// checked, and Advanced is usable only while Shredder or Document Space is checked.
		/// </summary>
		private void EnableBtns( object sender, System.EventArgs e)
		{
			Wizard.NextEnabled = chkBoxShredder.Checked || chkBoxDocumentSpace.Checked || 
				chkBoxMyWorkSpace.Checked || chkBoxInTray.Checked || chkBoxSchemas.Checked;

			btnAdvanced.Enabled = chkBoxShredder.Checked || chkBoxDocumentSpace.Checked; 
		}

		/// <summary>
		/// The dialog edits advancedData directly. The result only ever switches advancedOptions
		/// on.
		/// </summary>
		private void btnAdvanced_Click(object sender, System.EventArgs e)
		{
			AdvancedCriteria dlg = new AdvancedCriteria(advancedData);
			// set advanced options to true if atleast one is selected
			advancedOptions = advancedOptions || (dlg.ShowDialog() == DialogResult.OK);
		}

		/// <summary>
		/// Re-checks the Next state on each visit, because the wizard button is shared with the
		/// other steps.
		/// </summary>
		protected override void OnShowStep( ShowStepEventArgs e )
		{
			Wizard.NextEnabled = chkBoxShredder.Checked || chkBoxDocumentSpace.Checked || 
				chkBoxMyWorkSpace.Checked || chkBoxInTray.Checked || chkBoxSchemas.Checked;

			base.OnShowStep( e );
		}

		/// <summary>
		/// Keeps only the text after the first backslash. For example, "HOST\Space" becomes
		/// "Space", and "A\B\C" becomes "B\C".
		/// </summary>
		private void comboBoxSpace_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			GlobalDefinition.PeerDisplayName = comboBoxSpace.SelectedItem.ToString();

			int idx = GlobalDefinition.PeerDisplayName.IndexOf('\\');
			if (idx != -1)
				GlobalDefinition.PeerDisplayName = GlobalDefinition.PeerDisplayName.Substring(idx + 1);
    }

		/// <summary>
		/// Commits the combo's current selection even if the user never changed it, so the
		/// background lookup sees the shown space. The lookup is only started here, and the wizard
		/// moves on without waiting for it.
		/// </summary>
		protected override void OnNext()
		{
			if( comboBoxSpace.SelectedItem != null )
				comboBoxSpace_SelectionChangeCommitted( comboBoxSpace, EventArgs.Empty );
			Thread peerThread = new Thread(new ThreadStart(this.GetPeer));
			peerThread.Start();
			base.OnNext ();
		}

		/// <summary>
		/// Runs on the thread started by OnNext. It writes ePeer while holding lockVar.
		/// </summary>
		private void GetPeer()
		{
			lock(GlobalDefinition.lockVar)
			{
        GlobalDefinition.ePeer = EPeers.GetPeer( EPeers.GetPeer( GlobalDefinition.PeerDisplayName )  );
			}
		}
	}

	/// <summary>
	/// Plain holder for the advanced filter values. The defaults are: empty name, date filter off,
	/// "between" mode selected, both dates set to the time of construction, and month and day
	/// counts of 1.
	/// </summary>
	public class AdvancedDataInf
	{
		// Part Advanced Criteria
		public string name;
		public bool chkDate;
		public bool rdioBetween;
		public bool rdioDurMonth;
		public bool rdioDurDay;
		public int comboDateIndex;
		public DateTime timePickerFrom;
		public DateTime timePickerTo;
		public int numUpDownMonth;
		public int numUpDownDay;

		public AdvancedDataInf()
		{
			name = "";
			rdioBetween = true;
			chkDate = false;
			rdioDurMonth = false;
			rdioDurDay = false;
			comboDateIndex = 0;
			timePickerFrom = DateTime.Now;
			timePickerTo = DateTime.Now;
			numUpDownMonth = 1;
			numUpDownDay = 1;
		}
	}
}
