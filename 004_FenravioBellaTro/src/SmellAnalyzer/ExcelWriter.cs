/*
 * Saves a GemBox workbook beside its source file under a name with an added suffix and returns the
 * new path, choosing the save format from the source extension.
 */
using GemBox.Spreadsheet;
using NLog;
using System.IO;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class ExcelWriter
    {
        private const string OutputSuffix = "-output";

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public string WriteExcel(ExcelFile exFile, string fileName)
        {
            string outputFilename = GetOutputFileName(fileName);

            var extension = Path.GetExtension(fileName);
            // Only a .xls extension, in any letter case, selects the xls format; every other
            // extension, such as .xlsm, is saved in xlsx format but keeps its original extension.
            if (extension.ToLower() == ".xls")
            {
                Log.Trace("Writing {0} as xls to {1}", fileName, outputFilename);
                exFile.Save(outputFilename, SaveOptions.XlsDefault);
            }
            else
            {
                Log.Trace("Writing {0} as xlsx to {1}", fileName, outputFilename);
                exFile.Save(outputFilename, SaveOptions.XlsxDefault);
            }
            return outputFilename;
        }

        string GetOutputFileName(string fileName)
        {
            // The suffix goes between the name and the extension, so C:\data\book.xls becomes
            // C:\data\book-output.xls.
            return Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)) + OutputSuffix + Path.GetExtension(fileName);
        }
    }
}
