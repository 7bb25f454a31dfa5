/*
 * Builds a "Calc" sheet with numbers in column A and formulas in column B, copies the evaluated B
 * values as plain constants to another place, and checks what clone detection makes of them. Some
 * tests read the Clone connections the analyzer adds when Cloning is on; others call
 * CloneDetector.FindClones directly on one or two analyzed workbooks. The theories vary one
 * property of the block at a time to pin the required cluster count, type, description and weight.
 */
using System.Linq;
using Fenravio.BellaTro.CloneDetection;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Clone detection: typed copies of formula blocks, their clusters, types, descriptions and weights.</summary>
    public class CloneDetectionTests
    {
        private static Spreadsheet Analyze(SheetBuilder builder, bool cloning = false)
        {
            var analyzer = new DefaultAnalyzer();
            // Cloning is off unless a test asks for it; the FindClones tests run their own
            // detection on the result.
            analyzer.AnalysisController.Cloning = cloning;
            analyzer.Analyze(builder.Save("clones.xlsx"));
            return analyzer.GetResult();
        }

        /// <summary>
        /// Row i gets A = i * step and B = the formula with {0} replaced by i; with step 1.5 and
        /// "=A{0}*2", row 3 holds 4.5 and "=A3*2", which evaluates to 9.
        /// </summary>
        private static SheetBuilder Calculation(int rows, double step, string formula)
        {
            var builder = new SheetBuilder();
            for (var i = 1; i <= rows; i++)
                builder.Set("Calc", "A" + i, i * step).Set("Calc", "B" + i, string.Format(formula, i));
            return builder;
        }

        /// <summary>
        /// Evaluates column B (index 1) of "Calc" row by row, since NPOI rows are zero-based (i -
        /// 1), and writes each result as text or as a number. The target may be the same builder or
        /// a new one.
        /// </summary>
        private static SheetBuilder CopyValues(SheetBuilder from, int rows, SheetBuilder to, string sheet, string column)
        {
            var evaluator = from.Workbook.GetCreationHelper().CreateFormulaEvaluator();
            for (var i = 1; i <= rows; i++)
            {
                var value = evaluator.Evaluate(from.Sheet("Calc").GetRow(i - 1).GetCell(1));
                to.Set(sheet, column + i, value.CellType == NPOI.SS.UserModel.CellType.String ? (object)value.StringValue : value.NumberValue);
            }
            return to;
        }

        [Fact]
        public void TypedCopyOfAFormulaBlockBecomesACloneConnection()
        {
            var calculation = Calculation(7, 1.5, "=A{0}*2");

            var spreadsheet = Analyze(CopyValues(calculation, 7, calculation, "Copy", "A"), true);

            // The copy sheet gets the single connection, pointing back to Calc with a thickness of
            // 7, one per copied cell; the Calc sheet gets none.
            var connection = spreadsheet.GetWorksheet("Copy").WorksheetConnections.Single();
            Assert.Equal(ConnectionType.Clone, connection.Type);
            Assert.Equal("Calc", connection.ConnectedSheet.Name);
            Assert.Equal(7, connection.Thickness);
            Assert.Empty(spreadsheet.GetWorksheet("Calc").WorksheetConnections);
        }

        [Theory]
        [InlineData(6, 1.5, "=A{0}*2", "Copy", 0)]
        [InlineData(7, 1, "=INT(A{0}/2)*3+0.5", "Copy", 0)]
        [InlineData(7, 0.5, "=A{0}*2", "Copy", 0)]
        [InlineData(7, 1.5, "=A{0}", "Copy", 0)]
        [InlineData(7, 1.5, "=A{0}&\"kg\"", "Copy", 0)]
        [InlineData(7, 1.5, "=A{0}*1", null, 0)]
        public void OnlyBlocksOfSevenDistinctComputedNumbersAreCloned(int rows, double step, string formula, string copySheet, int clusters)
        {
            var calculation = Calculation(rows, step, formula);
            if (copySheet != null)
                CopyValues(calculation, rows, calculation, copySheet, "D");

            Assert.Equal(clusters, CloneDetector.FindClones(Analyze(calculation), null).Count);
        }

        [Theory]
        [InlineData("", ClusterType.TypeI, "Type I clone: same values and formats (100)", 114.0)]
        [InlineData("0.00", ClusterType.TypeIII, "Type III clone: different formats (100)<table><tr><td><h4>Format differences: </h4><tr><td>(B1, B2, B3, B4, B5, B6, B7) has a different numberformat than (A1, A2, A3, A4, A5, A6, A7). </table>", 114.7)]
        public void ClonesBetweenTwoWorkbooksAreTypedDescribedAndWeighed(string formulaFormat, ClusterType type, string description, double weight)
        {
            var calculation = Calculation(7, 1.5, "=A{0}*2");
            CopyValues(calculation, 7, calculation, "Calc", "D");
            if (formulaFormat != "")
            {
                var style = calculation.Workbook.CreateCellStyle();
                style.DataFormat = calculation.Workbook.CreateDataFormat().GetFormat(formulaFormat);
                for (var i = 0; i < 7; i++)
                    calculation.Sheet("Calc").GetRow(i).GetCell(1).CellStyle = style;
            }
            var copy = CopyValues(calculation, 7, new SheetBuilder(), "Copy", "A");

            var clone = CloneDetector.FindClones(Analyze(calculation), Analyze(copy)).Single();

            Assert.Equal("Calc!B1 x B7 matches with Copy!A1 x A7,", clone.Description);
            Assert.Equal(type, clone.Type.type);
            Assert.Equal(100, clone.Match);
            Assert.Equal(description, clone.GetTypeDescription());
            Assert.Equal((decimal)weight, clone.GetWeight(1, 1, 1, 1, 0));
            // Changing only the last GetWeight argument from 0 to 0.5 must halve the weight.
            Assert.Equal((decimal)weight / 2, clone.GetWeight(1, 1, 1, 1, 0.5m));
        }

        [Fact]
        public void ConstantsFeedingALongerFormulaBlockAreNoCloneButATypedCopyIs()
        {
            // B8 adds an eighth formula fed by the constant F1, while only rows 1 to 7 are copied;
            // the test still expects one clone into the Copy sheet with eight source cells and a
            // full match.
            var calculation = Calculation(7, 1.5, "=A{0}*1").Set("Calc", "B8", "=F1*1").Set("Calc", "F1", 99);
            CopyValues(calculation, 7, calculation, "Copy", "A");

            var clone = CloneDetector.FindClones(Analyze(calculation), null).Single();

            Assert.Equal("Copy", clone.WorksheetTo().Name);
            Assert.Equal(8, clone.CellsFrom.Count);
            Assert.Equal(100, clone.Match);
        }
    }
}
