/*
 * Maps each cell in a list to those of its references that are flagged empty, leaving out cells
 * with none, so every list in the result has at least one entry and an empty result means no cell
 * qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.EmptyCellReference
{
    internal class EmptyCellReferenceDetector : IEmptyCellReferenceDetector
    {
        public Dictionary<Cell, List<Reference>> GetCellsContainingEmptyReferences(IList<Cell> cells)
        {
            var cellsContainingEmptyReferences = new Dictionary<Cell, List<Reference>>();
            foreach (var cell in cells)
            {
                var emptyReferences = GetEmptyReferences(cell);
                if (!emptyReferences.Any())
                    continue;
                cellsContainingEmptyReferences.Add(cell, emptyReferences);

            }
            return cellsContainingEmptyReferences;
        }

        private List<Reference> GetEmptyReferences(Cell formulaCell)
        {
            // Only each reference's own IsEmpty flag is checked here; a range reference is not
            // split into its cells.
            var emptyReferences = formulaCell.ReferencedCellsOrRanges.Where(reference => reference.IsEmpty).ToList();
            return emptyReferences;
        }
    }
}
