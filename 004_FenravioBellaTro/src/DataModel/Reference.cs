/*
 * Resolves a parsed cell or range reference against the workbook model and tracks its dependency
 * links. ExpandRange finds the target worksheets through getReferencedWorksheets, which may add
 * placeholder sheets for external files, then turns the min/max locations into cells, caching
 * range results per worksheet. Transfer builds a shifted copy for a formula moved to another cell,
 * and CountLinks records dependents and cross-sheet connections. IsSorted, IsEmpty and
 * GetReferencedWorksheets all read ReferencedCells, so that list must be filled first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fenravio.Parsing;
using Fenravio.Util;
using System.Text.RegularExpressions;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// A reference to a cell or range
    /// </summary>
    public partial class Reference : ParserReference
    {
        /// <summary>
        /// Matches whole-column locations such as "A" or "a:C"; a '$' or a sheet prefix prevents a
        /// match.
        /// </summary>
        private static Regex containsOnlyColumns = new Regex("^[a-z]+(:[a-z]+)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches whole-row locations such as "5" or "5:12".
        /// </summary>
        private static Regex containsOnlyRows = new Regex(@"^\d+(:\d+)?$", RegexOptions.Compiled);

        public Cell Cell { get; set; }

        // Determines whether the reference is an entire row or column or rows or columns.
        
        private bool isAnEntireRowOrColumn;
        public Boolean IsAnEntireRowOrColumn { 
            get { return isAnEntireRowOrColumn; } 
            private set { isAnEntireRowOrColumn = value; } 
        }
        public List<Cell> ReferencedCells;

        /// <summary>
        /// Determines whether a reference constitutes either a column or row range.
        /// </summary>
        /// <returns></returns>
        public Boolean CheckIfIsAnEntireRowOrColumn()
        {
            // Regex.IsMatch throws on null, so a missing location string is treated as not an
            // entire row or column.
            if (LocationString == null)
                return false;

            return containsOnlyColumns.IsMatch(LocationString) || containsOnlyRows.IsMatch(LocationString);
        }

        /// <summary>
        /// Expands range string into cells of all referenced worksheets
        /// </summary>
        public List<Cell> ExpandRange()
        {
            // Worksheets are resolved before the location check, so an unknown sheet name still
            // throws and an external sheet is still added when the result is empty.
            List<Worksheet> referencedWorksheets = getReferencedWorksheets();
            List<Cell> referenceExpansionCells = new List<Cell>();
            if (MinLocation == null || MaxLocation == null)
                return referenceExpansionCells;
           
            // For a sheet range such as Sheet1:Sheet3, the cells of each sheet are appended in
            // worksheet order.
            foreach (var referencedWorksheet in referencedWorksheets)
                referenceExpansionCells.AddRange(ExpandRangeInWorksheet(referencedWorksheet));
            return referenceExpansionCells;
        }

        private List<Cell> ExpandRangeInWorksheet(Worksheet worksheet)
        {
            List<Cell> cellsInRange = new List<Cell>();
            // Ranges, unlike single cells and named ranges, are cached in the worksheet's
            // RangesLookup under the min/max pair; on a miss TryGetValue sets cellsInRange to
            // null, which is what the null check tests.
            if(this.ReferenceType != ReferenceType.Cell && this.ReferenceType != ReferenceType.NamedRange) 
            {
                worksheet.RangesLookup.TryGetValue(new Tuple<Location, Location>(MinLocation, MaxLocation), out cellsInRange);
                if (cellsInRange != null)
                    return cellsInRange;
            }

            // Ranges spanning more than 50 rows are expanded only at their ends: for rows 1 to
            // 100, mid1 = 25 and mid2 = 76, so rows 1–25 and 76–100 are taken across all columns.
            if(MaxLocation.Row - MinLocation.Row > 50)
            {
                int mid1 = MinLocation.Row + 25 - 1;
                int mid2 = MaxLocation.Row - 25 + 1;

                cellsInRange = AddCellsInRange(worksheet, MinLocation, new Location(MaxLocation.Column, mid1));
                cellsInRange.AddRange(AddCellsInRange(worksheet, new Location(MinLocation.Column, mid2), MaxLocation));
            } else {
                cellsInRange = AddCellsInRange(worksheet, MinLocation, MaxLocation);
            }

            if (this.ReferenceType != ReferenceType.Cell && this.ReferenceType != ReferenceType.NamedRange){
                worksheet.RangesLookup.Add(new Tuple<Location, Location>(MinLocation, MaxLocation), cellsInRange);
            }
            return cellsInRange;
        }

        /// <summary>
        /// Goes column by column and top to bottom within each, so B1:C2 yields B1, B2, C1, C2;
        /// every position gets an entry from GetOrCreateEmptyCell.
        /// </summary>
        private List<Cell> AddCellsInRange(Worksheet worksheet, Location from, Location to)
        {
            List<Cell> cellsInRange = new List<Cell>();
            for (int c = from.Column; c <= to.Column; c++)
                for (int r = from.Row; r <= to.Row; r++)
                    cellsInRange.Add(worksheet.GetOrCreateEmptyCell(new Location(c, r)));
            return cellsInRange;
        }

        /// <summary>
        /// Transfers the reference to a new cell, while maintaining correct absolute, relative, and mixed references.
        /// </summary>
        /// <param name="columnOffset">Number of columns to move the reference</param>
        /// <param name="rowOffset">Number of rows to move the reference</param>
        /// <returns></returns>
        public Reference Transfer(int columnOffset, int rowOffset)
        {
            //Do not transfer named references
            if (this.ReferenceType == ReferenceType.NamedRange)
                return this;

            //Cancel the offset if the reference is partially absolute
            if (this.ReferenceType == ReferenceType.Row)
                rowOffset = 0;
            else if (this.ReferenceType == ReferenceType.Column)
                columnOffset = 0;

            //Transfer
            Location transferedMin = this.MinLocation != null ? this.MinLocation.GetRelativeLocation(columnOffset, rowOffset): null;
            // Both corners shift by the same offsets after the cancellation above; a missing
            // corner stays null.
            Location transferedMax = this.MaxLocation != null ? this.MaxLocation.GetRelativeLocation(columnOffset, rowOffset) : null;

            // The sheet name is taken from the first referenced cell, so ReferencedCells must hold
            // at least one cell or First throws.
            Reference transferedReference = new Reference(this.Cell, this.ReferenceType, this.ReferencedCells.First().Worksheet.Name, this.LastWorksheet, null, "", this.Name, transferedMin, transferedMax);

            // The location string is rebuilt from the new reference's string form so the
            // whole-row/column check below sees the shifted location.
            transferedReference.LocationString = transferedReference.ToString();
            transferedReference.IsAnEntireRowOrColumn = transferedReference.CheckIfIsAnEntireRowOrColumn();
            // The copy registers its own dependents and sheet connections, as any newly found
            // reference must.
            transferedReference.CountLinks();

            return transferedReference;
        }

        private List<Worksheet> getReferencedWorksheets()
        {
            IList<Worksheet> allWorksheets = this.Cell.Worksheet.Spreadsheet.Worksheets;
            List<Worksheet> referencedWorksheets = new List<Worksheet>();
            // With neither file nor sheet named, the reference points into the owning cell's
            // worksheet.
            if (string.IsNullOrEmpty(FileName) && string.IsNullOrEmpty(Worksheet))
            {
                referencedWorksheets.Add(this.Cell.Worksheet);
                return referencedWorksheets;
            }
            if (string.IsNullOrEmpty(FileName))
            {
                //current file reference
                Worksheet first = allWorksheets.FirstOrDefault(x => x.Name == Worksheet);
                Worksheet stop = null;
                if (!String.IsNullOrEmpty(LastWorksheet))
                    stop = allWorksheets.FirstOrDefault(x => x.Name == LastWorksheet);
                if (first == null)
                {
                    throw new AnalyzerException("Worksheet " + Worksheet + " not found");
                } else if (stop == null) {
                    referencedWorksheets.Add(first);
                    return referencedWorksheets;
                } else {
                    // A sheet range runs from first to stop inclusive: with sheets A, B, C, D and
                    // B:C, Take(3) gives A, B, C and Skip(1) leaves B, C; if stop comes before
                    // first the list is empty.
                    return allWorksheets.Take(allWorksheets.IndexOf(stop) + 1).Skip(allWorksheets.IndexOf(first)).ToList();
                }
            }
            else
            {
                String filenameString = FileName;
                Dictionary<int, string> externalFilesLookup = Cell.Worksheet.Spreadsheet.ExternalFilesLookup;
                int number;
                // A numeric file name is an index into ExternalFilesLookup; with no lookup or no
                // entry, the number itself stays as the file name.
                if (Int32.TryParse(FileName, out number))
                {
                    //Fix for external references in Gembox Spreadsheet
                    string linkTarget;
                    if (externalFilesLookup != null && externalFilesLookup.TryGetValue(number, out linkTarget))
                    {
                        filenameString = AuxFiles.GetPartAfterSlash(linkTarget);
                        filenameString = filenameString.Replace("%20", " "); //Only replace '%20' with ' ' if we really get a number, otherwise we might break filepaths
                    }
                }
                // External sheets are named by file and sheet together, e.g. "[Book2.xlsx]Sheet1".
                String FullWorksheetFormat = "[{0}]{1}";
                Worksheet first = allWorksheets.FirstOrDefault(x => x.Name == String.Format(FullWorksheetFormat, filenameString, Worksheet));
                // An unseen external sheet is created once, appended to the workbook's sheets and
                // marked external, so later references find and reuse it.
                if (first == null)
                {
                    first = new Worksheet(Cell.Worksheet.Spreadsheet, String.Format(FullWorksheetFormat, filenameString, Worksheet));
                    allWorksheets.Add(first);
                    first.LowerRightCellLocation = new Location(26, 100, false, false);
                    // The maximum is taken after the new sheet is added, so it also covers that
                    // sheet's initial Rank.
                    int maxRank = allWorksheets.Max(x => x.Rank);
                    first.Rank = maxRank + 1;
                    first.IsExternal = true;
                }
                referencedWorksheets.Add(first);
                return referencedWorksheets;
            }
        }


        /// <summary>
        /// Counts the amount of dependents in the worksheet, while updating the worksheet connections
        /// This should be run whenever a new Reference was found, as well ass when adding a column/row
        /// </summary>
        public void CountLinks()
        {
            // Every call adds one to each referenced cell's NDependents, so calling it twice for
            // the same reference counts it twice.
            foreach (Cell cell in ReferencedCells)
            {
                cell.NDependents++;

                Worksheet containingWorksheet = cell.Worksheet;
                // Cells on the owning sheet only raise the count; connections are kept for other
                // sheets alone.
                if (containingWorksheet == Cell.Worksheet)
                    continue;

                // The owning worksheet keeps one Formula connection per target sheet, found or
                // created here, and AddCells records this formula cell with the referenced cell.
                SheetConnection connection = this.Cell.Worksheet.WorksheetConnections.FirstOrDefault(x => x.ConnectedSheet == containingWorksheet && x.Type == ConnectionType.Formula);
                if(connection == null){
                    connection = new SheetConnection()
                    {
                        ConnectedSheet = containingWorksheet,
                        Thickness = 0,
                        Type = ConnectionType.Formula,
                        Name = containingWorksheet.Name + "->" + Cell.Worksheet.Name
                    };
                    Cell.Worksheet.WorksheetConnections.Add(connection);
                }
                connection.AddCells(Cell, cell);
            }
        }

        /// <summary>
        /// Checks that the non-empty cells in the first column (vertically) or first row are
        /// ascending, comparing numbers by value, parseable dates as dates and all else as text; 2,
        /// 10, 30 is sorted as numbers but not as text. The row order is compared with the sorted
        /// order; within one row OrderBy is stable, so the list order is compared. No non-empty
        /// cells yields true.
        /// </summary>
        public bool IsSorted(bool vertically)
        {
            IEnumerable<Cell> cells = ReferencedCells.Where(c => !string.IsNullOrEmpty(c.Content) && (
                (vertically && c.Location.Column == MinLocation.Column) || (!vertically && c.Location.Row == MinLocation.Row)));

            IOrderedEnumerable<Cell> sortedCells;
            if (cells.All(x => x.DataType != null && x.DataType.DataType == GenericDataType.Number))
                sortedCells = cells.OrderBy(c => Double.Parse(c.Content));
            else if (cells.All(x => IsParseableDate(x)))
            {
                sortedCells = cells.OrderBy(c => DateTime.Parse(c.Content));
            }
            else
            {
                sortedCells = cells.OrderBy(c => c.Content);
            }
            DateTime date;
            // Local helper for the date check above; the parsed value is discarded.
            bool IsParseableDate(Cell x) => DateTime.TryParse(x.Content,out date);
            return cells.OrderBy(c => c.Location.Row).SequenceEqual(sortedCells);
        }


        /// <summary>
        /// Checks if all the referenced cells in this reference are empty cells.
        /// </summary>
        public Boolean IsEmpty
        {
            get
            {
                // All returns true on an empty list, so a reference with no cells counts as empty.
                return ReferencedCells.All<Cell>(cell => cell.IsEmpty);
            }
        }

        public List<Worksheet> GetReferencedWorksheets()
        {
            // Derives the sheets from the already expanded cells rather than from the parsed
            // names, listing each once.
            return ReferencedCells.Select(c => c.Worksheet).Distinct().ToList();
        }
    }
}
