using System;
using Microsoft.Win32;

namespace LansaRel.Explorer
{
	#region OpenWithList
	//Open With list helper
	internal class OpenWithList
	{
		//gets information on programs for "Open with..."
		protected System.Collections.ArrayList al = new System.Collections.ArrayList();
		protected System.Collections.ArrayList al2 = new System.Collections.ArrayList();
		protected string ext = "";
		protected string m_AllowableExes = "";
		protected string m_AllowableProgIds = "";
		protected string m_FileName = "";

		internal class AssociatedProgramInfo
		{
			//class that represents one line of "Open with" menu
			~AssociatedProgramInfo()
			{
				if (hIcon != IntPtr.Zero)
					Win32.User.API.DestroyIcon(hIcon);
			}
			public IntPtr hIcon;
			public String title = "";
			public String runCommand = "";
			public String fileName = "";
			public bool bDDE;
			public String ddeCommand = "";
			public String appName = "Not Initialized";
			public String actionName = "Not Initialized";
		}

		//caller reads array.
		public AssociatedProgramInfo[] AssociatedPrograms
		{
			get
			{
				AssociatedProgramInfo[] a = new AssociatedProgramInfo[al.Count];
				(al.ToArray(typeof(AssociatedProgramInfo))).CopyTo(a, 0);
				return a;
			}
		}

		public OpenWithList() { }

		public void Read(string extension)
		{
			ext = extension.ToLower();
			al.Clear();
			al2.Clear();
			m_AllowableExes = "";
			m_AllowableProgIds = "";
			GetAllowableExes();
			GetAllowableNames();
		}

		//the most recently used list is stored under the OpenWithList key itself
		//get the entries under OpenWithList, and then look in the
		//values for "MRUList" - this is MRU order
		//then once it has the MRU order string, it can look up the values
		//for each characer in the MRU string (char a = entry 1 etc) - which
		//gives us the executable name
		protected void GetAllowableExes()
		{
			int i;
			string strLRU = "";
			// Both lists start with a lone "\n" so every entry sits between two newlines; a
			// duplicate test on "\n" + name + "\n" then matches whole names only, and readers
			// start scanning at index 1.
			m_AllowableExes = m_AllowableProgIds = "\n";
			Microsoft.Win32.RegistryKey OpenWithList = Microsoft.Win32.Registry.CurrentUser.
				OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + ext + "\\Openwithlist");
			if(OpenWithList != null)
				strLRU = OpenWithList.GetValue("MRUList", "").ToString();
			if(strLRU.Length > 0)
			{
				// Each character of MRUList is itself a value name under the same key, so "ba"
				// reads value "b" first, then "a", keeping most-recent-first order.
				for(i = 0; i < strLRU.Length; i++)
				{
					string MRUindexname = strLRU.Substring(i, 1);
					string sExecutable = OpenWithList.GetValue(MRUindexname, "").ToString();
					sExecutable = sExecutable.ToLower();
					if(m_AllowableExes.IndexOf("\n" + sExecutable + "\n") < 0)
						m_AllowableExes = m_AllowableExes + sExecutable + "\n";
				}
			}
			if(OpenWithList != null)
			{
				OpenWithList.Close();
			}
			// Executables listed under the class key are appended after the per-user MRU entries
			// and are skipped if already present.
			OpenWithList = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext + "\\Openwithlist");
			//Give them all the same probility
			String[]  entries = null;
			if(OpenWithList != null)
				entries = OpenWithList.GetSubKeyNames();
			for(i = 0; entries != null && i < entries.Length; i++)
			{
				entries[i] = entries[i].ToLower();
				if(m_AllowableExes.IndexOf("\n" + entries[i] + "\n") < 0)
					m_AllowableExes = m_AllowableExes + entries[i] + "\n";
			}
			if(OpenWithList != null)
			{
				OpenWithList.Close();
			}
			//Open With Progids:
			OpenWithList = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(
				ext + "\\OpenWithProgids");
			entries = null;
			if(OpenWithList != null)
				entries = OpenWithList.GetValueNames();
			for(i = 0; entries != null && i < entries.Length; i++)
			{
				// The unnamed (default) value is skipped; entries are appended without a duplicate
				// test.
				if(entries[i].Length != 0)//default HKCR progid already accounted for
				{
					entries[i] = entries[i].ToLower();
					m_AllowableProgIds = m_AllowableProgIds + entries[i] + "\n";
				}
			}
			if(OpenWithList != null)
			{
				OpenWithList.Close();
			}
		}

		//get the executable command line
		protected void getProgramPath(ref AssociatedProgramInfo apInfo, String registryPath)
		{
			// Tries shell\open first, then shell\edit, then the first verb found under the shell
			// key; the verb that matched is kept in shellPath so the ddeexec lookups below read
			// the same verb.
			String shellPath = registryPath + "\\open";
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.
				OpenSubKey(shellPath + "\\command");
			//winzip and probably other programs do not have a valid Open section
			//instead they have an Edit section that should be used
			if(key == null)
			{
				shellPath = registryPath + "\\edit";
				key = Microsoft.Win32.Registry.ClassesRoot.
					OpenSubKey(shellPath + "\\command");
			}
			//Pseudo-program (like VS.net) that use a CLSID based key
			//Need to dig for the first program
			if(key == null)
			{
				key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(registryPath);
				if(key != null)
				{
					String [] entries = key.GetSubKeyNames();
					if(entries != null && entries.Length > 0)
						shellPath = registryPath + "\\" + entries[0];
					key.Close();
					key = Microsoft.Win32.Registry.ClassesRoot.
						OpenSubKey(shellPath + "\\command");
				}
			}
			// With no command key, runCommand stays empty and the caller drops the entry.
			if(key == null)
				return;//if invalid, skip this one!
			//The <param> for the program to execute the file
			apInfo.runCommand = key.GetValue("", "").ToString();
			key.Close();
			key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(shellPath + "\\ddeexec");
			if(key == null)//no dde
				return;
			apInfo.ddeCommand = key.GetValue("", "").ToString();
			key.Close();
			key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(shellPath + "\\ddeexec\\Application");
			if(key == null)
				return;
			apInfo.appName = key.GetValue("", "").ToString();
			key.Close();
			key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(shellPath + "\\ddeexec\\Topic");
			if(key == null)
				return;
			apInfo.actionName = key.GetValue("", "").ToString();
			key.Close();
			// bDDE is set only when ddeexec and both its Application and Topic subkeys exist; if
			// any is missing, the partial values already read stay in place.
			apInfo.bDDE = true;
		}

		//once we have the <param> for the program, we need to extract an Icon handle for the 
		//menu, as well as the file name of the executable
		protected void extractAppIcon(ref AssociatedProgramInfo apInfo)
		{
			//get the icon for the command string
			//if it fails, it means it must be an internal - so get icon for shell32
			IntPtr[] phIcon = new IntPtr[1];
			// Only the first handle of each array is read; ExtractIconEx is asked for one icon.
			IntPtr[] phIconSmall = new IntPtr[10];//small and large, incase [0] is invalid
			Win32.Shell.API.ExtractIconEx(apInfo.fileName, 0, phIcon,
				phIconSmall, 1);//get a small icon
			if(phIcon[0] != IntPtr.Zero)
				Win32.User.API.DestroyIcon(phIcon[0]);
			phIcon[0] = IntPtr.Zero;
			// Falls back to the icon at index 2 of shell32.dll when the program yields no small
			// icon, so a shown entry always carries some icon.
			if(phIconSmall[0] == IntPtr.Zero)
				Win32.Shell.API.ExtractIconEx(Environment.SystemDirectory +
					"\\shell32.dll", 2, phIcon, phIconSmall, 1);//get a small icon
			if(phIcon[0] != IntPtr.Zero)
				Win32.User.API.DestroyIcon(phIcon[0]);
			apInfo.hIcon = phIconSmall[0];
		}

		//once we have the exectuable line (with %system%, <arguments> etc)
		//we need to extract the file name, so we can extract the icon
		protected void extractFileName(ref AssociatedProgramInfo apInfo, ref String systemPath, 
			ref String programFilesPath)
		{
			//remove progid action\command args stuff 
			int length;
			// Lowercased so the "%programfiles%" and "%systemroot%" searches below match
			// regardless of case in the registry.
			apInfo.fileName = apInfo.runCommand.Trim().ToLower();
			// For rundll32 commands the DLL, not rundll32, is taken as the program: text after the
			// first space up to the first comma, e.g. "rundll32.exe
			// shimgvw.dll,ImageView_Fullscreen %1" gives "shimgvw.dll".
			length = apInfo.fileName.IndexOf("rundll32");//catch the rundll32.exe processes
			if(length >= 0)
			{
				length = apInfo.fileName.IndexOf(' ', length);
				if(length > 0)
					apInfo.fileName = apInfo.fileName.Substring(length + 1);
				apInfo.fileName = apInfo.fileName.Trim();
				length = apInfo.fileName.IndexOf(',');
				if(length >= 0)
					apInfo.fileName = apInfo.fileName.Substring(0, length);//any args after the , are not important
				apInfo.fileName = apInfo.fileName.Trim();
				if(apInfo.fileName.StartsWith("\""))
				{
					apInfo.fileName = apInfo.fileName.Substring(1, apInfo.fileName.IndexOf('\"', 1) -1);
				}
			}
			else if(apInfo.fileName.StartsWith("\""))
			{
				length = apInfo.fileName.IndexOf('\"', 1);
				if(length > 0)
					apInfo.fileName = apInfo.fileName.Substring(1, length - 1);
			}
			else
			{
				length = apInfo.fileName.IndexOf(' ');
				if(length > 0)
					apInfo.fileName = apInfo.fileName.Substring(0, length);
			}
			//dll's are already done
			//only other values to replace are %ProgramFiles%, 
			//and %systemRoot%
			while((length = apInfo.fileName.IndexOf("%programfiles%")) >= 0)
			{
				// 14 is the length of "%programfiles%"; every occurrence is replaced.
				apInfo.fileName = apInfo.fileName.Substring(0, length) + 
					programFilesPath +
					apInfo.fileName.Substring(length + 14);
			}
			while((length = apInfo.fileName.IndexOf("%systemroot%")) >= 0)
			{
				// 12 is the length of "%systemroot%".
				apInfo.fileName = apInfo.fileName.Substring(0, length) + 
					systemPath + apInfo.fileName.Substring(length + 12);
			}
			// A bare name such as "notepad.exe" is taken to live in the system directory.
			if(! System.IO.Path.IsPathRooted(apInfo.fileName))
				apInfo.fileName = Environment.SystemDirectory + "\\" + apInfo.fileName;
		}

		//the open with line title is either the FriendlyAppName under
		//the executable key, the MUICache under the <app>, 
		//or the FileDescription of the executable
		protected void extractProgramTitle(ref AssociatedProgramInfo apInfo)
		{
			Microsoft.Win32.RegistryKey muiCache;
			// A title that is empty or an "@shell32.dll" resource reference is replaced by the
			// MUICache entry keyed by the executable path.
			if(apInfo.title.Length == 0 || apInfo.title.StartsWith("@shell32.dll"))
			{
				//get MUICache if no title already
				muiCache = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
					@"Software\Microsoft\Windows\ShellNoRoam\MUICache");
				apInfo.title = (muiCache != null) ? muiCache.GetValue(apInfo.fileName, "").ToString() : "";
				if(muiCache != null)
					muiCache.Close();
			}
			// As a last resort the title comes from the file's version description and is written
			// back to MUICache so later lookups find it there.
			if(Controls.Utility.SystemEnvironment.OSIsXPOrLater && apInfo.title
				.Length == 0 && apInfo.fileName.Length > 0)
			{
				//get the version info inside
				System.Diagnostics.FileVersionInfo vInfo = null;
				try
				{
					vInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(apInfo.fileName);
				}
				catch{}
				if(vInfo != null && vInfo.FileDescription != null)
				{
					apInfo.title = vInfo.FileDescription;
					muiCache = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
						@"Software\Microsoft\Windows\ShellNoRoam\MUICache", true);
					if(muiCache != null)
						muiCache.SetValue(apInfo.fileName, apInfo.title);
					if(muiCache != null)
						muiCache.Close();
				}
			}
		}

		/// <summary>
		/// Entries are unique by title, not by path; the first program seen with a given title
		/// wins, so ProgIDs, processed first, win over executables.
		/// </summary>
		protected void addToList(ref AssociatedProgramInfo apInfo)
		{
			//unique add - might have two files with same Title
			for(int test = 0; test < this.al2.Count; test++)
			{
				if(al2.Contains(apInfo.title))
					return;
			}
			al.Add(apInfo);
			al2.Add(apInfo.title);
		}

		//extract the Application names from the registry
		protected void GetAllowableNames()
		{
			int begin, end;
			Microsoft.Win32.RegistryKey appTitleRegKey;
			String currentEntry;
			String systemPath, programFilesPath;
			systemPath = Environment.GetEnvironmentVariable("windir");
			programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			begin = 1;
			// ProgIDs are processed before executables, so on a title clash the ProgID entry is
			// the one kept.
			while((end = m_AllowableProgIds.IndexOf('\n', begin)) >= 0)
			{
				// begin == end means an empty line between two newlines; it is stepped over.
				if(begin == end)
				{
					begin++;
					continue;
				}
				AssociatedProgramInfo apInfo = new AssociatedProgramInfo();
				currentEntry = m_AllowableProgIds.Substring(begin, end - begin);
				appTitleRegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(currentEntry);
				if(appTitleRegKey != null)
					appTitleRegKey.Close();
				getProgramPath(ref apInfo, currentEntry + @"\shell");
				if(apInfo.runCommand.Length == 0)
				{
					begin = end + 1;
					continue;
				}
				extractFileName(ref apInfo, ref systemPath, ref programFilesPath);
				extractAppIcon(ref apInfo);
				extractProgramTitle(ref apInfo);
				if(apInfo.runCommand.Length == 0 || apInfo.title.Length == 0)
				{
					begin = end + 1;
					continue;
				}
				addToList(ref apInfo);
				begin = end + 1;//next time, begin <after> the next '\n'
			}
			begin = 1;//start of the list
			while((end = m_AllowableExes.IndexOf('\n', begin)) >= 0)
			{
				//go through list how they want - don't want <empty> lines etc
				if(begin == end)
				{
					begin++;
					continue;
				}
				AssociatedProgramInfo apInfo = new AssociatedProgramInfo();
				currentEntry = m_AllowableExes.Substring(begin, end - begin);
				// The executable's title is looked up first as FriendlyCache under its shell key,
				// then as FriendlyAppName on the application key; extractProgramTitle only fills
				// in if both are empty.
				appTitleRegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Applications\\" + currentEntry+ "\\shell");
				apInfo.title = (appTitleRegKey != null) ? appTitleRegKey.GetValue("FriendlyCache", "").ToString() : "";
				if(appTitleRegKey != null)
					appTitleRegKey.Close();
				if(apInfo.title.Length == 0)
				{
					appTitleRegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Applications\\" + currentEntry);
					apInfo.title = (appTitleRegKey != null) ? appTitleRegKey.GetValue("FriendlyAppName", "").ToString() : "";
					if(appTitleRegKey != null)
						appTitleRegKey.Close();
				}
				getProgramPath(ref apInfo, "Applications\\" + currentEntry + @"\shell");
				if(apInfo.runCommand.Length == 0)
				{
					begin = end + 1;
					continue;
				}
				//using the runCommand entry - extract the path; extract filename and icon from there
				extractFileName(ref apInfo, ref systemPath, ref programFilesPath);
				extractAppIcon(ref apInfo);
				extractProgramTitle(ref apInfo);
				
				//if we couldn't retrieve the title or command, then we skip it
				if(apInfo.runCommand.Length == 0 || apInfo.title.Length == 0)
				{
					begin = end + 1;
					continue;
				}
				addToList(ref apInfo);
				begin = end + 1;//next time, begin <after> the next '\n'
			}
		}
	}
	#endregion
}
