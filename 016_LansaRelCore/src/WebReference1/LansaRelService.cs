namespace LansaRel.Core.LansaRelService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Client of a remote peer's LansaRel web service (SOAP, document/literal), one method per
    /// web method the core calls.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="LansaRelSoap", Namespace="http://www.lansarel.com/")]
    public partial class LansaRel : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public LansaRel() {
        }
        
        /// <summary>
        /// Texts travel as UTF-8 bytes; null stays null.
        /// </summary>
        public static byte[] StringGetBytes(string value) {
            // UTF-8 keeps every character of the text, where a single-byte encoding would lose
            // non-ASCII characters. Whatever decodes the byte[] parameters below must also read
            // UTF-8.
            return value == null ? null : System.Text.Encoding.UTF8.GetBytes(value);
        }

        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Peer_AccessLevels", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] Peer_AccessLevels() {
            // Invoke finds this method by the name it is given, so that string must equal the C#
            // method name. The action sent on the wire comes from the attribute instead. The empty
            // argument array matches the empty parameter list.
            object[] results = this.Invoke("Peer_AccessLevels", new object[] {});
            // The element types of the returned array are whatever the serializer produced from
            // the response, so callers cast each element.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_GetDocumentHistory", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities_GetDocumentHistory(int docID) {
            // Invoke is synchronous. It blocks until the response arrives and raises a
            // SoapException when the service answers with a fault, so every call in this class can
            // throw as well as return.
            object[] results = this.Invoke("Activities_GetDocumentHistory", new object[] {docID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_EnumActivities", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities_EnumActivities(int docID) {
            // With the wrapped parameter style, each argument is sent as an element named after
            // its C# parameter. Renaming docID here renames the element the service receives.
            object[] results = this.Invoke("Activities_EnumActivities", new object[] {docID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_Get", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities_Get(int actvID) {
            // actvID is sent under that element name, so the parameter's spelling is part of the
            // request.
            object[] results = this.Invoke("Activities_Get", new object[] {actvID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities__Get", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities__Get(eAction action, int docID, string version) {
            // SOAP operations are matched by name, not by parameter list, so the extra underscores
            // give these Get calls distinct operations. Each name must read the same in the action
            // URI and in Invoke. The eAction value travels as its member name, so renaming a
            // member changes what is sent.
            object[] results = this.Invoke("Activities__Get", new object[] {action, docID, version});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities___Get", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities___Get(eAction action, int docIDTemp) {
            // This has the same shape as Activities__Get without the version, and docIDTemp is the
            // element name the service receives.
            object[] results = this.Invoke("Activities___Get", new object[] {action, docIDTemp});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_CollaborationDeActive", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Activities_CollaborationDeActive(string activity) {
            // A void call still waits for the response. results is not read, but a fault from the
            // service still surfaces as an exception.
            object[] results = this.Invoke("Activities_CollaborationDeActive", new object[] {activity});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_CollaborationDelete", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Activities_CollaborationDelete(string activity) {
            object[] results = this.Invoke("Activities_CollaborationDelete", new object[] {activity});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Activities_CollaborationAdd", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activities_CollaborationAdd(string activity) {
            object[] results = this.Invoke("Activities_CollaborationAdd", new object[] {activity});
            // If the response has no return element, results[0] is null and this returns null
            // rather than throwing.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Actors_Get", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Actors_Get(string actorID) {
            object[] results = this.Invoke("Actors_Get", new object[] {actorID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_Common_GetAssigendProperties", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] Schemas_Common_GetAssigendProperties(string commonPropID) {
            object[] results = this.Invoke("Schemas_Common_GetAssigendProperties", new object[] {commonPropID});
            // The operation name must stay spelled exactly as the service declares it, because
            // both the action URI and the Invoke name carry it.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Rename", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_Rename(int id, string newName) {
            object[] results = this.Invoke("Document_Rename", new object[] {id, newName});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_CheckOut", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_CheckOut(int id) {
            object[] results = this.Invoke("Document_CheckOut", new object[] {id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_UndoCheckOut", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_UndoCheckOut(int id) {
            object[] results = this.Invoke("Document_UndoCheckOut", new object[] {id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_CheckIn", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_CheckIn(int id, string fileGuid) {
            object[] results = this.Invoke("Document_CheckIn", new object[] {id, fileGuid});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Delete", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_Delete(int id, eDelete flag, bool ignoreOpenException) {
            // flag travels as the eDelete member name, so members must have the same names on both
            // sides.
            object[] results = this.Invoke("Document_Delete", new object[] {id, flag, ignoreOpenException});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Finalize", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_Finalize(int id, long expiryDate, bool deleteMinorVersions, byte[] comment) {
            // expiryDate is passed as a raw long, not a DateTime, so both sides must agree on how
            // it encodes a date. comment travels as bytes, in the form StringGetBytes produces.
            object[] results = this.Invoke("Document_Finalize", new object[] {id, expiryDate, deleteMinorVersions, comment});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_CancelFinalizing", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_CancelFinalizing(int id) {
            object[] results = this.Invoke("Document_CancelFinalizing", new object[] {id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Collaps", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Document_Collaps(int id, string version, bool permanently) {
            object[] results = this.Invoke("Document_Collaps", new object[] {id, version, permanently});
            // The int result must be present. If the return element is missing, results[0] is null
            // and the unboxing cast throws NullReferenceException.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Restore", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Document_Restore(int id, string version) {
            object[] results = this.Invoke("Document_Restore", new object[] {id, version});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_EnumOwners", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Document_EnumOwners(int id) {
            object[] results = this.Invoke("Document_EnumOwners", new object[] {id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetExpiryDate", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetExpiryDate(int id, long expiryDate) {
            // expiryDate follows the same long encoding as Document_Finalize.
            object[] results = this.Invoke("Document_SetExpiryDate", new object[] {id, expiryDate});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetAccessLevel", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetAccessLevel(int id, int accessLevel) {
            object[] results = this.Invoke("Document_SetAccessLevel", new object[] {id, accessLevel});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetInheritPermission", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetInheritPermission(int id, bool inherit) {
            object[] results = this.Invoke("Document_SetInheritPermission", new object[] {id, inherit});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetInheritAudit", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetInheritAudit(int id, bool inherit) {
            object[] results = this.Invoke("Document_SetInheritAudit", new object[] {id, inherit});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetOwner", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetOwner(int id, string actorID) {
            object[] results = this.Invoke("Document_SetOwner", new object[] {id, actorID});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_EnumPermissions", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Document_EnumPermissions(int id) {
            object[] results = this.Invoke("Document_EnumPermissions", new object[] {id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_GetPermission", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_GetPermission(int id, string actorID, ref int allowed, ref int disAllowed) {
            // The current allowed and disAllowed values are sent in the request as well. The
            // replies come back as results[0] and results[1], in the order the ref parameters are
            // declared, and overwrite both.
            object[] results = this.Invoke("Document_GetPermission", new object[] {id, actorID, allowed, disAllowed});
            allowed = ((int)(results[0]));
            disAllowed = ((int)(results[1]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document__SetPermission", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document__SetPermission(int id, object[] acl) {
            // XmlSerializer writes each element of acl with its runtime type. That type must be
            // one the serializer knows for object, otherwise the call fails before anything is
            // sent.
            object[] results = this.Invoke("Document__SetPermission", new object[] {id, acl});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetPermission", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetPermission(int id, string actorID, int allowed, int disAllowed) {
            object[] results = this.Invoke("Document_SetPermission", new object[] {id, actorID, allowed, disAllowed});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_EnumAudits", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Document_EnumAudits(int id) {
            object[] results = this.Invoke("Document_EnumAudits", new object[] {id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_GetAudit", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_GetAudit(int id, string actorID, ref int success, ref int fail) {
            // success is read from results[0] and fail from results[1]. The two out values are
            // read by position, so their order must match the response.
            object[] results = this.Invoke("Document_GetAudit", new object[] {id, actorID, success, fail});
            success = ((int)(results[0]));
            fail = ((int)(results[1]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_SetAudit", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_SetAudit(int id, string actorID, int success, int fail) {
            object[] results = this.Invoke("Document_SetAudit", new object[] {id, actorID, success, fail});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_EnumVersions", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] Document_EnumVersions(int id, eVersions versions) {
            object[] results = this.Invoke("Document_EnumVersions", new object[] {id, versions});
            // versions travels as the eVersions member name. The returned elements are typed by
            // the serializer, as for Peer_AccessLevels.
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_GetVersion", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Document_GetVersion(int id, string version) {
            object[] results = this.Invoke("Document_GetVersion", new object[] {id, version});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_WriteMetadata", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Document_WriteMetadata(int id, string metadata) {
            object[] results = this.Invoke("Document_WriteMetadata", new object[] {id, metadata});
            // A missing return element would make this bool cast throw, just as the int results
            // do.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Open", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Document_Open(int id) {
            object[] results = this.Invoke("Document_Open", new object[] {id});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_UndoOpen", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_UndoOpen(int id, int actId) {
            object[] results = this.Invoke("Document_UndoOpen", new object[] {id, actId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Return_Completed", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_Return_Completed(int id, int actId) {
            object[] results = this.Invoke("Document_Return_Completed", new object[] {id, actId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_ReturnInitiated", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Document_ReturnInitiated(int id, int actId, bool fileChanged, bool ignoreVersionChangeException, ref bool chkout) {
            object[] results = this.Invoke("Document_ReturnInitiated", new object[] {id, actId, fileChanged, ignoreVersionChangeException, chkout});
            // With several outputs, results[0] is the return value and results[1] is the ref
            // chkout. The chkout passed in also goes out in the request.
            chkout = ((bool)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_CheckAudit", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_CheckAudit(int id, int audit, bool success) {
            object[] results = this.Invoke("Document_CheckAudit", new object[] {id, audit, success});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_ReCheckout", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_ReCheckout(int id, string acrid, string acrName) {
            object[] results = this.Invoke("Document_ReCheckout", new object[] {id, acrid, acrName});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_CollaborateReturnInitiated", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Document_CollaborateReturnInitiated(string openActivity, int id, bool fileChanged, bool ignoreVersionChangeException, ref bool chkout) {
            // The layout matches Document_ReturnInitiated. openActivity comes first in the
            // request, but the response order is unchanged.
            object[] results = this.Invoke("Document_CollaborateReturnInitiated", new object[] {openActivity, id, fileChanged, ignoreVersionChangeException, chkout});
            chkout = ((bool)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Documents_Add", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Documents_Add(string fileGuid, string businessRdf, eAddDocumentOption addOption) {
            // addOption travels as its enum member name, so adding or renaming a member needs the
            // same change on the service side.
            object[] results = this.Invoke("Documents_Add", new object[] {fileGuid, businessRdf, addOption});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Documents_Search", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Documents_Search(byte[] rdql, byte[] contains) {
            // Both texts travel as bytes. With StringGetBytes, a null contains is sent as null
            // rather than as an empty array.
            object[] results = this.Invoke("Documents_Search", new object[] {rdql, contains});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Documents_Get", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Documents_Get(int docID) {
            object[] results = this.Invoke("Documents_Get", new object[] {docID});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Peer_DocumentsType", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Peer_DocumentsType() {
            object[] results = this.Invoke("Peer_DocumentsType", new object[] {});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/DocumentsType_Set", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DocumentsType_Set(string extension, string schemaID) {
            object[] results = this.Invoke("DocumentsType_Set", new object[] {extension, schemaID});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/DocumentsType_Remove", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DocumentsType_Remove(string extension) {
            object[] results = this.Invoke("DocumentsType_Remove", new object[] {extension});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/DocumentsType_SetDriver", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DocumentsType_SetDriver(string schemaID, string driver) {
            object[] results = this.Invoke("DocumentsType_SetDriver", new object[] {schemaID, driver});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas__Add", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Schemas__Add(string schema) {
            // This is a separate operation from Schemas_Add, because SOAP operations do not
            // overload. It takes the whole schema as one string.
            object[] results = this.Invoke("Schemas__Add", new object[] {schema});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_Add", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Schemas_Add(eSchemaType type, string label, string description, string urn, int viewByOrder, int displayOrder) {
            // Invoke pairs values with parameters by position, so this array must list the
            // arguments in declared order. If label and description were swapped, the call would
            // still compile but would send each under the other's element name.
            object[] results = this.Invoke("Schemas_Add", new object[] {type, label, description, urn, viewByOrder, displayOrder});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_Update", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Schemas_Update(string schema) {
            object[] results = this.Invoke("Schemas_Update", new object[] {schema});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_GetEx", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Schemas_GetEx(string id) {
            object[] results = this.Invoke("Schemas_GetEx", new object[] {id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Space__SetPropertyValue", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Space__SetPropertyValue(string rdf) {
            // This is a separate operation from Space_SetPropertyValue, carried by the name alone,
            // and it takes a single string.
            object[] results = this.Invoke("Space__SetPropertyValue", new object[] {rdf});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Space_SetPropertyValue", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Space_SetPropertyValue(string schemaID, string propID, byte[] oldValue, byte[] newValue) {
            // oldValue and newValue travel as bytes, and either may be null, which is sent as
            // null.
            object[] results = this.Invoke("Space_SetPropertyValue", new object[] {schemaID, propID, oldValue, newValue});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Version_SetComment", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Document_Version_SetComment(int docID, string version, byte[] comment) {
            // comment travels as bytes, the same as in Document_Finalize.
            object[] results = this.Invoke("Document_Version_SetComment", new object[] {docID, version, comment});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Document_Version_GetInfo", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Document_Version_GetInfo(int docID, string version) {
            object[] results = this.Invoke("Document_Version_GetInfo", new object[] {docID, version});
            return ((string)(results[0]));
        }
    }
}
