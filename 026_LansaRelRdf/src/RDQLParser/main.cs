/*
 * Semantic-value symbols and reduction actions for an RDQL-style query grammar, plus a lexer
 * wrapper. Each reduction class reads already-built values from the parser stack through StackAt
 * and either stores a combined value in its own fields or writes results straight into the parser,
 * which it casts to syntax. Values flow upward: expressions become Where_Clause lists, namespace
 * declarations are merged into one Hashtable, and the top-level query and body reductions copy the
 * finished lists and flags onto the syntax object. That object is the shared state for one parse,
 * so fields left unset by the matched alternative keep their earlier values.
 */
using System;
using System.Collections;

namespace LansaRel.Rdf.RDQLParser
{
/// <summary>
/// Lexer that builds its token source from yytokens, or takes a ready Tokens instance in the third
/// constructor.
/// </summary>
public class tokens: Lexer
{
	/// <summary>
	/// Without a caller-supplied handler, a new ErrorHandler is built with false as its argument.
	/// </summary>
	public tokens()
		:base( new yytokens(new ErrorHandler(false)) )
	{}
	public tokens( ErrorHandler eh )
		:base( new yytokens(eh) )
	{}
	public tokens( Tokens tks )
		:base( tks )
	{}
}

/// <summary>
/// Symbol classes from here to Namespace_declaration only hold a semantic value; yyname returns the
/// symbol name as a fixed string.
/// </summary>
public class expression: SYMBOL
{
	public string str;
	public override string yyname() { return "expression"; }
	public expression(Parser yyp): base(yyp){}
}

public class Predicate: SYMBOL
{
	public string str;
	public override string yyname() { return "Predicate"; }
	public Predicate(Parser yyp): base(yyp){}
}

public class Ns: SYMBOL
{
	public string str;
	public override string yyname() { return "Ns"; }
	public Ns(Parser yyp): base(yyp){}
}

public class Property: SYMBOL
{
	public string str;
	public override string yyname() { return "Property"; }
	public Property(Parser yyp): base(yyp){}
}

public class filter: SYMBOL
{
	public string str;
	public override string yyname() { return "filter"; }
	public filter(Parser yyp): base(yyp){}
}

public class Keyword: SYMBOL
{
	public string str;
	public override string yyname() { return "Keyword"; }
	public Keyword(Parser yyp): base(yyp){}
}

public class qama_str: SYMBOL
{
	public string str;
	public override string yyname() { return "qama_str"; }
	public qama_str(Parser yyp): base(yyp){}
}

public class NameString: SYMBOL
{
	public string str;
	public override string yyname() { return "NameString"; }
	public NameString(Parser yyp): base(yyp){}
}

public class Complex_String: SYMBOL
{
	public string str;
	public override string yyname() { return "Complex_String"; }
	public Complex_String(Parser yyp): base(yyp){}
}

public class Simple_String: SYMBOL
{
	public string str;
	public override string yyname() { return "Simple_String"; }
	public Simple_String(Parser yyp): base(yyp){}
}

/// <summary>
/// Holds a single variable and value pair, in contrast to Set_Clause and Set_exprs, which hold
/// arrays of each.
/// </summary>
public class Set_expr: SYMBOL
{
	public string variable;
	public string value;
	public override string yyname() { return "Set_expr"; }
	public Set_expr(Parser yyp): base(yyp){}
}

public class order: SYMBOL
{
	public string str;
	public override string yyname() { return "order"; }
	public order(Parser yyp): base(yyp){}
}

/// <summary>
/// List of condition strings, filled from expressions by Where_Clause_2_1 and later copied to
/// syntax.Conditions.
/// </summary>
public class Where_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Where_Clause"; }
	public Where_Clause(Parser yyp): base(yyp){}
}

public class And_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "And_Clause"; }
	public And_Clause(Parser yyp): base(yyp){}
}

public class expressions: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "expressions"; }
	public expressions(Parser yyp): base(yyp){}
}

public class IsNull_Cluse: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "IsNull_Cluse"; }
	public IsNull_Cluse(Parser yyp): base(yyp){}
}

public class Optional_Stmt: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Optional_Stmt"; }
	public Optional_Stmt(Parser yyp): base(yyp){}
}

public class Select_Query: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Select_Query"; }
	public Select_Query(Parser yyp): base(yyp){}
}

public class Select_Body: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Select_Body"; }
	public Select_Body(Parser yyp): base(yyp){}
}

public class Update_Query: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Update_Query"; }
	public Update_Query(Parser yyp): base(yyp){}
}

public class Vars: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Vars"; }
	public Vars(Parser yyp): base(yyp){}
}

public class OrVars: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "OrVars"; }
	public OrVars(Parser yyp): base(yyp){}
}

public class Select_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Select_Clause"; }
	public Select_Clause(Parser yyp): base(yyp){}
}

public class documentIDs: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "documentIDs"; }
	public documentIDs(Parser yyp): base(yyp){}
}

public class From_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "From_Clause"; }
	public From_Clause(Parser yyp): base(yyp){}
}

public class Update_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "Update_Clause"; }
	public Update_Clause(Parser yyp): base(yyp){}
}

public class filters: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "filters"; }
	public filters(Parser yyp): base(yyp){}
}

/// <summary>
/// Update_Query reductions copy variables into Select_Vars and values into SetValues, so the two
/// arrays are read separately.
/// </summary>
public class Set_Clause: SYMBOL
{
	public string[] variables;
	public string[] values;
	public override string yyname() { return "Set_Clause"; }
	public Set_Clause(Parser yyp): base(yyp){}
}

public class Set_exprs: SYMBOL
{
	public string[] variables;
	public string[] values;
	public override string yyname() { return "Set_exprs"; }
	public Set_exprs(Parser yyp): base(yyp){}
}

public class OrderBy_Clause: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "OrderBy_Clause"; }
	public OrderBy_Clause(Parser yyp): base(yyp){}
}

public class orders: SYMBOL
{
	public string[] strs;
	public override string yyname() { return "orders"; }
	public orders(Parser yyp): base(yyp){}
}

/// <summary>
/// Maps each declared NameString to its NAMESPACE string, built by the Namespace_declarations
/// reductions.
/// </summary>
public class Namespace_declarations: SYMBOL
{
	public Hashtable ns;
	public override string yyname() { return "Namespace_declarations"; }
	public Namespace_declarations(Parser yyp): base(yyp){}
}

public class Using_Clause: SYMBOL
{
	public Hashtable ns;
	public override string yyname() { return "Using_Clause"; }
	public Using_Clause(Parser yyp): base(yyp){}
}

/// <summary>
/// ns receives the NameString text and decl the NAMESPACE text in Namespace_declaration_2_1.
/// </summary>
public class Namespace_declaration: SYMBOL
{
	public string ns;
	public string decl;
	public override string yyname() { return "Namespace_declaration"; }
	public Namespace_declaration(Parser yyp): base(yyp){}
}

/// <summary>
/// Carries no value field of its own.
/// </summary>
public class RDQL: SYMBOL
{
	public RDQL(Parser yyq): base(yyq){}
	public override string yyname() { return "RDQL"; }
}


/// <summary>
/// Bodiless subclasses like this one add no behavior; only constructors that read the stack produce
/// values.
/// </summary>
public class Select_Query_1: Select_Query
{
	public Select_Query_1(Parser yyq): base(yyq){}
}


public class Select_Query_2: Select_Query
{
	public Select_Query_2(Parser yyq): base(yyq){}
}


public class Select_Query_2_1: Select_Query_2
{
	/// <summary>
	/// Appends the selected variables to Select_Vars rather than replacing them, so any entries
	/// already in that list stay; Sources is replaced by the FROM list. The select clause sits two
	/// positions below the top and the from clause one below.
	/// </summary>
	public Select_Query_2_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Select_Vars.AddRange( ((Select_Clause)yyq.StackAt(2).m_value).strs );
		sx.Sources = ((From_Clause)yyq.StackAt(1).m_value).strs;
	}
}


public class Select_Body_1: Select_Body
{
	public Select_Body_1(Parser yyq): base(yyq){}
}


public class Select_Body_2: Select_Body
{
	public Select_Body_2(Parser yyq): base(yyq){}
}


public class Select_Body_2_1: Select_Body_2
{
	/// <summary>
	/// Conditions come from the Where_Clause at offset 3 and the namespace table from the
	/// Using_Clause on top; the two symbols between are not read here.
	/// </summary>
	public Select_Body_2_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Conditions = ((Where_Clause)yyq.StackAt(3).m_value).strs;
		sx.ns = ((Using_Clause)yyq.StackAt(0).m_value).ns;
	}
}


public class Select_Body_3: Select_Body
{
	public Select_Body_3(Parser yyq): base(yyq){}
}


public class Select_Body_4: Select_Body
{
	public Select_Body_4(Parser yyq): base(yyq){}
}


public class Select_Body_4_1: Select_Body_4
{
	/// <summary>
	/// Same as Select_Body_2_1 but with one fewer symbol between, so the Where_Clause is at offset
	/// 2.
	/// </summary>
	public Select_Body_4_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Conditions = ((Where_Clause)yyq.StackAt(2).m_value).strs;
		sx.ns = ((Using_Clause)yyq.StackAt(0).m_value).ns;
	}
}


public class Select_Clause_1: Select_Clause
{
	public Select_Clause_1(Parser yyq): base(yyq){}
}


public class Select_Clause_2: Select_Clause
{
	public Select_Clause_2(Parser yyq): base(yyq){}
}


public class Select_Clause_2_1: Select_Clause_2
{
	/// <summary>
	/// A single ID with the distinct flag; the strs array always has exactly one element here.
	/// </summary>
	public Select_Clause_2_1(Parser yyq): base(yyq)
	{
		strs = new string[]{ ((ID)yyq.StackAt(0).m_value).str };
		((syntax)yyq).IsDistinct = true;
	}
}


public class Select_Clause_3: Select_Clause
{
	public Select_Clause_3(Parser yyq): base(yyq){}
}


public class Select_Clause_4: Select_Clause
{
	public Select_Clause_4(Parser yyq): base(yyq){}
}


public class Select_Clause_4_1: Select_Clause_4
{
	/// <summary>
	/// The ID sits two positions below the top, so two later symbols are skipped; sets both
	/// IsDistinct and IsCount.
	/// </summary>
	public Select_Clause_4_1(Parser yyq): base(yyq)
	{
		strs = new string[]{ ((ID)yyq.StackAt(2).m_value).str };
		((syntax)yyq).IsDistinct = true;
		((syntax)yyq).IsCount = true;
	}
}


public class Select_Clause_5: Select_Clause
{
	public Select_Clause_5(Parser yyq): base(yyq){}
}


public class Select_Clause_6: Select_Clause
{
	public Select_Clause_6(Parser yyq): base(yyq){}
}


public class Select_Clause_6_1: Select_Clause_6
{
	/// <summary>
	/// Count with no named variable: strs is an empty array rather than null, so consumers can
	/// iterate it directly.
	/// </summary>
	public Select_Clause_6_1(Parser yyq): base(yyq)
	{
		strs = new string[0];
		((syntax)yyq).IsCount = true;
	}
}


public class Select_Clause_7: Select_Clause
{
	public Select_Clause_7(Parser yyq): base(yyq){}
}


public class Select_Clause_8: Select_Clause
{
	public Select_Clause_8(Parser yyq): base(yyq){}
}


public class Select_Clause_8_1: Select_Clause_8
{
	/// <summary>
	/// Single ID marked as a sum; IsDistinct and IsCount are left untouched.
	/// </summary>
	public Select_Clause_8_1(Parser yyq): base(yyq)
	{
		strs = new string[]{ ((ID)yyq.StackAt(0).m_value).str };
		((syntax)yyq).IsSum = true;
	}
}


public class Select_Clause_9: Select_Clause
{
	public Select_Clause_9(Parser yyq): base(yyq){}
}


public class Select_Clause_10: Select_Clause
{
	public Select_Clause_10(Parser yyq): base(yyq){}
}


public class Select_Clause_10_1: Select_Clause_10
{
	/// <summary>
	/// Plain variable list, passed through without setting any flag.
	/// </summary>
	public Select_Clause_10_1(Parser yyq): base(yyq)
	{
		strs = ((Vars)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_1: Optional_Stmt
{
	public Optional_Stmt_1(Parser yyq): base(yyq){}
}


public class Optional_Stmt_2: Optional_Stmt
{
	public Optional_Stmt_2(Parser yyq): base(yyq){}
}


/// <summary>
/// Each Optional_Stmt reduction below writes only the parts present in its alternative; syntax
/// fields it skips (Filters, NullLiterals, OrderBys) are not reset.
/// </summary>
public class Optional_Stmt_2_1: Optional_Stmt_2
{
	/// <summary>
	/// All three parts present: filters at offset 2, null checks at 1, ordering on top.
	/// </summary>
	public Optional_Stmt_2_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Filters = ((And_Clause)yyq.StackAt(2).m_value).strs;
		sx.NullLiterals = ((IsNull_Cluse)yyq.StackAt(1).m_value).strs;
		sx.OrderBys = ((OrderBy_Clause)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_3: Optional_Stmt
{
	public Optional_Stmt_3(Parser yyq): base(yyq){}
}


public class Optional_Stmt_4: Optional_Stmt
{
	public Optional_Stmt_4(Parser yyq): base(yyq){}
}


public class Optional_Stmt_4_1: Optional_Stmt_4
{
	/// <summary>
	/// Filters and null checks, no ordering.
	/// </summary>
	public Optional_Stmt_4_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Filters = ((And_Clause)yyq.StackAt(1).m_value).strs;
		sx.NullLiterals = ((IsNull_Cluse)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_5: Optional_Stmt
{
	public Optional_Stmt_5(Parser yyq): base(yyq){}
}


public class Optional_Stmt_6: Optional_Stmt
{
	public Optional_Stmt_6(Parser yyq): base(yyq){}
}


public class Optional_Stmt_6_1: Optional_Stmt_6
{
	/// <summary>
	/// Filters and ordering, no null checks.
	/// </summary>
	public Optional_Stmt_6_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Filters = ((And_Clause)yyq.StackAt(1).m_value).strs;
		sx.OrderBys = ((OrderBy_Clause)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_7: Optional_Stmt
{
	public Optional_Stmt_7(Parser yyq): base(yyq){}
}


public class Optional_Stmt_8: Optional_Stmt
{
	public Optional_Stmt_8(Parser yyq): base(yyq){}
}


public class Optional_Stmt_8_1: Optional_Stmt_8
{
	/// <summary>
	/// Null checks and ordering, no filters.
	/// </summary>
	public Optional_Stmt_8_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.NullLiterals = ((IsNull_Cluse)yyq.StackAt(1).m_value).strs;
		sx.OrderBys = ((OrderBy_Clause)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_9: Optional_Stmt
{
	public Optional_Stmt_9(Parser yyq): base(yyq){}
}


public class Optional_Stmt_10: Optional_Stmt
{
	public Optional_Stmt_10(Parser yyq): base(yyq){}
}


public class Optional_Stmt_10_1: Optional_Stmt_10
{
	/// <summary>
	/// Only null checks.
	/// </summary>
	public Optional_Stmt_10_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.NullLiterals = ((IsNull_Cluse)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_11: Optional_Stmt
{
	public Optional_Stmt_11(Parser yyq): base(yyq){}
}


public class Optional_Stmt_12: Optional_Stmt
{
	public Optional_Stmt_12(Parser yyq): base(yyq){}
}


public class Optional_Stmt_12_1: Optional_Stmt_12
{
	/// <summary>
	/// Only filters.
	/// </summary>
	public Optional_Stmt_12_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.Filters = ((And_Clause)yyq.StackAt(0).m_value).strs;
	}
}


public class Optional_Stmt_13: Optional_Stmt
{
	public Optional_Stmt_13(Parser yyq): base(yyq){}
}


public class Optional_Stmt_14: Optional_Stmt
{
	public Optional_Stmt_14(Parser yyq): base(yyq){}
}


public class Optional_Stmt_14_1: Optional_Stmt_14
{
	/// <summary>
	/// Only ordering.
	/// </summary>
	public Optional_Stmt_14_1(Parser yyq): base(yyq)
	{
		syntax sx = (syntax)yyq;
		sx.OrderBys = ((OrderBy_Clause)yyq.StackAt(0).m_value).strs;
	}
}


public class From_Clause_1: From_Clause
{
	public From_Clause_1(Parser yyq): base(yyq){}
}


public class From_Clause_2: From_Clause
{
	public From_Clause_2(Parser yyq): base(yyq){}
}


public class From_Clause_2_1: From_Clause_2
{
	/// <summary>
	/// Passes the document ID list through unchanged as the source list.
	/// </summary>
	public From_Clause_2_1(Parser yyq): base(yyq)
	{
		strs = ((documentIDs)yyq.StackAt(0).m_value).strs;
	}
}


public class Where_Clause_1: Where_Clause
{
	public Where_Clause_1(Parser yyq): base(yyq){}
}


public class Where_Clause_2: Where_Clause
{
	public Where_Clause_2(Parser yyq): base(yyq){}
}


public class Where_Clause_2_1: Where_Clause_2
{
	/// <summary>
	/// The Where_Clause shares the expressions array instead of copying it.
	/// </summary>
	public Where_Clause_2_1(Parser yyq): base(yyq)
	{
		strs = ((expressions)yyq.StackAt(0).m_value).strs;
	}
}


public class And_Clause_1: And_Clause
{
	public And_Clause_1(Parser yyq): base(yyq){}
}


public class And_Clause_2: And_Clause
{
	public And_Clause_2(Parser yyq): base(yyq){}
}


public class And_Clause_2_1: And_Clause_2
{
	/// <summary>
	/// Besides passing the filter list through, marks on the parser that an AND part was seen.
	/// </summary>
	public And_Clause_2_1(Parser yyq): base(yyq)
	{
		strs = ((filters)yyq.StackAt(0).m_value).strs;
		((syntax)yyq).IsAndExist = true;
	}
}


public class IsNull_Cluse_1: IsNull_Cluse
{
	public IsNull_Cluse_1(Parser yyq): base(yyq){}
}


public class IsNull_Cluse_2: IsNull_Cluse
{
	public IsNull_Cluse_2(Parser yyq): base(yyq){}
}


public class IsNull_Cluse_2_1: IsNull_Cluse_2
{
	/// <summary>
	/// Null checks on a plain variable list; IsNullsORed stays as it was.
	/// </summary>
	public IsNull_Cluse_2_1(Parser yyq): base(yyq)
	{
		strs = ((Vars)yyq.StackAt(0).m_value).strs;
		((syntax)yyq).IsNullExist = true;
	}
}


public class IsNull_Cluse_3: IsNull_Cluse
{
	public IsNull_Cluse_3(Parser yyq): base(yyq){}
}


public class IsNull_Cluse_4: IsNull_Cluse
{
	public IsNull_Cluse_4(Parser yyq): base(yyq){}
}


public class IsNull_Cluse_4_1: IsNull_Cluse_4
{
	/// <summary>
	/// Null checks joined by OR, so both IsNullExist and IsNullsORed are set.
	/// </summary>
	public IsNull_Cluse_4_1(Parser yyq): base(yyq)
	{
		strs = ((OrVars)yyq.StackAt(0).m_value).strs;
		((syntax)yyq).IsNullExist = true;
		((syntax)yyq).IsNullsORed = true;
	}
}


public class OrderBy_Clause_1: OrderBy_Clause
{
	public OrderBy_Clause_1(Parser yyq): base(yyq){}
}


public class OrderBy_Clause_2: OrderBy_Clause
{
	public OrderBy_Clause_2(Parser yyq): base(yyq){}
}


public class OrderBy_Clause_2_1: OrderBy_Clause_2
{
	/// <summary>
	/// Passes the ordering list through.
	/// </summary>
	public OrderBy_Clause_2_1(Parser yyq): base(yyq)
	{
		strs = ((orders)yyq.StackAt(0).m_value).strs;
	}
}


public class Using_Clause_1: Using_Clause
{
	public Using_Clause_1(Parser yyq): base(yyq){}
}


public class Using_Clause_2: Using_Clause
{
	public Using_Clause_2(Parser yyq): base(yyq){}
}


public class Using_Clause_2_1: Using_Clause_2
{
	/// <summary>
	/// Shares the Hashtable built by Namespace_declarations rather than copying it.
	/// </summary>
	public Using_Clause_2_1(Parser yyq): base(yyq)
	{
		ns = ((Namespace_declarations)yyq.StackAt(0).m_value).ns;
	}
}


public class expressions_1: expressions
{
	public expressions_1(Parser yyq): base(yyq){}
}


public class expressions_2: expressions
{
	public expressions_2(Parser yyq): base(yyq){}
}


/// <summary>
/// Prepends one expression to an already-built list, producing a new array each time.
/// </summary>
public class expressions_2_1: expressions_2
{
	public expressions_2_1(Parser yyq): base(yyq)
	{
		// One slot larger than the tail; for a tail of two strings the new array has length 3.
		strs = new string[((expressions)yyq.StackAt(0).m_value).strs.Length + 1];
		// The expression at offset 2 becomes element 0 and the tail list at offset 0 is copied
		// into slots 1 and 2, keeping source order.
		strs[0] = ((expression)yyq.StackAt(2).m_value).str;
		((expressions)yyq.StackAt(0).m_value).strs.CopyTo( strs, 1 );
	}
}


public class expressions_3: expressions
{
	public expressions_3(Parser yyq): base(yyq){}
}


public class expressions_4: expressions
{
	public expressions_4(Parser yyq): base(yyq){}
}


public class expressions_4_1: expressions_4
{
	public expressions_4_1(Parser yyq): base(yyq)
	{
		// Base case of the list: a one-element array holding the single expression.
		strs = new string[] {((expression)yyq.StackAt(0).m_value).str};
	}
}


public class Namespace_declarations_1: Namespace_declarations
{
	public Namespace_declarations_1(Parser yyq): base(yyq){}
}


public class Namespace_declarations_2: Namespace_declarations
{
	public Namespace_declarations_2(Parser yyq): base(yyq){}
}


public class Namespace_declarations_2_1: Namespace_declarations_2
{
	/// <summary>
	/// Adds one declaration to the table built for the rest of the list, so one Hashtable instance
	/// grows and is reused.
	/// </summary>
	public Namespace_declarations_2_1(Parser yyq): base(yyq)
	{
		ns = ((Namespace_declarations)yyq.StackAt(0).m_value).ns;
		// Hashtable.Add throws ArgumentException if the same NameString is declared twice, and
		// ArgumentNullException on a null key.
		ns.Add( ((Namespace_declaration)yyq.StackAt(2).m_value).ns, ((Namespace_declaration)yyq.StackAt(2).m_value).decl );
	}
}


public class Namespace_declarations_3: Namespace_declarations
{
	public Namespace_declarations_3(Parser yyq): base(yyq){}
}


public class Namespace_declarations_4: Namespace_declarations
{
	public Namespace_declarations_4(Parser yyq): base(yyq){}
}


public class Namespace_declarations_4_1: Namespace_declarations_4
{
	/// <summary>
	/// Base case: a fresh Hashtable holding only the one declaration.
	/// </summary>
	public Namespace_declarations_4_1(Parser yyq): base(yyq)
	{
		ns = new Hashtable();
		ns.Add( ((Namespace_declaration)yyq.StackAt(0).m_value).ns, ((Namespace_declaration)yyq.StackAt(0).m_value).decl );
	}
}


public class Namespace_declaration_1: Namespace_declaration
{
	public Namespace_declaration_1(Parser yyq): base(yyq){}
}


public class Namespace_declaration_2: Namespace_declaration
{
	public Namespace_declaration_2(Parser yyq): base(yyq){}
}


public class Namespace_declaration_2_1: Namespace_declaration_2
{
	/// <summary>
	/// The NameString at offset 4 and the NAMESPACE at offset 1 are read; the symbols between and
	/// on top are not.
	/// </summary>
	public Namespace_declaration_2_1(Parser yyq): base(yyq)
	{
		ns = ((NameString)yyq.StackAt(4).m_value).str;
		decl = ((NAMESPACE)yyq.StackAt(1).m_value).str;
	}
}


/// <summary>
/// Symbol with no value field; only its name is defined.
/// </summary>
public class bns_NameSpace: SYMBOL
{
	public bns_NameSpace(Parser yyq): base(yyq){}
	public override string yyname(){return "bns_NameSpace";}
}


public class ans_NameSpace: SYMBOL
{
	public ans_NameSpace(Parser yyq): base(yyq){}
	public override string yyname(){return "ans_NameSpace";}
}


public class Update_Query_1: Update_Query
{
	public Update_Query_1(Parser yyq): base(yyq){}
}


public class Update_Query_2: Update_Query
{
	public Update_Query_2(Parser yyq): base(yyq){}
}


public class Update_Query_2_1: Update_Query_2
{
	/// <summary>
	/// Fills the parser for an update with an AND part. Offsets from the top: 6 update target, 5
	/// set clause, 3 where, 2 and, 0 using. Set variables are appended to Select_Vars, while
	/// SetValues, Sources, Conditions, Filters and ns are replaced, and IsUpdate is set.
	/// </summary>
	public Update_Query_2_1(Parser yyq): base(yyq)
	{
		((syntax)yyq).Select_Vars.AddRange( ((Set_Clause)yyq.StackAt(5).m_value).variables );
		((syntax)yyq).SetValues = ((Set_Clause)yyq.StackAt(5).m_value).values;
		((syntax)yyq).Sources = ((Update_Clause)yyq.StackAt(6).m_value).strs;
		((syntax)yyq).Conditions = ((Where_Clause)yyq.StackAt(3).m_value).strs;
		((syntax)yyq).Filters = ((And_Clause)yyq.StackAt(2).m_value).strs;
		((syntax)yyq).ns = ((Using_Clause)yyq.StackAt(0).m_value).ns;
		((syntax)yyq).IsUpdate = true;
	}
}


public class Update_Query_3: Update_Query
{
	public Update_Query_3(Parser yyq): base(yyq){}
}


public class Update_Query_4: Update_Query
{
	public Update_Query_4(Parser yyq): base(yyq){}
}


public class Update_Query_4_1: Update_Query_4
{
	/// <summary>
	/// Same as Update_Query_2_1 without the AND part, so every offset above the using clause shifts
	/// down by one and Filters is left untouched.
	/// </summary>
	public Update_Query_4_1(Parser yyq): base(yyq)
	{
		((syntax)yyq).Select_Vars.AddRange( ((Set_Clause)yyq.StackAt(4).m_value).variables );
		((syntax)yyq).SetValues = ((Set_Clause)yyq.StackAt(4).m_value).values;
		((syntax)yyq).Sources = ((Update_Clause)yyq.StackAt(5).m_value).strs;
		((syntax)yyq).Conditions = ((Where_Clause)yyq.StackAt(2).m_value).strs;
		((syntax)yyq).ns = ((Using_Clause)yyq.StackAt(0).m_value).ns;
		((syntax)yyq).IsUpdate = true;
	}
}


public class Update_Clause_1: Update_Clause
{
	public Update_Clause_1(Parser yyq): base(yyq){}
}
}
