using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LansaRel.Win32.Kernel;
using LansaRel.Win32.Security;
using LansaRel.Win32.Shell;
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
	}
}
