/*
 * Exposes a COM shortcut object to managed code through the interfaces in its base list. Its four
 * members have no managed body and are dispatched by the runtime to the COM object by id.
 * MasterClass.CreateShortcut returns this kind of object as a Visio.MasterShortcut interface. No
 * ComSourceInterfaces attribute is given, so the class declares no event source.
 */
#pragma warning disable 1591

namespace Visio
{
    /// <summary>
    /// DefaultMember names Name as the member that reflection and late-bound callers use when no
    /// member is specified.
    /// </summary>
    [global::System.Reflection.DefaultMember("Name")]
    [global::System.Runtime.InteropServices.Guid("000D0A25-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MasterShortcutClass : Visio.IVMasterShortcut, Visio.MasterShortcut
    {
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern void Delete();
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        public virtual extern void ImportIcon([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// TransparentRGB is an optional VARIANT. The ids here, 9 to 13, differ from those of the
        /// same-named members in MasterClass, so the two classes cannot share them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void ExportIcon([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.In()] short Flags, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object TransparentRGB);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Window OpenIconWindow();
    }
}
#pragma warning restore 1591
