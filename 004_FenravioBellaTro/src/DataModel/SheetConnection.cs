/*
 * Records a link between two worksheets as a list of origin/destination cell pairs, and AddCells
 * keeps Thickness in step with the pairs it adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenravio.BellaTro.DataModel
{
    [Serializable]
    public class SheetConnection
    {
        public long? FromWorksheetId { get; set; }
        public long? ToWorksheetId { get; set; }
        public ConnectionType Type { get; set; }
        public int Thickness { get; set; }
        public Worksheet ConnectedSheet { get; set; }
        public string Name { get; set; }
        public IList<KeyValuePair<Cell, Cell>> Cells { get; set; }

        public SheetConnection()
        {
            Cells = new List<KeyValuePair<Cell, Cell>>();
        }

        public void AddCells(Cell origin, Cell destination)
        {
            // Thickness only counts pairs added through this method, so adding to Cells directly
            // leaves it behind.
            Thickness++;
            Cells.Add(new KeyValuePair<Cell, Cell>(origin, destination));
        }

        public List<string> GetCellPairs()
        {
            // Each pair becomes one string, the origin location, a '|', then the destination
            // location.
            return Cells.Select(c => c.Key.GetLocationString() + '|' + c.Value.GetLocationString()).ToList();
        }
    }
}
