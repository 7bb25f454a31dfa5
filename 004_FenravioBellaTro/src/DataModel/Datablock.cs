/*
 * Describes a rectangular area of a worksheet by inclusive column and row bounds, together with
 * the cells it holds and the file and sheet it came from. Size, containment and the text form are
 * computed only from the bounds. Cell lookups scan Cells, which may hold null entries that the
 * filtering queries skip. Formula and non-formula cells are split by CellType, so the two filters
 * plus the nulls account for every entry.
 */
using Fenravio.Util;
using System.Collections.Generic;
using System.Linq;

namespace Fenravio.BellaTro.DataModel
{
    public class DataBlock
    {
        public string Name;
        /// <summary>
        /// All bounds are inclusive: a block spanning columns 2 to 4 is three columns wide.
        /// </summary>
        public int MinColumn;
        public int MinRow;
        public int MaxColumn;
        public int MaxRow;
        /// <summary>
        /// May contain null entries; the filters below drop them, but GetFirstCellInDataBlock
        /// returns whatever entry comes first.
        /// </summary>
        public List<Cell> Cells;
        public string SheetName;
        public string FileName;

        public Location UpperLeft()
        {
            return new Location(MinColumn, MinRow, false, false);
        }

        public string Location()
        {
            return AuxConverter.ConvertToStr(MinColumn, MinRow);
        }

        public override string ToString()
        {
            var upperLeft = (new Location(MinColumn, MinRow, false, false)).ToString();
            var lowerRight = (new Location(MaxColumn, MaxRow, false, false)).ToString();
            // Produces the form [FileName]SheetName!upperLeft:lowerRight, with both corners
            // rendered by Location.ToString.
            return GetFileId() + "!" + upperLeft + ":" + lowerRight;
        }
        public string GetFileId()
        {
            return "[" + FileName + "]" + SheetName;
        }

        public bool Contains(int i, int j)
        {
            // All four bounds are inclusive; i is compared with the columns and j with the rows.
            return i <= MaxColumn && j <= MaxRow && i >= MinColumn && j >= MinRow;
        }

        public int GetNumberOfCells()
        {
            var size = GetSize();
            return size[0] * size[1];
        }

        public int GetNumberOfDataCells()
        {
            return GetAllDataCells().Count;
        }

        public int[] GetSize()
        {
            return new[] { MaxColumn - MinColumn + 1, MaxRow - MinRow + 1 };
        }

        public int GetWidth()
        {
            return MaxColumn - MinColumn + 1;
        }

        public int GetHeight()
        {
            return MaxRow - MinRow + 1;
        }

        /// <summary>
        /// Non-transposed, this is the span from the starting cell to the lower-right corner;
        /// transposed, the column offset is applied to rows and the row offset to columns. Example:
        /// block columns 1–5, rows 1–10, start at (3,4): offsets 2 and 3 give [3,7] normally and
        /// [2,8] transposed.
        /// </summary>
        public int[] GetSizeStartingFrom(Cell startingCell, bool transposed)
        {
            int addColumnAmount = startingCell.Location.Column - MinColumn;
            int addRowAmount = startingCell.Location.Row - MinRow;
            if (!transposed)
                return new[] { MaxColumn - (addColumnAmount + MinColumn) + 1, MaxRow - (addRowAmount + MinRow) + 1 };
            return new[] { MaxColumn - (addRowAmount + MinColumn) + 1, MaxRow - (addColumnAmount + MinRow) + 1 };
        }

        /// <summary>
        /// Gets all cells with a value in them, regardless of whether they contain a formula or not.
        /// </summary>
        /// <returns></returns>
        public List<Cell> GetAllNonNullCells()
        {
            var res = new List<Cell>();
            foreach(var cell in Cells)
            {
                if (cell != null)
                {
                    res.Add(cell);
                }
            }
            return res;
        }

        /// <summary>
        /// Gets all cells that do NOT contain a Formula
        /// </summary>
        /// <returns></returns>
        public List<Cell> GetAllDataCells()
        {
            var res = new List<Cell>();
            foreach(var cell in this.Cells)
            {
                if(cell != null && cell.CellType != CellType.Formula)
                {
                    res.Add(cell);
                }
            }
            return res;
        }

        public List<Cell> GetAllFormulaCells()
        {
            var res = new List<Cell>();
            foreach (var cell in this.Cells)
            {
                if (cell != null && cell.CellType == CellType.Formula)
                {
                    res.Add(cell);
                }
            }
            return res;
        }
        public Cell GetCell(int column, int row)
        {

            // Only negative or beyond-maximum coordinates are rejected early; a coordinate below
            // MinColumn or MinRow falls through to the scan, which returns null when no cell sits
            // there.
            if (column < 0 || row < 0 || column > this.MaxColumn || row > this.MaxRow) return null;
            return this.Cells.FirstOrDefault(cell => cell != null && cell.Location.Column == column && cell.Location.Row == row);
        }

        public Cell GetFirstCellInDataBlock()
        {
            // Throws when Cells is empty, and returns null if the first entry is null.
            return this.Cells.First();
        }


        internal string GetName()
        {
            List<Cell> cells = Cells.Where(x => x != null).ToList();
            // The name is the content of the cell at the block's upper-left corner; when no cell
            // is there, a fixed placeholder string is returned.
            Cell nameCell = cells.FirstOrDefault(x => x.Location.Row == MinRow && x.Location.Column == MinColumn);
            if (nameCell != null)
            {
                return nameCell.Content;
            }
            return "No name found";
        }
    }
}
