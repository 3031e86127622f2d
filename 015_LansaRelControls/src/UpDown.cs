namespace LansaRel.Controls {
	#region Delegations
	/// <summary>
	/// Handler for ShowStep events, given the sender and a ShowStepEventArgs.
	/// </summary>
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
	#endregion

	/// <summary>
	/// Tells a step being shown whether the wizard reached it going forward or back.
	/// </summary>
	public class ShowStepEventArgs : System.EventArgs
	{
		private BaseWizard.StepDirection direction;

		public ShowStepEventArgs(BaseWizard.StepDirection direction)
		{
			this.direction = direction;
		}

		public BaseWizard.StepDirection Direction
		{
			get { return direction; }
		}
	}
}
