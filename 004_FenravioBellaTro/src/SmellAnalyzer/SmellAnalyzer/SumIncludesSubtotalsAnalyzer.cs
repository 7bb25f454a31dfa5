/*
 * Flags a formula made only of SUM, SUBTOTAL and plus when one of its precedents, also made only
 * of those, shares a precedent with it, so the shared cell is summed twice. One smell is added per
 * such precedent, naming it and the first shared cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using BellaTro.Infrastructure.AppUtils;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class SumIncludesSubtotalsAnalyzer : RiskAnalyzer
    {
        readonly List<string> acceptedFunctions;

        public SumIncludesSubtotalsAnalyzer()
        {
            AnalysisType = ObservationType.SumIncludesSubtotals;
            acceptedFunctions = new List<string>
            {
                ExcelFunctions.SUM, ExcelFunctions.SUBTOTAL, ExcelOperators.PLUS
            };
        }

        public override void CalculateRisk(Cell cell)
        {
            // Both the cell and each precedent must pass this check; otherwise nothing is reported
            // for them.
            if (!CellContainsOnlySummationFunctions(cell)) return;
            var cellPrecedents = cell.GetPrecedents();
            foreach (var precedent in cellPrecedents)
            {
                if(!CellContainsOnlySummationFunctions(precedent)) continue;
                // Overlap is found with CellComparer, so cells match by location and sheet name
                // rather than by reference.
                var overlappingCell = precedent.GetPrecedents()
                    .Intersect(cellPrecedents, new CellComparer()).FirstOrDefault();
                if (overlappingCell == null) continue;
                var smell = CreateSumIncludesSubtotalsSmell(cell, precedent, overlappingCell);
                Smells.Add(smell);
            }
        }

        private bool CellContainsOnlySummationFunctions(Cell cell)
        {
            if (!cell.IsFormula || cell.Functions == null) return false;
                // A formula whose Functions list is empty also passes, since nothing is left after
                // the Except.
                return !cell.Functions.Distinct().Except(acceptedFunctions).Any();
        }

        private Smell CreateSumIncludesSubtotalsSmell(Cell cell, Cell precedent, Cell firstOverlappingCell)
        {
            var explanationArguments = new List<string> {precedent.Location.ToString(), firstOverlappingCell.Location.ToString()};
            return new Smell(AnalysisType, cell, RiskSourceType.CellFormula, 1, RefactoringType.FixSumIncludesSubtotals,
                null, explanationArguments, null);
        }

        private class CellComparer : IEqualityComparer<Cell>
        {
            public bool Equals(Cell x, Cell y)
            {
                return x.Location.Equals(y.Location) && x.Worksheet.Name == y.Worksheet.Name;
            }

            /// <summary>
            /// Hashing by location alone agrees with Equals, because equal cells always share a
            /// location.
            /// </summary>
            public int GetHashCode(Cell obj)
            {
                return obj.Location.GetHashCode();
            }
        }
    }
}
