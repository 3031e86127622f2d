namespace LansaRel.API
{
	/// <summary>
	/// The texts of this library (English).
	/// </summary>
	internal class RC
	{
		internal class Messages
		{
			public const string SpecifiedPeerNotAccessible = "The specified peer {0} is not accessible.";
			public const string UnAuthorize = "Access to the peer {0} is not authorized.";
		}
	}
}
