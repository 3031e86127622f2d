/*
 * Provides a COM shell property-sheet extension whose AddPages call adds pages to the sheet by
 * creating PropertyPage objects, each of which registers itself through the supplied add-page
 * callback. Initialize and ReplacePage do nothing. The COM registration functions write, and later
 * remove, a registry entry that lists this class's guid as a property sheet handler under another
 * CLSID.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Runtime.InteropServices;
	using LansaRel.Win32.Shell;
	using Microsoft.Win32;

	[Guid("12345678-1A4B-43AC-92C8-571410996B41")]
	[ClassInterface(ClassInterfaceType.None)]
	public class PSHandler : IShellExtInit, IShellPropSheetExt
	{
		/// <summary>
		/// Same value as the Guid attribute, in braced form, used as the registry subkey name.
		/// </summary>
		internal const string guid = "{12345678-1A4B-43AC-92C8-571410996B41}";

		public  PSHandler()
		{
		}
		//----------------------------------------

		#region IShellExtInit Members

		void IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID)
		{
		}
		//----------------------------------------

		#endregion

		#region IShellPropSheetExt Members
		void IShellPropSheetExt.AddPages(IntPtr lpfnAddPage, IntPtr lParam)
		{
			// Any exception is swallowed, so pages added before a failure stay on the sheet and
			// the shell sees no error.
			try
			{
				new PropertyPage(RC.GeneralDialog.Title, IntPtr.Zero, "GeneralControl", lpfnAddPage, lParam);
				// The general page is always added; the other pages follow only when peer 0 has a
				// Peer, and the alerts page also needs the edition to support it.
				if (EPeers.GetPeer(0).Peer == null)
					return;

				new PropertyPage(RC.OptionsDialog.Title, IntPtr.Zero, "OptionsControl", lpfnAddPage, lParam);
				new PropertyPage(RC.FileTypeDialog.Title, IntPtr.Zero, "FileTypeControl", lpfnAddPage, lParam);

				if (Core.Edition.Support(Core.eFeature.AlertsPage))
					new PropertyPage(RC.AlertsDialog.Title, IntPtr.Zero, "AlertsControl", lpfnAddPage, lParam);
			}
			catch (Exception)
			{
			}
		}

		void IShellPropSheetExt.ReplacePage(uint uPageID, IntPtr lpfnReplacePage, IntPtr lParam)
		{
		}

		#endregion

		#region COM Registration
		[ComRegisterFunction]
		static void  RegisterServer(String registrationKey)
		{
			try
			{
				RegistryKey subkey = Registry.ClassesRoot.CreateSubKey("CLSID\\{12345678-1A4B-43AC-92C8-571410996B40}\\ShellEx\\PropertySheetHandlers\\" + guid);
				// The default value of the handler key is the class's full name.
				subkey.SetValue("", "LansaRel.Explorer.PSHandler");
				subkey.Close();
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}

		[ComUnregisterFunction]
		static void  UnregisterServer(String registrationKey)
		{
			try
			{
				// Deletes the whole PropertySheetHandlers key, not only the subkey that
				// RegisterServer created.
				Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\{12345678-1A4B-43AC-92C8-571410996B40}\\ShellEx\\PropertySheetHandlers");
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}
		#endregion
	}
}
