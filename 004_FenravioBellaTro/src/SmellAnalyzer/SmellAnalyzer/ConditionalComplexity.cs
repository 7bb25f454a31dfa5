/*
 * Flags a sibling class when the formula analyzer reports conditional nesting deeper than one
 * level, and uses the depth as the smell's risk value. The smell marks only the first cell's
 * location.
 */
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using System.Collections.Generic;
using System.Linq;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer {

    /// <summary>
    /// Helper to detect conditional complexity
    /// </summary>
    public class ConditionalComplexity : RiskAnalyzer {
        /// <summary>
        /// Depth 1 is not reported, so a single conditional passes and depth 2 is flagged.
        /// </summary>
        private const int MinimumConditionalDepthLevel = 1;

        public ConditionalComplexity() {
            AnalysisType = ObservationType.ConditionalComplexity;
        }

        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null) {
            if(!siblingClass.Cells.Any()) {
                return;
            }

            var featureCell = siblingClass.Cells.First();
            // The depth is read from the supplied analyzer, so this call relies on a non-null
            // analyzer being passed.
            int conditionalDepthCount = analyzer.GetConditionalDepth();
            if(conditionalDepthCount <= MinimumConditionalDepthLevel) {
                return;
            }

            List<string> markingRange = new List<string>() { featureCell.Location.ToString() };
            string rangesAsString = string.Join("|", siblingClass.ContiguousCellRanges);
            Smell smell = new Smell(AnalysisType, siblingClass, RiskSourceType.Formula,
                conditionalDepthCount, RefactoringType.ConditionalIf, null, markingRange, rangesAsString);
            Smells.Add(smell);
        }
    }
}
