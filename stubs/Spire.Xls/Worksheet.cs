// Stand-in for Spire.Xls (commercial): a worksheet with its name and pivot tables.

using Spire.Xls.Core.Spreadsheet.PivotTables;

namespace Spire.Xls
{
    /// <summary>A sheet of a loaded workbook.</summary>
    public class Worksheet
    {
        internal Worksheet(string name, PivotTableCollection pivotTables)
        {
            Name = name;
            PivotTables = pivotTables;
        }

        /// <summary>The sheet's name as in the workbook.</summary>
        public string Name { get; }

        /// <summary>The pivot tables on this sheet.</summary>
        public PivotTableCollection PivotTables { get; }
    }
}
