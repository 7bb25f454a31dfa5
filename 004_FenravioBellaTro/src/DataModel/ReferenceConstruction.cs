using Fenravio.Parsing;
using Fenravio.Util;

namespace Fenravio.BellaTro.DataModel
{
    public partial class Reference
    {
        /// <summary>
        /// A reference made by the given cell; expands it to the cells it covers at once.
        /// </summary>
        public Reference(Cell cell, ReferenceType referenceType, string worksheet, string lastWorksheet, string fileName, string locationString, string name, Location minLocation, Location maxLocation)
        {
            Cell = cell;
            ReferenceType = referenceType;
            Worksheet = worksheet;
            LastWorksheet = lastWorksheet;
            FileName = fileName;
            LocationString = locationString;
            Name = name;
            MinLocation = minLocation;
            MaxLocation = maxLocation;
            ReferencedCells = ExpandRange();
            IsAnEntireRowOrColumn = CheckIfIsAnEntireRowOrColumn();
        }
    }
}
