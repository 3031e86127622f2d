/*
 * Exposes a COM-visible Explorer context-menu handler that forwards each IContextMenu_0 call to a
 * newly created ContextMenu. InvokeCommand builds a local CMINVOKECOMMANDINFO from the shell's
 * pointer and passes it on by reference. Initialize does nothing. The COM registration hooks add
 * or remove this class under another CLSID's ShellEx\ContextMenuHandlers key.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using LansaRel.Win32.Shell;

namespace LansaRel.Explorer {
	[Guid("12345678-1A4B-43AC-92C8-571410996B48"), ComVisible(true)]
	public class ContextMenuRoot : IShellExtInit, IContextMenu_0 {
		private const string guid = "{12345678-1A4B-43AC-92C8-571410996B48}";

		/// <summary>
		/// Each method creates its own ContextMenu, so no state carries from QueryContextMenu to
		/// GetCommandString or InvokeCommand inside this class.
		/// </summary>
		int IContextMenu_0.QueryContextMenu(IntPtr hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags) {
			ContextMenu cm = new ContextMenu();
			return cm.QueryContextMenu(hmenu, iMenu, idCmdFirst, idCmdLast, uFlags);
		}

		uint IContextMenu_0.GetCommandString(int idcmd, uint uflags, IntPtr reserved, IntPtr pszName, int cch) {
			ContextMenu cm = new ContextMenu();
			return ((IContextMenu)cm).GetCommandString(idcmd, uflags, reserved, pszName, cch);
		}

		uint IContextMenu_0.InvokeCommand(IntPtr lptici) {
			ContextMenu cm = new ContextMenu();
			CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();

			// Only fMask, hWnd and verb are copied from the shell's structure, read at
			// offsets 4, 8 and 8 plus the pointer size after the size field.
			ici.cbSize = (uint)Marshal.SizeOf(ici);
			ici.fMask = (uint)Marshal.ReadInt32(lptici, 4);
			ici.hWnd = Marshal.ReadIntPtr(lptici, 8);
			ici.verb = Marshal.ReadIntPtr(lptici, 8 + IntPtr.Size);

			return cm.InvokeCommand(ref ici);
		}

		/// <summary>
		/// Initialize ignores the folder, data object and ProgID key.
		/// </summary>
		void IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID) {
		}

		#region COM Registration Functions
		[ComRegisterFunction]
		private static void RegisterServer(String registrationKey) {
			try {
				// Nothing is written unless the major OS version is exactly 6 on NT, and no error
				// is reported otherwise.
				if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Platform == PlatformID.Win32NT) {
					// The subkey is named by this class's GUID, and its default value is the
					// class's full type name.
					using (RegistryKey regKey = Registry.ClassesRoot.CreateSubKey("CLSID\\{12345678-1A4B-43AC-92C8-571410996B40}\\ShellEx\\ContextMenuHandlers\\" + guid)) {
						regKey.SetValue("", "LansaRel.Explorer.ContextMenuRoot");
					}
				}
			} catch (Exception ex) {
				// Registry errors are printed and swallowed, so registration itself does not fail.
				Console.WriteLine(ex.ToString());
			}
		}

		[ComUnregisterFunction]
		private static void UnregisterServer(String registrationKey) {
			try {
				// This removes the whole ContextMenuHandlers key under that CLSID, not only this
				// class's subkey, and runs on any OS version.
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\{12345678-1A4B-43AC-92C8-571410996B40}\\ShellEx\\ContextMenuHandlers");
			} catch (Exception ex) {
				Console.WriteLine(ex.ToString());
			}
		}
		#endregion
	}
}
