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
		public const int S_OK = 0;
		public const int CF_HDROP = (int)CF.HDROP;

		/// <summary>
		/// Frees what a filled medium holds. Each medium is to be released once.
		/// </summary>
		[DllImport("ole32")]
		public static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

		[DllImport("ole32")]
		public static extern int OleSetClipboard(IntPtr pDataObj);
	}
}
