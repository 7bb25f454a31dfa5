namespace BellaTro.Domain.Workbook
{
    /// <summary>
    /// When the workbook recalculates its formulas.
    /// </summary>
    public enum WorkbookCalculationMode
    {
        Undefined,
        Automatic,
        Manual,
        AutomaticExceptDataTables
    }
}
