using System.Collections.Generic;
using System.Linq;

namespace Fenravio.Parsing
{
    /// <summary>
    /// Parses Excel formulas written without the leading "=".
    /// </summary>
    public class ExcelFormulaParser
    {
        private static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "<", ">", "<=", ">=" };

        private static readonly HashSet<string> LogicalChecks = new HashSet<string>
        {
            "AND", "OR", "NOT", "XOR", "ISBLANK", "ISERR", "ISERROR", "ISEVEN", "ISFORMULA", "ISLOGICAL",
            "ISNA", "ISNONTEXT", "ISNUMBER", "ISODD", "ISREF", "ISTEXT"
        };

        /// <summary>
        /// True when the formula calls INDIRECT. Throws InvalidDataException for text that is no formula.
        /// </summary>
        public bool IsIndirect(string formula)
        {
            return Parse(formula).Descendants().OfType<OperationNode>().Any(node => node.IsFunction && node.Operation == "INDIRECT");
        }

        /// <summary>
        /// True when the outermost operation is a comparison or a logical check (AND, OR, NOT, XOR
        /// or an IS function). Throws InvalidDataException for text that is no formula.
        /// </summary>
        public bool IsTestFormula(string formula)
        {
            var root = Parse(formula) as OperationNode;
            return root != null && (root.IsFunction ? LogicalChecks : Comparisons).Contains(root.Operation);
        }

        /// <summary>
        /// The parse tree of a formula; throws InvalidDataException for text that is no formula.
        /// </summary>
        internal Node Parse(string formula)
        {
            return FormulaParser.Parse(formula);
        }
    }
}
