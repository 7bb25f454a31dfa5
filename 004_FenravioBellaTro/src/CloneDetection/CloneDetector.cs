/*
 * Finds numbers that appear both as typed constants and as computed formula results, and pairs
 * regions of such cells as clones. FindClones scans the value lookup of the first sheet, adding
 * the second sheet's cells when one is given, and keeps numeric values held by at least one
 * non-passing formula and at least one non-formula cell. FindClusters and Search grow these cells
 * into connected regions, formulas and constants separately. Match then scores every formula
 * region against every constant region, and CreateCloneConnections turns cross-sheet results into
 * sheet connections. The CloneVisited and InCloneCluster flags on each Cell are set here as shared
 * state.
 */
using Fenravio.BellaTro.DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Diagnostics;
using Fenravio.Util;

namespace Fenravio.BellaTro.CloneDetection
{
    public class CloneDetector
    {
        /// <summary>
        /// Runs FindClones on a single spreadsheet. For each cluster whose two worksheets differ,
        /// it adds one Clone connection whose thickness is the number of cells in CellsFrom.
        /// </summary>
        public static void CreateCloneConnections(Spreadsheet S)
        {
            List<CloneCluster> clusters;
            clusters = FindClones(S, null);
            foreach (CloneCluster CC in clusters)
            {
                if (CC.WorksheetFrom() != CC.WorksheetTo())
                {
                    //create a new connection
                    SheetConnection SC = new SheetConnection();
                    //determine thickness
                    SC.Thickness = CC.CellsFrom.Count();
                    //assign type
                    SC.Type = DataModel.ConnectionType.Clone;
                    //assign the targetsheet
                    SC.ConnectedSheet = CC.WorksheetFrom();
                    // The connection is stored on the WorksheetTo sheet and names WorksheetFrom as
                    // its connected sheet, so it points from the constants' side back to the
                    // formulas' side.
                    CC.WorksheetTo().WorksheetConnections.Add(SC);
                }
            }
        }

        /// <summary>
        /// Returns true when the upper-cased key contains any character of the set. 'E', '-', '.'
        /// and ',' are not in the set, so keys such as "-1.5" or "1E5" pass this check and go on to
        /// float parsing.
        /// </summary>
        private static bool ContainsLetterorDash(string p)
        {
            var allLetters = "ABCDFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*()+?/><|\\\"' ";

            return allLetters.Any(B => p.ToUpper().Contains(B));
        }

        /// <summary>
        /// S2 may be null. When it is given, clones are later kept only if their two sides lie on
        /// different worksheets.
        /// </summary>
        public static List<CloneCluster> FindClones(Spreadsheet S1, Spreadsheet S2)
        {
            int Candidates = 0;
            List<Cell> AllDependentClonedFormulas = new List<Cell>();
            List<Cell> AllDependentClonedConstants = new List<Cell>();
            int i = 0;
            // Each entry maps a cell value's text to every cell holding that value.
            foreach (KeyValuePair<string, List<Cell>> kvp in S1.ValuesLookup)
            {
                i++;
                // Prints a running counter for each lookup entry as progress output.
                Console.WriteLine(i.ToString());
                
                // When S2 has the same key, its cells are appended to S1's own list in place, so
                // S1.ValuesLookup keeps these extra cells after this call returns.
                List<Cell> ReusedValues = new List<Cell>();
                //add the cells with the same value from the second spreadsheet
                if(S2 != null)
                    if (S2.ValuesLookup.TryGetValue(kvp.Key, out ReusedValues))
                        foreach (Cell C in ReusedValues)
                            kvp.Value.Add(C);

                //skip it if the cell can't be added into a formula easily
                bool skip = false;
                // A key is used only if it has none of the listed characters and still parses as a
                // float. For example, "N/A" is rejected by the '/' check, while "12.5" passes both
                // tests.
                if (ContainsLetterorDash(kvp.Key))
                    skip = true;
                else
                {
                    try
                    {
                        // NumberStyles.Any under the current culture also accepts currency
                        // symbols, group separators and parentheses. The parsed value is
                        // discarded: only whether parsing throws matters.
                        float.Parse(kvp.Key, NumberStyles.Any);
                    }
                    catch (Exception)
                    {
                        skip = true;
                    }
                }

                if(!skip)
                {
                    // A value held by only one cell cannot be a clone.
                    if (kvp.Value.Count > 1)
                    {
                        // Formulas becomes true only for a formula cell that is not passing.
                        // Contents becomes true for any non-formula cell. The loop stops as soon
                        // as both flags are set.
                        bool Formulas = false;
                        bool Contents = false;
                        foreach (Cell C in kvp.Value)
                        {
                            if (Formulas && Contents)
                                break;
                            if (C.CellType == CellType.Formula)
                            {
                                if (!C.IsPassing)
                                    Formulas = true;
                            }
                            if (C.CellType != CellType.Formula)
                                Contents = true;
                        }

                        // Once a value qualifies, all of its cells are split by type. This
                        // includes passing formulas, even though they could not make the value
                        // qualify.
                        if (Formulas && Contents)
                        {
                            Candidates++;
                            int x = 0;
                            foreach (Cell C in kvp.Value)
                            {
                                if (C.CellType == CellType.Formula)
                                {
                                    AllDependentClonedFormulas.Add(C);
                                    x++;
                                }
                                else
                                {
                                    AllDependentClonedConstants.Add(C);
                                    x++;
                                }
                            }
                        }
                    }
                }
            }

            Console.WriteLine("Clone sets generated");
            Debug.WriteLine(Candidates.ToString());

            // Formula cells and constant cells are clustered separately, so a cluster never mixes
            // the two kinds.
            List<CloneCluster> formulaClusters = FindClusters(AllDependentClonedFormulas, S1.ValuesLookup);
            Debug.WriteLine("Values=======");
            List<CloneCluster> constantClusters = FindClusters(AllDependentClonedConstants, S1.ValuesLookup);


            // Match returns a truncated percentage, so with a tolerance of 100 only pairs scoring
            // the full 100 are kept.
            int MatchTolerance = 100;
            List<CloneCluster> CloneClusters = new List<CloneCluster>();

            int SumSize = 0;
            int SumDV = 0;
            // Every formula cluster is tried against every constant cluster. This gives n×m Match
            // calls, and each call re-sorts both cell lists.
            foreach (CloneCluster FormulaCluster in formulaClusters)
            {
                foreach (CloneCluster ConstantCluster in constantClusters)
                {
                    List<FormatDifference> FormatDifferences = new List<FormatDifference>();
                    // A fresh list for each pair, filled by Match with one entry per matched pair
                    // of cells.
                    int Matching = Match(FormulaCluster, ConstantCluster, ref FormatDifferences);
                    if (Matching >= MatchTolerance)
                    {
                        string descriptor1 = PrintFoundClone(FormulaCluster);
                        string descriptor2 = PrintFoundClone(ConstantCluster);
                        // The pair is dropped if either cluster's contents form a run of
                        // consecutive integers.
                        if (!Rank(FormulaCluster) && !Rank(ConstantCluster))
                        {
                            CloneCluster Clone = new CloneCluster();
                            // Size and DifferentValues come from the cluster with the smaller
                            // Size. On a tie they come from the formula cluster.
                            if (FormulaCluster.Size > ConstantCluster.Size)
                            {
                                Clone.Size = ConstantCluster.Size;
                                Clone.DifferentValues = ConstantCluster.DifferentValues;
                            }
                            else
                            {
                                Clone.Size = FormulaCluster.Size;
                                Clone.DifferentValues = FormulaCluster.DifferentValues;
                            }

                            // The clusters' Cells lists are shared by reference. A formula cluster
                            // that matches several constant clusters therefore gives several
                            // clones holding the same list.
                            Clone.CellsFrom = FormulaCluster.Cells;
                            foreach (Cell c in FormulaCluster.Cells)
                                c.InCloneCluster = true;
                            Clone.CellsTo = ConstantCluster.Cells;
                            foreach (Cell c in ConstantCluster.Cells)
                                c.InCloneCluster = true;
                            Clone.Description = descriptor1 + " matches with " + descriptor2 + ",";
                            Clone.Match = Matching;
                            Clone.FormatDifferences = FormatDifferences;
                            // With a second spreadsheet given, clones lying within a single
                            // worksheet are discarded.
                            if (S2 != null)
                            {
                                if (!Clone.WorksheetFrom().Equals(Clone.WorksheetTo()))
                                {
                                    CloneClusters.Add(Clone);
                                    SumSize += Clone.Size;
                                    SumDV += Clone.DifferentValues;
                                }
                            }
                            else
                            {
                                CloneClusters.Add(Clone);
                                SumSize += Clone.Size;
                                SumDV += Clone.DifferentValues;

                            }
                        }

                    }
                }
            }


            // Both averages use integer division. For example, sizes 10 and 15 give avgSect 12,
            // and different-value counts 7 and 8 give avgSize 7.
            if (CloneClusters.Count > 0)
            {
                int avgSect = SumSize / CloneClusters.Count;
                int avgSize = SumDV / CloneClusters.Count;
                foreach (CloneCluster clust in CloneClusters)
                {
                    // Every cluster records the total number of clones found in this run.
                    clust.ClonesInFile = CloneClusters.Count;
                    clust.DetermineClusterTypes(avgSect, avgSize);
                }

            }
            return CloneClusters;
        }
        /// <summary>
        /// Returns the neighbours of First, within LookAround steps, that belong to ClonedSet.
        /// Contains scans the whole list for each neighbour.
        /// </summary>
        private static List<Cell> ExpandClone(List<Cell> ClonedSet, int LookAround, Cell First)
        {
            List<Cell> NeighbouringCells = GetLookAroundSet(LookAround, First);
            return NeighbouringCells.Where(x => ClonedSet.Contains(x)).ToList();         
        }

        /// <summary>
        /// Collects cells straight left, right, above and below C, up to LookAround steps away,
        /// with no diagonals. Only positions present in the worksheet's Cells dictionary are
        /// included, looked up by their non-absolute location string. With LookAround 1 this yields
        /// at most four cells.
        /// </summary>
        private static List<Cell> GetLookAroundSet(int LookAround, Cell C)
        {
            List<Cell> NeighbouringCells = new List<Cell>();
            for (int i = 1; i <= LookAround; i++)
            {
                string x1 = new Location(C.Location.Column - i, C.Location.Row, false, false).ToString();
                Cell c1;
                if (C.Worksheet.Cells.TryGetValue(x1, out c1))
                    NeighbouringCells.Add(c1);
                string x2 = new Location(C.Location.Column + i, C.Location.Row, false, false).ToString();
                Cell c2;
                if (C.Worksheet.Cells.TryGetValue(x2, out c2))
                    NeighbouringCells.Add(c2);
                string x3 = new Location(C.Location.Column, C.Location.Row - i, false, false).ToString();
                Cell c3;
                if (C.Worksheet.Cells.TryGetValue(x3, out c3))
                    NeighbouringCells.Add(c3);
                string x4 = new Location(C.Location.Column, C.Location.Row + i, false, false).ToString();
                Cell c4;
                if (C.Worksheet.Cells.TryGetValue(x4, out c4))
                    NeighbouringCells.Add(c4);
            }
            return NeighbouringCells;
        }

        /// <summary>
        /// One expansion pass. Each unvisited cell in the cluster is marked visited, and its
        /// unvisited cloned neighbours are gathered. They are added only after the loop, because
        /// adding to a List while a foreach is walking it throws an InvalidOperationException.
        /// </summary>
        private static void Search(ref List<Cell> ClonedFormulas, int LookAround, ref List<Cell> CloneCluster)
        {
            List<Cell> addlist = new List<Cell>();

            foreach (Cell F in CloneCluster)
            {
                if (!F.CloneVisited)
                {
                    //this cell has been visited
                    F.CloneVisited = true;
                    // A cell with no cloned neighbours is still marked visited. A lone starting
                    // cell therefore ends as a one-cell cluster, which FindClusters rejects.
                    List<Cell> result = ExpandClone(ClonedFormulas, LookAround, F);
                    if (result.Count >= 1)
                    {
                        if (!CloneCluster.Contains(F))
                            CloneCluster.Add(F);

                        // The double Contains check keeps a neighbour reached from two cells in
                        // this pass from being queued twice.
                        foreach (Cell c in result.Where(x => !x.CloneVisited))
                        {
                            if (!CloneCluster.Contains(c))
                                if (!addlist.Contains(c))
                                    addlist.Add(c);
                        }
                    }
                }
            }
            foreach(Cell x in addlist)
            {
                CloneCluster.Add(x);
            }
        }

        /// <summary>
        /// Builds a label "sheet!topLeft x bottomRight" from the smallest and largest row and
        /// column in the cluster. The sheet name is taken from the last cell visited.
        /// </summary>
        private static string PrintFoundClone(CloneCluster CloneCluster)
        {
            string x = "";
            int MaxRow = 0;
            int MaxCol = 0;
            // These starting minimums are the values that would be printed for an empty cluster.
            // Clusters from FindClusters hold at least seven cells.
            int MinRow = 1000000;
            int MinCol = 65536;
            string s = "";
            foreach (Cell F in CloneCluster.Cells)
            {
                if (F.Location.Row > MaxRow)                    
                    MaxRow = F.Location.Row;
                if (F.Location.Column > MaxCol)
                    MaxCol = F.Location.Column;
                if (F.Location.Row < MinRow)
                    MinRow = F.Location.Row;
                if (F.Location.Column < MinCol)
                    MinCol = F.Location.Column;
                s = F.Worksheet.Name;
            }





            x = x + s + "!" + new Location(MinCol, MinRow, false, false).ToString() + " x " + new Location(MaxCol, MaxRow, false, false).ToString();
            return x;
        }

        /// <summary>
        /// Returns true only when every content parses as a 16-bit integer and the values form one
        /// unbroken run. For example, contents 1 to 7 in seven cells give Max−Min = 6 = Count−1,
        /// and each value below 7 finds its successor, so the result is true. For 1,2,2,3 the
        /// difference 2 does not equal 3, so the result is false.
        /// </summary>
        private static bool Rank(CloneCluster Cluster)
        {
            int Min = int.MaxValue;
            foreach (Cell c in Cluster.Cells)
            {
                short number;
                // A content outside the Int16 range or with a decimal part, such as "1.5", fails
                // parsing and makes the result false.
                if (Int16.TryParse(c.Content, out number))
                {
                    if (number < Min)
                        Min = number;
                }
                else
                    return false;
            }

            int Max = int.MinValue;
            foreach (Cell c in Cluster.Cells)
            {
                short number;
                if (Int16.TryParse(c.Content, out number))
                {
                    if (number > Max)
                        Max = number;
                }
                else
                    return false;
            }

            if (Max - Min != Cluster.Cells.Count - 1)
                return false;
            else
            {
                foreach (Cell c in Cluster.Cells)
                {
                    short number;
                    Int16.TryParse(c.Content, out number);
                    if (number != Max)
                    {
                        // The successor is found by exact string comparison, so content with extra
                        // formatting such as leading zeros is not found.
                        Cell found = Cluster.Cells.FirstOrDefault(x => x.Content == (number + 1).ToString());
                        if (found == null)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Scores how many same-content pairs exist between the two clusters' bounding boxes where
        /// the formula side does not already reference the constant. The score is correct pairs
        /// divided by positions in the box, times 100, truncated. For example, 7 of 8 gives 87.
        /// </summary>
        private static int Match(CloneCluster FormulaCluster, CloneCluster ConstantCluster, ref List<FormatDifference> FormatDifferences)
        {
            List<Cell> formulas = new List<Cell>();
            List<Cell> constants = new List<Cell>();

            // Sorting reorders the clusters' own Cells lists, first by column to read the column
            // range and then by row. FirstOrDefault would return null on an empty cluster, so the
            // method relies on FindClusters never producing one.
            FormulaCluster.Cells.Sort((a, b) => a.Location.Column.CompareTo(b.Location.Column));
            int FMinCol = FormulaCluster.Cells.FirstOrDefault().Location.Column; int FMaxCol = FormulaCluster.Cells.LastOrDefault().Location.Column; FormulaCluster.Cells.Sort((a, b) => a.Location.Row.CompareTo(b.Location.Row));
            int FMinRow = FormulaCluster.Cells.FirstOrDefault().Location.Row; int FMaxRow = FormulaCluster.Cells.LastOrDefault().Location.Row;

            ConstantCluster.Cells.Sort((a, b) => a.Location.Column.CompareTo(b.Location.Column));
            int CMinCol = ConstantCluster.Cells.FirstOrDefault().Location.Column; int CMaxCol = ConstantCluster.Cells.LastOrDefault().Location.Column; ConstantCluster.Cells.Sort((a, b) => a.Location.Row.CompareTo(b.Location.Row));
            int CMinRow = ConstantCluster.Cells.FirstOrDefault().Location.Row; int CMaxRow = ConstantCluster.Cells.LastOrDefault().Location.Row;

            Worksheet sheet1 = FormulaCluster.Cells.FirstOrDefault().Worksheet;
            Worksheet sheet2 = ConstantCluster.Cells.FirstOrDefault().Worksheet;

            // When the formula cluster holds more cells, the two boxes swap lists. In either
            // branch the formulas list, whose size is the denominator, comes from the cluster with
            // fewer or equal cells.
            if (FormulaCluster.Cells.Count > ConstantCluster.Cells.Count)
            {
                for (int i = FMinCol; i <= FMaxCol; i++)
                {
                    for (int j = FMinRow; j <= FMaxRow; j++)
                    {
                        // Every position in the rectangle is fetched, including gaps. Null results
                        // are skipped below but still count in formulas.Count, so gaps lower the
                        // score.
                        constants.Add(sheet1.GetCell(i, j));
                    }
                }
                for (int i = CMinCol; i <= CMaxCol; i++)
                {
                    for (int j = CMinRow; j <= CMaxRow; j++)
                    {
                        formulas.Add(sheet2.GetCell(i, j));
                    }
                }
            }
            else
            {
                for (int i = FMinCol; i <= FMaxCol; i++)
                {
                    for (int j = FMinRow; j <= FMaxRow; j++)
                    {
                        formulas.Add(sheet1.GetCell(i, j));
                    }
                }
                for (int i = CMinCol; i <= CMaxCol; i++)
                {
                    for (int j = CMinRow; j <= CMaxRow; j++)
                    {
                        constants.Add(sheet2.GetCell(i, j));
                    }
                }
            }

            float correctness = 0;
            FormatDifference FD = new FormatDifference();
            foreach (Cell F in formulas)
            {
                // The first cell on the other side with exactly the same content text is taken as
                // the partner.
                if (F != null && constants.FirstOrDefault(x => x != null && x.Content == F.Content) != null)
                {
                    Cell C = constants.FirstOrDefault(x => x != null && x.Content == F.Content);

                    // When F is not a formula, as in the swapped case, C is treated as the formula
                    // side. A pair is counted only when the formula's transitive precedents exist
                    // and do not include its partner, so a value the formula actually reads from
                    // is not a clone. A format difference is recorded for every found pair either
                    // way.
                    if (F.CellType == CellType.Formula)
                    {
                        List<Cell> dependents = F.GetTransitivePrecedents();
                        if (dependents != null)
                            if (!dependents.Contains(C))
                                correctness++;
                        FormatDifferences.Add(FindFormatDifference(F, C));
                    }
                    else
                    {
                        List<Cell> dependents = C.GetTransitivePrecedents();
                        if (dependents != null)
                            if (!dependents.Contains(F))
                                correctness++;
                        FormatDifferences.Add(FindFormatDifference(C, F));
                    }


                }

            }
            float check = correctness / formulas.Count;
            int match = (int)(check * 100);
            return match;
        }
        /// <summary>
        /// Repeatedly takes the first unvisited cell and calls Search until the cluster stops
        /// growing. The result is a 4-connected region of cloned cells. Each round marks at least
        /// the starting cell visited, so the outer loop ends.
        /// </summary>
        private static List<CloneCluster> FindClusters(List<Cell> ClonedFormulas, Dictionary<string, List<Cell>> Lookup)
        {
            List<CloneCluster> CloneClusters = new List<CloneCluster>();
            Console.WriteLine("Looking for clusters in " + ClonedFormulas.Count + " clones");

            string OutputText = "";

            // With LookAround 1, cells join only when directly adjacent. A region is kept only
            // with at least seven cells and at least seven distinct contents.
            int LookAround = 1;
            int MinimalClusterSize = 7;
            int MinimalSectionCount = 7;
            
            int RealCloneClusters = 0;
            while (ClonedFormulas.FirstOrDefault(x => !x.CloneVisited) != null)
            {
                // Progress output that recounts the unvisited cells on every round.
                Console.WriteLine(ClonedFormulas.Where(x => !x.CloneVisited).Count() + " clones are still unvisited");
                
                string remainingfound = ClonedFormulas.Where(x => !x.CloneVisited).Count().ToString();
                List<Cell> ClusterCells = new List<Cell>();
                Cell start = ClonedFormulas.First(x => !x.CloneVisited);
                ClusterCells.Add(start);

                int precount = -1;
                while (precount != ClusterCells.Count)
                {
                    precount = ClusterCells.Count;
                    Search(ref ClonedFormulas, LookAround, ref ClusterCells);
                }
                if (ClusterCells.Count() >= MinimalClusterSize)
                {
                    // Distinctness is by content text, so "1" and "1.0" count as two values. For
                    // example, eight cells holding only the values 1 to 3 are rejected.
                    IEnumerable<string> ClusterValues = ClusterCells.Select(p => p.Content).Distinct();
                    if (!(ClusterValues.Count() < MinimalSectionCount))
                    {
                        CloneCluster nCluster = new CloneCluster();
                        nCluster.DifferentValues = ClusterValues.Count();
                        nCluster.Size = ClusterCells.Count;
                        nCluster.Cells = ClusterCells;


                        CloneClusters.Add(nCluster);
                        RealCloneClusters++;
                    }
                }
            }

            if (RealCloneClusters > 0)
            {

                OutputText = OutputText + "# clusters found: " + RealCloneClusters.ToString();
                OutputText += Environment.NewLine;
            }
            return CloneClusters;

        }




        /// <summary>
        /// Compares the formats of a formula cell and its content partner and returns ten counters,
        /// each 0 or 1. In order they are Format, Currency, Sign, SignSupress, Decimals, CommaSep,
        /// Color, Let, NoMatch and Total.
        /// </summary>
        private static FormatDifference FindFormatDifference(Cell FormulaCell, Cell ContentCell)
        {
            int Format = 0;
            int Currency = 0;
            int Sign = 0;
            int SignSupress = 0;
            int Decimals = 0;
            int CommaSep = 0;
            int Color = 0;
            int Let = 0;
            int NoMatch = 0;
            int Total = 0;
            // A missing partner counts as NoMatch and Total only. Match always passes a found
            // cell, so this branch is not taken from there.
            if (ContentCell == null)
            {
                NoMatch += 1;
                Total += 1;
                return new FormatDifference(new[] { Format, Currency, Sign, SignSupress, Decimals, CommaSep, Color, Let, NoMatch, Total }, FormulaCell, ContentCell);
            }
            else
            {



                bool deviation = false;
                //check for format difference
                if (!ContentCell.CellFormat.FormatType.Equals(FormulaCell.CellFormat.FormatType))
                {
                    bool formatdif = true;
                    if (ContentCell.CellFormat.FormatType == FormatType.Number)
                    {
                        if (FormulaCell.CellFormat.FormatType == FormatType.Standard || FormulaCell.CellFormat.FormatType == FormatType.Text)
                            formatdif = false;
                    }
                    if (ContentCell.CellFormat.FormatType == FormatType.Standard)
                    {
                        if (FormulaCell.CellFormat.FormatType == FormatType.Number || FormulaCell.CellFormat.FormatType == FormatType.Text)
                            formatdif = false;
                    }
                    if (ContentCell.CellFormat.FormatType == FormatType.Text)
                    {
                        if (FormulaCell.CellFormat.FormatType == FormatType.Number || FormulaCell.CellFormat.FormatType == FormatType.Standard)
                            formatdif = false;
                    }
                    if (formatdif)
                    {
                        Format++;
                        deviation = true;
                    }

                }
                // When both cells are Currency, a differing symbol counts as Currency and a
                // differing number format counts in the SignSupress slot.
                if (ContentCell.CellFormat.FormatType == FormatType.Currency && FormulaCell.CellFormat.FormatType == FormatType.Currency)
                {


                    if (!ContentCell.CellFormat.MonetarySymbol.Equals(FormulaCell.CellFormat.MonetarySymbol))
                    {
                        Currency++;
                        deviation = true;
                    }
                    if (!ContentCell.CellFormat.NumberFormat.Equals(FormulaCell.CellFormat.NumberFormat))
                    {
                        SignSupress++;
                        deviation = true;
                    }
                }

                // When both cells are Dates, a differing DayFirst setting is counted in the Sign
                // slot.
                if (ContentCell.CellFormat.FormatType == FormatType.Date && FormulaCell.CellFormat.FormatType == FormatType.Date)
                {


                    if (ContentCell.CellFormat.DayFirst != FormulaCell.CellFormat.DayFirst)
                    {
                        Sign++;
                        deviation = true;
                    }
                }



                // A value of −1 on either side skips this check. For example, 2 against −1 is not
                // counted, but 2 against 0 is.
                if (ContentCell.CellFormat.NumberOfDecimals != -1 && FormulaCell.CellFormat.NumberOfDecimals != -1 && ContentCell.CellFormat.NumberOfDecimals != FormulaCell.CellFormat.NumberOfDecimals)
                {
                    Decimals++;
                    deviation = true;
                }

                if (ContentCell.CellFormat.ColorUsed != FormulaCell.CellFormat.ColorUsed)
                {
                    Color++;
                    deviation = true;
                }

                // A difference in ConditionUsed is counted in the Let slot.
                if (ContentCell.CellFormat.ConditionUsed != FormulaCell.CellFormat.ConditionUsed)
                {
                    Let++;
                    deviation = true;
                }



                // Covers number-format differences between cells of the same type. Currency was
                // already handled above and Date is excluded, so neither is counted twice.
                if (ContentCell.CellFormat.FormatType.Equals(FormulaCell.CellFormat.FormatType) && !ContentCell.CellFormat.NumberFormat.Equals(FormulaCell.CellFormat.NumberFormat)
                     && ContentCell.CellFormat.FormatType != FormatType.Date && ContentCell.CellFormat.FormatType != FormatType.Currency)
                {
                    CommaSep++;
                    deviation = true;
                }


                // Total is 1 whenever any check deviated, so it marks a cell pair with differences
                // rather than counting the differences.
                if (deviation)
                {
                    Total++;
                }
                return new FormatDifference(new[] { Format, Currency, Sign, SignSupress, Decimals, CommaSep, Color, Let, NoMatch, Total }, FormulaCell, ContentCell);
            }
        }
    }
}
