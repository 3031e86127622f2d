using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Security;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;
using Xunit;

namespace LansaRel.Win32.Tests
{
	public class Win32Tests
	{
		// The record viewer's image lists (034 Utility) come from the shell's system image list;
		// there is none here, so the lookup returns no handle instead of throwing.
		[Fact]
		public void FileInfoLookupOfSystemImageListReturnsNoHandle()
		{
			SHFILEINFO shfi = new SHFILEINFO();
			IntPtr himl = Shell.API.SHGetFileInfo(".dll", (uint)FILE_ATTRIBUTE.NORMAL, ref shfi, Marshal.SizeOf(shfi),
				(uint)(SHGFI.USEFILEATTRIBUTES | SHGFI.SYSICONINDEX | SHGFI.SMALLICON));

			Assert.Equal(IntPtr.Zero, himl);
		}

		// Adding a document (016 Document) serialises on a named mutex open to everyone.
		[Fact]
		public void DocumentMutexIsTakenAndAnotherWaitTimesOut()
		{
			SecurityDescriptor securityDescriptor = new SecurityDescriptor();
			securityDescriptor.SetNullDacl(false);
			SecurityAttributes securityAttributes = new SecurityAttributes();
			securityAttributes.SecurityDescriptor = securityDescriptor;
			securityAttributes.InheridHandles = true;

			IntPtr mutex = Kernel.API.CreateMutex(securityAttributes, false, @"Global\-DocumentTest");
			Assert.NotEqual(IntPtr.Zero, mutex);
			Assert.Equal(0, Kernel.API.WaitForSingleObject(mutex, 1000));
			Assert.Equal(0x102, Kernel.API.WaitForSingleObject(mutex, 10));
			Assert.True(Kernel.API.ReleaseMutex(mutex));
		}

		// A local peer's actor (016 ActorLAN) is the logged-on account, found by name and shown by
		// its SID's account name.
		[Fact]
		public void AccountNameResolvesToSidAndBack()
		{
			Sid sid = new Sid(Environment.UserName);
			Assert.Equal(SID_NAME_USE.SidTypeUser, sid.Type);
			Assert.StartsWith("S-1-5-21-", sid.SidString);

			IntPtr pSid;
			Assert.True(Security.Win32.ConvertStringSidToSid(sid.SidString, out pSid));
			Sid back = new Sid(pSid);
			Security.Win32.LocalFree(pSid);
			Assert.Equal(Environment.UserName, back.AccountName);
		}

		// An unknown user name is reported with ERROR_NONE_MAPPED, which ActorLAN turns into its
		// user-not-found message.
		[Fact]
		public void UnknownAccountIsNotMapped()
		{
			Win32Exception e = Assert.Throws<Win32Exception>(() => new Sid("no-such-user-here"));
			Assert.Equal(1332, e.NativeErrorCode);
		}

		// The file dialog's view button (013 CreateButtonPopupMenu) lets a shell context menu fill
		// a popup menu and reads each item back: first the text length, then the text.
		[Fact]
		public void PopupMenuGivesBackTheItemsInserted()
		{
			IntPtr menu = User.API.CreatePopupMenu();
			MENUITEMINFO mii = new MENUITEMINFO();
			mii.cbSize = (uint)Marshal.SizeOf(mii);
			mii.fMask = (uint)(MenuMask.MIIM_STATE | MenuMask.MIIM_ID | MenuMask.MIIM_STRING | MenuMask.MIIM_FTYPE);
			mii.fState = (uint)MenuState.MFS_CHECKED;
			mii.wID = 7;
			mii.dwTypeData = "Détails";
			Assert.True(User.API.InsertMenuItem(menu, -1, true, ref mii));
			mii.fType = (uint)MenuType.MFT_SEPARATOR;
			mii.dwTypeData = null;
			Assert.True(User.API.InsertMenuItem(menu, 0, true, ref mii));
			Assert.Equal(2, User.API.GetMenuItemCount(menu));

			MENUITEMINFO read = new MENUITEMINFO();
			read.cbSize = mii.cbSize;
			read.fMask = mii.fMask;
			Assert.True(User.API.GetMenuItemInfo(menu, 1, true, ref read));
			read.dwTypeData = new string(' ', (int)++read.cch + 1);
			Assert.True(User.API.GetMenuItemInfo(menu, 1, true, ref read));
			Assert.Equal("Détails", read.dwTypeData);
			Assert.Equal((uint)MenuType.MFT_STRING, read.fType);
			Assert.Equal((uint)MenuState.MFS_CHECKED, read.fState);
			Assert.Equal(7u, User.API.GetMenuItemID(menu, 1));
			Assert.False(User.API.GetMenuItemInfo(menu, 2, true, ref read));
			Assert.True(User.API.DestroyMenu(menu));
			Assert.Equal(-1, User.API.GetMenuItemCount(menu));
		}

		// A context menu command (019 ContextMenu.InvokeCommand) is passed with its command offset
		// in the pointer-sized verb field, which the callee tests for a string pointer.
		[Fact]
		public void CommandInfoVerbFillsItsPointerSizedField()
		{
			CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
			ici.cbSize = (uint)Marshal.SizeOf(ici);
			ici.verb = 3;
			IntPtr p = Marshal.AllocHGlobal((int)ici.cbSize);
			for (int i = 0; i < ici.cbSize; i++)
				Marshal.WriteByte(p, i, 0xFF);
			Marshal.StructureToPtr(ici, p, false);
			IntPtr verb = Marshal.ReadIntPtr(p, (int)Marshal.OffsetOf(typeof(CMINVOKECOMMANDINFO), "verb"));
			Marshal.FreeHGlobal(p);
			Assert.Equal((IntPtr)3, verb);
		}

		// The shell view calls its browser's ICommDlgBrowser by vtable slot, after IUnknown's three.
		[Fact]
		public void CommDlgBrowserMethodsTakeTheShellsSlots()
		{
			Assert.Equal(3, Marshal.GetComSlotForMethodInfo(typeof(ICommDlgBrowser).GetMethod("OnDefaultCommand")));
			Assert.Equal(4, Marshal.GetComSlotForMethodInfo(typeof(ICommDlgBrowser).GetMethod("OnStateChange")));
			Assert.Equal(5, Marshal.GetComSlotForMethodInfo(typeof(ICommDlgBrowser).GetMethod("IncludeObject")));
		}
	}
}
