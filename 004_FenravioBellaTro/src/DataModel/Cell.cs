using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Fenravio.Parsing;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using NLog;
using BellaTro.Infrastructure.AppUtils;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using Fenravio.Util;
using System.Linq;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// Precedents, dependents, path depth, transitive precedents and the circular check are cached
    /// on first use; only the dependents cache can be reset, through CalculatedDependents.
    /// </summary>
    public class Cell : IVisitable
    {
        /// <summary>
        /// Patterns for DetermineFormatType. Each works on what earlier steps there leave, so the
        /// order of those steps matters.
        /// </summary>
        private class RegexPatterns
        {
            public const string ColorPattern = "\\[(Bl(ack|ue)|Cyan|Green|Magenta|Red|White|Yellow|Color[0-9]([0-9]?))\\]";
            public const string ConditionPattern = "\\[[><=][=>]?[0-9]+\\]";
            public const string SymbolPattern = "(\\\"(€|\\$|¥|¢|£)\\\")" // Within quotes
                + "|(\\[\\$((.\\-[0-9]{0,3})" // Language code, usually two characters.
                + "|([A-Z]*)" // Ruby
                + "|([^\\-]+\\-[\\w]*))\\])" // Unicode
                + "|(\\\\(\\$|€|¢|£|¥)\\\\)" // 'enclosed in ' a backslash before and after the symbol.
                + "|((\\$|€|¢|£|¥)\\#)"; // with number placeholder
            public const string LocalizationPattern = "(\\$|€|¥|¢|£)";

            /// <summary>
            /// "_" and "*" take the character after them; "?" stands alone.
            /// </summary>
            public const string PlaceHolderPattern = "(_.|\\?|\\*.)";

            public const string DatePattern = "[MmDdYyhs]";
            public const string DayFirstPattern = "(?<![mM]+[\\/\\ \\.,]+[dD]?)[dD]+[\\/\\ \\.,]+[mMyY]+(?!.*[dD]+)";
            public const string MonthFirstPattern = "(?<!(([hdD]+[\\/\\ \\.,:]+[mM]*)|([AP])))[mM]+[\\/\\ \\.,]*[dDyY]*";

            /// <summary>
            /// A "#" followed by anything but "," or "#", an exponent "E+", or a leading 0 marks a
            /// number format.
            /// </summary>
            public const string NumberPattern = "\\#[^,\\#]|E\\+|\\A0[\\.]?";
            public const string DecimalsPattern = "\\.0+";
            public const string EnclosedCharacterPattern = "\\\\.";
            /// <summary>
            /// Lazy, so two quoted strings with text between them are removed separately and the
            /// text between stays.
            /// </summary>
            public const string EnclosedStringPattern = "\\\".+?\\\"";
        }

        private List<Cell> _precedentsTransitive;
        private List<string> _functions;

        private bool? _hasCircularDependency = null;
        private HashSet<Cell> _precedents = null;
        /// <summary>
        /// -1 until GetPathDepth runs; -2 marks a circular dependency.
        /// </summary>
        public int pathDepth = -1;
        public int NDependents = 0;
        public bool CalculatedDependents = false;
        public bool SavedToCSV = false;
        private List<Cell> Dependents = new List<Cell>();

        public Cell()
        {
            InCloneCluster = false;
            CloneVisited = false;
            RiskType = -1;
            ReferencedCellsOrRanges = new List<Reference>();
        }
        public long? WorksheetId { get; set; }
        public Guid Id { get; set; }
        public bool IsRisk { get; set; }
        public int IntrinsicRisk { get; set; }
        public int RiskType { get; set; }
        /// <summary>
        /// The actual value of this cell. Null if the value is empty.
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// The formula that is stored. Formula is null if the cell is not a formula.
        /// Note that formulas currently do not include a '=' in the beginning.
        /// </summary>
        public string Formula { get; private set; }

        public string FormulaR1C1 { get; set;}

        public bool IsPassing { get; set; }
        public bool IsPrec { get; set; }

        public Worksheet Worksheet {
            get; private set; }

        public SiblingClass SiblingClass { get; private set; }

        public CellType CellType { get; private set; }

        public bool InCloneCluster { get; set; }

        /// <summary>
        /// How nested are the cell formulas, counting function arguments and arithmetic operations. 
        /// 0 means a constant, 1 means an unnested binary formula.
        /// </summary>
        public int ParseTreeDepth { get; set; }

        public Location Location { get; private set; }

        public bool CloneVisited { get; set; }

        /// <summary>
        /// Returns more information about the content of the cell (type, intended use).
        /// </summary>
        public CellFormat CellFormat { get; private set; }

        public CellDataType DataType { get; private set; }

        public List<Reference> ReferencedCellsOrRanges { get; set; }

        public List<string> Functions
        {
            get
            {
                // Cells of one sibling class share their functions. A cell without its own list
                // takes the list instance of the first cell in the class; the first cell returns
                // only its own list.
                if (_functions == null && this.SiblingClass != null && this.SiblingClass.Cells.Any())
                {
                    var oneOfThese = this.SiblingClass.Cells.FirstOrDefault();

                    if (!ReferenceEquals(this, oneOfThese))
                        _functions = oneOfThese.Functions;

                    return _functions;
                }
                else
                    return _functions;
            }
            set { _functions = value; }

        }
        public List<string> FixedNumbers { get; set; }

        public bool IsHidden { get; set; }

        public CellRange MergedRange { get; set; }

        public string FullLocation { get; set; }

        public bool IsFormula
        {
            get { return CellType == CellType.Formula; }
        }

        public bool IsNumber
        {
            get { return DataType.DataType == GenericDataType.Number; }
        }

        public bool IsLookup
        {
            get { return !string.IsNullOrEmpty(Formula) && Formula.Contains("LOOKUP"); }
        }

        public bool IsVlookup
        {
            get { return !string.IsNullOrEmpty(Formula) && Formula.Contains("VLOOKUP"); }
        }

        public bool IsHlookup
        {
            get { return !string.IsNullOrEmpty(Formula) && Formula.Contains("HLOOKUP"); }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Content); }
        }

        public bool IsMerged
        {
            get
            {
                return MergedRange != null;
            }
        }

        public void Accept(IList<IRiskAnalyzer> analyzers)
        {
            foreach (var analyzer in analyzers)
            {
                analyzer.CalculateRisk(this);
            }
        }

        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
            return;
        }

        public string GetLocationString()
        {
            return Location.ToString();
        }

        public string GetLocationIncludingSheetnameString()
        {
            // Sheet names ending with "!" use a separate location format.
            return string.Format(
                Worksheet.Name.EndsWith("!") ?
                    AppWideConfig.ReportConfig.SpecialWorksheetNameFullCellLocationFormat :
                    AppWideConfig.FormatConfig.FullCellLocationFormat, Worksheet.Name, Location);
        }

        public Cell(Worksheet worksheet, Location location = null, SiblingClass siblingClass = null, string content = null,
            string formula = null, CellType cellType = CellType.Unknown, CellFormat cellFormat = null, CellDataType dataType = null,
            bool isPassing = false)
        {
            Worksheet = worksheet;
            Location = location;
            SiblingClass = siblingClass;
            Content = content;
            Formula = formula;
            CellType = cellType;
            CellFormat = cellFormat;
            DataType = dataType;
            IsPassing = isPassing;
            IsPrec = false;
            ReferencedCellsOrRanges = new List<Reference>();
        }

        /// <summary>
        /// Sets the content, formula, format, data type and visibility of the cell.
        /// </summary>
        public void SetValues(string content = null, string formula = null, CellFormat cellFormat = null, CellDataType dataType = null, bool isHidden = false)
        {
            this.Content = content;
            this.Formula = formula;
            this.CellFormat = cellFormat;
            this.DataType = dataType;
            this.IsHidden = isHidden;
        }

        /// <summary>
        /// Determines the cell type based on the content variables and whether the cell type has not been overwritten before.
        /// </summary>
        public void DetermineCellType()
        {
            // A formula decides the type even when content is also set. Null content keeps a type
            // already set to Data; content without a formula leaves CellType as it was.
            if (Formula != null)
            {
                CellType = CellType.Formula;
                return;
            }
            if (Content == null)
            {
                if (CellType != CellType.Data)
                {
                    CellType = CellType.Empty;
                }
                return;
            }
        }


        /// <summary>
        /// Extracts the number of decimals, date order etc out of the numberformat set automatically.
        /// </summary>
        public void DetermineFormatType()
        {
            // FormatType is set before FindNumberOfDecimals because that method branches on it.
            // There is no return: an empty format runs through the rest of the method, and since
            // FormatType is no longer None the fallback at the end keeps Standard.
            if (CellFormat.NumberFormat == "")
            {
                // Set default
                CellFormat.FormatType = FormatType.Standard;
                CellFormat.NumberOfDecimals = FindNumberOfDecimals(this.Content);
            }

            // Find colors used in the format
            Match colorUsed = Regex.Match(CellFormat.NumberFormat, RegexPatterns.ColorPattern);
            // Colors and then conditions are read and removed first, so letters in "[Red]" or
            // "[Yellow]" are not taken as date characters further down.
            if (colorUsed.Success)
            {
                CellFormat.ColorUsed = colorUsed.Value;
            }
            // Replace all unnecessary values.
            string reducedFormat = Regex.Replace(CellFormat.NumberFormat, RegexPatterns.ColorPattern, "");

            // Find conditions used
            Match conditionsUsed = Regex.Match(reducedFormat, RegexPatterns.ConditionPattern);
            if (conditionsUsed.Success)
            {
                CellFormat.ConditionUsed = conditionsUsed.Value;
            }
            // Replace all unnecessary condition values.
            reducedFormat = Regex.Replace(reducedFormat, RegexPatterns.ConditionPattern, "");

            // Try to catch currency formatting.
            if (Regex.IsMatch(reducedFormat, RegexPatterns.LocalizationPattern))
            {
                // Tested before the stripping below, which removes the very symbols looked for
                // here. A bare symbol in none of the SymbolPattern forms does not make a currency
                // and falls through.
                Match symbol = Regex.Match(reducedFormat, RegexPatterns.SymbolPattern);
                if (symbol.Success)
                {
                    // A match such as "$#" also holds the digit placeholder, so only the bare
                    // symbol is kept; other matches are kept whole and stripped from the format as
                    // they are.
                    CellFormat.MonetarySymbol = symbol.Value.Contains("#") ? Regex.Match(symbol.Value, RegexPatterns.LocalizationPattern).Value : symbol.Value;
                    CellFormat.FormatType = FormatType.Currency;
                    CellFormat.NumberFormat = reducedFormat.Replace(CellFormat.MonetarySymbol, "");
                    // Placeholders go before counting. Example: "€#,##0.00" becomes Currency with
                    // format "#,##0.00" and two decimals.
                    CellFormat.NumberOfDecimals = FindNumberOfDecimals(Regex.Replace(reducedFormat, RegexPatterns.PlaceHolderPattern, ""));
                    return;
                }
            }
            // We need to get rid of currency formatting, or else dates may be wrong.
            string noGarbage1 = Regex.Replace(reducedFormat, RegexPatterns.SymbolPattern, "");

            // Get rid of the numbers behind escape characters (e.g. \(000\)\ 0000\-0000 for phone numbers and the like).
            // This value is usually quite random, having distinct effect on the cell data.
            string noGarbage2 = Regex.Replace(noGarbage1, RegexPatterns.EnclosedCharacterPattern, "");

            // Get rid of characters enclosed in quotation marks. These have very distinct effect on the cell, being able to look like dates for example.
            string noGarbage3 = Regex.Replace(noGarbage2, RegexPatterns.EnclosedStringPattern, "");

            // We get rid of all placeholder '_' signs, '*' signs and '?' signs.
            // Assumption: The number formatting standard "general" is denoted with a * sign.
            string noPlaceholders = Regex.Replace(noGarbage3, RegexPatterns.PlaceHolderPattern, "");


            // See to it if this is a date format.
            if (Regex.IsMatch(noPlaceholders, RegexPatterns.DatePattern))
            {
                // Escaped characters, quoted strings and placeholders were removed first because
                // any d, m, y, h or s left in the format makes it a date. "_" and "*" take the
                // next character with them, since it only sets padding or fill.
                CellFormat.FormatType = FormatType.Date;
                // Determine what's first for dates.
                if (Regex.IsMatch(noPlaceholders, RegexPatterns.DayFirstPattern))
                {
                    CellFormat.DayFirst = true;
                }
                if (Regex.IsMatch(noPlaceholders, RegexPatterns.MonthFirstPattern))
                {
                    CellFormat.MonthFirst = true;
                }
                // A format matching both patterns throws, so a change to either pattern must keep
                // them exclusive.
                if (CellFormat.DayFirst && CellFormat.MonthFirst)
                {
                    throw new Exception("Both day and month cannot be first at the same time! Error in the regex?");
                }

                CellFormat.NumberFormat = noPlaceholders;
                return;
            }
            if (Regex.IsMatch(noPlaceholders, RegexPatterns.NumberPattern)
                || noPlaceholders.Contains("%"))
            {
                // Percentage wins over scientific when both "%" and "E" appear.
                if (noPlaceholders.Contains("%"))
                    CellFormat.FormatType = FormatType.Percentage;
                else if (noPlaceholders.Contains("E"))
                    CellFormat.FormatType = FormatType.Scientific;
                else
                    CellFormat.FormatType = FormatType.Number;
                // See how many decimals there are.
                CellFormat.NumberOfDecimals = this.FindNumberOfDecimals(noPlaceholders);
                // Decimals are counted before they are stripped, so "0.00%" keeps 2 decimals and
                // the format "0%".
                CellFormat.NumberFormat = Regex.Replace(noPlaceholders, RegexPatterns.DecimalsPattern, "");
                return;
            }
            // Other number format. Defaults to General/Standard.
            CellFormat.NumberFormat = noPlaceholders;

            // Only a format still at None becomes Text or Custom, so a type set earlier is kept.
            if(CellFormat.FormatType.Equals(FormatType.None) && CellFormat.NumberFormat.Contains("@"))
            {
                CellFormat.FormatType = FormatType.Text;
            }
            else if(CellFormat.FormatType.Equals(FormatType.None))
            {
                CellFormat.FormatType = FormatType.Custom;
            }
        }

        /// <summary>
        /// Returns the decimal count, or -1 when none can be given: null input, date or text, or
        /// content that does not parse. Other formats count the first run of zeros after a point:
        /// "#,##0.000" gives 3, a format without ".0" gives 0.
        /// </summary>
        private int FindNumberOfDecimals(string stringWithDecimals)
        {
            if (stringWithDecimals == null) return -1;

            // The sign is dropped so a negative fraction such as -0.5 does not print an extra
            // character and raise the count.
            if (stringWithDecimals.StartsWith("-")) {
                stringWithDecimals = stringWithDecimals.Substring (1);
            }

            if (CellFormat.FormatType.Equals(FormatType.Date) || CellFormat.FormatType.Equals(FormatType.Text))
            {
                return -1;
            }

            // Example: content "-12.345" loses its sign, 12.345 minus its whole part 12 leaves
            // 0.345, printed as "0.345": five characters less the two of "0." gives 3. Parsing
            // uses the current culture, printing the invariant culture.
            if (CellFormat.FormatType.Equals(FormatType.Standard))
            {
                // In case of a general type, we attempt to convert the string to a number.
                decimal content;
                if (Decimal.TryParse(stringWithDecimals, out content))
                {
                    // We want to get rid of the integers behind the comma
                    decimal reducedContent = content - Math.Truncate(content);
                    // We convert it back to a string
                    string reducedString = reducedContent.ToString(CultureInfo.InvariantCulture);
                    // And count the number of elements after the decimal point; a whole number prints as "0".
                    return reducedString.Contains('.') ? reducedString.Count() - 2 : 0;
                }
                // We cannot convert the string to a number, or determine the number of decimals. Won't be used anyway.
                return -1;
            }
            else
            {
                // Other number formats. 
                Match moreThanZero = Regex.Match(stringWithDecimals, RegexPatterns.DecimalsPattern);
                // Subtract one because the first character is a "." (this is a decimal point on this location) and not a decimal.
                if (moreThanZero.Success)
                    return moreThanZero.Value.Length - 1;
                // No decimals in the format.
                return 0;
            }
        }

        /// <summary>
        /// Cells with the same R1C1 formula join one sibling class; the first cell added is the one
        /// whose references and functions the others borrow.
        /// </summary>
        internal void AnalyzeSiblings(string formulaR1C1)
        {
            // See if there already is a sibling class present in the worksheet, and add the cell to the sibling. Else, create the class and add the cell to it.
            SiblingClass foundClass = this.Worksheet.SiblingClasses.FirstOrDefault(x => x.R1C1 == formulaR1C1);

            if (foundClass == null)
            {
                var cl = new SiblingClass(Worksheet, formulaR1C1);
                this.SiblingClass = cl;
                cl.Cells.Add(this);
                Worksheet.SiblingClasses.Add(cl);
            }
            else
            {
                foundClass.Cells.Add(this);
                this.SiblingClass = foundClass;
            }
        }

        /// <summary>
        /// Only the first cell from a Sibling Class needs to be parsed because all other cells in the same class reference precedents with the same relative offset.
        /// In the information stored in the references in the cell, we store the relative offset (in rows or columns) instead of the absolute location of the precedents,
        /// to prevent the need for more parsing.
        /// </summary>
        public void InferSiblingPrecedents()
        {
            // The first cell of the class must already carry its parsed references. Offsets are
            // relative to it: with the first cell in C2 and this cell in E5, references move 2
            // columns and 3 rows.
            var first = SiblingClass.Cells.First();
            int columndifference = Location.Column - first.Location.Column;
            int rowdifference = Location.Row - first.Location.Row;

            foreach (var reference in first.ReferencedCellsOrRanges)
            {
                ReferencedCellsOrRanges.Add(reference.Transfer(columndifference, rowdifference));
            }
        }

        /// <summary>
        /// The analyzer determines whether something is a precedent or an actual reference. This method transforms the information provided by 
        /// the analyzer into a reference or timed precedent. 
        /// </summary>
        /// <param name="references">The parser object holding the information about the reference.</param>
        public void CreateLinks(List<ParserReference> references)
        {
            Reference reference;
            foreach (var parserRef in references)
            {
                if (parserRef.Worksheet == null) // default worksheet, belonging to current worksheet.
                {
                    // Writes into the parser object itself, so the caller's list keeps the sheet
                    // name afterwards.
                    parserRef.Worksheet = Worksheet.Name;
                }

                if (parserRef.ReferenceType == ReferenceType.NamedRangeRef)
                {
                    // Named ranges reuse the Reference object from the spreadsheet-wide lookup,
                    // and its Cell is pointed at this cell.
                    Worksheet.Spreadsheet.NamedRangesLookup.TryGetValue(parserRef.Name, out reference);
                    // An unknown name is skipped; references listed after it are still added.
                    if (reference == null) continue; // unknown name
                    reference.Cell = this;
                }
                else
                {
                    reference = new Reference(this, parserRef.ReferenceType, parserRef.Worksheet, parserRef.LastWorksheet, parserRef.FileName, parserRef.LocationString, parserRef.Name, parserRef.MinLocation, parserRef.MaxLocation);
                }
                reference.CountLinks();
                ReferencedCellsOrRanges.Add(reference);
            }

        }


        /// <summary>
        /// Checks if the cell is an indirect reference. Such references are determined through the textual string representation of the cell.
        /// </summary>
        /// <returns>True or false</returns>
        public bool IsIndirect()
        {
            return Worksheet.Spreadsheet.Parser.IsIndirect(Formula);
        }

        /// <summary>
        /// Get's the DataBlock of the cell.
        /// </summary>
        /// <returns>The datablock if not null, otherwise null</returns>
        public DataBlock GetContainingDataBlock()
        {
            if (Worksheet.DataBlocks == null)
            {
                return null;
            }
            foreach (var db in Worksheet.DataBlocks)
            {
                if (db.Contains(Location.Column, Location.Row))
                {
                    return db;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all the precedents as a HashSet. Immediate direct precedents, not precedents of precedents. 
        /// All cells referenced as reference or TimedPrecedent are counted.
        /// If a range is referenced only the actual referenced values will be counted.
        /// </summary>
        /// <returns>A HashSet with Cells that are the cells of this direct precedent.</returns>
        public HashSet<Cell> GetPrecedents()
        {
            if (_precedents == null)
            {
                // Built once and cached. References added afterwards by CreateLinks or
                // InferSiblingPrecedents are not reflected, so links must be complete before the
                // first call here, or before GetPathDepth, HasCircularDependency or GetDependents.
                _precedents = new HashSet<Cell>(ReferencedCellsOrRanges.SelectMany(x => x.ReferencedCells));
            }
            return _precedents;
        }

        /// <summary>
        /// Gets all the dependents as a HashSet. Immediate direct dependents, not dependents of dependents.
        /// All cells that reference this cell as reference or TimedPrecedents are counted.
        /// </summary>
        /// <returns></returns>
        public List<Cell> GetDependents()
        {
            if (!CalculatedDependents) {
                // Scans every cell of the spreadsheet and calls GetPrecedents on each, so the
                // first call here also fixes the precedent cache of every cell. The result stays
                // cached until CalculatedDependents is cleared.
                Dependents = Worksheet.Spreadsheet.AllCellsOfThisSpreadsheet()
                    .Where(c => c.GetPrecedents().Contains(this))
                    .ToList();
                CalculatedDependents = true;
            }
            return Dependents;
        }

        /// <summary>
        /// Calculates the depth of the cell. A cell that is a constant has depth 0, a cell that is a formula with only constants has depth 1 etc.
        /// </summary>
        /// <returns>The calculated depth of the cell.</returns>
        public int GetPathDepth()
        {
            // -1 means not yet computed and -2 means a circular dependency; any other value is the
            // cached depth.
            if (pathDepth != -1)
                return pathDepth;

            if (HasCircularDependency())
            {
                pathDepth = -2;
                return pathDepth;
            }

            HashSet<Cell> precedents = this.GetPrecedents();

            if (precedents == null || precedents.Count() == 0)
            {
                pathDepth = 0;
                return 0;
            }
            // Self is excluded from the maximum. The cycle check above already returned -2 for any
            // cell on or behind a cycle, so this recursion ends. Example: B1 a constant (0), C1 =
            // B1*2 (1), A1 = B1 + C1 gets 2.
            int newPathDepth = precedents.Where(y => y != this).Max(x => x.GetPathDepth()) + 1;
            pathDepth = newPathDepth;
            return pathDepth;
        }

        /// <summary>
        /// Determines whether this cell exists in a test context.
        /// </summary>
        /// <returns></returns>
        public bool IsTest()
        {
            return this.Worksheet.Spreadsheet.Parser.IsTestFormula(this.Formula);
        }

        /// <summary>
        /// Gets all the indirect and direct cells referenced by this cell.
        /// </summary>
        /// <returns></returns>
        public List<Cell> GetTransitivePrecedents()
        {
            // Checked first because the recursion below has no cycle guard of its own.
            if (HasCircularDependency())
            {
                throw new AnalyzerException("Circular dependency detected on cell " +
                                            this.GetLocationIncludingSheetnameString());
            }
            if (_precedentsTransitive == null)
            {
                try
                {
                    _precedentsTransitive = new List<Cell>();
                    HashSet<Cell> precedents = this.GetPrecedents();
                    _precedentsTransitive.AddRange(precedents);
                    foreach (Cell c in precedents)
                    {
                        _precedentsTransitive.AddRange(c.GetTransitivePrecedents());
                    }
                    // Cells reached along several paths appear only once, in order of first
                    // appearance.
                    _precedentsTransitive = _precedentsTransitive.Distinct().ToList();
                }
                catch (Exception)
                {
                    // Clearing the cache on failure keeps a half-filled list from being returned
                    // by a later call.
                    _precedentsTransitive = null;
                    throw;
                }
            }
            return _precedentsTransitive;
        }

        public bool HasCircularDependency()
        {
            if (_hasCircularDependency != null)
            {
                return _hasCircularDependency.HasValue && _hasCircularDependency.Value;
            }

            // Marked true before the precedents are visited, so a cell met again while its own
            // check is still running reports true and the recursion stops instead of looping. The
            // result is cached for good, and a cell that only depends on a cycle also reports
            // true. Recursion goes as deep as the longest precedent chain.
            _hasCircularDependency = true;

            HashSet<Cell> precedents = this.GetPrecedents();
            foreach (Cell c1 in precedents)
            {
                if (c1.HasCircularDependency())
                    return true;
            }
            // Reached only when no precedent reported a cycle.
            _hasCircularDependency = false;
            return false;
        }
    }
}
