/*
 * Fluent builder for empty-reference smells: a sibling class, a cell-to-references map shaped like
 * IEmptyCellReferenceDetector's result, and a source cell are chained before Build.
 */
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.EmptyCellReference
{
    internal interface IEmptyCellReferenceSmellBuilder
    {
        IEmptyCellReferenceSmellBuilder WithSiblingClass(SiblingClass siblingClass);
        IEmptyCellReferenceSmellBuilder WithCellsContainingEmptyReferences(Dictionary<Cell, List<Reference>> cellsContainingEmptyReferences);
        IEmptyCellReferenceSmellBuilder WithSourceCell(Cell sourceCell);
        Smell Build();
    }
}
