/*
 * Exposes a COM menu set class with one member, Delete, which has no managed body and is
 * dispatched by the runtime under its id. Caption is the default member for late-bound callers.
 */
#pragma warning disable 1591

namespace Visio
{
    [global::System.Reflection.DefaultMember("Caption")]
    [global::System.Runtime.InteropServices.Guid("000D0230-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MenuSetClass : Visio.IVMenuSet, Visio.MenuSet
    {
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        public virtual extern void Delete();
    }
}
#pragma warning restore 1591
