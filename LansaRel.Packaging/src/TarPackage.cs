using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using TarEntry = LansaRel.Packaging.Tar.TarEntry;

namespace LansaRel.Packaging
{
	/// <summary>
	/// A package file of named entries in tar format. Create and AddEntry/AddFile write it;
	/// Open, GetNextEntry and EntryToByte/EntryToStream read it back in the order written.
	/// Values given to AddEntry as text are stored as Unicode (UTF-16) bytes.
	/// </summary>
	public class TarPackage
	{
		private string path;
		private TarOutputStream output;
		private TarInputStream input;

		public TarPackage(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Creates (or overwrites) the package file for writing.
		/// </summary>
		public void Create()
		{
			Close();
			output = new TarOutputStream(File.Create(path), Encoding.UTF8);
		}

		/// <summary>
		/// Opens the package file for reading, from its first entry.
		/// </summary>
		public void Open()
		{
			Close();
			input = new TarInputStream(File.OpenRead(path), Encoding.UTF8);
		}

		/// <summary>
		/// The number of entries in the package file.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				using(TarInputStream tar = new TarInputStream(File.OpenRead(path), Encoding.UTF8))
				{
					while(tar.GetNextEntry() != null) count++;
				}
				return count;
			}
		}

		public void AddEntry(string name, Stream stream)
		{
			ICSharpCode.SharpZipLib.Tar.TarEntry entry = ICSharpCode.SharpZipLib.Tar.TarEntry.CreateTarEntry(name);
			entry.Size = stream.Length - stream.Position;
			entry.ModTime = DateTime.Now;
			output.PutNextEntry(entry);
			stream.CopyTo(output);
			output.CloseEntry();
		}

		public void AddEntry(string name, object value)
		{
			AddEntry(name, new MemoryStream(Encoding.Unicode.GetBytes(value.ToString())));
		}

		public void AddFile(string name, string filePath)
		{
			using(FileStream fs = File.OpenRead(filePath))
			{
				AddEntry(name, fs);
			}
		}

		/// <summary>
		/// Moves to the next entry; null at the end of the package.
		/// </summary>
		public TarEntry GetNextEntry()
		{
			ICSharpCode.SharpZipLib.Tar.TarEntry entry = input.GetNextEntry();
			return entry == null ? null : new TarEntry(entry);
		}

		/// <summary>
		/// The data of the current entry.
		/// </summary>
		public byte[] EntryToByte(TarEntry entry)
		{
			MemoryStream ms = new MemoryStream();
			input.CopyEntryContents(ms);
			return ms.ToArray();
		}

		/// <summary>
		/// Copies the data of the current entry into the stream, flushed to its file.
		/// </summary>
		public void EntryToStream(Stream stream, TarEntry entry)
		{
			input.CopyEntryContents(stream);
			stream.Flush();
		}

		public void Close()
		{
			if(output != null) output.Close();
			if(input != null) input.Close();
			output = null;
			input = null;
		}
	}
}
