namespace LansaRel.Core {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eVersions {
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        Noraml,
        
        /// <remarks/>
        Removed,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eAction {
        
        /// <remarks/>
        ENull,
        
        /// <remarks/>
        Send,
        
        /// <remarks/>
        Receive,
        
        /// <remarks/>
        ReceiveReadOnly,
        
        /// <remarks/>
        Open,
        
        /// <remarks/>
        Shred,
        
        /// <remarks/>
        Restore,
        
        /// <remarks/>
        CheckOut,
        
        /// <remarks/>
        CheckIn,
        
        /// <remarks/>
        Finalize,
        
        /// <remarks/>
        Cancel,
        
        /// <remarks/>
        Reject,
        
        /// <remarks/>
        UndoOpen,
        
        /// <remarks/>
        UndoCheckOut,
        
        /// <remarks/>
        CancelFinalize,
        
        /// <remarks/>
        Return,
        
        /// <remarks/>
        RemoveVersion,
        
        /// <remarks/>
        RestoreVersion,
        
        /// <remarks/>
        DeleteVersion,
        
        /// <remarks/>
        AddToFavorites,
        
        /// <remarks/>
        Remove,
        
        /// <remarks/>
        Rename,
        
        /// <remarks/>
        Add,
        
        /// <remarks/>
        SecurityChange,
        
        /// <remarks/>
        AuditChange,
        
        /// <remarks/>
        ExpiryChange,
        
        /// <remarks/>
        ClassificationChange,
        
        /// <remarks/>
        Fetch,
        
        /// <remarks/>
        SchemaAdd,
        
        /// <remarks/>
        SchemaUpdate,
        
        /// <remarks/>
        SchemaRemove,
        
        /// <remarks/>
        SetPrivilege,
        
        /// <remarks/>
        ChangeStorage,
        
        /// <remarks/>
        StartService,
        
        /// <remarks/>
        StopService,
        
        /// <remarks/>
        DeletePermanently,
        
        /// <remarks/>
        VersionFileAccess,
        
        /// <remarks/>
        SetVersionComment,
        
        /// <remarks/>
        SetAccessLevel,
        
        /// <remarks/>
        AccessLevelAdd,
        
        /// <remarks/>
        AccessLevelUpdate,
        
        /// <remarks/>
        AccessLevelRemove,
        
        /// <remarks/>
        AccessLevelActorChange,
        
        /// <remarks/>
        AddBinary,
        
        /// <remarks/>
        ExpertSend,
        
        /// <remarks/>
        ExpertSendReadOnly,
        
        /// <remarks/>
        SendOutCopy,
        
        /// <remarks/>
        Set,
        
        /// <remarks/>
        ChangeAudit = AuditChange,
        
        /// <remarks/>
        ChangeSecurity = SecurityChange,
        
        /// <remarks/>
        ChangeExpiryDate = ExpiryChange,
        
        /// <remarks/>
        ChangeClassification = ClassificationChange,
        
        /// <remarks/>
        ChangeAccessLevel = SetAccessLevel,
        
        /// <remarks/>
        Document_Version_SetComment = SetVersionComment,
        
        /// <remarks/>
        ManageRoles = SetPrivilege,
        
        /// <remarks/>
        AccessLevelActorRemove = AccessLevelActorChange,
        
        /// <remarks/>
        RemoveVersionPermanently = DeleteVersion,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eDelete {
        
        /// <remarks/>
        UnShred = 0,
        
        /// <remarks/>
        Shred = 2,
        
        /// <remarks/>
        Logical = 1,
        
        /// <remarks/>
        Physical = 3,
        
        /// <remarks/>
        NULL = UnShred,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eAddDocumentOption {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        WipeMetadata,
        
        /// <remarks/>
        IgnoreCheckExistence,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eActorType {
        
        /// <remarks/>
        User,
        
        /// <remarks/>
        Group,
        
        /// <remarks/>
        Domain,
        
        /// <remarks/>
        MSN,
        
        /// <remarks/>
        Mail,
        
        /// <remarks/>
        Peer,
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        Agent,
        
        /// <remarks/>
        At_User = User,
        
        /// <remarks/>
        At_Group = Group,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lansarel.com/")]
    public enum eSchemaType {
        
        /// <remarks/>
        Internal,
        
        /// <remarks/>
        System,
        
        /// <remarks/>
        Application,
        
        /// <remarks/>
        Business,
        
        /// <remarks/>
        None,
    }
}
