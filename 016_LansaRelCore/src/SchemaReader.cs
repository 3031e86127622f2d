using System;
using System.Xml;

namespace LansaRel.Core
{
	/// <summary>
	/// Where a schema reader stands in the document: before the rdf:RDF element, between
	/// properties, or inside a property.
	/// </summary>
	public enum SchemaState
	{
		OutSchema,
		OutProperty,
		InProperty,
	}

	/// <summary>
	/// The kind of schema element the reader stands on.
	/// </summary>
	public enum SchemaElementType
	{
		None,
		RDF,
		ID,
		Type,
		Description,
		Urn,
		Label,
		Property,
		ViewByOrder,
		DisplayOrder,
		Enable,
		FullDisplayName,
		PropertyElement,
	}

	/// <summary>
	/// Base of the schema readers: owns the XmlReader over the schema document.
	/// </summary>
	public abstract class SchemaReader
	{
		protected XmlReader xmlReader;

		public SchemaReader(string uri) : this(new XmlTextReader(uri))
		{
		}

		public SchemaReader(XmlReader xmlReader)
		{
			this.xmlReader = xmlReader;
			Init();
		}

		public SchemaReader(XmlReader xmlReader, string documentURI) : this(xmlReader)
		{
		}

		/// <summary>
		/// Sets the defaults of the values a document may leave out.
		/// </summary>
		protected virtual void Init()
		{
		}

		/// <summary>
		/// Reads the schema document.
		/// </summary>
		public abstract bool Read();

		/// <summary>
		/// The kind of the element the reader stands on.
		/// </summary>
		public abstract SchemaElementType ElementType { get; }

		public void Close()
		{
			xmlReader.Close();
		}
	}
}
