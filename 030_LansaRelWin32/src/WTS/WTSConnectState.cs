namespace LansaRel.Win32.WTS
{
	/// <summary>
	/// Connection state of a Remote Desktop Services session.
	/// </summary>
	internal enum WTSConnectState
	{
		WTSActive,
		WTSConnected,
		WTSConnectQuery,
		WTSShadow,
		WTSDisconnected,
		WTSIdle,
		WTSListen,
		WTSReset,
		WTSDown,
		WTSInit
	}
}
