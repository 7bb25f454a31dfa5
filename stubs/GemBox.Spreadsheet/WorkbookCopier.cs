// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections.Generic;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Copies a workbook into an empty NPOI workbook of the other format, for saving across formats.
    /// </summary>
    internal static class WorkbookCopier
    {
        /// <summary>
        /// Copies sheets (names, order, visibility), defined names, cells (values, formulas with their
        /// cached results, number formats, hidden flags), merged ranges, hidden rows and columns, the
        /// calculation mode of an .xls copied to .xlsx and document properties; returns the target.
        /// </summary>
        public static IWorkbook Copy(IWorkbook source, IWorkbook target, DocumentProperties properties)
        {
            for (var i = 0; i < source.NumberOfSheets; i++)
            {
                target.CreateSheet(source.GetSheetName(i));
            }
            foreach (var name in source.GetAllNames())
            {
                CopyName(name, target);
            }
            var styles = new Dictionary<string, ICellStyle>();
            var columns = Math.Min(source.SpreadsheetVersion.MaxColumns, target.SpreadsheetVersion.MaxColumns);
            for (var i = 0; i < source.NumberOfSheets; i++)
            {
                CopySheet(source.GetSheetAt(i), target.GetSheetAt(i), styles, columns);
                target.SetSheetHidden(i, source.IsSheetVeryHidden(i) ? SheetState.VeryHidden : source.IsSheetHidden(i) ? SheetState.Hidden : SheetState.Visible);
            }
            if (source is HSSFWorkbook && target is XSSFWorkbook)
            {
                CopyCalculationMode((HSSFSheet)source.GetSheetAt(0), (XSSFWorkbook)target);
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
        /// One target style per distinct number format and hidden flag.
        /// </summary>
        private static ICellStyle GetStyle(ICellStyle source, IWorkbook target, Dictionary<string, ICellStyle> styles)
        {
            var format = source.GetDataFormatString() ?? "General";
            var key = format + "\n" + source.IsHidden;
            if (!styles.TryGetValue(key, out var style))
            {
                style = target.CreateCellStyle();
                style.DataFormat = target.CreateDataFormat().GetFormat(format);
                style.IsHidden = source.IsHidden;
                styles.Add(key, style);
            }
            return style;
        }

        /// <summary>
        /// Writes the CALCMODE of the .xls's first sheet as the workbook's calcPr.
        /// </summary>
        private static void CopyCalculationMode(HSSFSheet source, XSSFWorkbook target)
        {
            var mode = ((CalcModeRecord)source.Sheet.FindFirstRecordBySid(CalcModeRecord.sid)).GetCalcMode();
            var calcMode = mode == CalcModeRecord.MANUAL ? ST_CalcMode.manual : mode == CalcModeRecord.AUTOMATIC_EXCEPT_TABLES ? ST_CalcMode.autoNoTable : ST_CalcMode.auto;
            target.GetCTWorkbook().calcPr = new CT_CalcPr { calcMode = calcMode };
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
