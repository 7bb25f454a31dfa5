using Fenravio.Util;

namespace Fenravio.Parsing
{
    /// <summary>
    /// A reference found in a formula: a cell, a range, whole rows or columns, or a defined name.
    /// </summary>
    public class ParserReference
    {
        /// <summary>What the reference points at.</summary>
        public ReferenceType ReferenceType { get; set; }

        /// <summary>The sheet named in the formula (the first one of a 3-D reference); null when none is named.</summary>
        public string Worksheet { get; set; }

        /// <summary>The last sheet of a 3-D reference such as Sheet1:Sheet3!A1; otherwise null.</summary>
        public string LastWorksheet { get; set; }

        /// <summary>The external workbook as written between the brackets; otherwise null.</summary>
        public string FileName { get; set; }

        /// <summary>The address as written, without the sheet and without "$", such as A1:B5; null for a name.</summary>
        public string LocationString { get; set; }

        /// <summary>The defined name; null for an address.</summary>
        public string Name { get; set; }

        /// <summary>The upper left corner; null for a name.</summary>
        public Location MinLocation { get; set; }

        /// <summary>The lower right corner; null for a name.</summary>
        public Location MaxLocation { get; set; }

        /// <summary>
        /// The address built from the locations, with "$" where they are fixed and without the
        /// sheet: "$A$1", "A1:B5", "A:C", "3:5"; the name when there are no locations.
        /// </summary>
        public override string ToString()
        {
            if (MinLocation == null || MaxLocation == null)
            {
                return Name ?? LocationString ?? string.Empty;
            }

            switch (ReferenceType)
            {
                case ReferenceType.Column:
                    return ColumnText(MinLocation) + ":" + ColumnText(MaxLocation);
                case ReferenceType.Row:
                    return RowText(MinLocation) + ":" + RowText(MaxLocation);
                case ReferenceType.Cell:
                    return MinLocation.Address();
                case ReferenceType.CellRange:
                    return MinLocation.Address() + ":" + MaxLocation.Address();
                default:
                    return MinLocation.Equals(MaxLocation) ? MinLocation.Address() : MinLocation.Address() + ":" + MaxLocation.Address();
            }
        }

        private static string ColumnText(Location location)
        {
            return (location.ColumnFixed ? "$" : "") + AuxConverter.ConvertColumnToStr(location.Column);
        }

        private static string RowText(Location location)
        {
            return (location.RowFixed ? "$" : "") + location.Row1;
        }
    }
}
