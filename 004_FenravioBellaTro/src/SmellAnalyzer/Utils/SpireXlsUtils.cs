/*
 * Translates Spire.Xls enumeration values into the workbook domain's own enums, one static switch
 * per enum, so callers can describe a loaded workbook without depending on Spire types.
 */
#region

using BellaTro.Domain.Workbook;
using Spire.Xls;

#endregion

namespace Fenravio.BellaTro.SmellAnalyzer.Utils
{
    public class SpireXlsUtils
    {
        /// <summary>
        /// Returns the spreadsheet application type that corresponds to the Spire.Xls Excel version
        /// </summary>
        /// <param name="version"> Spreadsheet Version</param>
        /// <returns></returns>
        public static SpreadsheetApplicationType GetSpreadsheetVersion(ExcelVersion version)
        {
            // Only the four listed versions have a counterpart; any other Spire version, older or
            // newer, yields Undefined rather than throwing.
            switch (version)
            {
                case ExcelVersion.Version2016:
                    return SpreadsheetApplicationType.Excel2016;
                case ExcelVersion.Version2013:
                    return SpreadsheetApplicationType.Excel2013;
                case ExcelVersion.Version2010:
                    return SpreadsheetApplicationType.Excel2010;
                case ExcelVersion.Version2007:
                    return SpreadsheetApplicationType.Excel2007;
                default:
                    return SpreadsheetApplicationType.Undefined;
            }
        }

        /// <summary>
        /// Maps the workbook's recalculation setting; the no-data-tables automatic mode is the one
        /// case whose name differs between the two enums, and any unlisted value becomes Undefined.
        /// </summary>
        public static WorkbookCalculationMode GetCalculationMode(ExcelCalculationMode mode)
        {
            switch (mode)
            {
                case ExcelCalculationMode.Automatic:
                    return WorkbookCalculationMode.Automatic;
                case ExcelCalculationMode.Manual:
                    return WorkbookCalculationMode.Manual;
                case ExcelCalculationMode.AutomaticNoDataTables:
                    return WorkbookCalculationMode.AutomaticExceptDataTables;
                default:
                    return WorkbookCalculationMode.Undefined;
            }
        }
    }
}
