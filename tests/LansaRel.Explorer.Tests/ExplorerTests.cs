using System;
using System.Runtime.InteropServices;
using LansaRel.Explorer;
using LansaRel.Win32.Shell;
using Microsoft.Win32;
using Xunit;

namespace LansaRel.Explorer.Tests
{
	public class ShellFolderTests
	{
		/// <summary>
		/// Builds a full id list under the root; each step makes a new list and frees both parts,
		/// so the caller owns only the result.
		/// </summary>
		static IntPtr Path(params IntPtr[] items)
		{
			IntPtr pidl = PIDLManager.Copy(ShellFolder.RootPIDL);
			foreach (IntPtr item in items)
			{
				IntPtr next = PIDLManager.Concatinate(pidl, item);
				PIDLManager.Delete(pidl);
				PIDLManager.Delete(item);
				pidl = next;
			}
			return pidl;
		}

		[Fact]
		public void FolderFlagsComeFromTheIdList()
		{
			IntPtr pidl = Path(PIDLManager.CreateFolderPidl("Workspace", FolderFlag.Workspace, 0),
				PIDLManager.CreateFolderPidl("Intray", FolderFlag.Intray, 0),
				PIDLManager.CreateFolderPidl("Letters", FolderFlag.VirtualFolder, 0));
			ShellFolder folder = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));

			Assert.Equal(FolderFlag.VirtualFolder, folder.Flag);
			// Both root flags report Intray, the second item, not Workspace.
			Assert.Equal(FolderFlag.Intray, folder.RootFlag);
			Assert.Equal(FolderFlag.Intray, folder.MainRootFlag);
			Assert.Equal("Workspace\\Intray\\Letters", PIDLManager.GetFullPath(folder.pidlFQ));
			PIDLManager.Delete(pidl);
		}

		[Fact]
		public void DocumentsCanBeRenamedFoldersCannot()
		{
			ShellFolder folder = new ShellFolder(ShellFolder.RootPIDL, IntPtr.Zero);
			IntPtr doc = PIDLManager.CreateItemPidl("a.txt", 7, 10L, 0, 1, 0);
			IntPtr space = PIDLManager.CreateFolderPidl("Document Space", FolderFlag.DocumentSpace, 0);

			// In/out masks: the call clears requested bits the item lacks, so the document keeps
			// 0x10 and the folder loses it.
			uint docAttr = 0x10, spaceAttr = 0x10 | 0x100;
			folder.GetAttributesOf(1, new IntPtr[] { doc }, ref docAttr);
			folder.GetAttributesOf(1, new IntPtr[] { space }, ref spaceAttr);

			Assert.Equal(0x10u, docAttr);
			Assert.Equal(0x100u, spaceAttr);
			// A folder is not renamed through the folder (no CANRENAME above).
			IntPtr result = IntPtr.Zero;
			// A nonzero HRESULT means the rename was refused.
			Assert.NotEqual(0u, folder.SetNameOf(IntPtr.Zero, space, "x", 0, ref result));
			PIDLManager.Delete(doc);
			PIDLManager.Delete(space);
		}

		[Fact]
		public void FoldersSortBeforeDocumentsAndNamesIgnoreCase()
		{
			IntPtr doc = PIDLManager.CreateItemPidl("a.txt", 1, 1L, 0, 1, 0);
			IntPtr folder = PIDLManager.CreateFolderPidl("z", FolderFlag.VirtualFolder, 0);
			IntPtr upper = PIDLManager.CreateFolderPidl("Z", FolderFlag.VirtualFolder, 0);

			// A folder sorts below a document whatever their names.
			Assert.True(ShellFolder.COMPARE_IDS(0, folder, doc) < 0);
			Assert.Equal(0, ShellFolder.COMPARE_IDS(0, folder, upper));

			STRRET name = new STRRET();
			new ShellFolder().GetDisplayNameOf(doc, 0, ref name);
			Assert.Equal("a.txt", Marshal.PtrToStringUni(name.oleStr));
			// The STRRET string is CoTaskMem memory the caller frees.
			Marshal.FreeCoTaskMem(name.oleStr);
		}
	}

	public class EPeersTests
	{
		[Fact]
		public void RegisteredSpacesAreListedAndRemoved()
		{
			string name = "TestSpace" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// A random peer name keeps runs from colliding in the registry.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Peers\" + name))
				key.SetValue("PeerServer", "server1");

			Assert.True(EPeers.Exist(name));
			Assert.Equal("server1", EPeers.EnumPeersInfo()[name]);
			Assert.True(EPeers.RemovePeer(name));
			Assert.False(EPeers.Exist(name));
			// Removing a peer that is not there returns false.
			Assert.False(EPeers.RemovePeer(name));
		}
	}

	public class ProgressDialogTests
	{
		[Fact]
		public void EndStopsTheCommandLoop()
		{
			// The loop tests IsActive, so End after the second item stops it before the third.
			ProgressDialog prgs = new ProgressDialog(3, 1, "from", "to", -1, -1);
			int done = 0;
			for (int i = 0; i < prgs.Count && prgs.IsActive; i++)
			{
				prgs.Current = "item" + i;
				prgs.Inc();
				if (++done == 2)
					prgs.End();
			}
			Assert.Equal(2, done);
			Assert.False(prgs.IsActive);
		}
	}
}
