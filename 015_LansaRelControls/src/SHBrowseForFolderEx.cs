using System;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// Asks for a folder. SelectedPath set before Show is the folder first shown; after Show it
	/// is the folder chosen. The Desktop folder itself is refused unless AcceptDesktop is set.
	/// </summary>
	public class SHBrowseForFolderEx
	{
		private string selectedPath = "";
		private bool acceptDesktop;

		public string SelectedPath
		{
			get { return selectedPath; }
			set { selectedPath = value == null ? "" : value; }
		}

		public bool AcceptDesktop
		{
			set { acceptDesktop = value; }
		}

		public bool Show(IntPtr hwndOwner, string title)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = title;
				dialog.SelectedPath = selectedPath;
				if (dialog.ShowDialog(Control.FromHandle(hwndOwner)) != DialogResult.OK || dialog.SelectedPath.Length == 0)
					return false;
				if (!acceptDesktop && String.Equals(dialog.SelectedPath.TrimEnd('\\', '/'),
					Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
					return false;
				selectedPath = dialog.SelectedPath;
				return true;
			}
		}
	}
}
