using System;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace LansaRel.Win32.Net
{
	/// <summary>
	/// Connections to network shares under given credentials.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The share a path lies on: \\server\share for a UNC path, else the drive (X:).
		/// </summary>
		public static string GetNetPathRoot(string path)
		{
			if (path.StartsWith(@"\\"))
			{
				string[] parts = path.Substring(2).Split('\\');
				return @"\\" + parts[0] + (parts.Length > 1 ? @"\" + parts[1] : "");
			}
			return Path.GetPathRoot(path).TrimEnd('\\');
		}

		public static void AddConnection(string path, string username, string password)
		{
			AddConnection(path, username, password, false);
		}

		/// <summary>
		/// Connects the share of path with the credentials; force drops an existing connection to
		/// it first. Throws Win32Exception with the error code on failure.
		/// </summary>
		public static void AddConnection(string path, string username, string password, bool force)
		{
			string root = GetNetPathRoot(path);
			if (force)
				API.WNetCancelConnection2(root, 0, true);

			NETRESOURCE netResource = new NETRESOURCE();
			netResource.Scope = API.RESOURCE_GLOBALNET;
			netResource.Type = API.RESOURCETYPE_DISK;
			netResource.DisplayType = API.RESOURCEDISPLAYTYPE_SHARE;
			netResource.Usage = API.RESOURCEUSAGE_CONNECTABLE;
			netResource.RemoteName = root;

			int ret = API.WNetAddConnection2(netResource, password, username, 0);
			if (ret != 0)
				throw new Win32Exception(ret);
		}

		public static void RemoveConnection(string path)
		{
			API.WNetCancelConnection2(GetNetPathRoot(path), 0, false);
		}

		/// <summary>
		/// Drops the connection to the share of path even when files are open on it, and
		/// forgets it in the user profile.
		/// </summary>
		public static void RemoveAllConnection(string path)
		{
			API.WNetCancelConnection2(GetNetPathRoot(path), API.CONNECT_UPDATE_PROFILE, true);
		}

		/// <summary>
		/// Whether the share of path can be reached.
		/// </summary>
		public static bool CheckConnection(string path)
		{
			return Directory.Exists(GetNetPathRoot(path) + @"\");
		}

		/// <summary>
		/// Turns a path on a mapped drive into the UNC path of the share it maps.
		/// </summary>
		public static string GetConnection(string path)
		{
			string drive = GetNetPathRoot(path);
			int length = 260;
			StringBuilder remoteName = new StringBuilder(length);
			int ret = API.WNetGetConnection(drive, remoteName, ref length);
			if (ret != 0)
				throw new Win32Exception(ret);
			return remoteName.ToString() + path.Substring(drive.Length);
		}
	}
}
