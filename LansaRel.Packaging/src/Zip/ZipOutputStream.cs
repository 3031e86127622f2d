using System;
using System.IO;

namespace LansaRel.Packaging.Zip
{
	/// <summary>
	/// Writes a zip stream entry by entry (SetLevel, PutNextEntry, Write, Finish), handed on to SharpZipLib.
	/// </summary>
	public class ZipOutputStream : ICSharpCode.SharpZipLib.Zip.ZipOutputStream
	{
		public ZipOutputStream(Stream baseOutputStream) : base(baseOutputStream)
		{
		}
	}
}
