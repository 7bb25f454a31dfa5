/*
 * Detects formula cells in a sibling class that reference empty cells or ranges, and records at
 * most one smell for the whole class. The detector maps each offending cell to its empty
 * references. The builder turns that map and the class into a smell, or into nothing when the
 * counts fit no refactoring.
 */
using System.Linq;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.EmptyCellReference
{
    public class EmptyCellReferenceAnalyzer : RiskAnalyzer
    {
        private readonly IEmptyCellReferenceSmellBuilder _emptyCellReferenceSmellBuilder;
        private readonly IEmptyCellReferenceDetector _emptyCellReferenceDetector;

        public EmptyCellReferenceAnalyzer()
        {
            AnalysisType = global::BellaTro.Domain.Observation.ObservationType.EmptyCellReference;
            _emptyCellReferenceSmellBuilder = new EmptyCellReferenceSmellBuilder();
            _emptyCellReferenceDetector = new EmptyCellReferenceDetector();
        }

        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null)
        {            
            var cellsContainingEmptyReferences = _emptyCellReferenceDetector.GetCellsContainingEmptyReferences(siblingClass.Cells);
            // Returning early matters because the builder indexes the map's first key and cannot
            // work on an empty map.
            if (!cellsContainingEmptyReferences.Keys.Any())
                return;

            var smell = _emptyCellReferenceSmellBuilder.WithCellsContainingEmptyReferences(cellsContainingEmptyReferences).WithSiblingClass(siblingClass).Build();
            if(smell != null)
                Smells.Add(smell);
        }
    }
}
