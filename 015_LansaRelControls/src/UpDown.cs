namespace LansaRel.Controls {
	#region Delegations
	/// <summary>
	/// Handler for ShowStep events, given the sender and a ShowStepEventArgs.
	/// </summary>
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
	#endregion
}
