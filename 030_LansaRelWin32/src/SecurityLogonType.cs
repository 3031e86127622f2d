namespace LansaRel.Win32
{
	/// <summary>
	/// Logon types of LogonUser.
	/// </summary>
	public enum SecurityLogonType
	{
		LOGON32_LOGON_INTERACTIVE = 2,
		LOGON32_LOGON_NETWORK = 3
	}
}
