/*
 * Integer analysis settings, each read from the appSettings key "Analysis.<property>"; a missing
 * or non-numeric value stops AppWideConfig from loading.
 */
namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class AnalysisConfig
    {
        public int AnalysisMaxRows { get; set; }
        public int CellConnectionIncrement { get; set; }
        public int RangeConnectionIncrement { get; set; }
        public int RiskIndicatorsCellBatchCount { get; set; }
        public int DefaultThresholdsCount { get; set; }
    }
}
