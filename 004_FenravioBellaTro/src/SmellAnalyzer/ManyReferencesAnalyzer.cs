/*
 * Scores a sibling class by how many cells or ranges its first cell references. A positive score
 * adds an introduce-parameter Smell to the inherited Smells list, carrying the "|"-joined
 * contiguous ranges.
 */
using BellaTro.Domain.Observation;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class ManyReferencesAnalyzer: SmellAnalyzer.RiskAnalyzer
    {
        public ManyReferencesAnalyzer()
        {
            AnalysisType = ObservationType.ManyReferences;
        }
        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null)
        {
            // Only the first cell is scored, and an empty Cells list throws here.
            var cell = siblingClass.Cells[0];
            int riskValue = CalculateRiskValue(cell);

            if (riskValue > 0)
            {
                var containingCellRange = string.Join("|", siblingClass.ContiguousCellRanges);

                Smell smell = new Smell(AnalysisType, siblingClass, RiskSourceType.SiblingClass, riskValue, RefactoringType.IntroduceParameter, null, new List<string> { riskValue.ToString() }, containingCellRange);
                Smells.Add(smell);
            }
        }

        private int CalculateRiskValue(Cell cell)
        {
			// Two entries in ReferencedCellsOrRanges give a risk of 2, while none gives 0 and no
			// smell.
			return cell.ReferencedCellsOrRanges.Count;
        }
    }
}
