/*
 * Implements a shell handler for .fslnk shortcut files, each holding a name line, a numeric flag
 * line, a peer line and a trailing path block. The shell either calls Initialize, which collects
 * the selected .fslnk paths, or Load, which parses one file into fields; the context menu, icon
 * and link interfaces then read that state. InvokeCommand rereads every collected file and
 * rewrites the path's first line for a reachable peer through PreparePeer. It then turns the path
 * into PIDLs and forwards a verb to a ContextMenu over the target folder. Resolve runs the same
 * path for one file and keeps the resulting location in filePath.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Environment = System.Environment;
using File = System.IO.File;
using System.Collections;
using LansaRel.Win32;
using LansaRel.Win32.User;
using LansaRel.Win32.Shell;
using LansaRel.Core;
using static LansaRel.Core.Peers;
using LansaRel.Util;

namespace LansaRel.Explorer
{
	[ComVisible(true)]
	[Guid("12345678-1A4B-43AC-92C8-571410996B47")]
	public class LansaRelShortcut : IShellExtInit, IContextMenu_0, IExtractIcon, IPersistFile, IShellLinkW
	{
		private const string guid = "{12345678-1A4B-43AC-92C8-571410996B47}";

		private const uint E_NOTIMPL = 0x80004001;
		private const int FILE_ATTRIBUTE_NORMAL = 0x80;
		private const uint SHGFI_LARGEICON = 0x0;
		private const uint SHGFI_SMALLICON = 0x1;
		private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
		private const uint SHGFI_SYSICONINDEX = 0x4000;
		private const uint ILD_TRANSPARENT = 0x1;
		private const uint GIL_NOTFILENAME = 0x8;
		private const int SLR_NO_UI = 0x1;
		private const uint CMF_MASK = 0xF;
		private const uint CMF_DEFAULTONLY = 0x1;
		private const uint CMF_EXPLORE = 0x4;
		private const uint GCS_HELPTEXTA = 1;
		private const uint GCS_HELPTEXTW = 5;

		/// <summary>
		/// CMD_OPEN is the offset of the single menu item from idCmdFirst; the VERB_ values are
		/// passed as ici.verb to ContextMenu.InvokeCommand.
		/// </summary>
		private const int CMD_OPEN = 1;
		private const int VERB_OPENCONTAINING = 3;
		private const int VERB_DISCOVERCAST = 20;
		private const int VERB_OPENLOCALPEER = 38;

		/// <summary>
		/// PreparePeer writes one of these as the second tab field of a path's first line,
		/// depending on whether the peer is local, a local instance or remote.
		/// </summary>
		private const int MyPeerSpaceFlag = 2;
		private const int WorkSpaceFlag = 3;
		private const int RemotePeerSpaceFlag = 5;

		/// <summary>
		/// Filled by IPersistFile.Load: filePath is the loaded file, name its first line, id its
		/// second, peer its third and fullyQualifiedPath the rest. Resolve later overwrites
		/// filePath with the resolved target.
		/// </summary>
		private string filePath;
		private int id;
		private string name;
		private string peer;
		private string fullyQualifiedPath;

		/// <summary>
		/// Shortcut files to act on, built by Initialize from the selection or by Resolve from
		/// filePath; InvokeCommand iterates it, so it must be set before a command runs.
		/// </summary>
		private ArrayList filesPath;

		private bool IsLansaRelShortcut(string path)
		{
			return (string.Compare(System.IO.Path.GetExtension(path), ".fslnk", true)==0);
		}

		#region IExtractIcon implementation
		private static IntPtr shSmallIL;
		private static IntPtr shLargeIL;

		/// <summary>
		/// With SHGFI_SYSICONINDEX, SHGetFileInfo returns the system image list handle, and
		/// SHGFI_USEFILEATTRIBUTES lets the dummy .dll extension stand without a real file. One
		/// call gets the small list and the other the large one, shared by all instances for
		/// Extract.
		/// </summary>
		static LansaRelShortcut()
		{
			SHFILEINFO shfi = new SHFILEINFO();
			shSmallIL = Win32.Shell.API.SHGetFileInfo(".dll", FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi.GetType()), SHGFI_USEFILEATTRIBUTES | SHGFI_SYSICONINDEX | SHGFI_SMALLICON);
			shLargeIL = Win32.Shell.API.SHGetFileInfo(".dll", FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi.GetType()), SHGFI_USEFILEATTRIBUTES | SHGFI_SYSICONINDEX | SHGFI_LARGEICON);
		}	
		#endregion

		#region IPersistFile implementation

		uint IPersistFile.GetClassID(ref Guid pClassID)
		{
			return E_NOTIMPL;
		}

		uint IPersistFile.IsDirty()
		{
			return E_NOTIMPL;
		}

		uint IPersistFile.Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int Mode)
		{
			filePath = pszFileName;

			try
			{
				// A missing file is not an error: only name is set, from the file name without
				// extension, and id stays 0. Any read or parse failure, such as a non-numeric
				// second line, yields E_FAIL.
				if(File.Exists(filePath))
				{
					using (System.IO.StreamReader f = File.OpenText(filePath))
					{
						name = f.ReadLine();
						id = System.Convert.ToInt32(f.ReadLine());
						peer = f.ReadLine();
						fullyQualifiedPath = f.ReadToEnd();
					}
				}
				else
				{
					name = Path.GetFileNameWithoutExtension(filePath);
				}
				return ResultCode.S_OK;
			}
			catch{}
			return ResultCode.E_FAIL;
		}

		uint IPersistFile.Save(IntPtr FileName, bool Remember)
		{
			return E_NOTIMPL;
		}

		uint IPersistFile.SaveCompleted(IntPtr FileName)
		{
			return E_NOTIMPL;
		}

		uint IPersistFile.GetCurFile(IntPtr FileName)
		{
			return E_NOTIMPL;
		}
		#endregion

		#region IExtractIcon implementation
		uint IExtractIcon.Extract(IntPtr pszFile , int nIconIndex , out IntPtr hiconLarge , out IntPtr hiconSmall , int nIconSize)
		{
			// nIconIndex is the system image list index handed out by GetIconLocation, so both
			// sizes come from the shared lists.
			hiconLarge = Win32.ComCtl.API.ImageList_GetIcon(shLargeIL, nIconIndex, ILD_TRANSPARENT);
			hiconSmall = Win32.ComCtl.API.ImageList_GetIcon(shSmallIL, nIconIndex, ILD_TRANSPARENT);
			return 0;
		}

		uint IExtractIcon.GetIconLocation(uint uFlags , IntPtr szIconFile , uint cchMax , out int iIndex , out uint Flags)
		{
			// GIL_NOTFILENAME tells the shell the location is not a file path. The index is the
			// system icon for the extension of name, looked up without touching any file; for name
			// report.docx the shortcut shows the .docx icon.
			Flags = GIL_NOTFILENAME;
			SHFILEINFO shfi = new SHFILEINFO();
			Win32.Shell.API.SHGetFileInfo(name, FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi), SHGFI_USEFILEATTRIBUTES | SHGFI_SYSICONINDEX);
			iIndex = (int)shfi.iIcon;
			return 0;
		}
		#endregion

		#region IShellLink implementation

		uint IShellLinkW.GetPath(System.IntPtr pszFile , int cchMaxPath , IntPtr pfd , int fFlags)
		{
			if(pszFile == IntPtr.Zero || cchMaxPath <= 0)
				return ResultCode.E_FAIL;
			// Copies name, not a file path, truncated to cchMaxPath-1 UTF-16 characters, then
			// writes a 2-byte terminator at byte offset length*2. For a 10-character name and
			// cchMaxPath 5, 4 characters are copied and the terminator goes at byte 8.
			char[] path = name.ToCharArray();
			int length = Math.Min(path.Length, cchMaxPath - 1);
			Marshal.Copy(path, 0, pszFile, length);
			Marshal.WriteInt16(pszFile, length * 2, 0);
			return 0;
		}

		uint IShellLinkW.GetIDList(out IntPtr ppidl)
		{
			ppidl = IntPtr.Zero;
			int attr = 0;
			// Only a nonzero second line yields an ID list, built from the .fslnk file's own path;
			// otherwise the call fails.
			if(id != 0)
				return Win32.Shell.API.SHILCreateFromPath(filePath, out ppidl, ref attr);
			else
				return ResultCode.E_FAIL;
		}

		uint IShellLinkW.Resolve(IntPtr hwnd , int fFlags)
		{
			if((fFlags & SLR_NO_UI) != 0)
				return ResultCode.E_FAIL; //don't handle these flags
			try
			{
				// Runs the private InvokeCommand for this one file with VERB_OPENLOCALPEER; ici is
				// passed by ref so the handler can hand back a result in ici.parameters.
				CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
				ici.cbSize = (uint)Marshal.SizeOf(ici);
				ici.hWnd = hwnd;
				ici.verb = (int)VERB_OPENLOCALPEER;
				filesPath = new ArrayList();
				filesPath.Add(filePath);
				InvokeCommand (ref ici);
				if(ici.parameters != null && ici.parameters.Length > 0)
				{
					// The first ';'-separated item is either an existing file path, used as is, or
					// a number taken as an activity ID in LocalPeer.Activities and mapped to its
					// local path. For example, '42;x' looks up activity 42.
					string path = ici.parameters.Split(';')[0];
					if(File.Exists(path))
						filePath = path;
					else
						filePath = OpenDocInfo.GetLocalPath( LocalPeer.Activities.Get(Convert.ToInt32(path)) );
					return		 ResultCode.S_OK;
				}
			}
			catch{}
			// Reached when nothing came back or any step threw: filePath becomes the shortcut's
			// own directory and S_OK is still returned.
			filePath = Path.GetDirectoryName(filePath);
			return ResultCode.S_OK;
		}

		uint IShellLinkW.SetIDList(IntPtr pidl)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetDescription(IntPtr pszName , int cchMaxName)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetWorkingDirectory(IntPtr pszDir , int cchMaxPath)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetArguments(IntPtr pszArgs , int cchMaxPath)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetHotkey(out short pwHotkey)
		{
			pwHotkey = 0;
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetHotkey(short wHotkey)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetShowCmd(out int piShowCmd)
		{
			piShowCmd = 0;
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetShowCmd(int iShowCmd)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.GetIconLocation(IntPtr pszIconPath , int cchIconPath , out int piIcon)
		{
			piIcon = 0;
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath , int iIcon)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel , int dwReserved)
		{
			return E_NOTIMPL;
		}

		uint IShellLinkW.SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile)
		{
			return E_NOTIMPL;
		}
		#endregion

		#region IContextMenu_0 implementation
	
		int IContextMenu_0.QueryContextMenu(IntPtr hmenu, uint iMenu, int idCmdFirst, int idCmdLast, uint uFlags)
		{
			// Adds the item for a normal menu (no bits under CMF_MASK), an Explorer tree menu or a
			// default-only query; other flag combinations add nothing.
			if ((uFlags & CMF_MASK) == 0 || (uFlags & CMF_EXPLORE) != 0 ||
				(uFlags & CMF_DEFAULTONLY) != 0)
			{
				int iMenuPos = 0;
				MENUITEMINFO mii = new MENUITEMINFO();

				mii.cbSize = (uint)Marshal.SizeOf(mii);
				mii.fMask = (uint)(MIIM.ID | MIIM.TYPE | MIIM.STATE);
				// The item ID is idCmdFirst + 1, inserted at the top of the menu and marked as the
				// default item.
				mii.wID = idCmdFirst + CMD_OPEN;
				mii.fType = 0;
				mii.dwTypeData = RC.ContextMenu.Open;
				mii.fState = MFS.ENABLED | MFS.DEFAULT;
		   
				Win32.User.API.InsertMenuItem(hmenu, iMenuPos, true, ref mii);
				// Returns the number of command IDs used from idCmdFirst: (idCmdFirst+1) -
				// idCmdFirst + 1 = 2.
				return mii.wID - idCmdFirst + 1;
			}

			return 0x10000;
		}
 
		uint IContextMenu_0.GetCommandString(int idcmd, uint uflags, IntPtr reserved, IntPtr pszName, int cch)
		{
			uint rc = ResultCode.S_OK;
			// The help text is the Open caption without '&' accelerator markers; unknown uflags
			// write nothing but still return S_OK.
			string m = RC.ContextMenu.Open.Replace("&", "");
				
			switch (uflags)
			{
				case GCS_HELPTEXTA:
					byte[] bytes = Utility.String.ToByteArray(m);
					// Keeps room for the terminator: cch 5 copies at most 4 bytes, and cch 0 gives
					// n = -1, so nothing is written.
					int n = Math.Min(bytes.Length, cch - 1);
					if(n >= 0) { Marshal.Copy(bytes, 0, pszName, n); Marshal.WriteByte(pszName, n, 0); }
					break;

				case GCS_HELPTEXTW:
					byte[] source = Utility.String.ToByteArray(m);
					// Bytes are widened from ASCII to UTF-16, so the cap is (cch-1)*2 bytes
					// followed by a 16-bit terminator; cch 5 allows 8 bytes, which is 4
					// characters.
					byte[] target = System.Text.Encoding.Convert(System.Text.Encoding.ASCII, System.Text.Encoding.Unicode, source, 0, source.Length);
					int w = Math.Min(target.Length, (cch - 1) * 2);
					if(w >= 0) { Marshal.Copy(target, 0, pszName, w); Marshal.WriteInt16(pszName, w, 0); }
					break;
			}

			return rc;
		}

		/// <summary>
		/// Rewrites the first line of fqPath (name, tab, flag) so it names a reachable peer,
		/// keeping the remaining lines. Returns false when no peer is found and the user does not
		/// add one.
		/// </summary>
		private static bool PreparePeer(string peer, ref string fqPath)
		{
			string orgFQPath = fqPath;
	
			//firstline
			string[] firstLine = orgFQPath.Split(new char[]{'\n'}, 2);
			// Braces in the kept lines are doubled so string.Format leaves them literal. fqPath
			// must contain a newline, or firstLine[1] throws.
			string fqPathTemplate = "{0}\t{1}\n" + firstLine[1].Replace("{", "{{").Replace("}", "}}");
			//newline items (including name and is peer space)
			string[] nlFields = firstLine[0].Split('\t');
			string savedPeer = null;
			string name = nlFields[0];
			int isPeerSpace = Convert.ToInt32(nlFields[1]);
		
			//local
			if(string.Compare(peer, Environment.MachineName, true)==0 || peer.Trim().Length==0)
			{
				// For the local machine or a blank peer, the peer value itself becomes the first
				// field. A peer-space flag is normalised to MyPeerSpaceFlag, and other flags are
				// kept.
				fqPath = string.Format(fqPathTemplate, peer, FolderFlag.IsPeerSpace(isPeerSpace)?MyPeerSpaceFlag:isPeerSpace);
				return true;
			}

			if(peer.StartsWith(Environment.MachineName + @"\"))
			{
				// A peer written as MACHINE\instance must match an enumerated instance: the part
				// after the backslash becomes the first field with WorkSpaceFlag, so PC1\Work
				// gives "Work\t3\n". With no match, an error is shown and false is returned.
				ArrayList insts = ApplicationInstances.Enum();
				
				foreach(string inst in insts)
				{
					if(string.Compare(peer, inst, true) == 0)
					{
						fqPath = string.Format(fqPathTemplate, peer.Substring(peer.IndexOf('\\')+1), WorkSpaceFlag);
						return true;
					}
				}

				MessageBox.Show(string.Format(RC.Messages.ShortcutLocalSpaceGetFail, name), 
					RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			//remote
			foreach (DictionaryEntry de in EPeers.EnumPeersInfo())
			{
				// A remote entry matches when its value equals the peer. An exact key match on
				// name wins at once; otherwise the first matching key is kept as a standby.
				if(string.Compare(peer, de.Value.ToString(), true) == 0)
				{
					if(string.Compare(name, de.Key.ToString(), true) == 0)
					{
						fqPath = string.Format(fqPathTemplate, name, RemotePeerSpaceFlag);
						return true;
					} 
					else if(savedPeer == null || savedPeer.Length == 0)
					{
						savedPeer = de.Key.ToString();
					}
				}
			}
		
			//check if there is any standby peer
			if(savedPeer != null && savedPeer.Length > 0)
			{
				fqPath = string.Format(fqPathTemplate, savedPeer, RemotePeerSpaceFlag);
				return true;
			}

			string caption = string.Format(RC.Messages.ShortcutRemoteSpaceGetFail, peer);
			MessageBoxButtons button = MessageBoxButtons.OK;
			MessageBoxIcon icon = MessageBoxIcon.Error;
			// The user is asked whether to add the peer only when the edition supports peer
			// sharing; otherwise the box has just an OK button and cannot return Yes.
			if(Edition.Support(eFeature.PeerSharing))
			{
				caption += "\r\n\r\n" + RC.Messages.ShortcutSpaceAddConfirm;
				button = MessageBoxButtons.YesNo;
				icon = MessageBoxIcon.Exclamation;
			}

			if(DialogResult.Yes == MessageBox.Show(caption, RC.MainLayout.LansaRel, button, icon))
			{
				// Sends VERB_DISCOVERCAST with "peer;name" through a context menu on the desktop
				// root; any result other than S_OK makes the whole resolution run again.
				ShellFolder desktop = new ShellFolder (ShellFolder.RootPIDL, ShellFolder.RootPIDL);
				ContextMenu menu = new ContextMenu(desktop, (IntPtr[])null, 0);

				CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
				ici.cbSize = (uint)Marshal.SizeOf(ici);
				ici.verb = (int)VERB_DISCOVERCAST;
				ici.parameters = peer + ';' + name;
				if(menu.InvokeCommand(ref ici) != ResultCode.S_OK)
					return PreparePeer(peer, ref fqPath);
			}
			return false;
		}
		
		uint IContextMenu_0.InvokeCommand(IntPtr lptici)
		{
			CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
			ici.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(ici);
			// Reads the caller's window handle at byte offset 8 of CMINVOKECOMMANDINFO, after
			// cbSize and fMask. The menu item always maps to VERB_OPENCONTAINING.
			ici.hWnd = (IntPtr)System.Runtime.InteropServices.Marshal.ReadInt32(lptici, 8);
			ici.verb = (int)VERB_OPENCONTAINING;
			return InvokeCommand(ref ici);
		}
 
		private uint InvokeCommand(ref CMINVOKECOMMANDINFO ici)
		{
			Cursor.Current = Cursors.WaitCursor;
			if(!EPeers.IsLocalPeerAlive)
			{
				EPeers.InitLocalPeer();
			}
			// Each file is reread from disk instead of using the Load fields. A failed PreparePeer
			// or an empty PIDL stops the loop and skips later files while still returning S_OK; an
			// exception returns E_FAIL at once.
			for(int i=0; i<filesPath.Count; i++)
			{
				filePath = (string)filesPath[i];

				try
				{
					int isPeerSpace;
					string savedPeer, name;
					string folder;
					using (StreamReader f = File.OpenText(filePath))
					{
						name = f.ReadLine();
						isPeerSpace = Convert.ToInt32(f.ReadLine());
						savedPeer = f.ReadLine();
						folder = f.ReadToEnd();

						// For peer-space shortcuts only the first line, with its newline, is kept,
						// so PreparePeer sees an empty remainder.
						if(isPeerSpace != 0)
							folder = folder.Substring(0, folder.IndexOf('\n') + 1);
					}
				
					bool le = PreparePeer(savedPeer, ref folder);
					if(le == false)
						break;

					IntPtr folderPIDL = ShellFolder.GetPidlFromFQPath(folder, (isPeerSpace!=0), true);
					if(folderPIDL == IntPtr.Zero)
						break;

					IntPtr seldPIDL = PIDLManager.Copy(PIDLManager.GetLastItem(folderPIDL));

					IntPtr[] selectionPIDLs = new IntPtr[1];
					if(isPeerSpace == 0) //is a plain folder? then get its real parent folder
					{
						// For a plain folder, the folder itself is selected inside its parent, and
						// the full PIDL is freed once the parent ID is taken.
						selectionPIDLs[0] = PIDLManager.Copy(seldPIDL);
						IntPtr temp = folderPIDL;
						folderPIDL = PIDLManager.GetParentID(folderPIDL);
						PIDLManager.Delete(temp);
					}
					else
					{
						// For a peer space, the selection is a new item PIDL built from the
						// shortcut name and flag, carrying the peer index read from the target's
						// last item.
						selectionPIDLs[0] = PIDLManager.CreateItemPidl(name, isPeerSpace, 0, 0, 0, PIDLManager.GetPIDLData(seldPIDL).PeerIdx);
					}

					ShellFolder desktop = new ShellFolder (folderPIDL, seldPIDL);
					ContextMenu menu = new ContextMenu(desktop, selectionPIDLs, 1);
					
					// All three PIDLs are freed after the folder and menu objects are built; only
					// menu is used afterwards.
					PIDLManager.Delete(folderPIDL);
					PIDLManager.Delete(seldPIDL);
					PIDLManager.Delete(selectionPIDLs[0]);

					// VERB_OPENLOCALPEER from Resolve is kept; any other incoming verb is replaced
					// by VERB_OPENCONTAINING.
					if(ici.verb != (int)VERB_OPENLOCALPEER)
						ici.verb = (int)VERB_OPENCONTAINING;//don't put last line above since we need to check the flag.

					menu.InvokeCommand(ref ici);
				}
				catch(System.Exception e)
				{
					ExceptionWrapper.Show(e);
					return ResultCode.E_FAIL;
				}
			}
			Cursor.Current = Cursors.Default;
			return ResultCode.S_OK;
		}
		#endregion

		#region IShellExtInit implementation
		void IShellExtInit.Initialize (System.IntPtr pidlFolder, System.IntPtr lpdobj, uint hKeyProgID)
		{
			try
			{
				// filesPath is reset on every call, so a failure below leaves it empty rather than
				// holding an earlier selection.
				filesPath = new ArrayList();
	
				if(lpdobj != IntPtr.Zero)
				{
					Win32.Shell.IDataObject obj = (Win32.Shell.IDataObject)Marshal.GetObjectForIUnknown(lpdobj);
					FORMATETC fmt = new FORMATETC();
					fmt.cfFormat = CF.CF_HDROP;
					fmt.ptd = 0;
					fmt.dwAspect = DVASPECT.DVASPECT_CONTENT;
					fmt.lindex = -1;
					fmt.tymed = TYMED.HGLOBAL;
					
					STGMEDIUM med = new STGMEDIUM();
					if(obj.GetData(ref fmt, ref med) == 0) //Equals s_ok
					{
						// Index 0xFFFFFFFF makes DragQueryFile return the file count. For each
						// file, a zero-size call gives the name length, and the buffer adds room
						// for the terminator.
						for(uint i=0;  i<Win32.Shell.API.DragQueryFile (med.hGlobal, 0xFFFFFFFF, null, 0); i++)
						{
							uint charLen = Win32.Shell.API.DragQueryFile (med.hGlobal, i, null, 0) + 2;
							System.Text.StringBuilder fileName = new System.Text.StringBuilder((int)charLen);
							Win32.Shell.API.DragQueryFile (med.hGlobal, i, fileName, charLen);
							if(IsLansaRelShortcut(fileName.ToString()))
								filesPath.Add(fileName.ToString());
						}
					}
					// The medium and the data object are released even when GetData did not
					// succeed.
					Win32.Ole.API.ReleaseStgMedium (ref med);
					Marshal.ReleaseComObject(obj);
				}
			}
			catch{}
		}
		#endregion

		#region COM+ Registration and Unregistration
		[ComRegisterFunction]
		static void RegisterServer(string registrationKey)
		{
			try
			{
				// Maps .fslnk to the fslnkfile type and registers this class under the ShellEx key
				// named by that interface ID.
				using (Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".fslnk"))
				{
					root.SetValue("", "fslnkfile");
					root.CreateSubKey(@"ShellEx\{000214F9-0000-0000-C000-000000000046}").SetValue("", guid);
				}

				using (Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("fslnkfile"))
				{
					// IsShortcut makes the shell treat these files as shortcuts and NeverShowExt
					// hides the extension. The class is also registered as context menu and icon
					// handler for the type.
					root.SetValue("", RC.MainLayout.LansaRelShortcut);
					root.SetValue("EditFlags", 0x00000001);
					root.SetValue("IsShortcut", "");
					root.SetValue("NeverShowExt", "");
					root.CreateSubKey(@"shellex\ContextMenuHandlers\" + guid);
					root.CreateSubKey(@"shellex\IconHandler").SetValue("", guid);
				}
				
				// MayChangeDefaultMenu under this CLSID lets the shell call QueryContextMenu for
				// default-only queries, so the Open item can become the default.
				Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"CLSID\" + guid + @"\shellex\MayChangeDefaultMenu");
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
				// All three trees are deleted in one try block, so a missing key stops the later
				// deletions.
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(".fslnk");
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree("fslnkfile");
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + guid + @"\shellex");
			}
			catch (System.Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}
		#endregion
	}
}
