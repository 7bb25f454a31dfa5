/*
 * Reports cells that show a known error value which GetErrorSource does not attribute to another
 * source, producing one smell per distinct error text. CalculateRisk keeps one cell per merged
 * range, filters the flagged cells and groups them by content. For each group it builds riskNodes,
 * the refactoring type and the explanation arguments from the helpers below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using BellaTro.Infrastructure.AppUtils;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Utils;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class StandardCellErrorAnalyzer : BaseCellErrorAnalyzer
    {
        public StandardCellErrorAnalyzer()
        {
            AnalysisType = ObservationType.StandardCellError;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // Merged cells share a key built from their range, so only one cell per range
            // survives; unmerged cells each get a fresh GUID, so none of them are grouped
            // together.
            var pushedErrorFormulas = worksheet.Cells.Select(x => x.Value)
                .GroupBy(x => x.IsMerged ? x.MergedRange.ToString() : Guid.NewGuid().ToString())
                .Select(x => x.First())
                .Where(x => CalculateRiskValue(x) > 0)
                .GroupBy(x => x.Content);

            foreach (var errorFormula in pushedErrorFormulas)
            {
                // Largest merged areas come first, which decides which five cells
                // GetExplanationArguments lists.
                var cells = errorFormula.OrderByDescending(x => x.IsMerged ? x.MergedRange.ComputeArea() : 1).ToList();
                // Cells are deduplicated by merged range or location before range extraction, and
                // the resulting ranges are joined into riskNodes.
                var rangeList = RangeExtractor.ExtractRanges(cells
                    .GroupBy(x => (x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString()))
                    .Select(x => x.First()).ToList());
                string riskNodes = string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(), rangeList.Select(x => x.ToString()));
                // The smell is anchored to the group's first cell in its original order, not in
                // the sorted list.
                var cell = errorFormula.First();
                var explanationArguments = GetExplanationArguments(cells);
                var smell = new Smell(AnalysisType, cell, RiskSourceType.CellValue, 1, GetRefactoringType(cell.Content),
                    GetRefactoringArguments(cells), explanationArguments, riskNodes);
                Smells.Add(smell);
            }
        }

        /// <summary>
        /// Yields 1 only when the content is one of the known Errors and GetErrorSource returns
        /// null.
        /// </summary>
        private int CalculateRiskValue(Cell cell)
        {
            return Errors.Contains(cell.Content) && GetErrorSource(cell) == null ? 1 : 0;
        }

        private List<string> GetRefactoringArguments(List<Cell> riskCells)
        {
            return new List<string>();
        }

        /// <summary>
        /// Content outside the seven listed error texts maps to DoNothing.
        /// </summary>
        private RefactoringType GetRefactoringType(string cellContent)
        {
            switch (cellContent)
            {
                case "#DIV/0!":
                    return RefactoringType.FixDivisionByZero;
                case "#N/A":
                    return RefactoringType.FixNotAvailable;
                case "#NAME?":
                    return RefactoringType.FixUnknownName;
                case "#NULL!":
                    return RefactoringType.FixNullIntersection;
                case "#NUM!":
                    return RefactoringType.FixInvalidNumber;
                case "#REF!":
                    return RefactoringType.FixInvalidReference;
                case "#VALUE!":
                    return RefactoringType.FixInvalidValue;
                default:
                    return RefactoringType.DoNothing;
            }
        }

        private List<string> GetExplanationArguments(List<Cell> riskCells)
        {
            // Only the first five cells of the area-sorted list are shown, and they are then
            // reordered by row and column for reading.
            var errors = riskCells.Take(5)
                .OrderBy(x => x.Location.Row).ThenBy(x => x.Location.Column)
                .Select(x => x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString()).ToList();
            // Merged ranges count by their area, so a six-cell merged range plus two plain cells
            // gives 8.
            var numberOfCells = riskCells.Sum(x => x.IsMerged ? x.MergedRange.ComputeArea() : 1);
            var explanationArguments = new List<string>()
            {
                numberOfCells.ToString(),
                string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), errors)
            };
            return explanationArguments;
        }
    }
}
