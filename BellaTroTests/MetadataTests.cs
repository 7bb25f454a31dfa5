/*
 * Builds workbooks with SheetBuilder and NPOI, sets the properties and parts an analysis should
 * find, and saves them. DefaultAnalyzer.Analyze then runs on the file, and GetResult's spreadsheet
 * model is compared with what was set. That comparison covers Metadata, Property, worksheets,
 * named ranges and external files. External links, which NPOI cannot write, are patched into the
 * saved zip package before analysis. File timestamps are set after the last write so the analyzer
 * sees them unchanged.
 */
using System;
using System.IO;
using System.Linq;
using BellaTro.Domain.Workbook;
using Fenravio.BellaTro.SmellAnalyzer;
using Ionic.Zip;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Workbook metadata read by an analysis run: properties, file facts, pivot tables, charts, names and external links.</summary>
    public class MetadataTests
    {
        [Fact]
        public void ReadsTheMetadataOfAnXlsx()
        {
            // C2 holds a placeholder formula to a far cell. After saving, it is rewritten into a
            // reference through external link 1.
            var builder = new SheetBuilder()
                .Set("Data", "A1", "Region").Set("Data", "B1", "Sales")
                .Set("Data", "A2", "North").Set("Data", "B2", 10)
                .Set("Data", "A3", "South").Set("Data", "B3", 20)
                .Set("Data", "C2", "=Data!$Z$99");
            var workbook = (XSSFWorkbook)builder.Workbook;
            // Each property gets a distinct value, so a swapped mapping in the analyzer would show
            // up in the comparison.
            var core = workbook.GetProperties().CoreProperties;
            core.Creator = "Ada";
            core.Title = "Budget";
            core.Category = "Finance";
            core.Description = "Yearly";
            core.Subject = "Costs";
            core.ContentStatus = "Draft";
            core.LastModifiedByUser = "Bob";
            core.Keywords = "money";
            var extended = workbook.GetProperties().ExtendedProperties.GetUnderlyingProperties();
            extended.Company = "Acme";
            extended.Manager = "Carol";
            extended.HyperlinkBase = "http://example.org/";
            // App version 15 is expected to map to Excel2013; the theory below covers 12, 14 and
            // 16.
            extended.AppVersion = "15.0300";
            // Manual calculation is stored in the workbook's calcPr element.
            workbook.GetCTWorkbook().calcPr = new CT_CalcPr { calcMode = ST_CalcMode.manual };
            var name = workbook.CreateName();
            name.NameName = "Sales";
            name.RefersToFormula = "Data!$B$2:$B$3";
            // A name starting with an underscore is expected to be left out, so only Sales appears
            // in NamedRangesLookup.
            var systemName = workbook.CreateName();
            systemName.NameName = "_Filter";
            systemName.RefersToFormula = "Data!$A$1:$B$3";
            var data = (XSSFSheet)builder.Sheet("Data");
            var pivotSheet = (XSSFSheet)builder.Sheet("Pivot");
            var source = new AreaReference("Data!A1:B3", SpreadsheetVersion.EXCEL2007);
            // Two pivot tables share one source. Only the second has refreshOnLoad switched off,
            // so the reported flags read true then false.
            pivotSheet.CreatePivotTable(source, new CellReference("A1"), data).AddRowLabel(0);
            pivotSheet.CreatePivotTable(source, new CellReference("E1"), data).AddRowLabel(0);
            pivotSheet.GetPivotTables()[1].GetPivotCacheDefinition().GetCTPivotCacheDefinition().refreshOnLoad = false;
            AddChart(data, "Trend", false);
            AddChart(data, "Totals", true);
            // Saving comes before LinkExternalWorkbook, which edits the written file.
            var path = builder.Save("book.xlsx");
            LinkExternalWorkbook(path, "Data!$Z$99", "[1]Sheet1!A1", "Reports/Other%20Book.xlsx");
            // The last-write time is set after every edit to the file, since any later write would
            // move it.
            var modified = new DateTime(2040, 1, 2, 3, 4, 5);
            File.SetLastWriteTime(path, modified);
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path);

            var spreadsheet = analyzer.GetResult();
            var metadata = spreadsheet.Metadata;
            // Values sit at matching indexes. Creator maps to Authors, Category to Categories,
            // Description to Comment, ContentStatus to Status and Keywords to Tags.
            Assert.Equal(new[] { "Ada", "Budget", "Finance", "Yearly", "Costs", "Draft", "Bob", "money", "Acme", "Carol", "http://example.org/" },
                new[] { metadata.Authors, metadata.Title, metadata.Categories, metadata.Comment, metadata.Subject, metadata.Status, metadata.LastModifiedBy, metadata.Tags, metadata.Company, metadata.Manager, metadata.HyperlinkBase });
            Assert.Equal(modified, metadata.LastModifiedDate);
            // Creation date and size come from the file system, not from document properties.
            Assert.Equal(File.GetCreationTime(path), metadata.CreatedDate);
            Assert.Equal(new FileInfo(path).Length, metadata.Filesize);
            Assert.Equal(SpreadsheetApplicationType.Excel2013, metadata.SpreadsheetAppVersion);
            Assert.Equal(WorkbookCalculationMode.Manual, spreadsheet.Property.CalculationMode);
            Assert.Equal(new[] { true, false }, spreadsheet.GetWorksheet("Pivot").PivotTables.Select(x => x.IsRefreshOnLoad));
            Assert.Equal(new[] { "Trend Line", "Totals Column" }, spreadsheet.GetWorksheet("Data").Charts.Select(x => x.Title + " " + x.Type));
            // Only one named range is reported, and its min and max locations give the referenced
            // area.
            var sales = spreadsheet.NamedRangesLookup.Single().Value;
            Assert.Equal("Data", sales.Worksheet);
            Assert.Equal("$B$2:$B$3", sales.MinLocation.Address() + ":" + sales.MaxLocation.Address());
            // ExternalFilesLookup is keyed by the link number used in formulas ([1]) and keeps the
            // target as written, still percent-encoded.
            Assert.Equal("Reports/Other%20Book.xlsx", spreadsheet.ExternalFilesLookup[1]);
            // The external sheet is named with the decoded file name in brackets.
            Assert.True(spreadsheet.GetWorksheet("[Other Book.xlsx]Sheet1").IsExternal);
        }

        /// <summary>
        /// Version 12 maps to Excel2007, 14 to Excel2010 and 16 to Excel2016, and autoNoTable maps
        /// to AutomaticExceptDataTables.
        /// </summary>
        [Theory]
        [InlineData("12.0000", ST_CalcMode.auto, SpreadsheetApplicationType.Excel2007, WorkbookCalculationMode.Automatic)]
        [InlineData("14.0300", ST_CalcMode.auto, SpreadsheetApplicationType.Excel2010, WorkbookCalculationMode.Automatic)]
        [InlineData("16.0300", ST_CalcMode.autoNoTable, SpreadsheetApplicationType.Excel2016, WorkbookCalculationMode.AutomaticExceptDataTables)]
        public void ReadsTheApplicationVersionAndCalculationMode(string appVersion, ST_CalcMode calcMode, SpreadsheetApplicationType version, WorkbookCalculationMode mode)
        {
            var builder = new SheetBuilder().Set("Data", "A1", 1);
            var workbook = (XSSFWorkbook)builder.Workbook;
            workbook.GetProperties().ExtendedProperties.GetUnderlyingProperties().AppVersion = appVersion;
            workbook.GetCTWorkbook().calcPr = new CT_CalcPr { calcMode = calcMode };
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(builder.Save("book.xlsx"));

            Assert.Equal(version, analyzer.GetResult().Metadata.SpreadsheetAppVersion);
            Assert.Equal(mode, analyzer.GetResult().Property.CalculationMode);
        }

        [Fact]
        public void ReadsTheVersionAndCalculationModeOfAnXls()
        {
            // For .xls the version is expected to be Undefined. The calculation mode is set
            // through the sheet's CalcModeRecord, found by its sid.
            var builder = new SheetBuilder(true).Set("Data", "A1", 1);
            ((CalcModeRecord)((HSSFSheet)builder.Sheet("Data")).Sheet.FindFirstRecordBySid(CalcModeRecord.sid)).SetCalcMode(CalcModeRecord.MANUAL);
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(builder.Save("book.xls"));

            Assert.Equal(SpreadsheetApplicationType.Undefined, analyzer.GetResult().Metadata.SpreadsheetAppVersion);
            Assert.Equal(WorkbookCalculationMode.Manual, analyzer.GetResult().Property.CalculationMode);
        }

        /// <summary>
        /// Adds one chart anchored from column 4, row 0 to column 10, row 10. It plots labels A2:A3
        /// against values B2:B3, and column chooses column data over line data.
        /// </summary>
        private static void AddChart(XSSFSheet sheet, string title, bool column)
        {
            var drawing = (XSSFDrawing)sheet.CreateDrawingPatriarch();
            var chart = (XSSFChart)drawing.CreateChart(drawing.CreateAnchor(0, 0, 0, 0, 4, 0, 10, 10));
            chart.SetTitle(title);
            var categories = DataSources.FromStringCellRange(sheet, new CellRangeAddress(1, 2, 0, 0));
            var values = DataSources.FromNumericCellRange(sheet, new CellRangeAddress(1, 2, 1, 1));
            IChartData chartData;
            if (column)
            {
                var columns = chart.ChartDataFactory.CreateColumnChartData<string, double>();
                columns.AddSeries(categories, values);
                chartData = columns;
            }
            else
            {
                var lines = chart.ChartDataFactory.CreateLineChartData<string, double>();
                lines.AddSeries(categories, values);
                chartData = lines;
            }
            chart.Plot(chartData, chart.ChartAxisFactory.CreateCategoryAxis(AxisPosition.Bottom), chart.ChartAxisFactory.CreateValueAxis(AxisPosition.Left));
        }

        /// <summary>
        /// NPOI cannot write external links, so the link parts are added to the saved package and
        /// the placeholder formula is turned into a reference through link 1.
        /// </summary>
        private static void LinkExternalWorkbook(string path, string placeholder, string formula, string target)
        {
            // The formula is replaced first. The zip is then reopened to add the link part and its
            // relationship, whose external target is the given path.
            SheetBuilder.ReplaceInFirstSheet(path, placeholder, formula);
            using (var zip = ZipFile.Read(path))
            {
                // The link part lists one sheet, Sheet1, and refers through rId1 to the
                // relationship added next.
                zip.AddEntry("xl/externalLinks/externalLink1.xml",
                    "<externalLink xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><externalBook r:id=\"rId1\"><sheetNames><sheetName val=\"Sheet1\"/></sheetNames></externalBook></externalLink>");
                zip.AddEntry("xl/externalLinks/_rels/externalLink1.xml.rels",
                    "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath\" Target=\"" + target + "\" TargetMode=\"External\"/></Relationships>");
                // Writes the added entries back into the same file.
                zip.Save();
            }
        }
    }
}
