using System;
using LansaRel.Controls;
using LansaRel.Core;

namespace LansaRel.Admin.SchemaWizard
{
	/// <summary>
	/// The new schema wizard: source (Step1), then either the schema's names (Step2) or a schema
	/// file or address (Step3) and its properties (Step4). The caller sets SchemaType, the kind of
	/// schema to make.
	/// </summary>
	public class SchemaWizard : BaseWizard
	{
		public eSchemaType SchemaType;

		public SchemaWizard()
		{
			this.Text = RC.MainLayout.SchemaWizard;
			this.FirstStepName = "Step1";
			this.LoadSteps += new EventHandler(this.SchemaWizard_LoadSteps);
		}

		private void SchemaWizard_LoadSteps(object sender, EventArgs e)
		{
			AddStep("Step1", new Step1());
			AddStep("Step2", new Step2());
			AddStep("Step3", new Step3());
			AddStep("Step4", new Step4());
		}
	}
}
