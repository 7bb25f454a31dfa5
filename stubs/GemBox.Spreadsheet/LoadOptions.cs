// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Tells <see cref="ExcelFile.Load(string, LoadOptions)"/> which file format to read.
    /// </summary>
    public class LoadOptions
    {
        internal LoadOptions(bool isXls)
        {
            IsXls = isXls;
        }

        /// <summary>
        /// Reads the binary .xls format.
        /// </summary>
        public static LoadOptions XlsDefault => new LoadOptions(true);

        /// <summary>
        /// Reads the Open XML .xlsx/.xlsm format.
        /// </summary>
        public static LoadOptions XlsxDefault => new XlsxLoadOptions();

        internal bool IsXls { get; }
    }

    /// <summary>
    /// Reads the Open XML .xlsx/.xlsm format.
    /// </summary>
    public class XlsxLoadOptions : LoadOptions
    {
        /// <summary>
        /// Creates options for the Open XML format.
        /// </summary>
        public XlsxLoadOptions()
            : base(false)
        {
        }

        /// <summary>
        /// Accepted for the callers; NPOI keeps the parts it does not model whenever the workbook is saved as xlsx again.
        /// </summary>
        public bool PreserveUnsupportedFeatures { get; set; }
    }
}
