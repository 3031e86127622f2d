/*
 * Wraps a peer's document store for searching, adding, fetching and picking up documents. Each
 * operation has two paths, chosen by edocuments. When edocuments is null, the peer's web service
 * reference is called. Otherwise the same-named method of the edocuments object is invoked through
 * reflection. Search builds an RDQL query from fixed File and EDMS columns plus the caller's
 * metadata, and turns the result rows into Document objects. Web failures go to
 * ExceptionWrapper.HandleWebException, which either throws or refreshes the peer and returns; when
 * it returns, the failed call is run again.
 */
using System;
using System.IO;
using System.Data; 

namespace LansaRel.API
{
	public class Documents
	{
		private Peer peer;
		/// <summary>
		/// Object invoked by reflection for local operations; null selects the web service path in
		/// every method below.
		/// </summary>
		private object edocuments;

		internal Documents(Peer peer, object edocuments)
		{
			this.peer = peer;
			this.edocuments = edocuments;
		}

		#region Documents 的 method

		/// <summary>
		/// 搜尋出符合 metadata 中描述的所有文件。
		/// </summary>
		/// <param name="metadata">要搜尋的 metadata（不可為 null）</param>
		/// <returns>傳回搜尋出來的所有文件</returns>
		public Document[] Search(StatementCollection metadata)
		{
			return Search(metadata, null);
		}

		/// <summary>
		/// 搜尋出符合 metadata 中描述且包含指定文字的所有文件。
		/// </summary>
		/// <param name="metadata">要搜尋的 metadata（不可為 null）</param>
		/// <param name="contains">要搜尋的文字範圍。以全文索引進行搜尋。</param>
		/// <returns>傳回搜尋出來的所有文件</returns>
		public Document[] Search(StatementCollection metadata, string contains)
		{
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata", "The metadata to a search must be non-null");
            }

            // The eight fixed columns added here are read back by their schema URIs once the
            // search returns.
            RDQL rdql = new RDQL(peer);
            rdql.SelectStatements.Add("File", "Name");
            rdql.SelectStatements.Add("File", "Size");
            rdql.SelectStatements.Add("EDMS", "Status");
            rdql.SelectStatements.Add("EDMS", "Deleted");
            rdql.SelectStatements.Add("EDMS", "LastVersion");
            rdql.SelectStatements.Add("EDMS", "VersionCount");
            rdql.SelectStatements.Add("EDMS", "ExpiryDate");
            rdql.SelectStatements.Add("EDMS", "Template");

            // A statement with a null or empty value asks for documents that lack that property,
            // so it becomes an IsNull select; any other value becomes a where entry with that
            // value.
            foreach (Statement smt in metadata)
            {
                if (smt.Value == null || smt.Value.Length == 0)
                {
                    rdql.SelectStatements.Add(smt.SchemaId, smt.PropertyId, RDQL.SelectStatementType.IsNull);
                }
                else
                {
                    rdql.WhereStatements.Add(smt.SchemaId, smt.PropertyId, smt.Value);
                }
            }
            try
            {
                DataTable dt = peer.Metadata.Search(rdql, contains);
                // Sized to every row; rows with a zero ID are skipped and the array is trimmed
                // to the rows kept before it is returned.
                Document[] docs = new Document[dt.Rows.Count];
                int idxName = dt.Columns.IndexOf("http://www.lansarel.com/schemas/File#Name");
                int idxSize = dt.Columns.IndexOf("http://www.lansarel.com/schemas/File#Size");
                int idxStatus = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#Status");
                int idxDeleted = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#Deleted");
                int idxVersion = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#LastVersion");
                int idxVersionCount = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#VersionCount");
                int idxExpiryDate = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#ExpiryDate");
                int idxTemplate = dt.Columns.IndexOf("http://www.lansarel.com/schemas/EDMS#Template");
                int ri = 0;
                foreach (DataRow r in dt.Rows)
                {
                    // Column 0 holds the document ID. Values are converted with Convert, so a
                    // DBNull in a numeric column throws and ends in the catch below.
                    int docID = Convert.ToInt32(r[0]);
                    // ExpiryDate is stored as a Windows file time, and a null Template is read as
                    // false.
                    if (docID != 0)
                        docs[ri++] = new Document(peer, docID, r[idxName].ToString(), Convert.ToInt64(r[idxSize]),
                            (Document.eStatus)Convert.ToInt32(r[idxStatus]), (Document.eDelete)Convert.ToInt32(r[idxDeleted]),
                            r[idxVersion].ToString(), Convert.ToInt32(r[idxVersionCount]), DateTime.FromFileTime(Convert.ToInt64(r[idxExpiryDate])), Convert.ToBoolean(r.IsNull(idxTemplate) ? "false" : r[idxTemplate]));
                }
                if (ri < docs.Length)
                    Array.Resize(ref docs, ri);
                return docs;
            }
            catch (Exception e)
            {
                // Any failure, including a cast or a missing column, reaches the caller as
                // LansaRelException.
                throw new LansaRelException(e);
            }
        }

        /// <summary>
        /// 將檔案複製一份加入本機並建立新文件。
        /// </summary>
        /// <param name="filePath">檔案的位置。</param>
        public Document Add(string filePath)
        {
            return Add(filePath, null, AddDocumentOption.None);
        }

        /// <summary>
        /// 將檔案複製一份加入本機並建立新文件。
        /// </summary>
        /// <param name="filePath">檔案的位置。</param>
        /// <param name="metadata">檔案附加的 metadata</param>
        public Document Add(string filePath, StatementCollection metadata)
        {
            return Add(filePath, metadata, AddDocumentOption.None);
        }

        /// <summary>
        /// 將檔案複製一份加入本機並建立新文件。
        /// </summary>
        /// <param name="filePath">檔案的位置。</param>
        /// <param name="metadata">檔案附加的 metadata</param>
        /// <param name="addOption">選擇本機或遠端</param>
        public Document Add(string filePath, StatementCollection metadata, AddDocumentOption addOption)
        {
            // A missing path is reported as ArgumentException naming filePath, before any stream
            // is opened.
            if (!File.Exists(filePath))
            {
                throw new System.ArgumentException(string.Format("File \"{0}\" does not exist", filePath), "filePath");
            }

            // ReadWrite sharing lets the file be added while another process holds it open for
            // writing; the stream is disposed once the stream overload returns or throws.
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return Add(stream, Path.GetFileName(filePath), metadata, addOption);
            }
        }

        /// <summary>
        /// 將檔案複製一份加入本機並建立新文件。
        /// </summary>
        /// <param name="stream">檔案來源的資料流。</param>
        /// <param name="name">檔案名稱</param>
        /// <param name="metadata">檔案附加的 metadata</param>
        /// <param name="addOption">選擇本機或遠端</param>
        public Document Add(Stream stream, string name, StatementCollection metadata, AddDocumentOption addOption)
        {
            try
            {
                if (edocuments == null)
                {
                    // The web path first uploads the content under a new GUID joined to the name,
                    // such as "<guid>_report.doc", and then passes that same key to Documents_Add.
                    string guid = System.Guid.NewGuid() + "_" + name;
                    peer.Upload(stream, guid);

                    return Web__Add(guid, metadata, addOption);
                }
                else
                {
                    object en = null;
                    if (metadata != null)
                    {
                        // A new RDF object is created only when metadata is given; otherwise null
                        // is passed to Add.
                        en = peer.GetNewRdf();

                        foreach (Statement smt in metadata)
                        {
                            Type typeEN = en.GetType();
                            // Each statement's property is addressed by its schema URN followed by
                            // the property id.
                            typeEN.InvokeMember("SetStatement", System.Reflection.BindingFlags.InvokeMethod,
                                System.Type.DefaultBinder, en, new object[] { 0, peer.Schemas[smt.SchemaId].Urn + smt.PropertyId, smt.Value });
                        }
                    }
                    Type type = edocuments.GetType();
                    // The option is passed as the local enum value parsed from its name, so that
                    // name must exist in eAddDocumentOption.
                    object doc = type.InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod,
                                System.Type.DefaultBinder, edocuments, new object[] { stream, name, en, Peer.EnumParse("eAddDocumentOption." + addOption) });
                    return new Document(peer, doc);
                }
            }
            catch (Exception e)
            {
                // Every failure, including exceptions thrown by the web error handler inside
                // Web__Add, reaches the caller wrapped in LansaRelException.
                throw new LansaRelException(e);
            }
        }

        /// <summary>
        /// Creates a document on the web service from an uploaded file key. Metadata is sent
        /// serialized, or as an empty string when null. The option is cast by its numeric value, so
        /// both enums must share values. The returned XML builds the Document.
        /// </summary>
        private Document Web__Add(string fileGuid, StatementCollection metadata, AddDocumentOption addOption)
        {
            string xml = "";
            try
            {
                xml = peer.lansaRelWebReference.Documents_Add(fileGuid, (metadata == null ? "" : metadata.Serialize()), (LansaRel.API.LansaRelService.eAddDocumentOption)(int)addOption);
            }
            catch (Exception e)
            {
                // The handler throws for anything it cannot recover. It returns only after
                // refreshing the peer on an expired service or a timeout, and then the same call
                // is repeated with the same arguments.
                ExceptionWrapper.HandleWebException(peer, e);
                return Web__Add(fileGuid, metadata, addOption);
            }

            return new Document(peer, xml);
        }


        /// <summary>
        /// 取得指定的文件。
        /// </summary>
        /// <param name="docId">文件的 ID 值。</param>
        public Document Get(int docId)
        {
            Document doc;
            try
            {
                // Web mode builds the Document from the service reply; local mode builds it from
                // the object returned by reflection.
                if (edocuments == null)
                {
                    doc = new Document(peer, peer.lansaRelWebReference.Documents_Get(docId));
                    return doc;
                }
                else
                    doc = new Document(peer, edocuments.GetType().InvokeMember("Get", System.Reflection.BindingFlags.InvokeMethod,
                    System.Type.DefaultBinder, edocuments, new object[] { docId }));
            }
            catch (Exception e)
            {
                // Same retry rule as Web__Add: an error that the handler does not throw on makes
                // Get run again with the same ID.
                ExceptionWrapper.HandleWebException(peer, e);
                return Get(docId);
            }

            return doc;

        }

        /// <summary>
        /// 檢視資料庫中是否有被指定 Actor 擁有且未接收過的文件。若有，則回傳該文件的 Document_ID. 否則回傳 0.
        /// </summary>
        /// <param name="actorId">參與者的 ID 值。</param>
        public int PickUpReceived(string actorId, int acvid)
        {
            try
            {
                // Web mode never picks up documents and always reports 0.
                if (edocuments == null)
                    return 0;
                else
                {
                    // The returned object's ID property is read by reflection and cast to int. A
                    // null result or a non-int ID ends in the handler, which throws
                    // LansaRelException for such errors.
                    object doc = edocuments.GetType().InvokeMember("PickUpReceived", System.Reflection.BindingFlags.InvokeMethod,
                        System.Type.DefaultBinder, edocuments, new object[] { actorId, acvid, 0 });
                    return (int)doc.GetType().GetProperty("ID").GetValue(doc, null);
                }
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(peer, e);
                return PickUpReceived(actorId, acvid);
            }
        }

        #endregion
	}
}
