/*
 * Loads a workbook into both GemBox and Spire.Xls objects and bundles them in an
 * ExternalPartyFilesContainer. LoadSheet first converts non-xlsx input to xlsx, keeping the
 * original name if conversion fails. It then loads that file with GemBox, retries GemBox on the
 * original file when the first load yields null, and loads the original file with Spire.Xls. Both
 * load methods log failures and return null instead of throwing, so either workbook in the
 * container may be null.
 */
using Fenravio.Converter;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using NLog;
using BellaTro.Infrastructure.AppUtils;
using BellaTro.Infrastructure.FileOperation;
using GemBox.Spreadsheet;
using System;
using System.IO;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class ExcelReader
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public string OriginalFileName { get; private set; }

        public XlsConverter Converter { get; set; }

        public ExcelReader()
        {
            this.Converter = new XlsConverter();
        }

        public string ConvertXlsToXlsx(string fileName)
        {
            // Any extension other than the configured xlsx one is sent for conversion, and the
            // converted file's path is returned.
            if (FileManagementUtil.GetFileExtension(fileName) != AppWideConfig.AppGeneralConfig.XLSXExtension)
            {
                try
                {
                    Log.Trace("Converting {0} to xlsx.", fileName);
                    return XlsConverter.ConvertToXlsx(fileName);
                }
                catch (Exception exception)
                {
                    Log.Error("Conversion of {0} to xlsx failed for {1} / {2}", fileName, exception.Message, exception.GetType().FullName);
                    // A conversion failure is not fatal: the caller goes on with the original
                    // file.
                    return fileName;
                }
            }

            return fileName;
        }

        public ExternalPartyFilesContainer LoadSheet(string inputFilename)
        {
            var filesContainer = new ExternalPartyFilesContainer();
            filesContainer.ProcessedWorkbookFilename = ConvertXlsToXlsx(inputFilename);
            filesContainer.GemboxWorkbook = GemBoxLoad(filesContainer.ProcessedWorkbookFilename);

            if (filesContainer.GemboxWorkbook == null)
            {
                filesContainer.GemboxWorkbook = GemBoxLoad(inputFilename);
            }
            // Spire.Xls always reads the unconverted input, even when GemBox used the converted
            // copy.
            filesContainer.SpireXlsWorkbook = SpireXlsLoad(inputFilename);

            return filesContainer;
        }

        public ExcelFile GemBoxLoad(string filename)
        {
            try
            {
                var filetype = FileManagementUtil.GetFileExtension(filename);
                // The switch compares exact strings, so any value other than these three
                // lower-case forms reaches the default branch.
                switch (filetype)
                {
                    case "xlsx":
                        {
                            Log.Trace("Loading {0} as xlsx into gembox.", filename);
                            // Only xlsx loading asks GemBox to keep features it does not support.
                            var loadOptions = new XlsxLoadOptions { PreserveUnsupportedFeatures = true };
                            return ExcelFile.Load(filename, loadOptions);
                        }
                    case "xls":
                        Log.Trace("Loading {0} as xls into gembox.", filename);
                        return ExcelFile.Load(filename);
                    case "xlsm":
                        Log.Trace("Loading {0} as xlsm into gembox.", filename);
                        return ExcelFile.Load(filename);
                    default:
                        Log.Error("Unhandled extension for file {0}.", filename);
                        // This exception is caught just below, so an unsupported extension also
                        // ends with null.
                        throw new FileFormatException("Unsupported file format " + filetype);
                }
            }
            catch (Exception e)
            {
                Log.Error("Opening file with Gembox crashed for [Filename: {0}] with [Exception: {1}].", filename, e);
                return null;
            }
        }

        public Spire.Xls.Workbook SpireXlsLoad(string filename)
        {
            var workbook = new Spire.Xls.Workbook();
            try
            {
                workbook.LoadFromFile(filename, true);
                return workbook;
            }
            catch (Exception e)
            {
                Log.Error("Opening file with SpireXls crashed for [Filename: {0}] with [Exception: {1}].", filename, e);
                return null;
            }
        }
    }
}
