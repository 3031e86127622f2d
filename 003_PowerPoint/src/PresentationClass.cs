/*
 * Wraps a COM presentation object so .NET code can create it and call into it. Every member is an
 * extern InternalCall stub with no managed body, so the runtime's COM interop layer forwards each
 * call to the underlying object by the member's DispId and converts arguments and results as the
 * MarshalAs and In attributes direct. Property reads and writes appear as get_ and set_ methods,
 * and a get_/set_ pair shares one dispatch ID. Returned sub-objects arrive either as typed
 * interfaces or as late-bound objects behind IDispatch. The class declares no fields, so all state
 * lives in the COM object, and the attributes on the class name the event source interface behind
 * PresEvents_Event.
 */
namespace PowerPoint {
	/// <summary>
	/// PresentationClass
	/// </summary>
	[global::System.Runtime.InteropServices.ComImportAttribute()]
	[global::System.Runtime.InteropServices.GuidAttribute("91493444-5A91-11CF-8700-00AA0060263B")]
	[global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
	[global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("PowerPoint.PresEvents\0\0")]
	[global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
	public class PresentationClass : _Presentation, Presentation, PresEvents_Event {
		/// <summary>
		/// The result is marshaled as a typed interface, so the caller gets a runtime callable
		/// wrapper it can call early-bound. As with every member here, a failing HRESULT from the
		/// COM object is raised as an exception in managed code, not returned as null or an error
		/// code.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2001)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Application get_Application();
		
		/// <summary>
		/// Unlike most getters here, the result is marshaled as IDispatch into a plain object. The
		/// caller must cast it or use late binding, for example through dynamic, to reach its
		/// members, because the static type says nothing about which object comes back.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2002)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		public virtual extern object get_Parent();
		
		/// <summary>
		/// Returns the Master interface type, as get_TitleMaster, get_NotesMaster and
		/// get_HandoutMaster do. Only the dispatch ID (2003 here) decides which master the COM
		/// object hands back, so changing a DispId silently swaps which master a caller receives.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2003)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Master get_SlideMaster();
		
		/// <summary>
		/// Uses the same Master return type as get_SlideMaster but DispId 2004. Callers can read
		/// get_HasTitleMaster, the next dispatch ID, to learn whether this master is present.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2004)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Master get_TitleMaster();
		
		/// <summary>
		/// Returns Office.MsoTriState rather than bool, so callers compare against the enum's
		/// members instead of testing true or false. There is no MarshalAs on the return because an
		/// enum crosses the boundary as its underlying integer.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2005)]
		public virtual extern Office.MsoTriState get_HasTitleMaster();
		
		/// <summary>
		/// This is a plain method, not a property accessor: it lacks SpecialName, so it is exposed
		/// as a call. It returns the new Master as a typed interface.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2006)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Master AddTitleMaster();
		
		/// <summary>
		/// The path is input only ([In]) and marshaled as a BSTR. The marshaler allocates a COM
		/// string for the call and frees it afterwards, and the managed string is left unchanged.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2007)]
		public virtual extern void ApplyTemplate([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
		
		/// <summary>
		/// The BSTR result is copied into a new managed string, and the marshaler frees the native
		/// BSTR after the copy, so the caller owns nothing native.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2008)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_TemplateName();
		
		/// <summary>
		/// Shares the Master return type with the other master getters. DispId 2009 alone selects
		/// this one.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2009)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Master get_NotesMaster();
		
		/// <summary>
		/// Same pattern as get_NotesMaster, selected by DispId 2010.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2010)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Master get_HandoutMaster();
		
		/// <summary>
		/// Each read crosses the COM boundary again, because this class caches nothing in managed
		/// code. When looping over slides, hold the returned Slides reference instead of re-reading
		/// the property on each iteration.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2011)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Slides get_Slides();
		
		/// <summary>
		/// A typed interface getter with no parameters. The returned wrapper refers to live COM
		/// state, so later changes made through it affect the presentation directly.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2012)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern PageSetup get_PageSetup();
		
		/// <summary>
		/// Returns the ColorSchemes collection as a typed interface, following the same pattern as
		/// get_Slides.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2013)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern ColorSchemes get_ColorSchemes();
		
		/// <summary>
		/// Typed interface getter for DispId 2014. The result is a separate wrapper that the caller
		/// may keep or release.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2014)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern ExtraColors get_ExtraColors();
		
		/// <summary>
		/// Returns SlideShowSettings as a typed interface. Settings written through that object go
		/// straight to the COM side, with nothing buffered in this class.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2015)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern SlideShowSettings get_SlideShowSettings();
		
		/// <summary>
		/// Typed interface getter for the Fonts collection at DispId 2016.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2016)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Fonts get_Fonts();
		
		/// <summary>
		/// Returns a DocumentWindows collection. NewWindow, further down, returns a single
		/// DocumentWindow of the element type.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2017)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern DocumentWindows get_Windows();
		
		/// <summary>
		/// Typed interface getter for Tags at DispId 2018.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2018)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Tags get_Tags();
		
		/// <summary>
		/// Returns a Shape as a typed interface. Members set on that shape act on the COM object it
		/// wraps.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2019)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Shape get_DefaultShape();
		
		/// <summary>
		/// Marshaled as IDispatch into object, like get_Parent. Reaching the property collection
		/// needs late binding or a cast to a known interface.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2020)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		public virtual extern object get_BuiltInDocumentProperties();
		
		/// <summary>
		/// Also returned as a late-bound IDispatch object, at DispId 2021 next to the built-in set.
		/// The caller must bind to it at run time in the same way.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2021)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		public virtual extern object get_CustomDocumentProperties();
		
		/// <summary>
		/// The return type is qualified with global:: so it always resolves to the top-level VBIDE
		/// namespace, even if a nested VBIDE name existed under this namespace.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2022)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern global::VBIDE.VBProject get_VBProject();
		
		/// <summary>
		/// Read-only tri-state: there is no set_ReadOnly in this class. Compare the result against
		/// MsoTriState members rather than assuming two values.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2023)]
		public virtual extern Office.MsoTriState get_ReadOnly();
		
		/// <summary>
		/// Returns a BSTR copied into a new managed string. get_Name and get_Path below follow the
		/// same marshaling at the next two dispatch IDs.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2024)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_FullName();
		
		/// <summary>
		/// String getter at DispId 2025, converted from BSTR like get_FullName.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2025)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_Name();
		
		/// <summary>
		/// String getter at DispId 2026, converted from BSTR like get_FullName.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2026)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_Path();
		
		/// <summary>
		/// This getter and set_Saved share DispId 2027. The runtime tells the COM object which
		/// direction is meant by the invoke kind (property get or property put), so both accessors
		/// must keep the same ID.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2027)]
		public virtual extern Office.MsoTriState get_Saved();
		
		/// <summary>
		/// The setter for the 2027 pair. The value is an MsoTriState passed in by value, and
		/// nothing is returned.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2027)]
		public virtual extern void set_Saved([global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState Saved);
		
		/// <summary>
		/// Enum getter of type PpDirection, sharing DispId 2028 with set_LayoutDirection.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2028)]
		public virtual extern PpDirection get_LayoutDirection();
		
		/// <summary>
		/// The setter half of the 2028 pair. Keep its DispId equal to the getter's, or the write
		/// lands on a different member.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2028)]
		public virtual extern void set_LayoutDirection([global::System.Runtime.InteropServices.InAttribute()] PpDirection LayoutDirection);
		
		/// <summary>
		/// This is a method, not an accessor (no SpecialName). Each call asks the COM object for a
		/// new DocumentWindow and returns it as a typed interface.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2029)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern DocumentWindow NewWindow();
		
		/// <summary>
		/// Only Address is required. The C# defaults are compiled into each call site, so
		/// FollowHyperlink(addr) sends SubAddress and ExtraInfo as empty strings, NewWindow false,
		/// AddHistory true, Method msoMethodGet and HeaderInfo as an empty string. Changing a
		/// default here affects only callers that are recompiled.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2030)]
		public virtual extern void FollowHyperlink([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Address, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string SubAddress = "", [global::System.Runtime.InteropServices.InAttribute()] bool NewWindow = false, [global::System.Runtime.InteropServices.InAttribute()] bool AddHistory = true, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ExtraInfo = "", [global::System.Runtime.InteropServices.InAttribute()] Office.MsoExtraInfoMethod Method = Office.MsoExtraInfoMethod.msoMethodGet, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string HeaderInfo = "");
		
		/// <summary>
		/// Takes no arguments and returns nothing. Its whole effect happens on the COM side.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2031)]
		public virtual extern void AddToFavorites();
		
		/// <summary>
		/// Has no parameters or result. It carries TypeLibFunc flag value 1, which differs from the
		/// value 64 used on SetUndoText, MakeIntoTemplate and sblt.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)))]
		[global::System.Runtime.InteropServices.DispIdAttribute(2032)]
		public virtual extern void Unused();
		
		/// <summary>
		/// Typed interface getter for PrintOptions at DispId 2033.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2033)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern PrintOptions get_PrintOptions();
		
		/// <summary>
		/// A call with no arguments sends From -1, To -1, an empty PrintToFile, Copies 0 and
		/// Collate as (MsoTriState)(-99). That last value is a raw cast rather than a named enum
		/// member, so the integer -99 itself crosses the boundary. Use named arguments to override
		/// single parameters.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2034)]
		public virtual extern void PrintOut([global::System.Runtime.InteropServices.InAttribute()] int From = -1, [global::System.Runtime.InteropServices.InAttribute()] int To = -1, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string PrintToFile = "", [global::System.Runtime.InteropServices.InAttribute()] int Copies = 0, [global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState Collate = (Office.MsoTriState)(-99));
		
		/// <summary>
		/// Takes no arguments. Any failure reported by the COM object comes back as an exception,
		/// not a return value.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2035)]
		public virtual extern void Save();
		
		/// <summary>
		/// FileFormat defaults to ppSaveAsPresentation here but to ppSaveAsDefault in SaveCopyAs.
		/// As a result, the two methods called with only a file name do not pass the same format.
		/// EmbedTrueTypeFonts defaults to msoTriStateMixed in both.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2036)]
		public virtual extern void SaveAs([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.InAttribute()] PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsPresentation, [global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState EmbedTrueTypeFonts = Office.MsoTriState.msoTriStateMixed);
		
		/// <summary>
		/// Same parameter shape as SaveAs, except for the ppSaveAsDefault format default. The file
		/// name is marshaled as an input BSTR.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2037)]
		public virtual extern void SaveCopyAs([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.InAttribute()] PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, [global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState EmbedTrueTypeFonts = Office.MsoTriState.msoTriStateMixed);
		
		/// <summary>
		/// The optional scale arguments use OptionalAttribute with DefaultParameterValue(0) instead
		/// of C# default syntax. The C# compiler honors these, so Export(path, filter) passes 0 for
		/// both ScaleWidth and ScaleHeight.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2038)]
		public virtual extern void Export([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FilterName, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OptionalAttribute()] [global::System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int ScaleWidth, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OptionalAttribute()] [global::System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int ScaleHeight);
		
		/// <summary>
		/// Acts only on the COM side. The runtime callable wrapper for this object stays alive in
		/// managed code until it is collected or released, for example with
		/// Marshal.ReleaseComObject.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2039)]
		public virtual extern void Close();
		
		/// <summary>
		/// The single string argument is marshaled in as a BSTR, and nothing is returned. This
		/// member carries TypeLibFunc flag 64.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(64)))]
		[global::System.Runtime.InteropServices.DispIdAttribute(2040)]
		public virtual extern void SetUndoText([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Text);
		
		/// <summary>
		/// Another late-bound result: the IDispatch pointer arrives as object and needs a cast or
		/// runtime binding before use.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2041)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		public virtual extern object get_Container();
		
		/// <summary>
		/// Tri-state getter that shares DispId 2042 with set_DisplayComments.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2042)]
		public virtual extern Office.MsoTriState get_DisplayComments();
		
		/// <summary>
		/// Setter half of the 2042 pair, taking an MsoTriState by value.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2042)]
		public virtual extern void set_DisplayComments([global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState DisplayComments);
		
		/// <summary>
		/// Enum getter of type PpFarEastLineBreakLevel, paired by DispId 2043 with the setter
		/// below.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2043)]
		public virtual extern PpFarEastLineBreakLevel get_FarEastLineBreakLevel();
		
		/// <summary>
		/// Writes the 2043 property. The enum value passes as its underlying integer.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2043)]
		public virtual extern void set_FarEastLineBreakLevel([global::System.Runtime.InteropServices.InAttribute()] PpFarEastLineBreakLevel FarEastLineBreakLevel);
		
		/// <summary>
		/// String getter paired with set_NoLineBreakBefore at DispId 2044. The BSTR is copied into
		/// a managed string.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2044)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_NoLineBreakBefore();
		
		/// <summary>
		/// The string crosses the boundary as an input BSTR, so the managed argument is not changed
		/// by the call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2044)]
		public virtual extern void set_NoLineBreakBefore([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string NoLineBreakBefore);
		
		/// <summary>
		/// String getter for DispId 2045, marshaled from BSTR like get_NoLineBreakBefore.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2045)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
		public virtual extern string get_NoLineBreakAfter();
		
		/// <summary>
		/// Setter half of the 2045 pair, with the same BSTR input marshaling as
		/// set_NoLineBreakBefore.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2045)]
		public virtual extern void set_NoLineBreakAfter([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string NoLineBreakAfter);
		
		/// <summary>
		/// Takes no arguments. Its effect happens entirely within the COM object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2046)]
		public virtual extern void UpdateLinks();
		
		/// <summary>
		/// Returns a SlideShowWindow as a typed interface at DispId 2047.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2047)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern SlideShowWindow get_SlideShowWindow();
		
		/// <summary>
		/// Returns an Office.MsoFarEastLineBreakLanguageID, paired by DispId 2048 with the setter
		/// below.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2048)]
		public virtual extern Office.MsoFarEastLineBreakLanguageID get_FarEastLineBreakLanguage();
		
		/// <summary>
		/// Setter half of the 2048 pair. The language enum passes by value.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2048)]
		public virtual extern void set_FarEastLineBreakLanguage([global::System.Runtime.InteropServices.InAttribute()] Office.MsoFarEastLineBreakLanguageID FarEastLineBreakLanguage);
		
		/// <summary>
		/// A plain method with no parameters or result.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2049)]
		public virtual extern void WebPagePreview();
		
		/// <summary>
		/// Returns an Office.MsoLanguageID, sharing DispId 2050 with set_DefaultLanguageID.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2050)]
		public virtual extern Office.MsoLanguageID get_DefaultLanguageID();
		
		/// <summary>
		/// Setter half of the 2050 pair.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2050)]
		public virtual extern void set_DefaultLanguageID([global::System.Runtime.InteropServices.InAttribute()] Office.MsoLanguageID DefaultLanguageID);
		
		/// <summary>
		/// The return type comes from the Office namespace rather than this one, so the wrapper
		/// hands back an Office.CommandBars interface.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2051)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Office.CommandBars get_CommandBars();
		
		/// <summary>
		/// Typed interface getter for PublishObjects at DispId 2052.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2052)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern PublishObjects get_PublishObjects();
		
		/// <summary>
		/// Typed interface getter for WebOptions at DispId 2053.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2053)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern WebOptions get_WebOptions();
		
		/// <summary>
		/// Returns an Office.HTMLProject as a typed interface.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2054)]
		[return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
		public virtual extern Office.HTMLProject get_HTMLProject();
		
		/// <summary>
		/// The single Office.MsoEncoding argument passes in by value as its integer, and the method
		/// returns nothing.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.DispIdAttribute(2055)]
		public virtual extern void ReloadAs([global::System.Runtime.InteropServices.InAttribute()] Office.MsoEncoding cp);
		
		/// <summary>
		/// Takes an MsoTriState input and carries TypeLibFunc flag 64, as SetUndoText does.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(64)))]
		[global::System.Runtime.InteropServices.DispIdAttribute(2056)]
		public virtual extern void MakeIntoTemplate([global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState IsDesignTemplate);
		
		/// <summary>
		/// Tri-state getter that shares DispId 2057 with set_EnvelopeVisible.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2057)]
		public virtual extern Office.MsoTriState get_EnvelopeVisible();
		
		/// <summary>
		/// Setter half of the 2057 pair.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2057)]
		public virtual extern void set_EnvelopeVisible([global::System.Runtime.InteropServices.InAttribute()] Office.MsoTriState EnvelopeVisible);
		
		/// <summary>
		/// Takes one BSTR argument s and returns nothing. Like SetUndoText and MakeIntoTemplate, it
		/// carries TypeLibFunc flag 64.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(64)))]
		[global::System.Runtime.InteropServices.DispIdAttribute(2058)]
		public virtual extern void sblt([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string s);
		
		/// <summary>
		/// The highest dispatch ID in the class, 2059. It has no set_ counterpart here, so managed
		/// code can only read it.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[global::System.Runtime.CompilerServices.SpecialNameAttribute()]
		[global::System.Runtime.InteropServices.DispIdAttribute(2059)]
		public virtual extern Office.MsoTriState get_VBASigned();
	}
}
