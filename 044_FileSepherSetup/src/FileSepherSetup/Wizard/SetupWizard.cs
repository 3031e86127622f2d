/*
 * Builds the setup wizard form. The constructor stores the run options, and InitializeComponent
 * picks the first step and registers a LoadSteps handler. That handler adds either a repair
 * sequence of Step5 and Step7, starting at Step7, or the full install sequence. The full sequence
 * includes StepFeature only for the Enterprise and SmallBusinessServer editions.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FileSepherSetup.Wizard;

namespace FileSepherSetup.Wizard
{
    public class SetupWizard : BaseWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private bool startup;
        private bool repair;
        private int useiis;
        private int usesqlserver;

        public string sturtupkey = "";
        public string startupusr="";
        public string startupogn="";
        /// <summary>
        /// Create the wizard
        /// </summary>
        public SetupWizard(bool startup, bool repair, int useiis,int usesqlserver)
        {
            finishButtonText = RC.Step7.Continue + " >";
            InitializeComponent(startup);
            Text = RC.Globals.ProductName;
            // The LoadSteps handler reads these fields rather than constructor arguments, except
            // startup. These fields and the three public strings must therefore hold their values
            // by the time the base wizard raises LoadSteps.
            this.startup = startup;
            this.repair = repair;
            this.useiis = useiis;
            this.usesqlserver = usesqlserver;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent(bool startup)
        {
            this.SuspendLayout();

            AllowClose = AllowClose.Ask;
            //
            // WIZARD SETTINGS
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(494, 379);
            if (startup)
                FirstStepName = "Step3";
            else if (StepCheck.IsLastVersionInstalled)
                FirstStepName = "StepCheck";
            else
                FirstStepName = "Step1";
            this.Name = "SetupWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = RC.Globals.LansaRel;

            this.LoadSteps += delegate
            {
                if (repair)
                {
                    Step5 steppage = new Step5(repair);
                    Step7 step7 = new Step7(repair);
                    FirstStepName = "Step7";
                    step7.PreviousStep = "";
                    AddStep("Step5", steppage);
                    AddStep("Step7", step7);
                }
                else
                {
                    AddStep("Step1", new Step1());
                    AddStep("Step2", new Step2(startup));
                    if (Setup.Edition == FileSepherSetup.Setup.eEdition.Enterprise||
                        Setup.Edition == FileSepherSetup.Setup.eEdition.SmallBusinessServer)
                        AddStep("StepFeature", new StepFeature());
                    AddStep("Step3", new Step3(startup));
                    AddStep("Step4", new Step4());
                    AddStep("Step5", new Step5());
                    AddStep("Step7", new Step7(useiis));
                    AddStep("StepDb", new StepDb());
                    AddStep("StepCheck", new StepCheck(startup, useiis == 1, usesqlserver == 1));
                    AddStep("StepLicense", new StepLicense(startup,sturtupkey,startupusr,startupogn));
                }

                LansaRelLog.Log(RC.Logs.SetupInitiates);
            };

            this.ResumeLayout(false);
            
        }

        #endregion

    }
}
