// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Tells <see cref="ExcelFile.Save(string, SaveOptions)"/> which file format to write.
    /// </summary>
    public class SaveOptions
    {
        private SaveOptions(bool isXls)
        {
            IsXls = isXls;
        }

        /// <summary>
        /// Writes the binary .xls format.
        /// </summary>
        public static SaveOptions XlsDefault => new SaveOptions(true);

        /// <summary>
        /// Writes the Open XML .xlsx format.
        /// </summary>
        public static SaveOptions XlsxDefault => new SaveOptions(false);

        internal bool IsXls { get; }
    }
}
