using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ComReg
{
	/// <summary>
	/// Puts an assembly into the global assembly cache through fusion's IAssemblyCache.
	/// </summary>
	internal class FusionInstall
	{
		[DllImport("fusion.dll")]
		static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);

		/// <summary>
		/// True when installed; otherwise errorMessage holds the system text of the HRESULT.
		/// </summary>
		internal static bool AddAssemblyToCache(string assemblyPath, out string errorMessage)
		{
			IAssemblyCache cache;
			int hr = CreateAssemblyCache(out cache, 0);
			// 2 is IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH: a copy already in the cache is replaced.
			if (hr == 0)
				hr = cache.InstallAssembly(2, assemblyPath, IntPtr.Zero);
			errorMessage = "";
			if (hr != 0)
			{
				StringBuilder buffer = new StringBuilder(1024);
				FusionHelper.FormatMessage(FusionHelper.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, hr, 0, buffer, buffer.Capacity, IntPtr.Zero);
				errorMessage = buffer.ToString();
			}
			return hr == 0;
		}
	}
}
