/*
 * Flags cells that break an otherwise regular run of cells in a sibling class, and reports at most
 * one smell per worksheet. Each sibling class whose cells do not fill its bounding rectangle has
 * every row and column of that rectangle scanned. The scan looks for a worksheet cell that lies
 * outside the class but has class cells BorderOffset deep on both sides. Row and column findings
 * from all sibling classes are pooled into one list. The top-most, then left-most, finding
 * supplies the refactoring and explanation arguments, and the pooled count also goes into the
 * explanation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.Util;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class InterruptedFormulaRangeAnalyzer : RiskAnalyzer
    {
        // Dimensions of the range of cells that are checked for values.
        private const int MinContiguousRange = 4;
        /// <summary>
        /// This is half the minimum span, so 2. A candidate cell needs class cells at offsets 1 and
        /// 2 on both sides, and scanning starts that far in from the lower edge.
        /// </summary>
        private const int BorderOffset = MinContiguousRange / 2;

        public InterruptedFormulaRangeAnalyzer()
        {
            AnalysisType = ObservationType.InterruptedFormulaRange;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            var allRisks = new List<InterruptedRangeDetail>();

            foreach (var siblingClass in worksheet.SiblingClasses)
            {
                IEnumerable<InterruptedRangeDetail> risks = CalculateRisk(siblingClass);
                allRisks.AddRange(risks);
            }

            // A worksheet with no findings gets no smell; otherwise exactly one smell is added,
            // however many findings there are.
            if (allRisks.Any())
            {
                // Row and column findings compete together here, so a finding at row 3 column 9
                // comes before one at row 4 column 1.
                var firstRisk = allRisks.OrderBy(x => x.CellLocation.Row).ThenBy(x => x.CellLocation.Column).First();
                var smell = new Smell(
                    ObservationType.InterruptedFormulaRange,
                    worksheet,
                    RiskSourceType.InterruptedFormulaRange,
                    2,
                    RefactoringType.RemoveValuesFromRange,
                    GetRefactoringArguments(firstRisk),
                    GetExplanationArguments(allRisks, firstRisk, worksheet.Name),
                    null
                );

                Smells.Add(smell);
            }
        }
        /// <summary>
        /// Both cases carry the same values in different positions; the multiple case starts with
        /// the sheet name and lists the count twice. An empty list results only for zero findings,
        /// which the caller never passes.
        /// </summary>
        private List<string> GetExplanationArguments(List<InterruptedRangeDetail> risks, InterruptedRangeDetail firstRisk, string worksheetName)
        {
            List<string> arguments = new List<string>();
            if (risks.Count == 1)
            {
                arguments = new List<string>() {
                    firstRisk.FromRangeLocation.ToString(),
                    firstRisk.ToRangeLocation.ToString(),
                    firstRisk.CellLocation.ToString(),
                    worksheetName,
                    risks.Count.ToString()
                };
            }
            else if (risks.Count > 1)
            {
                arguments = new List<string>() {
                    worksheetName,
                    risks.Count.ToString(),
                    firstRisk.FromRangeLocation.ToString(),
                    firstRisk.ToRangeLocation.ToString(),
                    firstRisk.CellLocation.ToString(),
                    risks.Count.ToString()
                };
            }
            return arguments;
        }
        private List<string> GetRefactoringArguments(InterruptedRangeDetail firstRisk)
        {
            var arguments = new List<string>() {
                firstRisk.CellLocation.ToString()
            };
            return arguments;
        }

        private IEnumerable<InterruptedRangeDetail> CalculateRisk(SiblingClass siblingClass)
        {
            List<InterruptedRangeDetail> risks = new List<InterruptedRangeDetail>();
            // A sibling class that fills its whole bounding rectangle, such as 12 cells in a 4 by
            // 3 box, cannot have a gap, so it is skipped without scanning.
            if (siblingClass.GetWidth() * siblingClass.GetHeight() != siblingClass.Cells.Count())
            {
                var rowRisks = GetRowRisks(siblingClass);
                var columnRisks = GetColumnRisks(siblingClass);

                risks = rowRisks.Concat(columnRisks).ToList();
            }

            return risks;
        }

        private IEnumerable<InterruptedRangeDetail> GetRowRisks(SiblingClass siblingClass)
        {
            var risks = new List<InterruptedRangeDetail>();

            int minRow = siblingClass.GetMinRow();
            int maxRow = siblingClass.GetMaxRow();
            int minColumn = siblingClass.GetMinColumn();
            int maxColumn = siblingClass.GetMaxColumn();
            if (maxColumn - minColumn < MinContiguousRange) return risks; //continuous range is not big enough to find interruptions

            for (int i = minRow; i <= maxRow; i++)
            {
                int row = i;
                var cellsInRow = siblingClass.Cells.Where(x => x.Location.Row == row).ToList();
                if(cellsInRow.Count == (maxColumn - minColumn + 1)) continue; //All cells from the siblingClass are filled in for all rows --> not risky

                // Keys are columns and values are rows; every cell here is in this row, so the
                // lookup records which columns of the row the class occupies.
                var locationsLookup = cellsInRow.Select(x => x.Location).ToLookup(x => x.Column, x => x.Row);
                // Candidates start BorderOffset columns in from minColumn; for minColumn 1 and
                // maxColumn 6 this is Range(3, 3), giving columns 3, 4 and 5.
                var rowRisks =
                    Enumerable.Range(minColumn + BorderOffset, (maxColumn - minColumn) - BorderOffset ) //loop over the columns
                    .Where(x =>
                    {
                        var sheet = siblingClass.Worksheet;
                        // A column is reported only when the worksheet has a cell there and
                        // IsLocationRisky finds the gap. For example, class cells at columns 1, 2,
                        // 4 and 5 of a row plus any sheet cell at column 3 give one finding at
                        // column 3.
                        return sheet.GetCell(x, row) != null && IsLocationRisky(locationsLookup, x, row);
                    }) //subselect the columns in range on all sides of the current cell
                    .Select(x => new InterruptedRangeDetail
                    {
                        Type = RiskSourceType.RowInterrupted,
                        FromRangeLocation = new Location(minColumn, row, false, false),
                        ToRangeLocation = new Location(maxColumn, row, false, false),
                        CellLocation = new Location(x, row, false, false)
                    });

                risks.AddRange(rowRisks);
            }
            return risks;
        }

        /// <summary>
        /// Mirrors GetRowRisks with rows and columns swapped, walking each column of the bounding
        /// box from minRow to maxRow.
        /// </summary>
        private IEnumerable<InterruptedRangeDetail> GetColumnRisks(SiblingClass siblingClass)
        {
            var risks = new List<InterruptedRangeDetail>();

            int minRow = siblingClass.GetMinRow();
            int maxRow = siblingClass.GetMaxRow();
            int minColumn = siblingClass.GetMinColumn();
            int maxColumn = siblingClass.GetMaxColumn();

            if (maxRow - minRow < MinContiguousRange) return risks; //continuous range is not big enough to find interruptions

            for (int i = minColumn; i <= maxColumn; i++)
            {
                int column = i;
                var cellsInColumn = siblingClass.Cells.Where(x => x.Location.Column == column).ToList();
                if (cellsInColumn.Count == (maxRow - minRow + 1)) continue; //All cells from the siblingClass are filled in for all columns --> not risky

                var locationsLookup = cellsInColumn.Select(x => x.Location).ToLookup(x => x.Row, x => x.Column);//find cells at same level, so no empty cell is in between
                var columnRisks =
                    Enumerable.Range(minRow + BorderOffset, (maxRow - minRow) - BorderOffset)//loop over the rows
                    .Where(x =>
                    {
                        var sheet = siblingClass.Worksheet;
                        // The lookup is keyed by row here, so the row x is passed as the key and
                        // the fixed column as the value to look for.
                        return sheet.GetCell(column, x) != null && IsLocationRisky(locationsLookup, x, column);
                    }) //subselect the rows
                    .Select(x => new InterruptedRangeDetail
                    {
                        Type = RiskSourceType.ColumnInterrupted,
                        FromRangeLocation = new Location(column, minRow, false, false),
                        ToRangeLocation = new Location(column, maxRow, false, false),
                        CellLocation = new Location(column, x, false, false)
                    });
                risks.AddRange(columnRisks);
            }
            return risks;
        }
        /// <summary>
        /// Every offset from 1 to BorderOffset needs key minus and key plus the offset to map to
        /// value, and key itself must not. A null or empty lookup is never risky. A missing key in
        /// an ILookup yields an empty sequence, so locations[key] does not throw.
        /// </summary>
        bool IsLocationRisky(ILookup<int, int> locations, int key, int value)
        {
            //check wether both locations of the current cell exist AND the needed value is in the matching locations (key +/- 1 .. 2)
            if (locations == null || !locations.Any()) return false;

            var isRisky = Enumerable.Range(1, BorderOffset).All(x =>
                locations.Contains(key - x) && locations[key - x].Contains(value) && locations.Contains(key + x) && locations[key + x].Contains(value));

            //not risky when the cell itself belongs to the range
            isRisky = isRisky && !locations[key].Contains(value);

            return isRisky;
        }
    }

    /// <summary>
    /// Holds one finding: whether a row or a column was interrupted, the two ends of that scanned
    /// line across the class's bounding box, and the interrupting cell.
    /// </summary>
    public class InterruptedRangeDetail
    {
        public RiskSourceType Type { get; set; }
        public Location FromRangeLocation { get; set; }
        public Location ToRangeLocation { get; set; }
        public Location CellLocation { get; set; }
    }
}
