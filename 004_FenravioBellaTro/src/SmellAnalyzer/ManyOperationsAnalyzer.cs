/*
 * Scores a sibling class by how many distinct operations its FormulaAnalyzer reports. A positive
 * score adds a generalization Smell to the inherited Smells list, carrying the first cell's
 * location and the "|"-joined contiguous ranges.
 */
using BellaTro.Domain.Observation;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using System.Linq;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class ManyOperationsAnalyzer: SmellAnalyzer.RiskAnalyzer
    {
        public ManyOperationsAnalyzer()
        {
            AnalysisType = ObservationType.ManyOperations;
        }
        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null)
        {
            // Requires at least one cell, since Cells[0] throws on an empty sibling class.
            var cell = siblingClass.Cells[0];
            int riskValue = CalculateRiskValue(cell, analyzer);

            if (riskValue > 0)
            {
                var containingCellRange = string.Join("|", siblingClass.ContiguousCellRanges);

                Smell smell = new Smell(AnalysisType, siblingClass, RiskSourceType.SiblingClass, riskValue, RefactoringType.Generalization, new List<string>{siblingClass.Cells.First().Location.ToString()}, new List<string>{riskValue.ToString()}, containingCellRange);
                Smells.Add(smell);
            }
        }

        private int CalculateRiskValue(Cell cell, FormulaAnalyzer analyzer = null)
        {
            // Without an analyzer the risk is 0, so CalculateRisk records no smell.
            if (analyzer == null)
            {
                return 0;
            }

            List<string> allOperations = analyzer.AllOperations();
            // Duplicates collapse, so operations +, *, + give a risk of 2.
            var distinctOperators = allOperations.Distinct();

            return distinctOperators.Count();
        }
    }
}
