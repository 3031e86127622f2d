/*
 * Loads or builds a document-meta XML document and converts it to and from statements. Each
 * constructor lets the base class load the XML and then calls Init, which finds the fs:lansaRel
 * and fs:user_define sections. GetProperties reads both sections into a StatementCollection, and
 * SetProperty appends new elements to one of them.
 */
using System;
using System.IO;
using System.Xml;


namespace LansaRel.Record.XML
{
    /// <summary>
    /// Wraps the document-meta XML block: built-in fields live under fs:lansaRel, user-defined
    /// typed fields under fs:user_define, both in the fsNS namespace.
    /// </summary>
    internal class MetadataXML : XmlUtility
    { 
        private XmlNodeList nodeListFs;
        private XmlNodeList nodeListUserDefine;

        
        /// <summary>
        /// Must run after the base constructor, because it queries the already loaded xmlDoc for
        /// the two sections in the fsNS namespace.
        /// </summary>
        private void Init()
        {
        	//初始化结点
        	nodeListFs = xmlDoc.GetElementsByTagName("lansaRel", fsNS.URI);
        	nodeListUserDefine = xmlDoc.GetElementsByTagName("user_define", fsNS.URI);
        }
        
        public MetadataXML(MemoryStream stream) : base(stream)
        {
        	Init();
        }
        
        public MetadataXML(string xml):base(xml)
        {
        	Init();
        }
		

        /// <summary>
        /// 构造xml文件
        /// </summary>
        public MetadataXML() : base(
        	 "<?xml version=\"1.0\" encoding=\"UTF-8\"?> "+
			 "<fs:document-meta xmlns:fs=\"http://www.docvault.example/schemas/LansaRelRecord#\""+
			 	" xmlns:dc=\"http://purl.org/dc/elements/1.1/\""+
         		" xmlns:meta=\"http://www.lansarel.example/schemas/LansaRelRecord#\" >"     +
         		" <fs:lansaRel>"	+
         		" </fs:lansaRel>"	+
                " <fs:user_define></fs:user_define>"     +
            " </fs:document-meta>")
		{
			Init();
		}
        
        public StatementCollection GetProperties()
        {
           
           	StatementCollection result = new StatementCollection();

            
            // A document without the built-in section is rejected rather than read as empty.
            if (nodeListFs.Count == 0) throw new Exception(RC.Messages.FileInvalid);
            foreach (XmlNode node in nodeListFs[0].ChildNodes)
            {
                Statement property = new Statement();
                // Built-in fields are keyed by name, so when the same element appears twice, the
                // later element's text replaces the earlier one instead of adding a second
                // statement.
                property = result["LansaRelRecord", node.LocalName];
                if (property == null)
                {
                    property = new Statement();
                    property.schemaId = "LansaRelRecord";
                    property.propertyId = node.LocalName;
                    result.Add(property);
                }
                
                property.Value = node.InnerText;
                property.category = Statement.eStatementCategory.None;
            }
            
            if (nodeListUserDefine.Count == 0) throw new Exception(RC.Messages.FileInvalid);
            foreach (XmlNode node in nodeListUserDefine[0].ChildNodes)
            {
                Statement property = new Statement();
                property.schemaId = "UserDefined";
                property.propertyId = node.LocalName;
                // The type attribute is required and must match an eType member name after
                // trimming; a missing attribute or an unknown name throws.
                property.type = (Statement.eType)Enum.Parse(typeof(Statement.eType), node.Attributes["type"].InnerText.Trim());
                property.value = node.InnerText;
                property.category = Statement.eStatementCategory.None;
                result.Add(property);
            }
            
            // Marks the freshly loaded collection as unchanged so that loading alone does not
            // count as an edit.
            result.changed = false;

            return result;
        }
        
        /// <summary>
        /// Always appends, even when an element with the same name already exists, and needs the
        /// target section to exist in the document.
        /// </summary>
        public void SetProperty(string schemaId, string property, Statement.eType type, string value)
        {
            if (schemaId == "LansaRelRecord")
            {
                XmlElement child = xmlDoc.CreateElement(fsNS.preFix, property, fsNS.URI);
                child.SetAttribute("type", type.ToString());
                child.InnerText = value;
                nodeListFs[0].InsertAfter(child, nodeListFs[0].LastChild);
            }
            else
            {
                // User-defined elements are created with no namespace; GetProperties still finds
                // them, because it matches on LocalName only.
                XmlElement child = xmlDoc.CreateElement(property);
                child.SetAttribute("type", type.ToString());
                child.InnerText = value;
                nodeListUserDefine[0].InsertAfter(child, nodeListUserDefine[0].LastChild);
                
            }
            
        }
       

  

    }

  

    /// <summary>
    /// Holds the prefix and URI pair used for fsNS when creating and querying elements.
    /// </summary>
    internal class NameSpace{
        public string preFix;
        public string URI;

        public NameSpace(string preFix, string URI){
            this.preFix = preFix;
            this.URI = URI;
        }
    }
}
