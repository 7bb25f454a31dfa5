/*
 * Finds the table reference used by a cell's approximate-match lookup formula and reports whether
 * it is sorted along the lookup direction.
 */
using System;
using System.Linq;
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DTO;

namespace Fenravio.BellaTro.SmellAnalyzer.Processors
{
    public class CellLookupProcessor : ICellLookupProcessor
    {
        public ReferenceDetail GetLookupReference(Cell cell)
        {
            var analyzer = new FormulaAnalyzer(cell.Formula, new ExcelFormulaParser());
            var ranges = analyzer.GetLookupApproximateSearchRanges();

            foreach (var range in ranges)
            {
                var parsedRange = range.Item2;
                if (parsedRange == null)
                    continue;

                Reference r;
                if (parsedRange.ReferenceType == ReferenceType.NamedRange)
                {
                    cell.Worksheet.Spreadsheet.NamedRangesLookup.TryGetValue(parsedRange.Name, out r);
                }
                else
                {
                    r = cell.ReferencedCellsOrRanges.FirstOrDefault(x => x.LocationString == parsedRange.LocationString);
                }

                // The first parsed range that cannot be resolved ends the search with null; later
                // ranges are not tried.
                if (r == null)
                    return null;
                // VLOOKUP, and LOOKUP over a range at least as tall as wide, search the first
                // column: A1:B10 spans 9 rows against 1 column, so it is row-based; HLOOKUP
                // searches the first row.
                var isRowBasedLookup = range.Item1.StartsWith("VLOOKUP") || (range.Item1.StartsWith("LOOKUP") && !(r.MaxLocation.Row - r.MinLocation.Row < r.MaxLocation.Column - r.MinLocation.Column));
                return new ReferenceDetail
                {
                    LookupReference = r,
                    IsSorted = r.IsSorted(isRowBasedLookup),
                    Function = range.Item1
                };
            }

            return null;
        }
    }
}
