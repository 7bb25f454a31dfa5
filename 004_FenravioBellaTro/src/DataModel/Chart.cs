using System;

using BellaTro.Domain.Worksheet;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// Plain holder for one chart; Id is a Guid kept apart from the string ChartId, and WorksheetId
    /// ties the chart to its sheet.
    /// </summary>
    public class Chart
    {
        /// <summary>
        /// Gets or sets chart item identifier
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Gets or sets chart Id
        /// </summary>
        public string ChartId { get; set; }
        /// <summary>
        /// Gets or sets chart title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets location of chart (like A1:G25)
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Gets or sets chart type
        /// </summary>
        public global::BellaTro.Domain.Worksheet.ChartType Type { get; set; }
        /// <summary>
        /// Gets or sets chart sheet identifier
        /// </summary>
        public long WorksheetId { get; set; }
    }
}
