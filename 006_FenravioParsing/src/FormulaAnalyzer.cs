using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fenravio.Parsing
{
    /// <summary>
    /// Answers questions about one parsed formula. Before a successful Parse every list is empty
    /// and every depth 0.
    /// </summary>
    public class FormulaAnalyzer
    {
        private readonly ExcelFormulaParser _parser;
        private Node _root;

        /// <summary>
        /// An analyzer that parses with the given parser; call Parse next.
        /// </summary>
        public FormulaAnalyzer(ExcelFormulaParser parser)
        {
            _parser = parser;
        }

        /// <summary>
        /// An analyzer of the given formula, parsed at once.
        /// </summary>
        public FormulaAnalyzer(string formula, ExcelFormulaParser parser) : this(parser)
        {
            Parse(formula);
        }

        /// <summary>
        /// Parses a formula (without "="), replacing the previous one. Throws InvalidDataException
        /// when the text is no formula.
        /// </summary>
        public void Parse(string formula)
        {
            _root = null;
            _root = _parser.Parse(formula);
        }

        /// <summary>
        /// The functions (upper case, without "(") and operators applied, each once, in order of
        /// appearance.
        /// </summary>
        public List<string> GetFunctions()
        {
            return AllOperations().Distinct().ToList();
        }

        /// <summary>
        /// Every function call and operator in order of appearance, repeats kept.
        /// </summary>
        public List<string> AllOperations()
        {
            return Operations().Select(node => node.Operation).ToList();
        }

        /// <summary>
        /// The number literals, each value once, in order of appearance.
        /// </summary>
        public IEnumerable<double> FixedNumbers()
        {
            return Nodes().OfType<NumberNode>().OrderBy(node => node.Position).Select(node => node.Value).Distinct().ToList();
        }

        /// <summary>
        /// The numbers of FixedNumbers as invariant text, every digit the formula holds kept.
        /// </summary>
        public List<string> GetFixedNumbers()
        {
            return FixedNumbers().Select(number => number.ToString("R", CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>
        /// True when the formula is nothing but one reference or name.
        /// </summary>
        public bool IsPassing()
        {
            return _root is ReferenceNode;
        }

        /// <summary>
        /// Nesting depth: 0 for a constant or a lone reference, 1 for one operation or call on
        /// plain operands, one more for each level of nesting.
        /// </summary>
        public int GetParseTreeDept()
        {
            return _root == null ? 0 : Depth(_root, node => true);
        }

        /// <summary>
        /// The deepest nesting of IF calls; 0 without any.
        /// </summary>
        public int GetConditionalDepth()
        {
            return _root == null ? 0 : Depth(_root, node => node.IsFunction && node.Operation == "IF");
        }

        /// <summary>
        /// One reference per cell, range, row, column or defined name (NamedRangeRef) in the
        /// formula, in order of appearance; table references and "#REF!" give none.
        /// </summary>
        public List<ParserReference> References()
        {
            return Nodes().OfType<ReferenceNode>().Select(node => node.Reference).Where(reference => reference != null).ToList();
        }

        /// <summary>
        /// Each LOOKUP call, and each VLOOKUP or HLOOKUP call whose range_lookup is left out, TRUE
        /// or a non-zero number: the call as written, and the reference of its table (LOOKUP:
        /// lookup vector) argument, a defined name as NamedRange, null when it is no reference.
        /// </summary>
        public IEnumerable<Tuple<string, ParserReference>> GetLookupApproximateSearchRanges()
        {
            var ranges = new List<Tuple<string, ParserReference>>();
            foreach (OperationNode call in Operations().Where(node => node.IsFunction))
            {
                bool isTableLookup = call.Operation == "VLOOKUP" || call.Operation == "HLOOKUP";
                if (call.Operation != "LOOKUP" && !(isTableLookup && (call.Operands.Count < 4 || IsApproximate(call.Operands[3]))))
                {
                    continue;
                }

                var table = call.Operands.Count > 1 ? (call.Operands[1] as ReferenceNode)?.Reference : null;
                if (table != null && table.ReferenceType == ReferenceType.NamedRangeRef)
                {
                    table = new ParserReference
                    {
                        ReferenceType = ReferenceType.NamedRange,
                        Worksheet = table.Worksheet,
                        FileName = table.FileName,
                        Name = table.Name
                    };
                }

                ranges.Add(Tuple.Create(call.Text, table));
            }

            return ranges;
        }

        /// <summary>
        /// A range_lookup of TRUE or a non-zero number; an empty argument counts as FALSE.
        /// </summary>
        private static bool IsApproximate(Node rangeLookup)
        {
            var number = rangeLookup as NumberNode;
            var constant = rangeLookup as ConstantNode;
            return (number != null && number.Value != 0) || (constant != null && constant.Kind == ConstantKind.Logical && constant.Value == "TRUE");
        }

        private static int Depth(Node node, Func<OperationNode, bool> counts)
        {
            int below = node.Children.Select(child => Depth(child, counts)).DefaultIfEmpty(0).Max();
            var operation = node as OperationNode;
            return below + (operation != null && counts(operation) ? 1 : 0);
        }

        private IEnumerable<Node> Nodes()
        {
            return _root == null ? Enumerable.Empty<Node>() : _root.Descendants();
        }

        private IEnumerable<OperationNode> Operations()
        {
            return Nodes().OfType<OperationNode>().OrderBy(node => node.Position);
        }
    }
}
