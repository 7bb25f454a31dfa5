/*
 * Finds cells that display an Excel error inherited through their precedents and emits one smell
 * per distinct error text. Merged ranges are first reduced to one cell each. Only cells whose
 * GetErrorSource search finds a source score 3; the rest score 0. Each group is anchored on its
 * top-most, then left-most cell. The smell names the error source found from that cell and lists
 * the group's cells compressed into ranges by RangeExtractor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Utils;
using BellaTro.Domain.Observation;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class SecondDegreeCellErrorAnalyzer : BaseCellErrorAnalyzer
    {
        public SecondDegreeCellErrorAnalyzer()
        {
            AnalysisType = ObservationType.SecondDegreeErrorInFormula;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // A non-merged cell gets a fresh Guid key and forms its own group, while the cells of
            // a merged range share its string, so only the first cell of each range survives.
            // Grouping by Content then splits by error text: two "#REF!" cells and one "#DIV/0!"
            // cell make two groups.
            var riskGroups = worksheet.Cells.Select(x => x).GroupBy(x => x.Value.IsMerged ? x.Value.MergedRange.ToString() : Guid.NewGuid().ToString()).Select(x => x.First())
                .Where(x => CalculateRiskValue(x.Value) > 0).Select(x => x.Value).GroupBy(x => x.Content).ToList();
            foreach (var riskGroup in riskGroups)
            {
                var groupRiskCells = riskGroup.OrderByDescending(x => x.IsMerged ? x.MergedRange.ComputeArea() : 1).ToList();
                var firstRiskCell = groupRiskCells.OrderBy(x => x.Location.Row).ThenBy(x => x.Location.Column).First();
                // This is the same search that let the cell pass CalculateRiskValue. The argument
                // builders below dereference its result.
                var errorSource = GetErrorSource(firstRiskCell);
                // Cells are deduplicated again by merged range or location before RangeExtractor
                // turns them into range strings.
                var riskRangesString =
                    string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(),
                    RangeExtractor.ExtractRanges(groupRiskCells.GroupBy(x => (x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString())).Select(x => x.First()).ToList())
                    .Select(x => x.ToString()));

                var explanationArgs = GetExplanationArguments(groupRiskCells.Count, firstRiskCell, errorSource);

                var smell = new Smell(AnalysisType,
                    firstRiskCell,
                    RiskSourceType.ExcelErrorValue,
                    1,
                    GetRefactoringType(groupRiskCells.Count),
                    GetRefactoringArguments(firstRiskCell, errorSource),
                    explanationArgs,
                    riskRangesString);

                Smells.Add(smell);
            }
        }

        private int CalculateRiskValue(Cell cell)
        {
            if (Errors.Contains(cell.Content))
            {
                // A cell whose precedents hold no error value has only a first-degree error, gets
                // null here, and scores 0.
                var errorSource = GetErrorSource(cell);
                if (errorSource != null && errorSource != cell)
                {
                    return 3;
                }
            }
            return 0;
        }

        private List<string> GetRefactoringArguments(Cell firstRiskCell, Cell errorSource)
        {
            // The location is sheet-qualified only when the source lies on a different sheet than
            // the anchor cell.
            return new List<string>
            {
                errorSource.Content,
                errorSource.Worksheet.Name == firstRiskCell.Worksheet.Name ? errorSource.Location.ToString() : errorSource.GetLocationIncludingSheetnameString()

            };
        }

        private RefactoringType GetRefactoringType(int riskCellsCount)
        {
            // The count is taken after the merge collapse, so a single merged range counts as one
            // formula.
            if (riskCellsCount == 1)
            {
                return RefactoringType.SecondDegreeErrorInSingleFormula;
            }
            return RefactoringType.SecondDegreeErrorInMultipleFormulas;
            
        }
        private List<string> GetExplanationArguments(int riskCellsCount, Cell firstRiskCell, Cell errorSource)
        {
            // The order is fixed: anchor error text, source error text, source location, cell
            // count, anchor sheet name.
            return new List<string>
            {
                firstRiskCell.Content,
                errorSource.Content,
                errorSource.Worksheet.Name == firstRiskCell.Worksheet.Name ? errorSource.Location.ToString() : errorSource.GetLocationIncludingSheetnameString(),
                riskCellsCount.ToString(),
                firstRiskCell.Worksheet.Name
            };
        }
    }
}
