/*
 * Declares the layouts of the per-process and per-session records that Terminal Services
 * enumeration returns, with string fields marshalled from native pointers.
 */
namespace LansaRel.Win32.WTS
{
	internal struct WTSProcessInfo
	{
		internal uint SessionId;
		internal uint ProcessId;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
		internal string pProcessName;
		internal nint pUserSid;
	}
	
	internal struct WTSSessionInfo
	{
		internal uint SessionId;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
		internal string pWinStationName;
		internal WTSConnectState State;
	}
}
