using System;
using System.IO;

namespace LansaRel.Packaging.Zip
{
	/// <summary>
	/// Reads the entries of a zip stream one after the other, handed on to SharpZipLib.
	/// </summary>
	public class ZipInputStream : ICSharpCode.SharpZipLib.Zip.ZipInputStream
	{
		public ZipInputStream(Stream baseInputStream) : base(baseInputStream)
		{
		}

		/// <summary>
		/// Moves to the next entry; its data is then read from this stream. Null at the end.
		/// </summary>
		public new ZipEntry GetNextEntry()
		{
			ICSharpCode.SharpZipLib.Zip.ZipEntry entry = base.GetNextEntry();
			return entry == null ? null : new ZipEntry(entry);
		}
	}
}
