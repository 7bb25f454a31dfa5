/*
 * Splits a set of spreadsheet cells into rectangular ranges by repeatedly taking the largest
 * filled rectangle and removing its cells. Each pass scans the cells in two ways. It groups them
 * by column into vertical runs of consecutive rows, and by row into horizontal runs of consecutive
 * columns. A seed run is then widened across neighbouring columns or rows whose runs are at least
 * as long and cover its span, and the larger of the two best rectangles wins. Once no column and
 * no row holds two cells, the remaining cells are emitted as one-cell ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.Util;

namespace Fenravio.BellaTro.SmellAnalyzer.Utils
{
    public class RangeExtractor
    {
        /// <summary>
        /// Consumes the caller's list: each pass removes the cells the chosen range reports
        /// containing. On return the list is either empty or still holds the cells that were
        /// emitted as single-cell ranges. An empty list yields an empty result.
        /// </summary>
        public static List<CellRange> ExtractRanges(List<Cell> cells)
        {
            var result = new List<CellRange>();
            while (cells.Any())
            {
                var largestRange = ExtractLargestRectangularRange(cells);
                // Null means no row and no column holds two cells, so no multi-cell rectangle
                // remains.
                if (largestRange == null)
                {
                    // single cells
                    result.AddRange(cells.Select(x => new CellRange
                    {
                        TopLeftLocation = x.Location,
                        LowerRightLocation = x.Location
                    }));
                    return result;
                }
                result.Add(largestRange);
                // Removing these cells before the next pass keeps later ranges from being built
                // over the same cells again.
                cells.RemoveAll(x => largestRange.ContainsCell(x.Location));
            }
            return result;
        }

        /// <summary>
        /// Returns whichever of the column-based and row-based candidates covers more cells. When
        /// one scan finds nothing, the other's result is returned, which may itself be null.
        /// </summary>
        private static CellRange ExtractLargestRectangularRange(IList<Cell> cells)
        {
            var rangeByRow = ExtractLargestRangeByRow(cells);
            var rangeByColumn = ExtractLargestRangeByColumn(cells);

            if (rangeByColumn == null)
            {
                return rangeByRow;
            }

            if (rangeByRow == null)
            {
                return rangeByColumn;
            }

            // On equal area the row-based range is kept.
            return rangeByColumn.ComputeArea() > rangeByRow.ComputeArea()
                ? rangeByColumn
                : rangeByRow;
        }

        /// <summary>
        /// Each vertical run fixes a row span, and neighbouring columns whose runs contain that
        /// span extend it sideways. Returns null when no column holds at least two cells, because
        /// GetContiguousColumnRegions returns nothing for a one-cell column.
        /// </summary>
        private static CellRange ExtractLargestRangeByColumn(IEnumerable<Cell> cells)
        {
            var result = new CellRange();
            int currentLargestRangeArea = 0;

            var contiguousRegions = cells
                .GroupBy(x => x.Location.Column)
                .SelectMany(GetContiguousColumnRegions)
                .OrderByDescending(x => x.Count())
                .Where(x => x.Any())
                .ToList();
            if (!contiguousRegions.Any())
            {
                return null;
            }
            // Keeps one run per distinct length, the first met in the longest-first order, and
            // only these runs seed a rectangle. For example, runs of length 3, 3 and 2 give two
            // seeds.
            var groupsWithMaxContinuousRows = contiguousRegions
                .GroupBy(x => x.Count())
                .Select(x => x.First())
                .ToList();

            foreach (var columnGroup in groupsWithMaxContinuousRows)
            {
                var currentMinRowIndex = columnGroup.Min(x => x.Location.Row);
                var currentMaxRowIndex = columnGroup.Max(x => x.Location.Row);
                // Candidates are runs at least as tall that also cover the seed's rows. The seed
                // itself always qualifies, so IndexOf below finds it. Sorting by column key puts
                // adjacent columns next to each other for FindMaximumRectangleByColumn.
                var selectedGroupsWithMaxHeight = contiguousRegions.Where(x => x.Count() >= columnGroup.Count() &&
                                                                               x.Min(c => c.Location.Row) <= currentMinRowIndex &&
                                                                               x.Max(c => c.Location.Row) >= currentMaxRowIndex)
                                                                   .OrderBy(x => x.Key)
                                                                   .ToList();

                var maximumWidthForGroups =
                    FindMaximumRectangleByColumn(selectedGroupsWithMaxHeight.IndexOf(columnGroup),
                        selectedGroupsWithMaxHeight);
                // Item1 and Item2 are list indices, so they are mapped back to column keys before
                // counting columns.
                var numberOfColumnsInLargestRange = selectedGroupsWithMaxHeight[maximumWidthForGroups.Item2].Key -
                                                    selectedGroupsWithMaxHeight[maximumWidthForGroups.Item1].Key + 1;
                // Height times width; for example, rows 2 to 4 across columns 5 to 6 give 3 * 2 =
                // 6.
                int currentRangeArea = (currentMaxRowIndex - currentMinRowIndex + 1) * numberOfColumnsInLargestRange;
                // The strict comparison keeps the first seed that reaches a given area. Every area
                // is at least 1, and the loop runs at least once, so result is always filled.
                if (currentLargestRangeArea < currentRangeArea)
                {
                    currentLargestRangeArea = currentRangeArea;
                    // Location takes the column first and the row second.
                    result.TopLeftLocation = new Location(selectedGroupsWithMaxHeight[maximumWidthForGroups.Item1].Key,
                        currentMinRowIndex, false, false);
                    result.LowerRightLocation = new Location(selectedGroupsWithMaxHeight[maximumWidthForGroups.Item2].Key,
                        currentMaxRowIndex, false, false);
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as ExtractLargestRangeByColumn with rows and columns swapped: each
        /// horizontal run fixes a column span, and adjacent rows whose runs contain it extend it up
        /// or down. For example, row 1 holding columns 1 to 3 and row 2 holding columns 1 to 2 give
        /// seeds of length 3 and 2. The first seed alone gives area 3. The second combines both
        /// rows for 2 * 2 = 4 and becomes the result, spanning columns 1 to 2 and rows 1 to 2.
        /// </summary>
        private static CellRange ExtractLargestRangeByRow(IEnumerable<Cell> cells)
        {
            var result = new CellRange();
            int largestRangeArea = 0;

            var contiguousRegions = cells
                .GroupBy(x => x.Location.Row)
                .SelectMany(GetContiguousRowRegions)
                .OrderByDescending(x => x.Count())
                .Where(x => x.Any())
                .ToList();

            if (!contiguousRegions.Any())
            {
                return null;
            }

            var groupsWithMaxContinuousColumns = contiguousRegions
                .GroupBy(x => x.Count())
                .Select(x => x.First())
                .ToList();

            foreach (var rowGroup in groupsWithMaxContinuousColumns)
            {
                var currentMinColumnIndex = rowGroup.Min(x => x.Location.Column);
                var currentMaxColumnIndex = rowGroup.Max(x => x.Location.Column);
                // Sorting by row key puts vertically adjacent runs next to each other in the list.
                var selectedGroupsWithMaxWidth = contiguousRegions
                    .Where(x => x.Count() >= rowGroup.Count() &&
                                x.Min(c => c.Location.Column) <= currentMinColumnIndex &&
                                x.Max(c => c.Location.Column) >= currentMaxColumnIndex)
                                .OrderBy(x => x.Key)
                                .ToList();
                var maximumHeightForGroups = FindMaximumRectangleByRow(selectedGroupsWithMaxWidth.IndexOf(rowGroup),
                                                                   selectedGroupsWithMaxWidth);
                var rowIndexDifferenceForGroup = selectedGroupsWithMaxWidth[maximumHeightForGroups.Item2].Key -
                                           selectedGroupsWithMaxWidth[maximumHeightForGroups.Item1].Key + 1;
                // Width of the seed times the number of consecutive rows found.
                int currentLargestRangeArea = (currentMaxColumnIndex - currentMinColumnIndex + 1) *
                                                rowIndexDifferenceForGroup;
                if (largestRangeArea < currentLargestRangeArea)
                {
                    largestRangeArea = currentLargestRangeArea;
                    result.TopLeftLocation = new Location(currentMinColumnIndex,
                        selectedGroupsWithMaxWidth[maximumHeightForGroups.Item1].Key, false, false);
                    result.LowerRightLocation = new Location(currentMaxColumnIndex,
                        selectedGroupsWithMaxWidth[maximumHeightForGroups.Item2].Key, false, false);
                }
            }
            return result;
        }

        /// <summary>
        /// Splits one column's cells, sorted by row, into runs of consecutive rows, each keyed by
        /// the column. Rows 1, 2 and 5 give [1, 2] and [5]; rows 1 and 3 give [1] and [3]. A column
        /// with a single cell gives an empty list because the loop starts at the second cell, which
        /// is what lets the callers return null.
        /// </summary>
        public static List<IGrouping<int, Cell>> GetContiguousColumnRegions(IGrouping<int, Cell> columnCellsGrouping)
        {
            int currentIndex = 0;
            var result = new List<IGrouping<int, Cell>>();
            var groupByColumn = columnCellsGrouping.OrderBy(x => x.Location.Row).ToList();
            for (int i = currentIndex + 1; i < groupByColumn.Count(); i++)
            {
                // A gap closes the run ending before cell i, and cell i starts the next run.
                if (groupByColumn[i - 1].Location.Row + 1 != groupByColumn[i].Location.Row)
                {
                    var contiguousRowRegion = new DefaultGrouping<int, Cell>
                    {
                        Key = columnCellsGrouping.Key
                    };
                    contiguousRowRegion.AddRange(groupByColumn.GetRange(currentIndex, i - currentIndex));
                    result.Add(contiguousRowRegion);
                    currentIndex = i;
                }
                // The last cell always closes the final run, even when a gap has just started that
                // run at this same cell.
                if (i == groupByColumn.Count() - 1)
                {
                    var contiguousRowRegion = new DefaultGrouping<int, Cell>
                    {
                        Key = columnCellsGrouping.Key
                    };
                    contiguousRowRegion.AddRange(groupByColumn.GetRange(currentIndex, i - currentIndex + 1));
                    result.Add(contiguousRowRegion);
                    currentIndex = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Same splitting as GetContiguousColumnRegions, applied to one row's cells sorted by
        /// column, with each run keyed by the row.
        /// </summary>
        public static List<IGrouping<int, Cell>> GetContiguousRowRegions(IGrouping<int, Cell> rowCellsGrouping)
        {
            int currentIndex = 0;
            var result = new List<IGrouping<int, Cell>>();
            var groupByRow = rowCellsGrouping.OrderBy(x => x.Location.Column).ToList();
            for (int i = currentIndex + 1; i < groupByRow.Count(); i++)
            {
                if (groupByRow[i - 1].Location.Column + 1 != groupByRow[i].Location.Column)
                {
                    var contiguousColumnRegion = new DefaultGrouping<int, Cell>
                    {
                        Key = rowCellsGrouping.Key
                    };
                    contiguousColumnRegion.AddRange(groupByRow.GetRange(currentIndex, i - currentIndex));
                    result.Add(contiguousColumnRegion);
                    currentIndex = i;
                }
                if (i == groupByRow.Count() - 1)
                {
                    var contiguousColumnRegion = new DefaultGrouping<int, Cell>
                    {
                        Key = rowCellsGrouping.Key
                    };
                    contiguousColumnRegion.AddRange(groupByRow.GetRange(currentIndex, i - currentIndex + 1));
                    result.Add(contiguousColumnRegion);
                    currentIndex = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Expects groups sorted by key. Walks left and then right from startIndex while each
        /// neighbour's key is exactly one step away and its run is at least as long as the start
        /// run, then returns the first and last list indices reached. For example, take runs keyed
        /// 1, 2 and 4 with lengths 3, 2 and 2, starting at index 1. The walk reaches index 0 going
        /// left, since 3 &gt;= 2 and the keys are adjacent. Going right it stops, because 2 + 1 is
        /// not 4. The result is (0, 1).
        /// </summary>
        public static Tuple<int, int> FindMaximumRectangleByRow(int startIndex, List<IGrouping<int, Cell>> groups)
        {
            int indexOfSmallestElement = startIndex;
            int indexOfLargestElement = startIndex;
            // Each key is compared with the entry just visited, so the walk stops at the first gap
            // in keys.
            for (int i = startIndex - 1; i >= 0; i--)
            {
                if (groups[startIndex].Count() <= groups[i].Count() && groups[i + 1].Key - 1 == groups[i].Key)
                {
                    indexOfSmallestElement = i;
                }
                else
                {
                    break;
                }
            }

            for (int i = startIndex + 1; i < groups.Count(); i++)
            {
                if (groups[startIndex].Count() <= groups[i].Count() && groups[i - 1].Key + 1 == groups[i].Key)
                {
                    indexOfLargestElement = i;
                }
                else
                {
                    break;
                }
            }

            return Tuple.Create(indexOfSmallestElement, indexOfLargestElement);
        }

        /// <summary>
        /// Same walk as FindMaximumRectangleByRow, used by the column search, where the keys are
        /// column numbers.
        /// </summary>
        public static Tuple<int, int> FindMaximumRectangleByColumn(int startIndex, List<IGrouping<int, Cell>> groups)
        {
            int indexOfSmallestElement = startIndex;
            int indexOfLargestElement = startIndex;
            for (int i = startIndex - 1; i >= 0; i--)
            {
                if (groups[startIndex].Count() <= groups[i].Count() && groups[i + 1].Key - 1 == groups[i].Key)
                {
                    indexOfSmallestElement = i;
                }
                else
                {
                    break;
                }
            }

            for (int i = startIndex + 1; i < groups.Count(); i++)
            {
                if (groups[startIndex].Count() <= groups[i].Count() && groups[i - 1].Key + 1 == groups[i].Key)
                {
                    indexOfLargestElement = i;
                }
                else
                {
                    break;
                }
            }

            return Tuple.Create(indexOfSmallestElement, indexOfLargestElement);
        }
    }
}
