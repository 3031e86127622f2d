/*
 * Overrides the parser action hook so that every symbol and action number yields null.
 */
namespace LansaRel.Rdf.RDQLParser {
    public partial class yysyntax : Symbols {
        public override object Action(Parser yyq, SYMBOL yysym, int yyact) 
        {
            int a = yyact;
            return null;
        }
    }
}
