namespace LansaRel.Win32.FileSystem
{
	/// <summary>
	/// File attributes, under the name one caller uses.
	/// </summary>
	public class API
	{
		public const uint FILE_ATTRIBUTE_NORMAL = Shell.FILE_ATTRIBUTE.NORMAL;
	}
}
