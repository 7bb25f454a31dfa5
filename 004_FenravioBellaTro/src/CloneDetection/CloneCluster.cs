/*
 * Models a group of cloned spreadsheet cells and ranks, classifies and describes it. Each cluster
 * records its cells, the source and clone cells, a match percentage, counts of size and differing
 * values, and a list of per-cell format differences. GetTotal sums those differences into one
 * FormatDifference, which feeds the format weight, the overall score, the cluster type and the
 * sort order. GetDescription turns the differences into CSV or HTML text. FormatDifferences has no
 * initializer, so it must be assigned before any weight, description, type or sort method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.CloneDetection
{
    /// <summary>
    /// Holds Cloneclusters
    /// </summary>
    public class CloneCluster
    {
        public int Size = 0;        // Number of cells in clone cluster
        public int DifferentValues = 0; // number of cells with different values
        public List<Cell> Cells = new List<Cell>(); // List of cells in this group
        /// <summary>
        /// Source and clone cells; WorksheetFrom and WorksheetTo read only the first entry of each
        /// list.
        /// </summary>
        public List<Cell> CellsFrom = new List<Cell>();
        public List<Cell> CellsTo = new List<Cell>();
        public String Description;
        public int ClonesInFile = 0;
        /// <summary>
        /// Compared against exactly 100 in DetermineClusterTypes and sorted descending in
        /// OrderByCloneType.
        /// </summary>
        public int Match = 0;        // Percentage indication of resemblance
        /// <summary>
        /// Assigned by DetermineClusterTypes, which must run before OrderByCloneType reads it.
        /// </summary>
        public CloneClusterType Type;

        public List<FormatDifference> FormatDifferences;

        /// <summary>
        /// Sums the weighted size, value, format and match terms, then scales by FileWeight times
        /// ClonesInFile when FileWeight is positive. Example: weights 1,2,0,0 with Size 4 and
        /// DifferentValues 1 give w = 6. FileWeight 0.5 with ClonesInFile 2 scales that by 1, so
        /// the result is 6. A positive FileWeight with ClonesInFile 0 gives 0.
        /// </summary>
        public decimal GetWeight(decimal SizeWeight, decimal ValuesWeight, decimal MatchWeight, decimal FormatWeight, decimal FileWeight)
        {
            decimal w = SizeWeight * Size + ValuesWeight * DifferentValues + FormatWeight * GetFormatWeight() + MatchWeight * Match;
            if (FileWeight > 0)
            {
                return w * (FileWeight * ClonesInFile);
            }
            else
            {
                return w;
            }
        }

        public Decimal GetFormatWeight()
        {

            // Fixed default weights per kind of difference; the zero weight means missing
            // correspondence adds nothing to the score.
            Decimal DifferentFormatTypesWeight = 1;
            Decimal DifferentMonetarySymbolsWeight = (decimal)0.8;
            Decimal DifferentDateNotationWeight = (decimal)0.5;
            Decimal DifferentMonetaryNotationWeight = (decimal)0.3;
            Decimal DifferentNumberOfDecimalsWeight = (decimal)0.3;
            Decimal DifferentColorsWeight = (decimal)0.1;
            Decimal DifferentConditionsWeight = (decimal)0.1;
            Decimal DifferentNumberFormatWeight = (decimal)0.1;
            Decimal NoCorrespondingContentWeight = (decimal)0.0;

            return GetFormatWeight(DifferentFormatTypesWeight, DifferentMonetarySymbolsWeight, DifferentDateNotationWeight, DifferentMonetaryNotationWeight, DifferentNumberOfDecimalsWeight, DifferentColorsWeight, DifferentConditionsWeight, DifferentNumberFormatWeight, NoCorrespondingContentWeight);
        }

        public Decimal GetFormatWeight(Decimal DifferentFormatTypesWeight, Decimal DifferentMonetarySymbolsWeight, Decimal DifferentDateNotationWeight, Decimal DifferentMonetaryNotationWeight, Decimal DifferentNumberOfDecimalsWeight, Decimal DifferentColorsWeight, Decimal DifferentConditionsWeight, Decimal DifferentNumberFormatWeight, Decimal NoCorrespondingContentWeight)
        {
            // The aggregate is rebuilt on every call; nothing is cached.
            FormatDifference co = GetTotal();
            return ((DifferentFormatTypesWeight * co.DifferentFormatTypes + DifferentMonetarySymbolsWeight * co.DifferentMonetarySymbols + DifferentDateNotationWeight * co.DifferentDateNotation + DifferentMonetaryNotationWeight * co.DifferentMonetaryNotation + DifferentNumberOfDecimalsWeight * co.DifferentNumberOfDecimals + DifferentColorsWeight * co.DifferentColorUsed + DifferentConditionsWeight * co.DifferentConditionsUsed + DifferentNumberFormatWeight * co.DifferentNumberFormat + NoCorrespondingContentWeight * co.NoCorrespondance));
        }



        public Worksheet WorksheetFrom()
        {
            // Needs a non-empty list: on an empty list FirstOrDefault yields null and reading
            // Worksheet throws.
            return CellsFrom.FirstOrDefault().Worksheet;
        }

        public Worksheet WorksheetTo()
        {
            return CellsTo.FirstOrDefault().Worksheet;
        }

        public DataModel.Spreadsheet Spreadsheet()
        {
            return Cells.FirstOrDefault().Worksheet.Spreadsheet;
        }


        public override string ToString()
        {
            // Calls GetFormatWeight and GetTotal, so the same precondition on FormatDifferences
            // applies.
            return Description + " size: " + Size + ", differentValues: " + DifferentValues + ", match: " + Match + ", formatDifferences: (" + PrintFormatDifferences() + "; " + (GetFormatWeight()).ToString() + "), clones in file: " + ClonesInFile;
        }


        public String PrintFormatDifferences()
        {
            String FormatDifferencesString = "";

            FormatDifference co = GetTotal();

            FormatDifferencesString = co.ToString();

            return FormatDifferencesString;
        }

        public String GetCSVTypeDescription() // CSV description of clonecluster in (un)indexed worksheets 
        {
            return GetDescription(false);
        }

        public String GetTypeDescription() // HTML description of clonecluster in (un)indexed worksheets 
        {

            return GetDescription(true);
        }

        private String GetDescription(bool Report)
        {
            // Report mode starts with the type description and match; CSV mode starts empty.
            string Description = (Report ? Type.GetDescription() + " ("+Match+")": "");

            // Only clusters with at least one difference entry that has a non-zero count get a
            // differences section.
            if (FormatDifferences.Count(Diff => Diff.NoOfDifferences > 0) > 0)
            {
                Description += (Report ? "<table><tr><td><h4>Format differences: </h4>" : "");

                // Sorts the shared list in place, so the new order persists after this call.
                // Grouping below merges only consecutive entries with equal descriptions.
                FormatDifferences.Sort(FormatDifference.OrderByDifference);
                String PreviousDescription = "";
                List<Cell> OriginCells = new List<Cell>();
                List<Cell> ResultCells = new List<Cell>();
                String newDescription = "";

                foreach (FormatDifference formatDifference in FormatDifferences.Where(diff => diff.NoOfDifferences > 0))
                {
                    newDescription = formatDifference.GetReplaceableDescription();

                    // A new description closes the previous group: that group is written out and
                    // fresh cell lists are started.
                    if (!newDescription.Equals(PreviousDescription))
                    {
                        if (PreviousDescription.Length > 0)
                        {
                            // In CSV mode the "\n;;" separator is added only when text already
                            // exists, so the first group has no leading separator.
                            Description += (Report ? "<tr><td>" : (Description.Length > 0 ? "\n;;" : ""));
                            Description += FillDescription(PreviousDescription, OriginCells, ResultCells, Report);
                        }
                        OriginCells = new List<Cell>();
                        ResultCells = new List<Cell>();

                        PreviousDescription = newDescription;
                    }

                    OriginCells.Add(formatDifference.Original);
                    ResultCells.Add(formatDifference.Clone);
                }

                // Writes the last open group, which the loop never flushes itself.
                if (newDescription.Length > 0) // Some differences
                {
                    Description += (Report ? "<tr><td>" : (Description.Length > 0 ? "\n;;" : ""));
                    Description += FillDescription(newDescription, OriginCells, ResultCells, Report);
                }

                Description += (Report ? "</table>" : "");
            }

            return Description;
        }

        private String FillDescription(String description, List<Cell> Origins, List<Cell> Results, bool ForReport)
        {
            // Builds a parenthesised, comma-separated list of converted locations; an empty list
            // produces just ")".
            String Locations = "";
            foreach (Cell CellFrom in Origins)
            {
                if (Locations == "") { Locations += "("; } else { Locations += ", "; }
                Locations += Util.AuxConverter.ConvertToStr(CellFrom.Location.Column, CellFrom.Location.Row);
            }
            Locations += ")";

            String LocationsClone = "";
            foreach (Cell CellFrom in Results)
            {
                if (LocationsClone == "") { LocationsClone += "("; } else { LocationsClone += ", "; }
                LocationsClone += Util.AuxConverter.ConvertToStr(CellFrom.Location.Column, CellFrom.Location.Row);
            }
            LocationsClone += ")";

            // The description template uses {0} for source locations and {1} for clone locations.
            description = description.Replace("{0}", Locations);
            description = description.Replace("{1}", LocationsClone);

            if (ForReport)
            {
                // The length difference is non-zero exactly when the text contains a newline.
                if (description.Length - description.Replace("\n", "").Length >= 1)
                {
                    description = description.Replace("\n", "<br />");
                }
            }
            else
            {
                if (description.Length - description.Replace("\n", "").Length >= 1)
                {
                    // Continuation lines get the ";;" prefix, matching the group separator used in
                    // GetDescription.
                    description = description.Replace("\n", "\n;;");
                }
            }

            return description;
        }

        private FormatDifference GetTotal() // Aggregate all FormatDifferences into one object
        {
            // Adds each entry's difference array into one accumulator; an empty list returns a
            // fresh FormatDifference.
            FormatDifference Acumulator = new FormatDifference();

            foreach (FormatDifference Diff in FormatDifferences)
            {
                Acumulator.AddDifferences(Diff.GetAsArray());
            }
            return Acumulator;
        }

        // Determine clone cluster type from match and format differences
        public void DetermineClusterTypes(int AverageSize, int AverageDifferentValues)
        {
            FormatDifference FDiff = new FormatDifference();

            FDiff = GetTotal();

            if (Match == 100 && FDiff.NoOfDifferences == 0) 
            {
                Type = new CloneClusterType(ClusterType.TypeI);    
            } 
            else 
            {
                if (FDiff.NoOfDifferences == 0) { // All differences are values
                    Type = new CloneClusterType(ClusterType.TypeII);
                }
                else 
                {
                    Type = new CloneClusterType(ClusterType.TypeIII);
                }
            }

        }

        /// <summary>
        /// Comparison for List.Sort: ascending by type, then higher Match first, then higher format
        /// weight first. Example: two Type II clusters with matches 90 and 80 put the 90 one first.
        /// </summary>
        public static int OrderByCloneType(CloneCluster a, CloneCluster b)
        {
            int retVal = a.Type.type.CompareTo(b.Type.type);
            if (retVal == 0)
            {
                retVal = b.Match.CompareTo(a.Match);
            }
            if (retVal == 0)
            {
                retVal = b.GetFormatWeight().CompareTo(a.GetFormatWeight());
            }
            return retVal;
        }
    }
}
