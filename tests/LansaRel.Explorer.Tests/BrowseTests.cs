using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.IO;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using LansaRel.Win32.Shell;
using Xunit;

namespace LansaRel.Explorer.Tests
{
	[Collection("Explorer")]
	public class BrowseTests
	{
		readonly ExplorerFixture core;

		public BrowseTests(ExplorerFixture core)
		{
			this.core = core;
		}

		static List<string> Names(ShellFolder folder, SHCONTF what)
		{
			IEnumIDList items;
			Assert.Equal(0u, folder.EnumObjects(IntPtr.Zero, (uint)what, out items));
			List<string> names = new List<string>();
			IntPtr[] item = new IntPtr[1];
			int fetched;
			while (items.Next(1, item, out fetched) == 0 && fetched == 1)
				names.Add(PIDLManager.GetPIDLData(item[0]).Name);
			return names;
		}

		[Fact]
		public void TheRootListsTheDocumentSpace()
		{
			Assert.Contains(RC.MainLayout.DocumentSpace, Names(new ShellFolder(), SHCONTF.FOLDERS));
		}

		[Fact]
		public void AnAddedDocumentIsListedInTheDocumentSpace()
		{
			string file = Path.Combine(Path.GetTempPath(), "browse" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			System.IO.File.WriteAllText(file, "browse");
			core.Peer.Documents.Add(file);

			// Viewed by nothing, the space lists its documents itself (by document type, a file
			// of a type no document type claims has no folder).
			FolderInfo spaceInfo = FoldersInfo.GetFolderInfo(RC.MainLayout.DocumentSpace);
			spaceInfo.SetViewBy(-1, -1);
			IntPtr pidl = ShellFolder.GetPidlFromFolderInfo(spaceInfo);
			ShellFolder space = new ShellFolder(pidl, PIDLManager.GetLastItem(pidl));
			Assert.Contains(Path.GetFileName(file), Names(space, SHCONTF.FOLDERS | SHCONTF.NONFOLDERS));
			PIDLManager.Delete(pidl);
		}

		[Fact]
		public void AnUnknownSpaceIsNotConnected()
		{
			Assert.Equal(-1, EPeers.GetPeer("NoSuchSpace" + Guid.NewGuid().ToString("N").Substring(0, 6)));
		}

		[Fact]
		public void AnUnknownFolderPathGivesNoIdList()
		{
			Assert.Equal(IntPtr.Zero, ShellFolder.GetPidlFromFolderInfo(FoldersInfo.GetFolderInfo("No such folder")));
		}
	}
}
