/*
 * Attaches shell autocompletion to an edit window, given by its handle, with suggestions drawn
 * from an EnumString built either from a list of values or from a path string. Both constructors
 * set the default options before calling Init, and AddString adds to the same EnumString that the
 * shell object reads.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace LansaRel.Controls
{
	/// <summary>
	/// AutoComplete
	/// </summary>
	public class AutoComplete
	{
		LansaRel.Win32.Shell.IAutoComplete2 iautoComplete2;
		EnumString enumString;

		public uint options;
		/// <summary>
		/// Setting the property pushes the value to the shell object at once; writing the field
		/// directly only changes the stored value.
		/// </summary>
		public uint Options {get{return options;} set{options=value; iautoComplete2.SetOptions(options); }}


		public AutoComplete(IntPtr hEdit, ArrayList values)
		{
			options = (uint)(ACO.AUTOSUGGEST | ACO.AUTOAPPEND | ACO.UPDOWNKEYDROPSLIST);
			enumString = new EnumString(values);
			Type autoCompleteType = typeof(ShellAutoComplete); // CLSID_AutoComplete {00BB2763-6A77-11D0-A535-00C04FD7D062}: no COM here, see stubs/AutoComplete

			iautoComplete2 = (LansaRel.Win32.Shell.IAutoComplete2)
						Activator.CreateInstance(autoCompleteType);
			iautoComplete2.SetOptions(Options);
			iautoComplete2.Init(hEdit, enumString, null, null);
		}

		public AutoComplete(IntPtr hEdit, String regKeyPath)
		{
			options = (uint)(ACO.AUTOSUGGEST | ACO.AUTOAPPEND | ACO.UPDOWNKEYDROPSLIST);
			enumString = new EnumString(regKeyPath);
			Type autoCompleteType = typeof(ShellAutoComplete); // CLSID_AutoComplete, as above

			iautoComplete2 = (LansaRel.Win32.Shell.IAutoComplete2)
				Activator.CreateInstance(autoCompleteType);
			iautoComplete2.SetOptions(Options);
			iautoComplete2.Init(hEdit, enumString, null, null);
		}

		public bool AddString(string strValue) 
		{
			return enumString.Add(strValue);
		}
	}
}
