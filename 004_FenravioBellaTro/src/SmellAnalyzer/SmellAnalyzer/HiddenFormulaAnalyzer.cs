/*
 * Reports the cells that GetHiddenFormulaCells returns for a worksheet as one smell anchored on
 * the top-left such cell. Cells inside a merged area are folded into that area's range string for
 * both the markers and the explanation, so a merged block counts once. The explanation carries the
 * folded count and up to five descriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class HiddenFormulaAnalyzer : RiskAnalyzer
    {
        protected const int NumberOfShownInExplanationRanges = 5;

        public HiddenFormulaAnalyzer()
        {
            AnalysisType = global::BellaTro.Domain.Observation.ObservationType.Hidden;
        }


        public override void CalculateRisk(Worksheet worksheet)
        {
            List<Cell> riskCells = worksheet.GetHiddenFormulaCells();

            if (riskCells.Any())
            {
                // Sorting by row and then column makes the anchor the top-left cell, whatever
                // order the worksheet returned the cells in.
                var firstCell = riskCells.OrderBy(x => x.Location.Row).ThenBy(x => x.Location.Column).First();
                // Grouping by merged range or location drops duplicates: hidden cells A1, B1 and
                // A2 inside merged A1:B2, plus C5, give the two markers A1:B2 and C5.
                string markersString = string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(), riskCells.GroupBy(x => x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString()).Select(x => x.First()).Select(x => x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString()).ToList());

                var smell = new Smell(
                    global::BellaTro.Domain.Observation.ObservationType.Hidden,
                    firstCell,
                    global::BellaTro.Domain.Observation.RiskSourceType.PreviewableData,
                    1,
                    global::BellaTro.Domain.Observation.RefactoringType.DeleteHiddenCells,
                    null,
                    GetExplanationArguments(riskCells),
                    markersString);

                Smells.Add(smell);
            }
        }


        private List<string> GetExplanationArguments(List<Cell> riskCells)
        {
            riskCells = riskCells
                .GroupBy(x => x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString())
                .Select(x => x.First())
                .ToList();
            // The five shown are the top-left ones, by row and then column, as is the anchor cell.
            var cellDescriptions = riskCells
                .OrderBy(x => x.Location.Row)
                .ThenBy(x => x.Location.Column)
                .Take(NumberOfShownInExplanationRanges)
                .Select(x => x.IsMerged ? x.MergedRange.ToString() : x.Location.ToString())
                .ToList();
            // The count covers every folded entry, so it can exceed the five descriptions shown;
            // twelve entries give "12" with five listed.
            var numberOfRiskCells = riskCells.Count();
            return new List<string>(){
                numberOfRiskCells.ToString(),
                string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), cellDescriptions)
            };
        }
    }
}
