/*
 * Builds one workbook in which sheets set up each smell next to its near misses, runs
 * DefaultAnalyzer over it once through a lazily built static and keeps the smells the analysis
 * controller detected. Key turns each smell's source, whether cell, sibling class, row, column or
 * worksheet, into a "Sheet!address" or sheet-name string, and Arguments flattens the refactoring
 * and explanation arguments into one string. ReportsTheSmellAtItsSource expects exactly one smell
 * of a type per source and checks its details; ReportsNothingWhereTheSmellIsMissing expects none
 * on the near misses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaTro.Domain.Observation;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Xunit;

namespace BellaTroTests
{
    /// <summary>
    /// Every registered risk analyzer, run by DefaultAnalyzer over one workbook that holds each smell on its own sheet.
    /// </summary>
    public class RiskAnalyzerTests
    {
        private static readonly Lazy<List<Smell>> _smells = new Lazy<List<Smell>>(AnalyzeWorkbook);

        /// <summary>
        /// Each case gives the smell type, the Key of its source, the expected Location, risk
        /// value, refactoring type and Arguments string, refactoring arguments before the bar and
        /// explanation arguments after it. For instance Fixed!B2 multiplies by 7.5, which B3 also
        /// adds, so the explanation names Fixed and B3; the ManyOperations case at Run!B1 is
        /// located on the copies B1:B3 and B5:B7 around the value in B4.
        /// </summary>
        [Theory]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!B1", null, 1, RefactoringType.FixedNumber011SmellSingleName, "1.19|")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!B2", null, 2, RefactoringType.FixedNumber011SmellDoubleName, "7.5|Fixed;B3")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!C1", null, 1, RefactoringType.FixedNumber012SmellName, "4;5|")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!D2", null, 3, RefactoringType.FixedNumber012SmellName, "3.3;8.8|")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!E2", null, 3, RefactoringType.FixedNumber012SmellName, "2.5;0.4|")]
        [InlineData(ObservationType.FeatureEnvy, "Envy!B1", "B1", 2, RefactoringType.FeatureEnvyFile, "Data|2;Data")]
        [InlineData(ObservationType.FeatureEnvy, "Envy!B3", "B3", 2, RefactoringType.FeatureEnvySheet, "Fixed,Data|2;Fixed,Data")]
        [InlineData(ObservationType.ManyOperations, "Ops!B8", "B8", 2, RefactoringType.Generalization, "B8|2")]
        [InlineData(ObservationType.ManyOperations, "Run!B1", "B1:B3|B5:B7", 1, RefactoringType.Generalization, "B1|1")]
        [InlineData(ObservationType.ManyReferences, "Ops!B8", "B8", 4, RefactoringType.IntroduceParameter, "|4")]
        [InlineData(ObservationType.ManyReferences, "Ops!B9", "B9", 2, RefactoringType.IntroduceParameter, "|2")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B1", "B1", 1, RefactoringType.SingleDoubleOperator, "|-")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B3", "B3", 1, RefactoringType.SingleMultipleDoubleOperator, "|-")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B4", "B4", 1, RefactoringType.MultipleDoubleOperator, "|-;+")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B5", "B5", 1, RefactoringType.MultipleMultipleDoubleOperator, "|*")]
        [InlineData(ObservationType.HiddenSheet, "Hidden", null, 1, RefactoringType.DisplaySheet, "|Hidden")]
        [InlineData(ObservationType.HiddenSheet, "VeryHidden", null, 1, RefactoringType.DisplaySheetVeryHidden, "|VeryHidden")]
        [InlineData(ObservationType.StandardCellError, "Err!A3", "A3", 1, RefactoringType.FixDivisionByZero, "|1;A3")]
        [InlineData(ObservationType.StandardCellError, "Err!B1", "B1", 1, RefactoringType.FixNotAvailable, "|1;B1")]
        [InlineData(ObservationType.StandardCellError, "Err!B2", "B2", 1, RefactoringType.FixInvalidValue, "|1;B2")]
        [InlineData(ObservationType.StandardCellError, "Err!B3", "B3", 1, RefactoringType.FixInvalidNumber, "|1;B3")]
        [InlineData(ObservationType.SecondDegreeErrorInFormula, "Err!A4", "A4:A5", 1, RefactoringType.SecondDegreeErrorInMultipleFormulas, "#DIV/0!;A3|#DIV/0!;#DIV/0!;A3;2;Err")]
        [InlineData(ObservationType.SecondDegreeErrorInFormula, "Err2!A1", "A1", 1, RefactoringType.SecondDegreeErrorInSingleFormula, "#DIV/0!;Err!A3|#DIV/0!;#DIV/0!;Err!A3;1;Err2")]
        [InlineData(ObservationType.HiddenRow, "Hid!2", "1", 1, RefactoringType.UnhideRows, "1;2|1;2")]
        [InlineData(ObservationType.HiddenColumn, "Hid!B", "1", 1, RefactoringType.DeleteHiddenColumns, "1;B|1;B")]
        [InlineData(ObservationType.Hidden, "Hid!C1", "C1", 1, RefactoringType.DeleteHiddenCells, "|1;C1")]
        [InlineData(ObservationType.DuplicatedCalculations, "Dup!B1", "B1,C3", 2, RefactoringType.DuplicateCell, "|2;Dup;B1;C3")]
        [InlineData(ObservationType.EmptyCellReference, "Empty!B1", "B1", 1, RefactoringType.RemoveSingleEmptyCellReference, "|Z9;B1")]
        [InlineData(ObservationType.EmptyCellReference, "Empty!B5", "B5", 1, RefactoringType.RemovePairOfEmptyCellReferences, "|Z1;Z2;B5")]
        [InlineData(ObservationType.EmptyCellReference, "Empty!C1", "C1:C2", 1, RefactoringType.RemovePairOfFormulasWithSingleEmptyCellReference, "|Y1;Y2;C1;C2")]
        [InlineData(ObservationType.InterruptedFormulaRange, "Run", null, 2, RefactoringType.RemoveValuesFromRange, "B4|B1;B7;B4;Run;1")]
        [InlineData(ObservationType.InterruptedFormulaRange, "RunRow", null, 2, RefactoringType.RemoveValuesFromRange, "D2|A2;G2;D2;RunRow;1")]
        [InlineData(ObservationType.MergedCell, "Merge!A1", "A1", 1, RefactoringType.UnmergeCell, "|A1;B1;number;2;5")]
        [InlineData(ObservationType.MergedCell, "Merge!D1", "D1", 1, RefactoringType.UnmergeCellAndAlign, "|D1;F2;formula;6;C5+1")]
        [InlineData(ObservationType.ReferenceToMergedCell, "Merge!A3", null, 1, RefactoringType.SwitchReferenceToTopLeftCell, "Merge;A1;B1|A1;B1")]
        [InlineData(ObservationType.SumIncludesSubtotals, "Sub!A5", null, 1, RefactoringType.FixSumIncludesSubtotals, "|A4;A1")]
        [InlineData(ObservationType.ConditionalComplexity, "Cond!B1", "B1", 2, RefactoringType.ConditionalIf, "|B1")]
        [InlineData(ObservationType.UnexpectedRange, "Range!B1", "B1", 1, RefactoringType.ExpandTheArguments, "A1:A7;A2:A7;B1|A1:A7;B1")]
        [InlineData(ObservationType.UnexpectedRange, "Range!B2", "B2", 1, RefactoringType.ExpandTheArguments, "A2:A6;A2:A7;B2|A2:A6;B2")]
        [InlineData(ObservationType.UnexpectedRange, "Range!A11", "A11", 1, RefactoringType.ExpandTheArguments, "A10:G10;B10:G10;A11|A10:G10;A11")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G1", null, 1, RefactoringType.UseAnAddress, "True;VLOOKUP;E1:F3|True;VLOOKUP;E1:F3")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G2", null, 3, RefactoringType.UseAnAddress, "False;VLOOKUP;A1:C3|False;VLOOKUP;A1:C3")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G3", null, 1, RefactoringType.UseAnAddress, "True;HLOOKUP;A1:C3|True;HLOOKUP;A1:C3")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G4", null, 3, RefactoringType.UseAnAddress, "False;LOOKUP;A1:A3|False;LOOKUP;A1:A3")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G5", null, 1, RefactoringType.UseAnAddress, "True;LOOKUP;A1:C1|True;LOOKUP;A1:C1")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G8", null, 3, RefactoringType.UseAnAddress, "False;VLOOKUP;$A$1:$C$3|False;VLOOKUP;$A$1:$C$3")]
        [InlineData(ObservationType.CircularChain, "CycA", null, 1, RefactoringType.TestCircularChain, "|CycA,A1,CycB;CycB,B1,CycC;CycC,A1,CycA;3;A1,CycB!A1+1")]
        public void ReportsTheSmellAtItsSource(ObservationType type, string source, string location, int risk, RefactoringType refactoring, string arguments)
        {
            // Assert.Single fails when a type is reported twice at one source as well as when it
            // is absent.
            var smell = Assert.Single(_smells.Value, x => x.AnalysisType == type && Key(x) == source);
            Assert.Equal(location, smell.Location);
            Assert.Equal(risk, smell.RiskValue);
            Assert.Equal(refactoring, smell.Refactoring.Type);
            Assert.Equal(arguments, Arguments(smell));
        }

        /// <summary>
        /// A null type rules out every smell at the source; Data only holds values that Envy refers
        /// to. A sheet name also covers every cell, row and column on that sheet.
        /// </summary>
        [Theory]
        [InlineData(null, "Data")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!C2")]
        [InlineData(ObservationType.NumberInFormulaSmell, "Fixed!D1")]
        [InlineData(ObservationType.FeatureEnvy, "Envy!B2")]
        [InlineData(ObservationType.ManyOperations, "Ops!B7")]
        [InlineData(ObservationType.ManyReferences, "Ops!C1")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B2")]
        [InlineData(ObservationType.DoubleOperator, "Ops!B6")]
        [InlineData(ObservationType.StandardCellError, "Err!A4")]
        [InlineData(ObservationType.SecondDegreeErrorInFormula, "Err!A3")]
        [InlineData(ObservationType.Hidden, "Hid!A3")]
        [InlineData(ObservationType.DuplicatedCalculations, "Dup!D1")]
        [InlineData(ObservationType.EmptyCellReference, "Empty!D1")]
        [InlineData(ObservationType.InterruptedFormulaRange, "RunGap")]
        [InlineData(ObservationType.MergedCell, "Merge!H1")]
        [InlineData(ObservationType.ReferenceToMergedCell, "Merge!C6")]
        [InlineData(ObservationType.SumIncludesSubtotals, "Sub!A4")]
        [InlineData(ObservationType.SumIncludesSubtotals, "Sub!A6")]
        [InlineData(ObservationType.ConditionalComplexity, "Cond!B2")]
        [InlineData(ObservationType.UnexpectedRange, "Range!B3")]
        [InlineData(ObservationType.UnexpectedRange, "Range!B4")]
        [InlineData(ObservationType.ApproximateLookup, "Look!G6")]
        [InlineData(ObservationType.CircularChain, "Envy")]
        public void ReportsNothingWhereTheSmellIsMissing(ObservationType? type, string source)
        {
            // Matching on source plus "!" lets a sheet name match its cells, rows and columns
            // without matching another sheet whose name merely starts with it, such as RunGap for
            // Run.
            Assert.DoesNotContain(_smells.Value, x => (type == null || x.AnalysisType == type) && (Key(x) == source || Key(x).StartsWith(source + "!")));
        }

        private static List<Smell> AnalyzeWorkbook()
        {
            var book = new SheetBuilder();
            // B2 and B3 share 7.5, C1 holds the pair 4 and 5, and D2 and E2 repeat constants of D1
            // and E1 and carry risk 3; C2's 100 and D1 are not reported.
            Fill(book, "Fixed", "A1", 1, "A2", 2, "A3", 3, "B1", "=A1*1.19", "B2", "=A2*7.5", "B3", "=A3+7.5", "C1", "=A1*4+5", "C2", "=A2*100", "D1", "=A1*3.3", "D2", "=A2*3.3+8.8", "E1", "=A1*2.5+0.4", "E2", "=A3*2.5+0.4");
            Fill(book, "Data", "A1", 1, "A2", 2, "A3", 3);
            // B1 makes three references to Data against one local, B3 four split over Fixed and
            // Data with none local, and B2 one of each, which stays unreported.
            Fill(book, "Envy", "A1", 5, "B1", "=Data!A1+Data!A2+Data!A3+A1", "B2", "=Data!A1+A1", "B3", "=Data!A1+Data!A2+Fixed!A1+Fixed!A2");
            // B1, B3, B4 and B5 hold doubled signs; B2's *- and the -- inside the text of B6 are
            // not reported. B8 refers to A1 four times and B9 twice.
            Fill(book, "Ops", "A1", 4, "A2", 5, "A3", 6, "B1", "=A1--A1", "B2", "=A1*-A1", "B3", "=A1---A1", "B4", "=A1-+A1", "B5", "=A1*--A1", "B6", "=A1&\"a--b\"",
                "B7", "=A1", "B8", "=A1+A1+A1*A1", "B9", "=SUM(A1:A3)+A1", "C1", "=2+3");
            // A3 divides by the zero in A2, A4 and A5 build on A3 and Err2!A1 builds on A4, so the
            // error's origin, its same-sheet users and a user on another sheet are told apart; B1,
            // B2 and B3 give #N/A, #VALUE! and #NUM!.
            Fill(book, "Err", "A1", 1, "A2", 0, "A3", "=A1/A2", "A4", "=A3+1", "A5", "=A3*2", "B1", "=NA()", "B2", "=A1+\"x\"", "B3", "=SQRT(-1)");
            Fill(book, "Err2", "A1", "=Err!A4+1");
            Fill(book, "Hid", "A1", 1, "A2", 2, "A3", 3, "B1", 3, "C1", "=A1");
            // The style's hidden flag goes on C1, a formula, and on A3, a constant; row 2 gets
            // zero height and column B, index 1, is hidden.
            var hidden = book.Workbook.CreateCellStyle();
            hidden.IsHidden = true;
            book.Sheet("Hid").GetRow(0).GetCell(2).CellStyle = hidden;
            book.Sheet("Hid").GetRow(2).GetCell(0).CellStyle = hidden;
            book.Sheet("Hid").GetRow(1).ZeroHeight = true;
            book.Sheet("Hid").SetColumnHidden(1, true);
            // B1 and C3 both sum A1:A2, C3 with an anchored start, and are reported as a pair; D1
            // and E5 both read A1 and are not.
            Fill(book, "Dup", "A1", 1, "A2", 2, "B1", "=SUM(A1:A2)", "C3", "=SUM($A$1:A2)", "D1", "=A1", "E5", "=$A$1");
            // B1 reads the empty Z9, B5 two empty cells, and the copies C1 and C2 one empty cell
            // each; D1 reads only filled cells.
            Fill(book, "Empty", "A1", 1, "A2", 2, "B1", "=A1+Z9", "B5", "=Z1+Z2", "C1", "=Y1+A1", "C2", "=Y2+A2", "D1", "=A1+A2");
            // In Run the copied formulas in column B are broken by the value 99 in B4; in RunGap
            // B4 is left empty, which is not reported. RunRow repeats this across row 2 with D2.
            for (var i = 1; i <= 7; i++)
            {
                Fill(book, "Run", "A" + i, i, "B" + i, i == 4 ? (object)99 : "=A" + i + "*3");
                Fill(book, "RunGap", "A" + i, i);
                if (i != 4)
                {
                    Fill(book, "RunGap", "B" + i, "=A" + i + "*3");
                }
            }
            for (var i = 0; i < 7; i++)
            {
                var column = ((char)('A' + i)).ToString();
                Fill(book, "RunRow", column + "1", i, column + "2", i == 3 ? (object)99 : "=" + column + "1*3");
            }
            // The merged regions are A1:B1 holding a number, D1:F2 holding a formula and H1:I1
            // holding text, which is not reported; A3 refers to the merged A1, C6 to the unmerged
            // C5.
            Fill(book, "Merge", "A1", 5, "A3", "=A1*3", "C5", 2, "C6", "=C5*2", "D1", "=C5+1", "H1", "text");
            book.Sheet("Merge").AddMergedRegion(new CellRangeAddress(0, 0, 0, 1));
            book.Sheet("Merge").AddMergedRegion(new CellRangeAddress(0, 1, 3, 5));
            book.Sheet("Merge").AddMergedRegion(new CellRangeAddress(0, 0, 7, 8));
            // A4 subtotals A1:A3, so the SUM in A5 over A1:A4 counts those values twice; the MAX
            // in A6 over the same range is not reported.
            Fill(book, "Sub", "A1", 1, "A2", 2, "A3", 3, "A4", "=SUM(A1:A3)", "A5", "=SUM(A1:A4)", "A6", "=MAX(A1:A4)");
            Fill(book, "Cond", "A1", 1, "B1", "=IF(A1>1,IF(A1>2,1,2),3)", "B2", "=IF(A1>1,1,2)");
            // B1 counts A1:A7 including the text header and B2 leaves A7 out of the numbers A2:A7,
            // so both point to A2:A7; B3 matches it and B4 is a SUM. Row 10 mirrors this across
            // B10:G10 for A11.
            Fill(book, "Range", "A1", "Head", "B1", "=COUNT(A1:A7)", "B2", "=COUNT(A2:A6)", "B3", "=COUNT(A2:A7)", "B4", "=SUM(A1:A7)");
            for (var i = 2; i <= 7; i++)
            {
                Fill(book, "Range", "A" + i, i, (char)('A' + i - 1) + "10", i);
            }
            Fill(book, "Range", "A10", "Head", "A11", "=COUNT(A10:G10)");
            var name = book.Workbook.CreateName();
            name.NameName = "Unsorted";
            name.RefersToFormula = "Look!$A$1:$C$3";
            // Column A of A1:C3 holds 1, 3, 2 and row 1 holds 1, 2, 3, while E1:E3 ascends; the
            // first argument is True exactly where the searched column or row ascends, with risk 1
            // instead of 3. G6 asks for an exact match; G8 reaches A1:C3 through Unsorted.
            Fill(book, "Look", "A1", 1, "B1", 2, "C1", 3, "A2", 3, "B2", 1, "C2", 2, "A3", 2, "B3", 8, "C3", 9, "E1", 1, "E2", 2, "E3", 3, "F1", 10, "F2", 20, "F3", 30,
                "G1", "=VLOOKUP(2,E1:F3,2)", "G2", "=VLOOKUP(2,A1:C3,2)", "G3", "=HLOOKUP(2,A1:C3,2,TRUE)", "G4", "=LOOKUP(2,A1:A3,B1:B3)",
                "G5", "=LOOKUP(2,A1:C1,A2:C2)", "G6", "=VLOOKUP(2,E1:F3,2,FALSE)", "G8", "=VLOOKUP(2,Unsorted,2)");
            // No cell refers to itself even indirectly, since CycB!A1 is a constant, but the
            // sheets form the ring CycA, CycB, CycC and back, one referring cell per link in the
            // arguments.
            Fill(book, "CycA", "A1", "=CycB!A1+1");
            Fill(book, "CycB", "A1", 1, "B1", "=CycC!A1*2");
            Fill(book, "CycC", "A1", "=CycA!A1+1");
            Fill(book, "Hidden", "A1", 1);
            Fill(book, "VeryHidden", "A1", 1);
            book.Workbook.SetSheetHidden(book.Workbook.GetSheetIndex("Hidden"), SheetState.Hidden);
            book.Workbook.SetSheetHidden(book.Workbook.GetSheetIndex("VeryHidden"), SheetState.VeryHidden);
            var analyzer = new DefaultAnalyzer();
            analyzer.Analyze(book.Save("smells.xlsx"));
            return analyzer.AnalysisController.DetectedSmells;
        }

        private static void Fill(SheetBuilder builder, string sheet, params object[] cells)
        {
            // cells alternates address and value, so it must have an even length.
            for (var i = 0; i < cells.Length; i += 2)
            {
                builder.Set(sheet, (string)cells[i], cells[i + 1]);
            }
        }

        private static string Key(Smell smell)
        {
            switch (smell.Source)
            {
                // Rows and columns use their own ToString after the '!', giving keys such as Hid!2
                // and Hid!B.
                case Cell cell:
                    return cell.Worksheet.Name + "!" + cell.Location;
                case SiblingClass siblingClass:
                    return siblingClass.Worksheet.Name + "!" + siblingClass.Cells[0].Location;
                case Row row:
                    return row.Worksheet.Name + "!" + row;
                case Column column:
                    return column.Worksheet.Name + "!" + column;
                // Any other source is cast to Worksheet, which throws for anything else.
                default:
                    return ((Worksheet)smell.Source).Name;
            }
        }

        private static string Arguments(Smell smell)
        {
            // Null argument arrays count as empty, so the bar is always present and an empty side
            // shows as nothing before or after it.
            return string.Join(";", smell.Refactoring.RefactoringArguments ?? new string[0]) + "|" + string.Join(";", smell.Refactoring.ExplanationArguments ?? new string[0]);
        }
    }
}
