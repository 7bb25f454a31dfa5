// Stand-in for Microsoft.Office.Interop.Excel: Microsoft Excel is not available here; the enum
// values the callers pass.

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The file format a workbook is saved in.</summary>
    public enum XlFileFormat
    {
        xlExcel8,
        xlOpenXMLWorkbook
    }

    /// <summary>The access mode of a saved workbook.</summary>
    public enum XlSaveAsAccessMode
    {
        xlNoChange
    }

    /// <summary>How a save resolves conflicts with other sessions.</summary>
    public enum XlSaveConflictResolution
    {
        xlLocalSessionChanges
    }
}
