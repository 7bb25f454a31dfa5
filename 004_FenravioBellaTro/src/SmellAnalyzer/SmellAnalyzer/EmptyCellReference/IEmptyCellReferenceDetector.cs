/*
 * Maps cells to the empty references they contain, taken from a given cell list.
 */
using Fenravio.BellaTro.DataModel;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.EmptyCellReference
{
    internal interface IEmptyCellReferenceDetector
    {
        Dictionary<Cell, List<Reference>> GetCellsContainingEmptyReferences(IList<Cell> cells);
    }
}
