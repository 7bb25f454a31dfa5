using BellaTro.Domain.Worksheet;

namespace Fenravio.BellaTro.SmellAnalyzer.Utils
{
    /// <summary>
    /// Converts GemBox chart types to the domain ChartType enum. Area, bar, column, line and pie
    /// map to the value of the same name.
    /// </summary>
    public class GemboxUtils
    {
        public static ChartType GetChartType(GemBox.Spreadsheet.Charts.ChartType chartType)
        {
            switch (chartType)
            {
                case GemBox.Spreadsheet.Charts.ChartType.Area:
                    return ChartType.Area;
                case GemBox.Spreadsheet.Charts.ChartType.Bar:
                    return ChartType.Bar;
                case GemBox.Spreadsheet.Charts.ChartType.Column:
                    return ChartType.Column;
                case GemBox.Spreadsheet.Charts.ChartType.Line:
                    return ChartType.Line;
                case GemBox.Spreadsheet.Charts.ChartType.Pie:
                    return ChartType.Pie;
                // Every other GemBox chart type becomes Invalid instead of throwing an exception.
                default:
                    return ChartType.Invalid;
            }
        }
    }
}
