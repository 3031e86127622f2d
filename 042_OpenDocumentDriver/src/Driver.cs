using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;
using LansaRel.Packaging.Zip;

namespace OpenDocumentDriver {

	public class Driver {

		#region StreamToByteArray
		/// <summary>
		/// This method consumes a stream and returns the stream content 
		/// as a byte array. In getting the stream content, method copies the 
		/// stream to a memory stream. It seems that memory stream does not 
		/// have a problem with the stream returned by the decompressor which 
		/// has an issue with Read method.
		/// </summary>
		private byte[] StreamToByteArray(Stream stream) {
			// Copy the stream to a memory stream
			MemoryStream tempStream = new MemoryStream();
			byte[] temp  = new byte[4096];
			int count;
			int totalCount = 0;
			while ((count = stream.Read(temp,0,temp.Length)) != 0) {
				totalCount += count;
				tempStream.Write(temp,0,count);
			}
			tempStream.Position = 0;
			// Get the byte array from the memory stream
			byte[] data = new byte[totalCount]; 
			tempStream.Read(data,0,totalCount);
			return data;
		} 
		#endregion

		Hashtable getProps = new Hashtable();
		Hashtable setProps = new Hashtable();

		bool isvalid;
		string filePath;
		string metaXml;



		public Driver (string filePath) {

			try {

				this.filePath = filePath;

#region Find Meta.Xml
				// Read the package's entry into memory
				ZipFile zip = new ZipFile(filePath);
				int metaEntryNo = zip.FindEntry("meta.xml", false);
				if (metaEntryNo == -1){
					isvalid=false;
					return;								
				}

				metaXml = Encoding.UTF8.GetString(StreamToByteArray(zip.GetInputStream(metaEntryNo)));


				//clean up all streams opened
				zip.Close();

#endregion

				XmlDocument metaDocument = new XmlDocument();
				metaDocument.XmlResolver = null;
				metaDocument.LoadXml(metaXml);

				metaDocument["office:document-meta"].GetNamespaceOfPrefix("dc");

				//retrieve meta properties
				foreach (XmlNode node in metaDocument.GetElementsByTagName("office:meta")[0].ChildNodes){

					if (node.Name == "meta:document-statistic"){
						foreach (XmlAttribute attrib in node.Attributes){
							// Each statistic attribute becomes its own key, so "word-count" is
							// stored as "word_count".
							getProps[attrib.LocalName.Replace('-','_')] = attrib.Value;
						}
					}else if (node.Name == "meta:user-defined"){
						// User-defined fields are keyed by the value of their first attribute, and
						// that key is lowercased to match GetProperty.
						getProps[node.Attributes[0].FirstChild.Value.ToLower()]=node.InnerText;
					}else{
						// Keys are lowercased because GetProperty lowercases its argument before
						// the lookup.
						string key = node.LocalName.ToLower().Replace('-','_');
						string value = node.InnerText;

						switch (key){
							case "date":		//creation date
							case "creation_date":
								// Dates are stored as Windows file-time ticks in string form, not
								// as the original text.
								value = DateTime.Parse(value).ToFileTime().ToString();
								break;
							case "editing_duration":
								value = value.ToLower();
								int i=2;
								string h="";
								string m="";
								string s="";
								for (int x=0; x < value.Length; x++){
									switch (value[x]){
										case 'h':
											h = value.Substring(i,x-i);
											i = x+1;
											break;
										case 'm':
											m = value.Substring(i,x-i);
											i = x+1;
											break;
										case 's':
											s = value.Substring(i,x-i);
											i = x+1;
											break;
									}
								}
								// The duration is an ISO 8601 value; lowercased, "PT1H2M3S"
								// becomes "pt1h2m3s". Scanning starts at index 2 to skip "pt", and
								// each unit letter closes one number, so the result is "01:02:03".
								value = string.Format("{0}:{1}:{2}",h.PadLeft(2,'0'),m.PadLeft(2,'0'),s.PadLeft(2,'0'));
								break;
						}

						getProps[key] = value;
					}
				}

				// This is reached only if parsing finishes; any exception above leaves isvalid
				// false.
				this.isvalid = true;

			}catch{ }
		}

		public string GetProperty(string property){
			return getProps[property.ToLower()] as string;
		}
		
		public bool SetProperty(string property, string value){
			//whitelist modifiable properties
			ArrayList modifiable_properties = new ArrayList(new string[] {"title","subject","keyword","description"});
			// Names match without regard to case, and the accepted name is "keyword", not
			// "keywords".
			if (modifiable_properties.Contains(property.ToLower())){
				setProps[property.ToLower()] = value;
				return true;
			}else{
				return false;
			}
		}

		public bool Commit(){

			try{

				int infoEntryNo = 0;
				ArrayList infoEntries = new ArrayList();

				//Read all entries in info-list
				using (ZipInputStream s = new ZipInputStream(File.OpenRead(filePath))) {
					ZipEntry entry;
					while ((entry = s.GetNextEntry()) != null) {
						if (entry.IsFile){
							infoEntries.Add(new InfoEntry(entry.Name, StreamToByteArray(s)));
							if (entry.Name == "meta.xml"){
								infoEntryNo = infoEntries.Count - 1;
							}
						}
					}
				}


				//modify information
				XmlDocument xml = new XmlDocument();
				xml.XmlResolver = null;
				// Edits start from the meta.xml text read in the constructor, not from the file's
				// current content.
				xml.LoadXml(metaXml);


				//retrieve original properties
				XmlNodeList metaList = xml.GetElementsByTagName("office:meta");

				foreach (XmlNode metaNode in metaList[0].ChildNodes) {
					if (setProps.Contains(metaNode.LocalName)){
						metaNode.InnerText=(string)setProps[metaNode.LocalName];
						// Matched keys are removed so that only properties missing from the
						// document are added below.
						setProps.Remove(metaNode.LocalName);
					}
				}

				//insert additional properties
				foreach (DictionaryEntry modifiedProp in setProps) {
					XmlElement metaElement;
					// keyword belongs to the meta namespace, while the other editable properties
					// are Dublin Core.
					if ((string)modifiedProp.Key == "keyword"){
						metaElement = xml.CreateElement("meta", (string)modifiedProp.Key, "urn:oasis:names:tc:opendocument:xmlns:meta:1.0");
					}else{
						metaElement = xml.CreateElement("dc", (string)modifiedProp.Key, "http://purl.org/dc/elements/1.1/");
					}
					metaElement.InnerText=(string)modifiedProp.Value;
					// Each new element goes directly after the first child, so later inserts end
					// up ahead of earlier ones.
					metaList[0].InsertAfter(metaElement,metaList[0].FirstChild);
				}

				infoEntries[infoEntryNo] = new InfoEntry("meta.xml", Encoding.UTF8.GetBytes( xml.OuterXml));


				//write zipfile
				string tempPath = Path.GetTempFileName();
				using (ZipOutputStream zipStream = new ZipOutputStream(File.Open(tempPath, FileMode.Create))) {

					foreach(InfoEntry entry in infoEntries){
						//info meta file is uncompressed
					if (entry.Name == "meta.xml"){
							zipStream.SetLevel(0);
						}else{
							zipStream.SetLevel(8);
						}
						//add entry
						zipStream.PutNextEntry(new ZipEntry(entry.Name));
						//write data
						zipStream.Write(entry.Data,0,entry.Data.Length);
					}
					zipStream.Finish();
				}
				File.Copy(tempPath, filePath, true);
				File.Delete(tempPath);

				return true;
			}catch{};
			return false;
		}

		public bool isValid {
			get{ return isvalid; }
		}

		private class InfoEntry {
			public string Name;
			public byte[] Data;

			public InfoEntry (string name, byte[] data){
				Name = name;
				Data = data;
			}
		}

	}
}
