/*
 * Wraps an XmlDocument in three typed views that read and write a record's content, its settings
 * and its change history as fs-namespaced XML. Each view is built from a MemoryStream, from an XML
 * string, or empty from a built-in root element. The shared base loads the document and hands it
 * back through Stream. After loading, each view caches its container elements. Its Set methods
 * append or overwrite nodes under those containers, and its Get methods rebuild the program's
 * collection objects from them. Dates are stored as decimal Windows file-time values, booleans and
 * enums as their ToString names, and empty text marks a value as absent.
 */
namespace LansaRel.Record.XML
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Base for the three views. It holds the document, the fs, xlink and dc namespace objects, and
    /// a node list that a subclass may fill. Every public path runs the private constructor first,
    /// so the namespaces and an empty document exist before any Load.
    /// </summary>
    internal class XmlUtility
    {
        protected XmlDocument xmlDoc;
        /// <summary>
        /// Every element this file creates or looks up uses fsNS: its preFix for CreateElement and
        /// its URI for GetElementsByTagName. Elements with the same local name in another namespace
        /// are therefore not found.
        /// </summary>
        protected NameSpace fsNS;
        protected NameSpace xlinkNS;
        protected NameSpace dcNS;
        /// <summary>
        /// Filled only by HistoryXML, where it holds the fs:document-history root. The other views
        /// keep their own lists.
        /// </summary>
        protected XmlNodeList nodeList;

        private XmlUtility()
        {
            this.fsNS = new NameSpace("fs", "http://www.docvault.example/schemas/LansaRelRecord#");
            this.xlinkNS = new NameSpace("xlink", "http://www.w3.org/1999/xlink");
            this.dcNS = new NameSpace("dc", "http://purl.org/dc/elements/1.1/");
            this.xmlDoc = new XmlDocument();
            // With no resolver, the document fetches no external DTDs or entities during Load and
            // LoadXml. Only the given text is parsed.
            this.xmlDoc.XmlResolver = null;
        }

        protected XmlUtility(MemoryStream stream) : this()
        {
            // Rewinds first so that a stream the caller has just written is read from its start.
            // Without this, Load would see only the bytes after the current position.
            stream.Position = 0L;
            this.xmlDoc.Load(stream);
        }

        protected XmlUtility(string xml) : this()
        {
            // Trim removes whitespace in front of the XML declaration, which LoadXml rejects
            // because the declaration must come first.
            this.xmlDoc.LoadXml(xml.Trim());
        }

        public Stream Stream
        {
            get
            {
                // Each read serializes the current document into a new MemoryStream. Save leaves
                // the position at the end, so a reader must set Position to 0 before reading. The
                // caller owns the returned stream.
                MemoryStream outStream = new MemoryStream();
                this.xmlDoc.Save(outStream);
                return outStream;
            }
        }
    }

    /// <summary>
    /// Reads and writes the document-content part: an fs root with one fs:files, one fs:facts and
    /// one fs:infos container. Each Set method appends one record to its container. Each Get method
    /// turns every child of that container back into an entry of the matching collection and clears
    /// the change flags.
    /// </summary>
    internal class ContentXML : XmlUtility
    {
        private XmlNodeList nodeListFiles;
        private XmlNodeList nodeListInfos;
        private XmlNodeList nodeListFacts;

        /// <summary>
        /// Caches the three containers. Every Set here and GetFiles use Item(0) of these lists, so
        /// a loaded document without one of them makes those calls throw a NullReferenceException.
        /// Init must run after the containers exist, which is why the empty constructor calls it
        /// last.
        /// </summary>
        private void Init()
        {
            this.nodeListFiles = this.xmlDoc.GetElementsByTagName("files", this.fsNS.URI);
            this.nodeListInfos = this.xmlDoc.GetElementsByTagName("infos", this.fsNS.URI);
            this.nodeListFacts = this.xmlDoc.GetElementsByTagName("facts", this.fsNS.URI);
        }

        public ContentXML(MemoryStream stream) : base(stream)
        {
            this.Init();
        }

        public ContentXML(string xml) : base(xml)
        {
            this.Init();
        }

        public ContentXML() : base("<?xml version=\"1.0\" encoding=\"utf-8\"?> <fs:document-content xmlns:fs=\"http://www.docvault.example/schemas/LansaRelRecord#\" />")
        {
            // The root is the only document-content element, so Item(0) is that root. Each
            // container goes after the current last child, giving the order files, facts, infos.
            XmlNodeList nodeByTagName = this.xmlDoc.GetElementsByTagName("document-content", this.fsNS.URI);
            XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "files", this.fsNS.URI);
            nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
            newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "facts", this.fsNS.URI);
            nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
            newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "infos", this.fsNS.URI);
            nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
            this.Init();
        }

        public void SetFile(FileSystemEntry fileDetailes)
        {
            // Flattens the entry into the field-by-field overload. The entry's destPath becomes
            // the destination element.
            this.SetFile(fileDetailes.srcPath, fileDetailes.addSubFolders, fileDetailes.destPath, fileDetailes.embeded, fileDetailes.size, fileDetailes.modifiedDate, fileDetailes.comment);
        }

        /// <summary>
        /// Appends one fs:file to fs:files, with flags as attributes and sourcePath, destination
        /// and comment as child elements. Which details are kept depends on embeded. An embedded
        /// file keeps its date and size but gets an empty sourcePath. A linked file keeps its
        /// source path and leaves date and size empty.
        /// </summary>
        public void SetFile(string srcPath, bool addSubFolders, string zipPath, bool embeded, long size, DateTime modifiedDate, string comment)
        {
            XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "file", this.fsNS.URI);
            newChild.SetAttributeNode("addSubFolders", "").InnerText = addSubFolders.ToString();
            newChild.SetAttributeNode("embeded", "").InnerText = embeded.ToString();
            if (embeded)
            {
                // Written as the decimal file-time tick count. GetFiles turns it back into local
                // time with FromFileTime.
                newChild.SetAttributeNode("modifiedDate", "").InnerText = modifiedDate.ToFileTime().ToString();
                newChild.SetAttributeNode("size", "").InnerText = size.ToString();
            }
            else
            {
                // Empty strings are written rather than leaving the attributes out, because
                // GetFiles indexes every attribute and would throw on a missing one.
                newChild.SetAttributeNode("modifiedDate", "").InnerText = "";
                newChild.SetAttributeNode("size", "").InnerText = "";
            }
            // InsertAfter returns the inserted element, so node is the new fs:file. The child
            // elements below are appended inside it in order.
            XmlNode node = this.nodeListFiles.Item(0).InsertAfter(newChild, this.nodeListFiles.Item(0).LastChild);
            newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "sourcePath", this.fsNS.URI);
            if (!embeded)
            {
                newChild.InnerText = srcPath;
            }
            else
            {
                newChild.InnerText = "";
            }
            node.InsertAfter(newChild, node.LastChild);
            newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "destination", this.fsNS.URI);
            newChild.InnerText = zipPath;
            node.InsertAfter(newChild, node.LastChild);
            newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "comment", this.fsNS.URI);
            newChild.InnerText = comment;
            node.InsertAfter(newChild, node.LastChild);
        }

        /// <summary>
        /// Rebuilds one FileSystemEntry for each child of fs:files. Attributes are read before
        /// child elements so that embeded is known when sourcePath is reached. An empty attribute
        /// leaves the entry's default value, which matches the empty date and size that SetFile
        /// writes for a linked file.
        /// </summary>
        public FileSystemEntryCollection GetFiles()
        {
            FileSystemEntryCollection files = new FileSystemEntryCollection();
            foreach (XmlNode file in this.nodeListFiles.Item(0).ChildNodes)
            {
                FileSystemEntry newFile = new FileSystemEntry();
                // Every fs:file must carry all four attributes. The indexer returns null for a
                // missing one, and reading InnerText then throws.
                if (file.Attributes["embeded"].InnerText != "")
                {
                    // Convert.ToBoolean accepts the True or False written by bool.ToString and
                    // ignores case.
                    newFile.embeded = Convert.ToBoolean(file.Attributes["embeded"].InnerText);
                }
                if (file.Attributes["addSubFolders"].InnerText != "")
                {
                    newFile.addSubFolders = Convert.ToBoolean(file.Attributes["addSubFolders"].InnerText);
                }
                if (file.Attributes["modifiedDate"].InnerText != "")
                {
                    newFile.modifiedDate = DateTime.FromFileTime(Convert.ToInt64(file.Attributes["modifiedDate"].InnerText));
                }
                if (file.Attributes["size"].InnerText != "")
                {
                    newFile.size = Convert.ToInt64(file.Attributes["size"].InnerText);
                }
                foreach (XmlNode child in file.ChildNodes)
                {
                    // Names are compared case-sensitively here, unlike in GetInfos and GetFacts,
                    // which lowercase them first. Child names that match none of the cases are
                    // ignored.
                    string localName = child.LocalName;
                    if (localName != null)
                    {
                        if (!(localName == "sourcePath"))
                        {
                            if (localName == "destination")
                            {
                                newFile.destPath = child.InnerText;
                                // Both fields receive the stored destination, so right after
                                // loading destPath and oldDestPath are equal.
                                newFile.oldDestPath = child.InnerText;
                            }
                            else if (localName == "comment")
                            {
                                newFile.comment = child.InnerText;
                            }
                        }
                        else if (!newFile.embeded)
                        {
                            newFile.srcPath = child.InnerText;
                        }
                        else
                        {
                            // An embedded entry always comes back with an empty source path, even
                            // if the stored element has text.
                            newFile.srcPath = "";
                        }
                    }
                }
                // Every loaded entry gets category None, and the collection's changed flag is
                // cleared at the end, so the result reads as unmodified.
                newFile.category = FileFact.eFileFactCategory.None;
                files.Add(newFile);
            }
            files.changed = false;
            return files;
        }

        public void SetInfo(Info info)
        {
            // isDisposalInherited is passed through. It decides below whether disposal settings
            // are written or left blank.
            this.SetInfo(info.name, info.description, info.location, info.isDisposalInherited, info.type, info.disposal, info.creationDate, info.modifiedDate);
        }

        /// <summary>
        /// Appends one fs:info with seven children in a fixed order: name, description, location,
        /// type, creationDate, modifiedDate and disposalUserDate. Each child is inserted after the
        /// previous one through node. The disposal element carries its rule in attributes and, for
        /// a specified date, the date in its text.
        /// </summary>
        public void SetInfo(string name, string description, string location, bool isDisposalInherited, Info.eInfoType type, DisposalData disposal, DateTime creationDate, DateTime modifiedDate)
        {
            XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "info", this.fsNS.URI);
            // The info element is attached before its children are built. Later children still
            // land inside it because they are inserted relative to newChild.
            this.nodeListInfos.Item(0).InsertAfter(newChild, this.nodeListInfos.Item(0).LastChild);
            XmlElement childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "name", this.fsNS.URI);
            XmlNode node = newChild.InsertAfter(childElement, newChild.LastChild);
            childElement.InnerText = name;
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "description", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            childElement.InnerText = description;
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "location", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            childElement.InnerText = location;
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "type", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            // Stored as the enum member name so GetInfos can restore it with Enum.Parse.
            childElement.InnerText = type.ToString();
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "creationDate", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            childElement.InnerText = creationDate.ToFileTime().ToString();
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "modifiedDate", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            childElement.InnerText = modifiedDate.ToFileTime().ToString();
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "disposalUserDate", this.fsNS.URI);
            // An empty baseType marks inherited disposal. GetInfos treats a blank baseType as
            // IsDisposalInherited and then reads no other disposal attribute. disposalManager is
            // written only on the non-inherited paths, which is the only case where GetInfos reads
            // it.
            if ((disposal != null) && !isDisposalInherited)
            {
                childElement.SetAttributeNode("disposalManager", "").InnerText = disposal.disposalManager.ToString();
                if (disposal.baseDate == DisposalData.eBaseDate.Specified)
                {
                    // A specified date lives in the element text. offset and offsetType stay empty
                    // because they do not apply to it.
                    childElement.SetAttributeNode("offset", "").InnerText = "";
                    childElement.SetAttributeNode("offsetType", "").InnerText = "";
                    childElement.SetAttributeNode("baseType", "").InnerText = DisposalData.eBaseDate.Specified.ToString();
                    node = newChild.InsertAfter(childElement, node);
                    childElement.InnerText = disposal.Date.ToFileTime().ToString();
                }
                else
                {
                    // Offset-based disposal stores only the rule, for example offset 30,
                    // offsetType Day, baseType Creation. The text stays empty because GetInfos
                    // computes the date again from the base date on every load.
                    childElement.SetAttributeNode("offset", "").InnerText = disposal.offset.ToString();
                    childElement.SetAttributeNode("offsetType", "").InnerText = disposal.offsetType.ToString();
                    childElement.SetAttributeNode("baseType", "").InnerText = disposal.baseDate.ToString();
                    node = newChild.InsertAfter(childElement, node);
                }
            }
            else
            {
                childElement.SetAttributeNode("offset", "").InnerText = "";
                childElement.SetAttributeNode("offsetType", "").InnerText = "";
                childElement.SetAttributeNode("baseType", "").InnerText = "";
                node = newChild.InsertAfter(childElement, node);
                childElement.InnerText = "";
            }
        }

        /// <summary>
        /// Rebuilds one Info for each child of fs:infos. Child names are lowercased before
        /// matching, so the camel-case names SetInfo writes are still found, and unknown children
        /// are skipped. Disposal settings from disposalUserDate are kept in locals until the loop
        /// ends. An offset date is derived from creationDate or modifiedDate, and those must be
        /// read first wherever they sit.
        /// </summary>
        public InfoCollection GetInfos()
        {
            InfoCollection infos = new InfoCollection();
            foreach (XmlNode node in this.xmlDoc.GetElementsByTagName("infos", this.fsNS.URI).Item(0).ChildNodes)
            {
                Info newInfo = new Info();
                // baseDate starts as Specified, so an info with no disposalUserDate, or an
                // inherited one, skips the offset block after the loop. Day and 1 are placeholders
                // that are overwritten whenever an offset rule is read.
                DisposalData.eBaseDate baseDate = DisposalData.eBaseDate.Specified;
                DisposalData.eOffsetType offsetType = DisposalData.eOffsetType.Day;
                int offset = 1;

                new DisposalData();
                bool baseDisposalManager = false;
                foreach (XmlNode child in node.ChildNodes)
                {
                    switch (child.LocalName.ToLower())
                    {
                        case "name":
                            newInfo.name = child.InnerText.Trim();
                            newInfo.oldName = newInfo.name;
                            break;

                        case "location":
                            newInfo.location = child.InnerText.Trim();
                            break;

                        case "description":
                            newInfo.description = child.InnerText.Trim();
                            break;

                        case "type":
                            // Enum.Parse is case-sensitive here, so the text must match a member
                            // name exactly as ToString wrote it. An unknown name throws
                            // ArgumentException.
                            newInfo.type = (Info.eInfoType)Enum.Parse(typeof(Info.eInfoType), child.InnerText.Trim());
                            break;

                        case "creationdate":
                            newInfo.creationDate = DateTime.FromFileTime(Convert.ToInt64(child.InnerText.Trim()));
                            break;

                        case "modifieddate":
                            newInfo.modifiedDate = DateTime.FromFileTime(Convert.ToInt64(child.InnerText.Trim()));
                            break;

                        case "disposaluserdate":
                            // A blank baseType means inherited disposal, which matches how SetInfo
                            // writes it.
                            if (child.Attributes["baseType"].InnerText.Trim().Length == 0)
                            {
                                newInfo.IsDisposalInherited = true;
                            }
                            else
                            {
                                newInfo.IsDisposalInherited = false;
                                baseDisposalManager = Convert.ToBoolean(child.Attributes["disposalManager"].InnerText.Trim());
                                baseDate = (DisposalData.eBaseDate)Enum.Parse(typeof(DisposalData.eBaseDate), child.Attributes["baseType"].InnerText.Trim());
                                if (baseDate == DisposalData.eBaseDate.Specified)
                                {
                                    // A specified date is applied directly to the Info's own
                                    // disposal object, so a new Info must already hold one.
                                    newInfo.disposal.Set(DateTime.FromFileTime(Convert.ToInt64(child.InnerText.Trim())));
                                    newInfo.disposal.disposalManager = baseDisposalManager;
                                }
                                else
                                {
                                    offsetType = (DisposalData.eOffsetType)Enum.Parse(typeof(DisposalData.eOffsetType), child.Attributes["offsetType"].InnerText.Trim());
                                    offset = Convert.ToInt32(child.Attributes["offset"].InnerText.Trim());
                                }
                            }
                            break;
                    }
                }
                // Runs only for a non-inherited offset rule, after every child has been read.
                if (!newInfo.IsDisposalInherited && (baseDate != DisposalData.eBaseDate.Specified))
                {
                    newInfo.disposal = new DisposalData();
                    newInfo.disposal.disposalManager = baseDisposalManager;
                    // Any base other than Creation uses modifiedDate. Example: base Creation,
                    // offsetType Month, offset 6 gives creationDate.AddMonths(6). AddMonths clamps
                    // to the last valid day, so day 31 plus one month ends on that month's final
                    // day.
                    DateTime date = baseDate == DisposalData.eBaseDate.Creation ? newInfo.creationDate : newInfo.modifiedDate;
                    newInfo.disposal.offset = offset;
                    newInfo.disposal.offsetType = offsetType;
                    newInfo.disposal.baseDate = baseDate;
                    switch (offsetType)
                    {
                        case DisposalData.eOffsetType.Day:
                            date = date.AddDays((double)offset);
                            break;

                        case DisposalData.eOffsetType.Month:
                            date = date.AddMonths(offset);
                            break;

                        case DisposalData.eOffsetType.Year:
                            date = date.AddYears(offset);
                            break;
                    }
                    // Set receives only the rule. The date is assigned afterwards, so the disposal
                    // keeps the date computed here.
                    newInfo.disposal.Set(offset, offsetType, baseDate);
                    newInfo.disposal.date = date;
                }
                newInfo.category = Info.eInfoCategory.None;
                infos.Add(newInfo);
            }
            infos.changed = false;
            return infos;
        }

        /// <summary>
        /// Writes one fs:fact with dates and size as attributes. Its metadata element always holds
        /// fs:lansaRel followed by user_define, even when either is empty.
        /// </summary>
        public void SetFact(string name, DateTime creationDate, DateTime modifiedDate, long size, StatementCollection stmCollection)
        {
            XmlElement childElement;
            XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "fact", this.fsNS.URI);
            // GetFacts parses creationDate, modifiedDate and size with no empty check, so every
            // fact needs all three. This method always writes them.
            newChild.SetAttribute("creationDate", creationDate.ToFileTime().ToString());
            newChild.SetAttribute("modifiedDate", modifiedDate.ToFileTime().ToString());
            newChild.SetAttribute("size", size.ToString());
            // Facts are appended, so their order inside fs:facts follows the order of calls.
            this.nodeListFacts.Item(0).InsertAfter(newChild, this.nodeListFacts.Item(0).LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "name", this.fsNS.URI);
            XmlNode node = newChild.InsertAfter(childElement, newChild.LastChild);
            childElement.InnerText = name;
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "metadata", this.fsNS.URI);
            node = newChild.InsertAfter(childElement, node);
            XmlElement lansaRelElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "lansaRel", this.fsNS.URI);
            XmlElement userDefineElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "user_define", this.fsNS.URI);
            node = childElement.InsertAfter(lansaRelElement, childElement.LastChild);
            node = childElement.InsertAfter(userDefineElement, childElement.LastChild);
            XmlElement statementElement;
            foreach (Statement statement in stmCollection)
            {
                // Statements in the LansaRelRecord schema go under fs:lansaRel in the fs
                // namespace. All others go under user_define with no namespace. PropertyId becomes
                // the element name, so it must be a valid XML name or CreateElement throws.
                if (statement.SchemaId == "LansaRelRecord")
                {
                    statementElement = this.xmlDoc.CreateElement(this.fsNS.preFix, statement.PropertyId, this.fsNS.URI);
                    // type holds the enum name so GetFacts can parse it back. Value becomes the
                    // element text.
                    statementElement.SetAttribute("type", statement.Type.ToString());
                    statementElement.InnerText = statement.Value;
                    lansaRelElement.InsertAfter(statementElement, lansaRelElement.LastChild);
                }
                else
                {
                    // No prefix or namespace is given, so the element is in no namespace. GetFacts
                    // finds it by LocalName alone.
                    statementElement = this.xmlDoc.CreateElement(statement.PropertyId);
                    statementElement.SetAttribute("type", statement.Type.ToString());
                    statementElement.InnerText = statement.Value;
                    userDefineElement.InsertAfter(statementElement, userDefineElement.LastChild);
                }
            }
        }

        /// <summary>
        /// Rebuilds one Fact for each child of fs:facts. Dates and size come from attributes, the
        /// name from fs:name, and statements from the two groups inside fs:metadata. Group and
        /// child names are lowercased first, so fs:lansaRel matches as lansarel. Each fact is added
        /// before its statement flag is cleared, and the collection's own flag is cleared last.
        /// </summary>
        public FactCollection GetFacts()
        {
            FactCollection facts = new FactCollection();
            foreach (XmlNode node in this.xmlDoc.GetElementsByTagName("facts", this.fsNS.URI).Item(0).ChildNodes)
            {
                Fact newFact = new Fact();
                // Unlike GetFiles, these attributes have no empty-value guard, so a blank or
                // missing one throws.
                newFact.creationDate = DateTime.FromFileTime(Convert.ToInt64(node.Attributes["creationDate"].InnerText.Trim()));
                newFact.modifiedDate = DateTime.FromFileTime(Convert.ToInt64(node.Attributes["modifiedDate"].InnerText.Trim()));
                newFact.size = Convert.ToInt64(node.Attributes["size"].InnerText.Trim());
                foreach (XmlNode child in node.ChildNodes)
                {
                    string localName = child.LocalName.ToLower();
                    if (localName != null)
                    {
                        if (!(localName == "name"))
                        {
                            if (localName == "metadata")
                            {
                                foreach (XmlNode groupNode in child.ChildNodes)
                                {
                                    string groupName = groupNode.LocalName.ToLower();
                                    if (groupName != null)
                                    {
                                        if (!(groupName == "lansarel"))
                                        {
                                            if (groupName == "user_define")
                                            {
                                                foreach (XmlNode propertyNode in groupNode.ChildNodes)
                                                {
                                                    Statement userStatement = new Statement();
                                                    // Every statement under user_define comes back with
                                                    // schemaId UserDefined, whatever schema it had when
                                                    // SetFact wrote it.
                                                    userStatement.schemaId = "UserDefined";
                                                    userStatement.propertyId = propertyNode.LocalName;
                                                    // Parsing is case-sensitive, so the type attribute
                                                    // must hold a name as written by ToString.
                                                    userStatement.type = (Statement.eType)Enum.Parse(typeof(Statement.eType), propertyNode.Attributes["type"].InnerText.Trim());
                                                    userStatement.value = propertyNode.InnerText;
                                                    userStatement.category = Statement.eStatementCategory.None;
                                                    newFact.statementCollection.Add(userStatement);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Statement statement;
                                            foreach (XmlNode propertyNode in groupNode.ChildNodes)
                                            {
                                                // LansaRelRecord statements are not created here.
                                                // They are looked up in the fact's existing
                                                // statementCollection by schema and property and
                                                // only have their value overwritten. User-defined
                                                // ones are added as new statements with schemaId
                                                // "UserDefined".
                                                statement = newFact.statementCollection["LansaRelRecord", propertyNode.LocalName];
                                                // Only Value and category change. The stored type
                                                // attribute of a lansaRel property is not read back.
                                                statement.Value = propertyNode.InnerText;
                                                statement.category = Statement.eStatementCategory.None;
                                            }
                                        }
                                    }
                                }
                            }
                            // Every child other than fs:name ends here. Only fs:name reaches the
                            // assignments below.
                            continue;
                        }
                        newFact.name = child.InnerText.Trim();
                        // oldDestPath starts equal to the loaded name.
                        newFact.oldDestPath = newFact.name;
                    }
                }
                newFact.category = FileFact.eFileFactCategory.None;
                facts.Add(newFact);
                newFact.statementCollection.changed = false;
            }
            facts.changed = false;
            return facts;
        }
    }

    /// <summary>
    /// Reads and writes the document-setting part. It holds single elements for the disposal date,
    /// the disposal rule (userdate), the modified and creation dates, and a finilize flag. Init
    /// adds any missing element with a default, so after construction every getter and setter can
    /// use Item(0) of its list.
    /// </summary>
    internal class SettingXML : XmlUtility
    {
        private XmlNodeList nodeListDate;
        private XmlNodeList nodeListUserDate;
        private XmlNodeList nodeListModDate;
        private XmlNodeList nodeListCreateDate;

        /// <summary>
        /// Missing elements are appended under the fs:document-setting root, which must exist. The
        /// defaults form one rule: userdate means one day after creation with disposalManager
        /// False, date holds now plus one day, and createDate and modifiedDate hold now. Each list
        /// is queried again after an insert so Item(0) refers to the new element.
        /// </summary>
        private void Init()
        {
            this.nodeListDate = this.xmlDoc.GetElementsByTagName("date", this.fsNS.URI);
            this.nodeListUserDate = this.xmlDoc.GetElementsByTagName("userdate", this.fsNS.URI);
            this.nodeListModDate = this.xmlDoc.GetElementsByTagName("modifiedDate", this.fsNS.URI);
            this.nodeListCreateDate = this.xmlDoc.GetElementsByTagName("createDate", this.fsNS.URI);
            XmlNodeList nodeByTagName = this.xmlDoc.GetElementsByTagName("document-setting", this.fsNS.URI);
            if (this.nodeListDate.Count == 0)
            {
                XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "date", this.fsNS.URI);
                // Example: constructed at moment T, date becomes T plus 24 hours, written as
                // file-time text.
                newChild.InnerText = DateTime.Now.AddDays(1.0).ToFileTime().ToString();
                nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
                this.nodeListDate = this.xmlDoc.GetElementsByTagName("date", this.fsNS.URI);
            }
            if (this.nodeListUserDate.Count == 0)
            {
                XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "userdate", this.fsNS.URI);
                // userdate gets no text. With baseType Creation, GetDisposal reads only its
                // attributes and the date element.
                newChild.SetAttribute("disposalManager", "False");
                newChild.SetAttribute("baseType", "Creation");
                newChild.SetAttribute("offsetType", "Day");
                newChild.SetAttribute("offset", "1");
                nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
                this.nodeListUserDate = this.xmlDoc.GetElementsByTagName("userdate", this.fsNS.URI);
            }
            if (this.nodeListModDate.Count == 0)
            {
                XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "modifiedDate", this.fsNS.URI);
                newChild.InnerText = DateTime.Now.ToFileTime().ToString();
                nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
                this.nodeListModDate = this.xmlDoc.GetElementsByTagName("modifiedDate", this.fsNS.URI);
            }
            if (this.nodeListCreateDate.Count == 0)
            {
                XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "createDate", this.fsNS.URI);
                newChild.InnerText = DateTime.Now.ToFileTime().ToString();
                nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
                this.nodeListCreateDate = this.xmlDoc.GetElementsByTagName("createDate", this.fsNS.URI);
            }
            // finilize is not cached; the Finilize property looks it up on every access.
            // isFinilize starts as False, and the element text, which serves as the comment,
            // starts empty.
            if (this.xmlDoc.GetElementsByTagName("finilize", this.fsNS.URI).Count == 0)
            {
                XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "finilize", this.fsNS.URI);
                newChild.SetAttributeNode("isFinilize", "").InnerText = "False";
                nodeByTagName.Item(0).InsertAfter(newChild, nodeByTagName.Item(0).LastChild);
            }
        }

        public SettingXML(MemoryStream stream) : base(stream)
        {
            this.Init();
        }

        public SettingXML(string xml) : base(xml)
        {
            this.Init();
        }

        public SettingXML() : base("<?xml version=\"1.0\" encoding=\"utf-8\"?> <fs:document-setting xmlns:fs=\"http://www.docvault.example/schemas/LansaRelRecord#\" />")
        {
            this.Init();
        }

        public void SetCreateDate(DateTime date)
        {
            // Overwrites only the text of the single createDate element.
            this.nodeListCreateDate.Item(0).InnerText = date.ToFileTime().ToString();
        }

        public void SetModifiedDate(DateTime date)
        {
            this.nodeListModDate.Item(0).InnerText = date.ToFileTime().ToString();
        }

        public DateTime GetModifiedDate()
        {
            // The text must be a decimal file-time value. Blank text makes Convert.ToInt64 throw
            // FormatException.
            return DateTime.FromFileTime(Convert.ToInt64(this.nodeListModDate.Item(0).InnerText.Trim()));
        }

        public DateTime GetCreateDate()
        {
            return DateTime.FromFileTime(Convert.ToInt64(this.nodeListCreateDate.Item(0).InnerText.Trim()));
        }

        /// <summary>
        /// Specified-date layout. The same file time goes into both date and the userdate text,
        /// offset and offsetType are blanked, and baseType becomes Specified, so GetDisposal reads
        /// the date from userdate.
        /// </summary>
        public void SetDisposal(DateTime disposalDate, bool disposalManager)
        {
            this.nodeListDate.Item(0).InnerText = disposalDate.ToFileTime().ToString();
            this.nodeListUserDate.Item(0).Attributes["disposalManager"].InnerText = disposalManager.ToString();
            this.nodeListUserDate.Item(0).Attributes["offset"].InnerText = "";
            this.nodeListUserDate.Item(0).Attributes["offsetType"].InnerText = "";
            this.nodeListUserDate.Item(0).Attributes["baseType"].InnerText = DisposalData.eBaseDate.Specified.ToString();
            this.nodeListUserDate.Item(0).InnerText = disposalDate.ToFileTime().ToString();
        }

        /// <summary>
        /// Offset layout. date receives the disposal date as already computed by the caller;
        /// nothing is derived here. userdate keeps only the rule in its attributes and has empty
        /// text.
        /// </summary>
        public void SetDisposal(DateTime date, int offset, DisposalData.eOffsetType offsetType, DisposalData.eBaseDate baseDate, bool disposalManager)
        {
            this.nodeListDate.Item(0).InnerText = date.ToFileTime().ToString();
            this.nodeListUserDate.Item(0).Attributes["disposalManager"].InnerText = disposalManager.ToString();
            this.nodeListUserDate.Item(0).Attributes["offset"].InnerText = offset.ToString();
            this.nodeListUserDate.Item(0).Attributes["offsetType"].InnerText = offsetType.ToString();
            this.nodeListUserDate.Item(0).Attributes["baseType"].InnerText = baseDate.ToString();
            this.nodeListUserDate.Item(0).InnerText = "";
        }

        public void SetDisposal(DisposalData disposal)
        {
            // Picks one of the two layouts by disposal.baseDate. In both, date, baseType and
            // disposalManager are written from the object, so date always carries disposal.date.
            if (disposal.baseDate == DisposalData.eBaseDate.Specified)
            {
                this.nodeListUserDate.Item(0).Attributes["offset"].InnerText = "";
                this.nodeListUserDate.Item(0).Attributes["offsetType"].InnerText = "";
                this.nodeListUserDate.Item(0).InnerText = disposal.date.ToFileTime().ToString();
            }
            else
            {
                this.nodeListUserDate.Item(0).Attributes["offset"].InnerText = disposal.offset.ToString();
                this.nodeListUserDate.Item(0).Attributes["offsetType"].InnerText = disposal.offsetType.ToString();
                this.nodeListUserDate.Item(0).InnerText = "";
            }
            this.nodeListDate.Item(0).InnerText = disposal.date.ToFileTime().ToString();
            this.nodeListUserDate.Item(0).Attributes["baseType"].InnerText = disposal.baseDate.ToString();
            this.nodeListUserDate.Item(0).Attributes["disposalManager"].InnerText = disposal.disposalManager.ToString();
        }

        /// <summary>
        /// Rebuilds a DisposalData from date and userdate. Blank date text or a blank baseType
        /// returns a fresh DisposalData without reading further. For Specified, the date comes from
        /// userdate's text. For an offset rule it comes from the date element, so nothing is
        /// recomputed from createDate or modifiedDate, unlike ContentXML.GetInfos.
        /// </summary>
        public DisposalData GetDisposal()
        {
            if (this.nodeListDate.Item(0).InnerText.Trim().Length == 0)
            {
                return new DisposalData();
            }
            DateTime date = DateTime.FromFileTime(Convert.ToInt64(this.nodeListDate.Item(0).InnerText.Trim()));
            DisposalData data = new DisposalData();
            if (this.nodeListUserDate.Item(0).Attributes["baseType"].InnerText.Trim().Length == 0)
            {
                return new DisposalData();
            }
            DisposalData.eBaseDate baseDate = (DisposalData.eBaseDate)Enum.Parse(typeof(DisposalData.eBaseDate), this.nodeListUserDate.Item(0).Attributes["baseType"].InnerText.Trim());
            if (baseDate == DisposalData.eBaseDate.Specified)
            {
                data.Set(DateTime.FromFileTime(Convert.ToInt64(this.nodeListUserDate.Item(0).InnerText.Trim())));
            }
            else
            {
                DisposalData.eOffsetType type = (DisposalData.eOffsetType)Enum.Parse(typeof(DisposalData.eOffsetType), this.nodeListUserDate.Item(0).Attributes["offsetType"].InnerText.Trim());
                int offset = Convert.ToInt32(this.nodeListUserDate.Item(0).Attributes["offset"].InnerText.Trim());
                data.Set(offset, type, baseDate);
                data.Date = date;
            }
            // Read after the date fields are set. changed is cleared so the loaded value reads as
            // unmodified.
            data.disposalManager = Convert.ToBoolean(this.nodeListUserDate.Item(0).Attributes["disposalManager"].InnerText.Trim());
            data.changed = false;
            return data;
        }

        /// <summary>
        /// The getter reads isFinilize and the text on every access and returns a new
        /// FinilizeClass; an empty isFinilize reads as false. Changing fields of a returned object
        /// leaves the document untouched until the object is assigned back through the setter.
        /// </summary>
        internal FinilizeClass Finilize
        {
            get
            {
                XmlNodeList nodeByTagName = this.xmlDoc.GetElementsByTagName("finilize", this.fsNS.URI);
                bool finilize = false;
                if (nodeByTagName.Item(0).Attributes["isFinilize"].InnerText != "")
                {
                    finilize = Convert.ToBoolean(nodeByTagName.Item(0).Attributes["isFinilize"].InnerText);
                }
                string innerText = nodeByTagName.Item(0).InnerText;
                return new FinilizeClass(finilize, innerText);
            }
            set
            {
                FinilizeClass finilize = value;
                XmlNodeList nodeByTagName = this.xmlDoc.GetElementsByTagName("finilize", this.fsNS.URI);
                nodeByTagName.Item(0).Attributes["isFinilize"].InnerText = finilize.isFinilize.ToString();
                nodeByTagName.Item(0).InnerText = finilize.comment;
            }
        }

        internal class FinilizeClass
        {
            public string comment;
            public bool isFinilize;

            public FinilizeClass(bool finilize, string comment)
            {
                this.isFinilize = finilize;
                this.comment = comment;
            }
        }
    }

    /// <summary>
    /// Keeps a list of fs:change entries under the fs:document-history root, which Init stores in
    /// the inherited nodeList. SetHistory appends entries, each with an index one above the last
    /// entry's. GetHistories returns them in document order.
    /// </summary>
    internal class HistoryXML : XmlUtility
    {
        private void Init()
        {
            this.nodeList = this.xmlDoc.GetElementsByTagName("document-history", this.fsNS.URI);
        }

        public HistoryXML(MemoryStream stream) : base(stream)
        {
            this.Init();
        }

        public HistoryXML(string xml) : base(xml)
        {
            this.Init();
        }

        public HistoryXML() : base("<?xml version=\"1.0\" encoding=\"utf-8\"?> <fs:document-history xmlns:fs=\"http://www.docvault.example/schemas/LansaRelRecord#\" />")
        {
            this.Init();
        }

        public void SetHistory(HistoryItem history)
        {
            // An empty history gives index 0. Otherwise the last change's index plus one is used,
            // so a last index of 4 gives 5. Only the last child is consulted, so indexes keep
            // increasing as long as entries are appended only here.
            int num = -1;
            if (this.nodeList.Item(0).LastChild != null)
            {
                // The last child must be an element whose index attribute holds an integer;
                // otherwise this line throws.
                num = Convert.ToInt32(this.nodeList.Item(0).LastChild.Attributes["index"].InnerText);
            }
            num++;
            XmlElement newChild = this.xmlDoc.CreateElement(this.fsNS.preFix, "change", this.fsNS.URI);
            newChild.SetAttributeNode("index", "").InnerText = num.ToString();
            this.nodeList.Item(0).InsertAfter(newChild, this.nodeList.Item(0).LastChild);
            // Children are written in the order source, category, user, date, type, description,
            // success. GetHistories matches them by lowercased name, so their order does not
            // matter for reading.
            XmlElement childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "source", this.fsNS.URI);
            childElement.InnerText = history.Source;
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "category", this.fsNS.URI);
            childElement.InnerText = history.category;
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "user", this.fsNS.URI);
            childElement.InnerText = history.User;
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "date", this.fsNS.URI);
            childElement.InnerText = history.Date.ToFileTime().ToString();
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "type", this.fsNS.URI);
            childElement.InnerText = history.Type;
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "description", this.fsNS.URI);
            childElement.InnerText = history.Description;
            newChild.InsertAfter(childElement, newChild.LastChild);
            childElement = this.xmlDoc.CreateElement(this.fsNS.preFix, "success", this.fsNS.URI);
            // Written as True or False for Convert.ToBoolean in GetHistories.
            childElement.InnerText = history.Success.ToString();
            newChild.InsertAfter(childElement, newChild.LastChild);
        }

        public HistoryItemCollection GetHistories()
        {
            // Every child of the root becomes one HistoryItem with its stored index, and unknown
            // child names are ignored. Text is trimmed on reading, so surrounding whitespace in a
            // stored value is not kept.
            HistoryItemCollection newHistories = new HistoryItemCollection();
            foreach (XmlNode node in this.nodeList.Item(0).ChildNodes)
            {
                HistoryItem newHistory = new HistoryItem();
                newHistory.Index = Convert.ToInt32(node.Attributes["index"].InnerText);
                foreach (XmlNode child in node.ChildNodes)
                {
                    switch (child.LocalName.ToLower())
                    {
                        case "source":
                            newHistory.Source = child.InnerText.Trim();
                            break;

                        case "category":
                            newHistory.category = child.InnerText.Trim();
                            break;

                        case "user":
                            newHistory.User = child.InnerText.Trim();
                            break;

                        case "date":
                            // No empty check is made, so blank date text throws FormatException.
                            newHistory.Date = DateTime.FromFileTime(Convert.ToInt64(child.InnerText.Trim()));
                            break;

                        case "type":
                            newHistory.Type = child.InnerText.Trim();
                            break;

                        case "description":
                            newHistory.Description = child.InnerText.Trim();
                            break;

                        case "success":
                            newHistory.Success = Convert.ToBoolean(child.InnerText.Trim());
                            break;
                    }
                }
                newHistories.Add(newHistory);
            }
            return newHistories;
        }
    }
}
