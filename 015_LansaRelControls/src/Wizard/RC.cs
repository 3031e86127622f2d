namespace LansaRel.Controls
{
	public partial class BaseWizard
	{
		/// <summary>
		/// Texts of the wizard base. A wizard sets its own title through Text and Title, and its
		/// own close prompts in its Closing handler. Nested, so the wizards' own RC classes stay
		/// unhidden.
		/// </summary>
		private class RC
		{
			public class Labels
			{
				public static string	WizardTitle	{ get { return "Wizard"; } }
				public static string	Close		{ get { return "&Close"; } }
				public static string	Next		{ get { return "&Next >"; } }
				public static string	Back		{ get { return "< &Back"; } }
			}

			public class Messages
			{
				public static string	QuitPrompt	{ get { return "The wizard is not yet completed. Are you sure you want to quit?"; } }
			}
		}
	}
}
