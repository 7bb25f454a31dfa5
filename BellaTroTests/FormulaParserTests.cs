/*
 * Drives ExcelFormulaParser through FormulaAnalyzer, which parses one formula and then answers
 * queries about it. The queries cover the references it names, its functions and operators with
 * their nesting depths, and its literal numbers. They also cover whether it only passes a
 * reference on and which lookups search approximately. Each theory row pairs a formula with the
 * expected answer in a compact text form. The last theory checks that malformed text raises
 * InvalidDataException from both Parse and IsIndirect.
 */
using System.IO;
using System.Linq;
using Fenravio.Parsing;
using Xunit;

namespace BellaTroTests
{
    /// <summary>The formula parser: references, operations, depths, fixed numbers, lookups and tests.</summary>
    public class FormulaParserTests
    {
        /// <summary>
        /// One parser is shared by every analyzer a test builds. xUnit creates a new test-class
        /// instance per test, so no parser state crosses tests.
        /// </summary>
        private readonly ExcelFormulaParser _parser = new ExcelFormulaParser();

        private FormulaAnalyzer Analyze(string formula)
        {
            // Parse must run before any query method, so Analyze hands the analyzer back only
            // after parsing.
            var analyzer = new FormulaAnalyzer(_parser);
            analyzer.Parse(formula);
            return analyzer;
        }

        /// <summary>
        /// Renders a reference as its type, then an optional [book]sheet or sheet span followed by
        /// '!', then the reference's own text; a cell on Sheet2 gives 'Cell Sheet2!A1'. A null
        /// reference prints 'none', so lookups whose table is not a plain reference still show up.
        /// </summary>
        private static string Describe(ParserReference reference)
        {
            if (reference == null)
                return "none";
            var prefix = (reference.FileName == null ? "" : "[" + reference.FileName + "]") + reference.Worksheet
                + (reference.LastWorksheet == null ? "" : ":" + reference.LastWorksheet);
            return reference.ReferenceType + " " + (prefix.Length > 0 ? prefix + "!" : "") + reference;
        }

        /// <summary>
        /// Reversed ranges come back ordered (B5:A1 as A1:B5), and quoted sheet names lose their
        /// quotes and doubled apostrophes. Three-dimensional spans keep both sheet names, and whole
        /// columns and rows get their own types. Text that is not a valid cell becomes a named
        /// range, as XFE1 does; Tax2020 is read as an upper-cased cell. Chained ranges collapse to
        /// their outer corners. Ranges joined to function results split into separate references.
        /// String literals, #REF! targets and structured table references yield nothing.
        /// </summary>
        [Theory]
        [InlineData("A1+$B$2*2", "Cell A1; Cell $B$2")]
        [InlineData("SUM(Sheet2!B5:A1)", "CellRange Sheet2!A1:B5")]
        [InlineData("'My Sheet'!C3&'It''s'!D$4", "Cell My Sheet!C3; Cell It's!D$4")]
        [InlineData("SUM(Jan:Dec!A1)", "Cell Jan:Dec!A1")]
        [InlineData("[Book.xlsx]Prices!$A$1+'[My Book.xlsx]Price list'!B2+[1]Rates!C3", "Cell [Book.xlsx]Prices!$A$1; Cell [My Book.xlsx]Price list!B2; Cell [1]Rates!C3")]
        [InlineData("SUM(A:$C)+SUM($3:5)", "Column A:$C; Row $3:5")]
        [InlineData("Rate*Sheet2!Rates+Sheet2!Tax2020", "NamedRangeRef Rate; NamedRangeRef Sheet2!Rates; Cell Sheet2!TAX2020")]
        [InlineData("\"A1\"&B1&Sheet1!#REF!&XFE1", "Cell B1; NamedRangeRef XFE1")]
        [InlineData("LARGE( ( A1:A3 , C1:C3 ) ,\n1 )", "CellRange A1:A3; CellRange C1:C3")]
        [InlineData("A1 B1", "Cell A1; Cell B1")]
        [InlineData("A1:INDEX(A:A,2)+OFFSET(A1,1,1):B5", "Cell A1; Column A:A; Cell A1; Cell B5")]
        [InlineData("SUM(S!A1:S!A4,$A$1:B2:C3)", "CellRange S!A1:A4; CellRange $A$1:C3")]
        [InlineData("#REF!A1+SUM(Table1[Col1],Table1[[#Headers],[Col1]],Table1[[#This Row],[Col1]],Table1[#All],Table1[],B1)", "Cell B1")]
        public void ReferencesAreReadWithSheetsBooksAndNames(string formula, string expected)
        {
            var references = Analyze(formula).References();

            Assert.Equal(expected, string.Join("; ", references.Select(Describe)));
        }

        /// <summary>
        /// GetFunctions lists distinct upper-cased functions and operators, while AllOperations
        /// lists every occurrence. Depth counts nested operation levels, and conditional depth
        /// counts nested IFs; IF(A1&gt;0,IF(B1&gt;0,1,2),3) gives depth 3 and conditional depth 2.
        /// Plain parentheses and union parentheses add no level, and the _xlfn. prefix is dropped.
        /// </summary>
        [Theory]
        [InlineData("A1+B1*2", "+,*", "+,*", 2, 0)]
        [InlineData("sum(A1:A3)/COUNT(A1:A3)", "SUM,/,COUNT", "SUM,/,COUNT", 2, 0)]
        [InlineData("IF(A1>0,IF(B1>0,1,2),3)", "IF,>", "IF,>,IF,>", 3, 2)]
        [InlineData("A1--B1", "-", "-,-", 2, 0)]
        [InlineData("-A1%^2", "-,%,^", "-,%,^", 3, 0)]
        [InlineData("\"a\"&B1<>C1", "&,<>", "&,<>", 2, 0)]
        [InlineData("(A1)", "", "", 0, 0)]
        [InlineData("SUM((A1,B1))", "SUM", "SUM", 1, 0)]
        [InlineData("_xlfn.IFS(A1>0,#SPILL!,TRUE,#UNKNOWN!)", "IFS,>", "IFS,>", 2, 0)]
        public void OperationsAndDepthsFollowTheNesting(string formula, string functions, string operations, int depth, int conditionalDepth)
        {
            var analyzer = Analyze(formula);

            Assert.Equal(functions, string.Join(",", analyzer.GetFunctions()));
            Assert.Equal(operations, string.Join(",", analyzer.AllOperations()));
            Assert.Equal(depth, analyzer.GetParseTreeDept());
            Assert.Equal(conditionalDepth, analyzer.GetConditionalDepth());
        }

        /// <summary>
        /// Fixed numbers are the distinct numeric literals in order of first use, so 1.19 appears
        /// twice but is listed once. Array constants contribute each element with its sign, 5%
        /// counts as 5 and 1E3 as 1000. Quoted text and digits inside references are ignored.
        /// </summary>
        [Theory]
        [InlineData("A1*1.19+A2*1.19-2", "1.19,2")]
        [InlineData("SUM({1,-2;3.5,4})", "1,-2,3.5,4")]
        [InlineData("A1*5%+1E3+\"7\"", "5,1000")]
        [InlineData("Sheet2!A1+B2", "")]
        [InlineData("A1*1.23456789+A2*123456789", "1.23456789,123456789")]
        public void FixedNumbersAreTheDistinctNumberLiterals(string formula, string expected)
        {
            Assert.Equal(expected, string.Join(",", Analyze(formula).GetFixedNumbers()));
        }

        /// <summary>
        /// A formula passes only if it is one reference, cell or name, optionally in parentheses.
        /// Any operator, function or bare constant makes it false.
        /// </summary>
        [Theory]
        [InlineData("A1", true)]
        [InlineData("(Sheet2!$B$2)", true)]
        [InlineData("Rate", true)]
        [InlineData("A1+0", false)]
        [InlineData("-A1", false)]
        [InlineData("SUM(A1)", false)]
        [InlineData("5", false)]
        public void PassingFormulasAreALoneReference(string formula, bool expected)
        {
            Assert.Equal(expected, Analyze(formula).IsPassing());
        }

        /// <summary>
        /// Each result pairs the lookup call text, as written, with the reference of its table
        /// argument. An omitted range-lookup argument, TRUE or 1 counts as approximate; 0, FALSE or
        /// an empty argument is exact and left out. Lookups nested inside other functions are still
        /// found. A table given by a function result yields a null reference.
        /// </summary>
        [Theory]
        [InlineData("VLOOKUP(A1,B1:C5,2)", "VLOOKUP(A1,B1:C5,2) CellRange B1:C5")]
        [InlineData("VLOOKUP(A1,B1:C5,2,1)+VLOOKUP(A1,B1:C5,2,FALSE)", "VLOOKUP(A1,B1:C5,2,1) CellRange B1:C5")]
        [InlineData("VLOOKUP(A1,B1:C5,2,0)&VLOOKUP(A1,B1:C5,2,)", "")]
        [InlineData("HLOOKUP(A1, Sheet2!B1:F2, 2, true)", "HLOOKUP(A1, Sheet2!B1:F2, 2, true) CellRange Sheet2!B1:F2")]
        [InlineData("LOOKUP(A1,B1:B5,C1:C5)", "LOOKUP(A1,B1:B5,C1:C5) CellRange B1:B5")]
        [InlineData("IFERROR(VLOOKUP(A1,Prices,2),0)", "VLOOKUP(A1,Prices,2) NamedRange Prices")]
        [InlineData("VLOOKUP(A1,INDIRECT(\"B1:C5\"),2)", "VLOOKUP(A1,INDIRECT(\"B1:C5\"),2) none")]
        public void ApproximateLookupsGiveTheCallAndItsTable(string formula, string expected)
        {
            var ranges = Analyze(formula).GetLookupApproximateSearchRanges();

            Assert.Equal(expected, string.Join("; ", ranges.Select(x => x.Item1 + " " + Describe(x.Item2))));
        }

        /// <summary>
        /// The rejected inputs are empty text, a leading '=', a dangling operator, unbalanced
        /// parentheses or quotes, an unknown character and a sheet prefix with nothing after it.
        /// Callers must therefore strip the '=' before parsing.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("=A1")]
        [InlineData("A1+")]
        [InlineData("SUM(A1")]
        [InlineData("A1)")]
        [InlineData("\"open")]
        [InlineData("1 @ 2")]
        [InlineData("Sheet1!")]
        public void TextThatIsNoFormulaThrows(string formula)
        {
            Assert.Throws<InvalidDataException>(() => Analyze(formula));
            Assert.Throws<InvalidDataException>(() => _parser.IsIndirect(formula));
        }
    }
}
