/*
 * Names what a smell was found on, from a single cell or formula to a worksheet's connections.
 */
namespace BellaTro.Domain.Observation
{
    /// <summary>
    /// What a smell was found on.
    /// </summary>
    public enum RiskSourceType
    {
        /// <summary>
        /// Cell is 0, the value of any unset field of this type.
        /// </summary>
        Cell,
        CellFormula,
        CellValue,
        ColumnInterrupted,
        Direct,
        DuplicatedCalculation,
        ExcelErrorValue,
        Formula,
        HiddenRow,
        HiddenWorksheet,
        Indirect,
        Individual,
        InterruptedFormulaRange,
        MergedCell,
        MergedCellReference,
        PreviewableData,
        RowInterrupted,
        SiblingClass,
        SpreadsheetCell,
        SpreadsheetFormula,
        WorksheetConnections
    }
}
