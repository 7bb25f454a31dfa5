// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The defined names whose range lies on a sheet.
    /// </summary>
    public class NamedRangeCollection : ReadOnlyCollection<NamedRange>
    {
        internal NamedRangeCollection(IList<NamedRange> namedRanges)
            : base(namedRanges)
        {
        }
    }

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
