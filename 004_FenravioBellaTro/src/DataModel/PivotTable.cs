/*
 * Plain holder for one pivot table's name, locations, id, refresh-on-load flag and owning
 * worksheet id.
 */
using System;

namespace Fenravio.BellaTro.DataModel
{
    public class PivotTable
    {
        public String Name;
        public String SourceLocation;
        public String PlacedLocation;
        public String Id;
        public bool IsRefreshOnLoad { get; set; }
        public long WorksheetId { get; set; }
    }
}
