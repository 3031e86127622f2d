/*
 * Keeps an in-memory cache of schema definitions keyed by ID. The cache is filled from the
 * RDF_Schema table (ID plus XML body) or from serialized strings. Add, Update, Remove and
 * JoinProperties keep the database row, the cache, the automatic properties, the "Common" schema,
 * event notifications and the activity log in step. When the peer is remote, add, update and fetch
 * go through the web service instead, and the returned XML is cached. Property_Elem and
 * SchemaObject hold each property field as a named XML tag with prefix, namespace, text and
 * integer value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Data;

namespace LansaRel.Core
{
	/// <summary>
	/// Lower-case names for schema XML elements and attributes, collected as constants.
	/// </summary>
	public class SchemaSyntax
	{
		public const string RDF		= "rdf";
		public const string ID		= "id";	
		public const string Type	= "type";
		public const string Description		= "description";
		public const string Urn		= "urn";
		public const string Label	= "label";
		public const string Property = "property";
		public const string ReadonlyFlag	=  "readonlyflag";
		public const string MandatoryFlag	=  "mandatoryflag";
		public const string AutoFlag		=  "autoflag";
		public const string AsColumnInView	=  "ascolumninview";
		public const string ViewByOrder		=  "viewbyorder";
		public const string DisplayOrder	=  "displayorder";
		public const string Enable			=  "enable";
		public const string FullDisplayName	=  "fulldisplayname";
		public const string Comment			=  "comment";
		public const string Source			=  "source";
	}

	public class Schemas 
	{
		/// <summary>
		/// Maps schema ID to Schema, or to CommonSchema for the "Common" entry. Hashtable keys
		/// compare case-sensitively by default, so Contains and Get need an exact ID, while
		/// CheckExistence and GetByUrn compare case-insensitively.
		/// </summary>
		Hashtable		schemas = new Hashtable();
		Peer			peer;
		AutoProperty	autoProperties;
		/// <summary>
		/// Created on first use, so the AutoProperty helper is built only when an add, update or
		/// remove needs it.
		/// </summary>
		internal AutoProperty AutoProperties
		{
			get
			{
				if (autoProperties == null)
				{
					autoProperties = new AutoProperty(peer);
				}
				return autoProperties;
			}
		}

		/// <summary>
		/// Returns null when no entry is cached under exactly "Common".
		/// </summary>
		public CommonSchema Common
		{
			get
			{
				return (CommonSchema)schemas["Common"];
			}
		}
		/// <summary>
		/// Throws if any other cached schema already uses the given label or URN. "Other" means its
		/// key differs from id, ignoring case; a null id differs from every key, so all schemas are
		/// checked. Comparison ignores case and trims the argument. A null label or URN skips that
		/// test. Example: a cached "Invoices" schema with label "Bills" and a call with label "
		/// bills " and id null throws SchemaExistLabel.
		/// </summary>
		public void CheckExistence(string id, string label, string urn)
		{
			Schema schema;
			foreach (string key in this.schemas.Keys)
			{
				schema = (Schema)this.schemas[key];
				if (string.Compare(key, id, true) != 0)
				{
					if (label != null && string.Compare(schema.Label, label.Trim(), true) == 0)
					{
						throw new Exception(RC.Messages.SchemaExist + RC.Messages.SchemaExistLabel);
					}
					if (urn != null && string.Compare(schema.Urn, urn.Trim(), true) == 0)
					{
						throw new Exception(RC.Messages.SchemaExist + RC.Messages.SchemaExistUrn);
					}
				}
			}
		}
		/// <summary>
		/// Loads every schema row from the database.
		/// </summary>
		public Schemas( Peer peer )
		{
			this.peer = peer;
			this.Initialize(null);
		}

		/// <summary>
		/// Builds the cache from serialized schema strings without touching the database.
		/// </summary>
		public Schemas( Peer peer, ArrayList serSchemas )
		{
			this.peer = peer;
			this.DeSerialize(serSchemas.ToArray());
		}

		/// <summary>
		/// A null or empty id reloads every row and clears the cache first. Any other id loads only
		/// that row and replaces or adds just that entry, leaving the rest cached. Single quotes in
		/// id are doubled inside the SQL literal.
		/// </summary>
		private void Initialize( string id )
		{
			DBCommand c = new DBCommand(peer.Config.OleDBConnectionString);
			
			string sql = "SELECT ID ,Body" + " FROM RDF_Schema";
			
			if ( id != null && id != "" )
				sql += " Where ID = '" + id.Replace("'", "''") + "'";
			else
			{
				this.schemas.Clear();
			}
			
			DataRow[] rows;
			c.ExecQuery(sql, out rows);

			// A row that fails to parse aborts the loop with InvalidSchema; entries parsed before
			// it stay in the cache.
			try
			{
				for ( int i = 0; i < rows.Length; i++ )
				{
					string  sid		 = rows[i][0].ToString().Trim();
					string	sBody	 = rows[i][1].ToString().Trim();

					if(sid == "Common")
						this.schemas[sid] = new CommonSchema(peer, sBody);
					else
						this.schemas[sid] = new Schema(peer,sBody);
				}
			}
			catch (Exception ex)
			{
				throw new LansaRelException ( RC.Messages.InvalidSchema, ex );
			}
		}

		/// <summary>
		/// Steps run in this order: privilege check, ID assignment, label check, URN defaulting or
		/// check, description validation, database insert, cache add, automatic properties, event.
		/// Any failure is logged with its exception and rethrown; only a full pass logs success.
		/// </summary>
		public void Add(Schema schema)
		{

			if (peer.IsRemote)
			{
				this.Web_Add(schema);
				return;
			}
			try
			{
				this.peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
				// A missing ID, or one already cached, is replaced by one derived from the label.
				if (schema.ID == null || schema.ID.Trim() == "" || this.schemas.Contains(schema.ID))
				{
					schema.ID = this.MakeValidSchemaID(schema.Label);
				}
				if (schema.Label != null && !(schema.Label.Trim() == ""))
				{
					Schema.ValidateValue(schema.Label);
					this.CheckExistence(null, schema.Label, null);
				}
				else
				{
					// With no label, the label falls back to the ID.
					schema.Label = schema.ID;
				}
				if (schema.Urn == null || schema.Urn.Trim() == "")
				{
					// The default URN is built from the machine name and the ID and ends with "#".
					// Property URIs are formed by appending a property ID, as JoinProperties does
					// with Urn + propID.
					schema.Urn = string.Concat(new string[]
					{
						"http://",
						System.Environment.MachineName,
						"/",
						schema.ID,
						"#"
					});
				}
				else
				{
					Schema.ValidateUrnValue(schema.Urn);
					this.CheckExistence(null, null, schema.Urn);
				}
				Schema.ValidateValue(schema.Description);

				try
				{
					DBCommand c = new DBCommand(peer.Config.OleDBConnectionString);
					c.ExecProcedure("Insert_Schema", new object[]
					{
						schema.ID,
						schema.GetSchemaXml()
					});
					// Hashtable.Add throws on a duplicate key; step 133 already made the ID unique
					// within the cache.
					this.schemas.Add(schema.ID, schema);
					this.AutoProperties.Add(schema);
					this.peer.EventServer.OnSchemaAdded(schema.ID, null);
				}
				catch (Exception ex)
				{
					throw new LansaRelException(RC.Messages.SchemaFileCannotAdd, ex);
				}
			}
			catch (Exception ex2)
			{
				ActivityLog.Add(this.peer, eAction.SchemaAdd, schema.ID, schema.Label, null, null, ex2, new object[0]);
				// Bare throw keeps the original exception and stack trace for the caller.
				throw;
			}
			ActivityLog.Add(this.peer, eAction.SchemaAdd, schema.ID, schema.Label, null, null, eLogType.Success, new object[0]);
		}

        /// <summary>
        /// On a failed call, HandleWebException runs and the method calls itself again. It repeats
        /// until the call succeeds or HandleWebException throws.
        /// </summary>
        private void Web_Add(Schema schema)
        {
            try
            {
                this.peer.lansarelService.Schemas__Add(schema.Serialize());
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(peer, e);
                Web_Add(schema);
            }

            if (schema.ID == "Common")
                schemas[schema.ID] = new CommonSchema(this.peer, schema.GetSchemaXml());
            else
                this.schemas[schema.ID] = schema;
        }

		/// <summary>
		/// Keeps only upper- and lower-case letters and decimal digits, then appends a counter if
		/// needed. Example: "My Schema!" becomes "MySchema". If that is cached, num starts at 1 and
		/// the loop returns the first free "MySchema1", "MySchema2" and so on. A label with no kept
		/// characters, or the label "Schema" itself, becomes "Schema" plus the first free number
		/// starting at 0, e.g. "Schema0".
		/// </summary>
		internal string MakeValidSchemaID(string label)
		{
			string text = "";
			foreach (char ch in label)
			{
				UnicodeCategory category = char.GetUnicodeCategory(ch);
				if (category == UnicodeCategory.UppercaseLetter || category == UnicodeCategory.LowercaseLetter || category == UnicodeCategory.DecimalDigitNumber)
				{
					text += ch;
				}
			}
			int num = 0;
			if (this.schemas.Contains(text))
			{
				num++;
			}
			if (text == "")
			{
				text = "Schema";
			}
			while (this.schemas.Contains(text + num))
			{
				num++;
			}
			if (text == "Schema" || num > 0)
			{
				text += num;
			}
			return text;
		}

		/// <summary>
		/// Builds a schema with an empty ID, so Add derives the ID from the label. In remote mode
		/// the server builds the schema and its XML is returned instead.
		/// </summary>
		public Schema Add(eSchemaType type, string label, string description, string urn, int viewByOrdere, int displayOrdere)
		{
			if (this.peer.IsRemote)
			{
				return this.Web_Add(type, label, description, urn, viewByOrdere, displayOrdere);
			}
			Schema schema = new Schema("");
			schema.Type = type;
			schema.Label = label;
			schema.Urn = urn;
			schema.Description = description;
			schema.ViewByOrder = viewByOrdere;
			schema.DisplayOrder = displayOrdere;
			this.Add(schema);
			return schema;
		}

        /// <summary>
        /// The server returns the new schema's XML. A failed call is retried by recursion, and the
        /// retry's result is returned.
        /// </summary>
        private Schema Web_Add(eSchemaType type, string label, string description, string urn, int viewByOrdere, int displayOrdere)
        {
            string schema;
            try
            {

                schema = this.peer.lansarelService.Schemas_Add(type, label, description, urn, viewByOrdere, displayOrdere);
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(peer, e);
                return Web_Add(type, label, description, urn, viewByOrdere, displayOrdere);
            }

            // Parsed once as Schema to learn its ID; the "Common" schema is parsed again as
            // CommonSchema for the cache.
            Schema sclass = new Schema(this.peer, schema);
            if (sclass.ID == "Common")
                this.schemas[sclass.ID] = new CommonSchema(this.peer, schema);
            else
                this.schemas[sclass.ID] = sclass;

            return sclass;
        }

		/// <summary>
		/// Blanks the stored values of removed properties with one RDF update query. With
		/// removeAll, every current property counts as removed. Otherwise only listed properties no
		/// longer returned by EnumProps are blanked, so a removed then re-added property keeps its
		/// values. Example: RemovedProperties ["a","b"] with "b" still present gives "Update * Set
		/// ?A0 = '' Where  (?X, &lt;S:a&gt;, ?A0) Using S for &lt;urn&gt;". Variable numbers follow
		/// list positions, so gaps such as A0, A2 can occur.
		/// </summary>
		private void RemoveRDFPropValues(Schema schema, bool removeAll)
		{
			if (schema == null)
			{
				return;
			}
			if (removeAll)
			{
				schema.RemovedProperties = schema.EnumProps().GetArrayList();
			}
			if (schema.RemovedProperties != null)
			{
				string setClause = "";
				string whereClause = "";
				for (int i = 0; i < schema.RemovedProperties.Count; i++)
				{
					if (removeAll || !schema.EnumProps().Contains(schema.RemovedProperties[i]))
					{
						setClause += ", ?A" + i + " = ''";
						whereClause += ", (?X, <" + schema.ID + ":" + schema.RemovedProperties[i] + ">, ?A" + i + ")";
					}
				}
				if (setClause != "")
				{
					// Only the leading comma is trimmed; the leading space stays in the clause.
					setClause = setClause.TrimStart(new char[]
					{
						','
					});
					whereClause = whereClause.TrimStart(new char[]
					{
						','
					});
					string query = "Update * Set " + setClause + " Where " + whereClause + " Using " + schema.ID + " for <" + schema.Urn + ">";
					this.peer.RdfDB.ExecNonQuery(query);
				}
			}
		}
		/// <summary>
		/// Copies the values of one property into another text property, then either renames the
		/// source as a backup or deletes it. The source schema may not be None, System or "Common"
		/// typed. Two Application schemas may only be joined within the same schema.
		/// </summary>
		public void JoinProperties(string fromSchemaID, string fromPropID, string toSchemaID, string toPropID, bool deleteFrom)
		{
			this.peer.Actor.CheckPrivilege(ePrivilege.ManageGhostFolders);
			this.peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
			Schema fromSchema = this.Get(fromSchemaID);
			Schema toSchema = this.Get(toSchemaID);
			fromSchema.GetProp(fromPropID);
			Schema.PropSpec toProp = toSchema.GetProp(toPropID);
			if (toProp.IsReadonly)
			{
				throw new LansaRelException(string.Format(RC.Messages.PropertyIsReadOnly, toProp.Label), null);
			}
			if (toProp.Type != eSchemaPropSpecType.Text)
			{
				throw new LansaRelException(RC.Messages.PropertyIsNotText, null);
			}
			if (fromSchema.Type == eSchemaType.None || fromSchema.Type == eSchemaType.System || string.Compare(fromSchemaID, "Common", true) == 0)
			{
				throw new ArgumentException();
			}
			if (fromSchema.Type == eSchemaType.Application && toSchema.Type == eSchemaType.Application && fromSchema.ID != toSchema.ID)
			{
				throw new ArgumentException();
			}
			// An Application target is filled one document at a time. Only documents with a
			// non-empty source value are selected, and the source value is appended to the target
			// value with a comma. Example: target "x" and source "y" give "x,y"; an empty target
			// gives "y".
			if (toSchema.Type == eSchemaType.Application)
			{
				string str = " Where (?X, <{0}:{1}>, ?A0), (?X, <{2}:{3}>, ?A1)";
				str = string.Format(str, new object[]
				{
					fromSchema.ID,
					fromPropID,
					toSchema.ID,
					toPropID
				});
				// The Using clause names the source schema only when it differs from the target,
				// so a join within one schema lists it once.
				string scheme = string.Format(" Using {0} for <{1}> {2}", toSchema.ID, toSchema.Urn, (toSchema.ID == fromSchema.ID) ? "" : string.Format(" , {0} for <{1}>", fromSchema.ID, fromSchema.Urn));
				LansaRel.Rdf.RDF rdf = this.peer.RdfDB.ExecQuery("Select ?A0, ?A1 From * " + str + " And ?A0 <> ''" + scheme);
				foreach (int subject in rdf.Subjects)
				{
					string fromValue = rdf.GetObject(subject, fromSchema.Urn + fromPropID);
					if (fromValue != "")
					{
						string toValue = rdf.GetObject(subject, toSchema.Urn + toPropID);
						toValue = ((toValue == "") ? toValue : (toValue + ","));
						Document document = this.peer.Documents.Get(subject);
						document.SetPropertyValue(toSchema.ID, toPropID, toValue + fromValue);
						document.WriteMetadata();
					}
				}
			}
			else
			{
				// Other targets are merged in the RDF store on the full predicate URIs, with ","
				// as the separator.
				this.peer.RdfDB.JoinPredicates(fromSchema.Urn + fromPropID, toSchema.Urn + toPropID, ",");
			}
			Schema.PropSpec propSpec;
			// Runs after the copy. In local mode Update blanks the values of removed properties,
			// so deleting the source before copying would lose its data.
			if (!deleteFrom)
			{
				propSpec = fromSchema.GetProp(fromPropID);
				propSpec.Label = RC.Messages.BackupPropertyPrefix + propSpec.Label;
				fromSchema.EditProp(fromPropID, propSpec);
			}
			else
			{
				fromSchema.RemoveProp(fromPropID);
			}
			this.Update(fromSchema);
		}
		/// <summary>
		/// Drops the entry from the cache only; no database change, event or log entry.
		/// </summary>
		internal void RemoveFromCache(string id)
		{
			if (this.schemas.Contains(id))
			{
				this.schemas.Remove(id);
			}
		}

		/// <summary>
		/// An ID not cached exactly is logged and rejected before any privilege check or change.
		/// Otherwise it clears automatic properties, property values and the "Common" links,
		/// deletes the row, then updates the cache and raises the event.
		/// </summary>
		public void Remove(string id)
		{
			if (!this.schemas.Contains(id))
			{
				ActivityLog.Add(this.peer, eAction.SchemaRemove, id, id, null, null, new LansaRelException(RC.Messages.CannotFindSchema, null), new object[0]);
				throw new LansaRelException(RC.Messages.CannotFindSchema, null);
			}
			Schema schema = (Schema)this.schemas[id];
			try
			{
				this.peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
				this.AutoProperties.Remove(schema, true);
				this.RemoveRDFPropValues(schema, true);
				this.Common.Remove(schema, true);
				string sql = string.Format("DELETE FROM {0} WHERE ID = N'{1}'", "RDF_Schema", id.Replace("'", "''"));
				DBCommand c = new DBCommand(peer.Config.OleDBConnectionString);
				c.ExecQuery(sql);
				this.schemas.Remove(id);
				this.peer.EventServer.OnSchemaRemoved(id, null);
			}
			catch (Exception ex)
			{
				ActivityLog.Add(this.peer, eAction.SchemaRemove, schema.ID, schema.Label, null, null, ex, new object[0]);
				// A missing privilege reaches the caller unchanged; any other failure is wrapped
				// as CannotDeleteSchema.
				if (ex is LessPrivilegeException)
				{
					throw;
				}
				throw new LansaRelException(RC.Messages.CannotDeleteSchema, ex);
			}
			ActivityLog.Add(this.peer, eAction.SchemaRemove, schema.ID, schema.Label, null, null, eLogType.Success, new object[0]);
		}

		/// <summary>
		/// Values of properties removed since the last save are blanked before the XML is written.
		/// The RemovedProperties list is then cleared so a later update does not blank them again.
		/// </summary>
		public void Update(Schema schema)
		{
			if (this.peer.IsRemote)
			{
				this.Web_Update(schema);
				return;
			}
			try
			{
				this.peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
				if (!this.schemas.Contains(schema.ID))
				{
					throw new LansaRelException(RC.Messages.CannotFindSchema, null);
				}
				this.AutoProperties.Remove(schema, false);
				this.RemoveRDFPropValues(schema, false);
				this.Common.Remove(schema, false);
				if (schema.RemovedProperties != null)
				{
					schema.RemovedProperties.Clear();
				}
				DBCommand c = new DBCommand(peer.Config.OleDBConnectionString);
				string schemaXml = schema.GetSchemaXml();
				c.ExecProcedure("Update_Schema", new object[]
				{
					schema.ID,
					schemaXml
				});
				// The cache receives a new object parsed from the saved XML, not the caller's
				// instance. AutoProperties.Add still receives the caller's instance.
				if (schema.ID == "Common")
				{
					this.schemas[schema.ID] = new CommonSchema(this.peer, schemaXml);
				}
				else
				{
					this.schemas[schema.ID] = new Schema(this.peer, schemaXml);
				}
				this.AutoProperties.Add(schema);
				this.peer.EventServer.OnSchemaUpdated(schema.ID, null);
			}
			catch (Exception ex)
			{
				ActivityLog.Add(this.peer, eAction.SchemaUpdate, schema.ID, schema.Label, null, null, ex, new object[0]);
				if (ex is LessPrivilegeException)
				{
					throw;
				}
				throw new LansaRelException(RC.Messages.CannotUpdateSchema, ex);
			}
			ActivityLog.Add(this.peer, eAction.SchemaUpdate, schema.ID, schema.Label, null, null, eLogType.Success, new object[0]);
		}

        /// <summary>
        /// Sends the serialized schema, retrying after HandleWebException. The local cache is left
        /// unchanged here.
        /// </summary>
        public void Web_Update(Schema schema)
        {
            try
            {
                this.peer.lansarelService.Schemas_Update(schema.Serialize());
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(peer, e);
                Web_Update(schema);
            }

        }

		/// <summary>
		/// Linear scan ignoring case; returns the first match in hashtable order, or null when none
		/// matches.
		/// </summary>
		public Schema GetByUrn(string urn)
		{
			foreach (Schema schema in this.schemas.Values)
			{
				if (string.Compare(schema.Urn, urn, true) == 0)
				{
					return schema;
				}
			}
			return null;
		}
		/// <summary>
		/// Exact-key lookup; an unknown ID throws CannotFindSchema instead of returning null.
		/// </summary>
		public Schema Get(string id)
		{
			if (!this.schemas.Contains(id))
			{
				throw new LansaRelException(RC.Messages.CannotFindSchema, null);
			}
			return (Schema)this.schemas[id];
		}
		/// <summary>
		/// Reloads this one schema from the database or the server before returning it. If the
		/// reload finds nothing, Get throws.
		/// </summary>
		public Schema GetEx(string id)
		{
			if (this.peer.IsRemote)
			{
				this.Web_GetEx(id);
			}
			else
			{
				this.Initialize(id);
			}
			return this.Get(id);
		}
		/// <summary>
		/// Full reload: clears the cache and reads every row again.
		/// </summary>
		public void Refresh()
		{
			this.Initialize(null);
		}

        private void Web_GetEx(string id)
        {
            string schema;
            try
            {
                schema = this.peer.lansarelService.Schemas_GetEx(id);
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(peer, e);
                // Returns after the retry so the unassigned local value is never used.
                Web_GetEx(id);
                return;
            }

            // Cached under the requested id, not under the ID parsed from the returned XML.
            if (id == "Common")
                this.schemas[id] = new CommonSchema(this.peer, schema);
            else
                this.schemas[id] = new Schema(this.peer, schema);
        }

		/// <summary>
		/// Copies the current cache values into a new Enumerator in hashtable order.
		/// </summary>
		public Enumerator Enum()
		{
			Enumerator  envs = new Enumerator();

			foreach ( string id in this.schemas.Keys )
			{
				envs.Add(schemas[id]);
			}
			return envs;
		}

		/// <summary>
		/// Produces the string list that the (Peer, ArrayList) constructor reads back.
		/// </summary>
		public ArrayList Serialize()
		{
			ArrayList ser = new ArrayList();

			Enumerator ee = Enum();
			while ( ee.MoveNext() )
			{
				Schema schema = (Schema)ee.Current;

				ser.Add(schema.Serialize());
			}
			return ser;
		}

		/// <summary>
		/// Does not clear the cache first; entries with the same ID are overwritten. Each element
		/// must be a string, or the foreach cast throws.
		/// </summary>
		internal void DeSerialize(Array serializeSchema)
		{
			foreach ( string sc in serializeSchema )
			{
				Schema schema = new Schema(peer,sc);
				if(schema.ID == "Common")
					this.schemas[schema.ID] = new CommonSchema(this.peer,sc);
				else
					this.schemas[schema.ID] = schema;
			}
		}
	}



	/*----------------------------------------------------------------------
	 * Schema Object	
	 *----------------------------------------------------------------------*/

	class Property_Elem
	{
		/// <summary>
		/// Defaults: text type, client source, read-only, not mandatory or automatic, both orders
		/// -1, hidden as a view column.
		/// </summary>
		public Property_Elem( )
		{
			this.ID								= "";
			this.Label							= "";
			this.Comment						= "";
			this.Type							= eSchemaPropSpecType.Text;
			this.Source							= eSchemaPropSpecSource.Client;
			this.IsReadonly						= true;
			this.IsMandatory					= false;
			this.IsAuto							= false;
			this.ViewByOrder					= -1;
			this.DisplayOrder					= -1;
			this.AsColumnInView					= false;
		}
		
		/// <summary>
		/// Copies through the setters, so each field's tag object keeps the name and prefix set up
		/// by this instance's initializers and setters.
		/// </summary>
		public Property_Elem( Property_Elem el )
		{
			this.ID								= el.ID;
			this.Label							= el.Label;
			this.Comment						= el.Comment;
			this.Type							= el.Type;
			this.Source							= el.Source;
			this.IsReadonly						= el.IsReadonly;
			this.IsMandatory					= el.IsMandatory;
			this.IsAuto							= el.IsAuto;
			this.ViewByOrder					= el.ViewByOrder;
			this.DisplayOrder					= el.DisplayOrder;
			this.AsColumnInView					= el.AsColumnInView;
		}

		public Property_Elem( Schema.PropSpec spec )
		{
			this.ID								= spec.ID;
			this.Label							= spec.Label;
			this.Comment						= spec.Comment;
			this.Type							= spec.Type;
			this.Source							= spec.Source;
			this.IsReadonly						= spec.IsReadonly;
			this.IsMandatory					= spec.IsMandatory;
			this.IsAuto							= spec.IsAuto;
			this.ViewByOrder					= spec.ViewByOrder;
			this.DisplayOrder					= spec.DisplayOrder;
			this.AsColumnInView					= spec.AsColumnInView;
		}
		/// <summary>
		/// Besides the text, sets the tag's prefix to "rdf" and its namespace to the RDF syntax
		/// namespace.
		/// </summary>
		public string ID
		{
			set
			{
				ID_tag.Text							= value;
				ID_tag.Prefix						= "rdf";
				ID_tag.NamespaceURI					= "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
			}
			get
			{
				return ID_tag.Text;
			}
		}
		
		/// <summary>
		/// Besides the text, sets the tag's prefix to "rdfs" and its namespace to the RDF schema
		/// namespace.
		/// </summary>
		public string Label
		{
			set
			{
				Label_tag.Text						= value;
				Label_tag.Prefix					= "rdfs";
				Label_tag.NamespaceURI				= "http://www.w3.org/2000/01/rdf-schema#";
			}
			get
			{
				return Label_tag.Text;
			}
		}
		
		public string Comment
		{
			set
			{
				Comment_tag.Text					= value;
			}
			get
			{
				return Comment_tag.Text;
			}
		}
		
		/// <summary>
		/// Stored as the enum member name and parsed back through SchemaXmlReader.
		/// </summary>
		public eSchemaPropSpecType Type
		{
			set
			{
				Type_tag.Text						= value.ToString();
				Type_tag.Prefix						= "rdf";
				Type_tag.NamespaceURI				= "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
			}
			get
			{
				return SchemaXmlReader.ConvertToPropSpecType(Type_tag.Text);
			}
		}

		/// <summary>
		/// Order values live in iVal, not in Text.
		/// </summary>
		public int ViewByOrder
		{
			set
			{
				ViewByOrder_tag.iVal				= value;
			}

			get
			{
				return ViewByOrder_tag.iVal;
			}
		}

		public int DisplayOrder
		{
			set
			{
				DisplayOrder_tag.iVal				= value;
			}

			get
			{
				return DisplayOrder_tag.iVal;
			}
		}

		public eSchemaPropSpecSource Source
		{
			set
			{
				Source_tag.Text						= value.ToString();
			}
			get
			{
				return SchemaXmlReader.ConvertToPropSpecSource(this.Source_tag.Text);
			}
		}

		/// <summary>
		/// Flags are stored as "True" or "False" text. Convert.ToBoolean parses them back, turns a
		/// null text into false and throws on any other text.
		/// </summary>
		public bool IsReadonly
		{
			set
			{
				IsReadonly_tag.Text					= value.ToString();
			}

			get
			{
				return Convert.ToBoolean(IsReadonly_tag.Text);
			}
		}

		public bool IsMandatory
		{
			set
			{
				IsMandatory_tag.Text					= value.ToString();
			}

			get
			{
				return Convert.ToBoolean(IsMandatory_tag.Text);
			}
		}

		public bool IsAuto
		{
			set
			{
				IsAuto_tag.Text						= value.ToString();
			}

			get
			{
				return Convert.ToBoolean(IsAuto_tag.Text);
			}
		}

		public bool AsColumnInView
		{
			set
			{
				this.AsColumnInView_tag.Text		= value.ToString();
			}
			get
			{
				return Convert.ToBoolean(AsColumnInView_tag.Text);
			}
		}

		/// <summary>
		/// Each tag starts with the default prefix and namespace; the ID, Label and Type setters
		/// replace these.
		/// </summary>
		public SchemaObject	ID_tag					= new SchemaObject("ID");			
		public SchemaObject	Label_tag				= new SchemaObject("label");		
		public SchemaObject	Comment_tag				= new SchemaObject("Comment");		
		public SchemaObject	Type_tag				= new SchemaObject("type");		
		public SchemaObject	Source_tag				= new SchemaObject("Source");
		public SchemaObject	IsReadonly_tag			= new SchemaObject("IsReadonly");		
		public SchemaObject	IsMandatory_tag			= new SchemaObject("IsMandatory");	
		public SchemaObject	IsAuto_tag				= new SchemaObject("IsAuto");		
		public SchemaObject	ViewByOrder_tag			= new SchemaObject("ViewByOrder");
		public SchemaObject	DisplayOrder_tag		= new SchemaObject("DisplayOrder");
		public SchemaObject	AsColumnInView_tag		= new SchemaObject("AsColumnInView");
	}

	/// <summary>
	/// One XML element: local name, prefix, namespace, text, and an integer value that defaults to
	/// -1.
	/// </summary>
	public class SchemaObject
	{
		public const string		Default_Perfix = "fs";
		/// <summary>
		/// Shared by every instance made with the one-argument constructor. Changing Default_Uri
		/// affects only objects created afterwards.
		/// </summary>
		static string			_default_uri = "http://www.vendor.example/schemas/Documents#";

		public int				iVal = -1;
		public string			Name;
		public string			Prefix;
		public string			NamespaceURI;
		public string			Text;

		public SchemaObject( string tag_name, string perfix, string uri )
		{
			Prefix				= perfix;
			NamespaceURI		= uri;	
			Name				= tag_name;
		}

		public SchemaObject( string tag_name )
		{
			Prefix				= Default_Perfix;
			NamespaceURI		= Default_Uri;	
			Name				= tag_name;
		}

		public SchemaObject ( SchemaObject val )
		{
			Name				= val.Name;
			NamespaceURI		= val.NamespaceURI;
			Prefix				= val.Prefix;
			Text				= val.Text;
			iVal				= val.iVal;
		}

		public static string Default_Uri
		{
			set
			{
				_default_uri			= value;
			}
			get
			{
				return _default_uri;
			}
		}

		/// <summary>
		/// Takes name, namespace and prefix from the reader's current node and resets Text to
		/// empty; iVal is left as it was.
		/// </summary>
		public void Eval( XmlReader reader )
		{
			Name			= reader.LocalName;
			NamespaceURI	= reader.NamespaceURI;
			Prefix			= reader.Prefix;
			Text			= String.Empty;
		}

		/// <summary>
		/// Empties the strings only; iVal keeps its value.
		/// </summary>
		public void Clear()
		{
			Name			= String.Empty;
			NamespaceURI	= String.Empty;
			Prefix			= String.Empty;
			Text			= String.Empty;
		}
	}
}
