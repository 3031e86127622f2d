/*
 * Token classes built from a Lexer for RDQL keywords, operators, numbers, names and strings. Each
 * constructor hands the lexer to its base class and then stores yytext, the text just matched, in
 * str, so later steps can read the token as it was written. None of these classes adds fields or
 * methods.
 */
namespace LansaRel.Rdf.RDQLParser {
//About semantic action
public class SELECT_1:SELECT { 
/// <summary>
/// The base constructor runs before the body, so str is set only after the base has taken the
/// lexer; every class below repeats these two steps.
/// </summary>
public  SELECT_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}

public class DISTINCT_1:DISTINCT { 
public  DISTINCT_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}

public class FROM_1:FROM { 
public  FROM_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}
public class WHERE_1:WHERE { 
public  WHERE_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}

public class AND_1:AND { 
public  AND_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}

public class IsNull_1:IsNull { 
public  IsNull_1(Lexer yym):base(yym) {
str = yytext;
}
  
  
}
 
public class USING_1:USING { 
public  USING_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class FOR_1:FOR { 
public  FOR_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class UPDATE_1:UPDATE { 
public  UPDATE_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class SET_1:SET { 
public  SET_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class LIKE_1:LIKE { 
public  LIKE_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class COUNT_1:COUNT { 
public  COUNT_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class SUM_1:SUM { 
public  SUM_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class IN_KW_1:IN_KW { 
public  IN_KW_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class NOT_1:NOT { 
public  NOT_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class OrderBy_1:OrderBy { 
public  OrderBy_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class ASC_1:ASC { 
public  ASC_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class DESC_1:DESC { 
public  DESC_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class STAR_1:STAR { 
public  STAR_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

/// <summary>
/// GEQ, LEQ and NEQ keep the operator text exactly as matched in str.
/// </summary>
public class GEQ_1:GEQ { 
public  GEQ_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class LEQ_1:LEQ { 
public  LEQ_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class NEQ_1:NEQ { 
public  NEQ_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class QUATE_1:QUATE { 
public  QUATE_1(Lexer yym):base(yym) {
str = yytext;
}
  
}
/// <summary>
/// NUM keeps its matched text as a string; nothing here converts it to a number.
/// </summary>
public class NUM_1:NUM { 
public  NUM_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class NAME_1:NAME { 
public  NAME_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

/// <summary>
/// STRING_1, STRING_2 and STRING_3 all derive from STRING and run identical constructors, so a
/// STRING token's str holds the raw matched text whichever of the three produced it.
/// </summary>
public class STRING_1:STRING { 
public  STRING_1(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class STRING_2:STRING { 
public  STRING_2(Lexer yym):base(yym) {
str = yytext;
}
  
}

public class STRING_3:STRING { 
public  STRING_3(Lexer yym):base(yym) {
str = yytext;
}
  
}
} //namespace
