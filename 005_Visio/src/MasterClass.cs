#pragma warning disable 1591

namespace Visio
{
    /// <summary>
    /// ComImport ties this type to the COM class with this Guid, and ClassInterfaceType.None stops
    /// an extra class interface from being generated, so the object is reached through the
    /// interfaces in its base list. ComSourceInterfaces names Visio.EMaster as the event source
    /// that EMaster_Event is matched against. The embedded null characters end the name and then
    /// the list.
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("000D0A04-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfaces("Visio.EMaster\0\0")]
    [global::System.Runtime.InteropServices.ComImport()]
    public class MasterClass : Visio.IVMaster, Visio.Master, Visio.EMaster_Event
    {
        
        /// <summary>
        /// Like every member here, Delete is virtual extern with InternalCall, so the runtime
        /// supplies the body. DispId 12 must match the type library entry, because late-bound
        /// callers find the member by this number.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void Delete();
        
        /// <summary>
        /// ObjectToDrop is marshaled as a bare IUnknown, so any COM object can be passed, and a
        /// managed object goes over through its COM-callable wrapper. xPos and yPos are plain
        /// doubles with no managed conversion, and the result comes back as a Visio.Shape
        /// interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape Drop([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object ObjectToDrop, [global::System.Runtime.InteropServices.In()] double xPos, [global::System.Runtime.InteropServices.In()] double yPos);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern void CenterDrawing();
        
        /// <summary>
        /// The four doubles are the begin point and then the end point, each in x, y order. Nothing
        /// in managed code checks them, so NaN or infinite values reach COM as they are.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawLine([global::System.Runtime.InteropServices.In()] double xBegin, [global::System.Runtime.InteropServices.In()] double yBegin, [global::System.Runtime.InteropServices.In()] double xEnd, [global::System.Runtime.InteropServices.In()] double yEnd);
        
        /// <summary>
        /// DrawRectangle and DrawOval share the same x1, y1, x2, y2 signature. Swapping one for the
        /// other still compiles, and only the DispId (21 or 22) decides which COM method runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawRectangle([global::System.Runtime.InteropServices.In()] double x1, [global::System.Runtime.InteropServices.In()] double y1, [global::System.Runtime.InteropServices.In()] double x2, [global::System.Runtime.InteropServices.In()] double y2);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawOval([global::System.Runtime.InteropServices.In()] double x1, [global::System.Runtime.InteropServices.In()] double y1, [global::System.Runtime.InteropServices.In()] double x2, [global::System.Runtime.InteropServices.In()] double y2);
        
        /// <summary>
        /// xyArray is passed by reference but marked In, so the marshaler is told to copy it only
        /// into the call. Flags is a 16-bit short: a flag value such as 40000 does not fit, and an
        /// unchecked cast wraps it to -25536.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawSpline([global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.In()] double Tolerance, [global::System.Runtime.InteropServices.In()] short Flags);
        
        /// <summary>
        /// DrawBezier differs from DrawSpline only in its middle argument. Here degree is a short
        /// where DrawSpline takes a double tolerance, so passing a fractional tolerance here fails
        /// to compile instead of truncating.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawBezier([global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.In()] short degree, [global::System.Runtime.InteropServices.In()] short Flags);
        
        /// <summary>
        /// Nothing in managed code checks the array's length or element type before the call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(25)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawPolyline([global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.In()] short Flags);
        
        /// <summary>
        /// FileName crosses as a BSTR, and a null string is sent as a null BSTR rather than an
        /// empty one. Import returns a Shape interface, while Export below returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(26)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape Import([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// With no result, the only failure signal from Export is an exception raised from a
        /// failing HRESULT.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(27)]
        public virtual extern void Export([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// InsertFromFile and InsertObject share a (string, short) signature, but the first string
        /// is a file name in one and a class or ProgID in the other. Mixing them up still compiles,
        /// and only the DispId (28 or 29) separates them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(28)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape InsertFromFile([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.In()] short Flags);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(29)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape InsertObject([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ClassOrProgID, [global::System.Runtime.InteropServices.In()] short Flags);
        
        /// <summary>
        /// OpenIconWindow also exists in MasterShortcutClass, at id 13 rather than 31. Dispatch ids
        /// belong to each class and must not be copied between them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(30)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Window OpenDrawWindow();
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(31)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Window OpenIconWindow();
        
        /// <summary>
        /// Open returns a Visio.Master interface rather than this class, so its result is used
        /// through that interface. Close, at id 33, takes and returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(32)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Master Open();
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(33)]
        public virtual extern void Close();
        
        /// <summary>
        /// IDArray is an out parameter, so whatever array the caller held in that variable is
        /// replaced. The short result comes back as the return value. DropManyU at id 55 has an
        /// identical signature, so a call to the wrong one is not caught.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(34)]
        public virtual extern short DropMany([global::System.Runtime.InteropServices.In()] ref System.Array ObjectsToInstance, [global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.Out()] out System.Array IDArray);
        
        /// <summary>
        /// formulaArray comes back only through the out parameter, so the caller need not allocate
        /// it. GetFormulasU at id 56 has the same signature.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(35)]
        public virtual extern void GetFormulas([global::System.Runtime.InteropServices.In()] ref System.Array SID_SRCStream, [global::System.Runtime.InteropServices.Out()] out System.Array formulaArray);
        
        /// <summary>
        /// The argument order is stream, Flags, units, then the out results. SetResults places
        /// units, then results, then Flags last, so arguments cannot be carried over between the
        /// two calls by position.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(36)]
        public virtual extern void GetResults([global::System.Runtime.InteropServices.In()] ref System.Array SID_SRCStream, [global::System.Runtime.InteropServices.In()] short Flags, [global::System.Runtime.InteropServices.In()] ref System.Array UnitsNamesOrCodes, [global::System.Runtime.InteropServices.Out()] out System.Array resultArray);
        
        /// <summary>
        /// The stream and formula arrays are passed in, Flags follows them, and a short is the only
        /// value returned.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(37)]
        public virtual extern short SetFormulas([global::System.Runtime.InteropServices.In()] ref System.Array SID_SRCStream, [global::System.Runtime.InteropServices.In()] ref System.Array formulaArray, [global::System.Runtime.InteropServices.In()] short Flags);
        
        /// <summary>
        /// Flags comes last here, unlike in GetResults, where it follows the stream.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(38)]
        public virtual extern short SetResults([global::System.Runtime.InteropServices.In()] ref System.Array SID_SRCStream, [global::System.Runtime.InteropServices.In()] ref System.Array UnitsNamesOrCodes, [global::System.Runtime.InteropServices.In()] ref System.Array resultArray, [global::System.Runtime.InteropServices.In()] short Flags);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(40)]
        public virtual extern void ImportIcon([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// TypeLibFunc 0x40 is the FHidden flag, so browsers that honour it hide this method. It
        /// takes a BSTR and a short, but unlike ExportIcon it has no optional TransparentRGB
        /// argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(41)]
        [global::System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(0x40)))]
        public virtual extern void ExportIconTransparentAsBlack([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.In()] short Flags);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(42)]
        public virtual extern void Layout();
        
        /// <summary>
        /// The four corners come back through out doubles in left, bottom, right, top order, not
        /// the left, top, right, bottom order used by many other APIs. Assigning them by position
        /// needs care.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(43)]
        public virtual extern void BoundingBox([global::System.Runtime.InteropServices.In()] short Flags, [global::System.Runtime.InteropServices.Out()] out double lpr8Left, [global::System.Runtime.InteropServices.Out()] out double lpr8Bottom, [global::System.Runtime.InteropServices.Out()] out double lpr8Right, [global::System.Runtime.InteropServices.Out()] out double lpr8Top);
        
        /// <summary>
        /// The result is a Visio.MasterShortcut interface, which MasterShortcutClass implements.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(53)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.MasterShortcut CreateShortcut();
        
        /// <summary>
        /// DropManyU takes the same arrays, out IDArray and short result as DropMany, but is
        /// dispatched at id 55 instead of 34.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(55)]
        public virtual extern short DropManyU([global::System.Runtime.InteropServices.In()] ref System.Array ObjectsToInstance, [global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.Out()] out System.Array IDArray);
        
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(56)]
        public virtual extern void GetFormulasU([global::System.Runtime.InteropServices.In()] ref System.Array SID_SRCStream, [global::System.Runtime.InteropServices.Out()] out System.Array formulaArray);
        
        /// <summary>
        /// Unlike DrawSpline and DrawBezier, DrawNURBS takes degree and Flags first and the arrays
        /// after. knots is a second array passed by reference, and weights is an optional VARIANT
        /// that may be omitted.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(57)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        public virtual extern Visio.Shape DrawNURBS([global::System.Runtime.InteropServices.In()] short degree, [global::System.Runtime.InteropServices.In()] short Flags, [global::System.Runtime.InteropServices.In()] ref System.Array xyArray, [global::System.Runtime.InteropServices.In()] ref System.Array knots, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object weights);
        
        /// <summary>
        /// TransparentRGB is marshaled as a VARIANT and marked Optional, so it may be left out.
        /// FileName and Flags are required.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(58)]
        public virtual extern void ExportIcon([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [global::System.Runtime.InteropServices.In()] short Flags, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object TransparentRGB);
        
        /// <summary>
        /// The last three members use large dispatch ids that break the small sequence above. Each
        /// id must still match the type library, or late-bound calls reach the wrong member.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743884)]
        public virtual extern void ResizeToFitContents();
        
        /// <summary>
        /// Flags is an optional VARIANT here, not a short as elsewhere, so an int, a short or
        /// nothing at all can be passed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743885)]
        public virtual extern void Paste([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Flags);
        
        /// <summary>
        /// Format is a required 32-bit int, while Link and DisplayAsIcon are optional VARIANTs, so
        /// callers may supply Format alone.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743886)]
        public virtual extern void PasteSpecial([global::System.Runtime.InteropServices.In()] int Format, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Link, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Optional()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayAsIcon);
    }
}
#pragma warning restore 1591
