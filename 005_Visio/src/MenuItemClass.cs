/*
 * Exposes a COM menu item class with the same two members as MenuClass, Delete and IconFileName,
 * each dispatched by the runtime to the COM object. IconFileName is a method that takes a BSTR
 * file name, not a property setter.
 */
#pragma warning disable 1591

namespace Visio
{
    [global::System.Reflection.DefaultMember("Caption")]
    [global::System.Runtime.InteropServices.Guid("000D0210-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MenuItemClass : Visio.IVMenuItem, Visio.MenuItem
    {
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        public virtual extern void Delete();
        
        /// <summary>
        /// This id (1610743843) is two below the one MenuClass uses for the same method, so ids
        /// must be taken from this class's own type library entry.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743843)]
        public virtual extern void IconFileName([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string IconFileName);
    }
}
#pragma warning restore 1591
