/*
 * Tracks whether an open or a save common dialog is active, keeping the two flags exclusive when
 * either is switched on. Each off-to-on switch walks the folder tree and resets cached view
 * settings on ghost-able folders whose ghost state is set or whose ghost-folder setting changed.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Win32;
using LansaRel.Core;

namespace LansaRel.Explorer
{
	public class Settings
	{
		static Settings()
		{
		}

		private static Boolean inLansaRelOpenDialog = false;
		private static Boolean inLansaRelSaveDialog = false;

		internal static Boolean InLansaRelCommonDialog
		{
			get
			{
				return (InLansaRelOpenDialog || InLansaRelSaveDialog);
			}
		}

		public static Boolean InLansaRelOpenDialog
		{
			get
			{
				return inLansaRelOpenDialog;
			}
			set
			{
				// Only a false-to-true change clears the other flag and refreshes folders; any
				// other assignment just stores the value.
				if (value && !inLansaRelOpenDialog)
				{
					inLansaRelOpenDialog = true;
					inLansaRelSaveDialog = false;
					UpdateFoldersInfo();
				}
				else
				{
					inLansaRelOpenDialog = value;
				}
			}
		}

		public static Boolean InLansaRelSaveDialog
		{
			get
			{
				return inLansaRelSaveDialog;
			}
			set
			{
				if (value && !inLansaRelSaveDialog)
				{
					inLansaRelSaveDialog = true;
					inLansaRelOpenDialog = false;
					UpdateFoldersInfo();
				}
				else
				{
					inLansaRelSaveDialog = value;
				}
			}
		}

		private static void UpdateFoldersInfo()
		{
			try
			{
				// Depth-first walk with an explicit stack; only ghost-able folders whose cached
				// settings still match are descended into, and per-folder errors are swallowed so
				// the walk continues.
				Stack s = new Stack();
				s.Push(FoldersInfo.Root);
				while (s.Count > 0)
				{
					FolderInfo fi = (FolderInfo)s.Pop();
					foreach (FolderInfo cfi in fi.Childs)
					{
						FolderViewSettings views = new FolderViewSettings(cfi);
						try
						{
							if (cfi.IsGhostAble)
							{
								if (cfi.GhostFolderState != -1 ||
									 cfi.Settings.ShowGhostFolders != views.ShowGhostFolders)
								{
									cfi.Settings = views;
									cfi.GhostFolderState = -1;
									cfi.IsUpdate = false;
								}
								else s.Push(cfi);
							}
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}
	}
}
