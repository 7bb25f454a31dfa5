/*
 * Adds data from an optional Spire.XLS workbook: the application version and calculation mode for
 * the workbook, and one pivot table entry per Spire pivot table on each worksheet matched by name.
 * Without a Spire workbook both methods return at once, and exceptions are logged rather than
 * thrown.
 */
using Fenravio.BellaTro.SmellAnalyzer.Utils;
using System;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using NLog;
using Spire.Xls.Core.Spreadsheet.PivotTables;

namespace Fenravio.BellaTro.SmellAnalyzer.Preprocessors
{
    public class SpireXlsPreprocessor : IPreprocessor
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public void ProcessWorkbook(Spreadsheet spreadsheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null)
        {
            if (container.SpireXlsWorkbook == null)
                return;

            try
            {
                // Writes into the existing spreadsheet.Metadata, which
                // GemboxPreprocessor.ProcessWorkbook creates, so this relies on that having run.
                spreadsheet.Metadata.SpreadsheetAppVersion = SpireXlsUtils.GetSpreadsheetVersion(container.SpireXlsWorkbook.Version);
                spreadsheet.Property.CalculationMode = SpireXlsUtils.GetCalculationMode(container.SpireXlsWorkbook.CalculationMode);
            }
            catch (Exception e)
            {
                Log.Error("Gembox workbook preprocessing failed for [Workbook: {0}] with [Exception: {1}]",
                    spreadsheet.Filename, e);
            }
        }

        public void ProcessWorksheet(Worksheet worksheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null)
        {
            if (container.SpireXlsWorkbook == null)
                return;

            try
            {
                var spireXlsWorksheet = container.SpireXlsWorkbook.Worksheets.FirstOrDefault(x => x.Name == worksheet.Name);

                // A sheet absent from the Spire workbook is skipped without logging.
                if (spireXlsWorksheet == null)
                {
                    return;
                }

                // Only IsRefreshOnLoad is copied, leaving the other PivotTable fields unset;
                // entries are appended, so a second call adds them again.
                foreach (XlsPivotTable spirePivotTable in (PivotTableCollection)spireXlsWorksheet.PivotTables)
                {
                    worksheet.PivotTables.Add(new PivotTable
                    {
                        IsRefreshOnLoad = spirePivotTable.Cache.IsRefreshOnLoad
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error("SpireXls worksheet preprocessing failed for [Worksheet: {0}] with [Exception: {1}]", worksheet.Name, e);
            }
        }
    }
}
