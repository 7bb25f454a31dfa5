// Stand-in for Spire.Xls (commercial): a sheet's pivot tables and their caches.

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Spire.Xls.Core.Spreadsheet.PivotTables
{
    /// <summary>The pivot tables of one worksheet.</summary>
    public class PivotTableCollection : ReadOnlyCollection<XlsPivotTable>
    {
        internal PivotTableCollection(IList<XlsPivotTable> pivotTables) : base(pivotTables)
        {
        }
    }

    /// <summary>A pivot table, with the cache it reads from.</summary>
    public class XlsPivotTable
    {
        internal XlsPivotTable(XlsPivotCache cache)
        {
            Cache = cache;
        }

        /// <summary>The table's pivot cache definition.</summary>
        public XlsPivotCache Cache { get; }
    }

    /// <summary>A pivot cache definition.</summary>
    public class XlsPivotCache
    {
        internal XlsPivotCache(bool isRefreshOnLoad)
        {
            IsRefreshOnLoad = isRefreshOnLoad;
        }

        /// <summary>Whether the cache is refreshed when the workbook is opened (refreshOnLoad).</summary>
        public bool IsRefreshOnLoad { get; }
    }
}
