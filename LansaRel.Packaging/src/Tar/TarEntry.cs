using System;

namespace LansaRel.Packaging.Tar
{
	/// <summary>
	/// An entry of a TarPackage, handed on to SharpZipLib.
	/// </summary>
	public class TarEntry : ICSharpCode.SharpZipLib.Tar.TarEntry
	{
		internal TarEntry(ICSharpCode.SharpZipLib.Tar.TarEntry entry) : base(entry.TarHeader)
		{
		}
	}
}
