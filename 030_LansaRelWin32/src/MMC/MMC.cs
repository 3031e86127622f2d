using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Win = LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.ComCtl;
using LansaRel.Win32.User;

namespace LansaRel.Win32.MMC
{
	/// <summary>
	/// Flags relating to the insertable items.
	/// </summary>
	public enum CCM : uint
	{
		/// <summary>
		/// The list item should be displayed at the top of the context menu.
		/// </summary>
		INSERTIONALLOWED_TOP = (0x00000001),
		/// <summary>
		/// The list item should be displayed in the New group of the context menu.
		/// </summary>
		INSERTIONALLOWED_NEW = (0x00000002),
		/// <summary>
		/// The list item should be displayed in the Task group of the context menu.
		/// </summary>
		INSERTIONALLOWED_TASK = (0x00000004),
		/// <summary>
		/// The list item should be displayed in the View group of the context menu.
		/// </summary>
		INSERTIONALLOWED_VIEW = (0x00000008),
		/// <summary>
		/// Displays the item at the top of the context menu.
		/// </summary>
		INSERTIONPOINTID_PRIMARY_TOP = 0xA0000000,
		/// <summary>
		/// Displays the item in the New group of the context menu.
		/// </summary>
		INSERTIONPOINTID_PRIMARY_NEW = 0xA0000001,
		/// <summary>
		/// Displays the item in the Task group of the context menu.
		/// </summary>
		INSERTIONPOINTID_PRIMARY_TASK = 0xA0000002,
		/// <summary>
		/// Displays the item in the View group of the context menu.
		/// </summary>
		INSERTIONPOINTID_PRIMARY_VIEW = 0xA0000003,
		/// <summary>
		/// Displays the item in the New group of extensions.
		/// </summary>
		INSERTIONPOINTID_3RDPARTY_NEW = 0x90000001,
		/// <summary>
		/// Displays the item in the Tasks group of extensions.
		/// </summary>
		INSERTIONPOINTID_3RDPARTY_TASK = 0x90000002,
		/// <summary>
		/// ID for new items in the result pane. Used only with IConsoleVerb::SetDefaultVerb.
		/// </summary>
		INSERTIONPOINTID_ROOT_MENU = 0x80000000,
		/// <summary>
		/// CONTEXTMENUITEM.Flags values, those of the menu item flags.
		/// </summary>
		ENABLED = 0x00000000,
		GRAYED = 0x00000001
	}

	/// <summary>
	/// Specifies the Console Callback Type.
	/// </summary>
	public enum CCT
	{
		/// <summary>
		/// The callback is for a scope pane enumeration. The callback's lpDataObject contains cookie of the parent scope item.
		/// </summary>
		SCOPE = 0x8000,
		/// <summary>
		/// For used with result pane,  enumeration The callback's  lpDataObject contains a cookie of the result item.
		/// </summary>
		RESULT = 0x8001,
	}

	/// <summary>
	/// Extends the snap-in object with property pages.
	/// </summary>
	[ComImport, Guid("85DE64DC-EF21-11cf-A285-00C04FD8DBE6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IExtendPropertySheet
	{
		/// <summary>
		/// PreserveSig keeps the raw HRESULT, so S_FALSE (1) can be told apart from S_OK (0).
		/// Without it, both return normally and failures become exceptions.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreatePropertyPages(IPropertySheetCallback lpProvider, IntPtr handle, IDataObject lpIDataObject);
		/// <summary>
		/// S_OK means the data object has property pages, and S_FALSE means it has none.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryPagesFor(IDataObject lpDataObject);
	}

	/// <summary>
	/// Extends the snap-in object with watermarks and property pages on a wizard.
	/// </summary>
	[ComImport, Guid("B7A87232-4A51-11D1-A7EA-00C04FD909DD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IExtendPropertySheet2
	{
		/// <summary>
		/// The native interface derives from IExtendPropertySheet, but an imported interface gets
		/// no slots from a base. The inherited methods are therefore redeclared first, in the same
		/// order, to keep the vtable layout.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreatePropertyPages(IPropertySheetCallback lpProvider, IntPtr handle, IDataObject lpIDataObject);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryPagesFor(IDataObject lpDataObject);
		/// <summary>
		/// Bitmap handles are written through the two pointers, and bStretch marshals as a 4-byte
		/// BOOL.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetWatermarks(IDataObject lpIDataObject, IntPtr lphWatermark, IntPtr lphHeader, IntPtr lphPalette, ref bool bStretch);
	}

	/// <summary>
	/// A snap-in uses the IComponent interface to interact with the console in the context of a ResultView object.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43136EB2-D36C-11CF-ADBC-00AA00A80033")]
	public interface IComponent
	{
		/// <summary>
		/// Initializes the snap-in object.
		/// </summary>
		void Initialize([MarshalAs(UnmanagedType.Interface)] object lpConsole);
		
		/// <summary>
		/// Notifies the snap-in object of events relating to the selected item in the result view.
		/// </summary>
		/// <param name="lpDataObject">[in, out] Pointer to an IDataObject instance that represents the selected item to be enumerated. 
		/// For more information, see About Data Objects in Programming Snap-ins. 
		/// This parameter must be <B>NULL</B> when the <B>Notify</B> method is called with the MMCN_ADD_IMAGES notification.
		/// </param>
		/// <param name="aevent">[in] Notification event type sent to the snap-in object.</param>
		/// <param name="arg">[in]</param>
		/// <param name="param">[in]</param>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Notify(IntPtr lpDataObject, uint aevent, IntPtr arg, IntPtr param);

		/// <summary>
		/// Releases resources that are created while setting up snap-ins.
		/// </summary>
		/// <param name="cookie">[in] Identifier of the result item for which notification is being sent. This parameter should be ignored if <i>arg</i> is <B>NULL</B>.</param>
		void Destroy(int cookie);

		/// <summary>
		/// MMC calls IComponent::QueryDataObject to obtain data objects for cut, paste, or drag-and-drop operations. 
		/// These data objects are used to identify items in the result views that are being manipulated.
		/// </summary>
		/// <param name="cookie">[in] Identifies the item in the result pane for which a data object is to be retrieved. 
		/// This parameter will be <B>NULL</B> if the user has selected multiple items in the result pane.</param>
		/// <param name="type">[in] The only value that MMC will ever pass for the <i>type</i> parameter is CCT_RESULT. 
		/// Identifies which pane is requesting the data object to be returned in ppDataObject. As of version 1.1, 
		/// this parameter will always be CCT_RESULT, since IComponent only manipulates the result pane. 
		/// Future implementations may call these methods with additional CCT types.</param>
		/// <param name="ppDataObject">[out] Pointer to the data object. <B>NULL</B>, if an error occurs .</param>
		void QueryDataObject(int cookie, System.UInt32 type, out IDataObject ppDataObject);

		/// <summary>
		/// Implemented by snap-ins that request resultant view customization
		/// </summary>
		/// <param name="cookie">Cookie of selected item</param>
		/// <param name="ppViewType">String with view name or OCX CLSID</param>
		/// <param name="pViewOptions">Options from MMC_VIEW_OPTIONS</param>
		/// <returns>S_OK if they want to change the view.  S_FALSE if they are using the default view. COM error otherwise.</returns>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetResultViewType(int cookie, out IntPtr ppViewType, out int pViewOptions);

		/// <summary>
		/// Provides the display information for an item in the result pane.
		/// </summary>
		void GetDisplayInfo(ref RESULTDATAITEM ResultDataItem);

		/// <summary>
		/// Allows the snap-in and MMC to determine if two cookies are equal.
		/// </summary>
		/// <param name="lpDataObjectA"></param>
		/// <param name="lpDataObjectB"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB);
	}

	/// <summary>
	/// Enables the snap-in to insert, change, enumerate and expand items in the scope pane.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("255F18CC-65DB-11D1-A7DC-00C04FD8D565")]
	public interface IConsoleNameSpace2
	{
		/// <summary>
		/// Inserts a new item in the namespace view.
		/// </summary>
		/// <param name="item">A pointer to a SCOPEDATAITEM structure specifying the item.</param>
		void InsertItem(ref SCOPEDATAITEM item);

		/// <summary>
		/// Deletes an item from the namespace.
		/// </summary>
		void DeleteItem(uint hItem, int deleteThis);

		/// <summary>
		/// Changes the data of the specified item in the namespace.
		/// </summary>
		void SetItem(ref SCOPEDATAITEM item);

		/// <summary>
		/// Retrieves data about an item from the namespace.
		/// </summary>
		void GetItem(ref SCOPEDATAITEM item);

		/// <summary>
		/// Gets the first child of the specified parent item.
		/// </summary>
		/// <remarks>The items are not guaranteed to be returned in tree order. Also, GetChildItem is guaranteed to work only when called within the context of IComponentData::Expand. Calling it outside of IComponentData::Expand will produce unpredictable results.</remarks>
		void GetChildItem(System.UInt32 item, ref System.UInt32 itemChild, ref int cookie);

		/// <summary>
		/// Gets the next peer item of the current item.
		/// </summary>
		void GetNextItem(System.UInt32 item, ref System.UInt32 itemChild, ref int cookie);

		/// <summary>
		/// Gets the parent of the specified item.
		/// </summary>
		void GetParentItem(System.UInt32 item, ref System.UInt32 itemParent, ref int cookie);

		/// <summary>
		/// Expands an item in the namespace.
		/// </summary>
		void Expand(System.UInt32 hItem);

		/// <summary>
		/// Adds a namespace extension to the specified item.
		/// </summary>
		void AddExtension(System.UInt32 hitem, System.IntPtr clsid);
	}
	
	/// <summary>
	/// Handed to the snap-in so it can add its own items to a context menu.
	/// </summary>
	[ComImport, Guid("43136EB7-D36C-11CF-ADBC-00AA00A80033"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenuCallback
	{
		int AddItem(ref CONTEXTMENUITEM pItem);
	}

	[ComImport, Guid("43136EB6-D36C-11CF-ADBC-00AA00A80033"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IContextMenuProvider : IContextMenuCallback
	{
		new int AddItem(ref CONTEXTMENUITEM pItem);
		uint EmptyMenuList();
		uint AddPrimaryExtensionItems([MarshalAs(UnmanagedType.Interface)] object lpUnknown, IDataObject lpDataObject);
		uint AddThirdPartyExtensionItems(IDataObject lpDataObject);
		uint ShowContextMenu(IntPtr hwndParent, int xPos, int yPos, ref long plSelected);
	}

	/// <summary>
	/// The IImageList interface allows you to insert icons into an MMC-supplied image list,
	/// rather than using a separate image list for each snap-in. If you return values greater than or
	/// equal to 1050 as icon indices when responding to the MMCN_ADD_IMAGES notification, you
	/// can use the methods of the IImageList interface to insert icons into the image list at that index.
	/// </summary>
	[ComImport, Guid("43136EB8-D36C-11CF-ADBC-00AA00A80033"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImageList
	{
		/// <summary>
		/// Sets an icon into the result pane image list.
		/// </summary>
		/// <param name="pIcon">Pointer to icon handle whose index is to be set. </param>
		/// <param name="nLoc">Index into the image list at which the icon is to be stored.</param>
		void ImageListSetIcon(IntPtr pIcon, int nLoc);
		/// <summary>
		/// Inserts one or more images into the image list that is displayed in the result view.
		/// </summary>
		/// <param name="pBMapSm">Pointer to the bitmap to be used when results are viewed in small icons mode. </param>
		/// <param name="pBMapLg">Pointer to the bitmap to be used when results are viewed in large icons mode.</param>
		/// <param name="nStartLoc">Index into the image list at which to start inserting the images. </param>
		/// <param name="cMask">System color that defines the transparency mask.  Set to 0 to indicate all colors are opaque. </param>
		void ImageListSetStrip(IntPtr pBMapSm, IntPtr pBMapLg, int nStartLoc, int cMask);
	}

	/// <summary>
	/// Flags that leave the large or small icon of an image list entry unchanged.
	/// </summary>
	public struct ILSIF_LEAVE
	{
		/// <summary>
		/// Combined with an image index, for example 0x40000000 | 12 leaves the large icon at index
		/// 12 untouched.
		/// </summary>
		public const int LARGE_ICON = 0x40000000;
		public const int SMALL_ICON = 0x20000000;
	}

	/// <summary>
	/// Lets the snap-in define its own sort behavior for its child items instead of relying entirely on MMC.
	/// </summary>
	[ComImport, Guid("E8315A52-7A1A-11D0-A2D2-00C04FD909DD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IResultDataCompare
	{
		/// <summary>
		/// pnResult carries the sort column on entry. On return it must be negative, zero or
		/// positive as cookieA sorts before, with or after cookieB.
		/// </summary>
		void Compare(System.Int32 lUserParam, System.Int32 cookieA, System.Int32 cookieB, ref System.Int32 pnResult);
	}

	/// <summary>
	/// Lets the snap-in supply its compiled help file and linked help files to the console.
	/// </summary>
	[ComImport, Guid("4861A010-20F9-11d2-A510-00C04FB6DD2C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISnapinHelp2
	{
		/// <summary>
		/// The console frees the returned string, so it must be allocated with CoTaskMemAlloc. A
		/// failing HRESULT comes back as a value rather than an exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetHelpTopic(out IntPtr lpCompiledHelpFile);
		/// <summary>
		/// Same allocation rule as GetHelpTopic.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetLinkedTopics(out IntPtr lpCompiledHelpFiles);
	}

	/// <summary>
	/// A snap-in uses the IComponentData interface to interact with the console in the context of the namespace view.
	/// </summary>
	[ComImport, Guid("955AB28A-5218-11D0-A985-00C04FD8D565"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IComponentData
	{
		/// <summary>
		/// Initializes the snap-in object. Use the pUnknown pointer to query the console for the IConsoleNameSpace and IConsole interfaces to perform console and namespace operations.
		/// </summary>
		void Initialize([MarshalAs(UnmanagedType.Interface)] object pUnknown);

		/// <summary>
		/// Creates the implementation of the IComponent interface on the snap-in. Only one IComponent object is created per scope item enumeration. One scope item can create one or more result items.
		/// </summary>
		/// <param name="ppComponent"></param>
		void CreateComponent(out IComponent ppComponent);

		/// <summary>
		/// Notifies the snap-in object of events happening either in the namespace view or in the result view. lpDataObject is NULL when the notification is MMCN_ADD_IMAGES.
		/// </summary>
		/// <param name="lpDataObject">[in, out] Pointer to an IDataObject instance that represents the selected item to be enumerated. 
		/// For more information, see About Data Objects in Programming Snap-ins. This parameter is NULL when calling the Notify method with the MMCN_ADD_IMAGES notification.
		/// </param>
		/// <param name="aevent">[in] Notification event type delivered to the snap-in object.</param>
		/// <param name="arg">[in]</param>
		/// <param name="param">[in]</param>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int Notify(IDataObject lpDataObject, uint aevent, IntPtr arg, IntPtr param);

		/// <summary>
		/// Allows the snap-in to release any resources that are allocated while setting up the snap-in.
		/// </summary>
		void Destroy();

		/// <summary>
		/// Used with some actions from a console task pad or context menu. This method is called with a cookie value, and the snap-in must provide a data object to represent the specific namespace item identified by the cookie.
		/// <para>This method is the same as the method with the same name on the IComponent interface and every snap-in must implement it. 
		/// This is because dragging a result item onto a namespace item results in a call to queryDataObject on the component object to retrieve a data object that represents the dragged object.
		/// Any data copied to this data object is available to the snap-in when the drop occurs and the snap-in receives the notification.</para>
		/// </summary>
		/// <param name="cookie">Cookie that identifies the item for which the data object is to be returned.</param>
		/// <param name="type">The only value that MMC will ever pass for the type parameter is CCT_SCOPE. 
		/// Identifies which pane is requesting the data object to be returned in <i>ppDataObject</i>. As of version 1.1, this parameter will always be CCT_SCOPE, since IComponentData only 
		/// manipulates the scope pane. Future implementations may call these methods with additional CCT types.
		/// </param>
		/// <param name="ppDataObject">Pointer to a location that receives the data object. No data object is returned if the method fails.</param>
		void QueryDataObject(int cookie, System.UInt32 type, out IDataObject ppDataObject);

		/// <summary>
		/// Provides a name to be shown in the console's scope pane or results view pane.
		/// </summary>
		void GetDisplayInfo(ref SCOPEDATAITEM ResultDataItem);

		/// <summary>
		/// Allows the snap-in and console to determine if two cookies really refer to the same underlying object.
		/// </summary>
		/// <param name="lpDataObjectA"></param>
		/// <param name="lpDataObjectB"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CompareObjects(IDataObject lpDataObjectA, IDataObject lpDataObjectB);
	}
}
