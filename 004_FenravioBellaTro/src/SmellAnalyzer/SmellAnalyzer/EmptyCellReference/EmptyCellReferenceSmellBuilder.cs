/*
 * Turns a map of cells to their empty references, plus the sibling class they belong to, into one
 * smell whose refactoring kind and explanation arguments depend on how many cells and references
 * are involved. Callers set the map and class through the chained With methods and then call
 * Build. The map must be non-empty because its first key is indexed. The total reference count is
 * computed when the map is set, and it decides between the pair and group cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.EmptyCellReference
{
    internal class EmptyCellReferenceSmellBuilder : IEmptyCellReferenceSmellBuilder
    {
        private Dictionary<Cell, List<Reference>> _cellsContainingEmptyReferences;
        private SiblingClass _siblingClass;
        private Cell _sourceCell;
        /// <summary>
        /// Sum of the list lengths in the map, recomputed from zero on every
        /// WithCellsContainingEmptyReferences call so a reused builder carries no total over; lists
        /// of 1 and 2 give 3.
        /// </summary>
        private int _emptyReferencesCount;

        public IEmptyCellReferenceSmellBuilder WithCellsContainingEmptyReferences(Dictionary<Cell, List<Reference>> cellsContainingEmptyReferences)
        {
            _cellsContainingEmptyReferences = cellsContainingEmptyReferences;
            _emptyReferencesCount = 0;
            foreach (var references in _cellsContainingEmptyReferences.Values)
                _emptyReferencesCount += references.Count;

            return this;
        }

        public IEmptyCellReferenceSmellBuilder WithSiblingClass(SiblingClass siblingClass)
        {
            _siblingClass = siblingClass;
            return this;
        }

        public IEmptyCellReferenceSmellBuilder WithSourceCell(Cell sourceCell)
        {
            _sourceCell = sourceCell;
            return this;
        }

        /// <summary>
        /// Throws when either input was never set. Otherwise the smell is anchored on the whole
        /// sibling class, with its contiguous ranges joined by a bar as markers, an indirect source
        /// and a weight of 1.
        /// </summary>
        public Smell Build()
        {
            if (_cellsContainingEmptyReferences == null)
                throw new ArgumentNullException("cellsContainingEmptyReferences");
            if (_siblingClass == null)
                throw new ArgumentNullException("siblingClass");

            var refactoringType = GetRefactoringType();
            if (refactoringType == RefactoringType.None)
                return null;

            var explanationArguments = GetExplanationArguments(refactoringType);

            var markers = string.Join("|", _siblingClass.ContiguousCellRanges);
            var smell = new Smell(ObservationType.EmptyCellReference, _siblingClass, RiskSourceType.Indirect, 1, refactoringType, null, explanationArguments, markers);
            return smell;
        }

        /// <summary>
        /// Chooses from the cell count and the total reference count. One cell with 1, 2 or more
        /// references gives the single, pair or many case. Two cells with two references in all
        /// give the pair-of-formulas case. Three or more cells give the group case when the total
        /// is at least two. Two cells holding 1 and 2 references, total 3, match nothing and stay
        /// None, so Build returns null.
        /// </summary>
        private RefactoringType GetRefactoringType()
        {
            var refactoringType = RefactoringType.None;

            var firstCell = _cellsContainingEmptyReferences.Keys.FirstOrDefault();
            // On an empty map FirstOrDefault gives a null key and this lookup throws.
            var emptyReferencesOfFirstCell = _cellsContainingEmptyReferences[firstCell];
            var cellsWithEmptyReferencesCount = _cellsContainingEmptyReferences.Keys.Count;

            if (cellsWithEmptyReferencesCount == 1)
            {
                if (emptyReferencesOfFirstCell.Count == 1)
                    refactoringType = RefactoringType.RemoveSingleEmptyCellReference;
                else if (emptyReferencesOfFirstCell.Count == 2)
                    refactoringType = RefactoringType.RemovePairOfEmptyCellReferences;
                else if (emptyReferencesOfFirstCell.Count > 2)
                    refactoringType = RefactoringType.RemoveSingleFormulaWithManyEmptyCellReferences;
            }
            else if (cellsWithEmptyReferencesCount == 2 && _emptyReferencesCount == 2)
            {
                refactoringType = RefactoringType.RemovePairOfFormulasWithSingleEmptyCellReference;
            }
            else if (cellsWithEmptyReferencesCount > 2 && _emptyReferencesCount >= 2)
            {
                refactoringType = RefactoringType.RemoveGroupOfFormulasWithEmptyCellReference;
            }
            return refactoringType;
        }

        /// <summary>
        /// Builds the placeholders for the chosen case in the map's enumeration order. In the many
        /// case the second argument counts the references beyond the first, so five empty
        /// references give "4".
        /// </summary>
        private List<string> GetExplanationArguments(RefactoringType refactoringType)
        {
            var arguments = new List<string>();
            var firstCell = _cellsContainingEmptyReferences.Keys.FirstOrDefault();
            var emptyReferencesOfFirstCell = _cellsContainingEmptyReferences[firstCell];

            switch (refactoringType)
            {
                case RefactoringType.RemoveSingleEmptyCellReference:
                    arguments.Add(emptyReferencesOfFirstCell.First().LocationString);
                    arguments.Add(firstCell.Location.ToString());
                    break;
                case RefactoringType.RemovePairOfEmptyCellReferences:
                    arguments.Add(emptyReferencesOfFirstCell.First().LocationString);
                    arguments.Add(emptyReferencesOfFirstCell.ElementAt(1).LocationString);
                    arguments.Add(firstCell.Location.ToString());
                    break;
                case RefactoringType.RemoveSingleFormulaWithManyEmptyCellReferences:
                    arguments.Add(emptyReferencesOfFirstCell.First().LocationString);
                    arguments.Add((emptyReferencesOfFirstCell.Count - 1).ToString());
                    arguments.Add(firstCell.Location.ToString());
                    break;
                case RefactoringType.RemovePairOfFormulasWithSingleEmptyCellReference:
                    // With lists from the detector, which are never empty, each of the two cells
                    // holds exactly one reference, so two reference locations come before the two
                    // cell locations.
                    var references = _cellsContainingEmptyReferences.Values.SelectMany(reference => reference).Select(reference => reference.LocationString).ToList();
                    arguments.AddRange(references);
                    arguments.Add(_cellsContainingEmptyReferences.Keys.First().Location.ToString());
                    arguments.Add(_cellsContainingEmptyReferences.Keys.ElementAt(1).Location.ToString());
                    break;
                // The group case lists the total count, the first and last cells, and then one
                // sample reference from the first cell when it has one.
                case RefactoringType.RemoveGroupOfFormulasWithEmptyCellReference:
                    arguments.Add(_emptyReferencesCount.ToString());
                    var cell = _cellsContainingEmptyReferences.Keys.First();
                    arguments.Add(cell.Location.ToString());
                    arguments.Add(_cellsContainingEmptyReferences.Keys.Last().Location.ToString());
                    var reference = _cellsContainingEmptyReferences[cell].FirstOrDefault();
                    if (reference != null)
                        arguments.Add(reference.LocationString);
                    break;
            }
            return arguments;
        }
    }
}
