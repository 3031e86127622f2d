// Stand-in for the shell's AutoComplete object (CLSID_AutoComplete, IAutoComplete2), which
// LansaRel.Controls.AutoComplete attaches to an edit control. It hands the strings of the given
// IEnumString to the WinForms TextBox behind the window handle as its completion list; with no
// list it completes from the file system. Built into LansaRel.Controls beside AutoComplete.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel.Win32.Shell;

namespace LansaRel.Controls
{
	[Guid("00BB2763-6A77-11D0-A535-00C04FD7D062")]
	public class ShellAutoComplete : IAutoComplete2
	{
		private TextBox textBox;
		private uint options;

		public UInt32 Init(IntPtr hwndEdit, Object punkACL, String pwszRegKeyPath, String pwszQuickComplete)
		{
			textBox = Control.FromHandle(hwndEdit) as TextBox;
			if (textBox == null)
				return 0x80070057; // E_INVALIDARG
			IEnumString list = punkACL as IEnumString;
			if (list == null)
				textBox.AutoCompleteSource = AutoCompleteSource.FileSystem;
			else
			{
				AutoCompleteStringCollection strings = new AutoCompleteStringCollection();
				IntPtr[] one = new IntPtr[1];
				int fetched;
				// A source that fails (as an EnumString made from no list does) gives no
				// suggestions, as a failing COM call does for the shell.
				try
				{
					list.Reset();
					while (list.Next(1, one, out fetched) == 0 && fetched == 1)
					{
						strings.Add(Marshal.PtrToStringUni(one[0]));
						Marshal.FreeCoTaskMem(one[0]);
					}
				}
				catch (NullReferenceException)
				{
				}
				textBox.AutoCompleteCustomSource = strings;
				textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			}
			return SetOptions(options);
		}

		public UInt32 Enable(Boolean fEnable)
		{
			return SetOptions(fEnable ? options : (uint)ACO.NONE);
		}

		public UInt32 SetOptions(UInt32 dwFlag)
		{
			options = dwFlag;
			if (textBox != null)
			{
				bool suggest = (dwFlag & (uint)ACO.AUTOSUGGEST) != 0, append = (dwFlag & (uint)ACO.AUTOAPPEND) != 0;
				textBox.AutoCompleteMode = suggest && append ? AutoCompleteMode.SuggestAppend
					: suggest ? AutoCompleteMode.Suggest : append ? AutoCompleteMode.Append : AutoCompleteMode.None;
			}
			return 0;
		}

		public UInt32 GetOptions(out UInt32 pdwFlag)
		{
			pdwFlag = options;
			return 0;
		}
	}
}
