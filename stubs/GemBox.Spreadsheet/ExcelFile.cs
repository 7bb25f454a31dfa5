// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// A workbook: a light model over an NPOI workbook (HSSF for .xls, XSSF for .xlsx/.xlsm).
    /// </summary>
    public class ExcelFile
    {
        private readonly IWorkbook _workbook;

        /// <summary>
        /// Creates an empty workbook.
        /// </summary>
        public ExcelFile()
            : this(new XSSFWorkbook())
        {
        }

        private ExcelFile(IWorkbook workbook)
        {
            _workbook = workbook;
            Worksheets = Enumerable.Range(0, workbook.NumberOfSheets).Select(i => new ExcelWorksheet(workbook, i)).ToList();
            DocumentProperties = new DocumentProperties(workbook);
        }

        /// <summary>
        /// The sheets in workbook order.
        /// </summary>
        public IReadOnlyList<ExcelWorksheet> Worksheets { get; }

        /// <summary>
        /// The document properties the file has.
        /// </summary>
        public DocumentProperties DocumentProperties { get; }

        /// <summary>
        /// Loads a workbook, its format taken from the extension (.xls, .xlsx or .xlsm).
        /// </summary>
        public static ExcelFile Load(string path)
        {
            return Load(path, IsXlsPath(path) ? LoadOptions.XlsDefault : LoadOptions.XlsxDefault);
        }

        /// <summary>
        /// Loads a workbook in the format the options name; a file of another format throws.
        /// </summary>
        public static ExcelFile Load(string path, LoadOptions options)
        {
            using (var stream = File.OpenRead(path))
            {
                return new ExcelFile(options.IsXls ? (IWorkbook)new HSSFWorkbook(stream) : new XSSFWorkbook(stream));
            }
        }

        /// <summary>
        /// Saves the workbook, its format taken from the extension (.xls, .xlsx or .xlsm).
        /// </summary>
        public void Save(string path)
        {
            Save(path, IsXlsPath(path) ? SaveOptions.XlsDefault : SaveOptions.XlsxDefault);
        }

        /// <summary>
        /// Saves the workbook in the format the options name, whatever format it was loaded from.
        /// </summary>
        public void Save(string path, SaveOptions options)
        {
            var target = options.IsXls == _workbook is HSSFWorkbook
                ? _workbook
                : WorkbookCopier.Copy(_workbook, options.IsXls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook(), DocumentProperties);
            using (var stream = File.Create(path))
            {
                target.Write(stream, false);
            }
        }

        private static bool IsXlsPath(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xls":
                    return true;
                case ".xlsx":
                case ".xlsm":
                    return false;
                default:
                    throw new NotSupportedException("Unsupported spreadsheet file extension: " + path);
            }
        }
    }
}
