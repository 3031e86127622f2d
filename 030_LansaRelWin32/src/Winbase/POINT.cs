namespace LansaRel.Win32.Winbase
{
	/// <summary>
	/// A point in screen or client coordinates.
	/// </summary>
	public struct POINT
	{
		public int x;
		public int y;
	}
}
