/*
 * Flags a worksheet whose visibility is Hidden or VeryHidden with one smell of risk 1 that points
 * at the worksheet itself. Visible sheets score -1 and produce nothing. The smell carries the
 * sheet name as its only explanation argument, no refactoring arguments, and a refactoring type
 * chosen from the visibility.
 */
using System.Collections.Generic;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using BellaTro.Domain.Worksheet;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class HiddenSheetAnalyzer : RiskAnalyzer
    {
        public HiddenSheetAnalyzer()
        {
            AnalysisType = ObservationType.HiddenSheet;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            // The value is either 1 or -1, so this test only separates hidden from visible sheets.
            var riskValue = GetRiskValue(worksheet);
            if (riskValue > 0)
            {
                var smell = new Smell(AnalysisType, worksheet, RiskSourceType.HiddenWorksheet, riskValue,
                    GetRefactoringType(worksheet.Visibility), null, GetExplanationArguments(worksheet));

                Smells.Add(smell);
            }
        }

        private int GetRiskValue(Worksheet worksheet)
        {
            if (worksheet.Visibility == VisibilityType.Hidden || worksheet.Visibility == VisibilityType.VeryHidden) 
                return 1;
            return -1;
        }

        private List<string> GetExplanationArguments(Worksheet worksheet)
        {
            return new List<string>
            {
                worksheet.Name
            };
        }

        /// <summary>
        /// Only Hidden and VeryHidden reach this from CalculateRisk; any other value falls back to
        /// DisplaySheet.
        /// </summary>
        private RefactoringType GetRefactoringType(VisibilityType visibilityType)
        {
            switch (visibilityType)
            {
                case VisibilityType.Hidden:
                    return RefactoringType.DisplaySheet;
                case VisibilityType.VeryHidden:
                    return RefactoringType.DisplaySheetVeryHidden;
                default:
                    return RefactoringType.DisplaySheet;
            }
        }
    }
}
