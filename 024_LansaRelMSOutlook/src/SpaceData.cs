namespace LansaRel.MSOutlook
{
	/// <summary>
	/// A space a folder rule sends to: its name, the metadata lines (schema:property:value) given to
	/// the added documents, and the account it is reached with (null for the current user).
	/// </summary>
	public class SpaceData
	{
		public string Name;
		public string PropData;
		public string User;
		public string Password;

		public SpaceData(string name, string propData, string user, string password)
		{
			Name = name;
			PropData = propData;
			User = user;
			Password = password;
		}
	}
}
