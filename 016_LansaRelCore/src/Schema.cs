namespace LansaRel.Core
{
	using System;
	using System.Collections;
	using System.Data.OleDb;
	using System.Globalization;
	using System.Xml;
	using static LansaRel.Core.RC;

	/// <summary>
	/// This class provides access to the schema definitions on a LansaRel
	/// peer. A schema defines a set of properties, and its type is either
	/// <b>Document</b> or <b>Business</b>.
	/// </summary>
	public class Schema
	{
		/// <summary>
		/// A single property definition, copied out of the schema's property table; changing an
		/// instance does not change the schema until it is passed to AddProp or EditProp.
		/// </summary>
		public class PropSpec
		{
            public string ID
            {
                get
                {
                    return id;
                }
            }
            /// <summary>
            /// Property Constructor
            /// </summary>
            public PropSpec()
            {
            }
            /// <summary>
            /// Builds the instance from XML produced by Serialize.
            /// </summary>
            public PropSpec(string SerXml)
            {
                DeSerialize(SerXml);
            }
			/// <summary>
			/// Serialize class PropSpec.
			/// </summary>
			public string Serialize()
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				System.IO.StringWriter sw = new System.IO.StringWriter(sb);
				XmlTextWriter xwriter = new XmlTextWriter(sw);
				
				// Serialize data
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer( typeof( Schema.PropSpec ));
				// The serializer writes only public fields and properties, so the internal id
				// field is not written, and ID has no setter; an ID does not survive a
				// Serialize/DeSerialize round trip.
				xs.Serialize( xwriter, this );
                sw.Close();
                // The writer is closed after the StringWriter it wraps; the text is already in sb,
                // so the returned string is not affected.
                xwriter.Close();
				return sb.ToString();
			}

			/// <summary>
			/// DeSerialize class PropSpec.
			/// </summary>
			internal void DeSerialize( string SerXml)
			{
                NameTable nt = new NameTable();
                XmlNamespaceManager nsManager = new XmlNamespaceManager(nt);
                XmlParserContext context = new XmlParserContext(null, nsManager, null, XmlSpace.None);
                
                // Parsing as an XmlNodeType.Element fragment lets the input be a bare element
                // without an XML declaration.
                XmlTextReader reader = new XmlTextReader(SerXml, XmlNodeType.Element, context);
				// Deserialize data
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer( typeof( Schema.PropSpec ));
		        // The result is cast with "as", so XML whose root is not a PropSpec gives null and
		        // the next line throws NullReferenceException.
		        PropSpec en = xs.Deserialize( reader) as Schema.PropSpec;
                // Fields are copied one by one.
                this.Comment = en.Comment;
                this.Source = en.Source;
                this.id = en.ID;
                this.IsReadonly = en.IsReadonly;
                this.IsMandatory = en.IsMandatory;
                this.IsAuto = en.IsAuto;
                this.Label = en.Label;
                this.Type = en.Type;
                this.ViewByOrder = en.ViewByOrder;
                this.DisplayOrder = en.DisplayOrder;
                this.AsColumnInView = en.AsColumnInView;
			}
			internal string id;

            /// <summary>
            /// Gets or sets a value indicating the display name of the property.
            /// </summary>
            public string Label;

            /// <summary>
            /// Gets or sets a value indicating any comments about the property.
            /// </summary>
            public string Comment;

            /// <summary>
			/// Gets or sets the value indicating the type of data a property will hold.
			/// </summary>
			public eSchemaPropSpecType Type;

            /// <summary>
            /// Gets or sets the data source type of the property 
            /// </summary>
            public eSchemaPropSpecSource Source;

            /// <summary>
            /// Gets or sets a value indicating whether the property i read-only or not.
            /// </summary>
            public bool IsReadonly;

            /// <summary>
            /// Gets or sets a value indicating whether the property is mandatory or not.
            /// </summary>
            public bool IsMandatory;

            /// <summary>
            /// Gets or sets a value indicating whether the property is automatic number or not.
            /// </summary>
            public bool IsAuto;

			/// <summary>
			/// Gets or sets the position of property in <b>View By</b> list.
			/// </summary>
			/// <remarks>
			/// A value of -1 indicates that property cannot be viewed in this way.
			/// </remarks>
			public Int32 ViewByOrder;

            /// <summary>
            /// Gets or sets a value indicating the display position of property in LansaRel Editor.
            /// </summary>
            public Int32 DisplayOrder;

            /// <summary>
            /// Gets or sets a value indicating whether the property is visible as a column in LansaRel view. 
            /// </summary>
            public bool AsColumnInView;

            /// <summary>
            /// Checks a value for this property and returns it in stored form. Null becomes empty
            /// and other input is trimmed; empty passes for any type, including mandatory ones. On
            /// a bad value it throws an exception whose message names the expected kind of value.
            /// </summary>
            public string ValidateValue(string value)
            {
                string temp_Label;
                if (value == null)
                {
                    value = "";
                }
                else
                {
                    value = value.Trim();
                }

                // A read-only property rejects every value, even an empty one, so callers must not
                // validate values for read-only properties.
                if (this.IsReadonly)
                {
                    throw new Exception(string.Format(Messages.PropertyIsReadOnly, this.Label));
                }

                if (value != "")
                {
                    temp_Label = "";
                    try
                    {
                        // An autonumber property is always checked as a long, whatever its Type.
                        if (this.IsAuto)
                        {
                            temp_Label = Messages.PropertyIsNumber;
                            long p = long.Parse(value);
                            value = p.ToString();
                        }
                        else
                        {
                            switch (this.Type)
                            {
                                case eSchemaPropSpecType.DateTime:
                                    {
                                        temp_Label = Messages.PropertyIsDateTime;
                                        // A DateTime is stored as a Windows file time in a long. A
                                        // value that already parses as a long is kept as is;
                                        // otherwise it is parsed as a date under the current
                                        // culture and converted, so the string "0" is kept as file
                                        // time 0.
                                        try
                                        {
                                            long p = long.Parse(value);
                                            value = p.ToString();
                                        }
                                        catch
                                        {
                                            DateTime dt = DateTime.Parse(value);
                                            long lvalue = dt.ToFileTime();
                                            value = lvalue.ToString();
                                        }
                                        break;
                                    }

                                case eSchemaPropSpecType.Number:
                                    {
                                        temp_Label = Messages.PropertyIsNumber;
                                        // Round-tripping through long normalizes form, so " 007"
                                        // becomes "7"; values outside the long range throw.
                                        value = long.Parse(value).ToString();
                                        break;
                                    }
                                case eSchemaPropSpecType.TrueFalse:
                                    {
                                        temp_Label = Messages.PropertyIsTrueFalse;
                                        // bool.Parse accepts only "true" or "false" in any case
                                        // and gives back "True" or "False".
                                        value = bool.Parse(value).ToString();
                                        break;
                                    }
                                case eSchemaPropSpecType.YesNo:
                                    {
                                        temp_Label = Messages.PropertyIsYesNo;
                                        // Case-insensitive; only "yes" and "no" are accepted and
                                        // stored as "Yes" or "No". The empty throw reaches the
                                        // catch below, which replaces it with the type message.
                                        switch (value.ToLower().Trim())
                                        {
                                            case "yes":
                                                value = "Yes";
                                                break;
                                            case "no":
                                                value = "No";
                                                break;
                                            default:
                                                throw new Exception();//it is just for pass to other catch!
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    catch
                    {
                        // Every parse failure, including overflow and bad formats, is reported
                        // with the same message and the original exception is dropped. Types
                        // without a case, such as plain text, pass unchanged.
                        throw new Exception(temp_Label);
                    }
                }
                return value;
            }

		}

        protected Peer peer;

        private ArrayList removedProperties;

        private string schemaXml;

        private SchemaXmlReader _sc_reader;

        /// <summary>
        /// Collects IDs of properties removed or no longer autonumber, so CommonSchema.Remove can
        /// delete their common-property links. It is never null when read.
        /// </summary>
        internal ArrayList RemovedProperties
        {
            get
            {
                if (this.removedProperties == null)
                {
                    this.removedProperties = new ArrayList();
                }
                return this.removedProperties;
            }
            set
            {
                this.removedProperties = value;
            }
        }

		/// <summary>
		/// The schema XML is parsed only on first access. If parsing fails, DeSerialize swallows the
		/// error and this returns null, so callers then fail with NullReferenceException.
		/// </summary>
		private SchemaXmlReader sc_reader
		{
			get
			{
                if (this._sc_reader == null)
                {
                    this.DeSerialize(schemaXml);
                }
                return _sc_reader;
			}
		}

        /// <summary>
        /// Despite the name, this is true only for an empty string; null returns false.
        /// </summary>
        private bool IsNull(string s)
        {
            return s != null && s.Equals(string.Empty);
        }

		private void CheckPrivilege()
		{
			if(this.peer!=null)
			{
				this.peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
			}
		}

		/// <summary>
		/// Rejects a label already used, compared without case, by another property. The property
		/// with the same ID is skipped, so an edit may keep its own label.
		/// </summary>
		private void CheckExistence( PropSpec prop )
		{
			foreach( string sc_prop in this.sc_reader.Properties.Keys )
			{
				if ( String.Compare(prop.id,sc_prop,true) != 0 )
				{
					if ( String.Compare(((Property_Elem)this.sc_reader.Properties[sc_prop]).Label,prop.Label,true) == 0 )
					{
						throw new Exception( Messages.PropertyExist );
					}
				}
			}
		}

		//Make Valid propID from Label and check if any propID existed, add suffix
		private string MakeValidPropID(string label)
		{
			// The ID keeps only letters and decimal digits from the label, so "Due Date!" gives
			// "DueDate".
			string IDbuff="";
			
			//Remove any invalid chars
			foreach (Char c1 in label)
			{
					UnicodeCategory cat = Char.GetUnicodeCategory(c1);
					switch (cat)
					{
						case UnicodeCategory.UppercaseLetter:
						case UnicodeCategory.LowercaseLetter:
						case UnicodeCategory.DecimalDigitNumber:
						{
							IDbuff =IDbuff + c1;
							break;
						}
					}
			}
			
			//Check if any indentical PropID existed, Add sufix
			int i=0;
			
			try
			{
				// GetProp returns a PropSpec with a null ID when the key is absent, so a non-null
				// ID means the bare ID is taken and numbering starts at 1.
				if (GetProp(IDbuff).ID !=null)
					i++;
			}
			catch{}

				//Prevent null propID
				if (IDbuff == "")
					IDbuff = "Prop";
			try
			{
				// Counts up until a free ID is found: if "DueDate" and "DueDate1" exist, the
				// result is "DueDate2".
				while (GetProp(IDbuff + i).ID !=null)
				{
					i++;
				}
			}
			catch{}

			// An ID built only from the fallback always gets a number, so the first such ID is
			// "Prop0".
			if (IDbuff == "Prop" || i >0)
				IDbuff =IDbuff + i;
			return (IDbuff);
		}
		
        /// <summary>
        /// Values are kept in XML, so the three markup characters are rejected. Null passes.
        /// </summary>
        public static void ValidateValue(string value)
        {
            if (value != null)
            {
                // Only the raw characters are checked; entity text such as "&amp;" is rejected as
                // well, because it contains '&'.
                if (value.IndexOfAny("<>&".ToCharArray()) != -1)
                {
                    throw new Exception(string.Format(Messages.InvalidXMLValue, "<>&"));
                }
            }
        }

        public static void ValidateUrnValue(string value)
        {
            if (value != null)
            {
                //Protocol Identifier example: mailto, http, ftp ...
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[A-Za-z]+:/(/(\w|[\(\)+,-.:=@;\$!\*'])*)+#$");
                //Absolute URI(with an authority or hier-part)  
                //URI = scheme ":" hier-part [ "?" query ] [ "#" fragment ] 
                //Opaque URI (without an authority)  
                //URI = scheme 
                //scheme = ALPHA *( ALPHA / DIGIT / "+" / "-" / "." )
                //query = *( pchar / "/" / "?" )
                //pchar         = unreserved / escaped / ":" / "@" / "&" / "=" / "+" / "$" / "," 
                //fragment      = *( pchar / "/" / "?" ) 
                //hier-part  = ( "/" "/" 1*( unreserved / escaped / extra ) ) 
                //Delimiters <>, double-quote ("), Unwise are other punctuation, which includes "{", "}", "|", "\", "^", "]", and "`".
                if (!re.IsMatch(value))
                {
                    // When the value does not match, a message naming the bad characters is given
                    // if any appear; otherwise a general format message is given.
                    if(value.IndexOfAny("\\\"<>&[]^`{|}~".ToCharArray()) != -1)
                    {
                        throw new Exception(string.Format(Messages.InvalidXMLValue, "\\\"<>&[]^`{|}~"));
                    }
                    throw new Exception(Messages.InvalidUrnFormat);
                }
            }
        }

		#region LansaRel API
        /// <summary>
        /// With a null peer, the privilege and uniqueness checks against other schemas are skipped.
        /// </summary>
        internal Schema(Peer peer, string serXml)
        {
            this.peer = peer;
            this.schemaXml = serXml;
        }

        /// <summary>
        /// This form has no peer, so privilege checks are skipped and JoinProperties cannot be
        /// used.
        /// </summary>
        public Schema(string SerXml)
        {
            this.schemaXml = SerXml;
        }

		/// <summary>
		/// This method allows access to the property definitions defined by a schema.
		/// </summary>
		/// <returns>An enumeration object that can be used to enumerate property definitions.</returns>
		public Enumerator EnumProps()
		{
			// The keys are copied, so the enumerator is not affected by later property changes.
			ArrayList ItemList = new ArrayList(sc_reader.Properties.Keys);
			Enumerator result = new Enumerator(ItemList);

			return result;
		}

		/// <summary>
		/// This method allows access to a specific property by PropID.
		/// </summary>
		/// <param name="ID">The ID of the propert to view.</param>
		/// <returns>A SchemaPropSpec.</returns>
		public PropSpec GetProp(string ID)
		{
			// An unknown ID does not throw; it returns a PropSpec with a null ID, which callers
			// such as MakeValidPropID rely on.
			PropSpec prop1 = new PropSpec();
			Property_Elem prop2 = sc_reader.Properties[ID] as Property_Elem;
			if(prop2!=null)
			{
				prop1.id = ID;
				prop1.Label = prop2.Label;
				prop1.Comment = prop2.Comment;
				prop1.Type = prop2.Type;
                prop1.Source = prop2.Source;
				prop1.IsReadonly = prop2.IsReadonly;
                prop1.IsMandatory = prop2.IsMandatory;
                prop1.IsAuto = prop2.IsAuto;
                prop1.ViewByOrder = prop2.ViewByOrder;
                prop1.DisplayOrder = prop2.DisplayOrder;
                prop1.AsColumnInView = prop2.AsColumnInView;
            }
			return prop1;
		}

		/// <summary>
		/// This method can be used to edit an existing property.
		/// </summary>
		/// <param name="OldID">The old ID of the property to edit.</param>
		/// <param name="prop">A SchemaPropSpec that represents the property to add.</param>
		public void EditProp(string OldID, PropSpec prop)
		{
			// Validate the input values
			ValidateValue(prop.Label);
			// Validation runs before the privilege check, so invalid input is reported even to
			// users without the privilege.
			CheckExistence(prop);

			// A property can stop being autonumber but cannot become one. The old ID is queued so
			// its common link is removed when the schema is saved.
			if (this.GetProp(OldID).IsAuto != prop.IsAuto)
			{
				if (prop.IsAuto)
				{
					// cannot convert the property to autonumber!
					// You must create a new one.
					throw new LansaRelException(Messages.CannotChangePropertyToAutonumber, null);
				}
				else
				{
					if (this.GetProp(OldID).IsAuto)
					{
						// registers the removed autonumber property to delete it's assigned common in repository 
						this.RemovedProperties.Add(OldID);
					}				
				}
			}

            // DateTime properties never appear in the View By list; autonumber Number properties
            // are always read-only.
            if (prop.Type == eSchemaPropSpecType.DateTime)
            {
                prop.ViewByOrder = -1;
            }

			if (prop.IsAuto && prop.Type == eSchemaPropSpecType.Number)
			{
				prop.IsReadonly = true;
			}

			this.CheckPrivilege();
			// The new entry is keyed by e.ID, which comes from prop. If the ID changes, the entry
			// moves to the new key, and Add throws if that key is already taken.
			Property_Elem e = new Property_Elem(prop);
			if (OldID != e.ID)
			{
				this.sc_reader.Properties.Add(e.ID, e);
				this.sc_reader.Properties.Remove(OldID);
			}
			else
			{
				this.sc_reader.Properties[OldID] = e;
			}
		}

		/// <summary>
		/// This method removes a property from a schema with the specified ID.
		/// </summary>
		/// <param name="ID">The ID of the property to remove.</param>
		public void RemoveProp(string ID)
		{
			CheckPrivilege();
			sc_reader.Properties.Remove(ID);
			// The ID is recorded even if it did not exist, so the link cleanup runs for it anyway.
			RemovedProperties.Add(ID);
		}

		/// <summary>
		/// This method adds a property to a schema.
		/// </summary>
		/// <param name="prop">A SchemaPropSpec that represents the 
		/// property to add.</param>
        /// <returns>Returns the ID of created property.</returns>
		public string AddProp(PropSpec prop)
		{
			// Validate the input values
			ValidateValue(prop.Label);
			CheckExistence(prop);
			if(prop.Type == eSchemaPropSpecType.DateTime)
			{
				prop.ViewByOrder = -1;
			}
			if (prop.IsAuto && prop.Type == eSchemaPropSpecType.Number)
			{
				prop.IsReadonly = true;
			}

			//Make Valid PropID from Label
			prop.id = MakeValidPropID(prop.Label);

			CheckPrivilege();
			Property_Elem pe = new Property_Elem(prop);
			sc_reader.Properties.Add(pe.ID,pe);
            return prop.id;
		}

		/// <summary>
		/// Serialized a schema object in XML format.
		/// </summary>
		public string GetSchemaXml()
		{
			// Once parsed, the XML is rebuilt from the reader so edits are included; otherwise the
			// original text is returned unchanged.
			if (_sc_reader != null)
			{
				return _sc_reader.GetXml();
			}
			return schemaXml;
		}

        public void JoinProperties(string fromPropID, string toPropID, bool deleteFrom)
        {
            // Needs a peer and acts on this schema's own properties only; it throws if the schema
            // was built without one.
            peer.Schemas.JoinProperties(this.ID, fromPropID, this.ID, toPropID, deleteFrom);
        }

		/// <summary>
		/// Gets or sets schema id.
		/// </summary>
		public string ID
		{
			get { return sc_reader.ID; }
			set { sc_reader.ID = value; }
		}
		/// <summary>
		/// Gets or sets type ID.
		/// </summary>
		public eSchemaType Type
		{
			get { return sc_reader.Type; }
			set
			{
				CheckPrivilege();
                sc_reader.Type = value;
			}
		}
		/// <summary>
		/// Gets or sets the 'name' of a schema.
		/// </summary>
		public string Label
		{
			get { return sc_reader.Label; }
			set
			{
				CheckPrivilege();
                ValidateValue(value);
                if (this.peer != null)
                {
                    this.peer.Schemas.CheckExistence(this.ID, value, null);
                }
				// The label is stored trimmed, but the uniqueness check above uses the untrimmed
				// value. A null value throws here after passing validation.
				sc_reader.Label = value.Trim();
			}
		}
		/// <summary>
		/// Gets or sets Urn value of a Schema.
		/// </summary>
		public string Urn
		{
			get { return sc_reader.Urn; }
			set
			{
    			CheckPrivilege();
                ValidateUrnValue(value);
                if (this.peer != null)
                {
                    this.peer.Schemas.CheckExistence(this.ID, null, value);
                }
				sc_reader.Urn = value;
			}
		}
		/// <summary>
		/// Gets or sets the 'comment' of a schema.
		/// </summary>
		public string Description
		{
			get { return sc_reader.Description; }
			set
			{
				CheckPrivilege();
                ValidateValue(value);
				sc_reader.Description = value;
			}
		}

		

		/// <summary>
		/// Gets or sets the position of schema in 'View By' list.
		/// </summary>
		public int ViewByOrder
		{
            get
            {
                return sc_reader.ViewByOrder;
            }
			set
			{
				CheckPrivilege();
				sc_reader.ViewByOrder = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating the index of displaying a schema in the LansaRel Editor.
        /// </summary>
        public int DisplayOrder
        {
            get
            {
                return sc_reader.DisplayOrder;
            }
            set
            {
                CheckPrivilege();
                sc_reader.DisplayOrder = value;
            }
        }
        /// <summary>
        /// Gets or sets the enable filed for schema.
        /// </summary>
        public bool Enable
        {
            get
            {
                return sc_reader.Enable;
            }
            set
            {
                CheckPrivilege();
                sc_reader.Enable = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating weather or not to display full name of files in LansaRel view.
        /// </summary>
        public bool FullDisplayName
        {
            get
            {
                return sc_reader.FullDisplayName;
            }
            set
            {
                CheckPrivilege();
                sc_reader.FullDisplayName = value;
            }
        }

        /// <summary>
		/// Serialized a schema object in XML format.
		/// </summary>
		public string Serialize()
		{
			return this.GetSchemaXml();
		}

        /// <summary>
		/// DeSerialize a schema object in XML format.
		/// </summary>
        internal void DeSerialize(string SerXml)
        {
            // Any parse error is swallowed and _sc_reader may be left null or partly read.
            try
            {
                NameTable nt = new NameTable();
                XmlNamespaceManager nsManager = new XmlNamespaceManager(nt);
                XmlParserContext context = new XmlParserContext(null, nsManager, null, XmlSpace.None);
                XmlTextReader reader = new XmlTextReader(SerXml, XmlNodeType.Element, context);
                this._sc_reader = new SchemaXmlReader(reader, "");
                _sc_reader.Read();
                System.Collections.IEnumerator en = this._sc_reader.Properties.Keys.GetEnumerator();

                // Changing the table during enumeration invalidates the enumerator, so it is
                // restarted after each fix. Fixed entries have a non-empty ID and label, so the
                // loop ends.
                while (en.MoveNext())
                {
                    string key = en.Current as string;
                    Property_Elem pe = this._sc_reader.Properties[key] as Property_Elem;
                    // An entry with an empty ID is dropped if its label is also empty; otherwise
                    // it gets a new ID made from the label.
                    if (IsNull(pe.ID))
                    {
                        if (IsNull(pe.Label))
                        {
                            this._sc_reader.Properties.Remove(key);
                        }
                        else
                        {
                            string newKey = MakeValidPropID(pe.Label);
                            pe.ID = newKey;
                            this._sc_reader.Properties.Remove(key);
                            this._sc_reader.Properties.Add(newKey, pe); 
                        }
                        en = this._sc_reader.Properties.Keys.GetEnumerator();
                    }
                    else if (IsNull(pe.Label))
                    {
                        // An empty label gets the ID as its label.
                        pe.Label = pe.ID;
                        this._sc_reader.Properties[pe.ID] = pe;
                        en = this._sc_reader.Properties.Keys.GetEnumerator();
                    }
                }
            }
            catch { }
        }
		#endregion
	}
}
