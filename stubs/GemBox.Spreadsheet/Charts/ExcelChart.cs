// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using NPOI.OpenXmlFormats.Dml.Chart;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet.Charts
{
    /// <summary>
    /// The kind of a chart, as its plot area says.
    /// </summary>
    public enum ChartType
    {
        Area,
        Bar,
        Bubble,
        Column,
        Doughnut,
        Line,
        Pie,
        Radar,
        Scatter,
        Stock,
        Surface
    }

    /// <summary>
    /// A chart drawn on a sheet.
    /// </summary>
    public class ExcelChart
    {
        internal ExcelChart(ChartType chartType, string title)
        {
            ChartType = chartType;
            Title = new ChartTitle(title);
        }

        /// <summary>
        /// The kind of the chart (of its first plot when it combines several).
        /// </summary>
        public ChartType ChartType { get; }

        /// <summary>
        /// The chart title.
        /// </summary>
        public ChartTitle Title { get; }

        /// <summary>
        /// The kind of the chart's first plot, or null when its plot area has none.
        /// </summary>
        internal static ChartType? ReadType(XSSFChart chart)
        {
            var plot = chart.GetCTChart().plotArea;
            if (plot == null)
            {
                return null;
            }
            if (plot.barChart?.Count > 0)
            {
                return plot.barChart[0].barDir?.val == ST_BarDir.bar ? ChartType.Bar : ChartType.Column;
            }
            if (plot.bar3DChart?.Count > 0)
            {
                return plot.bar3DChart[0].barDir?.val == ST_BarDir.bar ? ChartType.Bar : ChartType.Column;
            }
            if (plot.lineChart?.Count > 0 || plot.line3DChart?.Count > 0)
            {
                return ChartType.Line;
            }
            if (plot.pieChart?.Count > 0 || plot.pie3DChart?.Count > 0 || plot.ofPieChart?.Count > 0)
            {
                return ChartType.Pie;
            }
            if (plot.areaChart?.Count > 0 || plot.area3DChart?.Count > 0)
            {
                return ChartType.Area;
            }
            if (plot.doughnutChart?.Count > 0)
            {
                return ChartType.Doughnut;
            }
            if (plot.scatterChart?.Count > 0)
            {
                return ChartType.Scatter;
            }
            if (plot.radarChart?.Count > 0)
            {
                return ChartType.Radar;
            }
            if (plot.bubbleChart?.Count > 0)
            {
                return ChartType.Bubble;
            }
            if (plot.stockChart?.Count > 0)
            {
                return ChartType.Stock;
            }
            if (plot.surfaceChart?.Count > 0 || plot.surface3DChart?.Count > 0)
            {
                return ChartType.Surface;
            }
            return null;
        }
    }

    /// <summary>
    /// The title of a chart.
    /// </summary>
    public class ChartTitle
    {
        internal ChartTitle(string displayText)
        {
            DisplayText = displayText ?? "";
        }

        /// <summary>
        /// The title text; "" when the chart has no title text of its own.
        /// </summary>
        public string DisplayText { get; }
    }
}
