/*
 * Declares P/Invoke bindings into Kernel32, Shell32, netapi32 and user32, along with the enums and
 * structures they marshal. They cover named semaphores, the folder browse dialog, network server,
 * user and workstation queries, and window messages. The managed FormatMessage turns a Win32 error
 * code into the system's message text.
 */
using System;
using System.Runtime.InteropServices;

namespace FileSepherSetup
{
	/// <summary>
	/// Summary description for win32api.
	/// </summary>
	public class Win32Api
	{
		#region Win32 API methods
        /// <summary>
        /// With FORMAT_MESSAGE_ALLOCATE_BUFFER set, the system allocates the text buffer itself and
        /// writes its address into lpBuffer, so nSize acts as a minimum size.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint="FormatMessage")]internal static extern uint FormatMessage ( uint dwFlags, IntPtr lpSource,uint dwMessageId,uint dwLanguageId, ref IntPtr lpBuffer, uint nSize, IntPtr Arguments); 
		/// <summary>
		/// CreateSemaphore and OpenSemaphore return zero on failure, and ReleaseSemaphore reports
		/// the count held before the release.
		/// </summary>
		[DllImport("Kernel32.dll",EntryPoint="CreateSemaphore")]public static extern IntPtr CreateSemaphore(IntPtr lpSemaphoreAttributes,int lInitialCount,int lMaximumCount,string lpName); 
		[DllImport("Kernel32.dll",EntryPoint="ReleaseSemaphore")]public static extern bool ReleaseSemaphore(IntPtr hSemaphore,int lReleaseCount,ref int lpPreviousCount); 
		[DllImport("Kernel32.dll",EntryPoint="WaitForSingleObject")]public static extern int WaitForSingleObject(IntPtr hHandle,int dwMilliseconds); 
		[DllImport("Kernel32.dll",EntryPoint="OpenSemaphore")]public static extern IntPtr OpenSemaphore(int dwDesiredAccess,bool bInheritHandle,string lpName); 
		
		/// <summary>
		/// SHBrowseForFolder returns an item ID list pointer, or zero if the user cancels.
		/// SHGetPathFromIDList turns that pointer into a path, so its StringBuilder needs room for
		/// MAX_PATH characters.
		/// </summary>
		[DllImport("Shell32.dll",CharSet=CharSet.Auto,SetLastError=true)]public static extern IntPtr SHBrowseForFolder(ref BROWSEINFO bi); 
		[DllImport("Shell32.dll",CharSet=CharSet.Auto,SetLastError=true)]public static extern bool SHGetPathFromIDList(IntPtr pidl,System.Text.StringBuilder Path);
		[DllImport("Shell32.dll",CharSet=CharSet.Auto)]public static extern int SHGetSpecialFolderPath(IntPtr hwndOwner,System.Text.StringBuilder Path,int nFolder,bool fCreate);
		
	
		/// <summary>
		/// At level 101, bufptr receives an array of SERVER_INFO_101 entries, of which entriesread
		/// are valid, filtered by the ServerType bits. That array belongs to netapi32 and goes back
		/// through NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32.dll",EntryPoint="NetServerEnum")]internal static extern uint NetServerEnum(IntPtr servername,uint level,ref IntPtr bufptr,uint prefmaxlen,ref uint entriesread,ref uint totalentries, ServerType servertype, IntPtr domain, ref uint resume_handle);
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]internal static extern uint NetUserGetInfo(IntPtr servername, IntPtr username, uint level, ref IntPtr buf);
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)] public static extern uint NetGetDCName(IntPtr servername, IntPtr domainname, out string bufptr);
		[DllImport("netapi32.dll",EntryPoint="NetApiBufferFree")]internal static extern void NetApiBufferFree(IntPtr bufptr);
		[DllImport("netapi32.dll",EntryPoint="NetWkstaGetInfo")]internal static extern uint NetWkstaGetInfo(IntPtr servername,uint level,ref IntPtr wrkInfo);
		
        [DllImport("user32.dll",CharSet=CharSet.Auto,SetLastError=false)]public static extern int SendMessage (IntPtr hWnd, int msg,int wParam,int lParam);

		#endregion
		#region Win32 API custom functions
		public static string FormatMessage ( uint code )
		{
			IntPtr msg = IntPtr.Zero;
			uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
			uint lang = 1024;
			// 0x100 | 0x1200 gives 0x1300, which allocates the buffer, reads from the system
			// message table and leaves %1-style inserts unexpanded.
			uint flags = FORMAT_MESSAGE_ALLOCATE_BUFFER | 0x00001200;// FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_FROM_SYSTEM;
			// The return value is not checked, so when the code has no message, msg stays zero and
			// PtrToStringAnsi yields null.
			FormatMessage ( flags,IntPtr.Zero ,code , lang ,ref msg ,1024 ,IntPtr.Zero );
			// The import sets no CharSet, so the ANSI FormatMessageA is bound and the text is read
			// as ANSI.
			return Marshal.PtrToStringAnsi ( msg);
		}
		#endregion

		#region Constants for Win32 API
		/// <summary>
		/// These flags are OR-ed into BROWSEINFO.ulFlags, and USENEWUI is 64 | 16 = 80, the
		/// resizable dialog with an edit box.
		/// </summary>
		[Flags()]public enum BIF :uint 
		{
			RETURNONLYFSDIRS		=1,
			DONTGOBELOWDOMAIN		=2,  
			STATUSTEXT				=4,
			RETURNFSANCESTORS		=8,
			EDITBOX					=16,
			VALIDATE				=32,
			NEWDIALOGSTYLE			=64,
			USENEWUI				=(NEWDIALOGSTYLE|EDITBOX), //80
			BROWSEINCLUDEURLS		=128,
			UAHINT					=256,
			NONEWFOLDERBUTTON		=512,
			NOTRANSLATETARGETS		=1024,
			BROWSEFORCOMPUTER		=4096,
			BROWSEFORPRINTER		=8192,
			BROWSEINCLUDEFILES		=16384,
			SHAREABLE				=32768
		};

		/// <summary>
		/// A delegate passed through lpfn must stay referenced for as long as the dialog runs,
		/// since native code holds only the function pointer.
		/// </summary>
		public delegate int BFFCALLBACK(IntPtr hwnd,uint uMsg,IntPtr lParam,IntPtr lpData);    
			public struct BROWSEINFO
		{		
			public IntPtr hwndOwner;			//HWND - owner window for the dialog box
			public IntPtr pidlRoot;				//LPCITEMIDLIST - root location of the tree to be browsed (NULL == desktop)
			[MarshalAs(UnmanagedType.LPTStr)] public string pszDisplayName; //LPTSTR - buffer to receive the display name of the folder
			[MarshalAs(UnmanagedType.LPTStr)] public string lpszTitle;		//LPCTSTR - title of the dialog box
			public BIF ulFlags;					//UINT - dialog box options
			[MarshalAs(UnmanagedType.FunctionPtr)] public BFFCALLBACK  lpfn;				//UINT (CALLBACK *lpfn)( HWND hwnd, UINT uMsg, LPARAM lParam, LPARAM lpData);  - callback function
			public IntPtr lParam;				//LPARAM - application-defined value passed to callback function
			public int iImage;					//int - retrieved icon image
		};
		#endregion
		#region Structures for API calls RELATED TO NET

		public enum WindowsUserPrivilage : uint 
		{
			USER_PRIV_GUEST=0,
			USER_PRIV_USER=1,
			USER_PRIV_ADMIN=2
		} ;
		
			/// <summary>
			/// Bit flags for the servertype filter of NetServerEnum, where Unix is an alias of
			/// Xenix and All sets every bit.
			/// </summary>
			public enum ServerType: uint
		{
			None=0,
			Workstation=0x00000001,
			Server=0x00000002,
			SQLServer=0x00000004,
			DomainController=0x00000008,
			DomainBackupController=0x00000010,
			TimeSource=0x00000020,
			AFP=0x00000040,
			Novell=0x00000080,
			DomainMember=0x00000100,
			PrintQueue=0x00000200,
			Dialin=0x00000400,
			Xenix=0x00000800,
			Unix=Xenix,
			NT=0x00001000,
			WFW=0x00002000,
			MFPN=0x00004000,
			NTServer=0x00008000,
			PotentialBrowser=0x00010000,
			BackupBrowser=0x00020000,
			MasterBrowser=0x00040000,
			DomainMaster=0x00080000,
			OSF=0x00100000,
			VMS=0x00200000,
			Windows=0x00400000,
			DFS=0x00800000,
			ClusterNT=0x01000000,
			TerminalServer=0x02000000,
			DCE=0x10000000, 
			AlternateXPort=0x20000000,
			ListOnly=0x40000000,
			DomainEnum=0x80000000,
			All=0xFFFFFFFF
		};

			/// <summary>
			/// sv101_name and sv101_comment point to Unicode strings inside the NetServerEnum
			/// buffer, so they must be read with Marshal.PtrToStringUni before that buffer is
			/// freed.
			/// </summary>
			[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Unicode)]
		internal struct SERVER_INFO_101 
		{
			public uint sv101_platform_id;
			public IntPtr sv101_name;
			public uint sv101_version_major;
			public uint sv101_version_minor;
			public uint sv101_type;
			public IntPtr sv101_comment;
		};

		[StructLayout(LayoutKind.Sequential , CharSet = CharSet.Auto)]
			internal struct USER_INFO_1 
		{
			public string usri1_name;
			public string usri1_password;
			public uint usri1_password_age;
			public WindowsUserPrivilage usri1_priv;
			public string usri1_home_dir;
			public string usri1_comment;
			public uint usri1_flags;
			public string usri1_script_path;
		}

		[StructLayout(LayoutKind.Sequential , CharSet = CharSet.Auto)]
			internal struct _WKSTA_INFO_100
		{
			public uint wki100_platform_id;
			public IntPtr wki100_computername;
			public IntPtr wki100_langroup;
			public uint wki100_ver_major;
			public uint wki100_ver_minor;
		}
		#endregion
	}
}
