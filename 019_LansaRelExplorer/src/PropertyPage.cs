namespace LansaRel.Explorer
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	///////////////////////////////////////////////

	public class PropertyPage
	{
		/// <summary>
		/// Holds every page so its delegates stay reachable while the native sheet can call them;
		/// each entry is dropped on PSPCB_RELEASE.
		/// </summary>
		static private System.Collections.ArrayList arrKeepAlive = new System.Collections.ArrayList();
		/// <summary>
		///		Property sheet delegate
		/// </summary>
		protected Win32.ComCtl.DialogProc dlgProc;
		/// <summary>
		///		Property sheet delegate
		/// </summary>
		protected Win32.ComCtl.Callback callback;
		/// <summary>
		///		Property sheet dialog template
		/// </summary>
		protected IntPtr	dlgTemplate;
		/// <summary>
		///		Property sheet dialog handle
		/// </summary>
		protected IntPtr	hWnd; 
		/// <summary>
		///		Control inside
		/// </summary>
		protected UserControl parentUC;

		/// <summary>
		///		Property sheet title
		/// </summary>
		private string	title;	
		/// <summary>
		///		Property sheet name
		/// </summary>
		private string	controlName;	
		/// <summary>
		///		icon
		/// </summary>
		private IntPtr	hIcon;	
		/// <summary>
		///		function pointer for callback
		/// </summary>
		private IntPtr	lpfn;	
		/// <summary>
		///		control
		/// </summary>
		private object control;
		/// <summary>
		///		parameter - pidl to folder.
		/// </summary>
		private IntPtr	lParam;	
		//------------------------------------

		public PropertyPage(string title, IntPtr hIcon, string controlName, IntPtr lpfn, IntPtr lParam)
		{
			// Stored in fields so the marshalled function pointers outlive this constructor.
			this.dlgProc = new Win32.ComCtl.DialogProc(PropPageDialogProc);
			this.callback = new Win32.ComCtl.Callback(PropPageCallback);
			this.dlgTemplate = IntPtr.Zero;

			// Save params
			this.title = title;
			this.controlName = controlName;
			this.hIcon = hIcon;
			this.lpfn = lpfn;
			this.lParam = lParam;
			
			AddPropertySheetPage();
			arrKeepAlive.Add(this); // to prevent from distroying
		}
		//------------------------------------

		//---------------- Properties ------------

		private IntPtr DialogTemplate
		{
			get
			{
				// The template is built once and then reused.
				if (this.dlgTemplate != IntPtr.Zero)
					return this.dlgTemplate;

				// Create template
				Win32.Winbase.DLGTEMPLATE dlgtemp = new Win32.Winbase.DLGTEMPLATE();
				dlgtemp.cx = 235; // width
				dlgtemp.cy = 220; // height
				dlgtemp.style = Win32.Winbase.DS.DS_SETFONT;
				dlgtemp.fontPointSize = 8;
				// DS_SETFONT requires the typeface name to follow the fixed template as a
				// null-terminated UTF-16 string, which line 547 copies right after the struct.
				Byte [] bByte = StringToByteArray("MS Shell Dlg"); // Font name
				int Size = Marshal.SizeOf(typeof(Win32.Winbase.DLGTEMPLATE));

				// Init our reserved template memory
				this.dlgTemplate	= Marshal.AllocHGlobal(Size + bByte.Length);
				Marshal.StructureToPtr(dlgtemp, this.dlgTemplate, false);
				Marshal.Copy(bByte, 0, this.dlgTemplate + Size, bByte.Length);
				return this.dlgTemplate;
			}
		}

		
		//------------------------------------

		public bool PropPageDialogProc(IntPtr hwndDlg, Win32.User.WM msg, IntPtr wParam, IntPtr lParam)
		{
			switch(msg)
			{
				case Win32.User.WM.WM_PAINT:
					if (control != null)
						((UserControl)control).Refresh();
				break;

				case Win32.User.WM.WM_NOTIFY:
				try
				{
					// Reads the notification code after NMHDR's hwndFrom and idFrom, each
					// pointer-sized.
					int notify = Marshal.ReadInt32(lParam, 2 * IntPtr.Size);
					if (notify == Win32.ComCtl.PSN.PSN_APPLY && control != null)
					{
						// The control must expose a public OnApply returning bool. A missing
						// method throws and is handled below as a failed apply.
						bool result = (bool)control.GetType().InvokeMember("OnApply", System.Reflection.BindingFlags.InvokeMethod, null, control, null);
						if (!result)
						{
							// A dialog procedure returns values through DWL_MSGRESULT; returning
							// true makes the sheet read it, and a non-zero value keeps the sheet
							// open.
							Win32.User.API.SetWindowLongA(hwndDlg.ToInt32(), Win32.User.WindowLongs.DWL_MSGRESULT, 1);
							return true;
						}
					}
				}
				catch
				{	
					Win32.User.API.SetWindowLongA(hwndDlg.ToInt32(), Win32.User.WindowLongs.DWL_MSGRESULT, 1);
					return true;
				}
				break;


				case Win32.User.WM.WM_INITDIALOG:
					try
					{	
						System.Reflection.Assembly Assm = System.Reflection.Assembly.GetExecutingAssembly();
						// The class is looked up by name in this assembly's LansaRel.Explorer
						// namespace and needs a parameterless constructor. Any failure to find or
						// create it makes the page return false.
						System.Type controlType = Assm.GetType("LansaRel.Explorer." + this.controlName);
						control = Activator.CreateInstance(controlType);
						hWnd = ((UserControl)control).Handle;
						// Places the control inside the page (a Windows Forms window of the host).
						Control.FromHandle(hwndDlg).Controls.Add((UserControl)control);
					}
					catch
					{	
						return false;
					}
				break;

				default:
					return false;
			}
			return false;
		}
		//------------------------------------

		public uint PropPageCallback(IntPtr hwnd, Win32.ComCtl.PSPCB uMsg, IntPtr lParam)
		{
			switch (uMsg)
			{
				case Win32.ComCtl.PSPCB.PSPCB_RELEASE:
					arrKeepAlive.Remove(this);
					break;

				case Win32.ComCtl.PSPCB.PSPCB_CREATE:
					// A non-zero return lets the page be created.
					return 1;
			}
			return 0;
		}
		//------------------------------------

		/// <summary>
		/// Converts a string to a byte array together with a termination char.
		/// </summary>
		/// <param name="input">The string what should be converted.</param>
		/// <returns>The resulted byte array.</returns>
		protected Byte[] StringToByteArray(string input)
		{
			int i;
			int size = input.Length;

			// reserve place for 2 terminate characters.
			Byte[] arr = new Byte[((size+1) * 2)];

			char[] charArr = input.ToCharArray();

			int index = 0;
			for (i = 0; i < size; i++)
			{
				// cast it down to 8-bit
				arr[index++] = (Byte)charArr[i];
				arr[index++] = 0;
			}

			// terminate the string
			arr[index++] = 0;
			arr[index] = 0;

			return arr;
		}
		//------------------------------------

		private void AddPropertySheetPage()
		{
			Win32.ComCtl.PROPSHEETPAGE psp = new Win32.ComCtl.PROPSHEETPAGE();
			psp.dwSize = Marshal.SizeOf(typeof(Win32.ComCtl.PROPSHEETPAGE));
			psp.hInstance = IntPtr.Zero;
			// PSP_DLGINDIRECT means pResource points to the in-memory template instead of a
			// resource id.
			psp.dwFlags = Win32.ComCtl.PSP.PSP_USEREFPARENT | Win32.ComCtl.PSP.PSP_DLGINDIRECT;
			psp.pResource = DialogTemplate;
			psp.lParam = IntPtr.Zero;
			psp.pszTitle = this.title;
			psp.hIcon = hIcon;
			psp.pfnDlgProc = dlgProc;
 			psp.pfnCallback = callback;

			// Icon and title flags are set only when those values are supplied.
			if (hIcon != IntPtr.Zero)
			{
				psp.dwFlags |= Win32.ComCtl.PSP.PSP_USEHICON;
			}
			if (title != null)
			{
				psp.dwFlags |= Win32.ComCtl.PSP.PSP_USETITLE;
			}

			IntPtr hPage = Win32.ComCtl.API.CreatePropertySheetPage(ref psp);
			// Hands the page to the shell's add-page function together with its lParam.
			Win32Wrapper.API.AddPropertySheetPage(lpfn, hPage, lParam);
		}
	}
}
