// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using NPOI.SS.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The columns of a sheet, by index.
    /// </summary>
    public class ExcelColumnCollection
    {
        private readonly ISheet _sheet;

        internal ExcelColumnCollection(ISheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// The column at the zero-based index.
        /// </summary>
        public ExcelColumn this[int index] => new ExcelColumn(_sheet.IsColumnHidden(index));
    }

    /// <summary>
    /// A column of a sheet.
    /// </summary>
    public class ExcelColumn
    {
        internal ExcelColumn(bool hidden)
        {
            Hidden = hidden;
        }

        /// <summary>
        /// Whether the column is hidden.
        /// </summary>
        public bool Hidden { get; }
    }
}
