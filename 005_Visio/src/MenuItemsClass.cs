/*
 * Exposes a COM collection of menu items that can be walked with foreach and extended. Every
 * member is dispatched by the runtime to the COM object. GetEnumerator turns the COM enumerator
 * into a .NET IEnumerator. Add appends an item and AddAt places one at an index, and both return
 * the item as a Visio.MenuItem interface, which MenuItemClass implements.
 */
#pragma warning disable 1591

namespace Visio
{
    [global::System.Runtime.InteropServices.Guid("000D0215-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MenuItemsClass : Visio.IVMenuItems, Visio.MenuItems, global::System.Collections.IEnumerable
    {
        
        /// <summary>
        /// DispId -4 is the standard COM enumerator id, TypeLibFunc 1 marks the method restricted,
        /// and the custom marshaler wraps the COM IEnumVARIANT as an IEnumerator. The two string
        /// pieces join into one assembly-qualified marshaler name.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMa" +
            "rshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [global::System.Runtime.InteropServices.DispIdAttribute(-4)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)))]
        public virtual extern global::System.Collections.IEnumerator GetEnumerator();
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MenuItem Add();
        
        /// <summary>
        /// lIndex is a 32-bit int with no managed range check.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743811)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MenuItem AddAt([global::System.Runtime.InteropServices.In()] int lIndex);
    }
}
#pragma warning restore 1591
