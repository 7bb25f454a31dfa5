namespace BellaTro.Domain.Workbook
{
    /// <summary>
    /// Settings stored in the workbook.
    /// </summary>
    public class WorkbookProperties
    {
        public WorkbookCalculationMode CalculationMode { get; set; }
    }
}
