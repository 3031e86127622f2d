/*
 * Static helpers for the explorer: creating a new file the way a ShellNew registry entry
 * describes, listing extensions that have such entries, checking the clipboard for droppable data,
 * natural string ordering and number formatting, shutdown with the shutdown privilege, opening
 * help, and connecting to and testing network shares. SHCreateNewFile relies on GetCreateNewType
 * to pick which ShellNew value drives creation. Several helpers swallow exceptions and return a
 * neutral value, while the WNet helpers throw Win32Exception when a network call fails.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using LansaRel.Win32.User;
using LansaRel.Win32.ComCtl;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.AdvApi;
using LansaRel.Win32.Net;
using System.Windows.Forms;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Utility의 요약 설명입니다.
	/// </summary>
	public class Utility
	{
		private enum ShellNewType
		{
			None,
			NullFile,
			FileName,
			Data
		}

		/// <summary>
		/// GetValue returns null for a missing value, so ToString throws and the catch falls
		/// through to the next check. This gives NullFile priority over FileName over Data; a null
		/// key also ends in None.
		/// </summary>
		private static ShellNewType GetCreateNewType(Microsoft.Win32.RegistryKey regKey)
		{
			try
			{
				regKey.GetValue("NullFile").ToString();
				return ShellNewType.NullFile;
			}
			catch
			{}
			try
			{
				regKey.GetValue("FileName").ToString();
				return ShellNewType.FileName;
			}
			catch
			{}
			try
			{
				regKey.GetValue("Data").ToString();
				return ShellNewType.Data;
			}
			catch
			{}
			return ShellNewType.None;
		}

		/// <summary>
		/// Returns -1 when no ShellNew kind is found, and then no file is created. Otherwise it
		/// returns 0 for an empty file, or the number of bytes copied or written.
		/// </summary>
		public static long SHCreateNewFile(string path)
		{
			long retValue = -1;
			if(File.Exists(path))
			{
				// Clearing the attributes first lets a read-only file be deleted.
				File.SetAttributes(path, FileAttributes.Normal);
				File.Delete(path);
			}
			Microsoft.Win32.RegistryKey fExtKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(Path.GetExtension(path));
			object progId = fExtKey.GetValue("");
			// The ProgID-specific ShellNew key is preferred: an extension whose default value
			// names a ProgID is checked under extension\ProgID\ShellNew before extension\ShellNew.
			Microsoft.Win32.RegistryKey createNewKey = (progId == null) ? null : fExtKey.OpenSubKey(progId.ToString() + "\\ShellNew");
			if(createNewKey == null)
				createNewKey = fExtKey.OpenSubKey("ShellNew");
			fExtKey.Close();
	
			switch(GetCreateNewType(createNewKey))
			{
				case ShellNewType.NullFile:
				{
					retValue = 0;
					File.Create(path).Close();
					break;
				}
				case ShellNewType.FileName:
				{
					string templatePath = createNewKey.GetValue("FileName").ToString();
					retValue = 0;
					// A relative template name is looked for in the user Templates folder, then in
					// Templates beside the common application data folder, then in ShellNew beside
					// the system directory. The first existing file wins; the last candidate is
					// not checked here, and the File.Exists test below decides.
					if(!Path.IsPathRooted(templatePath))
					{
						string templateName = templatePath;
						if(!File.Exists(templatePath = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + "\\" + templateName))
						{
							if(!File.Exists(templatePath = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).FullName + "\\Templates\\" + templateName))
							{
								// With a system directory of C:\Windows\System32, this yields
								// C:\Windows\ShellNew\ followed by the template name.
								templatePath = Directory.GetParent(Environment.SystemDirectory).FullName + "\\ShellNew\\" + templateName;
							}
						}
					}
					if(File.Exists(templatePath))
					{
						FileInfo fInfo = new FileInfo(templatePath);
						FileInfo fInfo2 = fInfo.CopyTo(path, true);
						// CopyTo keeps the template's write time, so both times are restamped to
						// make the file read as newly made.
						fInfo2.CreationTime = System.DateTime.Now;
						fInfo2.LastWriteTime = System.DateTime.Now;
						retValue = fInfo2.Length;
					}
					else
					{
						// When no template exists, an empty file is made and the result stays 0.
						File.Create(path).Close();
					}
					break;
				}
				case ShellNewType.Data:
				{
					object objData = createNewKey.GetValue("Data");
					// String data is written as ASCII bytes; binary data is written unchanged.
					byte [] retData = (objData is string) 
						? System.Text.Encoding.ASCII.GetBytes((string)objData)
						: (byte[])objData;
					// The path was deleted above, so OpenOrCreate starts an empty file and the
					// bytes written equal the file size.
					FileStream newFile = new FileStream(path, FileMode.OpenOrCreate);
					newFile.Write(retData, 0, retData.Length);
					retValue = retData.Length;
					newFile.Close();
					break;
				}
			}
			createNewKey.Close();
			
			return retValue;
		}

		/// <summary>
		/// Returns true for a file drop, or, when onlyFile is false, for the application's document
		/// format. Any clipboard exception yields false.
		/// </summary>
		public static bool ClipboardIsValid(bool onlyFile)
		{
			try
			{
				if(Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop)
					|| ( !onlyFile && Clipboard.GetDataObject().GetDataPresent(LansaRelDataFormat.DocumentDropFormat.Name)))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Reads the user's cached ShellNew list first. It scans every extension in
		/// HKEY_CLASSES_ROOT only when the cache gives nothing and onlyFromCache is false.
		/// </summary>
		public static ArrayList GetNewShellExtensions(bool onlyFromCache) {
			ArrayList arNewSExt = new ArrayList();
			try {
				Microsoft.Win32.RegistryKey newSExtKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Discardable\PostSetup\ShellNew");
				string [] valueNames = newSExtKey.GetValueNames();
				foreach(string valueName in valueNames) {
					try {
						Array _arNewSExt = (Array)newSExtKey.GetValue(valueName);
						// Binary values of 142 bytes or fewer are skipped.
						if(_arNewSExt.Length <= 142)
							continue;
						string ext="";
						// Collects every second byte from offset 142 up to the first zero byte,
						// appending each byte as one character.
						for(int i=142; (byte)_arNewSExt.GetValue(i)!=(char)0;i+=2)
							ext += (char)(int)(byte)_arNewSExt.GetValue(i);
						Microsoft.Win32.RegistryKey extKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
						object obj = null;
						if(extKey != null) {
							// An extension is kept only if its default value names a key that
							// exists under HKEY_CLASSES_ROOT. Any failure drops just that entry.
							if((obj = extKey.GetValue("", null)) != null) {
								Microsoft.Win32.RegistryKey typeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(obj.ToString());
								if(typeKey != null) {
									arNewSExt.Add(ext);
									typeKey.Close();
								}
							}
							extKey.Close();
						}
					} catch{}
				}
				newSExtKey.Close();
			} catch {
			}
			if(arNewSExt.Count == 0 && !onlyFromCache)
			{
				string [] Keys = Microsoft.Win32.Registry.ClassesRoot.GetSubKeyNames();
				string [] values;
				foreach(string key in Keys)
				{
					if(key.IndexOf('.') == 0)
					{
						bool found = false;
						Microsoft.Win32.RegistryKey _key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key);
						string value = (string)_key.GetValue("");
						_key.Close();
						if(value != null)
						{
							try
							{
								// found becomes true once this key opens, even if the extension is
								// not added. extension\ShellNew is tried only when the ProgID key
								// is missing or the default value is absent.
								Microsoft.Win32.RegistryKey newTypeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key + @"\" + value + @"\ShellNew");
								values = newTypeKey.GetValueNames();
								newTypeKey.Close();
								found = true;
								// The key must hold at least one value, and the first value name
								// must not be empty. A key whose first value is the unnamed
								// default is not counted.
								if(values.Length > 0 && values[0] != "")
									arNewSExt.Add(key);
							}
							catch{}
						}
						if(!found)
						{
							try
							{
								Microsoft.Win32.RegistryKey newExtKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key + @"\ShellNew");
								values = newExtKey.GetValueNames();
								newExtKey.Close();
								if(values.Length > 0 && values[0] != "")
									arNewSExt.Add(key);
							}
							catch{}
						}
					}
				}
			}
			return arNewSExt;
		}

		public class String
		{
			/// <summary>
			/// With logical set, runs of digits compare by numeric value and every other character
			/// compares case-insensitively one at a time. Without it, this is plain
			/// case-insensitive comparison.
			/// </summary>
			public static int Compare( string str1, string str2, bool logical)
			{
				if(logical)
				{
					int pos1, pos2;
					int length1 = str1.Length;
					int length2 = str2.Length;
					int result;
					
					pos1 = pos2 = 0;
					
					while ( pos1 < length1 && pos2 < length2 )
					{
						int end1, end2;
						end1 = pos1 + 1;
						end2 = pos2 + 1;
						// For "file2" against "file10", the letters match one by one; then the
						// runs "2" and "10" are found, and the shorter run returns -1, so file2
						// sorts first.
						if (str1[pos1] >= (char)48 && str1[pos1] <= (char)57
							&&str2[pos2] >= (char)48 && str2[pos2] <= (char)57)
						{// Compare this as a number
							while (end1 < length1 && str1[end1] >= (char)48 && str1[end1] <= (char)57)
								end1++;
							while (end2 < length2 && str2[end2] >= (char)48 && str2[end2] <= (char)57)
								end2++;
							while (pos1 < end1 && str1[pos1] == (char)48) pos1++;
							while (pos2 < end2 && str2[pos2] == (char)48) pos2++;
							
							// Once leading zeros are gone, a longer run is the larger number. Runs
							// of equal length compare as text, which orders the digits
							// numerically.
							int thisSize = end1 - pos1;
							int otherSize = end2 - pos2;
							if (thisSize < otherSize)
								return -1;
							else if (thisSize > otherSize)
								return 1;
							if (( result = string.Compare(str1,pos1,str2,pos2,end1 - pos1,true))!=0)
								return result;
						}// End of comparing a number
						else if (( result = string.Compare(str1,pos1,str2,pos2,1,true))!=0)
							return result;
						pos1 = end1;
						pos2 = end2;
					}
					// When one string is a prefix of the other, the shorter one sorts first, so
					// "abc" against "abcd" gives -1.
					if (pos1 >= length1 && pos2 < length2)
						return -1;
					if (pos2 >= length2 && pos1 < length1)
						return 1;
					return 0;
				}
				return string.Compare(str1,str2,true);
			}

			/// <summary>
			/// The format is eight "###" groups, each preceded by the culture's currency group
			/// separator. With a comma separator, 1234567 gives "(1,234,567 bytes)"; zero or a
			/// negative size gives an empty string.
			/// </summary>
			public static string ToSizeBytesFormat(long size)
			{
				if(size > 0)
				{
					string groupSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyGroupSeparator.ToString();
					string groupFormat = null;
					for(int num = 0; num < 8; num++)
						groupFormat += groupSeperator + "###";

					return @"("+size.ToString(groupFormat)+" bytes)";
				}
				return "";
			}

			/// <summary>
			/// Uses the same grouping as ToSizeBytesFormat but gives "0" for zero or a negative
			/// count.
			/// </summary>
			public static string ToCountFormat(long count)
			{
				if(count > 0)
				{
					string groupSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyGroupSeparator.ToString();
					string groupFormat = null;
					for(int num = 0; num < 8; num++)
						groupFormat += groupSeperator + "###";

					return count.ToString(groupFormat);
				}
				return "0";
			}

			/// <summary>
			/// The result is one byte per character plus a trailing zero byte. Convert.ToByte
			/// throws OverflowException for any character above 255.
			/// </summary>
			public static byte [] ToByteArray(string strValue)
			{
				char [] chrValue = strValue.ToCharArray(0, strValue.Length);
				byte [] byteValue = new byte[chrValue.Length + 1];
				for(int cnt = 0; cnt < chrValue.Length; cnt++)
				{
					byteValue[cnt] = System.Convert.ToByte(chrValue[cnt]);
				}
				byteValue[chrValue.Length] = 0;
				return byteValue;
			}

			/// <summary>
			/// Each byte becomes the character with the same code. A stream that cannot be read, or
			/// any exception, yields "".
			/// </summary>
			public static string FromMemoryStream(MemoryStream ms)
			{
				string retValue = "";
				if(ms.CanRead)
				{
					try
					{
						byte [] bytes = new byte[ms.Length];
						ms.Read(bytes, 0, (int)ms.Length);
						char [] chars = new char[bytes.Length];
						int i = 0;
						foreach(byte b in bytes)
							chars[i++] = (char)b;
						retValue = new string(chars);
					}
					catch{}
				}
				return retValue;
			}
		}

		public class ShutDown
		{
			const int SE_PRIVILEGE_ENABLED = 0x00000002;
			const int TOKEN_QUERY = 0x00000008;
			const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
			const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

			/// <summary>
			/// The shutdown privilege must be enabled on this process's token before ExitWindowsEx
			/// will act. The LUID starts at 0 and is filled in by LookupPrivilegeValue, and the
			/// token handle is closed once it is adjusted. The return value is ExitWindowsEx's
			/// result.
			/// </summary>
			public static bool ExitWindows(uint flags, int reason)
			{
				TokPriv1Luid tokenPrivileges;
				tokenPrivileges.Count = 1;
				tokenPrivileges.Luid = 0;
				tokenPrivileges.Attr = SE_PRIVILEGE_ENABLED;
				IntPtr hproc = LansaRel.Win32.Kernel.API.GetCurrentProcess();
				IntPtr htok = IntPtr.Zero;
				LansaRel.Win32.AdvApi.API.OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
				LansaRel.Win32.AdvApi.API.LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tokenPrivileges.Luid);
				LansaRel.Win32.AdvApi.API.AdjustTokenPrivileges(htok, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero);
				LansaRel.Win32.Kernel.API.CloseHandle(htok);
				return LansaRel.Win32.User.API.ExitWindowsEx(flags, reason);
			}
		}

		public static void ApplyChanged(IntPtr handle)
		{
			// Sends message 1128 to the grandparent window of handle, with the parent's handle as
			// wParam. SendMessage waits until that message is handled.
			LansaRel.Win32.User.API.SendMessage(LansaRel.Win32.User.API.GetParent(LansaRel.Win32.User.API.GetParent(handle)), 1128, LansaRel.Win32.User.API.GetParent(handle).ToInt32(), 0);
		}

		public static void ShowHelp(string section)
		{
			// Opens the given section inside LansaRel.chm, found in the help path.
			LansaRel.Win32.ComCtl.API.HtmlHelp(IntPtr.Zero, LansaRel.Core.Environment.Path.Help + "LansaRel.chm::/" + section, 0, 0);
		}

		public class WNet
		{
			/// <summary>
			/// A UNC path returns its root unchanged. For a drive path, "Z:\" is trimmed to "Z:"
			/// and WNetGetConnection returns the remote name mapped to it. A drive that is not a
			/// network mapping, or any other failure, throws Win32Exception.
			/// </summary>
			public static string GetPathRootName(string path) 
			{
				string retValue = Path.GetPathRoot(path);
				if(!LansaRel.Win32.Shell.API.PathIsUNC(path))
				{
					int bufLen = 260;
					StringBuilder driveLetterBuf = new StringBuilder(bufLen);
					int result = LansaRel.Win32.Net.API.WNetGetConnection(retValue.TrimEnd('\\'), driveLetterBuf, ref bufLen);
					if(result != 0)
					{
						throw new Win32Exception(result);
					}
					retValue = driveLetterBuf.ToString();
				}
				return retValue;
			}

			/// <summary>
			/// Connects to the share holding path with the given credentials, then checks write
			/// access. A failed connection throws Win32Exception, and a denied write surfaces as
			/// the exception from Directory.CreateDirectory. The new connection is left open
			/// afterwards.
			/// </summary>
			public static void CheckUncPathWriteAccess(string path, string username, string password) 
			{
				string mappedPath = GetPathRootName(path);

				//disconnect old
				LansaRel.Win32.Net.API.WNetCancelConnection2(mappedPath, LansaRel.Win32.Net.API.CONNECT_UPDATE_PROFILE, false);

				NETRESOURCE netResource = new NETRESOURCE();
				netResource.Scope = LansaRel.Win32.Net.API.RESOURCE_GLOBALNET;
				netResource.Type = LansaRel.Win32.Net.API.RESOURCETYPE_DISK;
				netResource.DisplayType = LansaRel.Win32.Net.API.RESOURCEDISPLAYTYPE_SHARE;
				netResource.Usage = LansaRel.Win32.Net.API.RESOURCEUSAGE_CONNECTABLE;
				netResource.RemoteName = mappedPath;
				netResource.Provider = null;

				int retVal = LansaRel.Win32.Net.API.WNetAddConnection2(netResource, password, username, 0);   

				if(retVal != 0)
				{
					// Mapping unsuccessful
					throw new Win32Exception(retVal);
				}

				// Creating the directory proves write access. It is deleted again only if this
				// call made it, so an existing directory is left in place.
				bool dirExisted = Directory.Exists(path);
				Directory.CreateDirectory(path);
				if(!dirExisted)
				{
					Directory.Delete(path);
				}
				// Mapping successful
			}
		}


	}
}
