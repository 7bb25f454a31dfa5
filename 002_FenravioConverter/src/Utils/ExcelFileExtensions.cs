/*
 * Converts a spreadsheet file into a new file, first with the GemBox.Spreadsheet library and, if
 * that throws, by driving a desktop Excel instance through COM Interop. The extension method tries
 * the library load and save, and on any exception logs it and passes the same two paths to
 * InteropConvert. InteropConvert opens the workbook in Excel, saves it in a format chosen from the
 * target extension, and releases the COM objects it created.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using GemBox.Spreadsheet;
using NLog;
using Microsoft.Office.Interop.Excel;
using N = NLog;

namespace Fenravio.Converter.Utils
{
    public static class ExcelFileExtensions
    {
        public static void LoadAndSaveSpreadsheetWithFallback(this ExcelFile excelFile, string filename,
            string newFilename)
        {
            // Library errors in the load or save are caught here and trigger the Interop fallback.
            // Failures inside the fallback are logged and rethrown, so callers see them.
            try
            {
                excelFile = GemBox.Spreadsheet.ExcelFile.Load(filename);
                // SaveOptions.XlsxDefault fixes the output format to XLSX, whatever extension
                // newFilename carries.
                excelFile.Save(newFilename, SaveOptions.XlsxDefault);
            }
            catch (Exception ex)
            {
                Logger.LogException(N.LogLevel.Error, "Conversion to xlsx via Gembox failed for [File: {0}] with [Exception: {1}]. " + filename,
                    ex);
                InteropConvert(filename, newFilename);
            }
        }

        public static void InteropConvert(string filename, string newFilename)
        {
            // Turning off DisplayAlerts stops Excel from raising prompts, such as an overwrite
            // question, that would wait for a user.
            Application excelApplication = new Microsoft.Office.Interop.Excel.ApplicationClass { DisplayAlerts = false };

            var workbooks = excelApplication.Workbooks;
            var workbook = workbooks.Open(filename);

            try
            {
                // The target extension picks the format by exact, case-sensitive comparison:
                // ".xls" gives the Excel 97-2003 format, and anything else, e.g. ".xlsx" or
                // ".XLS", gives an Open XML workbook. Type.Missing leaves the optional COM
                // arguments at their defaults.
                workbook.SaveAs(newFilename,
                            System.IO.Path.GetExtension(newFilename) == ".xls"
                                ? XlFileFormat.xlExcel8
                                : XlFileFormat.xlOpenXMLWorkbook, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange,
                            XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                Logger.LogException(N.LogLevel.Error, "Conversion to xlsx via Interop failed for [File: {0}] with [Exception: {1}]. " + filename,
                    ex);
                throw;
            }
            finally
            {
                // The workbook is closed before the wrappers are released, and this runs on
                // success and on failure alike.
                workbook.Close();
                Marshal.ReleaseComObject(workbooks);
                Marshal.ReleaseComObject(workbook);
                Marshal.ReleaseComObject(excelApplication);
            }
        }

        /// <summary>
        /// One logger, named after this class, serves both methods.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
