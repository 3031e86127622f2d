using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// A shell link (shortcut).
	/// </summary>
	[ComImport]
	[Guid("000214F9-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellLinkW
	{
		/// <summary>
		/// Methods must stay in the native vtable order, since reordering or removing one calls the
		/// wrong slot. IntPtr buffers hold wide characters, so a cchMaxPath of 260 needs 520 bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetPath(IntPtr pszFile, int cchMaxPath, IntPtr pfd, int fFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetIDList(out IntPtr ppidl);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetIDList(IntPtr pidl);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetDescription(IntPtr pszName, int cchMaxName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetWorkingDirectory(IntPtr pszDir, int cchMaxPath);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetArguments(IntPtr pszArgs, int cchMaxPath);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
		/// <summary>
		/// The hotkey packs the virtual key in the low byte and the modifier flags in the high
		/// byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetHotkey(out short pwHotkey);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetHotkey(short wHotkey);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetShowCmd(out int piShowCmd);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetShowCmd(int iShowCmd);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetIconLocation(IntPtr pszIconPath, int cchIconPath, out int piIcon);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
		/// <summary>
		/// hwnd is the parent of any dialog Resolve shows. fFlags chooses whether it may show one.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Resolve(IntPtr hwnd, int fFlags);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
	}

	/// <summary>
	/// An object saved to and loaded from a file.
	/// </summary>
	[ComImport]
	[Guid("0000010B-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPersistFile
	{
		/// <summary>
		/// IPersist's GetClassID comes first because a COM interop interface gets no inherited
		/// slots.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetClassID(ref Guid pClassID);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint IsDirty();
		/// <summary>
		/// dwMode takes STGM access flags, with 0 for read.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int dwMode);
		/// <summary>
		/// IntPtr.Zero saves to the file the object was loaded from. fRemember makes a new name the
		/// current file.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Save(IntPtr pszFileName, bool fRemember);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SaveCompleted(IntPtr pszFileName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetCurFile(IntPtr ppszFileName);
	}

	/// <summary>
	/// Initialises a shell extension (context menu, property sheet) with the selected items.
	/// </summary>
	[ComImport]
	[Guid("000214E8-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellExtInit
	{
		/// <summary>
		/// There is no PreserveSig here, so a failing HRESULT is thrown as an exception.
		/// </summary>
		void Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID);
	}

	/// <summary>
	/// Adds pages to a shell property sheet.
	/// </summary>
	[ComImport]
	[Guid("000214E9-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellPropSheetExt
	{
		void AddPages(IntPtr lpfnAddPage, IntPtr lParam);
		void ReplacePage(uint uPageID, IntPtr lpfnReplacePage, IntPtr lParam);
	}
}
