/*
 * Builds a query string one clause at a time for the peer chosen by index. Each clause has a
 * prefix field that starts as its keyword and becomes ", " after the first entry, plus an
 * accumulating text field. Each property reference gets a variable ?A<n>. Select, order, null or
 * condition text uses the current name before the where triple added for it advances the counter.
 * The condition overload appends its comparison and then calls the statement overload with None.
 * Query joins the clauses in a fixed order.
 */
using System;
using System.Collections;

namespace LansaRel.Explorer {
	public class RDQL {
		/// <summary>
		/// Number of the next variable; it advances only after a where triple is added.
		/// </summary>
		private int objIdx;
		private string preSelect, preFrom, preWhere, preAnd, preUsing, preNull, preOrder;
		private string selectStms, fromStms, whereStms, andStms, usingStms, isNullStms, orderStms;
		/// <summary>
		/// Schema indexes already given a Using entry, so each schema is declared once.
		/// </summary>
		private ArrayList visitedSchemas;
		private EPeer peer;

		/// <summary>
		/// Changing the peer keeps all text built so far.
		/// </summary>
		public int PeerIdx {
			set {
				peer = EPeers.GetPeer(value);
			}
		}

		#region Special Properties
		private string ObjName {
			get {
				return "A" + objIdx.ToString();
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Strings are immutable, so sharing them is enough; visitedSchemas is a new list so later
		/// additions don't reach the source.
		/// </summary>
		public RDQL(RDQL rdql) {
			peer = rdql.peer;
			preSelect = rdql.preSelect;
			preFrom = rdql.preFrom;
			preWhere = rdql.preWhere;
			preAnd = rdql.preAnd;
			preUsing = rdql.preUsing;
			preNull = rdql.preNull;
			preOrder = rdql.preOrder;

			selectStms = rdql.selectStms;
			fromStms = rdql.fromStms;
			whereStms = rdql.whereStms;
			andStms = rdql.andStms;
			usingStms = rdql.usingStms;
			isNullStms = rdql.isNullStms;
			orderStms = rdql.orderStms;

			objIdx = rdql.objIdx;
			visitedSchemas = new ArrayList(rdql.visitedSchemas);
		}

		/// <summary>
		/// objIdx starts at 1, so the first variable is ?A1.
		/// </summary>
		public RDQL(int peerIdx)
		{
			peer = EPeers.GetPeer(peerIdx);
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
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns false and changes nothing when either index is -1.
		/// </summary>
		public bool AddStatement(int schemaIdx, int propIdx, RDQLStm flag) {
			if (schemaIdx != -1 && propIdx != -1) {
				// IsNull on the file-extension property becomes a NotIN condition over the known
				// extensions; that overload calls back here with None.
				if (schemaIdx == peer.FILESchemaIdx && propIdx == peer.FILEExtensionIdx && flag == RDQLStm.IsNull)
					return AddStatement(schemaIdx, propIdx, "", RDQLCond.NotIN);

				ESchema schem = (ESchema)peer.Schemas[schemaIdx];
				LansaRel.Core.Schema.PropSpec prop = (LansaRel.Core.Schema.PropSpec)schem.Properties[propIdx];

				switch(flag) {
					case RDQLStm.IsNull:
						// IsNull and IsNullOR share isNullStms; switching modes discards earlier
						// entries. IsNullOR on A1 and A2 gives " IsNull ?A1| ?A2"; a following
						// IsNull on A3 resets it to " IsNull ?A3".
						if (preNull == "| ") {
							preNull = " IsNull ";
							isNullStms = "";
						}
						isNullStms += preNull + "?" + ObjName;
						preNull = ", ";
						break;
					case RDQLStm.IsNullOR:
						if (preNull == ", ") {
							preNull = " IsNull ";
							isNullStms = "";
						}
						isNullStms += preNull + "?" + ObjName;
						preNull = "| ";
						break;
					case RDQLStm.Select:
						selectStms += preSelect + "?" + ObjName;
						preSelect = ", ";
						break;
					case RDQLStm.Sum:
						selectStms += preSelect + "Sum ?" + ObjName;
						preSelect = ", ";
						break;
					case RDQLStm.Count:
						// Count names no variable and skips the where triple below, so objIdx is
						// unchanged.
						selectStms += preSelect + "Count";
						preSelect = ", ";
						break;
					case RDQLStm.Distinct:
						selectStms += preSelect + "DISTINCT ?" + ObjName;
						preSelect = ", ";
						break;
					case RDQLStm.OrderByAsc:
						orderStms += preOrder + "?" + ObjName + " Asc";
						preOrder = ", ";
						break;
					case RDQLStm.OrderByDesc:
						orderStms += preOrder + "?" + ObjName + " Desc";
						preOrder = ", ";
						break;
					default:
						break;
				}

				if (flag != RDQLStm.Count) {
					// For schema ID S, property ID P and objIdx 1, this appends " Where  (?X,
					// <S:P>, ?A1)".
					whereStms += preWhere + " (?X, <" + schem.ID + ":" + prop.ID + ">, ?" + ObjName + ")";
					preWhere = ", ";
					objIdx ++;
					if (!visitedSchemas.Contains(schemaIdx)) {
						usingStms += preUsing + schem.ID + " for <" + schem.Urn + ">";
						visitedSchemas.Add(schemaIdx);
						preUsing = ", ";
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// First escapes the LIKE specials, then maps * to % and ? to _. '[' is escaped first so
		/// the brackets added later are not escaped again. Example: "a*b_" becomes "a*b[_]", then
		/// "a%b[_]".
		/// </summary>
		private string GetLikeFormat(string pattern, int schemaIdx, int propIdx) {
			string retVal = pattern.Replace("[", "[[]");
			retVal = retVal.Replace("_", "[_]");
			retVal = retVal.Replace("%", "[%]");
			retVal = retVal.Replace('*', '%');
			retVal = retVal.Replace('?', '_');

			try {
				// The EDMS path becomes a prefix match.
				if (schemaIdx == peer.EDMSSchemaIdx && propIdx == peer.EDMSPathPropIdx)
					retVal += "%";
				else if (schemaIdx == peer.FILESchemaIdx && propIdx == peer.FILENamePropIdx) {
					// Escaped literals are removed to test whether any user wildcard remains.
					// "report" has none and becomes "%report%". "rep?" becomes "rep_" and, having
					// no dot, "rep_%".
					string tmpStr = retVal.Replace("[%]", "").Replace("[_]", "");
					if (tmpStr.IndexOfAny(new char[] {'%', '_'}) == -1)
						retVal = '%' + retVal + '%';
					else if (retVal.IndexOf('.') == -1)
						retVal += '%';
				}
				else if (schemaIdx != peer.EDMSSchemaIdx || propIdx != peer.EDMSVersionCountPropIdx) {
					// check wild card character => '%'
					if (retVal[0] != '%' && retVal[0] != '_')
						retVal = '%' + retVal;
					// Same rule on the trailing side, so "ab" becomes "%ab%".
					if (retVal[retVal.Length - 1] != '%' && retVal[retVal.Length - 1] != '_')
						retVal += '%';
				}
			}
			catch {
				// An empty pattern reaching the index checks throws here and yields "%".
				retVal = "%";
			}

			return retVal;
		}
		/// <summary>
		/// Returns false for an index of -1, or when an extension list comes out empty; nothing is
		/// appended then.
		/// </summary>
		public bool AddStatement(int schemaIdx, int propIdx, string value, RDQLCond flag) {
			if (schemaIdx != -1 && propIdx != -1) {
				if (schemaIdx == peer.FILESchemaIdx && propIdx == peer.FILEExtensionIdx) {
					switch(flag) {
						case RDQLCond.Equal: {
							// A type name with one extension replaces the value. Several build an
							// IN list: {"doc","rtf"} gives ", N'doc', N'rtf'", and removing the
							// first three characters leaves "N'doc', N'rtf'". A null list keeps
							// the value.
							ArrayList list = peer.Peer.DocumentsType.GetTypeExtensions(value);
							if (list == null)
								break;
							else if (list.Count == 1) {
								value = (string)list[0];
								break;
							}
							else {
								string strCond = "";
								foreach(string str in list)
									strCond += ", N'" + str.Replace("'", "''") + "'";
								if (strCond == "")
									return false;
								strCond = strCond.Remove(0, 3);
								value = strCond;
								flag = RDQLCond.IN;
							}
							break;
						}
						case RDQLCond.NotIN: {
							// Every known extension replaces the given value; if GetExtensions
							// returns null the value stays as passed.
							LansaRel.Core.Enumerator type = peer.Peer.DocumentsType.GetExtensions();
							if (type != null) {
								string strCond = "";
								foreach(string str in type.GetArrayList())
									strCond += ", N'" + str.Replace("'", "''") + "'";
								if (strCond == "")
									return false;
								strCond = strCond.Remove(0, 3);
								value = strCond;
							}
							break;
						}
					}
				}

				if (flag == RDQLCond.Like || flag == RDQLCond.NotLike)
					value = GetLikeFormat(value, schemaIdx, propIdx);

				// Single quotes are doubled. IN and NotIN use the raw value below, which is
				// already a quoted list.
				string val = "N'" + value.Replace("'", "''") + "'";
				// Only conditions outside the IN to NotLike range take the numeric L'' literal for
				// Number properties; pattern and list values stay N''.
				if ((int)flag < (int)RDQLCond.IN || (int)flag > (int)RDQLCond.NotLike)
					switch(((LansaRel.Core.Schema.PropSpec)((ESchema)peer.Schemas[schemaIdx]).Properties[propIdx]).Type) {
						case LansaRel.Core.eSchemaPropSpecType.Number:
							val = "L'" + value.Replace("'", "''") + "'";
							break;
						}

				switch(flag) {
					case RDQLCond.Equal:
						andStms += preAnd + "?" + ObjName + "=" + val;
						break;
					case RDQLCond.NotEqual:
						andStms += preAnd + "?" + ObjName + "<>" + val;
						break;
					case RDQLCond.IN:
						andStms += preAnd + "?" + ObjName + " IN (" + value + ")";
						break;
					case RDQLCond.NotIN:
						andStms += preAnd + "?" + ObjName + " Not IN (" + value + ")";
						break;
					case RDQLCond.Like:
						andStms += preAnd + "?" + ObjName + " Like " + val;
						break;
					case RDQLCond.NotLike:
						andStms += preAnd + "?" + ObjName + " Not Like " + val;
						break;
					case RDQLCond.LT:
						andStms += preAnd + "?" + ObjName + "<" + val;
						break;
					case RDQLCond.GT:
						andStms += preAnd + "?" + ObjName + ">" + val;
						break;
					case RDQLCond.LTE:
						andStms += preAnd + "?" + ObjName + "<=" + val;
						break;
					case RDQLCond.GTE:
						andStms += preAnd + "?" + ObjName + ">=" + val;
						break;
				}
				// Runs after any condition flag, even one with no case above.
				preAnd = ", ";
				
				// The where triple and Using entry for this variable are added here, and objIdx
				// then advances.
				return AddStatement(schemaIdx, propIdx, RDQLStm.None);
			}
			return false;
		}

		public void AddFrom(long DocID) {
			fromStms += preFrom + DocID.ToString();
			preFrom = ", ";
		}

		public string Query {
			get {
				// Without AddFrom the query covers " From * ". One Select gives "Select ?A1 From *
				// Where  (?X, <S:P>, ?A1) Using S for <urn>".
				if (fromStms == "")
					return selectStms + " From * " + whereStms + andStms + isNullStms + orderStms + usingStms;

				return selectStms + fromStms + whereStms + andStms + isNullStms + orderStms + usingStms;
			}
		}
		#endregion
	}
}
