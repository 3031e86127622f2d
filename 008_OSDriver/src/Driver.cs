/*
 * Reads a file's metadata once, in the constructor, into a table keyed by property name;
 * GetProperty returns those values as text, while SetProperty and Commit always return false.
 */
namespace OSDriver
{
	using System;
	using System.IO;
	using System.Collections;

	public class Driver
	{
		private FileInfo file;
		private Hashtable properties;

		public Driver(String filename)
		{
			properties = new Hashtable();
			if (File.Exists(filename))
			{
				file = new FileInfo(filename);
				properties.Add("Name", file.Name);
				// The extension is lowercased, so "Report.TXT" yields ".txt".
				properties.Add("Extension", file.Extension.ToLower());
				properties.Add("Size", file.Length);
				// Times are stored as file-time tick counts in text form.
				properties.Add("CreationTime", file.CreationTime.ToFileTime().ToString());
				properties.Add("LastWriteTime", file.LastWriteTime.ToFileTime().ToString());
				properties.Add("LastAccessTime", file.LastAccessTime.ToFileTime().ToString());
				properties.Add("Attributes", file.Attributes.ToString());
				return;
			}
			throw new Exception("File Driver: File not found!");
		}

		public String GetProperty(String Key)
		{
			if (properties.Contains(Key))
			{
				// Size is stored as a long, so ToString gives every value as text; unknown keys
				// give null.
				return properties[Key].ToString();
			}
			else
				return null;
		}

		public Boolean SetProperty(String Key, String value) { return false; }
		public Boolean Commit() { return false; }
		public Boolean isValid { get { return file != null; } }
	}
}
