using Microsoft.Win32;
namespace LansaRel.Explorer
{
	/// <summary>
	/// MRO class for storing most recently used items in the registry 
	/// </summary>
	internal class MRO
	{
		/// <summary>
		/// Clears the list of most recently used documents
		/// </summary>
		public static void Clear()
		{
			// A missing key or any registry error is ignored, so clearing an empty list does
			// nothing.
			try
			{
				Registry.CurrentUser.DeleteSubKeyTree("Software\\TORTEZA\\LansaRel\\\\MRO"); 
			}
			catch {}
		}
		/// <summary>
		/// Adds a document to the list of most recently used documents
		/// </summary>
		/// <param name="path">Name under which the entry is stored</param>
		/// <param name="peer">Peer Name</param>
		/// <param name="docID">Document's EOC Id used for opening the document</param>
		/// <param name="openVersion">Flag indicating wether it is ok to open a sepcific version when opening using this MRO</param>
		/// <param name="fsDocPath">Path to document in LansaRel</param>
		/// <param name="fqPath">Fully qualified path to document (business path)</param>
		public static void Add(string path, string peer, long docID, 
			bool openVersion, string fsDocPath, string fqPath)
		{
			try
			{
				RegistryKey k = Registry.CurrentUser.CreateSubKey("Software\\TORTEZA\\LansaRel\\\\MRO");
				// The value is stored as peer\docID\flag\fsDocPath, then a newline, then fqPath.
				// For example, docID 42 with openVersion true gives "peer\42\1\fsDocPath" + "\n" +
				// "fqPath". The newline separates fqPath because paths contain backslashes.
				k.SetValue(path, peer + '\\' + docID + '\\' + (openVersion ? "1" : "0") + '\\' + fsDocPath + '\n' + fqPath);
				
				k.Close();
			}
			catch {}
		}
	}
}
