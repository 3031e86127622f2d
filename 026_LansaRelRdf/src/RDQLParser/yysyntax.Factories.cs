/*
 * Builds objects of the yysyntax symbol classes when asked. Each static factory takes the running
 * CSTLib.Parser, passes it unchanged to one class's constructor, and returns the new instance
 * typed as object. The factories keep no state and never read the parser themselves, so the order
 * of calls does not matter here. Every call allocates a separate object. Four nested subclasses at
 * the end add no members; they differ from ans_NameSpace, bns_NameSpace and RDQL only in runtime
 * type, and their factories build them the same way.
 */
using System;
using CSTLib;
 
namespace LansaRel.Rdf.RDQLParser
{
	public partial class yysyntax : CSTLib.Symbols
	{
		/// <summary>
		/// This is the pattern every factory below repeats. The parser is forwarded untouched, and
		/// nothing is checked, cached or caught. Null input, exceptions and side effects are
		/// whatever the IsNull_Cluse_2_1 constructor does with yyp. Because the result is typed
		/// object, the caller must cast, as in (IsNull_Cluse_2_1)IsNull_Cluse_2_1_factory(p).
		/// Casting to an unrelated type throws InvalidCastException.
		/// </summary>
		public static object IsNull_Cluse_2_1_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_2_1(yyp);
		}
		/// <summary>
		/// Property, Property_1, Property_2 and Property_2_1 are four separate types with four
		/// separate factories. Nothing here relates them to one another, so a caller should not
		/// expect an object from one factory to cast to another's type.
		/// </summary>
		public static object Property_factory(CSTLib.Parser yyp)
		{
			return new Property(yyp);
		}
		/// <summary>
		/// The Complex_String family has factories for the base type, Complex_String_1 to
		/// Complex_String_4, plus Complex_String_2_1 and Complex_String_4_1. That is seven in all,
		/// scattered through the class rather than grouped, so search for the type name plus
		/// _factory to find one.
		/// </summary>
		public static object Complex_String_1_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_1(yyp);
		}
		public static object Set_exprs_4_1_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_4_1(yyp);
		}
		/// <summary>
		/// The Namespace_declarations family follows the same layout as Complex_String: the base,
		/// _1 to _4, then _2_1 and _4_1. The singular Namespace_declaration family further down is
		/// a different set of types with only _1, _2 and _2_1.
		/// </summary>
		public static object Namespace_declarations_4_1_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_4_1(yyp);
		}
		/// <summary>
		/// filters has the base type, filters_1 to filters_4, filters_2_1 and this filters_4_1. It
		/// is distinct from the much larger filter family, whose factories begin with filter_ and
		/// run up to filter_20_1.
		/// </summary>
		public static object filters_4_1_factory(CSTLib.Parser yyp)
		{
			return new filters_4_1(yyp);
		}
		/// <summary>
		/// The order family has the base type, order_1 to order_6, and order_2_1, order_4_1 and
		/// order_6_1. The orders family (plural) is separate, with orders_1 to orders_4 plus
		/// orders_2_1 and orders_4_1.
		/// </summary>
		public static object order_factory(CSTLib.Parser yyp)
		{
			return new order(yyp);
		}
		public static object Property_2_1_factory(CSTLib.Parser yyp)
		{
			return new Property_2_1(yyp);
		}
		public static object Set_expr_factory(CSTLib.Parser yyp)
		{
			return new Set_expr(yyp);
		}
		public static object orders_3_factory(CSTLib.Parser yyp)
		{
			return new orders_3(yyp);
		}
		/// <summary>
		/// Keyword_10_1 and Keyword_10 are built by two independent factories, and neither calls
		/// the other. A new numbered variant needs its own method like this one. It should be named
		/// as the type plus _factory to match the rest.
		/// </summary>
		public static object Keyword_10_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_10_1(yyp);
		}
		public static object Keyword_12_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_12_1(yyp);
		}
		public static object filter_factory(CSTLib.Parser yyp)
		{
			return new filter(yyp);
		}
		/// <summary>
		/// filter_14_1 belongs to the filter family, which has the base type, filter_1 through
		/// filter_20, and ten _1 variants. Those variants are on the even numbers only: filter_2_1,
		/// filter_4_1, and so on through filter_20_1, giving 31 filter factories in all.
		/// </summary>
		public static object filter_14_1_factory(CSTLib.Parser yyp)
		{
			return new filter_14_1(yyp);
		}
		public static object Select_Clause_4_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_4(yyp);
		}
		public static object Keyword_33_factory(CSTLib.Parser yyp)
		{
			return new Keyword_33(yyp);
		}
		/// <summary>
		/// Select_Clause_1 through Select_Clause_10 each have a factory. The _1 variants here sit
		/// only on even numbers: Select_Clause_2_1, _4_1, _6_1, _8_1 and _10_1. Counting the base
		/// Select_Clause, that makes 16 factories for the family.
		/// </summary>
		public static object Select_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_1(yyp);
		}
		public static object OrVars_1_factory(CSTLib.Parser yyp)
		{
			return new OrVars_1(yyp);
		}
		public static object Update_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new Update_Clause_2_1(yyp);
		}
		public static object OrderBy_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new OrderBy_Clause_2_1(yyp);
		}
		public static object orders_factory(CSTLib.Parser yyp)
		{
			return new orders(yyp);
		}
		public static object Using_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new Using_Clause_1(yyp);
		}
		public static object order_3_factory(CSTLib.Parser yyp)
		{
			return new order_3(yyp);
		}
		public static object order_2_factory(CSTLib.Parser yyp)
		{
			return new order_2(yyp);
		}
		public static object Using_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new Using_Clause_2(yyp);
		}
		/// <summary>
		/// Optional_Stmt has the base type and Optional_Stmt_1 through Optional_Stmt_14. It also
		/// has seven _1 variants, on the even numbers 2, 4, 6, 8, 10, 12 and 14, of which this is
		/// the last. That is 22 factories in all.
		/// </summary>
		public static object Optional_Stmt_14_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_14_1(yyp);
		}
		public static object filter_14_factory(CSTLib.Parser yyp)
		{
			return new filter_14(yyp);
		}
		public static object filters_2_factory(CSTLib.Parser yyp)
		{
			return new filters_2(yyp);
		}
		public static object filter_16_factory(CSTLib.Parser yyp)
		{
			return new filter_16(yyp);
		}
		public static object Keyword_5_factory(CSTLib.Parser yyp)
		{
			return new Keyword_5(yyp);
		}
		public static object Vars_2_1_factory(CSTLib.Parser yyp)
		{
			return new Vars_2_1(yyp);
		}
		public static object filters_factory(CSTLib.Parser yyp)
		{
			return new filters(yyp);
		}
		public static object Keyword_24_factory(CSTLib.Parser yyp)
		{
			return new Keyword_24(yyp);
		}
		public static object order_6_1_factory(CSTLib.Parser yyp)
		{
			return new order_6_1(yyp);
		}
		/// <summary>
		/// The name is written as yysyntax.ans_NameSpace_1 because it is the nested class declared
		/// at the end of this class. Inside yysyntax, the unqualified name resolves to the same
		/// type. The result is an ans_NameSpace_1 and therefore also passes an is ans_NameSpace
		/// test.
		/// </summary>
		public static object ans_NameSpace_1_factory(CSTLib.Parser yyp)
		{
			return new yysyntax.ans_NameSpace_1(yyp);
		}
		public static object Keyword_21_factory(CSTLib.Parser yyp)
		{
			return new Keyword_21(yyp);
		}
		public static object Optional_Stmt_6_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_6_1(yyp);
		}
		public static object Optional_Stmt_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt(yyp);
		}
		/// <summary>
		/// qama_str has the base type, qama_str_1 to qama_str_4, qama_str_2_1 and qama_str_4_1.
		/// Like the rest, this call builds a fresh object every time, so two calls with the same
		/// parser give two distinct instances that compare unequal by reference.
		/// </summary>
		public static object qama_str_factory(CSTLib.Parser yyp)
		{
			return new qama_str(yyp);
		}
		public static object expression_1_factory(CSTLib.Parser yyp)
		{
			return new expression_1(yyp);
		}
		public static object Optional_Stmt_4_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_4_1(yyp);
		}
		public static object Keyword_15_factory(CSTLib.Parser yyp)
		{
			return new Keyword_15(yyp);
		}
		public static object Ns_factory(CSTLib.Parser yyp)
		{
			return new Ns(yyp);
		}
		public static object Namespace_declarations_3_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_3(yyp);
		}
		public static object Keyword_10_factory(CSTLib.Parser yyp)
		{
			return new Keyword_10(yyp);
		}
		public static object Namespace_declarations_1_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_1(yyp);
		}
		public static object Keyword_12_factory(CSTLib.Parser yyp)
		{
			return new Keyword_12(yyp);
		}
		public static object Set_expr_2_factory(CSTLib.Parser yyp)
		{
			return new Set_expr_2(yyp);
		}
		public static object Set_expr_1_factory(CSTLib.Parser yyp)
		{
			return new Set_expr_1(yyp);
		}
		public static object Predicate_factory(CSTLib.Parser yyp)
		{
			return new Predicate(yyp);
		}
		public static object qama_str_4_1_factory(CSTLib.Parser yyp)
		{
			return new qama_str_4_1(yyp);
		}
		public static object Using_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new Using_Clause_2_1(yyp);
		}
		public static object Optional_Stmt_12_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_12_1(yyp);
		}
		public static object expressions_2_1_factory(CSTLib.Parser yyp)
		{
			return new expressions_2_1(yyp);
		}
		public static object Keyword_28_factory(CSTLib.Parser yyp)
		{
			return new Keyword_28(yyp);
		}
		/// <summary>
		/// The new And_Clause receives no context beyond the parser object. Whatever position,
		/// tokens or values it needs must be read from yyp by its own constructor, since this
		/// method supplies nothing else.
		/// </summary>
		public static object And_Clause_factory(CSTLib.Parser yyp)
		{
			return new And_Clause(yyp);
		}
		public static object filter_12_1_factory(CSTLib.Parser yyp)
		{
			return new filter_12_1(yyp);
		}
		public static object documentIDs_6_1_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_6_1(yyp);
		}
		public static object Select_Clause_10_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_10_1(yyp);
		}
		public static object Optional_Stmt_10_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_10_1(yyp);
		}
		public static object filter_20_factory(CSTLib.Parser yyp)
		{
			return new filter_20(yyp);
		}
		public static object Optional_Stmt_8_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_8(yyp);
		}
		public static object Optional_Stmt_9_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_9(yyp);
		}
		public static object Select_Clause_10_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_10(yyp);
		}
		public static object Complex_String_2_1_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_2_1(yyp);
		}
		public static object expression_2_1_factory(CSTLib.Parser yyp)
		{
			return new expression_2_1(yyp);
		}
		public static object Complex_String_4_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_4(yyp);
		}
		public static object Optional_Stmt_2_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_2(yyp);
		}
		public static object Optional_Stmt_3_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_3(yyp);
		}
		public static object Optional_Stmt_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_1(yyp);
		}
		public static object Optional_Stmt_6_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_6(yyp);
		}
		public static object Optional_Stmt_7_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_7(yyp);
		}
		public static object Optional_Stmt_4_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_4(yyp);
		}
		public static object Where_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new Where_Clause_2_1(yyp);
		}
		public static object orders_2_factory(CSTLib.Parser yyp)
		{
			return new orders_2(yyp);
		}
		public static object Select_Body_2_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_2_1(yyp);
		}
		public static object orders_4_factory(CSTLib.Parser yyp)
		{
			return new orders_4(yyp);
		}
		public static object Keyword_19_factory(CSTLib.Parser yyp)
		{
			return new Keyword_19(yyp);
		}
		public static object Update_Query_3_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_3(yyp);
		}
		public static object Update_Query_2_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_2(yyp);
		}
		public static object Update_Query_4_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_4(yyp);
		}
		public static object Keyword_34_factory(CSTLib.Parser yyp)
		{
			return new Keyword_34(yyp);
		}
		public static object Keyword_20_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_20_1(yyp);
		}
		/// <summary>
		/// If yyp is null, it is still passed on. Whether that throws depends entirely on the
		/// OrVars constructor, because this method does not inspect the argument. The same holds
		/// for every factory in the class.
		/// </summary>
		public static object OrVars_factory(CSTLib.Parser yyp)
		{
			return new OrVars(yyp);
		}
		public static object Keyword_30_factory(CSTLib.Parser yyp)
		{
			return new Keyword_30(yyp);
		}
		public static object Ns_1_factory(CSTLib.Parser yyp)
		{
			return new Ns_1(yyp);
		}
		public static object NameString_factory(CSTLib.Parser yyp)
		{
			return new NameString(yyp);
		}
		public static object Set_Clause_factory(CSTLib.Parser yyp)
		{
			return new Set_Clause(yyp);
		}
		public static object filter_17_factory(CSTLib.Parser yyp)
		{
			return new filter_17(yyp);
		}
		public static object filter_10_factory(CSTLib.Parser yyp)
		{
			return new filter_10(yyp);
		}
		public static object Namespace_declaration_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declaration(yyp);
		}
		public static object NameString_4_factory(CSTLib.Parser yyp)
		{
			return new NameString_4(yyp);
		}
		/// <summary>
		/// The IsNull_Cluse family has the base type, IsNull_Cluse_1 to IsNull_Cluse_4,
		/// IsNull_Cluse_2_1 and IsNull_Cluse_4_1. The names are used as they stand. Renaming a type
		/// also means renaming its factory to keep the type-plus-_factory pattern.
		/// </summary>
		public static object IsNull_Cluse_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse(yyp);
		}
		public static object Simple_String_factory(CSTLib.Parser yyp)
		{
			return new Simple_String(yyp);
		}
		public static object expressions_4_1_factory(CSTLib.Parser yyp)
		{
			return new expressions_4_1(yyp);
		}
		public static object order_1_factory(CSTLib.Parser yyp)
		{
			return new order_1(yyp);
		}
		public static object filter_18_factory(CSTLib.Parser yyp)
		{
			return new filter_18(yyp);
		}
		public static object order_6_factory(CSTLib.Parser yyp)
		{
			return new order_6(yyp);
		}
		public static object order_5_factory(CSTLib.Parser yyp)
		{
			return new order_5(yyp);
		}
		public static object order_4_factory(CSTLib.Parser yyp)
		{
			return new order_4(yyp);
		}
		public static object From_Clause_factory(CSTLib.Parser yyp)
		{
			return new From_Clause(yyp);
		}
		public static object orders_4_1_factory(CSTLib.Parser yyp)
		{
			return new orders_4_1(yyp);
		}
		public static object Keyword_7_factory(CSTLib.Parser yyp)
		{
			return new Keyword_7(yyp);
		}
		public static object Update_Query_2_1_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_2_1(yyp);
		}
		public static object filters_3_factory(CSTLib.Parser yyp)
		{
			return new filters_3(yyp);
		}
		public static object filter_18_1_factory(CSTLib.Parser yyp)
		{
			return new filter_18_1(yyp);
		}
		public static object filters_1_factory(CSTLib.Parser yyp)
		{
			return new filters_1(yyp);
		}
		public static object Namespace_declarations_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations(yyp);
		}
		public static object filter_16_1_factory(CSTLib.Parser yyp)
		{
			return new filter_16_1(yyp);
		}
		public static object Keyword_9_factory(CSTLib.Parser yyp)
		{
			return new Keyword_9(yyp);
		}
		public static object Simple_String_1_factory(CSTLib.Parser yyp)
		{
			return new Simple_String_1(yyp);
		}
		public static object Where_Clause_factory(CSTLib.Parser yyp)
		{
			return new Where_Clause(yyp);
		}
		public static object From_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new From_Clause_1(yyp);
		}
		public static object Ns_2_factory(CSTLib.Parser yyp)
		{
			return new Ns_2(yyp);
		}
		public static object From_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new From_Clause_2(yyp);
		}
		public static object And_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new And_Clause_2_1(yyp);
		}
		public static object expressions_2_factory(CSTLib.Parser yyp)
		{
			return new expressions_2(yyp);
		}
		public static object expressions_3_factory(CSTLib.Parser yyp)
		{
			return new expressions_3(yyp);
		}
		public static object documentIDs_4_1_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_4_1(yyp);
		}
		public static object NameString_6_1_factory(CSTLib.Parser yyp)
		{
			return new NameString_6_1(yyp);
		}
		public static object Vars_1_factory(CSTLib.Parser yyp)
		{
			return new Vars_1(yyp);
		}
		public static object Namespace_declarations_2_1_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_2_1(yyp);
		}
		public static object Select_Query_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Query_1(yyp);
		}
		public static object Select_Query_2_factory(CSTLib.Parser yyp)
		{
			return new Select_Query_2(yyp);
		}
		public static object filters_2_1_factory(CSTLib.Parser yyp)
		{
			return new filters_2_1(yyp);
		}
		/// <summary>
		/// Builds the nested RDQL_2, which adds nothing to RDQL. The returned object passes any is
		/// RDQL test. So code that must tell the cases apart has to test for RDQL_2 itself, and do
		/// so before a plain RDQL test when branching in order.
		/// </summary>
		public static object RDQL_2_factory(CSTLib.Parser yyp)
		{
			return new yysyntax.RDQL_2(yyp);
		}
		/// <summary>
		/// Works the same as RDQL_2_factory but for RDQL_1. Because RDQL_1 and RDQL_2 are sibling
		/// subclasses, an object from one factory never tests as the other's type, even though both
		/// run the same RDQL constructor with the same parser.
		/// </summary>
		public static object RDQL_1_factory(CSTLib.Parser yyp)
		{
			return new yysyntax.RDQL_1(yyp);
		}
		public static object Keyword_34_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_34_1(yyp);
		}
		public static object Select_Body_2_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_2(yyp);
		}
		public static object Select_Body_3_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_3(yyp);
		}
		/// <summary>
		/// Builds the base RDQL itself, not either nested subclass. An object from here fails an is
		/// RDQL_1 or is RDQL_2 check, although RDQL_1 and RDQL_2 reach this same constructor
		/// through their base calls.
		/// </summary>
		public static object RDQL_factory(CSTLib.Parser yyp)
		{
			return new RDQL(yyp);
		}
		public static object Vars_3_factory(CSTLib.Parser yyp)
		{
			return new Vars_3(yyp);
		}
		public static object Vars_2_factory(CSTLib.Parser yyp)
		{
			return new Vars_2(yyp);
		}
		public static object Select_Body_4_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_4(yyp);
		}
		public static object Predicate_2_1_factory(CSTLib.Parser yyp)
		{
			return new Predicate_2_1(yyp);
		}
		public static object OrderBy_Clause_factory(CSTLib.Parser yyp)
		{
			return new OrderBy_Clause(yyp);
		}
		public static object And_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new And_Clause_2(yyp);
		}
		public static object Vars_4_factory(CSTLib.Parser yyp)
		{
			return new Vars_4(yyp);
		}
		public static object Select_Clause_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause(yyp);
		}
		public static object Keyword_3_factory(CSTLib.Parser yyp)
		{
			return new Keyword_3(yyp);
		}
		public static object Keyword_29_factory(CSTLib.Parser yyp)
		{
			return new Keyword_29(yyp);
		}
		public static object qama_str_2_1_factory(CSTLib.Parser yyp)
		{
			return new qama_str_2_1(yyp);
		}
		public static object Keyword_27_factory(CSTLib.Parser yyp)
		{
			return new Keyword_27(yyp);
		}
		public static object Simple_String_2_1_factory(CSTLib.Parser yyp)
		{
			return new Simple_String_2_1(yyp);
		}
		public static object Keyword_25_factory(CSTLib.Parser yyp)
		{
			return new Keyword_25(yyp);
		}
		public static object Keyword_22_factory(CSTLib.Parser yyp)
		{
			return new Keyword_22(yyp);
		}
		public static object NameString_4_1_factory(CSTLib.Parser yyp)
		{
			return new NameString_4_1(yyp);
		}
		public static object expression_2_factory(CSTLib.Parser yyp)
		{
			return new expression_2(yyp);
		}
		/// <summary>
		/// The Keyword family is the largest here. It has the base Keyword, Keyword_1 through
		/// Keyword_34 with no gaps, and 17 _1 variants on every even number from Keyword_2_1 to
		/// Keyword_34_1. That is 52 factories, this being one of the variants.
		/// </summary>
		public static object Keyword_22_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_22_1(yyp);
		}
		public static object Ns_2_1_factory(CSTLib.Parser yyp)
		{
			return new Ns_2_1(yyp);
		}
		public static object Keyword_2_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_2_1(yyp);
		}
		public static object OrVars_4_1_factory(CSTLib.Parser yyp)
		{
			return new OrVars_4_1(yyp);
		}
		public static object OrVars_4_factory(CSTLib.Parser yyp)
		{
			return new OrVars_4(yyp);
		}
		public static object orders_1_factory(CSTLib.Parser yyp)
		{
			return new orders_1(yyp);
		}
		public static object OrVars_2_factory(CSTLib.Parser yyp)
		{
			return new OrVars_2(yyp);
		}
		public static object OrVars_3_factory(CSTLib.Parser yyp)
		{
			return new OrVars_3(yyp);
		}
		public static object Vars_4_1_factory(CSTLib.Parser yyp)
		{
			return new Vars_4_1(yyp);
		}
		public static object NameString_2_1_factory(CSTLib.Parser yyp)
		{
			return new NameString_2_1(yyp);
		}
		public static object Optional_Stmt_2_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_2_1(yyp);
		}
		public static object Complex_String_factory(CSTLib.Parser yyp)
		{
			return new Complex_String(yyp);
		}
		public static object OrderBy_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new OrderBy_Clause_2(yyp);
		}
		/// <summary>
		/// Mirrors ans_NameSpace_1_factory for bns_NameSpace. The explicit yysyntax qualifier names
		/// the nested subclass declared at the end of the class, so the result is a bns_NameSpace_1
		/// that also tests as bns_NameSpace.
		/// </summary>
		public static object bns_NameSpace_1_factory(CSTLib.Parser yyp)
		{
			return new yysyntax.bns_NameSpace_1(yyp);
		}
		public static object OrderBy_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new OrderBy_Clause_1(yyp);
		}
		public static object filter_8_1_factory(CSTLib.Parser yyp)
		{
			return new filter_8_1(yyp);
		}
		public static object filter_4_1_factory(CSTLib.Parser yyp)
		{
			return new filter_4_1(yyp);
		}
		public static object Keyword_16_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_16_1(yyp);
		}
		public static object Keyword_8_factory(CSTLib.Parser yyp)
		{
			return new Keyword_8(yyp);
		}
		public static object Keyword_4_factory(CSTLib.Parser yyp)
		{
			return new Keyword_4(yyp);
		}
		public static object Optional_Stmt_5_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_5(yyp);
		}
		public static object Keyword_6_factory(CSTLib.Parser yyp)
		{
			return new Keyword_6(yyp);
		}
		public static object Namespace_declaration_2_1_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declaration_2_1(yyp);
		}
		public static object Keyword_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_1(yyp);
		}
		public static object Keyword_2_factory(CSTLib.Parser yyp)
		{
			return new Keyword_2(yyp);
		}
		public static object order_4_1_factory(CSTLib.Parser yyp)
		{
			return new order_4_1(yyp);
		}
		public static object Optional_Stmt_8_1_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_8_1(yyp);
		}
		public static object Keyword_32_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_32_1(yyp);
		}
		public static object documentIDs_5_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_5(yyp);
		}
		public static object Keyword_8_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_8_1(yyp);
		}
		public static object documentIDs_3_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_3(yyp);
		}
		public static object Complex_String_2_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_2(yyp);
		}
		public static object Set_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new Set_Clause_2_1(yyp);
		}
		public static object Keyword_26_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_26_1(yyp);
		}
		public static object Keyword_6_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_6_1(yyp);
		}
		public static object Update_Query_factory(CSTLib.Parser yyp)
		{
			return new Update_Query(yyp);
		}
		public static object And_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new And_Clause_1(yyp);
		}
		/// <summary>
		/// NameString has the base type, NameString_1 to NameString_6, and the even-numbered
		/// variants NameString_2_1, NameString_4_1 and NameString_6_1. The documentIDs family has
		/// exactly the same shape, with six numbered types and three _1 variants.
		/// </summary>
		public static object NameString_6_factory(CSTLib.Parser yyp)
		{
			return new NameString_6(yyp);
		}
		public static object NameString_5_factory(CSTLib.Parser yyp)
		{
			return new NameString_5(yyp);
		}
		public static object NameString_3_factory(CSTLib.Parser yyp)
		{
			return new NameString_3(yyp);
		}
		public static object NameString_2_factory(CSTLib.Parser yyp)
		{
			return new NameString_2(yyp);
		}
		public static object NameString_1_factory(CSTLib.Parser yyp)
		{
			return new NameString_1(yyp);
		}
		public static object From_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new From_Clause_2_1(yyp);
		}
		public static object Set_exprs_4_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_4(yyp);
		}
		public static object Keyword_32_factory(CSTLib.Parser yyp)
		{
			return new Keyword_32(yyp);
		}
		public static object Keyword_31_factory(CSTLib.Parser yyp)
		{
			return new Keyword_31(yyp);
		}
		public static object filter_2_1_factory(CSTLib.Parser yyp)
		{
			return new filter_2_1(yyp);
		}
		public static object Keyword_24_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_24_1(yyp);
		}
		public static object Using_Clause_factory(CSTLib.Parser yyp)
		{
			return new Using_Clause(yyp);
		}
		public static object IsNull_Cluse_4_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_4(yyp);
		}
		public static object IsNull_Cluse_3_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_3(yyp);
		}
		public static object IsNull_Cluse_2_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_2(yyp);
		}
		public static object IsNull_Cluse_1_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_1(yyp);
		}
		public static object filter_15_factory(CSTLib.Parser yyp)
		{
			return new filter_15(yyp);
		}
		public static object Update_Query_4_1_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_4_1(yyp);
		}
		public static object filter_11_factory(CSTLib.Parser yyp)
		{
			return new filter_11(yyp);
		}
		public static object filter_12_factory(CSTLib.Parser yyp)
		{
			return new filter_12(yyp);
		}
		public static object filter_13_factory(CSTLib.Parser yyp)
		{
			return new filter_13(yyp);
		}
		public static object Keyword_4_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_4_1(yyp);
		}
		public static object Set_expr_2_1_factory(CSTLib.Parser yyp)
		{
			return new Set_expr_2_1(yyp);
		}
		public static object qama_str_3_factory(CSTLib.Parser yyp)
		{
			return new qama_str_3(yyp);
		}
		public static object documentIDs_2_1_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_2_1(yyp);
		}
		public static object qama_str_1_factory(CSTLib.Parser yyp)
		{
			return new qama_str_1(yyp);
		}
		public static object Keyword_26_factory(CSTLib.Parser yyp)
		{
			return new Keyword_26(yyp);
		}
		public static object Select_Body_factory(CSTLib.Parser yyp)
		{
			return new Select_Body(yyp);
		}
		public static object Update_Query_1_factory(CSTLib.Parser yyp)
		{
			return new Update_Query_1(yyp);
		}
		public static object qama_str_4_factory(CSTLib.Parser yyp)
		{
			return new qama_str_4(yyp);
		}
		public static object Keyword_23_factory(CSTLib.Parser yyp)
		{
			return new Keyword_23(yyp);
		}
		public static object Keyword_20_factory(CSTLib.Parser yyp)
		{
			return new Keyword_20(yyp);
		}
		public static object Select_Query_factory(CSTLib.Parser yyp)
		{
			return new Select_Query(yyp);
		}
		public static object Optional_Stmt_12_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_12(yyp);
		}
		public static object Optional_Stmt_11_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_11(yyp);
		}
		public static object Optional_Stmt_10_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_10(yyp);
		}
		public static object Optional_Stmt_13_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_13(yyp);
		}
		public static object Namespace_declarations_2_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_2(yyp);
		}
		public static object Select_Clause_9_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_9(yyp);
		}
		public static object Select_Clause_8_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_8(yyp);
		}
		public static object Select_Clause_7_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_7(yyp);
		}
		public static object Select_Clause_6_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_6(yyp);
		}
		public static object Select_Clause_5_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_5(yyp);
		}
		public static object Namespace_declarations_4_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declarations_4(yyp);
		}
		public static object Select_Clause_3_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_3(yyp);
		}
		public static object Select_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_2(yyp);
		}
		/// <summary>
		/// Builds an error object from the parser exactly like every other symbol. This method
		/// treats it no differently: it does no logging, no recovery and no check.
		/// </summary>
		public static object error_factory(CSTLib.Parser yyp)
		{
			return new error(yyp);
		}
		public static object Optional_Stmt_14_factory(CSTLib.Parser yyp)
		{
			return new Optional_Stmt_14(yyp);
		}
		public static object expression_factory(CSTLib.Parser yyp)
		{
			return new expression(yyp);
		}
		public static object Select_Clause_4_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_4_1(yyp);
		}
		public static object orders_2_1_factory(CSTLib.Parser yyp)
		{
			return new orders_2_1(yyp);
		}
		public static object Property_1_factory(CSTLib.Parser yyp)
		{
			return new Property_1(yyp);
		}
		public static object Keyword_18_factory(CSTLib.Parser yyp)
		{
			return new Keyword_18(yyp);
		}
		public static object Where_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new Where_Clause_1(yyp);
		}
		public static object Keyword_14_factory(CSTLib.Parser yyp)
		{
			return new Keyword_14(yyp);
		}
		public static object Keyword_17_factory(CSTLib.Parser yyp)
		{
			return new Keyword_17(yyp);
		}
		public static object Keyword_16_factory(CSTLib.Parser yyp)
		{
			return new Keyword_16(yyp);
		}
		public static object Keyword_11_factory(CSTLib.Parser yyp)
		{
			return new Keyword_11(yyp);
		}
		/// <summary>
		/// Returns the base ans_NameSpace. Compare ans_NameSpace_1_factory, which returns the
		/// nested subclass. Since that subclass declares no members, the two objects behave the
		/// same, and only a type test such as is ans_NameSpace_1 separates them.
		/// </summary>
		public static object ans_NameSpace_factory(CSTLib.Parser yyp)
		{
			return new ans_NameSpace(yyp);
		}
		public static object Keyword_13_factory(CSTLib.Parser yyp)
		{
			return new Keyword_13(yyp);
		}
		public static object Select_Query_2_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Query_2_1(yyp);
		}
		public static object Select_Clause_2_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_2_1(yyp);
		}
		public static object Select_Body_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_1(yyp);
		}
		public static object Namespace_declaration_1_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declaration_1(yyp);
		}
		public static object Namespace_declaration_2_factory(CSTLib.Parser yyp)
		{
			return new Namespace_declaration_2(yyp);
		}
		public static object Property_2_factory(CSTLib.Parser yyp)
		{
			return new Property_2(yyp);
		}
		public static object Simple_String_2_factory(CSTLib.Parser yyp)
		{
			return new Simple_String_2(yyp);
		}
		public static object Keyword_28_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_28_1(yyp);
		}
		public static object filters_4_factory(CSTLib.Parser yyp)
		{
			return new filters_4(yyp);
		}
		public static object order_2_1_factory(CSTLib.Parser yyp)
		{
			return new order_2_1(yyp);
		}
		public static object Complex_String_4_1_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_4_1(yyp);
		}
		/// <summary>
		/// The counterpart of bns_NameSpace_1_factory. An object from here is a plain
		/// bns_NameSpace, while one from the _1 factory is also a bns_NameSpace, so a test for the
		/// base type alone cannot tell which factory made it.
		/// </summary>
		public static object bns_NameSpace_factory(CSTLib.Parser yyp)
		{
			return new bns_NameSpace(yyp);
		}
		public static object Vars_factory(CSTLib.Parser yyp)
		{
			return new Vars(yyp);
		}
		public static object qama_str_2_factory(CSTLib.Parser yyp)
		{
			return new qama_str_2(yyp);
		}
		public static object filter_20_1_factory(CSTLib.Parser yyp)
		{
			return new filter_20_1(yyp);
		}
		public static object Predicate_1_factory(CSTLib.Parser yyp)
		{
			return new Predicate_1(yyp);
		}
		public static object Predicate_2_factory(CSTLib.Parser yyp)
		{
			return new Predicate_2(yyp);
		}
		public static object Keyword_14_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_14_1(yyp);
		}
		public static object expressions_factory(CSTLib.Parser yyp)
		{
			return new expressions(yyp);
		}
		/// <summary>
		/// Builds the base Keyword, distinct from its 51 numbered types in this class. Nothing here
		/// shows those types deriving from Keyword, so a Keyword_n result should not be assumed to
		/// cast to Keyword.
		/// </summary>
		public static object Keyword_factory(CSTLib.Parser yyp)
		{
			return new Keyword(yyp);
		}
		public static object Update_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new Update_Clause_2(yyp);
		}
		public static object Keyword_18_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_18_1(yyp);
		}
		public static object Complex_String_3_factory(CSTLib.Parser yyp)
		{
			return new Complex_String_3(yyp);
		}
		public static object expressions_4_factory(CSTLib.Parser yyp)
		{
			return new expressions_4(yyp);
		}
		public static object Keyword_30_1_factory(CSTLib.Parser yyp)
		{
			return new Keyword_30_1(yyp);
		}
		public static object Set_exprs_2_1_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_2_1(yyp);
		}
		public static object expressions_1_factory(CSTLib.Parser yyp)
		{
			return new expressions_1(yyp);
		}
		public static object filter_10_1_factory(CSTLib.Parser yyp)
		{
			return new filter_10_1(yyp);
		}
		/// <summary>
		/// Update_Clause, Update_Clause_1, Update_Clause_2 and Update_Clause_2_1 form one of
		/// several four-member families here. The same layout is used for Where_Clause,
		/// From_Clause, Using_Clause, And_Clause, OrderBy_Clause, Set_Clause, Predicate, Property,
		/// Select_Query, Set_expr and Simple_String.
		/// </summary>
		public static object Update_Clause_factory(CSTLib.Parser yyp)
		{
			return new Update_Clause(yyp);
		}
		public static object documentIDs_4_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_4(yyp);
		}
		public static object Set_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new Set_Clause_1(yyp);
		}
		public static object documentIDs_6_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_6(yyp);
		}
		public static object documentIDs_1_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_1(yyp);
		}
		public static object documentIDs_2_factory(CSTLib.Parser yyp)
		{
			return new documentIDs_2(yyp);
		}
		public static object Update_Clause_1_factory(CSTLib.Parser yyp)
		{
			return new Update_Clause_1(yyp);
		}
		public static object Select_Clause_8_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_8_1(yyp);
		}
		public static object Set_exprs_1_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_1(yyp);
		}
		public static object Set_exprs_2_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_2(yyp);
		}
		public static object Set_exprs_3_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs_3(yyp);
		}
		public static object filter_5_factory(CSTLib.Parser yyp)
		{
			return new filter_5(yyp);
		}
		public static object filter_4_factory(CSTLib.Parser yyp)
		{
			return new filter_4(yyp);
		}
		public static object filter_7_factory(CSTLib.Parser yyp)
		{
			return new filter_7(yyp);
		}
		public static object filter_6_factory(CSTLib.Parser yyp)
		{
			return new filter_6(yyp);
		}
		public static object filter_1_factory(CSTLib.Parser yyp)
		{
			return new filter_1(yyp);
		}
		public static object filter_19_factory(CSTLib.Parser yyp)
		{
			return new filter_19(yyp);
		}
		public static object filter_3_factory(CSTLib.Parser yyp)
		{
			return new filter_3(yyp);
		}
		public static object filter_2_factory(CSTLib.Parser yyp)
		{
			return new filter_2(yyp);
		}
		public static object documentIDs_factory(CSTLib.Parser yyp)
		{
			return new documentIDs(yyp);
		}
		public static object Select_Body_4_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Body_4_1(yyp);
		}
		public static object Where_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new Where_Clause_2(yyp);
		}
		public static object filter_9_factory(CSTLib.Parser yyp)
		{
			return new filter_9(yyp);
		}
		public static object filter_8_factory(CSTLib.Parser yyp)
		{
			return new filter_8(yyp);
		}
		public static object Select_Clause_6_1_factory(CSTLib.Parser yyp)
		{
			return new Select_Clause_6_1(yyp);
		}
		public static object OrVars_2_1_factory(CSTLib.Parser yyp)
		{
			return new OrVars_2_1(yyp);
		}
		public static object IsNull_Cluse_4_1_factory(CSTLib.Parser yyp)
		{
			return new IsNull_Cluse_4_1(yyp);
		}
		public static object filter_6_1_factory(CSTLib.Parser yyp)
		{
			return new filter_6_1(yyp);
		}
		/// <summary>
		/// Set_exprs has the base type, Set_exprs_1 to Set_exprs_4, and the variants Set_exprs_2_1
		/// and Set_exprs_4_1. The singular Set_expr family is separate, with Set_expr_1, Set_expr_2
		/// and Set_expr_2_1.
		/// </summary>
		public static object Set_exprs_factory(CSTLib.Parser yyp)
		{
			return new Set_exprs(yyp);
		}
		/// <summary>
		/// This is the last factory before the nested subclasses. Its shape is the same as the
		/// first: take the parser, construct one object, return it as object.
		/// </summary>
		public static object Set_Clause_2_factory(CSTLib.Parser yyp)
		{
			return new Set_Clause_2(yyp);
		}
		/// <summary>
		/// Declares no fields, methods or overrides, so an instance behaves exactly like an
		/// ans_NameSpace. Only its runtime type distinguishes it from an object made by
		/// ans_NameSpace_factory.
		/// </summary>
		public class ans_NameSpace_1 : ans_NameSpace
		{
			/// <summary>
			/// Hands the parser straight to the ans_NameSpace constructor. The empty body means all
			/// initialization comes from the base with that parser.
			/// </summary>
			public ans_NameSpace_1(Parser yyq) : base(yyq)
			{
			}
		}
		/// <summary>
		/// Has the same shape as ans_NameSpace_1, over bns_NameSpace. It has no members of its own,
		/// and the factory in this class that constructs it is bns_NameSpace_1_factory.
		/// </summary>
		public class bns_NameSpace_1 : bns_NameSpace
		{
			/// <summary>
			/// Forwards yyq unchanged, so this object is set up exactly as a bns_NameSpace built
			/// with the same parser would be.
			/// </summary>
			public bns_NameSpace_1(Parser yyq) : base(yyq)
			{
			}
		}
		/// <summary>
		/// One of two sibling subclasses of RDQL, neither of which adds members. An instance is a
		/// full RDQL whose runtime type alone records that it came from RDQL_1_factory rather than
		/// RDQL_2_factory or RDQL_factory.
		/// </summary>
		public class RDQL_1 : RDQL
		{
			/// <summary>
			/// Defers entirely to the RDQL constructor with the given parser. Any change to RDQL
			/// initialization applies here too.
			/// </summary>
			public RDQL_1(Parser yyq) : base(yyq)
			{
			}
		}
		/// <summary>
		/// The sibling of RDQL_1, identical apart from its name. A switch or is test on these types
		/// must name RDQL_1 and RDQL_2 separately to tell them apart.
		/// </summary>
		public class RDQL_2 : RDQL
		{
			/// <summary>
			/// Passes yyq to RDQL just as RDQL_1 does, so the two subclasses cannot differ in
			/// initialized state, only in type.
			/// </summary>
			public RDQL_2(Parser yyq) : base(yyq)
			{
			}
		}
	}
}
