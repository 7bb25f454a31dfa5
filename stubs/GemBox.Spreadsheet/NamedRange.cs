// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// A defined name and the range it refers to.
    /// </summary>
    public class NamedRange
    {
        internal NamedRange(string name, ExcelCellRange range)
        {
            Name = name;
            Range = range;
        }

        /// <summary>
        /// The defined name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The cells it refers to.
        /// </summary>
        public ExcelCellRange Range { get; }
    }
}
