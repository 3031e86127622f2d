/*
 * Reads per-user option flags from the registry into a static cache on first use, with
 * DisplayListView defaulting to 1, and writes changes to both the cache and the registry;
 * Initialize drops the cache to force a reload.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace LansaRel.MSOutlook
{
	#region Options class

	internal class Options
	{
		private static int[] options;

		private static int get(eOption option)
		{
			if (options == null)
			{
				options = new int[(int)eOption.All];
				options[(int)eOption.DisplayListView] = 1;
		
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\TORTEZA\LansaRel\Outlook\Options");
				if (key != null)
				{
					for(int i = 0; i < (int)eOption.All; i++)
					{
						try
						{
							// Missing values keep their default; a non-int value makes the cast
							// throw, and that option keeps its default.
							options[i] = (int) key.GetValue(((eOption)i).ToString(), options[i]);
						}
						catch {}
					}
					key.Close();
				}
			}
			return options[(int)option];
		}

		public static bool Get(eOption option)
		{
			return (get(option) != 0);
		}

		public static void Set(eOption option, bool value)
		{
			try
			{
				if (options == null)
					get(option);
				RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TORTEZA\LansaRel\Outlook\Options");
				key.SetValue(option.ToString(), options[(int)option] = ((value == true) ? 1 : 0));
				key.Close();
			}
			catch {}
		}

		internal static void Initialize()
		{
			options = null;
		}
	}
	#endregion
}
