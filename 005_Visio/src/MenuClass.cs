/*
 * Exposes a COM menu class with two runtime-dispatched members. IconFileName is a method taking a
 * BSTR, not a property, so a caller sets the icon by calling it with the file name. Caption is the
 * default member for late-bound callers.
 */
#pragma warning disable 1591

namespace Visio
{
    [global::System.Reflection.DefaultMember("Caption")]
    [global::System.Runtime.InteropServices.Guid("000D0220-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MenuClass : Visio.IVMenu, Visio.Menu
    {
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        public virtual extern void Delete();
        
        /// <summary>
        /// This id (1610743845) differs from the one IconFileName has in MenuItemClass
        /// (1610743843), so the two cannot be swapped.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743845)]
        public virtual extern void IconFileName([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string IconFileName);
    }
}
#pragma warning restore 1591
