/*
 * Finds formula cells that reference merged cells and emits one smell per referenced merged range,
 * suggesting a switch to that range's top-left cell. For each formula cell it keeps one merged
 * precedent per merged range, then keeps only the first formula cell among those whose kept
 * precedents have the same sorted set of locations. Results are ordered by the formula cell's
 * location string, and each smell names the range's top-left and lower-right corners.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class ReferenceMergedCellsAnalyzer : RiskAnalyzer
    {
        private const int DefaultRiskValue = 1;

        public ReferenceMergedCellsAnalyzer()
        {
            AnalysisType = ObservationType.ReferenceToMergedCell;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // Example: formula cells A1 and D1 both reference B2 of merged range B2:C3, and in
            // each case the kept precedent is B2, so both get the key "B2" and only the first
            // survives. Formula cells with no merged precedents share one key, and the survivor
            // yields no smells because its list is empty. Ordering compares location strings, so
            // "A10" sorts before "A2".
            var dictionary = worksheet.AllFormulaCells().ToDictionary(x => x, y => 
                                y.GetPrecedents()
                                .Where(precedent => precedent.IsMerged)
                                .GroupBy(precedent => precedent.MergedRange)
                                .Select(group => group.First()))
                            .GroupBy(x => GetMergedLocations(x.Value))
                                .Select(x => x.First())
                            .OrderBy(x => x.Key.Location.ToString());
            foreach (var source in dictionary)
            {
                foreach (var refCell in source.Value)
                {
                    var execusedCell = source.Key;
                    var refactoringType = RefactoringType.SwitchReferenceToTopLeftCell;
                    var refactoringArgs = GetRefactoringArguments(refCell);
                    var explanationArgs = GetExplanationArguments(refCell);
                    var smell = new Smell(ObservationType.ReferenceToMergedCell, execusedCell, RiskSourceType.MergedCellReference,
                        DefaultRiskValue, refactoringType, refactoringArgs, explanationArgs);
                    Smells.Add(smell);
                }
            }
        }

        private List<string> GetRefactoringArguments(Cell cell)
        {
            // The sheet name comes first, then the two corners, if any.
            var list = new List<string> { cell.Worksheet.Name };
            list.AddRange(GetMergedRangeBorders(cell));
            return list;
        }

        private List<string> GetExplanationArguments(Cell cell)
        {
            var list = GetMergedRangeBorders(cell);
            return list;
        }

        private List<string> GetMergedRangeBorders(Cell cell)
        {
            var list = new List<string>();
            // If the range or either corner is missing, the list stays empty, so the refactoring
            // arguments hold only the sheet name.
            if (cell.MergedRange != null && cell.MergedRange.TopLeftLocation != null &&
                cell.MergedRange.LowerRightLocation != null)
            {
                list.Add(cell.MergedRange.TopLeftLocation.ToString());
                list.Add(cell.MergedRange.LowerRightLocation.ToString());
            }
            return list;
        }

        private string GetMergedLocations(IEnumerable<Cell> mergedCells)
        {
            // Sorting makes the key independent of the order in which precedents were returned.
            var orderedLocations = mergedCells.Select(x => x.Location.ToString()).OrderBy(x => x).ToList();
            return string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(), orderedLocations);
        }
    }
}
