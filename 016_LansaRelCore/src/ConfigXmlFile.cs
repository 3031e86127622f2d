/*
 * Loads an XML file with XmlResolver set to null, so external resources are not resolved, and
 * reads or writes the text of the root configuration element's children by name; Save writes the
 * document back to the same path.
 */
using System.Xml;

namespace LansaRel.Core
{
	/// <summary>
	/// Summary description for ConfigXmlFile.
	/// </summary>
	public class ConfigXmlFile
	{
		string file;
		XmlDocument xdoc;
		XmlNode root;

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
			get
			{
				return root[name].InnerText;
			}
			set
			{
				root[name].InnerText = value;
			}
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
