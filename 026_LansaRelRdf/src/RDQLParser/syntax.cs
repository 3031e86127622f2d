/*
 * Builds semantic values for a table-driven parser of an RDQL-style query language. Each
 * constructor is the action for one matched rule and reads that rule's symbols through StackAt,
 * where offset 0 is the rightmost symbol. Leaf rules copy a token's str, and list rules prepend
 * one item to a tail built by an earlier reduction. Filter and order rules also call AddFilter or
 * AddOrder on the parser cast to syntax, so those conditions collect on the parser. Bare numbered
 * subclasses only pass the parser to their base, and the work sits in the classes ending in _1.
 */
using System;
using QL;
using QL.Core;
using QL.StdScanners;

namespace LansaRel.Rdf.RDQLParser
{
public class Update_Clause_2 : Update_Clause {
	public Update_Clause_2(Parser yyq) : base(yyq) {
	}
	
}

public class Update_Clause_2_1 : Update_Clause_2 {
	public Update_Clause_2_1(Parser yyq) : base(yyq) {
		// Offset 0 is the only symbol read, so the documentIDs value must be the rule's last
		// symbol; any other symbol type there makes the cast throw InvalidCastException. The strs
		// array reference is taken over, not copied, so this clause and the documentIDs value
		// share one array.
		strs = ((documentIDs) (yyq.StackAt(0).m_value)).strs;
	}
}
public class Set_Clause_1 : Set_Clause {
	public Set_Clause_1(Parser yyq) : base(yyq) {
	}
	
}

public class Set_Clause_2 : Set_Clause {
	public Set_Clause_2(Parser yyq) : base(yyq) {
	}
	
}

public class Set_Clause_2_1 : Set_Clause_2 {
	public Set_Clause_2_1(Parser yyq) : base(yyq) {
		// Both fields take the array references held by the same Set_exprs value at offset 0, so
		// variables[i] still pairs with values[i] as the Set_exprs rules built them.
		variables = ((Set_exprs) (yyq.StackAt(0).m_value)).variables;
		values = ((Set_exprs) (yyq.StackAt(0).m_value)).values;
	}
}
public class Set_exprs_1 : Set_exprs {
	public Set_exprs_1(Parser yyq) : base(yyq) {
	}
	
}

public class Set_exprs_2 : Set_exprs {
	public Set_exprs_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Right-recursive list step: the Set_expr at offset 2 is the head, the already built Set_exprs at
/// offset 0 is the tail, and offset 1 between them is not read. Each new array is one longer than
/// the tail, with the head at index 0 and the tail from index 1, so source order is kept.
/// </summary>
public class Set_exprs_2_1 : Set_exprs_2 {
	public Set_exprs_2_1(Parser yyq) : base(yyq) {
		variables = new string[((Set_exprs) (yyq.StackAt(0).m_value)).variables.Length + 1];
		variables[0] = ((Set_expr) (yyq.StackAt(2).m_value)).variable;
		((Set_exprs) (yyq.StackAt(0).m_value)).variables.CopyTo(variables, 1);
		// Sized from the tail's variables length, which equals its values length because both list
		// actions fill the two arrays to the same size; example: head x with value 1 and tail
		// variables [y], values [2] give variables [x, y] and values [1, 2].
		values = new string[((Set_exprs) (yyq.StackAt(0).m_value)).variables.Length + 1];
		values[0] = ((Set_expr) (yyq.StackAt(2).m_value)).value;
		((Set_exprs) (yyq.StackAt(0).m_value)).values.CopyTo(values, 1);
	}
}

public class Set_exprs_3 : Set_exprs {
	public Set_exprs_3(Parser yyq) : base(yyq) {
	}
	
}

public class Set_exprs_4 : Set_exprs {
	public Set_exprs_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Base case of the list: a single Set_expr becomes one-element variables and values arrays, the
/// one-item list that the prepending step in Set_exprs_2_1 grows from.
/// </summary>
public class Set_exprs_4_1 : Set_exprs_4 {
	public Set_exprs_4_1(Parser yyq) : base(yyq) {
		variables = new string[1];
		variables[0] = ((Set_expr) (yyq.StackAt(0).m_value)).variable;
		values = new string[1];
		values[0] = ((Set_expr) (yyq.StackAt(0).m_value)).value;
	}
}
public class Set_expr_1 : Set_expr {
	public Set_expr_1(Parser yyq) : base(yyq) {
	}
	
}

public class Set_expr_2 : Set_expr {
	public Set_expr_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// One assignment: the ID at offset 2 is the variable name and the Complex_String at offset 0 is
/// its value, with the symbol at offset 1 between them unread.
/// </summary>
public class Set_expr_2_1 : Set_expr_2 {
	public Set_expr_2_1(Parser yyq) : base(yyq) {
		value = ((Complex_String) (yyq.StackAt(0).m_value)).str;
		variable = ((ID) (yyq.StackAt(2).m_value)).str;
	}
}
public class Vars_1 : Vars{
	public Vars_1(Parser yyq) : base(yyq) {
	}
	
}

public class Vars_2 : Vars{
	public Vars_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Prepends the ID at offset 2 to the Vars tail at offset 0, skipping the symbol at offset 1;
/// example: a and tail [b, c] give [a, b, c].
/// </summary>
public class Vars_2_1 : Vars_2 {
	public Vars_2_1(Parser yyq) : base(yyq) {
		strs = new string[((Vars) (yyq.StackAt(0).m_value)).strs.Length + 1];
		strs[0] = ((ID) (yyq.StackAt(2).m_value)).str;
		((Vars) (yyq.StackAt(0).m_value)).strs.CopyTo(strs, 1);
	}
}

public class Vars_3 : Vars{
	public Vars_3(Parser yyq) : base(yyq) {
	}
	
}

public class Vars_4 : Vars{
	public Vars_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// One ID makes a one-element list, the shortest Vars value these actions build.
/// </summary>
public class Vars_4_1 : Vars_4 {
	public Vars_4_1(Parser yyq) : base(yyq) {
		strs = new string[1];
		strs[0] = ((ID) (yyq.StackAt(0).m_value)).str;
	}
}
public class OrVars_1 : OrVars{
	public OrVars_1(Parser yyq) : base(yyq) {
	}
	
}

public class OrVars_2 : OrVars{
	public OrVars_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Same prepend step as Vars_2_1, but over OrVars; its base case OrVars_4_1 already holds two
/// names, so an OrVars list built by these actions has at least two entries.
/// </summary>
public class OrVars_2_1 : OrVars_2 {
	public OrVars_2_1(Parser yyq) : base(yyq) {
		strs = new string[((OrVars) (yyq.StackAt(0).m_value)).strs.Length + 1];
		strs[0] = ((ID) (yyq.StackAt(2).m_value)).str;
		((OrVars) (yyq.StackAt(0).m_value)).strs.CopyTo(strs, 1);
	}
}

public class OrVars_3 : OrVars{
	public OrVars_3(Parser yyq) : base(yyq) {
	}
	
}

public class OrVars_4 : OrVars{
	public OrVars_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Base case takes two IDs, at offsets 2 and 0, so the shortest list has length two; example: names
/// p and q give [p, q].
/// </summary>
public class OrVars_4_1 : OrVars_4 {
	public OrVars_4_1(Parser yyq) : base(yyq) {
		strs = new string[2];
		strs[0] = ((ID) (yyq.StackAt(2).m_value)).str;
		strs[1] = ((ID) (yyq.StackAt(0).m_value)).str;
	}
}
public class documentIDs_1 : documentIDs {
	public documentIDs_1(Parser yyq) : base(yyq) {
	}
	
}

public class documentIDs_2 : documentIDs {
	public documentIDs_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Prepends the NUM token text at offset 2 to the documentIDs tail at offset 0; the numbers stay as
/// strings and are neither parsed nor checked for duplicates here.
/// </summary>
public class documentIDs_2_1 : documentIDs_2 {
	public documentIDs_2_1(Parser yyq) : base(yyq) {
		strs = new string[((documentIDs) (yyq.StackAt(0).m_value)).strs.Length + 1];
		strs[0] = ((NUM) (yyq.StackAt(2).m_value)).str;
		((documentIDs) (yyq.StackAt(0).m_value)).strs.CopyTo(strs, 1);
	}
}

public class documentIDs_3 : documentIDs {
	public documentIDs_3(Parser yyq) : base(yyq) {
	}
	
}

public class documentIDs_4 : documentIDs {
	public documentIDs_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// A single NUM gives a one-element list that the prepend step grows from.
/// </summary>
public class documentIDs_4_1 : documentIDs_4 {
	public documentIDs_4_1(Parser yyq) : base(yyq) {
		strs = new string[1];
		strs[0] = ((NUM) (yyq.StackAt(0).m_value)).str;
	}
}

public class documentIDs_5 : documentIDs {
	public documentIDs_5(Parser yyq) : base(yyq) {
	}
	
}

public class documentIDs_6 : documentIDs {
	public documentIDs_6(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// A STAR token also yields a one-element strs holding that token's text, so readers of strs get
/// the same array shape whether numbers or the star were written.
/// </summary>
public class documentIDs_6_1 : documentIDs_6 {
	public documentIDs_6_1(Parser yyq) : base(yyq) {
		strs = new string[1];
		strs[0] = ((STAR) (yyq.StackAt(0).m_value)).str;
	}
}
public class expression_1 : expression {
	public expression_1(Parser yyq) : base(yyq) {
	}
	
}

public class expression_2 : expression {
	public expression_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Formats a triple pattern from a six-symbol rule: the ID at offset 5 is the first element, the
/// Predicate at 3 the middle and the ID at 1 the last, with offsets 4, 2 and 0 unread. Example: IDs
/// x and y with predicate text &lt;ns : p&gt; give (x, &lt;ns : p&gt;, y).
/// </summary>
public class expression_2_1 : expression_2 {
	public expression_2_1(Parser yyq) : base(yyq) {
		str = string.Format("({0}, {1}, {2})", ((ID) (yyq.StackAt(5).m_value)).str, ((Predicate) (yyq.StackAt(3).m_value)).str, ((ID) (yyq.StackAt(1).m_value)).str);
	}
}
public class Predicate_1 : Predicate{
	public Predicate_1(Parser yyq) : base(yyq) {
	}
	
}

public class Predicate_2 : Predicate{
	public Predicate_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Joins the Ns text at offset 3 and the Property text at offset 1 in angle brackets; example: ns
/// and title give &lt;ns : title&gt;.
/// </summary>
public class Predicate_2_1 : Predicate_2 {
	public Predicate_2_1(Parser yyq) : base(yyq) {
		str = string.Format("<{0} : {1}>", ((Ns) (yyq.StackAt(3).m_value)).str, ((Property) (yyq.StackAt(1).m_value)).str);
	}
}
public class Ns_1 : Ns {
	public Ns_1(Parser yyq) : base(yyq) {
	}
	
}

public class Ns_2 : Ns {
	public Ns_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Ns and Property both take their text straight from a NameString, so any name form NameString
/// accepts works in either place.
/// </summary>
public class Ns_2_1 : Ns_2 {
	public Ns_2_1(Parser yyq) : base(yyq) {
		str = ((NameString) (yyq.StackAt(0).m_value)).str;
	}
}
public class Property_1 : Property {
	public Property_1(Parser yyq) : base(yyq) {
	}
	
}

public class Property_2 : Property {
	public Property_2(Parser yyq) : base(yyq) {
	}
	
}

public class Property_2_1 : Property_2 {
	public Property_2_1(Parser yyq) : base(yyq) {
		str = ((NameString) (yyq.StackAt(0).m_value)).str;
	}
}
public class NameString_1 : NameString {
	public NameString_1(Parser yyq) : base(yyq) {
	}
	
}

public class NameString_2 : NameString {
	public NameString_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// A NameString comes from a NAME token here, from a Keyword in NameString_4_1 or from a NUM in
/// NameString_6_1; each case copies the token text unchanged.
/// </summary>
public class NameString_2_1 : NameString_2 {
	public NameString_2_1(Parser yyq) : base(yyq) {
		str = ((NAME) (yyq.StackAt(0).m_value)).str;
	}
}

public class NameString_3 : NameString {
	public NameString_3(Parser yyq) : base(yyq) {
	}
	
}

public class NameString_4 : NameString {
	public NameString_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Lets a keyword's text stand as a name, so the words wrapped by the Keyword rules below can still
/// appear in a namespace or property position.
/// </summary>
public class NameString_4_1 : NameString_4 {
	public NameString_4_1(Parser yyq) : base(yyq) {
		str = ((Keyword) (yyq.StackAt(0).m_value)).str;
	}
}

public class NameString_5 : NameString {
	public NameString_5(Parser yyq) : base(yyq) {
	}
	
}

public class NameString_6 : NameString {
	public NameString_6(Parser yyq) : base(yyq) {
	}
	
}

public class NameString_6_1 : NameString_6 {
	public NameString_6_1(Parser yyq) : base(yyq) {
		// A number token used as a name keeps its digits as text.
		str = ((NUM) (yyq.StackAt(0).m_value)).str;
	}
}
public class filters_1 : filters {
	public filters_1(Parser yyq) : base(yyq) {
	}
	
}

public class filters_2 : filters {
	public filters_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Prepends the filter text at offset 2 to the filters tail at offset 0. AddFilter already ran when
/// each filter was reduced, so this list only holds the text forms and registers nothing again.
/// </summary>
public class filters_2_1 : filters_2 {
	public filters_2_1(Parser yyq) : base(yyq) {
		strs = new string[((filters) (yyq.StackAt(0).m_value)).strs.Length + 1];
		strs[0] = ((filter) (yyq.StackAt(2).m_value)).str;
		((filters) (yyq.StackAt(0).m_value)).strs.CopyTo(strs, 1);
	}
}

public class filters_3 : filters {
	public filters_3(Parser yyq) : base(yyq) {
	}
	
}

public class filters_4 : filters {
	public filters_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// One filter gives a one-element list.
/// </summary>
public class filters_4_1 : filters_4 {
	public filters_4_1(Parser yyq) : base(yyq) {
		strs = new string[1];
		strs[0] = ((filter) (yyq.StackAt(0).m_value)).str;
	}
}
public class filter_1 : filter {
	public filter_1(Parser yyq) : base(yyq) {
	}
	
}

public class filter_2 : filter {
	public filter_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Equality filter: registers the condition on the parser through AddFilter, with the variable from
/// the ID at offset 2, the operator text and the Complex_String value at offset 0. It then keeps
/// the same parts as text. The registration is a side effect of the reduction itself, so a matched
/// filter is recorded whether or not its str is used later.
/// </summary>
public class filter_2_1 : filter_2 {
	public filter_2_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, "=", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		// The text form is variable, operator and value joined by single spaces; example: x and 5
		// give x = 5.
		str = string.Format("{0} = {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_3 : filter {
	public filter_3(Parser yyq) : base(yyq) {
	}
	
}

public class filter_4 : filter {
	public filter_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Same shape as filter_2_1 with the &gt; operator; the operator passed to AddFilter and the one in
/// str are written separately, so a change to one must be made to the other.
/// </summary>
public class filter_4_1 : filter_4 {
	public filter_4_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, ">", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} > {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_5 : filter {
	public filter_5(Parser yyq) : base(yyq) {
	}
	
}

public class filter_6 : filter {
	public filter_6(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Less-than filter; the value arrives as Complex_String text and is passed on as is, so no numeric
/// check happens here.
/// </summary>
public class filter_6_1 : filter_6 {
	public filter_6_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, "<", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} < {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_7 : filter {
	public filter_7(Parser yyq) : base(yyq) {
	}
	
}

public class filter_8 : filter {
	public filter_8(Parser yyq) : base(yyq) {
	}
	
}

public class filter_8_1 : filter_8 {
	public filter_8_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, ">=", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} >= {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_9 : filter {
	public filter_9(Parser yyq) : base(yyq) {
	}
	
}

public class filter_10 : filter {
	public filter_10(Parser yyq) : base(yyq) {
	}
	
}

public class filter_10_1 : filter_10 {
	public filter_10_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, "<=", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} <= {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_11 : filter {
	public filter_11(Parser yyq) : base(yyq) {
	}
	
}

public class filter_12 : filter {
	public filter_12(Parser yyq) : base(yyq) {
	}
	
}

public class filter_12_1 : filter_12 {
	public filter_12_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, "<>", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} <> {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_13 : filter {
	public filter_13(Parser yyq) : base(yyq) {
	}
	
}

public class filter_14 : filter {
	public filter_14(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// LIKE filter passes the value text unchanged to AddFilter, pattern characters included.
/// </summary>
public class filter_14_1 : filter_14 {
	public filter_14_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(2).m_value)).str, "LIKE", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} LIKE {1}", ((ID) (yyq.StackAt(2).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_15 : filter {
	public filter_15(Parser yyq) : base(yyq) {
	}
	
}

public class filter_16 : filter {
	public filter_16(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// NOT LIKE takes two symbols, so the ID sits one step further left at offset 3 while the value
/// stays at offset 0.
/// </summary>
public class filter_16_1 : filter_16 {
	public filter_16_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(3).m_value)).str, "NOT LIKE", ((Complex_String) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} NOT LIKE {1}", ((ID) (yyq.StackAt(3).m_value)).str, ((Complex_String) (yyq.StackAt(0).m_value)).str);
	}
}

public class filter_17 : filter {
	public filter_17(Parser yyq) : base(yyq) {
	}
	
}

public class filter_18 : filter {
	public filter_18(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// For IN the ID is at offset 4 and the comma list at offset 1, and the symbols around the list are
/// not read. AddFilter gets the list wrapped in parentheses; example: x with a, b gives the value
/// (a, b) and the text x IN (a, b).
/// </summary>
public class filter_18_1 : filter_18 {
	public filter_18_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(4).m_value)).str, "IN", "(" + ((qama_str) (yyq.StackAt(1).m_value)).str + ")");
		str = string.Format("{0} IN ({1})", ((ID) (yyq.StackAt(4).m_value)).str, ((qama_str) (yyq.StackAt(1).m_value)).str);
	}
}

public class filter_19 : filter {
	public filter_19(Parser yyq) : base(yyq) {
	}
	
}

public class filter_20 : filter {
	public filter_20(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// NOT IN puts the ID at offset 5, one further left than IN for the extra symbol. Besides
/// AddFilter, it sets IsNotInExist and adds the variable to NotInVariables on the parser, so that
/// parser state reflects each NOT IN condition matched.
/// </summary>
public class filter_20_1 : filter_20 {
	public filter_20_1(Parser yyq) : base(yyq) {
		((syntax) yyq).IsNotInExist = true;
		((syntax) yyq).AddFilter(((ID) (yyq.StackAt(5).m_value)).str, "NOT IN", "(" + ((qama_str) (yyq.StackAt(1).m_value)).str + ")");
		((syntax) yyq).NotInVariables.Add(((ID) (yyq.StackAt(5).m_value)).str);
		str = string.Format("{0} NOT IN ({1})", ((ID) (yyq.StackAt(5).m_value)).str, ((qama_str) (yyq.StackAt(1).m_value)).str);
	}
}
public class orders_1 : orders {
	public orders_1(Parser yyq) : base(yyq) {
	}
	
}

public class orders_2 : orders {
	public orders_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Prepends the order text at offset 2 to the orders tail at offset 0, mirroring filters: each
/// order rule has already called AddOrder.
/// </summary>
public class orders_2_1 : orders_2 {
	public orders_2_1(Parser yyq) : base(yyq) {
		strs = new string[((orders) (yyq.StackAt(0).m_value)).strs.Length + 1];
		strs[0] = ((order) (yyq.StackAt(2).m_value)).str;
		((orders) (yyq.StackAt(0).m_value)).strs.CopyTo(strs, 1);
	}
}

public class orders_3 : orders {
	public orders_3(Parser yyq) : base(yyq) {
	}
	
}

public class orders_4 : orders {
	public orders_4(Parser yyq) : base(yyq) {
	}
	
}

public class orders_4_1 : orders_4 {
	public orders_4_1(Parser yyq) : base(yyq) {
		strs = new string[1];
		strs[0] = ((order) (yyq.StackAt(0).m_value)).str;
	}
}
public class order_1 : order {
	public order_1(Parser yyq) : base(yyq) {
	}
	
}

public class order_2 : order {
	public order_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// A bare variable calls AddOrder with "" in the direction argument.
/// </summary>
public class order_2_1 : order_2 {
	public order_2_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddOrder(((ID) (yyq.StackAt(0).m_value)).str, "");
		// With no direction, the text is the name alone.
		str = ((ID) (yyq.StackAt(0).m_value)).str;
	}
}

public class order_3 : order {
	public order_3(Parser yyq) : base(yyq) {
	}
	
}

public class order_4 : order {
	public order_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// With a direction, the ID is at offset 1 and the ASC token at 0; the token's own text is passed
/// to AddOrder, so its spelling is whatever the scanner matched.
/// </summary>
public class order_4_1 : order_4 {
	public order_4_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddOrder(((ID) (yyq.StackAt(1).m_value)).str, ((ASC) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} {1}", ((ID) (yyq.StackAt(1).m_value)).str, ((ASC) (yyq.StackAt(0).m_value)).str);
	}
}

public class order_5 : order {
	public order_5(Parser yyq) : base(yyq) {
	}
	
}

public class order_6 : order {
	public order_6(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Same as order_4_1 but with the DESC token; example: name x and token text DESC yield x DESC.
/// </summary>
public class order_6_1 : order_6 {
	public order_6_1(Parser yyq) : base(yyq) {
		((syntax) yyq).AddOrder(((ID) (yyq.StackAt(1).m_value)).str, ((DESC) (yyq.StackAt(0).m_value)).str);
		str = string.Format("{0} {1}", ((ID) (yyq.StackAt(1).m_value)).str, ((DESC) (yyq.StackAt(0).m_value)).str);
	}
}
public class qama_str_1 : qama_str {
	public qama_str_1(Parser yyq) : base(yyq) {
	}
	
}

public class qama_str_2 : qama_str {
	public qama_str_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Builds the comma list used by IN and NOT IN by joining the head Complex_String at offset 2 to
/// the already joined tail at offset 0 with a comma and space; example: a then tail b, c give a, b,
/// c.
/// </summary>
public class qama_str_2_1 : qama_str_2 {
	public qama_str_2_1(Parser yyq) : base(yyq) {
		str = string.Format("{0}, {1}", ((Complex_String) (yyq.StackAt(2).m_value)).str, ((qama_str) (yyq.StackAt(0).m_value)).str);
	}
}

public class qama_str_3 : qama_str {
	public qama_str_3(Parser yyq) : base(yyq) {
	}
	
}

public class qama_str_4 : qama_str {
	public qama_str_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// The last item alone starts the joined text, so a one-item list has no comma.
/// </summary>
public class qama_str_4_1 : qama_str_4 {
	public qama_str_4_1(Parser yyq) : base(yyq) {
		str = ((Complex_String) (yyq.StackAt(0).m_value)).str;
	}
}
public class Complex_String_1 : Complex_String {
	public Complex_String_1(Parser yyq) : base(yyq) {
	}
	
}

public class Complex_String_2 : Complex_String {
	public Complex_String_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Concatenates the Simple_String at offset 1 and the Complex_String at offset 0 with nothing
/// between them; example: pieces ab and cd give abcd.
/// </summary>
public class Complex_String_2_1 : Complex_String_2 {
	public Complex_String_2_1(Parser yyq) : base(yyq) {
		str = ((Simple_String) (yyq.StackAt(1).m_value)).str + ((Complex_String) (yyq.StackAt(0).m_value)).str;
	}
}

public class Complex_String_3 : Complex_String {
	public Complex_String_3(Parser yyq) : base(yyq) {
	}
	
}

public class Complex_String_4 : Complex_String {
	public Complex_String_4(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// A single Simple_String is the base case of that concatenation.
/// </summary>
public class Complex_String_4_1 : Complex_String_4 {
	public Complex_String_4_1(Parser yyq) : base(yyq) {
		str = ((Simple_String) (yyq.StackAt(0).m_value)).str;
	}
}
public class Simple_String_1 : Simple_String {
	public Simple_String_1(Parser yyq) : base(yyq) {
	}
	
}

public class Simple_String_2 : Simple_String {
	public Simple_String_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Copies the STRING token text unchanged.
/// </summary>
public class Simple_String_2_1 : Simple_String_2 {
	public Simple_String_2_1(Parser yyq) : base(yyq) {
		str = ((STRING) (yyq.StackAt(0).m_value)).str;
	}
}
public class Keyword_1 : Keyword {
	public Keyword_1(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_2 : Keyword {
	public Keyword_2(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// Each Keyword action copies one keyword token's text, which NameString_4_1 uses so keywords can
/// be written as names; this one covers SELECT.
/// </summary>
public class Keyword_2_1 : Keyword_2 {
	public Keyword_2_1(Parser yyq) : base(yyq) {
		str = ((SELECT) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_3 : Keyword {
	public Keyword_3(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_4 : Keyword {
	public Keyword_4(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_4_1 : Keyword_4 {
	public Keyword_4_1(Parser yyq) : base(yyq) {
		str = ((DISTINCT) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_5 : Keyword {
	public Keyword_5(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_6 : Keyword {
	public Keyword_6(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_6_1 : Keyword_6 {
	public Keyword_6_1(Parser yyq) : base(yyq) {
		str = ((FROM) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_7 : Keyword {
	public Keyword_7(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_8 : Keyword {
	public Keyword_8(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_8_1 : Keyword_8 {
	public Keyword_8_1(Parser yyq) : base(yyq) {
		str = ((WHERE) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_9 : Keyword {
	public Keyword_9(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_10 : Keyword {
	public Keyword_10(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_10_1 : Keyword_10 {
	public Keyword_10_1(Parser yyq) : base(yyq) {
		str = ((AND) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_11 : Keyword {
	public Keyword_11(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_12 : Keyword {
	public Keyword_12(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_12_1 : Keyword_12 {
	public Keyword_12_1(Parser yyq) : base(yyq) {
		str = ((IsNull) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_13 : Keyword {
	public Keyword_13(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_14 : Keyword {
	public Keyword_14(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_14_1 : Keyword_14 {
	public Keyword_14_1(Parser yyq) : base(yyq) {
		str = ((OrderBy) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_15 : Keyword {
	public Keyword_15(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_16 : Keyword {
	public Keyword_16(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_16_1 : Keyword_16 {
	public Keyword_16_1(Parser yyq) : base(yyq) {
		str = ((ASC) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_17 : Keyword {
	public Keyword_17(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_18 : Keyword {
	public Keyword_18(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_18_1 : Keyword_18 {
	public Keyword_18_1(Parser yyq) : base(yyq) {
		str = ((DESC) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_19 : Keyword {
	public Keyword_19(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_20 : Keyword {
	public Keyword_20(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_20_1 : Keyword_20 {
	public Keyword_20_1(Parser yyq) : base(yyq) {
		str = ((USING) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_21 : Keyword {
	public Keyword_21(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_22 : Keyword {
	public Keyword_22(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_22_1 : Keyword_22 {
	public Keyword_22_1(Parser yyq) : base(yyq) {
		str = ((FOR) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_23 : Keyword {
	public Keyword_23(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_24 : Keyword {
	public Keyword_24(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_24_1 : Keyword_24 {
	public Keyword_24_1(Parser yyq) : base(yyq) {
		str = ((UPDATE) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_25 : Keyword {
	public Keyword_25(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_26 : Keyword {
	public Keyword_26(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_26_1 : Keyword_26 {
	public Keyword_26_1(Parser yyq) : base(yyq) {
		str = ((SET) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_27 : Keyword {
	public Keyword_27(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_28 : Keyword {
	public Keyword_28(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_28_1 : Keyword_28 {
	public Keyword_28_1(Parser yyq) : base(yyq) {
		str = ((LIKE) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_29 : Keyword {
	public Keyword_29(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_30 : Keyword {
	public Keyword_30(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_30_1 : Keyword_30 {
	public Keyword_30_1(Parser yyq) : base(yyq) {
		str = ((COUNT) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_31 : Keyword {
	public Keyword_31(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_32 : Keyword {
	public Keyword_32(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_32_1 : Keyword_32 {
	public Keyword_32_1(Parser yyq) : base(yyq) {
		str = ((SUM) (yyq.StackAt(0).m_value)).str;
	}
}

public class Keyword_33 : Keyword {
	public Keyword_33(Parser yyq) : base(yyq) {
	}
	
}

public class Keyword_34 : Keyword {
	public Keyword_34(Parser yyq) : base(yyq) {
	}
	
}

/// <summary>
/// IN_KW is the last keyword case and is copied like the others, so it too can serve as a name
/// through NameString_4_1.
/// </summary>
public class Keyword_34_1 : Keyword_34 {
	public Keyword_34_1(Parser yyq) : base(yyq) {
		str = ((IN_KW) (yyq.StackAt(0).m_value)).str;
	}
}
}
