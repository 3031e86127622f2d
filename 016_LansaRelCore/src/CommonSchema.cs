/*
 * Keeps the links between common properties and the properties of other schemas, stored as rows of
 * the CommonProperty table, and answers lookups in both directions. Lookups by name
 * (GetAssigendProperties and the public FindAssignedCommon) read the table directly or, on a
 * remote peer, the web service, and fill two hashtables: one keyed by common property and one
 * keyed by "schemaID:propID". Lookups by RDF predicate ID (IsCommon, GetMappedPredicateIDs and the
 * internal FindAssignedCommon) fill two more hashtables. Add and the Remove overloads change the
 * table and then drop or clear the cached entries they affect, and Add and the public Remove also
 * raise a schema-updated event.
 */
namespace LansaRel.Core
{
	using System;
	using System.Collections;
	using System.Data.OleDb;

	public class CommonSchema:Schema
	{
        /// <summary>
        /// Maps a common property ID to the ArrayList of DictionaryEntry(schemaID, propID) pairs
        /// assigned to it; only SetCache writes it.
        /// </summary>
        private System.Collections.Hashtable CacheProperty = new System.Collections.Hashtable();
        /// <summary>
        /// Reverse index from the key "schemaID:propID" to the common property ID, filled together
        /// with CacheProperty by SetCache.
        /// </summary>
        private Hashtable CacheSchemaProperties = new Hashtable();

        /// <summary>
        /// Set once the public FindAssignedCommon has loaded the links of every common property;
        /// Refresh resets it.
        /// </summary>
        private bool IsCacheFilled = false;

        /// <summary>
        /// Maps a common predicate ID to a DictionaryEntry whose Key is the isMultiple flag and
        /// whose Value is the comma-separated ID list built by GetMappedPredicateIDs.
        /// </summary>
        private Hashtable CachePredicateID = new Hashtable();
        /// <summary>
        /// Maps a schema predicate ID to the ID of its common predicate; both predicate lookups
        /// write it and the internal FindAssignedCommon reads it.
        /// </summary>
        internal Hashtable CachePredicateIDToCommon = new Hashtable();

        internal CommonSchema(Peer peer, string xml)
            : base(peer, xml)
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, which string.Format writes as an empty string.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// A common predicate ID already expanded by GetMappedPredicateIDs answers at once;
        /// otherwise the predicate URI is looked up and tested against the Common namespace prefix.
        /// </summary>
        internal bool IsCommon(DBCommand dbCommand, int predicateID)
        {
            if (this.CachePredicateID.Contains(predicateID))
            {
                return true;
            }
            return (this.peer.RdfDB.FindPredicate(dbCommand, predicateID).StartsWith("http://www.lansarel.com/schemas/Common#"));
        }

        /// <summary>
        /// Determines if a schema property has a unique assigned common property.
        /// </summary>
        /// <param name="schemaID"></param>
        /// <param name="propID"></param>
        /// <remarks>
        /// This method returns the common property name only if the 
        /// schema property has assigned common property.
        /// </remarks>
        public string FindAssignedCommon(string schemaID, string propID)
        {
            
            // The first call loads the links of all common properties, which fills
            // CacheSchemaProperties through SetCache; later calls read only the cache, and a pair
            // with no assigned common gives null.
            if (!this.IsCacheFilled)
            {
                this.GetAssigendProperties(null);
                this.IsCacheFilled = true;
            }
            return this.CacheSchemaProperties[schemaID +':'+ propID] as string;
        }
        /// <summary>
        /// Maps a schema predicate ID to the name of its common property. A cache hit turns the
        /// stored common predicate ID back into its resource name; otherwise the predicate URI is
        /// split into its namespace, matched to SchemaUrn, and its resource name, matched to
        /// PropID.
        /// </summary>
        internal string FindAssignedCommon(DBCommand dbCommand, int predicateID)
        {
            if (CachePredicateIDToCommon.ContainsKey(predicateID))
            {
                return Rdf.Util.GetResourceName(this.peer.RdfDB.FindPredicate(dbCommand, Convert.ToInt32(CachePredicateIDToCommon[predicateID])));
            }
            string predicate = this.peer.RdfDB.FindPredicate(dbCommand, predicateID);
            string sql = string.Format("Select CommonID From {0} Where SchemaUrn = '{1}' And PropID  = '{2}'",
                "CommonProperty",
                SqlQuote(Rdf.Util.GetNamespace(predicate)),
                SqlQuote(Rdf.Util.GetResourceName(predicate)));
            System.Data.DataRow[] rows;
            dbCommand.ExecQuery(sql, out rows);
            // Only the first matching row is used; its CommonID is turned into a predicate ID in
            // the Common namespace and cached for the next call.
            if (rows.Length > 0)
            {
                this.CachePredicateIDToCommon[predicateID] = this.peer.RdfDB.FindPredicateID(dbCommand, "http://www.lansarel.com/schemas/Common#", rows[0][0].ToString());
                return rows[0][0].ToString();
            }
            return null;
        }

        /// <summary>
        /// Replaces any earlier list for the common property and indexes each pair in reverse; a
        /// pair already indexed under another common is moved to this one.
        /// </summary>
        private void SetCache(string commonPropID, System.Collections.ArrayList assigendProperties)
        {
            this.CacheProperty[commonPropID] = assigendProperties;
            foreach(DictionaryEntry de in assigendProperties)
            {
                this.CacheSchemaProperties[de.Key+":"+ de.Value] = commonPropID;
            }
        }

        /// <summary>
        /// Retrieves all schema properties assigned to a specified common property.
        /// </summary>
        /// <param name="commonPropID">The common property whos assigned properties to be retrieved.</param>
        /// <remarks>
        /// This method returns a list of SchemaPropPath items that includes only those schema property
        /// items that assigend to this common property.
        /// </remarks>
        public ArrayList GetAssigendProperties(string commonPropID)
        {
            // A null or empty ID means every common property. A remote peer fetches all groups in
            // one web call; a local peer recurses once per property of this schema and joins the
            // lists, caching each one along the way.
            if (commonPropID == null || commonPropID.Length == 0)
            {
                if (this.peer.IsRemote)
                {
                    return this.Web_GetAssigendProperties(null);
                }
                else
                {
                    ArrayList assigendProperties = new ArrayList();
                    foreach (string prop in this.EnumProps().GetArrayList())
                    {
                        assigendProperties.AddRange(GetAssigendProperties(prop));
                    }
                    return assigendProperties;
                }
            }
            else
            {
                // A cache hit returns the stored ArrayList instance itself, so a caller that
                // changes it changes the cache too.
                if (this.CacheProperty.Contains(commonPropID))
                {
                    return this.CacheProperty[commonPropID] as ArrayList;
                }
                else
                {
                    ArrayList assigendProperties;
                    if (this.peer.IsRemote)
                    {
                        //webservice
                        assigendProperties = this.Web_GetAssigendProperties(commonPropID);
                    }
                    else
                    {
                        assigendProperties = this.GetMappedProperties(commonPropID);
                    }
                    this.SetCache(commonPropID, assigendProperties);
                    return assigendProperties;
                }
            }
        }

        private ArrayList Web_GetAssigendProperties(string commonPropID)
        {
            System.Array sa;
            try
            {
                sa = this.peer.lansarelService.Schemas_Common_GetAssigendProperties(commonPropID);
            }
            catch (Exception e)
            {
                ExceptionWrapper.HandleWebException(this.peer, e);
                // After HandleWebException the same call is repeated, so this method returns only
                // once an attempt succeeds or HandleWebException throws.
                return Web_GetAssigendProperties(commonPropID);
            }
            ArrayList temp = null;

            if (commonPropID == null || commonPropID.Length == 0)
            {
                // For all properties, each string is a ';'-separated list of "key&value" pairs;
                // its first segment is used as the cache key. Segments without '&' are skipped.
                // The lists of all groups are returned together.
                ArrayList all = new ArrayList();
                foreach (string s in sa)
                {
                    temp = new ArrayList();
                    foreach (string s1 in s.Split(';'))
                    {
                        try
                        {
                            temp.Add(new System.Collections.DictionaryEntry(s1.Split('&')[0], s1.Split('&')[1]));
                        }
                        catch { }
                    }
                    try
                    {
                        this.SetCache(s.Split(';')[0], temp);
                    }
                    catch { }
                    all.AddRange(temp);
                }
                temp = all;

            }
            else
            {
                temp = new ArrayList();
                foreach (string s in sa)
                {
                    try
                    {
                        // For a single common property each string is one "key&value" pair, and
                        // strings without '&' are skipped; the caller, GetAssigendProperties,
                        // caches the result.
                        temp.Add(new System.Collections.DictionaryEntry(s.Split('&')[0], s.Split('&')[1]));
                    }
                    catch { }
                }
            }
            return temp;
        }

        /// <summary>
        /// Reads the assignments straight from the table through its own DBCommand, with no cache,
        /// as DictionaryEntry(SchemaID, PropID) items; an unknown common ID gives an empty list.
        /// </summary>
        public ArrayList GetMappedProperties(string commonPropID)
        {
            DBCommand dbCommand = new DBCommand(this.peer.Config.OleDBConnectionString);
            string sql = string.Format("Select SchemaID, PropID From {0} Where CommonID = '{1}'",
                "CommonProperty",
                SqlQuote(commonPropID));
            System.Data.DataRow[] dr;
            dbCommand.ExecQuery(sql, out dr);
            ArrayList propertiesID = new ArrayList();
            foreach (System.Data.DataRow drr in dr)
            {
                System.Collections.DictionaryEntry de = new System.Collections.DictionaryEntry(drr[0].ToString(), drr[1].ToString());
                
                propertiesID.Add(de);
            }
            return propertiesID;
        }


        internal string GetMappedPredicateIDs(DBCommand dbCommand, int commonPredicateID)
        {
            bool dump;
            return GetMappedPredicateIDs(dbCommand, commonPredicateID, out dump);
        }

        /// <summary>
        /// Returns the common predicate ID followed by the predicate ID of each schema property
        /// mapped to it. For example, common 7 mapped to predicates 12 and 15 gives "7, 12, 15",
        /// and with no mapping the result is just "7".
        /// </summary>
        internal string GetMappedPredicateIDs(DBCommand dbCommand, int commonPredicateID, out bool isMultiple)
        {
            isMultiple = false;
            if (this.CachePredicateID.Contains(commonPredicateID))
            {
                isMultiple = (bool)((System.Collections.DictionaryEntry)this.CachePredicateID[commonPredicateID]).Key;
                return Convert.ToString(((System.Collections.DictionaryEntry)this.CachePredicateID[commonPredicateID]).Value);
            }
            string predicate = this.peer.RdfDB.FindPredicate(dbCommand, commonPredicateID);
            // Only predicates in the Common namespace can be expanded; any other predicate ends in
            // a plain Exception.
            if (!predicate.StartsWith("http://www.lansarel.com/schemas/Common#") )
            {
                throw new Exception();
            }

            string sql = string.Format("Select SchemaUrn, PropID, Multiple From {0} Where CommonID = '{1}'",
                "CommonProperty",
                SqlQuote(Rdf.Util.GetResourceName(predicate)));

            System.Data.DataRow[] dr;
            dbCommand.ExecQuery(sql, out dr);
            
            System.Collections.DictionaryEntry PredicateIDs = new System.Collections.DictionaryEntry(false, commonPredicateID);
            foreach (System.Data.DataRow drr in dr)
            {
                // isMultiple becomes true only when there is more than one mapping and at least
                // one row has Multiple set.
                if ((dr.Length > 1) && (Convert.ToBoolean(drr[2])))
                    PredicateIDs.Key = isMultiple = true;
                int pre = this.peer.RdfDB.FindPredicateID(dbCommand, drr[0].ToString(), drr[1].ToString());
                // A mapping with no predicate ID (-1) adds nothing to the list.
                if (pre != -1)
                {
                    PredicateIDs.Value = PredicateIDs.Value + ", " + pre;
                }
                // Records the reverse direction so the internal FindAssignedCommon can answer from
                // the cache.
                this.CachePredicateIDToCommon[pre] = commonPredicateID;
            }
            this.CachePredicateID[commonPredicateID] = PredicateIDs;

            return Convert.ToString(PredicateIDs.Value);
        }

        /// <summary>
        /// Adds a new schema property to common property.
        /// </summary>
        /// <param name="commonPropID">The common property that schema property is going to assign.</param>
        /// <param name="propID">The schema property that is going to assign.</param>
        /// <param name="schemaID">The schema that contain schema property.</param>
        public void Add(string commonPropID, string propID, string schemaID)
        {
            peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
            Schema sc = peer.Schemas.Get(schemaID);

            DBCommand dbCommand = new DBCommand(this.peer.Config.OleDBConnectionString);
            string sql = "Select CommonID From {0} Where CommonID = '{1}' And PropID = '{2}' And SchemaID = '{3}'";
            sql = string.Format(sql, 
                "CommonProperty",
                SqlQuote(commonPropID),
                SqlQuote(propID),
                SqlQuote(schemaID));
            System.Data.DataRow[] dr;
            dbCommand.ExecQuery(sql,out dr);
            // An identical link that already exists makes the call do nothing: no insert, no cache
            // reset and no event.
            if (dr.Length > 0)
                return;

            // Multiple is stored as 1 when the target schema is Business and 0 otherwise;
            // GetMappedPredicateIDs reads this column.
            sql = "Insert Into {0} (CommonID, PropID, SchemaID, SchemaUrn, Multiple) VALUES('{1}', '{2}', '{3}', '{4}', {5})";
            sql = string.Format(sql, 
                "CommonProperty",
                SqlQuote(commonPropID),
                SqlQuote(propID),
                SqlQuote(schemaID),
                SqlQuote(sc.Urn),
                Convert.ToInt16((sc.Type == eSchemaType.Business)));
            dbCommand.ExecQuery(sql);
            // The cached lists no longer hold every link; the next lookups read them again.
            this.Refresh();
            // The event carries this common schema's own ID.
            peer.EventServer.OnSchemaUpdated(ID, null);        
        }

        /// <summary>
        /// Removes a schema property from common property.
        /// </summary>
        /// <param name="commonPropID">The common property.</param>
        /// <param name="propID">The schema property that is assigned to common property.</param>
        /// <param name="schemaID">The schema that contain schema property.</param>
        public void Remove(string commonPropID, string propID, string schemaID)
        {
            peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);

            // Deletes every table row for that schema property, whatever common it is linked to,
            // then drops the cached list of commonPropID and the reverse entry so the next lookups
            // query again.
            this.Remove(propID, schemaID);
            if(this.CacheProperty.Contains(commonPropID))
            {
                this.CacheProperty.Remove(commonPropID);
            }
            if (this.CacheSchemaProperties.Contains(schemaID + ':' + propID ))
            {
                this.CacheSchemaProperties.Remove(schemaID + ':' + propID);
            }
            peer.EventServer.OnSchemaUpdated(ID, null);        
        }


        /// <summary>
        /// Cleans up links after properties were taken out of another schema. With removeAll every
        /// current property counts as removed; otherwise only IDs in RemovedProperties that the
        /// schema no longer lists are handled, so an ID that was removed and added again keeps its
        /// links.
        /// </summary>
        internal void Remove(Schema schema, bool removeAll)
        {
            if (schema == null)
            {
                return;
            }
            if (removeAll)
            {
                // RemovedProperties is replaced by the full list of property IDs, so the loop
                // below visits all of them.
                schema.RemovedProperties = schema.EnumProps().GetArrayList();
            }
            if (schema.RemovedProperties != null)
            {
                for (int i = 0; i < schema.RemovedProperties.Count; i++)
                {
                    if (removeAll || (!schema.EnumProps().Contains(schema.RemovedProperties[i])))
                    {
                        string propID = schema.RemovedProperties[i].ToString();
                        this.Remove(propID, schema.ID);
                        foreach (System.Collections.DictionaryEntry de in this.CacheProperty)
                        {
                            // DictionaryEntry is a struct, so Contains compares its key and value
                            // fields rather than references.
                            if (((System.Collections.ArrayList)de.Value).Contains(new System.Collections.DictionaryEntry(schema.ID, propID)))
                            {
                                this.CacheProperty.Remove(de.Key);
                                // Leaving the foreach right after the removal is required, because
                                // changing a Hashtable while enumerating it makes the enumerator
                                // throw on its next step.
                                break;
                            }
                        }
                        if (this.CacheSchemaProperties.Contains(schema.ID + ':' + propID))
                        {
                            this.CacheSchemaProperties.Remove(schema.ID + ':' + propID);
                        }
                    }
                }
            }
        }


        private void Remove(string propID, string schemaID)
        {
            // The SchemaUrn is read before deleting because it is needed afterwards to find the
            // predicate ID; when no row matches, nothing is deleted and the caches stay as they
            // are.
            DBCommand dbCommand = new DBCommand(this.peer.Config.OleDBConnectionString);
            string sql = string.Format("Select SchemaUrn From {0} Where PropID = '{1}' And SchemaID = '{2}'",
                    "CommonProperty",
                    SqlQuote(propID),
                    SqlQuote(schemaID));
            System.Data.DataRow[] dr;
            dbCommand.ExecQuery(sql, out dr);
            if (dr.Length == 0)
                return;

            sql = string.Format("Delete From {0} Where PropID = '{1}' And SchemaID = '{2}'",
                "CommonProperty",
                SqlQuote(propID),
                SqlQuote(schemaID));
            dbCommand.ExecQuery(sql);

            int pre = this.peer.RdfDB.FindPredicateID(dbCommand, dr[0][0].ToString(), propID);
            // The linked common predicate loses its cached ID list, which would otherwise still
            // include this predicate, and then the reverse entry is dropped.
            if(CachePredicateIDToCommon[pre] != null)
            {
                CachePredicateID.Remove(CachePredicateIDToCommon[pre]);
            }
            this.CachePredicateIDToCommon.Remove(pre);
        }

        /// <summary>
        /// Clears all four caches and the fill flag, so every later lookup goes back to the table,
        /// the web service or the RDF store.
        /// </summary>
        internal void Refresh()
        {
            this.CachePredicateID.Clear();
            this.CachePredicateIDToCommon.Clear();
            this.CacheProperty.Clear();
            this.CacheSchemaProperties.Clear();
            this.IsCacheFilled = false;
        }

    }
}
