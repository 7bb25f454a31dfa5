// Stand-in for Microsoft.Office.Interop.Excel: Microsoft Excel is not available here; these
// interfaces only give the callers' members a type.

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The workbooks open in Excel.</summary>
    public interface Workbooks
    {
        /// <summary>Opens a workbook file.</summary>
        Workbook Open(string filename);
    }

    /// <summary>A workbook open in Excel.</summary>
    public interface Workbook
    {
        /// <summary>Saves the workbook under a new name and format.</summary>
        void SaveAs(object filename, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode,
            object conflictResolution, object addToMru, object textCodepage, object textVisualLayout, object local);

        /// <summary>Closes the workbook.</summary>
        void Close();
    }
}
