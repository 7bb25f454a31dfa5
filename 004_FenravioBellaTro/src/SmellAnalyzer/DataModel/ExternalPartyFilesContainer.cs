/*
 * Holds one workbook's filename together with its loaded GemBox.Spreadsheet ExcelFile and
 * Spire.Xls Workbook, so they travel as one argument, as in Column's preprocessor Accept. All
 * three start null until assigned.
 */
using GemBox.Spreadsheet;
using Spire.Xls;

namespace Fenravio.BellaTro.SmellAnalyzer.DataModel
{
    public class ExternalPartyFilesContainer
    {
        private string _processedWorkbookFilename = null;
        private ExcelFile _gemboxWorkbook = null;
        private Workbook _spireXlsWorkbook = null;

        public string ProcessedWorkbookFilename
        {
            get { return _processedWorkbookFilename; }
            set { _processedWorkbookFilename = value; }
        }

        public ExcelFile GemboxWorkbook
        {
            get { return _gemboxWorkbook; }
            set { _gemboxWorkbook = value; }
        }

        public Workbook SpireXlsWorkbook
        {
            get { return _spireXlsWorkbook; }
            set { _spireXlsWorkbook = value; }
        }
    }

}
