using System;
using LansaRel.Controls;

namespace LansaRel.DocumentRecovery.Wizard
{
	/// <summary>
	/// The document recovery wizard: welcome, sources, destination, grouping, summary, recovery
	/// and result, in that order.
	/// </summary>
	internal class DRWizard : BaseWizard
	{
		public DRWizard()
		{
			this.Text = RC.Labels.WizardTitle;
			this.FirstStepName = "Step1";
			this.LoadSteps += new EventHandler(this.DRWizard_LoadSteps);
		}

		private void DRWizard_LoadSteps(object sender, EventArgs e)
		{
			AddStep("Step1", new Step1());
			AddStep("Step2", new Step2());
			AddStep("Step3", new Step3());
			AddStep("Step4", new Step4());
			AddStep("Step5", new Step5());
			AddStep("Step6", new Step6());
			AddStep("Step7", new Step7());
		}
	}
}
