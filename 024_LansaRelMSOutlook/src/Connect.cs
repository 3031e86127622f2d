using System;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Win32;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// The add-in object that Outlook creates (ProgId LansaRelOutlook.Connect). It keeps the host's
	/// Application, watches the folders that have rules and starts the menus of MSOutlookXP.
	/// </summary>
	[ProgId("LansaRelOutlook.Connect")]
	public class Connect : Extensibility.IDTExtensibility2
	{
		public static object applicationObject;
		private const string ToolbarRegPath = @"Software\TORTEZA\LansaRel\Office\Outlook";

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			applicationObject = application;
			// Connected after the host has started: the startup work is done now.
			if (connectMode != ext_ConnectMode.ext_cm_Startup)
				OnStartupComplete(ref custom);
		}

		public void OnStartupComplete(ref System.Array custom)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ToolbarRegPath);
			Global.ExplorerOption = new ToolbarOption(key == null ? null : (string)key.GetValue("ExplorerToolbar"));
			Global.InspectorOption = new ToolbarOption(key == null ? null : (string)key.GetValue("InspectorToolbar"));
			if (key != null)
				key.Close();

			// Every folder with a rule (a key under sFolderRegPath named by its EntryID) is watched.
			key = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath);
			if (key != null)
			{
				foreach (string entryID in key.GetSubKeyNames())
				{
					try
					{
						Microsoft.Office.Interop.Outlook.MAPIFolder folder = ((Microsoft.Office.Interop.Outlook._NameSpace)((Microsoft.Office.Interop.Outlook._Application)applicationObject).Session).GetFolderFromID(entryID, System.Reflection.Missing.Value);
						Global.ItemsClassList.Add(new ItemsClass(folder.EntryID, folder.Items));
					}
					catch (Exception e)
					{
						Global.MakeLog(e);
					}
				}
				key.Close();
			}
			MSOutlookXP.Start();
		}

		public void OnBeginShutdown(ref System.Array custom)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(ToolbarRegPath);
			key.SetValue("ExplorerToolbar", Global.ExplorerOption.ToString());
			key.SetValue("InspectorToolbar", Global.InspectorOption.ToString());
			key.Close();
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			Global.ItemsClassList.Clear();
			applicationObject = null;
		}

		public void OnAddInsUpdate(ref System.Array custom)
		{
		}
	}
}
