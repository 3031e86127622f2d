/*
 * Parses an RDF/XML schema document into header values (ID, type, description, urn, label,
 * optional orders and flags) and a table of property definitions, and writes them back out as XML.
 * Read makes one forward pass over the inherited xmlReader. Each start tag is loaded into the
 * shared CurrentElement, text nodes fill its Text, and each end tag is classified by ElementType
 * according to State, copied into the matching tag field or property element, and then cleared.
 * State moves from OutSchema to OutProperty on the root element, then alternates with InProperty
 * as property elements open and close. Prefixes gathered in _namespaces come back out of GetXml as
 * xmlns declarations.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;

namespace LansaRel.Core
{
	public class SchemaXmlReader:SchemaReader
	{
		/// <summary>
		/// Maps a prefix to its namespace URI. The first URI registered for a prefix wins, because
		/// AddNameSpace skips keys that already exist.
		/// </summary>
		private Hashtable _namespaces = new Hashtable ();
		/// <summary>
		/// Maps a property ID to its Property_Elem. AddProperty fills it when a property end tag is
		/// read, and GetXml writes it back.
		/// </summary>
		private Hashtable _properties = new Hashtable ();

		public Hashtable Properties
		{
			get
			{
				return _properties;
			}
		}
		public Hashtable NameSpaces
		{
			get
			{
				return _namespaces;
			}
		}


		/// <summary>
		/// Read replaces these header tag fields with copies of CurrentElement. The prefixes GetXml
		/// writes therefore come from the parsed document, or from these initial values if a tag
		/// never appeared.
		/// </summary>
		private SchemaObject Urn_tag = new SchemaObject ("Urn", "rdf", rdf_uri);
		private SchemaObject ID_tag = new SchemaObject ("ID", "rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
		private SchemaObject Type_tag = new SchemaObject ("type", "rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
		private SchemaObject Label_tag = new SchemaObject ("label", "rdfs", "http://www.w3.org/2000/01/rdf-schema#");
		private SchemaObject Description_tag = new SchemaObject ("Description", "rdf","http://www.w3.org/1999/02/22-rdf-syntax-ns#");
		// optional tags
		private SchemaObject ViewByOrder_tag = new SchemaObject ("ViewByOrder");
		private SchemaObject DisplayOrder_tag = new SchemaObject ("DisplayOrder");
		private SchemaObject Enable_tag = new SchemaObject ("Enable");
		private SchemaObject FullDisplayName_tag = new SchemaObject("FullDisplayName");
		private SchemaObject Property_tag = new SchemaObject ("Property", "rdf", rdf_uri);
		/// <summary>
		/// A single reusable buffer: Eval loads it on each start tag, text nodes set its Text, and
		/// Clear empties it after each end tag. Anything kept must be copied with new
		/// SchemaObject(CurrentElement) before it is cleared.
		/// </summary>
		private SchemaObject CurrentElement = new SchemaObject ("None");

		public string Urn
		{
			set
			{
				Urn_tag.Text = value;
			}
			get
			{
				return Urn_tag.Text;
			}
		}

		public string ID
		{
			set
			{
				ID_tag.Text = value;
			}
			get
			{
				return ID_tag.Text;
			}
		}

		public string Label
		{
			set
			{
				Label_tag.Text = value;
			}
			get
			{
				return Label_tag.Text;
			}
		}
		
		public string Description
		{
			set
			{
				Description_tag.Text = value;
			}
			get
			{
				return Description_tag.Text;
			}
		}

		/// <summary>
		/// Stores the enum name as text and parses it back through ConvertToSchemaType, so null or
		/// unrecognised text reads as Business.
		/// </summary>
		public eSchemaType Type
		{
			set
			{
				Type_tag.Text = value.ToString ();
			}
			get
			{
				return SchemaXmlReader.ConvertToSchemaType (Type_tag.Text);
			}
		}


		/// <summary>
		/// A value of -1 means absent: Read stores -1 for an empty element, and GetXml leaves the
		/// element out when it sees -1.
		/// </summary>
		public int ViewByOrder
		{
			get
			{
				return ViewByOrder_tag.iVal;
			}
			set
			{
				ViewByOrder_tag.iVal = value;
			}
		}

		public int DisplayOrder
		{
			get
			{
				return DisplayOrder_tag.iVal;
			}
			set
			{
				DisplayOrder_tag.iVal = value;
			}
		}
		/// <summary>
		/// Parsed with Convert.ToBoolean, which accepts "true" or "false" in any case and throws
		/// FormatException for other text.
		/// </summary>
		public bool Enable
		{
			get
			{
				return Convert.ToBoolean (Enable_tag.Text);
			}
			set
			{
				Enable_tag.Text = value.ToString();
			}
		}

		public bool FullDisplayName
		{
			get
			{
				return Convert.ToBoolean (FullDisplayName_tag.Text);
			}
			set
			{
				FullDisplayName_tag.Text = value.ToString ();
			}
		}

		/// <summary>
		/// GetXml depends on these defaults: it writes Enable only when it is false and
		/// FullDisplayName only when it is true.
		/// </summary>
		protected override void Init()
		{
			Enable_tag.Text = "true";
			FullDisplayName_tag.Text = "false";
		}


		/// <summary>
		/// Called while the reader is on the root element. For an xmlns:p attribute the local name
		/// is p, so a declaration such as xmlns:fs is stored under the key "fs".
		/// </summary>
		private void GetNameSpaces ()
		{
			xmlReader.MoveToFirstAttribute ();
			AddNameSpace (xmlReader.LocalName, xmlReader.Value);
			while (xmlReader.MoveToNextAttribute ())
			{
				AddNameSpace (xmlReader.LocalName, xmlReader.Value);
			}

			// The lookup returns whichever fs URI was registered first. Each constructor registers
			// fs_uri before Read runs, and a document attribute with the same prefix does not
			// replace it.
			string fsNameSpaceUrl = (string) _namespaces[fs_perfix];
			if (fsNameSpaceUrl != null && fsNameSpaceUrl != string.Empty)
			{
				SchemaObject.Default_Uri = fsNameSpaceUrl;
			}
			else
			{
				AddNameSpace (fs_perfix, SchemaObject.Default_Uri);
			}
		}

		/// <summary>
		/// Unlike Hashtable.Add, a duplicate prefix is ignored silently instead of throwing.
		/// </summary>
		private void AddNameSpace (string perfix, string uri)
		{
			if (!_namespaces.Contains (perfix))
			{
				_namespaces.Add (perfix, uri);
			}
		}

		/// <summary>
		/// Starts outside the schema. ElementType and the property bookkeeping in Read both depend
		/// on this value.
		/// </summary>
		private SchemaState State = SchemaState.OutSchema;

		public const string rdf_uri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		public const string rdfs_uri = "http://www.w3.org/2000/01/rdf-schema#";
		public const string fs_uri = "http://www.docstore.example/schemas/Metadata#";
		public const string rdf_perfix = "rdf";
		public const string rdfs_perfix = "rdfs";
		public const string fs_perfix = "fs";

		/// <summary>
		/// Holds the ID and the element being built between a property's start tag and its end tag.
		/// </summary>
		private string CurrentProperty;
		private Property_Elem CurrentPropElement;

		/// <summary>
		/// Every constructor pre-registers rdf, rdfs and fs, so GetXml always declares those three
		/// prefixes.
		/// </summary>
		public SchemaXmlReader (string uri):base (uri)
		{
			AddNameSpace (rdf_perfix, SchemaXmlReader.rdf_uri);
			AddNameSpace (rdfs_perfix, SchemaXmlReader.rdfs_uri);
			AddNameSpace (fs_perfix, SchemaXmlReader.fs_uri);
		}

		public SchemaXmlReader (XmlReader xmlReader):base (xmlReader)
		{
			AddNameSpace (rdf_perfix, SchemaXmlReader.rdf_uri);
			AddNameSpace (rdfs_perfix, SchemaXmlReader.rdfs_uri);
			AddNameSpace (fs_perfix, SchemaXmlReader.fs_uri);
		}

		public SchemaXmlReader (XmlReader xmlReader, string documentURI):base (xmlReader, documentURI)
		{
			AddNameSpace (rdf_perfix, SchemaXmlReader.rdf_uri);
			AddNameSpace (rdfs_perfix, SchemaXmlReader.rdfs_uri);
			AddNameSpace (fs_perfix, SchemaXmlReader.fs_uri);
		}



		/// <summary>
		/// Consumes the whole input in a single call rather than one node per call, and returns
		/// true once the reader is exhausted.
		/// </summary>
		public override bool Read()
		{
			while (xmlReader.Read ())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
					{
						// Eval must run first, because ElementType classifies the element by
						// CurrentElement's name together with the current State.
						CurrentElement.Eval (xmlReader);
						switch (ElementType)
						{
							case SchemaElementType.None:
								break;
							case SchemaElementType.RDF:
								GetNameSpaces ();
								NextState ();
								break;
							case SchemaElementType.Property:
								// The copy keeps the property element's prefix for GetXml.
								// GetPropertyID starts a new Property_Elem, and NextState enters
								// InProperty so that nested tags are classified as
								// PropertyElement.
								Property_tag = new SchemaObject (CurrentElement);
								GetPropertyID ();
								NextState ();
								break;
						}
						break;
					}
					case XmlNodeType.Text:
						CurrentElement.Text= xmlReader.Value;
						break;

					case XmlNodeType.EndElement:
						// NextState runs before the switch below, so the closing property tag
						// itself is classified in OutProperty state rather than as a child
						// element.
						if ((State == SchemaState.InProperty) && (xmlReader.LocalName.ToLower () == "property"))
						{
							NextState ();
							AddProperty (CurrentProperty, CurrentPropElement);
						}

						// For a leaf element the end tag pairs with the start tag loaded by Eval.
						// For example, <rdfs:label>Invoice</rdfs:label> leaves Label_tag with the
						// text "Invoice" and the prefix rdfs.
						switch (ElementType)
						{
							case SchemaElementType.ID:
								ID_tag = new SchemaObject (CurrentElement);
								break;
							case SchemaElementType.Type:
								Type_tag = new SchemaObject (CurrentElement);
								break;
							case SchemaElementType.Description:
								Description_tag = new SchemaObject (CurrentElement);
								break;
							case SchemaElementType.Urn:
								Urn_tag = new SchemaObject (CurrentElement);
								break;
							case SchemaElementType.Label:
								Label_tag = new SchemaObject (CurrentElement);
								break;
							case SchemaElementType.ViewByOrder:
								ViewByOrder_tag = new SchemaObject (CurrentElement);
                                // Empty text becomes -1, meaning absent. Non-numeric text makes
                                // Convert.ToInt32 throw FormatException out of Read.
                                if (CurrentElement.Text != string.Empty)
                                    ViewByOrder_tag.iVal = Convert.ToInt32(CurrentElement.Text);
                                else
                                    ViewByOrder_tag.iVal = -1;
								
								// Reading one of the fs header elements makes sure the fs prefix
								// is declared when the schema is written back. The call does
								// nothing if fs is already present.
								AddNameSpace (fs_perfix, fs_uri);
								break;
							case SchemaElementType.DisplayOrder:
								DisplayOrder_tag = new SchemaObject (CurrentElement);
                                if (CurrentElement.Text != string.Empty)
                                    DisplayOrder_tag.iVal = Convert.ToInt32(CurrentElement.Text);
                                else
                                    DisplayOrder_tag.iVal = -1;

								AddNameSpace (fs_perfix, fs_uri);
								break;
							case SchemaElementType.Enable:
								Enable_tag = new SchemaObject (CurrentElement);
								AddNameSpace (fs_perfix, fs_uri);
								break;
							case SchemaElementType.FullDisplayName:
								FullDisplayName_tag = new SchemaObject (CurrentElement);
								AddNameSpace (fs_perfix, fs_uri);
								break;
							case SchemaElementType.PropertyElement:
								// While in a property, every end tag is routed here, and
								// Schema_PropertyElement matches it by name.
								Schema_PropertyElement ();
								break;
						}

						// Clearing after each end tag keeps one element's text from carrying over
						// into the next element.
						CurrentElement.Clear ();
						break;
					
					case XmlNodeType.Attribute:
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// The same name is classified differently in each state. In OutSchema only the rdf root is
		/// recognised, in OutProperty the header names and property are recognised, and in
		/// InProperty every element is treated as a PropertyElement.
		/// </summary>
		public override SchemaElementType ElementType
		{
			get
			{
				SchemaElementType eType = SchemaElementType.None;
				switch (State)
				{
					case SchemaState.OutSchema:
						if (CurrentElement.Name.ToLower () == rdf_perfix)
						{
							eType = SchemaElementType.RDF;
						}
						break;
					case SchemaState.OutProperty:
						switch (CurrentElement.Name.ToLower ())
						{
							case "id":
								eType = SchemaElementType.ID;
								break;
							case "type":
								eType = SchemaElementType.Type;
								break;
							case "description":
								eType = SchemaElementType.Description;
								break;
							case "urn":
								eType = SchemaElementType.Urn;
								break;
							case "label":
								eType = SchemaElementType.Label;
								break;
							case "property":
								eType = SchemaElementType.Property;
								break;
							case "viewbyorder":
								eType = SchemaElementType.ViewByOrder;
								break;
							case "displayorder":
								eType = SchemaElementType.DisplayOrder;
								break;
							case "enable":
								eType = SchemaElementType.Enable;
								break;
							case "fulldisplayname":
								eType = SchemaElementType.FullDisplayName;
								break;
						}
						break;
					case SchemaState.InProperty:
						eType = SchemaElementType.PropertyElement;
						break;
				}
				return eType;
			}
		}
         
		/// <summary>
		/// OutSchema moves to OutProperty only once, on the root. After that, each call toggles
		/// between OutProperty and InProperty.
		/// </summary>
		private void NextState ()
		{
			switch (State)
			{
				case SchemaState.OutSchema:
					State = SchemaState.OutProperty;
					break;
				case SchemaState.OutProperty:
					State = SchemaState.InProperty;
					break;
				case SchemaState.InProperty:
					State = SchemaState.OutProperty;
					break;
			}

		}

		/// <summary>
		/// Fills the current Property_Elem by lowercased element name and ignores names it does not
		/// know.
		/// </summary>
		private void Schema_PropertyElement ()
		{
			switch (CurrentElement.Name.ToLower ())
			{
				case "label":
					CurrentPropElement.Label_tag = new SchemaObject (CurrentElement);
					break;
				case "comment":
					CurrentPropElement.Comment_tag = new SchemaObject (CurrentElement);
					break;
				case "type":
					CurrentPropElement.Type_tag = new SchemaObject (CurrentElement);
					break;
				case "source":
					CurrentPropElement.Source_tag = new SchemaObject (CurrentElement);
					break;
				case "viewbyorder":
					// iVal is set on CurrentElement before the copy, so the copied tag carries the
					// number. An empty element gives -1, the value GetXml treats as unset.
					if (CurrentElement.Text != string.Empty)
                        CurrentElement.iVal = Convert.ToInt32(CurrentElement.Text);
                    else
                        CurrentElement.iVal = -1;
					CurrentPropElement.ViewByOrder_tag = new SchemaObject (CurrentElement);
					break;
				case "displayorder":
                    if (CurrentElement.Text != string.Empty)
                        CurrentElement.iVal = Convert.ToInt32(CurrentElement.Text);
                    else
                        CurrentElement.iVal = -1;
					CurrentPropElement.DisplayOrder_tag = new SchemaObject (CurrentElement);
					break;
				case "ascolumninview":
					// Empty flag text gets a default so that it can later be read as a boolean.
					// ReadonlyFlag defaults to true and the others to false, which matches GetXml
					// writing each flag only when it differs from that default.
					if (CurrentElement.Text == string.Empty) CurrentElement.Text = "false";
					CurrentPropElement.AsColumnInView_tag = new SchemaObject (CurrentElement);
					break;
				case "readonlyflag":
					if (CurrentElement.Text == string.Empty) CurrentElement.Text = "true";
					CurrentPropElement.IsReadonly_tag = new SchemaObject (CurrentElement);
					break;
				case "mandatoryflag":
					if (CurrentElement.Text == string.Empty) CurrentElement.Text = "false";
					CurrentPropElement.IsMandatory_tag = new SchemaObject (CurrentElement);
					break;
				case "autoflag":
					if (CurrentElement.Text == string.Empty) CurrentElement.Text = "false";
					CurrentPropElement.IsAuto_tag = new SchemaObject (CurrentElement);
					break;
			}
		}

		/// <summary>
		/// Scans the attributes for a local name of id, ignoring case. If none matches, the loop
		/// stops on the last attribute and that attribute's name and value are used.
		/// </summary>
		private void GetPropertyID ()
		{
			xmlReader.MoveToFirstAttribute ();
			while (xmlReader.LocalName.ToLower () != "id")
			{
				if (!xmlReader.MoveToNextAttribute ())
					break;
			}
			CurrentProperty = xmlReader.Value;
			// Each property gets a fresh Property_Elem, so no field values carry over from the
			// previous property.
			CurrentPropElement = null;
			CurrentPropElement = new Property_Elem ();
			CurrentPropElement.ID_tag.Name = xmlReader.LocalName;
			CurrentPropElement.ID_tag.Text = xmlReader.Value;
			CurrentPropElement.ID_tag.NamespaceURI = xmlReader.NamespaceURI;
			CurrentPropElement.ID_tag.Prefix = xmlReader.Prefix;
		}

		/// <summary>
		/// A null or empty ID gets a generated key: with 2 properties already stored, it becomes
		/// "3_" followed by a new GUID. A repeated non-empty ID makes Hashtable.Add throw
		/// ArgumentException.
		/// </summary>
		private void AddProperty (string prop, Property_Elem elem)
		{
			if (prop == null || prop == string.Empty)
			{
				int num = _properties.Count + 1;
				string uid = Guid.NewGuid ().ToString ();
				prop = num.ToString () + "_" + uid;
			}
			_properties.Add (prop, elem);
		}

		/// <summary>
		/// Builds the document by hand. Hashtable enumeration order is unspecified, so namespaces
		/// and properties may come out in a different order from the one they were read in.
		/// </summary>
		public string GetXml ()
		{
			StringBuilder sb = new StringBuilder ();
			sb.Append ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
			sb.Append ("<rdf:RDF");

			IEnumerator enumerator = NameSpaces.Keys.GetEnumerator ();
			string perfix;

			while (enumerator.MoveNext ())
			{
				perfix = (string) enumerator.Current;
				sb.AppendFormat (" xmlns:{0}=\"{1}\"", perfix, NameSpaces[perfix]);
			}
			sb.Append (">\r\n");

			sb.AppendFormat ("\t<{0}:ID>{1}</{0}:ID>\r\n", ID_tag.Prefix, ID);
			sb.AppendFormat ("\t<{0}:type>{1}</{0}:type>\r\n", Type_tag.Prefix, Type_tag.Text);
			sb.AppendFormat ("\t<{0}:Description>{1}</{0}:Description>\r\n", Description_tag.Prefix, Description);
			sb.AppendFormat ("\t<{0}:Urn>{1}</{0}:Urn>\r\n", Urn_tag.Prefix, Urn);
			sb.AppendFormat ("\t<{0}:label>{1}</{0}:label>\r\n", Label_tag.Prefix, Label);
			// Optional header elements are written only when they differ from their defaults: -1
			// for the two orders, true for Enable and false for FullDisplayName.
			if (ViewByOrder != -1)
			{
				sb.AppendFormat ("\t<{0}:ViewByOrder>{1}</{0}:ViewByOrder>\r\n",
					ViewByOrder_tag.Prefix, ViewByOrder);
			}
			if (DisplayOrder != -1)
			{
				sb.AppendFormat ("\t<{0}:DisplayOrder>{1}</{0}:DisplayOrder>\r\n",
					DisplayOrder_tag.Prefix, DisplayOrder);
			}
			if (Enable == false)  // default is true
            {
				sb.AppendFormat ("\t<{0}:Enable>{1}</{0}:Enable>\r\n",
					Enable_tag.Prefix, Enable_tag.Text);
			}
			if (FullDisplayName == true) // default is false
			{
				sb.AppendFormat ("\t<{0}:FullDisplayName>{1}</{0}:FullDisplayName>\r\n",
					FullDisplayName_tag.Prefix, FullDisplayName_tag.Text);
			}
			enumerator = this.Properties.Keys.GetEnumerator ();
			while (enumerator.MoveNext ())
			{
				string prop = (string) enumerator.Current;
				Property_Elem el = (Property_Elem) Properties[prop];

				// The ID attribute uses the prefix of the attribute GetPropertyID read, which can
				// differ from the element's own prefix.
				sb.AppendFormat ("\t<{0}:Property {1}:ID=\"{2}\">\r\n",
					Property_tag.Prefix, el.ID_tag.Prefix, el.ID);
				sb.AppendFormat ("\t\t<{0}:label>{1}</{0}:label>\r\n", el.Label_tag.Prefix, el.Label);
				sb.AppendFormat ("\t\t<{0}:type>{1}</{0}:type>\r\n", el.Type_tag.Prefix, el.Type);

				if (el.IsReadonly != true)
					sb.AppendFormat ("\t\t<{0}:ReadonlyFlag>{1}</{0}:ReadonlyFlag>\r\n",
						el.IsReadonly_tag.Prefix, el.IsReadonly);
				if (el.IsMandatory == true)
					sb.AppendFormat ("\t\t<{0}:MandatoryFlag>{1}</{0}:MandatoryFlag>\r\n",
						el.IsMandatory_tag.Prefix, el.IsMandatory);
				if (el.IsAuto == true)
					sb.AppendFormat ("\t\t<{0}:AutoFlag>{1}</{0}:AutoFlag>\r\n",
						el.IsAuto_tag.Prefix, el.IsAuto);
				if (el.ViewByOrder != -1)
					sb.AppendFormat ("\t\t<{0}:ViewByOrder>{1}</{0}:ViewByOrder>\r\n",
						el.ViewByOrder_tag.Prefix, el.ViewByOrder);
				if (el.DisplayOrder != -1)
					sb.AppendFormat ("\t\t<{0}:DisplayOrder>{1}</{0}:DisplayOrder>\r\n",
						el.DisplayOrder_tag.Prefix, el.DisplayOrder);
				if (el.AsColumnInView == true)
					sb.AppendFormat ("\t\t<{0}:AsColumnInView>{1}</{0}:AsColumnInView>\r\n",
						el.AsColumnInView_tag.Prefix, el.AsColumnInView);
				sb.AppendFormat ("\t</{0}:Property>\r\n", Property_tag.Prefix);
			}
			sb.AppendFormat ("</rdf:RDF>\r\n");
			return sb.ToString ();
		}

		/// <summary>
		/// Returns Text for null or unrecognised input. ToUpper makes the match ignore case, so
		/// both "yesno" and "YesNo" map to YesNo.
		/// </summary>
		public static eSchemaPropSpecType ConvertToPropSpecType (string val)
		{
			if (val == null)
				return eSchemaPropSpecType.Text;

			switch (val.ToUpper ())
			{
				case "TEXT":
					return eSchemaPropSpecType.Text;
				case "NUMBER":
					return eSchemaPropSpecType.Number;
				case "DATETIME":
					return eSchemaPropSpecType.DateTime;
				case "YESNO":
					return eSchemaPropSpecType.YesNo;
				case "TRUEFALSE":
					return eSchemaPropSpecType.TrueFalse;
				case "MEMO":
					return eSchemaPropSpecType.Memo;
				default:
					return eSchemaPropSpecType.Text;
			}
		}

		/// <summary>
		/// Returns Client for null or unrecognised input. ServerOnly is matched as its own value
		/// and is distinct from Server.
		/// </summary>
		public static eSchemaPropSpecSource ConvertToPropSpecSource (string val)
		{
			if (val == null)
				return eSchemaPropSpecSource.Client;

			switch (val.ToUpper ())
			{
				case "CLIENT":
					return eSchemaPropSpecSource.Client;
				case "SERVERONLY":
					return eSchemaPropSpecSource.ServerOnly;
				case "SERVER":
					return eSchemaPropSpecSource.Server;
				default:
					return eSchemaPropSpecSource.Client;
			}
		}

		/// <summary>
		/// Returns Business for null or unrecognised input, the same fallback the Type getter
		/// relies on.
		/// </summary>
		public static eSchemaType ConvertToSchemaType (string val)
		{
			if (val == null)
				return eSchemaType.Business;

			switch (val.ToUpper ())
			{
				case "INTERNAL":
					return eSchemaType.Internal;
				case "BUSINESS":
					return eSchemaType.Business;
				case "APPLICATION":
					return eSchemaType.Application;
				case "SYSTEM":
					return eSchemaType.System;
				default:
					return eSchemaType.Business;
			}

		}
		
	}
}
