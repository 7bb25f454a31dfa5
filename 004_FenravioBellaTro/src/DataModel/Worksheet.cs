/*
 * Worksheet holds one sheet of a workbook read through GemBox and lets analysis passes walk it.
 * UpdateWorksheet copies visibility, rows, columns, charts and cells from an ExcelWorksheet.
 * ExtractCells calls ReadCell for each allocated cell; ReadCell builds Cell objects, parses
 * formulas with a FormulaAnalyzer shared by the whole sheet, and registers values in the
 * spreadsheet's ValuesLookup. Later steps (AllFormulaCells, DetermineDataBlocks, UnrollRange) work
 * on the filled Cells dictionary and on LowerRightCellLocation, which only ExtractCells assigns,
 * so UpdateWorksheet must run before them. The Accept overloads let risk analyzers walk the sheet
 * and its children, and let preprocessors handle the sheet alone. GetCharts and GetPivots read raw
 * XML from an unzipped xlsx copy in the temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Fenravio.Parsing;
using Fenravio.Util;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.Utils;
using NLog;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// Encapsulates an excel sheet.
    /// </summary>
    public class Worksheet : IVisitable
    {
        /// <summary>
        /// Only the constructor that takes a Spreadsheet assigns this, so a sheet built with the
        /// parameterless constructor cannot parse formulas in ReadCell. The one instance is reused
        /// for every formula cell of the sheet: ReadCell parses a formula and then reads the
        /// results back from it.
        /// </summary>
        private readonly FormulaAnalyzer _formulaAnalyzer;

        /// <summary>
        /// Lazy cache for AllFormulaCells. It is filled on the first call and never refreshed, so
        /// cells added to Cells afterwards are not part of the returned list.
        /// </summary>
        private List<Cell> _formulaCells;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="Worksheet"/> class.
        /// </summary>
        public Worksheet()
        {
            // Every collection starts out empty rather than null, so Accept and the lookups work
            // on a fresh sheet. DataBlocks stays null until DetermineDataBlocks assigns it.
            IsExternal = false;
            Columns = new List<Column>();
            Rows = new List<Row>();
            // Keys are Location.ToString() strings. GetCell and GetOrCreateEmptyCell both rely on
            // this key format.
            Cells = new Dictionary<string, Cell>();
            SiblingClasses = new HashSet<SiblingClass>();
            Charts = new List<Chart>();
            PivotTables = new List<PivotTable>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Worksheet" /> class.
        /// </summary>
        /// <param name="spredsheet">The spredsheet.</param>
        /// <param name="name">The name of the worksheet.</param>
        public Worksheet(Spreadsheet spredsheet, string name = null) : this()
        {
            // Chaining to the parameterless constructor first creates the empty collections; this
            // constructor then adds the members that need the owning spreadsheet.
            Spreadsheet = spredsheet;
            Name = name;
            // These two lists are created only here. They stay null on a sheet made with the
            // parameterless constructor.
            WorksheetConnections = new List<SheetConnection>();
            IndirectFormulas = new List<Cell>();
            
            // spredsheet is dereferenced here, so passing null throws before the sheet is usable.
            _formulaAnalyzer = new FormulaAnalyzer(Spreadsheet.Parser);
        }

        /// <summary>
        /// Gets or sets the worksheet identifier.
        /// </summary>
        /// <value>The worksheet identifier.</value>
        public long? WorksheetId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the spreadsheet.
        /// </summary>
        /// <value>The spreadsheet.</value>
        public Spreadsheet Spreadsheet { get; set; }

        /// <summary>
        /// Gets the siblingclasses.
        /// </summary>
        /// <value>The siblingclasses.</value>
        public ISet<SiblingClass> SiblingClasses { get; private set; }

        /// <summary>
        /// Gets or sets the charts.
        /// </summary>
        /// <value>The charts.</value>
        public List<Chart> Charts { get; set; }
        /// <summary>
        /// Gets or sets the pivot tables.
        /// </summary>
        /// <value>The pivot tables.</value>
        public List<PivotTable> PivotTables { get; set; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        public global::BellaTro.Domain.Worksheet.VisibilityType Visibility { get; private set; }

        /// <summary>
        /// Gets the data blocks.
        /// </summary>
        /// <value>The data blocks.</value>
        public List<DataBlock> DataBlocks { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is external.
        /// </summary>
        /// <value><c>true</c> if this instance is external; otherwise, <c>false</c>.</value>
        public bool IsExternal { get; set; }

        /// <summary>
        /// Gets the cells.
        /// </summary>
        /// <value>The cells.</value>
        public Dictionary<string, Cell> Cells { get; private set; }

        /// <summary>
        /// Gets or sets the rank.
        /// </summary>
        /// <value>The rank.</value>
        public int Rank { get; set; }

        /// <summary>
        /// Gets the indirect formulas.
        /// </summary>
        /// <value>The indirect formulas.</value>
        public List<Cell> IndirectFormulas { get; private set; }
        /// <summary>
        /// Gets the worksheet connections.
        /// </summary>
        /// <value>The worksheet connections.</value>
        public List<SheetConnection> WorksheetConnections { get; private set; }

        /// <summary>
        /// Gets or sets the lower right cell location.
        /// </summary>
        /// <value>The lower right cell location.</value>
        public Location LowerRightCellLocation { get; set; }

        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>The columns.</value>
        public IList<Column> Columns { get; set; }
        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>The rows.</value>
        public IList<Row> Rows { get; set; }

        /// <summary>
        /// The ranges lookup
        /// </summary>
        public Dictionary<Tuple<Location, Location>, List<Cell>> RangesLookup = new Dictionary<Tuple<Location, Location>, List<Cell>>();

        /// <summary>
        /// Accepts the specified analyzers.
        /// </summary>
        /// <param name="analyzers">The analyzers.</param>
        public void Accept(IList<SmellAnalyzer.SmellAnalyzer.IRiskAnalyzer> analyzers)
        {
            // Analyze risk for worksheet
            foreach (var analyzer in analyzers)
            {
                // Sheet-level risk is calculated first. Then the analyzers are handed down to
                // rows, columns, sibling classes and finally every cell, in that order.
                analyzer.CalculateRisk(this);
            }

            foreach (var row in Rows)
            {
                row.Accept(analyzers);
            }
            foreach (var column in Columns)
            {
                column.Accept(analyzers);
            }
            foreach (var siblingClass in SiblingClasses)
            {
                siblingClass.Accept(analyzers);
            }
            // Cells are visited in the enumeration order of the dictionary, not in row or column
            // order.
            foreach (var cell in Cells.Select(x => x.Value))
            {
                cell.Accept(analyzers);
            }
        }

        /// <summary>
        /// Accepts the specified preprocessors.
        /// </summary>
        /// <param name="preprocessors">The preprocessors.</param>
        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
            foreach (var preprocessor in preprocessors)
            {
                // Preprocessors receive only the sheet. Unlike the analyzer overload, nothing is
                // passed on to rows, columns or cells, so each preprocessor walks whatever it
                // needs by itself.
                preprocessor.ProcessWorksheet(this, container, config);
            }
        }

        /// <summary>
        /// Gets the cell with the specified location.
        /// </summary>
        /// <param name="locationString">The location of the cell.</param>
        /// <returns>the cell at the given location. Null if no cell is found.</returns>
        public Cell GetCell(String locationString)
        {
            Cell c;
            // TryGetValue leaves c null when the key is absent, which makes null the "no cell"
            // result. A null key makes the dictionary throw ArgumentNullException.
            Cells.TryGetValue(locationString, out c);
            return c;
        }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <param name="j">The j.</param>
        /// <returns>Cell.</returns>
        public Cell GetCell(int i, int j)
        {
            // Callers in this class pass the column first and the row second, matching the
            // Location(column, row) order. The string produced must match the Location.ToString()
            // keys of Cells for a lookup to hit.
            return this.GetCell(AuxConverter.ConvertToStr(i, j)) as Cell;
        }

        /// <summary>
        /// Creates a new (empty) cell at the given location. Values, formulas, etc., need to be filled in by the caller.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>Cell.</returns>
        public Cell GetOrCreateEmptyCell(Location location)
        {
            // Uses the same key format as the dictionary, so an existing cell is returned
            // unchanged and repeated calls yield the same instance.
            var locationString = location.ToString();
            var cell = GetCell(locationString);
            if (cell == null)
            {
                // The new cell has CellType.Unknown and no value. ReadCell follows up with
                // SetValues and DetermineCellType to give it a real type.
                cell = new Cell(this, location, null, null, null, CellType.Unknown, null, null, false);
                Cells.Add(locationString, cell);
            }
            return cell;
        }

        /// <summary>
        /// Updates the worksheet.
        /// </summary>
        /// <param name="inputSheet">The excel work sheet.</param>
        /// <param name="connectionMap">if set to <c>true</c> [connection map].</param>
        /// <param name="precedentsForAllSiblings"></param>
        public void UpdateWorksheet(ExcelWorksheet inputSheet, bool connectionMap, bool precedentsForAllSiblings)
        {
            // External sheets are skipped entirely: visibility, rows, columns, charts, cells and
            // LowerRightCellLocation keep their previous values.
            if (!IsWorksheetProcessable())
                return;

            // The logged row count is the raw GemBox count; ExtractCells may read fewer rows
            // because of the configured row cap.
            Log.Trace("{0}: sheet #{1}, {2}; analyzing {3} rows. ", Spreadsheet.Filename, Rank, Name, inputSheet.Rows.Count);

            // The GemBox enum is cast to the domain enum by numeric value, so the two enums must
            // keep matching underlying values.
            Visibility = (global::BellaTro.Domain.Worksheet.VisibilityType)inputSheet.Visibility;
            // Rows and columns are extracted before the cells. ExtractCells then sets
            // LowerRightCellLocation, which UnrollRange and DetermineDataBlocks read.
            ExtractRowsAndColumns(inputSheet);
            ExtractCharts(inputSheet);
            ExtractCells(inputSheet, connectionMap, precedentsForAllSiblings);
        }

        /// <summary>
        /// Determines the connection thickness between this worksheet and a given worksheet.
        /// </summary>
        /// <param name="connectedSheet">The connected sheet.</param>
        /// <returns>The connection thickness.</returns>
        public int ConnectionThickness(Worksheet connectedSheet)
        {
            // Connections are matched by sheet name rather than by reference, and the first match
            // wins. The method returns 0 when this sheet has no connection to the given one.
            var sheetConnection = WorksheetConnections.FirstOrDefault(x => x.ConnectedSheet.Name == connectedSheet.Name);
            return sheetConnection == null ? 0 : sheetConnection.Thickness;
        }

        /// <summary>
        /// Gets all formula cell in the excelWorkSheet.
        /// </summary>
        /// <returns>List&lt;Cell&gt;.</returns>
        public List<Cell> AllFormulaCells()
        {
            // Returns the cached list as it is, including when it is empty.
            if (_formulaCells != null)
            {
                return _formulaCells;
            }
            _formulaCells = Cells.Values.Where(cell => cell.IsFormula).ToList();
            return _formulaCells;
        }

        /// <summary>
        /// Splits a range string (e.g., A1:B2) to a list of strings representing atomic references (e.g., A1,A2,B1,B2).
        /// </summary>
        /// <param name="formula">The range formula.</param>
        /// <returns>Unrolled range formula</returns>
        public ArrayList UnrollRange(string formula)
        {
            // Entries are strings such as "B3", or "Sheet2!B3" when the input names another sheet.
            var stringReference = new ArrayList();
            string range1, range2;

            // With no colon, the single reference becomes both ends, so "C5" unrolls to just C5.
            var splitIndex = formula.IndexOf(':');
            if (splitIndex == -1)
            {
                range1 = formula;
                range2 = formula;
            }
            else
            {
                range1 = formula.Substring(0, splitIndex);
                range2 = formula.Substring(splitIndex + 1, formula.Length - splitIndex - 1);
            }

            var sheetRange = false;
            var sheetName = "";
            long maxNumSheetRows;

            //If the range refers to another worksheet we need to determine the number of rows of that worksheet
            if (range1.Contains("!"))
            {
                // For "Sheet2!A1:B3", exclCharIndex is 7, sheetName is "Sheet2", and only the part
                // before the colon is checked for a sheet prefix and stripped of it.
                var exclCharIndex = range1.IndexOf("!", StringComparison.Ordinal) + 1;
                sheetName = range1.Substring(0, exclCharIndex - 1);
                var connectedWS = Spreadsheet.Worksheets.FirstOrDefault(x => x.Name == sheetName);
                
                //If the sheet is not found, set to 100.
                if (connectedWS != null)
                {
                    // The named sheet must already have LowerRightCellLocation set, that is, its
                    // cells must have been extracted. Its row count then caps how far the range
                    // unrolls.
                    maxNumSheetRows = connectedWS.LowerRightCellLocation.Row;
                }
                else
                {
                    maxNumSheetRows = 100; // Set to 100, since that'll reduce memory usage.
                }

                // When there is no colon, both ends hold the same prefixed text, so both become
                // the bare reference. For "Sheet2!C5", both become "C5".
                if (range1 == range2)
                { 
                    range1 = range1.Substring(exclCharIndex, range1.Length - exclCharIndex);
                    range2 = range1;
                }
                else
                {
                    range1 = range1.Substring(exclCharIndex, range1.Length - exclCharIndex);
                }
                // Marks that every generated reference is given the "sheetName!" prefix again
                // below.
                sheetRange = true;
            }
            else
            {
                // Same-sheet ranges are capped by this sheet's row count as set by ExtractCells.
                maxNumSheetRows = LowerRightCellLocation.Row;
            }

            Location loc1;
            Location loc2;
            //If range is a column
            if (range1.Length == 1 && range2.Length == 1)
            {
                loc1 = AuxConverter.ConvertToInt(range1 + "1");
                loc2 = AuxConverter.ConvertToInt(range2 + maxNumSheetRows);
            }
            else
            {
                loc1 = AuxConverter.ConvertToInt(range1);
                loc2 = AuxConverter.ConvertToInt(range2);
            }

            // The column loop is the outer one, so references come out column by column: A1:B2
            // gives A1, A2, B1, B2.
            for (var i = loc1.Column; i <= loc2.Column; i++)
            {
                // The cap also applies to explicit ranges, so a range reaching past the
                // maxNumSheetRows rows stops at the last of them.
                for (var j = loc1.Row; j <= Math.Min(loc2.Row, maxNumSheetRows - 1); j++)
                {
                    var newRef = new Location(i, j).ToString();
                    if (sheetRange)
                    {
                        // The original sheet name is restored, so references into another sheet
                        // keep pointing there.
                        newRef = sheetName + "!" + newRef;
                    }

                    stringReference.Add(newRef);
                }
            }

            return stringReference;
        }

        /// <summary>
        /// Determines the data blocks.
        /// </summary>
        public void DetermineDataBlocks()
        {
            // An empty sheet returns early, so DataBlocks keeps whatever it held before; that is
            // null if the method never ran.
            if (Cells.Count == 0)
                return;

            // LowerRightCellLocation holds counts from ExtractCells, so maxColumn and maxRow are
            // exclusive bounds on zero-based indexes.
            var lowerRight = LowerRightCellLocation;
            var maxColumn = lowerRight.Column;
            var maxRow = lowerRight.Row;

            var currentColumn = 0;
            // Each call replaces the list, so blocks from an earlier call are discarded.
            DataBlocks = new List<DataBlock>();

            while (currentColumn < maxColumn)
            {
                var currentRow = 0;
                while (currentRow < maxRow)
                {
                    var startCell = GetCell(currentColumn, currentRow);
                    if (startCell != null)
                    {
                        var containingAlready = startCell.GetContainingDataBlock();
                        // A block starts only at a non-empty cell that GetContainingDataBlock does
                        // not already place in a block. This keeps cells from earlier blocks from
                        // starting a new one.
                        if (containingAlready == null && startCell.CellType != CellType.Empty)
                        {
                            // Data Block further than one cell in size
                            var addBlock = new DataBlock {MinColumn = currentColumn, MinRow = currentRow, MaxColumn = currentColumn, MaxRow = currentRow, SheetName = startCell.Worksheet.Name};
                            // The block starts as the single start cell. Each pass tries to grow
                            // it by one row down, one row up, one column right and one column
                            // left, and passes repeat until none of the four sides grows.
                            var searchDirections = true;
                            // Defrag data block
                            while (searchDirections)
                            {
                                searchDirections = false;
                                var atleastOneCell = false;

                                //move down
                                if (addBlock.MaxRow < maxRow - 1)
                                {
                                    for (var i = addBlock.MinColumn; i <= addBlock.MaxColumn; i++)
                                    {
                                        var cell = GetCell(i, addBlock.MaxRow + 1);
                                        if (cell != null)
                                        {
                                            var containingBlock = cell.GetContainingDataBlock();
                                            if (cell.CellType != CellType.Empty && containingBlock == null)
                                            {
                                                // A single non-empty, unassigned cell anywhere along
                                                // the edge is enough to grow the whole side. For
                                                // non-empty cells at (0,0), (0,1) and (1,1), the
                                                // block first grows down to row 1 and then right to
                                                // column 1, even though (1,0) is empty.
                                                atleastOneCell = true;
                                            }
                                        }
                                    }
                                    if (atleastOneCell)
                                    {
                                        addBlock.MaxRow++;
                                        searchDirections = true;
                                    }
                                }

                                //move up
                                if (addBlock.MinRow > 0)
                                {
                                    // The flag is reset before each direction so that a hit found
                                    // below does not also grow the block upward.
                                    atleastOneCell = false;
                                    for (var i = addBlock.MinColumn; i <= addBlock.MaxColumn; i++)
                                    {
                                        var cell = GetCell(i, addBlock.MinRow - 1);
                                        if (cell != null)
                                        {
                                            var containingBlock = cell.GetContainingDataBlock();

                                            if (cell.CellType != CellType.Empty && containingBlock == null)
                                            {
                                                atleastOneCell = true;
                                            }
                                        }
                                    }
                                    if (atleastOneCell)
                                    {
                                        addBlock.MinRow--;
                                        searchDirections = true;
                                    }
                                }

                                //move right
                                if (addBlock.MaxColumn < maxColumn - 1)
                                {
                                    // Right and left checks scan the block's current row span,
                                    // which may already include rows added earlier in the same
                                    // pass.
                                    atleastOneCell = false;
                                    for (var i = addBlock.MinRow; i <= addBlock.MaxRow; i++)
                                    {
                                        var cell = GetCell(addBlock.MaxColumn + 1, i);
                                        if (cell != null)
                                        {
                                            var containingBlock = cell.GetContainingDataBlock();

                                            if (cell.CellType != CellType.Empty && containingBlock == null)
                                            {
                                                atleastOneCell = true;
                                            }
                                        }
                                    }
                                    if (atleastOneCell)
                                    {
                                        addBlock.MaxColumn++;
                                        searchDirections = true;
                                    }
                                }

                                //move left
                                if (addBlock.MinColumn > 0)
                                {
                                    atleastOneCell = false;
                                    for (var i = addBlock.MinRow; i <= addBlock.MaxRow; i++)
                                    {
                                        var cell = GetCell(addBlock.MinColumn - 1, i);
                                        if (cell != null)
                                        {
                                            var containingBlock = cell.GetContainingDataBlock();

                                            if (cell.CellType != CellType.Empty && containingBlock == null)
                                            {
                                                atleastOneCell = true;
                                            }
                                        }
                                    }
                                    if (atleastOneCell)
                                    {
                                        addBlock.MinColumn--;
                                        searchDirections = true;
                                    }
                                }
                            }

                            // The top-left corner may have no Cell when the block grew up or left
                            // around an absent position, so first can be null.
                            var first = GetCell(addBlock.MinColumn, addBlock.MinRow);


                            if (first != null && (addBlock.MinColumn == addBlock.MaxColumn && addBlock.MinRow == addBlock.MaxRow && first.CellType == CellType.Empty))
                            {
                                //somehow the block only contains an empty cell
                            }
                            else
                            {
                                // Positions are gathered column by column, and an absent position
                                // adds a null entry, so Cells can hold nulls and always has
                                // (columns × rows) entries.
                                addBlock.Cells = new List<Cell>();
                                for (var i = addBlock.MinColumn; i <= addBlock.MaxColumn; i++)
                                {
                                    for (var j = addBlock.MinRow; j <= addBlock.MaxRow; j++)
                                    {
                                        addBlock.Cells.Add(GetCell(i, j));
                                    }
                                }

                                // A top-left cell holding a plain value, such as a header label,
                                // names the block. Otherwise the block is named from its corner
                                // address, for example "Block " followed by the converted (0, 0)
                                // address.
                                if (first != null && (first.CellType != CellType.Formula && first.CellType != CellType.Empty))
                                {
                                    addBlock.Name = first.Content;
                                }
                                else
                                {
                                    addBlock.Name = "Block " + AuxConverter.ConvertToStr(addBlock.MinColumn, addBlock.MinRow);
                                }

                                DataBlocks.Add(addBlock);
                            }
                        }
                    }
                    currentRow++;
                }
                currentColumn++;
            }
        }

        /// <summary>
        /// Fills the data block cells.
        /// </summary>
        /// <param name="block"></param>
        public void FillDataBlockCells(DataBlock block)
        {
            // Cells are gathered in the same column-by-column order that DetermineDataBlocks uses;
            // absent positions add null entries.
            var outp = new List<Cell>();
            int currentRow = block.MinRow;
            int currentCol = block.MinColumn;
            // The do-while always adds at least one entry and needs MinRow <= MaxRow and MinColumn
            // <= MaxColumn to terminate. For columns 0–1 and rows 2–3 it visits (0,2), (0,3),
            // (1,2), (1,3).
            do
            {
                outp.Add(GetCell(currentCol, currentRow));
                // Reaching MaxRow wraps back to MinRow and moves to the next column.
                if (currentRow == block.MaxRow)
                {
                    currentRow = block.MinRow;
                    currentCol++;
                }
                else
                {
                    currentRow++;
                }
            } while (currentCol <= block.MaxColumn);

            block.Cells = outp;
        }

        /// <summary>
        /// Gets the hidden formula cells.
        /// </summary>
        /// <returns>List&lt;Cell&gt;.</returns>
        public List<Cell> GetHiddenFormulaCells()
        {
            // Unlike AllFormulaCells, nothing is cached, so each call reflects the current Cells.
            var hiddenCells = Cells.Values.Where(cell => cell.IsFormula && cell.IsHidden).ToList();
            return hiddenCells;
        }

        /// <summary>
        /// Extracts rows and columns.
        /// </summary>
        /// <param name="inputSheet">The input sheet.</param>
        public void ExtractRowsAndColumns(ExcelWorksheet inputSheet)
        {
            // Rows is replaced on every call, while the loop below appends to Columns, so a second
            // call adds the columns again.
            Rows = inputSheet.Rows.Select(r => new Row { Worksheet = this, Index = r.Index, IsHidden = r.Hidden }).ToList();

            // Columns are numbered 0 up to the used-column count. CalculateMaxUsedColumns is
            // evaluated again in every check of the loop condition.
            for (var i = 0; i < inputSheet.CalculateMaxUsedColumns(); i++)
            {
                Columns.Add(new Column { Worksheet = this, Index = i, IsHidden = inputSheet.Columns[i].Hidden });
           }
        }

        /// <summary>
        /// Extracts the charts.
        /// </summary>
        /// <param name="inputSheet">The input sheet.</param>
        public void ExtractCharts(ExcelWorksheet inputSheet)
        {
            // One Chart is added per GemBox chart, with only its title and mapped type. ChartId
            // and Location are filled only by the separate objects that GetCharts builds.
            foreach (var gemboxChart in inputSheet.Charts)
            {
                var chart = new Chart { Title = gemboxChart.Title.DisplayText, Type = GemboxUtils.GetChartType(gemboxChart.ChartType) };
                Charts.Add(chart);
            }
        }

        /// <summary>
        /// Extracts the cells.
        /// </summary>
        /// <param name="inputSheet">The input sheet.</param>
        /// <param name="connectionMap">if set to <c>true</c> [connection map].</param>
        /// <param name="precedentsForAllSiblings"></param>
        public void ExtractCells(ExcelWorksheet inputSheet, bool connectionMap, bool precedentsForAllSiblings)
        {
            // The row count is capped by the application-wide AnalysisMaxRows setting, so rows
            // past the cap are never read.
            int rowsCount = Math.Min(inputSheet.Rows.Count, global::BellaTro.Infrastructure.AppUtils.AppWideConfig.AnalysisConfig.AnalysisMaxRows);
            // columnsCount holds the largest allocated-cell count seen so far and becomes the
            // width of LowerRightCellLocation.
            for (int rowIndex = 0, columnsCount = 0; rowIndex < rowsCount; rowIndex++)
            {
                var row = inputSheet.Rows[rowIndex];
                var colsCount = row.AllocatedCells.Count;
                if (colsCount > columnsCount)
                {
                    //set the columns count of the max column which is found
                    columnsCount = colsCount;
                }

                for (var index = 0; index < colsCount; index++)
                {
                    try
                    {
                        // ReadCell takes the row index first and the column index second.
                        ReadCell(inputSheet, connectionMap, precedentsForAllSiblings, rowIndex, index);
                    }
                    catch (InvalidDataException e)
                    {
                        // The cell is identified as "file::sheet!location" for the log.
                        var identification = Spreadsheet.Filename + "::" + inputSheet.Name + "!" + new Location(index, rowIndex);
                        // Parse failures are logged and the cell is skipped, so one bad cell does
                        // not stop the rest of the sheet.
                        Log.Error("Parse failure in: {0}: {1}", identification, e.Message);
                    }
                    catch (Exception e)
                    {
                        var identification = Spreadsheet.Filename + "::" + inputSheet.Name + "!" + new Location(index, rowIndex);
                        Log.Error("Unexpected failure in: {0}: {1}\n{2}", identification, e.Message, e);
                        // Any other exception is logged and rethrown, which ends extraction of the
                        // whole sheet.
                        throw;
                    }
                }
                //update the lower right cell location of the current worksheet
                LowerRightCellLocation = new Location(columnsCount, rowsCount);
            }
        }

        #region charts
        /// <summary>
        /// Gets the charts.
        /// </summary>
        /// <returns>ArrayList.</returns>
        public ArrayList GetCharts()
        {
            // Only files whose extension compares equal to "xlsx" are read; every other file gets
            // null rather than an empty list.
            if (AuxFiles.Extension(Spreadsheet.Filename) == "xlsx")
            {
                // The whole workbook is unzipped into a temp folder named after the file without
                // its extension, and the package parts are read from there.
                var path = Path.GetTempPath() + AuxFiles.FilenameWithoutExtension(Spreadsheet.Filename);
                XlsxReader.UnzipFile(Spreadsheet.Path + "\\" + Spreadsheet.Filename, path);

                // Rank is used as the sheet part's file number, so it must match the numbering of
                // the sheet files inside the package.
                var sheetId = Rank;
                var chartIds = new ArrayList();
                var dirpath = "xl\\worksheets\\sheet" + sheetId + ".xml";

                try
                {
                    // The stream is closed through the reader, because CloseInput is set.
                    FileStream inputStream = new FileStream(Path.Combine(path, dirpath), FileMode.Open, FileAccess.Read);

                    using (var reader = System.Xml.XmlReader.Create(inputStream, new System.Xml.XmlReaderSettings { CloseInput = true }))
                    {
                        reader.MoveToContent();
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                if (reader.Name == "drawing")
                                {
                                    // The drawing id is read from the element's first attribute.
                                    // Its first three characters are dropped, so "rId3" yields
                                    // "3", which is used as the drawing file number.
                                    reader.MoveToNextAttribute();
                                    var drawingId = reader.Value;
                                    chartIds.Add(drawingId.Substring(3, drawingId.Length - 3));
                                }
                            }
                        }
                    }
                    inputStream.Close();
                }
                catch
                {
                }

                var drawingChartList = new ArrayList();
                foreach (var drawingId in chartIds)
                {

                    var dirpath2 = "xl\\drawings\\drawing" + drawingId + ".xml";
                    Chart chart;

                    try
                    {
                        FileStream inputStream = new FileStream(Path.Combine(path, dirpath2), FileMode.Open, FileAccess.Read);
                        // A placeholder Chart, so that a c:chart element met before any xdr:cNvPr
                        // still has an object to fill.
                        chart = new Chart();
                        using (var reader = System.Xml.XmlReader.Create(inputStream, new System.Xml.XmlReaderSettings { CloseInput = true }))
                        {
                            reader.MoveToContent();
                            while (reader.Read())
                            {
                                // Only detect start elements.
                                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    if (reader.Name == "xdr:cNvPr")
                                    {
                                        // The title is the value of the second attribute of
                                        // xdr:cNvPr, so this depends on the attribute order in the
                                        // drawing XML.
                                        reader.MoveToNextAttribute();
                                        reader.MoveToNextAttribute();

                                        // A new Chart is started for each xdr:cNvPr, and the
                                        // following c:chart completes it.
                                        chart = new Chart { Title = reader.Value };
                                    }

                                    if (reader.Name == "c:chart")
                                    {
                                        // The chart id comes from the third attribute of c:chart,
                                        // with its first three characters removed, the same way as
                                        // the drawing id.
                                        reader.MoveToNextAttribute();
                                        reader.MoveToNextAttribute();
                                        reader.MoveToNextAttribute();

                                        var chartId = reader.Value;
                                        chart.ChartId = (chartId.Substring(3, chartId.Length - 3));
                                        // A chart joins the result only when its c:chart element
                                        // is found, so shapes without a chart reference are
                                        // dropped.
                                        drawingChartList.Add(chart);
                                    }
                                }
                            }
                        }
                        inputStream.Close();
                    }
                    catch
                    {

                    }
                }
                foreach (var drawingChart in drawingChartList)
                {
                    var chart = (Chart)drawingChart;
                    var dirpath3 = "xl\\charts\\chart" + chart.ChartId + ".xml";
                    // Unlike the two earlier stages, the chart part is opened outside the try, so
                    // a missing chart file throws out of GetCharts.
                    using (var inputStream = new FileStream(Path.Combine(path, dirpath3), FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            using (var reader = System.Xml.XmlReader.Create(inputStream))
                            {
                                reader.MoveToContent();
                                while (reader.Read())
                                {
                                    // Only detect start elements.
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        if (reader.Name == "c:plotArea")
                                        {
                                            // Two extra reads step past the start of the plot area
                                            // before the element-name checks continue.
                                            reader.Read();
                                            reader.Read();
                                        }
                                        if (reader.Name == "c:f")
                                        {
                                            reader.Read();
                                            // Each c:f text overwrites the previous one, so the
                                            // last formula reference in the chart part becomes the
                                            // chart's Location.
                                            chart.Location = reader.Value;
                                        }
                                    }
                                }
                            }
                            inputStream.Close();
                        }
                        catch
                        {

                        }
                    }
                }
                // The list holds Chart objects boxed in an ArrayList, so callers must cast each
                // entry.
                return drawingChartList;
            }
            return null;
        }

        /// <summary>
        /// Gets the pivots.
        /// </summary>
        /// <returns>ArrayList.</returns>
        public ArrayList GetPivots()
        {
            if (AuxFiles.Extension(Spreadsheet.Filename) == "xlsx")
            {

                var path = Path.GetTempPath() + AuxFiles.FilenameWithoutExtension(Spreadsheet.Filename);
                // Each call unzips the workbook again into the same temp folder that GetCharts
                // uses.
                XlsxReader.UnzipFile(Spreadsheet.Path + "\\" + Spreadsheet.Filename, path);

                //determine pivotTable drawings by means reading the relationship xml file
                var sheetId = Rank;
                var pivotIds = new ArrayList();
                // The sheet's relationship part is read to find its pivot tables, with Rank again
                // giving the sheet file number.
                var filePath = "xl\\worksheets\\_rels\\sheet" + sheetId + ".xml.rels";

                try
                {
                    FileStream inputStream = new FileStream(Path.Combine(path, filePath), FileMode.Open, FileAccess.Read);

                    using (var reader = System.Xml.XmlReader.Create(inputStream, new System.Xml.XmlReaderSettings { CloseInput = true }))
                    {
                        reader.MoveToContent();
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                if (reader.Name == "Relationship")
                                {
                                    reader.MoveToNextAttribute();
                                    reader.MoveToNextAttribute();
                                    // The third attribute of each Relationship is read as its
                                    // Target, which relies on attribute order.
                                    reader.MoveToNextAttribute();
                                    var relationship = reader.Value;
                                    // Characters 3 to 13 of a Target such as
                                    // "../pivotTables/pivotTable3.xml" are "pivotTables". A shorter
                                    // Target is skipped and the next relationships are still read.
                                    if (relationship.Length >= 14 && relationship.Substring(3, 11) == "pivotTables")
                                    {
                                        // The ".xml" suffix is removed, and the first 25
                                        // characters ("../pivotTables/pivotTable") are skipped, so
                                        // "../pivotTables/pivotTable3.xml" yields "3".
                                        relationship = relationship.Substring(0, relationship.Length - 4);
                                        pivotIds.Add(relationship.Substring(25, relationship.Length - 25));
                                    }
                                }
                            }
                        }
                    }
                    inputStream.Close();
                }
                catch
                {
                }

                var pivotTableList = new ArrayList();
                foreach (string pivotId in pivotIds)
                {

                    // A PivotTable is added for every id, even if its name or source cannot be
                    // read below.
                    var pivotTable = new PivotTable {Id = pivotId};

                    //get pivotTable name from the pivot table xml
                    var dirpath2 = "xl\\pivotTables\\pivotTable" + pivotId + ".xml";
                    // The pivot table part is opened outside the try, so a missing file throws out
                    // of GetPivots instead of being skipped.
                    var inputStream = new FileStream(Path.Combine(path, dirpath2), FileMode.Open, FileAccess.Read);
                    try
                    {
                        using (var reader = System.Xml.XmlReader.Create(inputStream, new System.Xml.XmlReaderSettings { CloseInput = true }))
                        {
                            reader.MoveToContent();
                            while (reader.Read())
                            {
                                // Only detect start elements.
                                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    if (reader.Name == "pivotTableDefinition")
                                    {
                                        reader.MoveToNextAttribute();
                                        reader.MoveToNextAttribute();
                                        // The name is taken from the third attribute of
                                        // pivotTableDefinition.
                                        reader.MoveToNextAttribute();
                                        var name = reader.Value;
                                        pivotTable.Name = name;
                                    }
                                }
                            }
                        }
                        inputStream.Close();
                    }
                    catch
                    {
                    }

                    //get sourceLocation from pivotCache xml
                    var dirpath3 = "xl\\pivotCache\\pivotCacheDefinition" + pivotId + ".xml";
                    var cacheStream = new FileStream(Path.Combine(path, dirpath3), FileMode.Open, FileAccess.Read);
                    try
                    {
                        using (var reader = System.Xml.XmlReader.Create(cacheStream, new System.Xml.XmlReaderSettings { CloseInput = true }))
                        {
                            reader.MoveToContent();
                            while (reader.Read())
                            {
                                // Only detect start elements.
                                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    if (reader.Name == "worksheetSource")
                                    {
                                        // SourceLocation is the value of the first attribute of
                                        // worksheetSource.
                                        reader.MoveToNextAttribute();
                                        pivotTable.SourceLocation = reader.Value;
                                    }
                                }
                            }
                        }
                        cacheStream.Close();
                    }
                    catch
                    {
                    }

                    pivotTableList.Add(pivotTable);
                }
                return pivotTableList;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Determines whether [is worksheet processable].
        /// </summary>
        /// <returns>bool.</returns>
        public bool IsWorksheetProcessable()
        {
            // A sheet is processable exactly when it is not external; UpdateWorksheet consults
            // this before reading anything.
            return !IsExternal;
        }

        /// <summary>
        /// Reads a cell.
        /// </summary>
        /// <param name="inputSheet">The input sheet.</param>
        /// <param name="connectionMap">if set to <c>true</c> [connection map].</param>
        /// <param name="precedentsForAllSiblings"></param>
        /// <param name="i">The i.</param>
        /// <param name="j">The j.</param>
        private void ReadCell(ExcelWorksheet inputSheet, bool connectionMap, bool precedentsForAllSiblings, int i, int j)
        {
            //read the cell
            var readCell = inputSheet.Cells[i, j];

            var readCellLocation = new Location(j, i);
            // DBNull stays the recorded data type when the cell has no value.
            var type = typeof(DBNull);

            var isConnectionMap = connectionMap;
            Cell cell = null;

            var numberFormat = readCell.Style.NumberFormat;
            string value;
            // An empty string is treated like a missing value, so such a cell is created only if
            // it has a formula.
            if (readCell.Value == null || readCell.Value.ToString() == "")
            {
                value = null;
            }
            else
            {
                value = readCell.Value.ToString();
                type = readCell.Value.GetType();
            }

            if (HasFormula(readCell))
            {
                //also remove the =
                var formula = readCell.Formula.Substring(1, readCell.Formula.Length - 1);

                // The R1C1 conversion takes one-based row and column numbers, so the cell at
                // zero-based (row 0, column 0) is passed as 1, 1.
                var r1c1Formula = AuxConverter.ConvertToR1C1(formula, i + 1, j + 1);

                cell = GetOrCreateEmptyCell(readCellLocation);
                cell.SetValues(value, formula, new CellFormat(numberFormat), new CellDataType(type), readCell.Style.FormulaHidden);
                cell.FormulaR1C1 = r1c1Formula;
                // The type is determined only after the values are set, and sibling analysis runs
                // only when the result is Formula.
                cell.DetermineCellType();

                //insert siblingclass within formula cells
                if (cell.CellType == CellType.Formula)
                {
                    // AnalyzeSiblings groups the cell into a sibling class by its R1C1 formula, so
                    // copies of the same relative formula share one class.
                    cell.AnalyzeSiblings(r1c1Formula);

                    // A full parse runs for the first cell of a sibling class, or for every
                    // formula cell when a connection map is wanted. Later siblings skip parsing
                    // unless precedentsForAllSiblings asks for precedents to be inferred.
                    if (isConnectionMap || cell.SiblingClass.Cells.Count == 1)
                    {
                        try
                        {
                            //parse formula for finding tokens
                            _formulaAnalyzer.Parse(cell.Formula);

                            //set tokens
                            cell.Functions = _formulaAnalyzer.GetFunctions();
                            cell.FixedNumbers = _formulaAnalyzer.GetFixedNumbers();
                            cell.IsPassing = _formulaAnalyzer.IsPassing();
                            cell.ParseTreeDepth = _formulaAnalyzer.GetParseTreeDept();
                            cell.CreateLinks(_formulaAnalyzer.References());
                        }
                        catch (AnalyzerException e)
                        {
                            // The failure is logged as a warning and the cell keeps its values and
                            // type. Any token fields set before the exception remain on the cell.
                            Log.Warn(inputSheet.Name + "!" + cell.Location + ": Link not created for " + cell.Formula + " " + e.Message);
                        }
                    }
                    else if (precedentsForAllSiblings)
                    {
                        cell.InferSiblingPrecedents();
                    }
                }
            }
            else if (value != null)
            {
                //position has no formula attached to it, just value
                cell = GetOrCreateEmptyCell(readCellLocation);
                cell.SetValues(value, null, new CellFormat(numberFormat), new CellDataType(type), readCell.Style.FormulaHidden);
                cell.DetermineCellType();
            }
            // When value is non-null, cell is always set by one of the two branches above. A
            // formula cell without a cached value gets no merged range and no lookup entry.
            if (value != null)
            {
                if (readCell.MergedRange != null)
                {
                    // GemBox's merged range indexes are copied as Location(column, row), the same
                    // order used for the cell location.
                    cell.MergedRange = new CellRange {
                        TopLeftLocation = new Location(readCell.MergedRange.FirstColumnIndex, readCell.MergedRange.FirstRowIndex),
                        LowerRightLocation = new Location(readCell.MergedRange.LastColumnIndex, readCell.MergedRange.LastRowIndex)
                    };
                }

                //add cell to lookup for values
                Multimap.Add(Spreadsheet.ValuesLookup, value, cell);
            }
        }

        /// <summary>
        /// Does the cell has a formula?
        /// </summary>
        /// <param name="formulaCell">The formula cell.</param>
        /// <returns>bool.</returns>
        private bool HasFormula(ExcelCell formulaCell)
        {
            try //normal way to catch whether a cell has a formula
            {
                // A formula that is just "=" counts as no formula.
                return formulaCell.Formula != null && !formulaCell.Formula.Equals("=");
            }
            catch (NullReferenceException)
            {
                //caused by the way the gembox library processes the formulas
            }
            catch (ArgumentException)
            {
            }
            catch (IndexOutOfRangeException)
            {

            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception e)
            {
                Log.Error("Unkown gembox {0} exception: {1}", e.GetType(), e.Message);
            }
            // Any exception while reading the formula makes the cell count as formula-free, so
            // ReadCell treats it as a plain value; only unexpected exception types are logged.
            return false;
        }

    }
}
