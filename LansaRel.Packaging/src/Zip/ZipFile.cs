using System;

namespace LansaRel.Packaging.Zip
{
	/// <summary>
	/// Random access to the entries of a zip file (FindEntry, GetInputStream), handed on to SharpZipLib.
	/// </summary>
	public class ZipFile : ICSharpCode.SharpZipLib.Zip.ZipFile
	{
		public ZipFile(string name) : base(name)
		{
		}
	}
}
