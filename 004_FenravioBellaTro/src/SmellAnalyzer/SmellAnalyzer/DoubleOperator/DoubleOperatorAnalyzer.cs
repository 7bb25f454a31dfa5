/*
 * Looks for repeated operators in the formula of the first cell of a sibling class and turns each
 * repetition into a candidate smell through a builder. It keeps at most the first candidate per
 * call. The detector and the builder are created once in the constructor and reused for every
 * call.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    using System.Collections.Generic;
    using System.Linq;
    using Fenravio.BellaTro.DataModel;
    using Fenravio.Parsing;
    using global::BellaTro.Domain.Observation;

    public class DoubleOperatorAnalyzer : RiskAnalyzer
    {
        private readonly IOperatorRepetitionDetector _operationRepetionsDetector;

        private readonly IDoubleOperatorSmellBuilder _doubleOperatorSmellBuilder;

        public DoubleOperatorAnalyzer()
        {
            AnalysisType = ObservationType.DoubleOperator;
            _operationRepetionsDetector = new OperatorRepetitionDetector();
            _doubleOperatorSmellBuilder = new DoubleOperatorSmellBuilder();
        }

        /// <summary>
        /// Only the first cell is inspected, but each smell is built with the whole sibling class.
        /// Several repetitions still add only one smell.
        /// </summary>
        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null)
        {
            var formulaCell = siblingClass.Cells.FirstOrDefault();
            if (ShouldSkipAnalysis(formulaCell))
                return;

            IList<OperatorRepetition> operatorRepetitions = _operationRepetionsDetector.GetOperatorRepetitions(formulaCell.Formula);

            List<Smell> doubleOperatorSmells = CreateDoubleOperatorSmellsFromOperatorRepetitions(operatorRepetitions, siblingClass, formulaCell);

            if (doubleOperatorSmells.Any())
                Smells.Add(doubleOperatorSmells.FirstOrDefault());
        }

        /// <summary>
        /// The same builder instance is reconfigured for every repetition. A null result from Build
        /// is discarded, so the returned list can be shorter than the input.
        /// </summary>
        private List<Smell> CreateDoubleOperatorSmellsFromOperatorRepetitions(IList<OperatorRepetition> operatorRepetitions, SiblingClass siblingClass, Cell formulaCell)
        {
            var doubleOperatorSmells = new List<Smell>();
            foreach (OperatorRepetition operatorRepetition in operatorRepetitions)
            {
                var doubleOperatorSmell = _doubleOperatorSmellBuilder
                    .WithOperatorRepetition(operatorRepetition)
                    .WithSiblingClass(siblingClass)
                    .WithSourceCell(formulaCell)
                    .Build();
                if (doubleOperatorSmell != null)
                    doubleOperatorSmells.Add(doubleOperatorSmell);
            }

            return doubleOperatorSmells;
        }

        /// <summary>
        /// Analysis is skipped for an empty sibling class, a non-formula cell, or a null or empty
        /// formula.
        /// </summary>
        private bool ShouldSkipAnalysis(Cell formulaCell)
        {
            return (formulaCell == null || !formulaCell.IsFormula || string.IsNullOrEmpty(formulaCell.Formula));
        }
    }
}
