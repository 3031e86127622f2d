/*
 * Keeps an in-memory map from file extension to schema ID for the peer, loaded once at
 * construction. In web mode the map comes from XML returned by the service. Otherwise it is filled
 * by calling GetExtensions and Get on the edocumentsType object through reflection.
 * OnAssociatedChanged keeps the map current afterwards, and eRDQL reads it to turn a schema into
 * extensions.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;

namespace LansaRel.API
{
	/// <summary>
	/// 一個描述文件類型的物件，用以表達一部電腦中所有可被建立成文件的副檔名及其對應的 Schema。<br/>
	/// 每位參與者在每部電腦都可以擁有一組屬於他個人的 DocumentsType，並透過感應文件狀態改變來自動享有與分享其他電腦上自己的參與者專用的文件類型
	/// </summary>
	public class DocumentsType
	{
		/// <summary>
		/// Keys are extensions and values are schema ID strings. Keys read through reflection are
		/// lowercased, while keys from XML or from OnAssociatedChanged are stored as given.
		/// </summary>
		private Hashtable extensionDocumentType;
        private Peer peer;
        private object edocumentsType;

		internal DocumentsType(Peer peer, object edocumentsType)
		{
            this.peer = peer;
            this.edocumentsType = edocumentsType;
			Refresh();
		}

		/// <summary>
		/// 在遠端修改時重新讀取
		/// </summary>
        private void Refresh()
		{
            try
            {
                // A fresh table is created before loading, and any failure is swallowed, so the
                // map may stay empty or only partly filled.
                extensionDocumentType = new Hashtable();

                if (edocumentsType == null)
                    DeSerilize(peer.lansaRelWebReference.Peer_DocumentsType());
                else
                {
                    IEnumerator enumerator = (IEnumerator)edocumentsType.GetType().InvokeMember("GetExtensions", System.Reflection.BindingFlags.InvokeMethod,
                        System.Type.DefaultBinder, edocumentsType, null);
                    while (enumerator.MoveNext())
                    {
                        string item = (string)enumerator.Current;
                        this.extensionDocumentType[item.ToLower()] = (string)edocumentsType.GetType().InvokeMember("Get",
                            System.Reflection.BindingFlags.InvokeMethod, System.Type.DefaultBinder, edocumentsType, new string[] { item });
                    }
                }
            }
            catch
            {
            }
		}

        internal void OnAssociatedChanged(string extension, string oldSchemaID, string newSchemaID)
        {
            try
            {
                // A null or empty new schema ID removes the extension; any other value adds or
                // replaces it.
                if (newSchemaID == null || newSchemaID == "")
                    extensionDocumentType.Remove(extension);
                else
                    extensionDocumentType[extension] = newSchemaID;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 取得系統中所有可被加入成為文件的外部副檔名
        /// </summary>
        public System.Collections.ArrayList GetExtensions()
        {
            System.Collections.ArrayList result = new System.Collections.ArrayList();

            foreach (string e in extensionDocumentType.Keys)
            {
                result.Add(e);
            }

            return result;
        }

        /// <summary>
        /// 取得副檔名所對應的 Schema ID
        /// </summary>
        public string Get(string extension)
        {
            // The lookup key is lowercased, so it matches only keys stored in lower case. An
            // unknown extension returns null, and a null extension throws.
            return (string)extensionDocumentType[extension.ToLower()];
        }

        /// <summary>
        /// 取得所有對應於 Schema 的副檔名
        /// </summary>
        public ArrayList GetTypeExtensions(string schemaId)
        {
            // The ContainsValue test is exact and case-sensitive, while the loop compares ignoring
            // case; null is returned when no exact match exists.
            if (extensionDocumentType.ContainsValue(schemaId))
            {
                ArrayList rt = new ArrayList();
                foreach (DictionaryEntry de in extensionDocumentType)
                {
                    if (string.Compare((string)de.Value, schemaId, true) == 0)
                        rt.Add(de.Key);
                }

                return rt;
            }
            return null;
        }

        private void DeSerilize(string xml)
        {
            // The map travels as an ArrayList of DictionaryEntry because XmlSerializer cannot
            // handle a Hashtable directly.
            System.Type[] xmlExtraTypes = new System.Type[]{typeof(DictionaryEntry)};
    		
            XmlSerializer xs = new XmlSerializer(typeof(SerializeDocumentsType), xmlExtraTypes);

            SerializeDocumentsType ev = xs.Deserialize(new System.IO.StringReader(xml)) as
                SerializeDocumentsType;

            foreach(DictionaryEntry de in ev.extensionDocumentType)
            {
                // Add throws on a duplicate key; Refresh swallows that, keeping the entries read
                // so far.
                this.extensionDocumentType.Add(de.Key, de.Value);
            }
        }
        

        public class SerializeDocumentsType
        {
            public ArrayList extensionDocumentType;

            public SerializeDocumentsType()
            {

            }
        }
    }
}
