/*
 * Builds one workbook with NPOI through SheetBuilder, saves it, runs DefaultAnalyzer over the file
 * and keeps the resulting Spreadsheet in a lazily built static that every test reads. Each test
 * fetches cells by a "Sheet!A1" key through Get and compares the analyzer's answers with what the
 * formulas set up in BuildModel imply, so changing one formula there can change the expected
 * values of several tests. Some tests call DetermineDataBlocks or DetermineFormatType on the
 * shared model before reading what those calls fill in. The chart and pivot test builds and
 * analyzes a workbook of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.Processors;
using Fenravio.Util;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Model queries on an analyzed workbook: links, depths, siblings, blocks, formats and parts.</summary>
    public class ModelTests
    {
        /// <summary>
        /// Pairs of a number format and its expected description. BuildModel writes 12.345 with the
        /// Nth format into Formats row N, and NumberFormatsAreTyped finds that row again with
        /// IndexOf, so the formats must stay distinct and their order decides the rows.
        /// </summary>
        public static readonly TheoryData<string, string> NumberFormats = new TheoryData<string, string>
        {
            { "", "Standard 3" },
            { "#,##0.000_);(#,##0.000)", "Number 3" },
            { "0.0%", "Percentage 1" },
            { "0.00E+00", "Scientific 2" },
            { "dd/mm/yyyy", "Date day-first" },
            { "mm/dd/yyyy", "Date month-first" },
            { "h:mm", "Date" },
            { "[Red]0.00", "Number 2 [Red]" },
            { "[>=100]0", "Number 0 [>=100]" },
            { "\"Days \"0", "Number 0" },
            { "€#,##0.00", "Currency 2 €" },
            { "\"$\"#,##0", "Currency 0 \"$\"" },
            { "@", "Text" }
        };

        /// <summary>
        /// Lazy&lt;T&gt; builds the model on first use and, in its default mode, only once even
        /// when tests run in parallel.
        /// </summary>
        private static readonly Lazy<Spreadsheet> Model = new Lazy<Spreadsheet>(BuildModel);

        private static Spreadsheet BuildModel()
        {
            var builder = new SheetBuilder();
            // Model is created before the names so that their formulas point at an existing sheet.
            // Rate names the single cell A3, Rates the range A1:A3 and Vat a constant with no cell
            // behind it; Refs!A3 and Refs!A4 use the last two.
            builder.Sheet("Model");
            var name = builder.Workbook.CreateName();
            name.NameName = "Rate";
            name.RefersToFormula = "Model!$A$3";
            name = builder.Workbook.CreateName();
            name.NameName = "Rates";
            name.RefersToFormula = "Model!$A$1:$A$3";
            name = builder.Workbook.CreateName();
            name.NameName = "Vat";
            name.RefersToFormula = "0.21";
            for (var i = 1; i <= 3; i++)
            {
                builder.Set("Model", "A" + i, i + 1).Set("Model", "B" + i, "=A" + i + "*2")
                    .Set("Model", "G" + i, "=A" + i + "*$A$1").Set("Model", "H" + i, "=SUM(A$1:A" + i + ")")
                    .Set("Model", "I" + i, "=Rate*A" + i).Set("Other", "B" + i, "=Model!A" + i + "*3");
            }
            // C1 gives a two-level chain over B1 and A1; D1 and D2 refer to each other and E1 only
            // depends on that loop; F1 and F2 cover INDIRECT and a comparison. K1, K2, K4, L1 and
            // L2 each add 1 to the cell ten columns left, one sibling class with row 3 empty. Refs
            // covers a long range, a sheet span, a range name and a constant name.
            builder.Set("Model", "C1", "=B1+A1").Set("Model", "D1", "=D2+1").Set("Model", "D2", "=D1*2").Set("Model", "E1", "=D1*2")
                .Set("Model", "F1", "=INDIRECT(\"A1\")").Set("Model", "F2", "=A1>2")
                .Set("Model", "K1", "=A1+1").Set("Model", "K2", "=A2+1").Set("Model", "L1", "=B1+1").Set("Model", "L2", "=B2+1")
                .Set("Model", "K4", "=A4+1").Set("Other", "A1", "=Model!A1+Model!A2")
                .Set("Refs", "A1", "=SUM(Model!A1:A100)").Set("Refs", "A2", "=SUM(Model:Other!A1)").Set("Refs", "A3", "=SUM(Rates)").Set("Refs", "A4", "=Vat*Model!A1");
            // A1:B3 is a filled table, C4:C5 touches it only at the corner with B3, and E1 stands
            // alone.
            builder.Set("Blocks", "A1", "Name").Set("Blocks", "B1", "Amount").Set("Blocks", "A2", "x").Set("Blocks", "B2", 3)
                .Set("Blocks", "A3", "y").Set("Blocks", "B3", 4).Set("Blocks", "C4", "=B3*2").Set("Blocks", "C5", 7).Set("Blocks", "E1", 9);
            for (var i = 1; i <= 3; i++)
                builder.Set("Copies", "A" + i, i).Set("Copies", "D" + i, i).Set("Copies", "E" + i, i * 10)
                    .Set("Copies", "B" + i, "=VLOOKUP(A" + i + ",$D$1:$E$3,2)").Set("Copies", "C" + i, "=SUM($A:$A)");
            var row = 0;
            foreach (var format in NumberFormats)
            {
                var style = builder.Workbook.CreateCellStyle();
                style.DataFormat = builder.Workbook.CreateDataFormat().GetFormat((string)format[0]);
                // row is incremented before the A1 address is built, so A1 row N is NPOI row index
                // N - 1, which is why GetRow takes row - 1.
                builder.Set("Formats", "A" + ++row, 12.345).Sheet("Formats").GetRow(row - 1).GetCell(0).CellStyle = style;
            }
            var analyzer = new DefaultAnalyzer();
            analyzer.Analyze(builder.Save("model.xlsx"));
            return analyzer.GetResult();
        }

        private static Cell Get(string sheetAndCell)
        {
            var parts = sheetAndCell.Split('!');
            return Model.Value.GetWorksheet(parts[0]).GetCell(parts[1]);
        }

        private static string Names(IEnumerable<Cell> cells)
        {
            return string.Join(" ", cells.Select(x => x.GetLocationIncludingSheetnameString()).OrderBy(x => x));
        }

        [Fact]
        public void AnalyzedCellsAnswerPrecedentAndDependentQueries()
        {
            // C1 is =B1+A1 and B1 is =A1*2, so the direct precedents A1 and B1 are also all the
            // transitive ones. The depth counts A1 as 0, B1 as 1 and C1 as 2. B1 is used by C1 and
            // by L1 (=B1+1), giving two dependents.
            var total = Get("Model!C1");

            Assert.Equal("Model!A1 Model!B1", Names(total.GetPrecedents()));
            Assert.Equal("Model!C1 Model!L1", Names(Get("Model!B1").GetDependents()));
            Assert.Equal(2, Get("Model!B1").NDependents);
            Assert.Equal(2, total.GetPathDepth());
            Assert.Equal("Model!A1 Model!B1", Names(total.GetTransitivePrecedents()));
            Assert.False(total.HasCircularDependency());
        }

        /// <summary>
        /// A1 is a constant with depth 0 and no transitive precedents. D2 lies in the D1/D2 loop
        /// and E1 only depends on it, yet both are expected to report depth -2 and a circular
        /// dependency, and to throw AnalyzerException when asked for transitive precedents.
        /// </summary>
        [Theory]
        [InlineData("Model!A1", 0, "")]
        [InlineData("Model!D2", -2, null)]
        [InlineData("Model!E1", -2, null)]
        public void PathDepthCountsFormulaLevelsAndMarksCycles(string address, int depth, string transitive)
        {
            var cell = Get(address);

            Assert.Equal(depth, cell.GetPathDepth());
            Assert.Equal(transitive == null, cell.HasCircularDependency());
            if (transitive == null)
                Assert.Throws<AnalyzerException>(() => cell.GetTransitivePrecedents());
            else
                Assert.Equal(transitive, Names(cell.GetTransitivePrecedents()));
        }

        /// <summary>
        /// B3 copies =A1*2 and so reaches only A3; G3 keeps the absolute $A$1 besides A3; H3's
        /// SUM(A$1:A3) spans A1 to A3; I2 adds the named cell A3 to A2; Other!B3 reaches across to
        /// Model!A3.
        /// </summary>
        [Theory]
        [InlineData("Model!B3", "Model!A3")]
        [InlineData("Model!G3", "Model!A1 Model!A3")]
        [InlineData("Model!H3", "Model!A1 Model!A2 Model!A3")]
        [InlineData("Model!I2", "Model!A2 Model!A3")]
        [InlineData("Other!B3", "Model!A3")]
        public void SiblingsInferTheirPrecedentsFromTheFirstCell(string address, string precedents)
        {
            var cell = Get(address);

            Assert.Equal(precedents, Names(cell.GetPrecedents()));
            Assert.NotSame(cell, cell.SiblingClass.Cells[0]);
        }

        [Theory]
        [InlineData("Copies!C1")]
        [InlineData("Copies!C3")]
        public void WholeColumnsStayWholeInCopiedFormulas(string address)
        {
            Assert.True(Get(address).ReferencedCellsOrRanges.Single().IsAnEntireRowOrColumn);
        }

        [Fact]
        public void CopiedLookupsFindTheirTable()
        {
            Assert.Equal("D1:E3", new CellLookupProcessor().GetLookupReference(Get("Copies!B3")).LookupReference.LocationString);
        }

        [Theory]
        [InlineData("Refs!A1", 50, "Model")]
        [InlineData("Refs!A2", 2, "Model Other")]
        [InlineData("Refs!A3", 3, "Model")]
        [InlineData("Refs!A4", 1, "Model")]
        public void PrecedentsCoverLongRangesSheetSpansAndNames(string address, int count, string sheets)
        {
            var precedents = Get(address).GetPrecedents();

            Assert.Equal(count, precedents.Count);
            Assert.Equal(sheets, string.Join(" ", precedents.Select(x => x.Worksheet.Name).Distinct()));
        }

        [Fact]
        public void SiblingClassGivesItsRangeAndContiguousRanges()
        {
            // K4 is a copy of the same relative formula as K1, K2, L1 and L2, so its class has
            // five cells with bounding range K1:L4. The empty row 3 splits it into the contiguous
            // ranges K1:L2 and K4.
            var siblings = Get("Model!K4").SiblingClass;

            Assert.Equal(5, siblings.Cells.Count);
            Assert.Equal("K1:L4", siblings.GetRange());
            Assert.Equal(new[] { "K1:L2", "K4" }, siblings.ContiguousCellRanges.Select(x => x.ToString()));
        }

        [Fact]
        public void FormulasOnAnotherSheetConnectTheSheets()
        {
            // Other!B1 to B3 refer to Model once each and Other!A1 twice, five references in all,
            // which is the expected thickness. The connection is kept on the referring sheet, so
            // Model, which refers to no other sheet, has none.
            var connection = Model.Value.GetWorksheet("Other").WorksheetConnections.Single();

            Assert.Equal(ConnectionType.Formula, connection.Type);
            Assert.Equal("Model->Other", connection.Name);
            Assert.Equal(5, connection.Thickness);
            Assert.Equal(5, Model.Value.GetWorksheet("Other").ConnectionThickness(Model.Value.GetWorksheet("Model")));
            Assert.Empty(Model.Value.GetWorksheet("Model").WorksheetConnections);
        }

        [Theory]
        [InlineData("Model!F1", true, false)]
        [InlineData("Model!F2", false, true)]
        public void IndirectAndTestFormulasAreRecognised(string address, bool indirect, bool test)
        {
            Assert.Equal(indirect, Get(address).IsIndirect());
            Assert.Equal(test, Get(address).IsTest());
        }

        [Fact]
        public void DataBlocksAreRectanglesOfSideBySideCells()
        {
            var sheet = Model.Value.GetWorksheet("Blocks");

            // DataBlocks is filled by this call, so it has to come before the assertions. The
            // expected names are the top-left text Name, Block plus the address for the formula at
            // C4, and the value 9 for the lone E1.
            sheet.DetermineDataBlocks();

            Assert.Equal("Name A1:B3; Block C4 C4:C5; 9 E1:E1", string.Join("; ", sheet.DataBlocks.Select(x =>
                x.Name + " " + AuxConverter.ConvertToStr(x.MinColumn, x.MinRow) + ":" + AuxConverter.ConvertToStr(x.MaxColumn, x.MaxRow))));
            Assert.Same(sheet.DataBlocks[1], sheet.GetCell("C5").GetContainingDataBlock());
        }

        [Theory]
        [MemberData(nameof(NumberFormats))]
        public void NumberFormatsAreTyped(string format, string expected)
        {
            var cell = Get("Formats!A" + (NumberFormats.Select(x => (string)x[0]).ToList().IndexOf(format) + 1));
            var cellFormat = cell.CellFormat;

            // cellFormat was read before this call, so the assertions expect DetermineFormatType
            // to fill in that same instance.
            cell.DetermineFormatType();

            // The description is the type, then the decimal count (left out for Date and Text),
            // then any currency symbol, colour, condition and day or month order, with empty parts
            // dropped; for [Red]0.00 this gives Number 2 [Red].
            var details = new[] { cellFormat.MonetarySymbol, cellFormat.ColorUsed, cellFormat.ConditionUsed, cellFormat.DayFirst ? "day-first" : "", cellFormat.MonthFirst ? "month-first" : "" };
            var decimals = cellFormat.FormatType == FormatType.Date || cellFormat.FormatType == FormatType.Text ? "" : cellFormat.NumberOfDecimals.ToString();
            Assert.Equal(expected, string.Join(" ", new[] { cellFormat.FormatType.ToString(), decimals }.Concat(details).Where(x => !string.IsNullOrEmpty(x))));
        }

        [Fact]
        public void AWholeNumberInTheGeneralFormatHasNoDecimals()
        {
            var cell = Get("Model!A1");

            cell.DetermineFormatType();

            Assert.Equal(0, cell.CellFormat.NumberOfDecimals);
        }

        /// <summary>
        /// UnrollRange runs on Blocks, whose rows end at 5: A1:B2 lists column A before column B,
        /// C:C and B4:B9 stop at row 5, and Other!B2:B8 keeps its sheet prefix and stops at B3, the
        /// last row of Other.
        /// </summary>
        [Theory]
        [InlineData("A1:B2", "A1 A2 B1 B2")]
        [InlineData("C3", "C3")]
        [InlineData("C:C", "C1 C2 C3 C4 C5")]
        [InlineData("B4:B9", "B4 B5")]
        [InlineData("Other!B2:B8", "Other!B2 Other!B3")]
        [InlineData("Nope!A99:A120", "Nope!A99 Nope!A100")]
        public void UnrollRangeListsTheCellsColumnByColumnWithinTheSheetRows(string range, string expected)
        {
            var cells = Model.Value.GetWorksheet("Blocks").UnrollRange(range);

            Assert.Equal(expected, string.Join(" ", cells.Cast<string>()));
        }

        [Fact]
        public void ChartsAndPivotTablesAreReadFromTheXlsxParts()
        {
            var builder = new SheetBuilder().Set("Data", "A1", "Name").Set("Data", "B1", "Amount");
            for (var i = 2; i <= 4; i++)
                builder.Set("Data", "A" + i, i).Set("Data", "B" + i, i * 2);
            var data = (XSSFSheet)builder.Sheet("Data");
            var chart = (XSSFChart)data.CreateDrawingPatriarch().CreateChart(new XSSFClientAnchor(0, 0, 0, 0, 4, 0, 10, 15));
            var lines = chart.ChartDataFactory.CreateLineChartData<double, double>();
            lines.AddSeries(DataSources.FromNumericCellRange(data, CellRangeAddress.ValueOf("A2:A4")), DataSources.FromNumericCellRange(data, CellRangeAddress.ValueOf("B2:B4")));
            chart.Plot(lines, chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom), chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left));
            ((XSSFSheet)builder.Sheet("Pivot")).CreatePivotTable(new AreaReference("A1:B4", NPOI.SS.SpreadsheetVersion.EXCEL2007), new CellReference("A3"), data);
            var analyzer = new DefaultAnalyzer();
            analyzer.Analyze(builder.Save("bellatro-model-parts-" + Guid.NewGuid().ToString("N") + ".xlsx"));
            var dataSheet = analyzer.GetResult().GetWorksheet("Data");
            var pivotSheet = analyzer.GetResult().GetWorksheet("Pivot");

            var charts = dataSheet.GetCharts().Cast<Chart>().ToList();
            var pivots = pivotSheet.GetPivots().Cast<PivotTable>().ToList();

            // The chart is reported by id with its value range as an absolute, sheet-qualified
            // address, while the pivot's source range carries neither sheet nor dollar signs.
            Assert.Equal("1 Data!$B$2:$B$4", string.Join(";", charts.Select(x => x.ChartId + " " + x.Location)));
            Assert.Equal("1 A1:B4", string.Join(";", pivots.Select(x => x.Id + " " + x.SourceLocation)));
            Assert.Empty(pivotSheet.GetCharts());
            Assert.Empty(dataSheet.GetPivots());
        }
    }
}
