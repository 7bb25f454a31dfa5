// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using NPOI.SS.Util;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// A rectangular range of cells, by zero-based indexes (named apart from the callers' own CellRange).
    /// </summary>
    public class ExcelCellRange
    {
        private readonly CellRangeAddress _address;

        internal ExcelCellRange(CellRangeAddress address)
        {
            _address = address;
        }

        /// <summary>
        /// The top row.
        /// </summary>
        public int FirstRowIndex => _address.FirstRow;

        /// <summary>
        /// The bottom row.
        /// </summary>
        public int LastRowIndex => _address.LastRow;

        /// <summary>
        /// The left column.
        /// </summary>
        public int FirstColumnIndex => _address.FirstColumn;

        /// <summary>
        /// The right column.
        /// </summary>
        public int LastColumnIndex => _address.LastColumn;

        /// <summary>
        /// The range in A1 style without $ signs, e.g. "A1:B5" ("A1" for a single cell).
        /// </summary>
        public override string ToString()
        {
            return _address.FormatAsString();
        }
    }
}
