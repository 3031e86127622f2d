using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Shell
{
	/// <summary>
	/// A folder of the shell namespace.
	/// </summary>
	[ComImport]
	[Guid("000214E6-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellFolder
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint EnumObjects(IntPtr hwnd, uint grfFlags, out IEnumIDList ppenumIDList);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

		/// <summary>
		/// Negative, zero or positive as pidl1 sorts before, with or after pidl2.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetAttributesOf(uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] apidl, ref uint rgfInOut);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetUIObjectOf(IntPtr hwndOwner, uint cidl, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint GetDisplayNameOf(IntPtr pidl, uint uFlags, ref STRRET pName);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, uint uFlags, ref IntPtr ppidlOut);
	}

	/// <summary>
	/// Enumerates the item IDs of a folder.
	/// </summary>
	[ComImport]
	[Guid("000214F2-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumIDList
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Next(int celt, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] rgelt, out int pceltFetched);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Skip(int celt);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Reset();

		[MethodImpl(MethodImplOptions.PreserveSig)]
		uint Clone(out IEnumIDList ppenum);
	}

	/// <summary>
	/// A display name returned by IShellFolder.GetDisplayNameOf; uType holds a UNINAMEFLAG.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct STRRET
	{
		public uint uType;
		public IntPtr oleStr;
	}

	public enum UNINAMEFLAG : uint
	{
		STRRET_OLESTR = 0,
		STRRET_OFFSET = 1,
		STRRET_CSTR = 2
	}

	/// <summary>
	/// Items that EnumObjects lists.
	/// </summary>
	[Flags]
	public enum SHCONTF : uint
	{
		FOLDERS = 0x0020,
		NONFOLDERS = 0x0040,
		INCLUDEHIDDEN = 0x0080,
		NAVIGATION_ENUM = 0x1000,
		SHCONTF_FOLDERS = FOLDERS
	}

	/// <summary>
	/// Forms of a display name.
	/// </summary>
	[Flags]
	public enum SHGNO : uint
	{
		SHGDN_NORMAL = 0x0000,
		SHGDN_INFOLDER = 0x0001,
		SHGDN_FOR_ADDRESSBAR = 0x4000,
		SHGDN_FORPARSING = 0x8000
	}

	/// <summary>
	/// Attributes of a shell item, as GetAttributesOf reports them.
	/// </summary>
	public class SFGAO
	{
		public const uint CANCOPY = 0x00000001;
		public const uint CANRENAME = 0x00000010;
		public const uint CANDELETE = 0x00000020;
		public const uint HASPROPSHEET = 0x00000040;
		public const uint DROPTARGET = 0x00000100;
		public const uint CanCopy = CANCOPY;
		public const uint CanRename = CANRENAME;
		public const uint CanDelete = CANDELETE;
		public const uint HasPropSheet = HASPROPSHEET;
		public const uint DropTarget = DROPTARGET;
	}

	/// <summary>
	/// Interface IDs, passed by reference to the QueryInterface-like calls.
	/// </summary>
	public class IID
	{
		public static Guid IShellFolder = typeof(IShellFolder).GUID;
		public static Guid IShellView = typeof(IShellView).GUID;
		public static Guid IContextMenu = typeof(IContextMenu).GUID;
		public static Guid IDataObject = typeof(IDataObject).GUID;
	}

	public enum HRESULT : uint
	{
		S_OK = 0,
		S_FALSE = 1,
		E_NOTIMPL = 0x80004001,
		E_OUTOFMEMORY = 0x8007000E
	}

	public enum FOLDERFLAGS : uint
	{
		FWF_NOENUMREFRESH = 0x00080000
	}
}
