/*
 * Declares COM dispatch interfaces through which a COM server reports page, shape, selection, row,
 * section and cell events, plus managed delegate types whose parameters and return types match
 * those event methods. Each interface is bound to the server by its Guid and each method by its
 * DispId. Because the interfaces are IDispatch-only, the server reaches a method by passing its
 * DispId to Invoke, so method names and declaration order carry no meaning on the wire. Events
 * with the same name keep the same DispId in every interface that declares them.
 */
namespace Visio
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must equal the one the server fires through; if they differ, a sink of this type is
    /// never matched and no event reaches it. FDispatchable marks the interface as callable through
    /// IDispatch, and FHidden only hides it from type library browsers. The methods have no managed
    /// bodies: InternalCall leaves the runtime to route each call, and PreserveSig keeps the
    /// declared signature instead of rewriting it around an HRESULT.
    /// </summary>
    [ComImport, 
     TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden), 
     Guid("000D0B09-0000-0000-C000-000000000046"), 
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface EPages
    {
        /// <summary>
        /// Dispatch is by id, so changing a DispId reroutes or drops an event even if the name
        /// stays, while reordering these declarations changes nothing.
        /// </summary>
        [DispId(0x8010), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PageAdded([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);
        [DispId(0x2010), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PageChanged([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);
        [DispId(0x4010), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void BeforePageDelete([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);
        /// <summary>
        /// The attributes are listed in a different order here than on the neighbouring methods;
        /// that has no effect, because only the DispId binds the method.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x8040)]
        void ShapeAdded([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [DispId(0x385), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void BeforeSelectionDelete([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x2040)]
        void ShapeChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x386)]
        void SelectionAdded([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x4040)]
        void BeforeShapeDelete([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x2080)]
        void TextChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x2800)]
        void CellChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [DispId(0x3000), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void FormulaChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [DispId(0x8100), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ConnectionsAdded([In, MarshalAs(UnmanagedType.Interface)] Connects Connects);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x4100)]
        void ConnectionsDeleted([In, MarshalAs(UnmanagedType.Interface)] Connects Connects);
        /// <summary>
        /// Unlike the notifications, this method returns bool. COM interop marshals bool on a COM
        /// method as VARIANT_BOOL by default, so the handler's answer goes back to the server as
        /// the Invoke result. Its partner PageDeleteCanceled uses the next id, 500 then 0x1f5,
        /// which is 501.
        /// </summary>
        [DispId(500), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool QueryCancelPageDelete([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);
        [DispId(0x1f5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PageDeleteCanceled([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x322)]
        void ShapeParentChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [DispId(0x323), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void BeforeShapeTextEdit([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [DispId(0x324), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ShapeExitedTextEdit([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        /// <summary>
        /// The selection and group queries follow the same pairing as the page pair, with
        /// consecutive ids: 0x387 and 0x388, 0x389 and 0x38a, 0x38b and 0x38c, each bool query
        /// followed by its void Canceled method.
        /// </summary>
        [DispId(0x387), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool QueryCancelSelectionDelete([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x388), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SelectionDeleteCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x389), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool QueryCancelUngroup([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x38a), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void UngroupCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x38b)]
        bool QueryCancelConvertToGroup([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x38c), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ConvertToGroupCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
    }

    /// <summary>
    /// ComVisible(false) keeps these delegates out of type library export, so only managed code
    /// sees them. Each delegate repeats the In and MarshalAs attributes of the matching interface
    /// method, so a handler receives arguments in the same form the dispatch call delivers.
    /// </summary>
    [ComVisible(false)]
    public delegate void EPages_BeforePageDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);

    [ComVisible(false)]
    public delegate void EPages_BeforeSelectionDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EPages_BeforeShapeDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_BeforeShapeTextEditEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_CellChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    [ComVisible(false)]
    public delegate void EPages_ConnectionsAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Connects Connects);

    [ComVisible(false)]
    public delegate void EPages_ConnectionsDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Connects Connects);

    [ComVisible(false)]
    public delegate void EPages_ConvertToGroupCanceledEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EPages_FormulaChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    [ComVisible(false)]
    public delegate void EPages_PageAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);

    [ComVisible(false)]
    public delegate void EPages_PageChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);

    [ComVisible(false)]
    public delegate void EPages_PageDeleteCanceledEventHandler([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);

    /// <summary>
    /// It must return bool to match QueryCancelConvertToGroup. A void method cannot be bound to
    /// this delegate, and whatever value the handler returns is the answer for that query.
    /// </summary>
    [ComVisible(false)]
    public delegate bool EPages_QueryCancelConvertToGroupEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    /// <summary>
    /// Same bool contract as the previous delegate, for the page delete query with id 500.
    /// </summary>
    [ComVisible(false)]
    public delegate bool EPages_QueryCancelPageDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] IVPage Page);

    [ComVisible(false)]
    public delegate bool EPages_QueryCancelSelectionDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate bool EPages_QueryCancelUngroupEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    /// <summary>
    /// SelectionAdded has no query counterpart, so this delegate, like the other notification
    /// delegates, returns void.
    /// </summary>
    [ComVisible(false)]
    public delegate void EPages_SelectionAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EPages_SelectionDeleteCanceledEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EPages_ShapeAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_ShapeChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_ShapeExitedTextEditEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_ShapeParentChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_TextChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EPages_UngroupCanceledEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    /// <summary>
    /// A narrower event interface with only the two cell events, using the same DispIds as the
    /// EPages versions. Within a sink, the ids decide which method runs. Its Guid is the only thing
    /// that tells the server a row sink apart from a section sink.
    /// </summary>
    [ComImport, 
     TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden), 
     Guid("000D0B0F-0000-0000-C000-000000000046"), 
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ERow
    {
        [DispId(0x2800), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CellChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x3000)]
        void FormulaChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
    }

    /// <summary>
    /// The signature is identical to EPages_CellChangedEventHandler, but C# delegate types are not
    /// interchangeable, so a handler of one type must be wrapped before it can be used as the
    /// other.
    /// </summary>
    [ComVisible(false)]
    public delegate void ERow_CellChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    /// <summary>
    /// Pairs with ERow.FormulaChanged, DispId 0x3000.
    /// </summary>
    [ComVisible(false)]
    public delegate void ERow_FormulaChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    /// <summary>
    /// Declares the same two methods with the same DispIds as ERow; only the Guid differs, and so
    /// it alone decides which sink the server binds.
    /// </summary>
    [ComImport, 
     TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden), 
     Guid("000D0B0E-0000-0000-C000-000000000046"), 
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ESection
    {
        [DispId(0x2800), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CellChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x3000)]
        void FormulaChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
    }

    /// <summary>
    /// Mirrors ESection.CellChanged; it has the same signature as the ERow and EPages cell
    /// delegates but is a separate type.
    /// </summary>
    [ComVisible(false)]
    public delegate void ESection_CellChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    [ComVisible(false)]
    public delegate void ESection_FormulaChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    /// <summary>
    /// A shape-level subset of the EPages events, without the page or connection methods. Every
    /// DispId it shares with EPages has the same value, for example BeforeShapeDelete 0x4040 and
    /// QueryCancelUngroup 0x389, so the two declarations route alike. CellChanged is listed first
    /// here, which has no effect on dispatch.
    /// </summary>
    [ComImport,
     TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden), 
     Guid("000D0B0B-0000-0000-C000-000000000046"), 
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface EShape
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x2800)]
        void CellChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x8040)]
        void ShapeAdded([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x385)]
        void BeforeSelectionDelete([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x2040), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ShapeChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x386)]
        void SelectionAdded([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x4040), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void BeforeShapeDelete([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [DispId(0x2080), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void TextChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x3000)]
        void FormulaChanged([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x322)]
        void ShapeParentChanged([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x323)]
        void BeforeShapeTextEdit([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x324)]
        void ShapeExitedTextEdit([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);
        /// <summary>
        /// This is a bool query like its EPages twin, marshalled back to the server as the Invoke
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x387)]
        bool QueryCancelSelectionDelete([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x388), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SelectionDeleteCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x389)]
        bool QueryCancelUngroup([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x38a)]
        void UngroupCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x38b), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool QueryCancelConvertToGroup([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
        [DispId(0x38c), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ConvertToGroupCanceled([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
    }

    /// <summary>
    /// The EShape delegates are separate types from the EPages ones with matching signatures, so
    /// code written against EPages_BeforeSelectionDeleteEventHandler cannot pass its delegate here
    /// without wrapping it.
    /// </summary>
    [ComVisible(false)]
    public delegate void EShape_BeforeSelectionDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EShape_BeforeShapeDeleteEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    [ComVisible(false)]
    public delegate void EShape_BeforeShapeTextEditEventHandler([In, MarshalAs(UnmanagedType.Interface)] Shape Shape);

    /// <summary>
    /// Uses a Cell payload like the ERow and ESection cell delegates, matching EShape.CellChanged
    /// with DispId 0x2800.
    /// </summary>
    [ComVisible(false)]
    public delegate void EShape_CellChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    /// <summary>
    /// A void notification that pairs with the bool query delegate declared below.
    /// </summary>
    [ComVisible(false)]
    public delegate void EShape_ConvertToGroupCanceledEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);

    [ComVisible(false)]
    public delegate void EShape_FormulaChangedEventHandler([In, MarshalAs(UnmanagedType.Interface)] Cell Cell);

    /// <summary>
    /// Returns bool to match EShape.QueryCancelConvertToGroup with DispId 0x38b; a handler's return
    /// value is the answer that method produces.
    /// </summary>
    [ComVisible(false)]
    public delegate bool EShape_QueryCancelConvertToGroupEventHandler([In, MarshalAs(UnmanagedType.Interface)] Selection Selection);
}
