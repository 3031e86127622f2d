namespace LansaRel.API.LansaRelService {
    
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
}
