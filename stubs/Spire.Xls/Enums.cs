// Stand-in for Spire.Xls (commercial): the version and calculation-mode enums its callers use.

namespace Spire.Xls
{
    /// <summary>The Excel version a workbook was written by (97-2003 for a binary .xls).</summary>
    public enum ExcelVersion
    {
        Version97to2003,
        Version2007,
        Version2010,
        Version2013,
        Version2016
    }

    /// <summary>The workbook's calculation mode (calcPr calcMode).</summary>
    public enum ExcelCalculationMode
    {
        Automatic,
        Manual,
        AutomaticNoDataTables
    }
}
