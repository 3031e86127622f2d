/*
 * Loads an XML file with a configuration root element, reads or overwrites the text of that root's
 * direct child elements by name, and Save writes any edits back to the same path.
 */
using System.Xml;


namespace LansaRel.Updater
{
	class ConfigXmlFile
	{
		private string file;
		private XmlDocument xdoc;
		private XmlNode root;

		public ConfigXmlFile(string file)
		{
			this.file = file;
			xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			xdoc.Load(file);
			root = xdoc["configuration"];
		}

		public string this[string name]
		{
			get		{ return root[name].InnerText; }
			set	{ root[name].InnerText = value; }
		}

		public XmlNode GetNodeAttribute(string name, string attribute)
		{
			return xdoc.GetElementsByTagName(name)[0].Attributes[attribute];
		}
		
		public void Save()
		{
			xdoc.Save(file);
		}
	}
}
