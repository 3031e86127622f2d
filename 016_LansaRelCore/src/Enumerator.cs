using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Security.Cryptography;
using System.ServiceProcess;

using System.Data.Common;

using MessengerAPI;
using MessengerUA;
using System.DirectoryServices;
using System.Net.NetworkInformation;
using System.Web;
using LansaRel.Publishing.Core;



namespace LansaRel.Core
{
	/// <summary>
	///  Enumerator class - To be used in GlobalExpressions to avoid de and serlization 
	/// of the IEnumarator Interface as Xml serlization does not support Interfaces
	/// </summary>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class Enumerator : System.Collections.IEnumerator
	{
		/// <summary>
		/// Shared by reference with any ArrayList passed to the constructor or returned by
		/// GetArrayList, so outside changes show through here.
		/// </summary>
		private ArrayList arrayList;
		/// <summary>
		/// Position rule: -1 is before the first item and Count is past the last; Current is only
		/// valid from 0 to Count-1.
		/// </summary>
		private int index;

		/// <summary>
		/// Constructor to create a new Enumerator collection
		/// </summary>
		internal Enumerator()
		{
			arrayList=new ArrayList();
			index=-1;
		}

		/// <summary>
		/// Constructor to de serlize the Xml to an enumerator
		/// </summary>
		/// <param name="SerXml">Serlized Xml</param>
		internal Enumerator(string SerXml)
		{
			DeSerialize(SerXml);
		}

		/// <summary>
		/// Constructor to create a Enumerator collection using an existing ArrayList collection
		/// </summary>
		/// <param name="arraylist">The arrayList collection to use </param>
		internal Enumerator(System.Collections.ArrayList arraylist)
		{
			arrayList=arraylist;
			index=-1;
		}

		/// <summary>
		/// Adds an element to the collection
		/// </summary>
		/// <param name="obj">The object to be added</param>
		internal void Add(object obj)
		{
			arrayList.Add(obj);
		}

		/// <summary>
		/// Adds an enumerator collection to the present collection
		/// </summary>
		/// <param name="objs">The objs Enumerator to be added</param>
		internal void AddRange(Enumerator objs)
		{
			arrayList.AddRange(objs.arrayList);
		}
		/// <summary>
		/// The current element in the collection
		/// </summary>
		public object Current
		{
			// Throws ArgumentOutOfRangeException when index is -1 or Count, as happens right after
			// Reset, ResetToEnd or a false MoveNext/MovePrev.
			get { return arrayList[index]; }
		}

		/// <summary>
		/// Moves the Enumerator forward
		/// </summary>
		/// <returns>True if the Enumerator pointer is not at the end.</returns>
		public bool MoveNext()
		{
			// Keeps increasing on repeated calls past the end, so one MovePrev afterwards will not
			// return to the last item.
			index++;
			return index < arrayList.Count;
		}

		/// <summary>
		/// Resets the Enumerator to the front..
		/// </summary>
		public void Reset()
		{
			index = -1;
		}

		/// <summary>
		/// Moves the Enumerator backward
		/// </summary>
		/// <returns>True if the Enumerator pointer is not at the front.</returns>
		public bool MovePrev()
		{
			// Walking backward starts from ResetToEnd; from Count, the first call lands on the
			// last item, so 3 items give 2, 1, 0 and then false.
			index--;
			return index >= 0;
		}

		/// <summary>
		/// Moves the pointer to the end of the Array.
		/// </summary>
		public void ResetToEnd()
		{
			index = arrayList.Count;
		}

		/// <summary>
		/// Checks if the Enumerator contains the object
		/// </summary>
		public bool Contains(object obj)
		{
			return arrayList.Contains(obj);
		}

		/// <summary>
		/// Serilizes the Enumerator
		/// </summary>
		/// <returns>returns the string with a Xml of the Enumerator</returns>
		public string Serialize()
		{
			SerializeEnumerator se = new SerializeEnumerator();
			se.arrayList = arrayList;
			// The position is saved with the list, so a rebuilt Enumerator resumes where this one
			// stopped instead of at -1.
			se.index = index;
			XmlTextWriter tw = null;
			StringBuilder sb = new StringBuilder();
			System.IO.StringWriter sw = new StringWriter(sb);

			tw = new XmlTextWriter(sw);
			XmlSerializer ser = new XmlSerializer(typeof(SerializeEnumerator));
			ser.Serialize(tw, se);

			sw.Close();
			tw.Close();						

			return sb.ToString();
		}

		/// <summary>
		/// DeSerializes the XML to a Enumeration
		/// </summary>
		/// <param name="SerXml">Serilized XML to get the Enumeration</param>
		internal void DeSerialize(string SerXml)
		{			
			NameTable nt = new NameTable(); 
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt); 
			XmlParserContext ctx = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
			// Reads the text as an XML fragment, so the input does not need an XML declaration.
			XmlTextReader tr=new XmlTextReader(SerXml,XmlNodeType.Element, ctx);
			// DTDs are refused and no resolver is set, so the input cannot pull in outside
			// entities or files.
			tr.DtdProcessing = DtdProcessing.Prohibit;
			tr.XmlResolver = null;
			XmlSerializer ser = new XmlSerializer(typeof(SerializeEnumerator));
			// The as cast gives null for an unexpected type, and the next line would then throw
			// NullReferenceException.
			SerializeEnumerator se=ser.Deserialize(tr) as SerializeEnumerator;
			arrayList = se.arrayList;
			index = se.index;
		}

		/// <summary>
		/// Gets the arraylist in the Enumerator
		/// </summary>
		/// <returns>Returns an ArrayList collection</returns>
		public ArrayList GetArrayList()
		{
			return arrayList;
		}

		/// <summary>
		/// A helper class for seriliztion
		/// </summary>
		public class SerializeEnumerator
		{
			public ArrayList arrayList;
			public int index;

			public SerializeEnumerator()
			{
			}
		}
	}
}
