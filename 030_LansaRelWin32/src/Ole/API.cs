using System;
using System.Runtime.InteropServices;
using LansaRel.Win32.Shell;

namespace LansaRel.Win32.Ole
{
	/// <summary>
	/// ole32 functions.
	/// </summary>
	public class API
	{
		[DllImport("ole32")]
		public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);
	}
}
