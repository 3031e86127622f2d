/*
 * Assembles an RDQL query string from separate clause buffers filled by AddStatement and AddFrom,
 * and joins them in Query. Each added property gets a variable ?A1, ?A2 and so on, bound in the
 * Where clause as a triple on ?X. Each schema seen gets one Using entry with its URN. Condition
 * calls write the comparison for the current variable and then bind it through the flag-based
 * AddStatement with RDQLStm.None, so comparison and binding share one number. File extension
 * conditions are rewritten through the peer's DocumentsType map.
 */
using System;
using System.Collections;

namespace LansaRel.API
{
    /// <summary>
    /// 內部使用的查詢指令維護
    /// </summary>
    /// 
    internal class eRDQL
    {
        /// <summary>
        /// Separators for each clause: the keyword goes before the first entry, then ", " once an
        /// entry exists.
        /// </summary>
        private string preSelect;
        private string preFrom;
        private string preWhere;
        private string preAnd;
        private string preUsing;
        private string preNull;
        private string preOrder;
        /// <summary>
        /// Number of the next variable; it starts at 1 and grows after each Where binding.
        /// </summary>
        private int objIdx;

        private string ObjName
        {
            get
            {
                return "A" + objIdx.ToString();
            }
        }

        public string Query
        {
            get
            {
                // Without AddFrom the query searches " From * ". For example, a single Select of
                // File:Name gives "Select ?A1 From *  Where  (?X, <File:Name>, ?A1)" followed by
                // the Using clause.
                if (fromStms == "")
                    return selectStms + " From * " + whereStms + andStms + isNullStms + orderStms + usingStms;
                else
                    return selectStms + fromStms + whereStms + andStms + isNullStms + orderStms + usingStms;
            }
        }

        private ArrayList visitedSchemas;

        private string selectStms;
        private string fromStms;
        private string whereStms;
        private string andStms;
        private string usingStms;
        private string isNullStms;
        private string orderStms;

        Peer peer;

        public eRDQL(Peer peer)
        {
            this.peer = peer;

            preSelect = "Select ";
            preFrom = " From ";
            preWhere = " Where ";
            preAnd = " And ";
            preUsing = " Using ";
            preNull = " IsNull ";
            preOrder = " OrderBy ";

            selectStms = "";
            fromStms = "";
            whereStms = "";
            andStms = "";
            usingStms = "";
            isNullStms = "";
            orderStms = "";

            objIdx = 1;

            visitedSchemas = new ArrayList();
        }

        /// <summary>
        /// 將要查詢的 Schema 與 其所對應的條件加入待搜尋
        /// False: 找不到或無 Propery 之 Schema
        /// </summary>		
        public bool AddStatement(string schemaId, string propId, RDQLStm flag)
        {
            // Empty schema or property IDs add nothing and return false; otherwise the schema is
            // looked up by ID before any clause changes.
            if (schemaId != "" && propId != "")
            {
                // IsNull on File:Extension becomes a Not IN list of every known extension.
                if (schemaId == "File" && propId == "Extension" && flag == RDQLStm.IsNull)
                    return AddStatement(schemaId, propId, "", RDQLCond.NotIN);

                Schema s = peer.Schemas[schemaId];

                switch (flag)
                {
                    case RDQLStm.IsNull:
                        // IsNull and IsNullOR share one clause: ", " marks an AND list and "| " an
                        // OR list. Switching kind discards the earlier entries, so IsNull twice
                        // gives " IsNull ?A1, ?A2" while IsNullOR twice gives " IsNull ?A1| ?A2".
                        if (preNull == "| ")
                        {
                            preNull = " IsNull ";
                            isNullStms = "";
                        }

                        isNullStms += preNull + "?" + ObjName;
                        preNull = ", ";
                        break;
                    case RDQLStm.IsNullOR:
                        if (preNull == ", ")
                        {
                            preNull = " IsNull ";
                            isNullStms = "";
                        }

                        isNullStms += preNull + "?" + ObjName;
                        preNull = "| ";
                        break;
                    case RDQLStm.Select:
                        this.selectStms += preSelect + "?" + ObjName;
                        preSelect = ", ";
                        break;
                    case RDQLStm.Sum:
                        this.selectStms += preSelect + "Sum ?" + ObjName;
                        preSelect = ", ";
                        break;
                    case RDQLStm.Count:
                        // Count names no variable, so it binds nothing in Where and leaves objIdx
                        // unchanged.
                        this.selectStms += preSelect + "Count";
                        preSelect = ", ";
                        break;
                    case RDQLStm.Distinct:
                        this.selectStms += preSelect + "DISTINCT ?" + ObjName;
                        preSelect = ", ";
                        break;
                    case RDQLStm.OrderByAsc:
                        this.orderStms += preOrder + "?" + ObjName + " Asc";
                        preOrder = ", ";
                        break;
                    case RDQLStm.OrderByDesc:
                        this.orderStms += preOrder + "?" + ObjName + " Desc";
                        preOrder = ", ";
                        break;
                    default:
                        break;
                }

                // Every other flag, None included, binds the current variable to the property and
                // then advances objIdx.
                if (flag != RDQLStm.Count)
                {
                    this.whereStms += preWhere + " (?X, <" + schemaId + ":" + propId + ">, ?" + ObjName + ")";
                    preWhere = ", ";
                    objIdx++;

                    // Each schema is declared in Using only once, however many properties use it.
                    if (visitedSchemas.Contains(schemaId) == false)
                    {
                        this.usingStms += preUsing + schemaId + " for <" + s.Urn + ">";
                        visitedSchemas.Add(schemaId);

                        preUsing = ", ";
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// 將不規則表示方法轉換成能由 RDQL 變成 Like 的表示方法。
        /// </summary>
        private string GetLikeFormat(string pattern, string schemaId, string propId)
        {
            // Characters that are wildcards in Like are bracketed first, with '[' done before the
            // others so the brackets added for '_' and '%' are not escaped again. Then '*' and '?'
            // become '%' and '_'. For example, "a_b*" becomes "a[_]b%".
            string temp = pattern.Replace("[", "[[]");
            temp = temp.Replace("_", "[_]");
            temp = temp.Replace("%", "[%]");
            temp = temp.Replace('*', '%');
            temp = temp.Replace('?', '_');

            try
            {
                // Path patterns also match any suffix.
                if (schemaId == "EDMS" && propId == "Path")
                {
                    temp += "%";
                }
                else if (schemaId == "File" && propId == "Name")
                {
                    // Escaped literals are removed before checking for wildcards. A name with none
                    // is wrapped in '%' on both sides, and a wildcard name without a dot gets a
                    // trailing '%'. For example, "report" becomes "%report%" and "rep*" becomes
                    // "rep%%".
                    string check = temp.Replace("[%]", "").Replace("[_]", "");
                    if (check.IndexOfAny(new char[] { '%', '_' }) == -1)
                        temp = '%' + temp + '%';
                    else if (temp.IndexOf('.') == -1)//File without extension
                        temp = temp + '%';
                }
                else if (!(schemaId == "EDMS" && propId == "VersionCount"))
                {
                    // Other properties except EDMS:VersionCount get '%' at each end that is not
                    // already a wildcard, so "abc" becomes "%abc%". An empty pattern fails on
                    // temp[0] and falls to the catch, giving "%".
                    if (temp[0] != '%' && temp[0] != '_')
                        temp = '%' + temp;

                    if (temp[temp.Length - 1] != '%' && temp[temp.Length - 1] != '_')
                        temp = temp + '%';
                }
            }
            catch
            {
                temp = "%";
            }

            return temp;
        }

        public bool AddStatement(string schemaId, string propId, string value, RDQLCond flag)
        {
            if (schemaId != "" && propId != "")
            {
                // Under Equal, the value for File:Extension is a schema ID. It is replaced by that
                // schema's single extension or by an IN list of all of them, and kept as is when
                // the map has no match.
                if (schemaId == "File" && propId == "Extension")
                {
                    switch (flag)
                    {
                        case RDQLCond.Equal:
                            ArrayList extensionlst = peer.DocumentsType.GetTypeExtensions(value);
                            if (extensionlst != null)
                            {
                                if (extensionlst.Count == 1)
                                {
                                    value = (string)extensionlst[0];
                                }
                                else
                                {
                                    // The list is built as ", N'doc', N'txt'", and Remove(0, 3)
                                    // then drops its first three characters.
                                    string str = "";
                                    foreach (string e in extensionlst)
                                        str += ", N'" + e.Replace("'", "''") + "'";
                                    if (str == "")
                                        return false;
                                    str = str.Remove(0, 3);
                                    value = str;
                                    flag = RDQLCond.IN;
                                }
                            }
                            break;
                        case RDQLCond.NotIN:
                            // For NotIN the given value is replaced by all known extensions; with
                            // none, nothing is added and false is returned.
                            ArrayList extensions = peer.DocumentsType.GetExtensions();
                            if (extensions != null)
                            {
                                string str = "";
                                foreach (string e in extensions)
                                    str += ", N'" + e.Replace("'", "''") + "'";
                                if (str == "")
                                    return false;
                                str = str.Remove(0, 3);
                                value = str;
                            }
                            break;
                    }
                }
                if (flag == RDQLCond.Like || flag == RDQLCond.NotLike)
                {
                    value = GetLikeFormat(value, schemaId, propId);
                }

                // Values are quoted with doubled single quotes. Flags outside the IN to NotLike
                // range on Number or DateTime properties use an L prefix instead of N. IN and Not
                // IN insert value directly, since it is already a list.
                string c = "N'" + value.Replace("'", "''") + "'";

                if ((flag < RDQLCond.IN || flag > RDQLCond.NotLike) && (peer.Schemas[schemaId].Properties[propId].Type == SchemaPropertyType.Number || peer.Schemas[schemaId].Properties[propId].Type == SchemaPropertyType.DateTime))
                {
                    c = "L'" + value.Replace("'", "''") + "'";
                }

                switch (flag)
                {
                    case RDQLCond.Equal:
                        this.andStms += preAnd + "?" + ObjName + "=" + c;
                        break;
                    case RDQLCond.NotEqual:
                        this.andStms += preAnd + "?" + ObjName + "<>" + c;
                        break;
                    case RDQLCond.IN:
                        this.andStms += preAnd + "?" + ObjName + " IN (" + value + ")";
                        break;
                    case RDQLCond.NotIN:
                        this.andStms += preAnd + "?" + ObjName + " Not IN (" + value + ")";
                        break;
                    case RDQLCond.Like:
                        this.andStms += preAnd + "?" + ObjName + " Like " + c;
                        break;
                    case RDQLCond.NotLike:
                        this.andStms += preAnd + "?" + ObjName + " Not Like " + c;
                        break;
                    case RDQLCond.LT:
                        this.andStms += preAnd + "?" + ObjName + "<" + c;
                        break;
                    case RDQLCond.GT:
                        this.andStms += preAnd + "?" + ObjName + ">" + c;
                        break;
                    case RDQLCond.LTE:
                        this.andStms += preAnd + "?" + ObjName + "<=" + c;
                        break;
                    case RDQLCond.GTE:
                        this.andStms += preAnd + "?" + ObjName + ">=" + c;
                        break;
                    default:
                        break;
                }

                // The comparison above used the current ObjName, and the final call binds that
                // same variable in Where. For example, a first Equal on EDMS:VersionCount with
                // value 2, if that property is a Number, adds " And ?A1=L'2'" and " Where  (?X,
                // <EDMS:VersionCount>, ?A1)".
                preAnd = ", ";
                return AddStatement(schemaId, propId, RDQLStm.None);
            }
            return false;

        }

        /// <summary>
        /// 加上一個 From query string
        /// </summary>
        /// <param name="DocID"></param>
        public void AddFrom(long DocID)
        {
            // Each call adds one document ID; once any is present, Query uses these instead of "
            // From * ".
            this.fromStms += preFrom + DocID.ToString();

            preFrom = ", ";
        }
    }
}
