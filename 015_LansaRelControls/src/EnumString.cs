/*
 * Supplies strings through IEnumString, either from a caller's ArrayList or from a history read
 * out of HKEY_CURRENT_USER. The history is stored as values named "0", "1" and so on; loading
 * stops at the first missing number and skips empty strings. Add appends under the name equal to
 * the current count. Next, Skip and Reset share the single itemIndex cursor.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using LansaRel.Win32.Shell;
using Microsoft.Win32;

namespace LansaRel.Controls
{
	/// <summary>
	/// Summary description for EnumString.
	/// </summary>
	public class EnumString: IEnumString 
	{

		private string regPath;
		private ArrayList  historyItems;
		private int itemIndex;

		public EnumString(string regKeyPath)
		{
			regPath = regKeyPath;
			historyItems = new	ArrayList	();
			itemIndex = 0;

			GetHistoryList();
		}

		public EnumString(ArrayList values)
		{
			historyItems = values;
			itemIndex = 0;
		}

		private void GetHistoryList ()
		{
			if (regPath != null)
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath);
				if (key != null)
				{
					int item = 0;
					object value;
					// Loading stops at the first absent index, so a gap hides every later value.
					while((value = key.GetValue(item.ToString(), null)) != null)
					{
						if (value.ToString() != "")
							historyItems.Add (value.ToString());
						item ++;

					}
					key.Close ();
				}
			}
		}

		
		public bool	Add 						(string strValue)
		{
			if ((regPath != null)&&(strValue != null)&&(strValue != "")&&(historyItems.IndexOf(strValue) == -1))
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);
				key.SetValue (historyItems.Count.ToString(), strValue);
				key.Close 	();
				historyItems.Add 	(strValue);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns 0 when all celt strings were fetched and 1 when the list ran out first, setting
		/// pceltFetched in both cases. Each string is allocated with StringToCoTaskMemUni for the
		/// receiver to free.
		/// </summary>
		public uint Next(int celt, [In, Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] rgelt, out int pceltFetched)
		{
			pceltFetched = 0;
			int i;
			for (i = 0; i < celt; i++)
			{
				if (itemIndex >= historyItems.Count)
				{
					pceltFetched = i;
					return 1;
				}
				rgelt[i] = Marshal.StringToCoTaskMemUni(historyItems[itemIndex].ToString ());
				itemIndex ++;
			}
			pceltFetched = i;
			return 0;
		}

		public uint Skip(int celt)
		{
			itemIndex += celt;
			return 0;
		}

		public uint Reset()
		{
			itemIndex = 0;
			return 0;
		}

		public uint Clone(out IEnumString ppenum)
		{
			ppenum = null;
			return E.OUTOFMEMORY;
		}
	}
}
