using System;

namespace LansaRel.Packaging.Zip
{
	/// <summary>
	/// An entry of a zip file, handed on to SharpZipLib.
	/// </summary>
	public class ZipEntry : ICSharpCode.SharpZipLib.Zip.ZipEntry
	{
		public ZipEntry(string name) : base(name)
		{
		}

		internal ZipEntry(ICSharpCode.SharpZipLib.Zip.ZipEntry entry) : base(entry)
		{
		}
	}
}
