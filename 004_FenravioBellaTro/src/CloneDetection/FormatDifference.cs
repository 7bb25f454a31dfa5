/*
 * Records, for one original cell and its clone, how many formatting differences of each kind were
 * found, and turns those counts into text, arrays and a sort order. The ten counters share one
 * fixed order. The array constructor and AddDifferences read indices 0 to 9 into them, and
 * GetAsArray and ToString write them back in that same order, so an array taken from one instance
 * can be fed to another. GetReplaceableDescription builds a message with {0} and {1} placeholders
 * from the counters and the two cells' formats. OrderByDifference is a Comparison that ranks by
 * total differences, then by kind, then by format values, and finally by the original cell's
 * position.
 */
using System;
using System.Linq;
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.CloneDetection
{
    public class FormatDifference
    {
        /// <summary>
        /// The source cell and the cell compared with it; GetReplaceableDescription and
        /// OrderByDifference read their CellFormat, and both stay null after the parameterless
        /// constructor.
        /// </summary>
        public Cell Original;
        public Cell Clone;

        /// <summary>
        /// Counters per kind of difference, in array order from index 0 (this one) to index 8
        /// (NoCorrespondance); a value above zero means that kind was found.
        /// </summary>
        public int DifferentFormatTypes = 0;
        public int DifferentMonetarySymbols = 0;
        public int DifferentDateNotation = 0;
        public int DifferentMonetaryNotation = 0;
        public int DifferentNumberOfDecimals = 0;
        public int DifferentNumberFormat = 0;
        public int DifferentColorUsed = 0;
        public int DifferentConditionsUsed = 0;
        public int NoCorrespondance = 0;
        /// <summary>
        /// Total at index 9, stored on its own rather than summed from the nine counters; it is the
        /// first sort key in OrderByDifference.
        /// </summary>
        public int NoOfDifferences = 0;

        /// <summary>
        /// Adds the entries onto counters that start at zero, which amounts to copying them;
        /// indices 0 to 9 are read without a length check, so a shorter array raises
        /// IndexOutOfRangeException.
        /// </summary>
        public FormatDifference(int[] Differences, Cell Original, Cell Clone)
        {
            DifferentFormatTypes += Differences[0];
            DifferentMonetarySymbols += Differences[1];
            DifferentDateNotation += Differences[2];
            DifferentMonetaryNotation += Differences[3];
            DifferentNumberOfDecimals += Differences[4];
            DifferentNumberFormat += Differences[5];
            DifferentColorUsed += Differences[6];
            DifferentConditionsUsed += Differences[7];
            NoCorrespondance += Differences[8];
            NoOfDifferences += Differences[9];
            this.Original = Original;
            this.Clone = Clone;
        }

        /// <summary>
        /// All counters are zero and Original and Clone are null, a starting point for summing with
        /// AddDifferences.
        /// </summary>
        public FormatDifference()
        {
            DifferentFormatTypes = 0;
            DifferentMonetarySymbols = 0;
            DifferentDateNotation = 0;
            DifferentMonetaryNotation = 0;
            DifferentNumberOfDecimals = 0;
            DifferentNumberFormat = 0;
            DifferentColorUsed = 0;
            DifferentConditionsUsed = 0;
            NoCorrespondance = 0;
            NoOfDifferences = 0;
        }

        /// <summary>
        /// Counts how many of the nine kinds have a positive counter, leaving out NoOfDifferences.
        /// Example: FormatTypes 2, ColorUsed 1 and all others 0 give 2, not 3.
        /// </summary>
        public int DifferentDifferences()
        {
            bool[] differences = {  DifferentFormatTypes > 0, 
                                    DifferentMonetarySymbols > 0, 
                                    DifferentDateNotation > 0,
                                    DifferentMonetaryNotation > 0,
                                    DifferentNumberOfDecimals > 0,
                                    DifferentNumberFormat > 0,
                                    DifferentColorUsed > 0,
                                    DifferentConditionsUsed > 0,
                                    NoCorrespondance>0
                                };

            // Each flag is compared with true, so the result is the number of true flags.
            return differences.Count(item => item.Equals((bool.Parse("true"))));
        }

        /// <summary>
        /// Ten values joined by "; " in array order, e.g. "1; 0; 0; 0; 0; 0; 0; 0; 0; 1".
        /// </summary>
        public override string ToString()
        {
            return DifferentFormatTypes + "; " +
                DifferentMonetarySymbols + "; " +
                DifferentDateNotation + "; " +
                DifferentMonetaryNotation + "; " +
                DifferentNumberOfDecimals + "; " +
                DifferentNumberFormat + "; " +
                DifferentColorUsed + "; " +
                DifferentConditionsUsed + "; " +
                NoCorrespondance + "; " +
                NoOfDifferences;
        }

        

        /// <summary>
        /// Adds the entries onto the counters one by one and returns this instance so calls can be
        /// chained. Example: all counters 1 plus {0,2,0,0,0,0,0,0,0,3} gives MonetarySymbols 3 and
        /// NoOfDifferences 4.
        /// </summary>
        public FormatDifference AddDifferences(int[] Differences)
        {
            // Exactly ten entries are required. Any other length throws before a counter changes,
            // so a failed call leaves the instance as it was.
            if (Differences.Count() != 10)
            {
                throw new ArgumentOutOfRangeException();
            }

            DifferentFormatTypes += Differences[0];
            DifferentMonetarySymbols += Differences[1];
            DifferentDateNotation += Differences[2];
            DifferentMonetaryNotation += Differences[3];
            DifferentNumberOfDecimals += Differences[4];
            DifferentNumberFormat += Differences[5];
            DifferentColorUsed += Differences[6];
            DifferentConditionsUsed += Differences[7];
            NoCorrespondance += Differences[8];
            NoOfDifferences += Differences[9];
            return this;
        }

        /// <summary>
        /// Builds a new array on each call, in the order the constructor and AddDifferences read.
        /// </summary>
        public int[] GetAsArray()
        {
            return new int[10] { DifferentFormatTypes,
                DifferentMonetarySymbols,
                DifferentDateNotation,
                DifferentMonetaryNotation,
                DifferentNumberOfDecimals,
                DifferentNumberFormat,
                DifferentColorUsed,
                DifferentConditionsUsed,
                NoCorrespondance,
                NoOfDifferences };
        }

        /// <summary>
        /// Adds one sentence per kind with a positive counter and starts each sentence after the
        /// first on a new line. NoCorrespondance adds no sentence, so "" means none of the eight
        /// described kinds is set.
        /// </summary>
        public string GetReplaceableDescription()
        {
            String description = "";
            // Literal format placeholders left in the text, so the result can later be passed to
            // string.Format with the original's and the clone's location as the two arguments.
            string origLocation = "{0}";
            string cloneLocation = "{1}";


            // Original and Clone, with their CellFormat, must be non-null whenever a counter whose
            // sentence reads them is positive.
            if (DifferentFormatTypes > 0)
            {
                description += description + origLocation + " is of type " + Original.CellFormat.FormatType + " and " + cloneLocation + " is of type " + Clone.CellFormat.FormatType + ". ";
            }
            if (DifferentMonetarySymbols > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " has a different monetary symbol (" + Original.CellFormat.MonetarySymbol + ") than " + cloneLocation + " (" + Clone.CellFormat.MonetarySymbol + "). ";
            }
            if (DifferentDateNotation > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " has a different date notation than " + cloneLocation + ". ";
            }
            if (DifferentMonetaryNotation > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " has a different monetary notation than " + cloneLocation + ". ";
            }
            if (DifferentNumberOfDecimals > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " has a different number of decimals (" + Original.CellFormat.NumberOfDecimals + ") than " + cloneLocation + " (" + Clone.CellFormat.NumberOfDecimals + "). ";
            }
            if (DifferentNumberFormat > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " has a different numberformat than " + cloneLocation + ". ";
            }
            if (DifferentColorUsed > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " uses a different color (" + Original.CellFormat.ColorUsed + ") than " + cloneLocation + " (" + Clone.CellFormat.ColorUsed + "). ";
            }
            if (DifferentConditionsUsed > 0)
            {
                description += (description.Length > 0 ? "\n" : "") + origLocation + " uses different conditions (" + Original.CellFormat.ConditionUsed + ") than " + cloneLocation + " (" + Clone.CellFormat.ConditionUsed + "). ";
            }
            return description;
        }

        /// <summary>
        /// A negative result puts dif1 first. A null dif1 returns 1, so it sorts after the other
        /// item.
        /// </summary>
        public static int OrderByDifference(FormatDifference dif1, FormatDifference dif2)
        {
            if (dif1 == null)
            {
                return 1;
            }
           
            //eerst kijken naar aantal
            if (dif1.NoOfDifferences != dif2.NoOfDifferences)
            {
                // Example: totals 3 and 5 give 5.CompareTo(3) = 1, so the item with 5 sorts first.
                return dif2.NoOfDifferences.CompareTo(dif1.NoOfDifferences);// reverse -> grotere heeft voorkeur
            }

            // dan kijken naar soort
            if (dif1.DifferentFormatTypes != dif2.DifferentFormatTypes)
            {
                // Counts per kind compare ascending, so fewer of a kind sorts first; the first
                // kind that differs decides.
                return dif1.DifferentFormatTypes.CompareTo(dif2.DifferentFormatTypes);
            }

            if (dif1.DifferentMonetarySymbols != dif2.DifferentMonetarySymbols)
            {
                return dif1.DifferentMonetarySymbols.CompareTo(dif2.DifferentMonetarySymbols);
            }

            if (dif1.DifferentDateNotation != dif2.DifferentDateNotation)
            {
                return dif1.DifferentDateNotation.CompareTo(dif2.DifferentDateNotation);
            }

            if (dif1.DifferentMonetaryNotation != dif2.DifferentMonetaryNotation)
            {
                return dif1.DifferentMonetaryNotation.CompareTo(dif2.DifferentMonetaryNotation);
            }

            if (dif1.DifferentNumberOfDecimals != dif2.DifferentNumberOfDecimals)
            {
                return dif1.DifferentNumberOfDecimals.CompareTo(dif2.DifferentNumberOfDecimals);
            }

            if (dif1.DifferentColorUsed != dif2.DifferentColorUsed)
            {
                return dif1.DifferentColorUsed.CompareTo(dif2.DifferentColorUsed);
            }

            if (dif1.DifferentConditionsUsed != dif2.DifferentConditionsUsed)
            {
                return dif1.DifferentConditionsUsed.CompareTo(dif2.DifferentConditionsUsed);
            }

            if (dif1.DifferentNumberFormat != dif2.DifferentNumberFormat)
            {
                // NumberFormat is compared after ColorUsed and ConditionsUsed here, although it
                // sits at index 5 in the array order.
                return dif1.DifferentNumberFormat.CompareTo(dif2.DifferentNumberFormat);
            }
            
            // kijken naar de fouten bij formattype
            if (dif1.DifferentFormatTypes > 0)
            {
                // Reached only when all counters are equal, so a positive count on dif1 means dif2
                // has that kind too and its formats can be compared. Format types compare
                // ascending, the original's before the clone's.
                if (dif1.Original.CellFormat.FormatType != dif2.Original.CellFormat.FormatType)
                {
                    return dif1.Original.CellFormat.FormatType.CompareTo(dif2.Original.CellFormat.FormatType);
                }
                if (dif1.Clone.CellFormat.FormatType != dif2.Clone.CellFormat.FormatType)
                {
                    return dif1.Clone.CellFormat.FormatType.CompareTo(dif2.Clone.CellFormat.FormatType);
                }
            }

            //kijken naar de fouten bij monetary symbol
            if (dif1.DifferentMonetarySymbols > 0)
            {
                if (dif1.Original.CellFormat.MonetarySymbol != dif2.Original.CellFormat.MonetarySymbol)
                {
                    // Monetary symbols compare reversed (dif2 against dif1), so the larger symbol
                    // sorts first; decimals below follow the same rule.
                    return dif2.Original.CellFormat.MonetarySymbol.CompareTo(dif1.Original.CellFormat.MonetarySymbol);
                }
                if (dif1.Clone.CellFormat.MonetarySymbol != dif2.Clone.CellFormat.MonetarySymbol)
                {
                    return dif2.Clone.CellFormat.MonetarySymbol.CompareTo(dif1.Clone.CellFormat.MonetarySymbol);
                }
            }

            // kijken naar fouten bij decimaalnotatie
            if (dif1.DifferentNumberOfDecimals > 0)
            {
                if (dif1.Original.CellFormat.NumberOfDecimals != dif2.Original.CellFormat.NumberOfDecimals)
                {
                    // Example: originals with 3 and 1 decimals give 1.CompareTo(3) = -1, so the
                    // item with 3 decimals sorts first.
                    return dif2.Original.CellFormat.NumberOfDecimals.CompareTo(dif1.Original.CellFormat.NumberOfDecimals);
                }
                if (dif1.Clone.CellFormat.NumberOfDecimals != dif2.Clone.CellFormat.NumberOfDecimals)
                {
                    return dif2.Clone.CellFormat.NumberOfDecimals.CompareTo(dif1.Clone.CellFormat.NumberOfDecimals);
                }
            }

            // kijken naar fouten bij colors used
            if (dif1.DifferentColorUsed > 0)
            {
                if (dif1.Original.CellFormat.ColorUsed != dif2.Original.CellFormat.ColorUsed)
                {
                    // Colors and conditions return to ascending order.
                    return dif1.Original.CellFormat.ColorUsed.CompareTo(dif2.Original.CellFormat.ColorUsed);
                }
                if (dif1.Clone.CellFormat.ColorUsed != dif2.Clone.CellFormat.ColorUsed)
                {
                    return dif1.Clone.CellFormat.ColorUsed.CompareTo(dif2.Clone.CellFormat.ColorUsed);
                }
            }

            // kijken naar fouten bij conditions used
            if (dif1.DifferentConditionsUsed > 0)
            {
                if (dif1.Original.CellFormat.ConditionUsed != dif2.Original.CellFormat.ConditionUsed)
                {
                    return dif1.Original.CellFormat.ConditionUsed.CompareTo(dif2.Original.CellFormat.ConditionUsed);
                }
                if (dif1.Clone.CellFormat.ConditionUsed != dif2.Clone.CellFormat.ConditionUsed)
                {
                    return dif1.Clone.CellFormat.ConditionUsed.CompareTo(dif2.Clone.CellFormat.ConditionUsed);
                }
            }

            //tenslotte: sorteer alfabetisch
            if (dif1.Original.Worksheet.Name != dif2.Original.Worksheet.Name)
            {
                // Last tie-break: the original cell's sheet name by string CompareTo, then its
                // column, then its row, all ascending.
                return dif1.Original.Worksheet.Name.CompareTo(dif2.Original.Worksheet.Name);
            }
            else if (dif1.Original.Location.Column != dif2.Original.Location.Column)
            {
                return dif1.Original.Location.Column.CompareTo(dif2.Original.Location.Column);
            }
            else if (dif1.Original.Location.Row != dif2.Original.Location.Row)
            {
                return dif1.Original.Location.Row.CompareTo(dif2.Original.Location.Row);
            }
            // Equal totals, counts, compared formats and original position make the two items tie.
            return 0;
        }



    }
}
