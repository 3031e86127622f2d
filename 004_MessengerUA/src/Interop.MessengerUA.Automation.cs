/*
 * Declares managed views of a COM automation surface for a messaging client: a window interface, a
 * creatable class whose members are all extern calls handled by the runtime, the coclass interface
 * callers instantiate, a contacts collection, and the enums passed through those calls. No member
 * has a managed body, so each call crosses to the bound object, and the DispId on each member
 * fixes which dispatch member it reaches. Several methods return plain objects marshalled as
 * IDispatch rather than typed interfaces. The enum values are the numeric codes both sides must
 * agree on, so renumbering any member changes what the other side receives.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace MessengerUA
{
    /// <summary>
    /// FDual means the interface can be called through both its vtable and IDispatch, so member
    /// order and DispIds must both stay as declared.
    /// </summary>
    [ComImport, Guid("D6B0E4C8-FAD6-4885-B271-0DC5A584ADF8"), TypeLibType(TypeLibTypeFlags.FDual)]
    public interface IMessengerWindow
    {
        [DispId(2053), MethodImpl(MethodImplOptions.InternalCall)]
        void Close();
        /// <summary>
        /// Window handle exposed as a 32-bit int, so it is read-only and carries no pointer-sized
        /// type.
        /// </summary>
        [DispId(2048)]
        int HWND { [DispId(2048), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Left, Top, Width and Height each pair a getter and setter under one DispId, which is how
        /// a dispatch property exposes get and put on the same member id.
        /// </summary>
        [DispId(2049)]
        int Left { [DispId(2049), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(2049), MethodImpl(MethodImplOptions.InternalCall)] [param: In]
        set; }
        [DispId(2050)]
        int Top { [DispId(2050), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(2050), MethodImpl(MethodImplOptions.InternalCall)] [param: In]
        set; }
        [DispId(2051)]
        int Width { [DispId(2051), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(2051), MethodImpl(MethodImplOptions.InternalCall)] [param: In]
        set; }
        [DispId(2052)]
        int Height { [DispId(2052), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(2052), MethodImpl(MethodImplOptions.InternalCall)] [param: In]
        set; }
        [DispId(2055)]
        bool IsClosed { [DispId(2055), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2054), MethodImpl(MethodImplOptions.InternalCall)]
        void Show();
        /// <summary>
        /// IndexerName makes this indexer appear as a member named Property in metadata, matching
        /// its dispatch name. Values cross as VARIANTs in both directions because of
        /// UnmanagedType.Struct.
        /// </summary>
        [IndexerName("Property"), DispId(2056)]
        object this[[In] MWINDOWPROPERTY ePropType] { [DispId(2056), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(2056), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.Struct)] 
        set; }
    }
    /// <summary>
    /// The string form of ComSourceInterfaces lists event interfaces separated by null characters
    /// and ends with a double null. The type library flags mark the class as creatable and as an
    /// application object.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("MessengerUA.DMessengerEvents\0\0"), Guid("B69003B3-C55E-4B48-836C-BC5946FC3B28"), TypeLibType(TypeLibTypeFlags.FAppObject | TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FPreDeclId)]
    public class MessengerUIAutomationClass : IMessenger, MessengerUIAutomation, DMessengerEvents_Event
    {
        /// <summary>
        /// Each contact argument is marshalled as a VARIANT, so the same parameter can carry
        /// different kinds of value without a separate overload.
        /// </summary>
        [DispId(1285), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ViewProfile([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(1281), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object StartVoice([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(1295), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object InviteApp([In, MarshalAs(UnmanagedType.Struct)] object vContact, [In, MarshalAs(UnmanagedType.BStr)] string bstrAppID);
        [DispId(1298), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SendMail([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(1293), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OpenInbox();
        [DispId(1292), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object SendFile([In, MarshalAs(UnmanagedType.Struct)] object vContact, [In, MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        [DispId(1291), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Signout();
        /// <summary>
        /// The password is passed as a BSTR in plain memory for the duration of the call.
        /// </summary>
        [DispId(1297), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Signin([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        [DispId(1286), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetContact([In, MarshalAs(UnmanagedType.BStr)] string bstrSigninName, [In, MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        [DispId(1287), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OptionsPages([In] int hwndParent, [In] MOPTIONPAGE MOPTIONPAGE);
        [DispId(1288), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddContact([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrEMail);
        /// <summary>
        /// The three trailing Optional parameters are VARIANTs. When a C# caller omits them, the
        /// compiler supplies Type.Missing for object parameters marked Optional, which the callee
        /// receives as a missing argument.
        /// </summary>
        [DispId(1289), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void FindContact([In] int hwndParent, [In, MarshalAs(UnmanagedType.BStr)] string bstrFirstName, [In, MarshalAs(UnmanagedType.BStr)] string bstrLastName, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vbstrCity, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vbstrState, [Optional, In, MarshalAs(UnmanagedType.Struct)] object vbstrCountry);
        [DispId(1290), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object InstantMessage([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(1300), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Phone([In, MarshalAs(UnmanagedType.Struct)] object vContact, [In] MPHONE_TYPE ePhoneNumber, [In, MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        [DispId(1301), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void MediaWizard([In] int hwndParent);
        [DispId(1302), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object Page([In, MarshalAs(UnmanagedType.Struct)] object vContact);
        [DispId(1299), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AutoSignin();
        /// <summary>
        /// A get_ prefixed method is a parameterised property getter written as a method, because
        /// C# has no syntax for a property with arguments.
        /// </summary>
        [DispId(1296), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_MyPhoneNumber([In] MPHONE_TYPE PhoneType);
        /// <summary>
        /// get_MyProperty and set_MyProperty share DispId 1306: they are the get and put halves of
        /// one indexed dispatch property.
        /// </summary>
        [DispId(1306), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_MyProperty([In] MCONTACTPROPERTY ePropType);
        [DispId(1306), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_MyProperty([In] MCONTACTPROPERTY ePropType, [In, MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        /// <summary>
        /// MyContacts and MyStatus carry no DispId attribute, unlike every other member in this
        /// class.
        /// </summary>
        public virtual extern object MyContacts { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        public virtual extern MISTATUS MyStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// The coclass interface: `new MessengerUIAutomation()` creates the class that CoClass names. There is
    /// no COM on Linux, so that is the Messenger stand-in (stubs/Messenger), built into this assembly.
    /// </summary>
    [ComImport, Guid("D50C3186-0F89-48F8-B204-3604629DEE10"), CoClass(typeof(MessengerUIAutomationStandIn))]
    public interface MessengerUIAutomation : IMessenger, DMessengerEvents_Event
    {
    }
    /// <summary>
    /// The .NET event side of DMessengerEvents; no caller subscribes to these events.
    /// </summary>
    [ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DMessengerEvents_Event
    {
    }
    /// <summary>
    /// Members take implicit values 0 through 7 in declaration order, so MOPT_PHONE_PAGE is 7.
    /// Inserting a member would shift every later value.
    /// </summary>
    public enum MOPTIONPAGE
    {
        MOPT_GENERAL_PAGE,
        MOPT_PRIVACY_PAGE,
        MOPT_EXCHANGE_PAGE,
        MOPT_ACCOUNTS_PAGE,
        MOPT_CONNECTION_PAGE,
        MOPT_PREFERENCES_PAGE,
        MOPT_SERVICES_PAGE,
        MOPT_PHONE_PAGE
    }
    /// <summary>
    /// Only the invalid sentinel is declared, so any valid property code has to be passed as a cast
    /// integer.
    /// </summary>
    public enum MCONTACTPROPERTY
    {
        MCONTACTPROP_INVALID_PROPERTY = -1
    }
    /// <summary>
    /// The first three members are 0, 1 and 2, and the rest are explicit and non-consecutive, so
    /// status checks must compare for equality rather than test ranges. The local values 256 to
    /// 1024 are multiples of 256 and lie above every other member.
    /// </summary>
    public enum MISTATUS
    {
        MISTATUS_UNKNOWN,
        MISTATUS_OFFLINE,
        MISTATUS_ONLINE,
        MISTATUS_INVISIBLE = 6,
        MISTATUS_BUSY = 10,
        MISTATUS_BE_RIGHT_BACK = 14,
        MISTATUS_IDLE = 18,
        MISTATUS_AWAY = 34,
        MISTATUS_ON_THE_PHONE = 50,
        MISTATUS_OUT_TO_LUNCH = 66,
        MISTATUS_LOCAL_FINDING_SERVER = 256,
        MISTATUS_LOCAL_CONNECTING_TO_SERVER = 512,
        MISTATUS_LOCAL_SYNCHRONIZING_WITH_SERVER = 768,
        MISTATUS_LOCAL_DISCONNECTING_FROM_SERVER = 1024
    }
    /// <summary>
    /// Implicit numbering continues after the explicit -1, giving HOME 0, WORK 1 and MOBILE 2.
    /// </summary>
    public enum MPHONE_TYPE
    {
        MPHONE_TYPE_THIS = -1,
        MPHONE_TYPE_HOME,
        MPHONE_TYPE_WORK,
        MPHONE_TYPE_MOBILE
    }
    /// <summary>
    /// The two members take values 0 and 1.
    /// </summary>
    public enum MUAFOLDER
    {
        MUAFOLDER_INBOX,
        MUAFOLDER_ALL_OTHER_FOLDERS
    }
    public enum MWINDOWPROPERTY
    {
        MWINDOWPROP_INVALID_PROPERTY = -1
    }
    /// <summary>
    /// DefaultMember("Item") lets late-bound callers index the collection without naming Item,
    /// matching DispId 0 on that method.
    /// </summary>
    [ComImport, Guid("E7479A0D-BB19-44A5-968F-6F41D93EE0BC"), TypeLibType(TypeLibTypeFlags.FDual), DefaultMember("Item")]
    public interface IMessengerContacts : IEnumerable
    {
        [DispId(1792)]
        int Count { [DispId(1792), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// DispId 0 is the dispatch default member, so indexing the collection object calls Item.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([In] int Index);
        [DispId(1793), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.IDispatch)] object pMContact);
        /// <summary>
        /// DispId -4 is the standard new-enumerator id. The custom marshaler wraps the returned COM
        /// enumerator as a .NET IEnumerator, which is what lets foreach walk the collection.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }
}
