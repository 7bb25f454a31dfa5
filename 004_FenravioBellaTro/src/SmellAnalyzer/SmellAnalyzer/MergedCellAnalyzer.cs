/*
 * Reports one smell for each merged range that holds a number or formula cell, and attaches that
 * cell's location to the smell. The unmerge refactoring is chosen by the range's area. Cells are
 * filtered, grouped by MergedRange and reduced to the first cell of each group. That cell's
 * content then drives the explanation arguments through GetMergedCellsDetail.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class MergedCellAnalyzer : RiskAnalyzer
    {
        public MergedCellAnalyzer()
        {
            AnalysisType = ObservationType.MergedCell;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // Only numeric or formula cells count, so merged ranges holding just text or blanks
            // produce no smell. The first cell enumerated in each group stands for its whole
            // range.
            var mergedCellsTopLeft = worksheet.Cells.Values
                .Where(cell => cell.IsMerged && CellIsNumberOrFormula(cell))
                .GroupBy(cell => cell.MergedRange)
                .Select(group => group.First()).ToList();

            foreach (Cell cell in mergedCellsTopLeft)
            {
                Smell smell = new Smell(
                    ObservationType.MergedCell,
                    cell,
                    RiskSourceType.MergedCell,
                    1,
                    GetRefactoringType(cell),
                    null,
                    GetExplanationArguments(cell),
                    cell.Location.ToString()
                );

                Smells.Add(smell);
            }
        }

        /// <summary>
        /// Areas of 2 or below give UnmergeCell; larger areas, such as a 2 by 3 range with area 6,
        /// give UnmergeCellAndAlign.
        /// </summary>
        private RefactoringType GetRefactoringType(Cell cell)
        {
            var refactoringType = RefactoringType.UnmergeCell;

            var area = cell.MergedRange.ComputeArea();
            if (area == 2)
            {
                refactoringType = RefactoringType.UnmergeCell; //two adjacent cells
            }
            else if (area > 2)
            {
                refactoringType = RefactoringType.UnmergeCellAndAlign; //more than two adjacent cells
            }

            return refactoringType;
        }

        private List<string> GetExplanationArguments(Cell cell)
        {
            var arguments = new List<string>();

            // Without a range or either corner the list stays empty. Otherwise it holds, in order,
            // the two corners, the lowercased content kind, the area and the content text.
            if (cell.MergedRange != null && cell.MergedRange.TopLeftLocation != null && cell.MergedRange.LowerRightLocation != null)
            {
                var detail = GetMergedCellsDetail(cell);
                arguments.Add(cell.MergedRange.TopLeftLocation.ToString());
                arguments.Add(cell.MergedRange.LowerRightLocation.ToString());
                arguments.Add(GetContentDescription(detail.Type));
                arguments.Add(cell.MergedRange.ComputeArea().ToString());
                arguments.Add(detail.GetContent());
            }

            return arguments;
        }

        private string GetContentDescription(MergedCellContent content)
        {
            // The enum name is lowercased, so MergedCellContent.Formula becomes formula.
            return content.ToString().ToLower();
        }

        private bool CellIsNumberOrFormula(Cell cell)
        {
            return cell.IsFormula || cell.IsNumber;
        }

        private MergedCellsDetail GetMergedCellsDetail(Cell cell)
        {
            // A number is treated as a number only when it has no formula text. A cell that is
            // neither a plain number nor a formula gets a detail holding only default values.
            if (cell.IsNumber && string.IsNullOrEmpty(cell.Formula))
            {
                return new MergedCellsDetail { Type = MergedCellContent.Number, Number = cell.Content };
            }

            if (cell.IsFormula)
            {
                return new MergedCellsDetail { Type = MergedCellContent.Formula, Formula = cell.Formula };
            }

            return new MergedCellsDetail();
        }
    }
}
