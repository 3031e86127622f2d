using System.Windows.Forms;
using Microsoft.Win32;

namespace LansaRel.MSOutlook
{
	public partial class OptionsForm
	{
		/// <summary>
		/// Adds a node per folder (Tag: its EntryID) with its subfolders; folders that have a rule
		/// are shown in blue.
		/// </summary>
		private void AddFoldersToTreeView(Microsoft.Office.Interop.Outlook.Folders folders, TreeNodeCollection nodes)
		{
			foreach (Microsoft.Office.Interop.Outlook.MAPIFolder folder in folders)
			{
				TreeNode node = new TreeNode(folder.Name, 0, 0);
				node.Tag = folder.EntryID;
				RegistryKey key = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath + folder.EntryID);
				if (key != null)
				{
					if (key.SubKeyCount > 0 || (string)key.GetValue("", "0") == "1")
						node.ForeColor = System.Drawing.Color.Blue;
					key.Close();
				}
				nodes.Add(node);
				AddFoldersToTreeView(folder.Folders, node.Nodes);
			}
		}
	}
}
