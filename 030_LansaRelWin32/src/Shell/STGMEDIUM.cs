using System;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// A storage medium of a data transfer; tymed holds a TYMED value.
	/// </summary>
	public struct STGMEDIUM
	{
		public uint tymed;
		public IntPtr hGlobal;
		public IntPtr pUnkForRelease;
	}

	/// <summary>
	/// Kind of storage medium.
	/// </summary>
	public enum TYMED : uint
	{
		TYMED_NULL = 0,
		TYMED_HGLOBAL = 1,
		HGLOBAL = TYMED_HGLOBAL
	}
}
