/*
 * Queries Terminal Services on the local machine for its sessions and processes. Each public
 * method opens a server handle for the machine name, gets an array of structures from wtsapi32,
 * walks it by advancing a pointer one structure size at a time, and in finally frees the array and
 * closes the handle. Exceptions are swallowed, so any failure yields 0 or null instead of
 * throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.WTS
{
	public class API
	{

		[DllImport("wtsapi32", CharSet = CharSet.Auto, SetLastError = true)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static extern bool WTSEnumerateSessions(
			IntPtr ProcessIntPtr,
			int Reserved,
			uint Version,
			ref IntPtr ppSessionInfo,
			ref uint pCount);

		[DllImport("wtsapi32", CharSet = CharSet.Auto, SetLastError = true)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static extern bool WTSEnumerateProcesses(
			IntPtr ProcessIntPtr,
			int Reserved,
			uint Version,
			ref IntPtr ppProcessInfo,
			ref uint pCount);

		[DllImport("wtsapi32", SetLastError = true)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static extern IntPtr WTSOpenServer(
			[MarshalAs(UnmanagedType.LPStr)]String pServerName);

		[DllImport("wtsapi32", SetLastError = true)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static extern void WTSCloseServer(IntPtr hServer);

		[DllImport("wtsapi32", SetLastError = true)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		static extern void WTSFreeMemory(IntPtr pMemory);

		public static int GetActiveSessionsCount()
		{
			int ActiveSessions = 0;
			IntPtr RDPServer = IntPtr.Zero;
			IntPtr mSessPTR = IntPtr.Zero;
			IntPtr mProcPtr = IntPtr.Zero;

			uint mSessCount = 0;

			try
			{
				RDPServer = WTSOpenServer(Environment.MachineName);
				// The array is walked only when both the handle opens and enumeration succeeds;
				// otherwise the count stays 0.
				if (RDPServer != IntPtr.Zero && WTSEnumerateSessions(RDPServer, 0, 1, ref mSessPTR, ref mSessCount))
				{
					// Keeps the array's start address, because mSessPTR is advanced below and
					// WTSFreeMemory needs the original pointer.
					mProcPtr = mSessPTR;

					for (int i = 0; i < mSessCount; i++)
					{
						WTSSessionInfo SessionInfo = (WTSSessionInfo)Marshal.PtrToStructure(mSessPTR, typeof(WTSSessionInfo));
						// Element i is read at base + i * size, so element 2 of a 24-byte
						// structure is at base + 48.
						mSessPTR = mSessPTR + Marshal.SizeOf(SessionInfo);

						// Session 0 is excluded, so only active sessions with a nonzero id are
						// counted.
						if (SessionInfo.State == WTSConnectState.WTSActive && SessionInfo.SessionId > 0)
						{
							ActiveSessions++;
						}
					}
				}

			}
			catch
			{

			}
			finally
			{
				// Runs on success and failure alike, releasing the saved array start and the
				// server handle.
				WTSFreeMemory(mProcPtr);
				WTSCloseServer(RDPServer);
			}

			return ActiveSessions;
		}

		public static System.Diagnostics.Process GetProcessByName(string processName)
		{
			System.Diagnostics.Process process = null;
			IntPtr RDPServer = IntPtr.Zero;
			IntPtr mSessPTR = IntPtr.Zero;
			IntPtr mProcPtr = IntPtr.Zero;

			uint mSessCount = 0;

			try
			{
				RDPServer = WTSOpenServer(Environment.MachineName);

				if (RDPServer != IntPtr.Zero && WTSEnumerateProcesses(RDPServer, 0, 1, ref mSessPTR, ref mSessCount))
				{
					uint CurrentSessionId;

					// Only processes in the caller's own session are considered below.
					Kernel.API.ProcessIdToSessionId(Kernel.API.GetCurrentProcessId(), out CurrentSessionId);
					
					mProcPtr = mSessPTR;

					for (int i = 0; i < mSessCount; i++)
					{
						WTSProcessInfo SessionInfo = (WTSProcessInfo)Marshal.PtrToStructure(mSessPTR, typeof(WTSProcessInfo));
						mSessPTR = mSessPTR + Marshal.SizeOf(SessionInfo);

						// A match needs a nonzero pid, the same session and a case-insensitive
						// name match; break keeps the first one.
						if (SessionInfo.ProcessId != 0 && CurrentSessionId == SessionInfo.SessionId &&
							(String.Compare(processName, SessionInfo.pProcessName, true) == 0))
						{
							// If the process has exited meanwhile, GetProcessById throws, the
							// catch swallows it and null is returned.
							process = System.Diagnostics.Process.GetProcessById((int)SessionInfo.ProcessId);
							break;
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				WTSFreeMemory(mProcPtr);
				WTSCloseServer(RDPServer);
			}

			return process;
		}
	}
}
