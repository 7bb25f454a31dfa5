namespace BellaTro.Domain.Workbook
{
    /// <summary>
    /// The spreadsheet application version that saved the workbook.
    /// </summary>
    public enum SpreadsheetApplicationType
    {
        Undefined,
        Excel2007,
        Excel2010,
        Excel2013,
        Excel2016
    }
}
