// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The rows of a sheet, from the first up to the last used one.
    /// </summary>
    public class ExcelRowCollection : IEnumerable<ExcelRow>
    {
        private readonly ISheet _sheet;

        internal ExcelRowCollection(ISheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>
        /// The index of the last used row plus one; 0 for an empty sheet.
        /// </summary>
        public int Count => _sheet.PhysicalNumberOfRows == 0 ? 0 : _sheet.LastRowNum + 1;

        /// <summary>
        /// The row at the index, used or not.
        /// </summary>
        public ExcelRow this[int index] => new ExcelRow(_sheet.GetRow(index), index);

        /// <summary>
        /// Enumerates every row from 0 to Count - 1.
        /// </summary>
        public IEnumerator<ExcelRow> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A row of a sheet.
    /// </summary>
    public class ExcelRow
    {
        private readonly IRow _row;

        internal ExcelRow(IRow row, int index)
        {
            _row = row;
            Index = index;
            AllocatedCells = new AllocatedCellCollection(row == null ? 0 : Math.Max(0, (int)row.LastCellNum));
        }

        /// <summary>
        /// The zero-based row index.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Whether the row is hidden.
        /// </summary>
        public bool Hidden => _row != null && _row.ZeroHeight;

        /// <summary>
        /// The cells from the first column up to the last used cell of the row.
        /// </summary>
        public AllocatedCellCollection AllocatedCells { get; }
    }

    /// <summary>
    /// The allocated cells of a row.
    /// </summary>
    public class AllocatedCellCollection
    {
        internal AllocatedCellCollection(int count)
        {
            Count = count;
        }

        /// <summary>
        /// The index of the row's last used cell plus one; 0 for an empty row.
        /// </summary>
        public int Count { get; }
    }
}
