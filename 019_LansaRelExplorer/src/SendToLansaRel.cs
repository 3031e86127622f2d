using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using File = System.IO.File;
using System.Resources;
using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Win32.Shell;
using LansaRel.Win32.Winbase;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Shell drop handler that sends dropped files and folders to the document store.
	/// </summary>
	[Guid("12345678-1A4B-43AC-92C8-571410996B42")]
	[ClassInterface(ClassInterfaceType.None)]
	public class SendToLansaRel : LansaRel.Win32.Shell.IDropTarget, LansaRel.Win32.Shell.IPersistFile
	{
		internal const string guid = "{12345678-1A4B-43AC-92C8-571410996B42}";
		public SendToLansaRel()
		{
		}
		#region IPersist and IPersistFile methods
		// Return E_NOTIMPL because this method isn't implemented.
		uint LansaRel.Win32.Shell.IPersistFile.GetClassID(ref Guid pClassID)
		{
			return E.NOTIMPL;
		}

		// Return E_NOTIMPL because this method isn't implemented.
		uint LansaRel.Win32.Shell.IPersistFile.IsDirty()
		{
			return E.NOTIMPL;
		}

		// Accept the load request; nothing has to be read.
		uint LansaRel.Win32.Shell.IPersistFile.Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int dwMode)
		{
			return 0u;
		}

		// Return E_NOTIMPL because this method isn't implemented.
		uint LansaRel.Win32.Shell.IPersistFile.Save(IntPtr pszFileName, bool fRemember)
		{
			return E.NOTIMPL;
		}

		// Return E_NOTIMPL because this method isn't implemented.
		uint LansaRel.Win32.Shell.IPersistFile.SaveCompleted(IntPtr pszFileName)
		{
			return E.NOTIMPL;
		}

		// Return E_NOTIMPL because this method isn't implemented. Applications
		// call GetCurFile to get the name of the current working file. When IPersistFile
		// is implemented by a data object, this method should return the name of the
		// associated file.
		uint LansaRel.Win32.Shell.IPersistFile.GetCurFile(IntPtr ppszFileName)
		{
			return E.NOTIMPL;
		}
		#endregion

		// IDROPTARGET INTERFACE MEMBERS

		// Return that the drop is going to take place.
		uint LansaRel.Win32.Shell.IDropTarget.DragEnter(IntPtr pDataObject, int grfKeyState, POINT pt, ref int pdwEffect)
		{
			// Every drag is accepted as a copy, so the source keeps its files.
			pdwEffect = (int)DragDropEffects.Copy;
			return 0;
		}

		// Return E_NOTIMPL because this method is not implemented.
		uint LansaRel.Win32.Shell.IDropTarget.DragOver(int grfKeyState, POINT pt, ref int pdwEffect)
		{
			return E.NOTIMPL;
		}

		// Return S_OK because this method doesn't have to do anything.
		uint LansaRel.Win32.Shell.IDropTarget.DragLeave()
		{
			return 0;
		}

		// Send the files that were dropped onto the object to the document
		// store, and return S_OK.
		uint LansaRel.Win32.Shell.IDropTarget.Drop(IntPtr pDataObject, int grfKeyState, POINT pt, ref int pdwEffect)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				string paths = "";

				//Create FORMATETC struct to match the query params that we want.
				FORMATETC fmt = new FORMATETC();
				STGMEDIUM stgm = new STGMEDIUM();
				fmt.cfFormat = (CF)LansaRel.Win32.Ole.API.CF_HDROP;
				fmt.ptd = 0;
				fmt.dwAspect = DVASPECT.DVASPECT_CONTENT;
				fmt.lindex = -1;
				fmt.tymed = TYMED.TYMED_HGLOBAL;

				//retrieve an actual interface from the pointer that we got in 
				//the function params.
				LansaRel.Win32.Shell.IDataObject obj =
					(LansaRel.Win32.Shell.IDataObject)Marshal.GetObjectForIUnknown(pDataObject);

				//retrieve the data, of which we specify in fmt
				//That is, get data in the form CF_HDROP.
				if (obj.GetData(ref fmt, ref stgm)
					== (uint)LansaRel.Win32.Ole.API.S_OK)
				{
					//Format data is in the HGLOBAL.
					//Get the count of files being dropped.
					int count;
					// Passing UInt32.MaxValue as the index asks DragQueryFile for the number of
					// dropped items instead of a name.
					count = (int)API.DragQueryFile
						(stgm.hGlobal,
						UInt32.MaxValue,
						null,
						0);
					// Only when a count was returned are the names read and sent; otherwise
					// nothing is sent, but the medium is still released.
					if (count != -1)
					{
						//Allocate a buffer to hold the name.
						for (int i = 0; i < count; i++)
						{
							int size = (int)API.DragQueryFile(
								stgm.hGlobal,
								(uint)i,
								null,
								0);
							// The size returned excludes the terminating null, so the buffer gets
							// extra room; the same size + 2 is passed as the buffer length below.
							StringBuilder sb = new StringBuilder(size + 2);
							API.DragQueryFile(
								stgm.hGlobal,
								(uint)i,
								sb,
								(uint)(size + 2));
							// Each path is followed by '|', so two dropped files give "a|b|"; Send
							// trims the trailing separator before use.
							paths += sb.ToString() + "|";
						}
						Send(paths, false);
					}
				}
				// The storage medium and the data object are released only when no exception was
				// thrown earlier in the block. A data object that the host made in managed code holds
				// no COM reference to release.
				LansaRel.Win32.Ole.API.ReleaseStgMedium(ref stgm);
				if (Marshal.IsComObject(obj)) Marshal.ReleaseComObject(obj);
			}
			catch (Exception e)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(e.Message, RC.MainLayout.LansaRel,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return ResultCode.E_FAIL;
			}
			// Drop reports S_OK unless a failure above was shown to the user and E_FAIL returned.
			return ResultCode.S_OK;
		}

		/// <summary>
		/// Loads the command assembly by path and calls its SaveDocuments member by reflection,
		/// passing the '|'-separated paths, and returns how many items were reported as added. The
		/// moveSource argument is not read here.
		/// </summary>
		public static int Send(string paths, bool moveSource)
		{
			int fileCount = 0;
			Assembly fsAssembly = Assembly.LoadFrom(
				LansaRel.Core.Environment.Path.Bin + "LansaRel.Command.dll");
			object fsCommand = fsAssembly.CreateInstance("LansaRel.Command");
			string[] param = new string[1];
			param[0] = paths.Trim('|');
			string commandReturnValue =
				(string)fsCommand.GetType().InvokeMember(
				"SaveDocuments",
				System.Reflection.BindingFlags.InvokeMethod,
				System.Type.DefaultBinder,
				fsCommand,
				param);
			// An empty result or one equal to the input paths shows no message and returns zero;
			// otherwise the result is split on ';' to count the added items.
			if (commandReturnValue != ""
				&& commandReturnValue != paths)
			{
				fileCount = commandReturnValue.Split(new char[] { ';' }).Length;
				string message;
				if (fileCount == 1)
				{
					// With a single item, the first dropped path is used to name it in the
					// message.
					string itemName = paths.Split(new char[] { '|' })[0];
					if (System.IO.Directory.Exists(itemName))
					{
						// Adding a trailing '\\' makes GetDirectoryName return the folder itself,
						// so "C:\\a\\b" gives "C:\\a\\b" and the text after the last '\\' is "b".
						itemName = System.IO.Path.GetDirectoryName(
							itemName + '\\');
						itemName = itemName.Substring(
							itemName.LastIndexOf('\\') + 1);
					}
					else
					{
						itemName = System.IO.Path.GetFileName(itemName);
					}
					message = String.Format(RC.Messages.FileAddedToFS, itemName);
				}
				else
				{
					message = String.Format(RC.Messages.FilesAddedToFS, fileCount);
				}
				MessageBox.Show(message, RC.MainLayout.LansaRel,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return fileCount;
		}

		/// <summary>
		/// Called when the assembly is registered for COM; any exception is written to the console
		/// and registration stops at that point.
		/// </summary>
		[ComRegisterFunction()]
		private static void RegisterServer(string registrationKey)
		{
			try
			{
				RegistryKey hkcr = Registry.ClassesRoot;

				RegistryKey item = hkcr.CreateSubKey("CLSID\\" + SendToLansaRel.guid);
				item.SetValue("", "SendToLansaRel");
				item.SetValue("NeverShowExt", "");
				item.Close();
				Assembly ass = Assembly.GetExecutingAssembly();
				String iconfile = Path.GetDirectoryName(ass.Location);
				// The icon is looked up in an "ico" folder beside the parent of the assembly's
				// folder.
				iconfile = Directory.GetParent(iconfile).FullName;
				iconfile = iconfile + "\\ico\\LansaRel.ico";
				item = hkcr.CreateSubKey("CLSID\\" + SendToLansaRel.guid + "\\DefaultIcon");
				item.SetValue("", iconfile);
				item.Close();

				item =
					hkcr.CreateSubKey("CLSID\\" + SendToLansaRel.guid + "\\ShellEx\\DropHandler");
				item.SetValue("", SendToLansaRel.guid);
				item.Close();
				// Files with the .SendToEDMS extension map to this class, so an empty file of that
				// type in a SendTo folder shows up as a Send To menu entry.
				item = hkcr.CreateSubKey(".SendToEDMS");
				item.SetValue("", "CLSID\\" + SendToLansaRel.guid);
				item.Close();

				item = Registry.LocalMachine.OpenSubKey(
					@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList");
				// One entry is placed in the default user profile's SendTo folder and a second one
				// in the current user's SendTo folder.
				string userPath = item.GetValue("ProfilesDirectory").ToString();
				userPath += '\\'
					+ item.GetValue("DefaultUserProfile").ToString()
					+ '\\'
					+ @"SendTo\"
					+ RC.MainLayout.LansaRel
					+ ".SendToEDMS";
				item.Close();
				File.Create(userPath);

				userPath = System.Environment.GetFolderPath(
					System.Environment.SpecialFolder.SendTo)
					+ '\\'
					+ RC.MainLayout.LansaRel
					+ ".SendToEDMS";
				File.Create(userPath);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}

		[ComUnregisterFunction()]
		private static void UnregisterServer(string registrationKey)
		{
			try
			{
				// Subkeys are deleted from the deepest level upward; if any deletion throws, the
				// rest of the steps are skipped.
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + SendToLansaRel.guid
					+ "\\ShellEx\\DropHandler");
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + SendToLansaRel.guid
					+ "\\ShellEx");
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + SendToLansaRel.guid
					+ "\\DefaultIcon");
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + SendToLansaRel.guid);
				Registry.ClassesRoot.DeleteSubKeyTree(".SendToEDMS");

				RegistryKey item = Registry.LocalMachine.OpenSubKey(
					@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList");
				string userPath = item.GetValue("ProfilesDirectory").ToString();
				userPath += '\\'
					+ item.GetValue("DefaultUserProfile").ToString()
					+ '\\'
					+ @"SendTo\"
					+ RC.MainLayout.LansaRel
					+ ".SendToEDMS";
				item.Close();
				File.Delete(userPath);

				userPath = System.Environment.GetFolderPath(
					System.Environment.SpecialFolder.SendTo)
					+ '\\'
					+ RC.MainLayout.LansaRel
					+ ".SendToEDMS";
				File.Delete(userPath);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}
	}
}
