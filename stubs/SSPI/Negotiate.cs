// Stand-in for the Windows SSPI (secur32 AcquireCredentialsHandle / AcceptSecurityContext) wrapper
// that 029's Negotiate authentication uses. There is no SSPI here: acquiring the server credential
// fails as Windows does when the security package is missing (SEC_E_SECPKG_NOT_FOUND), so every
// Negotiate logon is refused.
using System;
using System.ComponentModel;

namespace LansaRel.WebServer.Negotiate
{
	public enum Package
	{
		Negotiate
	}

	public class ServerContext
	{
		public ServerContext(Credential.ServerCredential credential, byte[] token)
		{
			throw new Win32Exception(unchecked((int)0x80090305));
		}

		public bool ContinueProcessing { get { return false; } }

		public byte[] Token { get { return null; } }

		public IntPtr ClientSecurityToken { get { return IntPtr.Zero; } }

		public string Name { get { return null; } }

		public void Accept(byte[] token)
		{
			throw new Win32Exception(unchecked((int)0x80090305));
		}
	}
}

namespace LansaRel.WebServer.Negotiate.Credential
{
	public class ServerCredential
	{
		public ServerCredential(Package package)
		{
			throw new Win32Exception(unchecked((int)0x80090305));
		}
	}
}
