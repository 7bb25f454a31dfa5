/*
 * Reports the hidden columns of a worksheet as a single direct-risk smell anchored on the first
 * hidden column in the worksheet's column order. The markers are the hidden column indexes joined
 * by the default separator. The explanation arguments give the count and the comma-joined
 * descriptions ordered by index.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class HiddenColumnAnalyzer : RiskAnalyzer
    {
        protected const int NumberOfShownInExplanationRanges = 5;

        public HiddenColumnAnalyzer()
        {
            AnalysisType = global::BellaTro.Domain.Observation.ObservationType.HiddenColumn;
        }


        public override void CalculateRisk(Worksheet worksheet)
        {
            var hiddenColumns = worksheet.Columns.Where(x => x.IsHidden).ToList();

            if (!hiddenColumns.Any())
            {
                return;
            }
            var firstHiddenColumn = hiddenColumns.First();
            // Markers keep the worksheet's column order while the explanation sorts by index, so
            // the two can list columns in different orders.
            var markersString = string.Join(AppWideConfig.MarkerConfig.DefaultSeparator.ToString(), hiddenColumns.Select(x => x.Index.ToString()).ToList());

            var smell = new Smell(
                global::BellaTro.Domain.Observation.ObservationType.HiddenColumn,
                firstHiddenColumn,
                global::BellaTro.Domain.Observation.RiskSourceType.Direct,
                1,
                global::BellaTro.Domain.Observation.RefactoringType.DeleteHiddenColumns,
                GetExplanationArguments(hiddenColumns),
                GetExplanationArguments(hiddenColumns),
                markersString);

            Smells.Add(smell);
        }


        /// <summary>
        /// Every hidden column is described here, not just a first few; two hidden columns give a
        /// count of "2" followed by both descriptions.
        /// </summary>
        private List<string> GetExplanationArguments(List<Column> riskColumns)
        {
            var columnDescriptions = riskColumns
                .OrderBy(x => x.Index)
                .Select(x => x.ToString()).ToList();
            var numberOfColumns = riskColumns.Count;
            return new List<string>(){
                numberOfColumns.ToString(),
                string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), columnDescriptions)};
        }
    }
}
