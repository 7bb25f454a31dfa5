// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections.Generic;
using System.Linq;
using GemBox.Spreadsheet.Charts;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// How a sheet is shown.
    /// </summary>
    public enum SheetVisibility
    {
        Visible,
        Hidden,
        VeryHidden
    }

    /// <summary>
    /// A sheet over an NPOI sheet.
    /// </summary>
    public class ExcelWorksheet
    {
        private readonly IWorkbook _workbook;
        private readonly ISheet _sheet;
        private List<CellRangeAddress> _mergedRegions;
        private IReadOnlyList<NamedRange> _namedRanges;
        private IReadOnlyList<ExcelChart> _charts;
        private int? _maxUsedColumns;

        internal ExcelWorksheet(IWorkbook workbook, int index)
        {
            _workbook = workbook;
            _sheet = workbook.GetSheetAt(index);
            Visibility = workbook.IsSheetVeryHidden(index) ? SheetVisibility.VeryHidden : workbook.IsSheetHidden(index) ? SheetVisibility.Hidden : SheetVisibility.Visible;
            Rows = new ExcelRowCollection(_sheet);
            Columns = new ExcelColumnCollection(_sheet);
            Cells = new ExcelCellCollection(this, _sheet);
        }

        /// <summary>
        /// The sheet name.
        /// </summary>
        public string Name => _sheet.SheetName;

        /// <summary>
        /// Whether the sheet is visible, hidden or very hidden.
        /// </summary>
        public SheetVisibility Visibility { get; }

        /// <summary>
        /// The rows up to the last used one.
        /// </summary>
        public ExcelRowCollection Rows { get; }

        /// <summary>
        /// The columns, by index.
        /// </summary>
        public ExcelColumnCollection Columns { get; }

        /// <summary>
        /// The cells, by row and column index.
        /// </summary>
        public ExcelCellCollection Cells { get; }

        /// <summary>
        /// The workbook's defined names whose range lies on this sheet.
        /// </summary>
        public IReadOnlyList<NamedRange> NamedRanges => _namedRanges ?? (_namedRanges = ReadNamedRanges());

        /// <summary>
        /// The charts drawn on the sheet (xlsx only; none for xls).
        /// </summary>
        public IReadOnlyList<ExcelChart> Charts => _charts ?? (_charts = ReadCharts());

        /// <summary>
        /// The number of columns up to the last used cell of the widest row (computed once, as the model is read-only).
        /// </summary>
        public int CalculateMaxUsedColumns()
        {
            return _maxUsedColumns ?? (int)(_maxUsedColumns = _sheet.Cast<IRow>().Select(row => Math.Max((int)row.LastCellNum, 0)).DefaultIfEmpty(0).Max());
        }

        /// <summary>
        /// The merged range holding the cell, or null.
        /// </summary>
        internal ExcelCellRange FindMergedRange(int row, int column)
        {
            _mergedRegions = _mergedRegions ?? _sheet.MergedRegions;
            var region = _mergedRegions.FirstOrDefault(r => r.IsInRange(row, column));
            return region == null ? null : new ExcelCellRange(region);
        }

        private List<NamedRange> ReadNamedRanges()
        {
            var result = new List<NamedRange>();
            foreach (var name in _workbook.GetAllNames())
            {
                AreaReference area;
                try
                {
                    if (name.IsFunctionName || name.IsDeleted || !AreaReference.IsContiguous(name.RefersToFormula))
                    {
                        continue;
                    }
                    area = new AreaReference(name.RefersToFormula, _workbook.SpreadsheetVersion);
                }
                catch (Exception)
                {
                    // Names holding constants, functions or #REF! lie on no sheet.
                    continue;
                }
                if (area.FirstCell.SheetName == Name)
                {
                    var range = new CellRangeAddress(area.FirstCell.Row, area.LastCell.Row, area.FirstCell.Col, area.LastCell.Col);
                    result.Add(new NamedRange(name.NameName, new ExcelCellRange(range)));
                }
            }
            return result;
        }

        private List<ExcelChart> ReadCharts()
        {
            var result = new List<ExcelChart>();
            if ((_sheet as XSSFSheet)?.GetDrawingPatriarch() is XSSFDrawing drawing)
            {
                foreach (var chart in drawing.GetCharts())
                {
                    var type = ExcelChart.ReadType(chart);
                    if (type != null)
                    {
                        result.Add(new ExcelChart(type.Value, chart.Title?.String));
                    }
                }
            }
            return result;
        }
    }
}
