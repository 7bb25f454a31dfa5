/*
 * Loads xls, xlsb and xlsx files into one shared GemBox workbook, or writes them out as an xlsx
 * copy. The static constructor registers the library licence and creates the initial workbook
 * before any member runs. Convert branches first on appendCopytoFileName and then on the
 * extension: true writes a file named by GetXLSXname, and false only loads the file into
 * GemboxExcel. ConvertToXlsx takes the copy path and returns the derived name. Any failure is
 * logged and rethrown.
 */
using System;
using NLog;
using System.IO;
using Fenravio.Converter.Utils;
using BellaTro.Infrastructure.AppUtils;
using BellaTro.Infrastructure.FileOperation;
using GemBox.Spreadsheet;

namespace Fenravio.Converter
{
    public class XlsConverter
    {
        private const string GemBoxLicense = "GEMBOX-LICENSE-KEY";
        private static readonly Logger Logger;

        /// <summary>
        /// Static, so every caller shares it. The xlsx paths and the load-only paths replace it;
        /// the xls and xlsb copy paths leave it as it was.
        /// </summary>
        public static GemBox.Spreadsheet.ExcelFile GemboxExcel { get; private set; }

        /// <summary>
        /// Runs once, before the class is first used, so the licence is set before the first
        /// ExcelFile is created.
        /// </summary>
        static XlsConverter()
        {
            Logger = LogManager.GetCurrentClassLogger();
            SpreadsheetInfo.SetLicense(GemBoxLicense);
            GemboxExcel = new ExcelFile();
        }

        public static string ConvertToXlsx(string xlsFile)
        {
            var file = new FileInfo(xlsFile);
            // Keeps the source and writes a copy. FileInfo resolves a relative path to a full one
            // for the conversion, but the returned name is built from the string as passed, so a
            // relative input gives a relative name.
            Convert(file.FullName, false, true);
            return GetXLSXname(xlsFile);
        }

        public static string GetXLSXname(string filename)
        {
            return FileManagementUtil.GetFilenameWithoutExtension(filename) + AppWideConfig.AppGeneralConfig.XLSXExtension;
        }

        public static string GetXLSname(string filename)
        {
            return FileManagementUtil.GetFilenameWithoutExtension(filename) + AppWideConfig.AppGeneralConfig.XLSExtension;
        }

        public static void Convert(string filename, bool deleteOriginalFile, bool appendCopytoFileName)
        {
            try
            {
                // The switches match only the exact strings "xlsx", "xls" and "xlsb". Any other
                // value, e.g. with a leading dot or in upper case, loads and writes nothing, yet
                // deleteOriginalFile still deletes the source.
                var extension = FileManagementUtil.GetFileExtension(filename);
                // This name is computed on both branches but is used only when a copy is written.
                var newFileName = GetXLSXname(filename);

                if (appendCopytoFileName)
                    switch (extension)
                    {
                        case "xlsx":
                            // PreserveUnsupportedFeatures asks the library to keep content it does
                            // not model, so the saved copy retains it.
                            GemboxExcel = GemBox.Spreadsheet.ExcelFile.Load(filename,
                                new XlsxLoadOptions { PreserveUnsupportedFeatures = true });
                            GemboxExcel.Save(newFileName);
                            break;
                        case "xls":
                            // If the library fails here, the conversion goes through Excel Interop
                            // instead.
                            GemboxExcel.LoadAndSaveSpreadsheetWithFallback(filename, newFileName);
                            break;
                        case "xlsb":
                            GemboxExcel.LoadAndSaveSpreadsheetWithFallback(filename, newFileName);
                            break;
                    }
                else
                    switch (extension)
                    {
                        case "xlsx":
                            GemboxExcel = GemBox.Spreadsheet.ExcelFile.Load(filename,
                                new XlsxLoadOptions { PreserveUnsupportedFeatures = true });
                            break;
                        case "xls":
                            GemboxExcel = GemBox.Spreadsheet.ExcelFile.Load(filename, LoadOptions.XlsDefault);
                            break;
                        case "xlsb":
                            GemboxExcel = GemBox.Spreadsheet.ExcelFile.Load(filename, LoadOptions.XlsxDefault);
                            break;
                    }

                // This is reached only when the load or save returned normally; any exception
                // skips the delete.
                if (deleteOriginalFile) File.Delete(filename);
            }
            catch (Exception ex)
            {
                Logger.LogException(LogLevel.Error, "Could not convert xls to xlsx: " + filename, ex);
                throw;
            }
        }
    }
}
