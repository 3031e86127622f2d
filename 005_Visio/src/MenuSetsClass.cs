/*
 * Exposes a COM collection of menu sets that can be enumerated with foreach, looked up by numeric
 * id and extended, all through runtime dispatch to the COM object. GetEnumerator wraps the COM
 * enumerator as an IEnumerator. get_ItemAtID returns the set for an id, and Add and AddAtID return
 * sets as Visio.MenuSet interfaces, which MenuSetClass implements.
 */
#pragma warning disable 1591

namespace Visio
{
    [global::System.Runtime.InteropServices.Guid("000D0235-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MenuSetsClass : Visio.IVMenuSets, Visio.MenuSets, global::System.Collections.IEnumerable
    {
        
        /// <summary>
        /// This uses the same enumerator setup as MenuItemsClass: id -4, the restricted flag and
        /// the enumerator custom marshaler.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMa" +
            "rshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)))]
        public virtual extern global::System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// SpecialName flags get_ItemAtID as an accessor-style member. lID is a 32-bit int, and no
        /// managed check confirms that the id exists before the call. Its id, 1610743810, is the
        /// same number MenuItemsClass uses for Add, which shows that ids are scoped to each
        /// interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialName()]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MenuSet get_ItemAtID([global::System.Runtime.InteropServices.In()] int lID);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743811)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MenuSet Add();
        
        /// <summary>
        /// AddAtID takes an id where MenuItemsClass.AddAt takes an index, and both are plain ints,
        /// so passing one kind of value for the other still compiles.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743812)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MenuSet AddAtID([global::System.Runtime.InteropServices.In()] int lID);
    }
}
#pragma warning restore 1591
