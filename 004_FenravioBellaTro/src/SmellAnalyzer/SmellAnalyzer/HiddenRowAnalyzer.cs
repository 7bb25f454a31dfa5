/*
 * Reports every hidden row of a worksheet as one smell, anchored on the lowest-indexed hidden row.
 * The smell carries the row count and a comma-joined list of the rows, passed as both refactoring
 * and explanation arguments, plus the row indices joined with the default separator. Smells
 * accumulate in the inherited Smells collection.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class HiddenRowAnalyzer : RiskAnalyzer
    {
        protected const int NumberOfShownInExplanationRanges = 5;
        
        public HiddenRowAnalyzer()
        {
            AnalysisType = ObservationType.HiddenRow;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // Sorting by index makes First() the lowest hidden row and keeps the joined indices
            // ascending; hidden rows 7 and 3 give marker row 3 and the string "3", separator, "7".
            var hiddenRows = worksheet.Rows.Where(x => x.IsHidden).OrderBy(x => x.Index).ToList();
            // A sheet with no hidden rows adds nothing.
            if (!hiddenRows.Any()) return;

            var affectedFormulaCellsCount = string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(), hiddenRows.Select(x => x.Index.ToString()).ToList());
            var marker = hiddenRows.First();
            var smell = new Smell(ObservationType.HiddenRow, marker, RiskSourceType.HiddenRow, 1, RefactoringType.UnhideRows,
                GetExplanationArguments(hiddenRows), GetExplanationArguments(hiddenRows), affectedFormulaCellsCount);

            Smells.Add(smell);
        }
        
        private List<string> GetExplanationArguments(List<Row> riskRows)
        {
            // Rows are rendered through their own ToString, and the count goes first in the list.
            var sortedRiskRows = riskRows.OrderBy(x => x.Index).Select(x => x.ToString()).ToList();
            return new List<string> { riskRows.Count.ToString(), string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), sortedRiskRows) };
        }
    }
}
