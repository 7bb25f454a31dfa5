// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The cells of a sheet, by row and column index.
    /// </summary>
    public class ExcelCellCollection
    {
        private readonly ExcelWorksheet _worksheet;
        private readonly ISheet _sheet;

        internal ExcelCellCollection(ExcelWorksheet worksheet, ISheet sheet)
        {
            _worksheet = worksheet;
            _sheet = sheet;
        }

        /// <summary>
        /// The cell at the zero-based row and column, used or not.
        /// </summary>
        public ExcelCell this[int row, int column] => new ExcelCell(_worksheet, _sheet.GetRow(row)?.GetCell(column), row, column);
    }

    /// <summary>
    /// A cell of a sheet.
    /// </summary>
    public class ExcelCell
    {
        private readonly ExcelWorksheet _worksheet;
        private readonly ICell _cell;
        private readonly int _row;
        private readonly int _column;

        internal ExcelCell(ExcelWorksheet worksheet, ICell cell, int row, int column)
        {
            _worksheet = worksheet;
            _cell = cell;
            _row = row;
            _column = column;
            Style = new CellStyle(cell?.CellStyle);
        }

        /// <summary>
        /// The value: double, string, bool, DateTime for date-formatted numbers, the error text for errors,
        /// null when empty; a formula cell gives its cached result.
        /// </summary>
        public object Value
        {
            get
            {
                if (_cell == null)
                {
                    return null;
                }
                var type = _cell.CellType == CellType.Formula ? _cell.CachedFormulaResultType : _cell.CellType;
                switch (type)
                {
                    case CellType.Numeric:
                        return DateUtil.IsCellDateFormatted(_cell) ? (object)_cell.DateCellValue : _cell.NumericCellValue;
                    case CellType.String:
                        return _cell.StringCellValue;
                    case CellType.Boolean:
                        return _cell.BooleanCellValue;
                    case CellType.Error:
                        return _cell is XSSFCell ? ((XSSFCell)_cell).ErrorCellString : FormulaError.ForInt(_cell.ErrorCellValue).String;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// "=" and the formula text, or null when the cell holds no formula.
        /// </summary>
        public string Formula => _cell != null && _cell.CellType == CellType.Formula ? "=" + _cell.CellFormula : null;

        /// <summary>
        /// The cell's format.
        /// </summary>
        public CellStyle Style { get; }

        /// <summary>
        /// The merged range holding the cell, or null when it is not merged.
        /// </summary>
        public ExcelCellRange MergedRange => _worksheet.FindMergedRange(_row, _column);
    }

    /// <summary>
    /// The format of a cell.
    /// </summary>
    public class CellStyle
    {
        internal CellStyle(ICellStyle style)
        {
            var format = style?.GetDataFormatString();
            NumberFormat = format == null || format == "General" ? "" : format;
            FormulaHidden = style != null && style.IsHidden;
        }

        /// <summary>
        /// The number format code; "" for General.
        /// </summary>
        public string NumberFormat { get; }

        /// <summary>
        /// Whether the formula is hidden when the sheet is protected.
        /// </summary>
        public bool FormulaHidden { get; }
    }
}
