using System;
using System.IO;
using Ionic.Zip;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;

namespace BellaTroTests
{
    /// <summary>
    /// Builds test workbooks with NPOI: cells are given as A1 addresses, a text starting with "="
    /// becomes a formula.
    /// </summary>
    public class SheetBuilder
    {
        public IWorkbook Workbook { get; }

        public SheetBuilder(bool xls = false)
        {
            Workbook = xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
        }

        public ISheet Sheet(string name)
        {
            return Workbook.GetSheet(name) ?? Workbook.CreateSheet(name);
        }

        public SheetBuilder Set(string sheet, string address, object value)
        {
            var reference = new CellReference(address);
            var sheetObject = Sheet(sheet);
            var row = sheetObject.GetRow(reference.Row) ?? sheetObject.CreateRow(reference.Row);
            var cell = row.GetCell(reference.Col) ?? row.CreateCell(reference.Col);
            if (value is string text && text.StartsWith("="))
                cell.SetCellFormula(text.Substring(1));
            else if (value is string)
                cell.SetCellValue((string)value);
            else if (value is bool)
                cell.SetCellValue((bool)value);
            else
                cell.SetCellValue(Convert.ToDouble(value));
            return this;
        }

        /// <summary>
        /// Evaluates every formula so that the file carries cached results, as Excel's do.
        /// </summary>
        public string Save(string name)
        {
            Workbook.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
            var path = Path.Combine(TempDir(), name);
            using (var stream = File.Create(path))
                Workbook.Write(stream);
            return path;
        }

        /// <summary>
        /// Replaces text in the XML of a saved .xlsx's first sheet, for what NPOI cannot write.
        /// </summary>
        public static void ReplaceInFirstSheet(string path, string text, string replacement)
        {
            using (var zip = ZipFile.Read(path))
            {
                string sheet;
                using (var reader = new StreamReader(zip["xl/worksheets/sheet1.xml"].OpenReader()))
                    sheet = reader.ReadToEnd();
                zip.UpdateEntry("xl/worksheets/sheet1.xml", sheet.Replace(text, replacement));
                zip.Save();
            }
        }

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "bellatro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
