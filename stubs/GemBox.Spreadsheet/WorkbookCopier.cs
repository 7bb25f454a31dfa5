// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Copies a workbook into an empty NPOI workbook of the other format, for saving across formats.
    /// </summary>
    internal static class WorkbookCopier
    {
        /// <summary>
        /// Copies sheets (names, order, visibility), cells (values, formulas with their cached results,
        /// number formats, hidden and locked flags), merged ranges, hidden rows and columns, defined names
        /// and document properties; returns the target.
        /// </summary>
        public static IWorkbook Copy(IWorkbook source, IWorkbook target, DocumentProperties properties)
        {
            for (var i = 0; i < source.NumberOfSheets; i++)
            {
                target.CreateSheet(source.GetSheetName(i));
            }
            var styles = new Dictionary<string, ICellStyle>();
            var columns = Math.Min(source.SpreadsheetVersion.MaxColumns, target.SpreadsheetVersion.MaxColumns);
            for (var i = 0; i < source.NumberOfSheets; i++)
            {
                CopySheet(source.GetSheetAt(i), target.GetSheetAt(i), styles, columns);
                target.SetSheetHidden(i, source.IsSheetVeryHidden(i) ? SheetState.VeryHidden : source.IsSheetHidden(i) ? SheetState.Hidden : SheetState.Visible);
            }
            if (source.NumberOfSheets > 0)
            {
                target.SetActiveSheet(source.ActiveSheetIndex);
                target.FirstVisibleTab = source.FirstVisibleTab;
            }
            foreach (var name in source.GetAllNames())
            {
                CopyName(name, target);
            }
            properties.WriteTo(target);
            return target;
        }

        private static void CopySheet(ISheet source, ISheet target, Dictionary<string, ICellStyle> styles, int columns)
        {
            foreach (IRow row in source)
            {
                var targetRow = target.CreateRow(row.RowNum);
                targetRow.ZeroHeight = row.ZeroHeight;
                foreach (var cell in row)
                {
                    CopyCell(cell, targetRow.CreateCell(cell.ColumnIndex), styles);
                }
            }
            foreach (var region in source.MergedRegions)
            {
                target.AddMergedRegion(region);
            }
            for (var column = 0; column < columns; column++)
            {
                if (source.IsColumnHidden(column))
                {
                    target.SetColumnHidden(column, true);
                }
            }
        }

        private static void CopyCell(ICell source, ICell target, Dictionary<string, ICellStyle> styles)
        {
            target.CellStyle = GetStyle(source.CellStyle, target.Sheet.Workbook, styles);
            var type = source.CellType;
            if (type == CellType.Formula)
            {
                try
                {
                    target.SetCellFormula(source.CellFormula);
                }
                catch (Exception)
                {
                    // A formula the target format cannot parse (e.g. an external reference) keeps only its cached result.
                }
                type = source.CachedFormulaResultType;
            }
            switch (type)
            {
                case CellType.Numeric:
                    target.SetCellValue(source.NumericCellValue);
                    break;
                case CellType.String:
                    target.SetCellValue(source.StringCellValue);
                    break;
                case CellType.Boolean:
                    target.SetCellValue(source.BooleanCellValue);
                    break;
                case CellType.Error:
                    target.SetCellErrorValue(source.ErrorCellValue);
                    break;
            }
        }

        /// <summary>
        /// One target style per distinct number format, hidden and locked flag.
        /// </summary>
        private static ICellStyle GetStyle(ICellStyle source, IWorkbook target, Dictionary<string, ICellStyle> styles)
        {
            var format = source.GetDataFormatString() ?? "General";
            var key = format + "\n" + source.IsHidden + "\n" + source.IsLocked;
            if (!styles.TryGetValue(key, out var style))
            {
                style = target.CreateCellStyle();
                style.DataFormat = target.CreateDataFormat().GetFormat(format);
                style.IsHidden = source.IsHidden;
                style.IsLocked = source.IsLocked;
                styles.Add(key, style);
            }
            return style;
        }

        private static void CopyName(IName source, IWorkbook target)
        {
            if (source.IsFunctionName || source.RefersToFormula == null)
            {
                return;
            }
            var name = target.CreateName();
            try
            {
                if (source.SheetIndex >= 0)
                {
                    name.SheetIndex = source.SheetIndex;
                }
                name.NameName = source.NameName;
                name.RefersToFormula = source.RefersToFormula;
            }
            catch (Exception)
            {
                // A name the target format cannot hold is left out.
                target.RemoveName(name);
            }
        }
    }
}
