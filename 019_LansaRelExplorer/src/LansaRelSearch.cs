/*
 * Registers a COM class as a static Find extension of the Windows shell. When the shell invokes
 * it, it opens the special folder CSIDL.LANSARELSEARCH in the caller's window. It adds no menu
 * items and returns no command strings, and registration failures are only printed to the console.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;

namespace LansaRel.Explorer
{
	[Guid("12345678-1A4B-43AC-92C8-571410996B43")]
	[ClassInterface(ClassInterfaceType.None)]
	public class LansaRelSearch : IContextMenu
	{
		/// <summary>
		/// Written as the default value of the extension key, so it has to match the Guid attribute
		/// on the class.
		/// </summary>
		internal const string guid = "{12345678-1A4B-43AC-92C8-571410996B43}";

		#region IContextMenu implementation

		int IContextMenu.QueryContextMenu(IntPtr hmenu , uint iMenu , int idCmdFirst , int idCmdLast , uint uFlags)
		{
			return 0;
		}

		uint IContextMenu.InvokeCommand(ref CMINVOKECOMMANDINFO ici)
		{
			ShellFolder.BrowseSpecialFolder((int)ShellFolder.CSIDL.LANSARELSEARCH, ici.hWnd);
			return 0;
		}

		uint IContextMenu.GetCommandString(int idcmd , uint uflags , IntPtr reserved , IntPtr pszName , int cch)
		{
			return 0;
		}
		#endregion

		#region COM+ Registration and Unregistration
		[ComRegisterFunction]
		static void RegisterServer(string registrationKey)
		{
			try
			{
				Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FindExtensions\Static\LansaRelSearch");
				root.SetValue("", guid);
				root = root.CreateSubKey("0");
				root.SetValue("", RC.MainLayout.StartMenuSearch);

				System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
				// The icon is looked up in an ico folder under the parent of the assembly's
				// directory: for an assembly in C:\App\bin the value is C:\App\ico\Search.ico.
				string s = System.IO.Path.GetDirectoryName(thisExe.Location);
				s = System.IO.Directory.GetParent(s).FullName;
				s = s + @"\ico\Search.ico";
				root = root.CreateSubKey("DefaultIcon");
				root.SetValue("", s);
				root.Close();
			}
			catch (System.Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}

		[ComUnregisterFunction]
		static void UnregisterServer(string registrationKey)
		{
			try
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FindExtensions\Static\LansaRelSearch");
			}
			catch (System.Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}
		#endregion
	}
}
