/*
 * Declares the managed side of a COM messenger automation library: one IDispatch-only event
 * interface, a delegate for each event, and two dual interfaces for driving the client and reading
 * contacts. Calls made through IMessenger hand back contacts and sessions as untyped IDispatch
 * objects. The caller casts a contact to IMessengerContact to read its name, status, phone numbers
 * and properties. Events go the other way: the COM source invokes DMessengerEvents members by
 * DispId, and the delegates repeat those signatures so handlers can be attached one event at a
 * time. Every member is a runtime-implemented stub, so signatures, DispIds and member order must
 * match the type library exactly.
 */
namespace MessengerUA
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// DMessengerEvents Interface
    /// </summary>
    [ComImport()]
    [Guid("C9A6A6B6-9BC1-43A5-B06B-E58874EEBC96")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DMessengerEvents
    {
        
        /// <summary>
        /// Because DMessengerEvents is IDispatch-only, the source reaches each member through
        /// Invoke by its DispId, so declaration order is free here but each number must equal the
        /// one the source fires; 1032 is simply this event's id even though it sits first.
        /// </summary>
        [DispId(1032)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnAppShutdown();
        
        /// <summary>
        /// The int hr is the status code of the sign-in attempt, passed as a value instead of
        /// raised as an exception, so a handler must test it itself, e.g. treating hr &lt; 0 as
        /// failure by the usual HRESULT sign rule.
        /// </summary>
        [DispId(1024)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnSignin(
[In()] int hr);
        
        /// <summary>
        /// Takes no arguments, so a handler that needs the resulting state must query it
        /// afterwards, for example through IMessenger.MyStatus.
        /// </summary>
        [DispId(1025)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnSignout();
        
        /// <summary>
        /// pMContact is marshaled as a raw IDispatch object; to read its fields, cast it to
        /// IMessengerContact, which succeeds only if the COM object answers that interface.
        /// </summary>
        [DispId(1026)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactListAdd(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// Same argument shape as OnContactListAdd; the removed contact still arrives as an untyped
        /// IDispatch object.
        /// </summary>
        [DispId(1027)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactListRemove(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pMContact);
        
        /// <summary>
        /// Only the previous friendly name is passed, as a BSTR marshaled to string; the new name
        /// is not among the arguments and has to be read separately.
        /// </summary>
        [DispId(1029)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnMyFriendlyNameChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrPrevFriendlyName);
        
        /// <summary>
        /// The status arrives as an MISTATUS enum value, carried across as its underlying integer.
        /// </summary>
        [DispId(1031)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnMyStatusChange(
[In()] int hr, 
[In()] MISTATUS mMYStatusOE);
        
        /// <summary>
        /// One of the few events here with no hr argument; the phone slot and the number are its
        /// only inputs.
        /// </summary>
        [DispId(1038)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnMyPhoneChange(
[In()] MPHONE_TYPE PhoneType, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// vPropVal is a VARIANT marshaled to object, so its runtime type depends on what was
        /// stored, e.g. a VT_BSTR arrives as System.String and a VT_I4 as a boxed int; check the
        /// type before casting.
        /// </summary>
        [DispId(1033)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnMyPropertyChange(
[In()] int hr, 
[In()] MCONTACTPROPERTY ePropType, 
[In()] [MarshalAs(UnmanagedType.Struct)] object vPropVal);
        
        /// <summary>
        /// Carries the contact and its previous name; the current name can be read from
        /// ((IMessengerContact)pMContact).FriendlyName.
        /// </summary>
        [DispId(1028)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactFriendlyNameChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pMContact, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrPrevFriendlyName);
        
        /// <summary>
        /// The only contact event here without an hr argument; it passes just the contact and an
        /// MISTATUS value.
        /// </summary>
        [DispId(1030)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactStatusChange(
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pMContact, 
[In()] MISTATUS mPrevStatusOE);
        
        /// <summary>
        /// Pairs a contact with a property VARIANT, as OnMyPropertyChange does for the user; the
        /// parameter is named pContact rather than pMContact but is marshaled identically.
        /// </summary>
        [DispId(1034)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactPropertyChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pContact, 
[In()] MCONTACTPROPERTY ePropType, 
[In()] [MarshalAs(UnmanagedType.Struct)] object vPropVal);
        
        /// <summary>
        /// pBoolBlock is a plain input bool; under default COM interop marshaling on an interface
        /// method it crosses as a VARIANT_BOOL.
        /// </summary>
        [DispId(1035)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactBlockChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pContact, 
[In()] bool pBoolBlock);
        
        /// <summary>
        /// Same shape as OnContactBlockChange; only the DispId and the flag differ.
        /// </summary>
        [DispId(1036)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactPagerChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pContact, 
[In()] bool pBoolPage);
        
        /// <summary>
        /// Combines the contact, the MPHONE_TYPE slot and the number as a string; the same value
        /// can be read again through the contact's PhoneNumber indexer with that PhoneType.
        /// </summary>
        [DispId(1037)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnContactPhoneChange(
[In()] int hr, 
[In()] [MarshalAs(UnmanagedType.IDispatch)] object pContact, 
[In()] MPHONE_TYPE PhoneType, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// The only event with an in/out argument: pBoolfEnableDefault is passed by reference, so a
        /// value the handler assigns is marshaled back to the COM caller after the handler returns,
        /// and leaving it untouched hands back the value that came in.
        /// </summary>
        [DispId(1039)]
[MethodImpl(MethodImplOptions.InternalCall)]
[PreserveSig()]
        void OnUnreadEmailChange(
[In()] MUAFOLDER mFolder, 
[In()] int cUnreadEmail, 
[In(), Out()] ref bool pBoolfEnableDefault);
    }

    /// <summary>
    /// Each delegate repeats the parameter list of the DMessengerEvents method with the same name,
    /// so a handler of this type fits that one event; ComVisible(false) keeps these .NET-only types
    /// out of any exported type library, and changing a delegate without its interface method
    /// breaks the match.
    /// </summary>
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnAppShutdownEventHandler();
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnSigninEventHandler(int hr);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnSignoutEventHandler();
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactListAddEventHandler(int hr, object pMContact);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactListRemoveEventHandler(int hr, object pMContact);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnMyFriendlyNameChangeEventHandler(int hr, string bstrPrevFriendlyName);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnMyStatusChangeEventHandler(int hr, MISTATUS mMYStatusOE);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnMyPhoneChangeEventHandler(MPHONE_TYPE PhoneType, string bstrNumber);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnMyPropertyChangeEventHandler(int hr, MCONTACTPROPERTY ePropType, object vPropVal);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactFriendlyNameChangeEventHandler(int hr, object pMContact, string bstrPrevFriendlyName);
    
    /// <summary>
    /// Like OnContactStatusChange, this is the only contact delegate with no hr parameter.
    /// </summary>
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactStatusChangeEventHandler(object pMContact, MISTATUS mPrevStatusOE);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactPropertyChangeEventHandler(int hr, object pContact, MCONTACTPROPERTY ePropType, object vPropVal);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactBlockChangeEventHandler(int hr, object pContact, bool pBoolBlock);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactPagerChangeEventHandler(int hr, object pContact, bool pBoolPage);
    
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnContactPhoneChangeEventHandler(int hr, object pContact, MPHONE_TYPE PhoneType, string bstrNumber);
    
    /// <summary>
    /// Keeps ref on the last parameter to mirror the in/out argument of OnUnreadEmailChange, so an
    /// assignment made in the handler can reach the caller.
    /// </summary>
    [ComVisible(false)]
    public delegate void DMessengerEvents_OnUnreadEmailChangeEventHandler(MUAFOLDER mFolder, int cUnreadEmail, ref bool pBoolfEnableDefault);
    
    /// <summary>
    /// IMessenger Interface
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDual)]
    [Guid("D50C3186-0F89-48F8-B204-3604629DEE10")]
    public interface IMessenger
    {
        
        /// <summary>
        /// DispId: 1285
        /// </summary>
        [DispId(1285)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void ViewProfile([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispId: 1281
        /// </summary>
        [DispId(1281)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object StartVoice([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispId: 1295
        /// </summary>
        [DispId(1295)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InviteApp(
[In()] [MarshalAs(UnmanagedType.Struct)] object vContact, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrAppID);
        
        /// <summary>
        /// DispId: 1298
        /// </summary>
        [DispId(1298)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void SendMail([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispId: 1293
        /// </summary>
        [DispId(1293)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void OpenInbox();
        
        /// <summary>
        /// DispId: 1292
        /// </summary>
        [DispId(1292)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object SendFile(
[In()] [MarshalAs(UnmanagedType.Struct)] object vContact, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrFileName);
        
        /// <summary>
        /// DispId: 1291
        /// </summary>
        [DispId(1291)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void Signout();
        
        /// <summary>
        /// DispId: 1297
        /// </summary>
        [DispId(1297)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void Signin(
[In()] int hwndParent, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrPassword);
        
        /// <summary>
        /// DispId: 1286
        /// </summary>
        [DispId(1286)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetContact(
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrSigninName, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrServiceId);
        
        /// <summary>
        /// DispId: 1287
        /// </summary>
        [DispId(1287)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void OptionsPages(
[In()] int hwndParent, 
[In()] MOPTIONPAGE MOPTIONPAGE);
        
        /// <summary>
        /// DispId: 1288
        /// </summary>
        [DispId(1288)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void AddContact(
[In()] int hwndParent, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrEMail);
        
        /// <summary>
        /// DispId: 1289
        /// </summary>
        [DispId(1289)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void FindContact(
[In()] int hwndParent, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrFirstName, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrLastName, 
[Optional()] [In()] [MarshalAs(UnmanagedType.Struct)] object vbstrCity, 
[Optional()] [In()] [MarshalAs(UnmanagedType.Struct)] object vbstrState, 
[Optional()] [In()] [MarshalAs(UnmanagedType.Struct)] object vbstrCountry);
        
        /// <summary>
        /// DispId: 1290
        /// </summary>
        [DispId(1290)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object InstantMessage([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispId: 1300
        /// </summary>
        [DispId(1300)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Phone(
[In()] [MarshalAs(UnmanagedType.Struct)] object vContact, 
[In()] MPHONE_TYPE ePhoneNumber, 
[In()] [MarshalAs(UnmanagedType.BStr)] string bstrNumber);
        
        /// <summary>
        /// DispId: 1301
        /// </summary>
        [DispId(1301)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void MediaWizard([In()] int hwndParent);
        
        /// <summary>
        /// DispId: 1302
        /// </summary>
        [DispId(1302)]
[MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Page([In()] [MarshalAs(UnmanagedType.Struct)] object vContact);
        
        /// <summary>
        /// DispId: 1299
        /// </summary>
        [DispId(1299)]
[MethodImpl(MethodImplOptions.InternalCall)]
        void AutoSignin();
        
        /// <summary>
        /// DispId: 1296
        /// </summary>
        [DispId(1296)]
[MethodImpl(MethodImplOptions.InternalCall)]
[SpecialName()]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_MyPhoneNumber([In()] MPHONE_TYPE PhoneType);
        
        /// <summary>
        /// DispId: 1306
        /// </summary>
        [DispId(1306)]
[MethodImpl(MethodImplOptions.InternalCall)]
[SpecialName()]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_MyProperty([In()] MCONTACTPROPERTY ePropType);
        
        /// <summary>
        /// DispId: 1306
        /// </summary>
        [DispId(1306)]
[MethodImpl(MethodImplOptions.InternalCall)]
[SpecialName()]
        void set_MyProperty(
[In()] MCONTACTPROPERTY ePropType, 
[In()] [MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        
        /// <summary>
        /// The signed-in user's contact list, an IMessengerContacts object.
        /// </summary>
        object MyContacts
        {
            // IMessenger is dual, and a ComImport interface without an InterfaceType attribute
            // binds as dual, so calls go through vtable slots in declaration order; this getter's
            // slot comes after every method above, and moving any member shifts every later slot.
            // The contact list returns as an untyped IDispatch object.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// The signed-in user's status; MISTATUS_OFFLINE when not signed in.
        /// </summary>
        MISTATUS MyStatus
        {
            // MyStatus has only a getter, so status cannot be set through this property.
            // get_MyProperty and set_MyProperty above share DispId 1306 as a propget/propput pair
            // and are declared as methods because C# allows an argument on a property only through
            // an indexer.
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// IMessengerContact Interface
    /// </summary>
    [ComImport()]
    [Guid("E7479A0F-BB19-44A5-968F-6F41D93EE0BC")]
    [TypeLibType(TypeLibTypeFlags.FDual)]
    public interface IMessengerContact
    {
        
        /// <summary>
        /// DispId: 1536
        /// </summary>
        [DispId(1536)]
        string FriendlyName
        {
            // IMessengerContact is dual too, so this order is the vtable order: FriendlyName
            // through ServiceId must stay in this sequence even though DispIds do not ascend, e.g.
            // IsSelf (1541) follows the indexer (1544).
            [DispId(1536)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// DispId: 1537
        /// </summary>
        [DispId(1537)]
        MISTATUS Status
        {
            // Read-only; it returns the contact's current MISTATUS value, the same enum the status
            // events carry.
            [DispId(1537)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// DispId: 1538
        /// </summary>
        [DispId(1538)]
        string SigninName
        {
            // SigninName and ServiceId match the two strings IMessenger.GetContact takes, so
            // together they can be used to look this contact up again.
            [DispId(1538)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// DispId: 1539
        /// </summary>
        [DispId(1539)]
        string ServiceName
        {
            // ServiceName is a separate read-only string from ServiceId (DispId 1545); both are
            // BSTRs marshaled to string.
            [DispId(1539)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// DispId: 1540
        /// </summary>
        [DispId(1540)]
        bool Blocked
        {
            // Blocked is the only plain property here with both accessors; get and set share
            // DispId 1540 as a propget/propput pair and take consecutive vtable slots.
            [DispId(1540)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // [param: In()] marks the new value as input only; assigning Blocked passes the bool
            // to the COM object through this setter's slot.
            [DispId(1540)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// DispId: 1543
        /// </summary>
        [DispId(1543)]
        bool CanPage
        {
            // Read-only, unlike Blocked. The indexer after it is exposed to COM under the name
            // PhoneNumber through IndexerName, while C# callers write contact[phoneType].
            [DispId(1543)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// DispId: 1544
        /// </summary>
        [DispId(1544)]
        [IndexerName("PhoneNumber")]
        string this [[In()] MPHONE_TYPE PhoneType]
        {
            [DispId(1544)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// DispId: 1541
        /// </summary>
        [DispId(1541)]
        bool IsSelf
        {
            // IsSelf is declared after the PhoneNumber indexer, so its slot follows the indexer's,
            // and the Property pair comes next.
            [DispId(1541)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        /// <summary>
        /// DispId: 1542
        /// </summary>
        [DispId(1542)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName()]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Property([In()] MCONTACTPROPERTY ePropType);
        
        /// <summary>
        /// DispId: 1542
        /// </summary>
        [DispId(1542)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName()]
        void set_Property(
[In()] MCONTACTPROPERTY ePropType, 
[In()] [MarshalAs(UnmanagedType.Struct)] object pvPropVal);
        
        /// <summary>
        /// DispId: 1545
        /// </summary>
        [DispId(1545)]
        string ServiceId
        {
            // ServiceId is the last member and takes the final vtable slot after
            // get_Property/set_Property, which share DispId 1542 and are methods because the
            // property takes an MCONTACTPROPERTY argument.
            [DispId(1545)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
