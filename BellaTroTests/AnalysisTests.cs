using System.Collections.Generic;
using System.Linq;
using BellaTro.Domain.Observation;
using Fenravio.BellaTro.SmellAnalyzer;
using Xunit;

namespace BellaTroTests
{
    public class AnalysisTests
    {
        [Fact]
        public void AnalyzesAWorkbookAndReportsItsSmells()
        {
            var path = new SheetBuilder()
                .Set("Data", "A1", 1).Set("Data", "A2", 2).Set("Data", "A3", 3)
                .Set("Data", "B1", "=A1*1.19").Set("Data", "B2", "=A2*1.19").Set("Data", "B3", "=A3*1.19")
                .Save("book.xlsx");
            var progress = new List<string>();
            var analyzer = new DefaultAnalyzer();
            analyzer.AddListener(progress.Add);

            analyzer.Analyze(path);

            var spreadsheet = analyzer.GetResult();
            Assert.True(spreadsheet.AnalysisSucceeded);
            Assert.Equal("Data", spreadsheet.Worksheets.Single().Name);
            Assert.Contains("Analysis Started", progress);
            Assert.Contains(analyzer.AnalysisController.DetectedSmells, x => x.AnalysisType == ObservationType.NumberInFormulaSmell);
        }
    }
}
