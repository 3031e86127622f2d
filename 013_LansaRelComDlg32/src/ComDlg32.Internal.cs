/*
 * Provides two helpers for the common dialogs. FileTypeItem splits a filter entry of the form
 * "name|extensions" and keeps a display name plus a whitespace-free extension list.
 * LastVisitedPath remembers one folder per application name under a current-user registry key:
 * SetFQPath stores a pidl's fully qualified path, and GetFQPathPidl reads it back and turns it
 * into a pidl. Both LastVisitedPath methods swallow every exception and return IntPtr.Zero or null
 * instead.
 */
namespace LansaRel.ComDlg32
{
	using System;
	using System.Security.Permissions;
	using System.Windows.Forms;

	using LansaRel;
	using LansaRel.Controls;
	using LansaRel.Win32;
	using LansaRel.Explorer;

	//////////// helper classes ////////////
	internal class FileTypeItem
	{
		public  string TypeName;
		private string extsText;
		private string extensions;

		public string Extensions
		{
			get
			{	
				return extensions;	
			}
		}
		public FileTypeItem(string fileType)
		{
			string[] names;

			// The entry needs at least one '|' or names[1] throws; text after a second '|' is
			// ignored.
			names = fileType.Split(new Char[] { '|' });

			TypeName = names[0];
			extsText = names[1];
			extensions = "";
			// Whitespace is dropped, so "Text|*.txt; *.log" gives Extensions "*.txt;*.log".
			foreach( char ch in extsText )
			{
				if ( !Char.IsWhiteSpace(ch) )
					extensions += ch;
			}
		}
		public override string ToString()
		{ 
			// A name ending in '\r' hides the suffix: "Text\r" shows "Text", while "Text" shows
			// "Text (*.txt)".
			if ( !TypeName.EndsWith("\r") )
				return TypeName + " ("+extsText+')';

			return TypeName.TrimEnd(new char[] { '\r' });
		}
	}

	// 	
	// Keeps the last visited folder of each application in a registry key
	// of the current user.
	// 
	internal class LastVisitedPath
	{
		private string applicationName;
		private bool   stopOnDifferentViewBy = false;

		private static string LastVisitedRegPath = @"Software\TORTEZA\LansaRel\ComDlg32\LastVisitedPath";

		public LastVisitedPath(string appName)
		{
			applicationName = appName;
			// Case-insensitive, so "Explorer" also sets the flag.
			if ( String.Compare(applicationName,"explorer",true) == 0 )
				stopOnDifferentViewBy = true;
		}
		public IntPtr GetFQPathPidl(string fullyQualifiedPath)
		{			
			IntPtr fqPathPidl = IntPtr.Zero;
			try
			{
				// get registry value
				if ( fullyQualifiedPath == null)
				{
					Microsoft.Win32.RegistryKey appKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(LastVisitedRegPath);
					if ( appKey != null )
					{
						// A missing value yields an empty path.
						fullyQualifiedPath = appKey.GetValue(applicationName,"").ToString();
						appKey.Close();
					}
				}
				if ( EPeers.IsLocalPeerAlive )
				{
					fqPathPidl = ShellFolder.GetPidlFromFQPath(fullyQualifiedPath,stopOnDifferentViewBy,false);
				}
			}
			catch {}
			return fqPathPidl;
		}
		public string SetFQPath(IntPtr pidl)
		{
			try
			{
				FolderInfo info = FoldersInfo.GetFolderInfo(pidl);
				Microsoft.Win32.RegistryKey appKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(LastVisitedRegPath);
				string fqPath = info.FullyQualifiedPath;
				appKey.SetValue(applicationName,fqPath);
				appKey.Close();
				return fqPath;
			}
			catch {}
			return null;
		}
	}
}
