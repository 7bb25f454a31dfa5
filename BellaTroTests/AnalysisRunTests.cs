/*
 * xUnit tests that build a workbook with SheetBuilder, save it, run a fresh DefaultAnalyzer on the
 * saved path and check the resulting Spreadsheet and detected smells. They cover .xls and .xlsm
 * input, cells holding error values, the WorkbookProcessed notification, a missing file and
 * unreadable formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BellaTro.Domain.Observation;
using BellaTro.Infrastructure.Notifications;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.DTO;
using Fenravio.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Analysis runs on .xls and .xlsm workbooks, the WorkbookProcessed notification and the runs that fail.</summary>
    public class AnalysisRunTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnalyzesAnXlsThroughItsConvertedCopy(bool deleteConvertedFiles)
        {
            var builder = new SheetBuilder(true).Set("Data", "A1", 2);
            // The defined name "Rate" points at Data!$A$1, so B1's formula combines a name with
            // the literal 1.19, and the test expects a NumberInFormulaSmell for it.
            var name = builder.Workbook.CreateName();
            name.NameName = "Rate";
            name.RefersToFormula = "Data!$A$1";
            var path = builder.Set("Data", "B1", "=Rate*1.19").Save("book.xls");
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path, deleteConvertedFiles);

            var spreadsheet = analyzer.GetResult();
            // The result keeps the .xls file name, and the stored formula has no leading "=".
            Assert.Equal("book.xls", spreadsheet.Filename);
            Assert.Equal("Rate*1.19", spreadsheet.GetWorksheet("Data").GetCell("B1").Formula);
            Assert.Contains(analyzer.AnalysisController.DetectedSmells, x => x.AnalysisType == ObservationType.NumberInFormulaSmell);
            // The .xls always stays; the converted .xlsx beside it remains only when
            // deleteConvertedFiles is false.
            Assert.True(File.Exists(path));
            Assert.Equal(!deleteConvertedFiles, File.Exists(Path.ChangeExtension(path, ".xlsx")));
        }

        [Fact]
        public void AnalyzesAnXlsm()
        {
            var builder = new SheetBuilder().Set("Data", "A1", 2).Set("Data", "B1", "=A1*1.19");
            ((XSSFWorkbook)builder.Workbook).WorkbookType = XSSFWorkbookType.XLSM;
            var path = builder.Save("book.xlsm");
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path);

            Assert.Equal("A1*1.19", analyzer.GetResult().GetWorksheet("Data").GetCell("B1").Formula);
            Assert.Contains(analyzer.AnalysisController.DetectedSmells, x => x.AnalysisType == ObservationType.NumberInFormulaSmell);
        }

        [Fact]
        public void KeepsTheSheetOfACellThatHoldsANewerErrorValue()
        {
            var path = new SheetBuilder().Set("Data", "A1", "=B1/0").Set("Data", "B1", 2).Set("Data", "C1", "=B1*1.19").Save("book.xlsx");
            // After the saved "#DIV/0!" text is swapped for "#SPILL!", the test expects A1 to hold
            // that text and the sheet's other smells still to be found.
            SheetBuilder.ReplaceInFirstSheet(path, "#DIV/0!", "#SPILL!");
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path);

            Assert.Equal("#SPILL!", analyzer.GetResult().GetWorksheet("Data").GetCell("A1").Content);
            Assert.Contains(analyzer.AnalysisController.DetectedSmells, x => x.AnalysisType == ObservationType.NumberInFormulaSmell);
        }

        [Fact]
        public void TracesErrorsOfCellsThatReferenceEachOther()
        {
            var path = new SheetBuilder().Set("Data", "A1", "=B1/0").Set("Data", "B1", "=A1/0").Save("book.xlsx");
            // A1 and B1 refer to each other, and the replacement puts "#DIV/0!" where the saved
            // text "~CIRCULAR~REF~" stood; the analysis must then report
            // SecondDegreeErrorInFormula.
            SheetBuilder.ReplaceInFirstSheet(path, "~CIRCULAR~REF~", "#DIV/0!");
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path);

            Assert.Contains(analyzer.AnalysisController.DetectedSmells, x => x.AnalysisType == ObservationType.SecondDegreeErrorInFormula);
        }

        [Fact]
        public void PublishesTheProcessedWorkbookWithItsSmells()
        {
            var path = new SheetBuilder().Set("Data", "A1", 2).Set("Data", "B1", "=A1*1.19").Save("book.xlsx");
            var arrived = new ManualResetEventSlim();
            WorkbookProcessedEventPayload payload = null;
            var succeeded = false;
            // The subscription goes through the shared NotificationUtil.Instance, so the handler
            // ignores notifications for any workbook except the one at this test's path.
            NotificationUtil.Instance.Subscribe(NotificationEventType.WorkbookProcessed, e =>
            {
                var candidate = (WorkbookProcessedEventPayload)e.Payload;
                if (new FileInfo(candidate.Workbook.FullFilename()).FullName != new FileInfo(path).FullName)
                    return;
                succeeded = candidate.Workbook.AnalysisSucceeded;
                payload = candidate;
                arrived.Set();
            });
            var progress = new List<string>();
            var analyzer = new DefaultAnalyzer();
            analyzer.AddListener(progress.Add);

            analyzer.Analyze(path);

            Assert.Contains("Analysis Started", progress);
            // The assertion fails if no matching notification arrives within 30 seconds.
            Assert.True(arrived.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(succeeded);
            // The payload must carry the analyzer's own result and smell list, the same objects
            // rather than equal copies.
            Assert.Same(analyzer.GetResult(), payload.Workbook);
            Assert.Same(analyzer.AnalysisController.DetectedSmells, payload.Smells);
            Assert.Contains(payload.Smells, x => x.AnalysisType == ObservationType.NumberInFormulaSmell);
        }

        [Fact]
        public void EndsInAnAnalyzerExceptionForAMissingFile()
        {
            var analyzer = new DefaultAnalyzer();

            // A missing file ends in an AnalyzerException, and GetResult still returns a result,
            // marked as not succeeded.
            var exception = Assert.Throws<AnalyzerException>(() => analyzer.Analyze(Path.Combine(SheetBuilder.TempDir(), "missing.xlsx")));

            Assert.StartsWith("The file could not be read.", exception.Message);
            Assert.False(analyzer.GetResult().AnalysisSucceeded);
        }

        [Theory]
        [InlineData("book.txt")]
        [InlineData("book.xlsb")]
        public void LoadsNoSheetsFromAWorkbookItCannotOpen(string name)
        {
            // The same workbook saved under a ".txt" or ".xlsb" name does not throw; it yields no
            // sheets and no smells.
            var path = new SheetBuilder().Set("Data", "A1", 2).Set("Data", "B1", "=A1*1.19").Save(name);
            var analyzer = new DefaultAnalyzer();

            analyzer.Analyze(path);

            Assert.Empty(analyzer.GetResult().Worksheets);
            Assert.Empty(analyzer.AnalysisController.DetectedSmells);
        }
    }
}
