/*
 * Returns true only if the current user's registry value named after the option equals 1;
 * otherwise it returns false.
 */
using Microsoft.Win32;

namespace LansaRel.API 
{
	public class Options
	{
		public static bool Get (eOption option)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey (@"Software\TORTEZA\LansaRel\Options"))
				{
					if (key != null)
					{
						return ((int) key.GetValue(option.ToString(),0) == 1);
					}
				}
			} catch {}
			return false;
		}
	}
}
