namespace Fenravio.Parsing
{
    /// <summary>
    /// What a reference points at.
    /// </summary>
    public enum ReferenceType
    {
        /// <summary>A single cell, such as A1.</summary>
        Cell,

        /// <summary>A rectangular range, such as A1:B5.</summary>
        CellRange,

        /// <summary>Whole rows, such as 3:5.</summary>
        Row,

        /// <summary>Whole columns, such as A:C.</summary>
        Column,

        /// <summary>A defined name used in a formula.</summary>
        NamedRangeRef,

        /// <summary>A defined name used as a lookup range.</summary>
        NamedRange,

        /// <summary>A name definition of the workbook.</summary>
        Named
    }
}
