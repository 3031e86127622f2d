namespace LansaRel.API.LansaRelService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Client of a peer's LansaRel web service (SOAP, document/literal), one method per web
    /// method the API calls.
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
            return value == null ? null : System.Text.Encoding.UTF8.GetBytes(value);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_Common_GetAssigendProperties", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] Schemas_Common_GetAssigendProperties(string commonPropID) {
            object[] results = this.Invoke("Schemas_Common_GetAssigendProperties", new object[] {commonPropID});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Documents_Add", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Documents_Add(string fileGuid, string businessRdf, eAddDocumentOption addOption) {
            object[] results = this.Invoke("Documents_Add", new object[] {fileGuid, businessRdf, addOption});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Documents_Search", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Documents_Search(byte[] rdql, byte[] contains) {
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
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Schemas_GetEx", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Schemas_GetEx(string id) {
            object[] results = this.Invoke("Schemas_GetEx", new object[] {id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Space__SetPropertyValue", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Space__SetPropertyValue(string rdf) {
            object[] results = this.Invoke("Space__SetPropertyValue", new object[] {rdf});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lansarel.com/Space_SetPropertyValue", RequestNamespace="http://www.lansarel.com/", ResponseNamespace="http://www.lansarel.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Space_SetPropertyValue(string schemaID, string propID, byte[] oldValue, byte[] newValue) {
            object[] results = this.Invoke("Space_SetPropertyValue", new object[] {schemaID, propID, oldValue, newValue});
        }
    }
}
