/*
 * Groups cells from one worksheet under an optional R1C1 string and runs risk analyzers over them.
 * Accept builds a FormulaAnalyzer from the worksheet's spreadsheet parser, parses only the first
 * cell's formula, and passes that single parsed analyzer to every risk analyzer with this class.
 * The remaining helpers derive geometry from Cells: a bounding range, min and max rows and
 * columns, and inclusive height and width. Contiguous ranges are extracted from Cells on first
 * request and cached. Cells whose content is a spreadsheet error value can also be listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.Utils;
using Fenravio.Parsing;
using Fenravio.Util;

namespace Fenravio.BellaTro.DataModel
{
    public class SiblingClass : IVisitable
    {
        /// <summary>
        /// Gets the r1C1 of the cells in the siblingcell.
        /// </summary>
        public string R1C1 { get; private set; }

        public Worksheet Worksheet { get; private set; }

        /// <summary>
        /// Cache behind ContiguousCellRanges; it is filled on first read and never cleared, so
        /// later changes to Cells are not reflected.
        /// </summary>
        private IList<CellRange> _contiguousCellRanges;

        public IList<Cell> Cells { get; set; }

        public IList<CellRange> ContiguousCellRanges
        {
            get { if (_contiguousCellRanges != null) return _contiguousCellRanges;
                    _contiguousCellRanges = this.GetCellRanges();
                    return _contiguousCellRanges;
            
            }
        }

        public SiblingClass(Worksheet worksheet, string r1C1 = null)
        {
            Worksheet = worksheet;
            R1C1 = r1C1;
            Cells = new List<Cell>();
        }

        public void Accept(IList<IRiskAnalyzer> analyzers)
        {
            // Cells[0] must exist. A first cell with a null formula leaves the analyzer unparsed,
            // but it is still handed to each risk analyzer.
            var analyzer = new FormulaAnalyzer(this.Worksheet.Spreadsheet.Parser);
            var firstCell = Cells[0];

            // An InvalidDataException from the parse or from any analyzer is swallowed and ends
            // the loop, so analyzers after the failing one do not run for this class.
            try
            {
                if (firstCell.Formula != null)
                {
                    analyzer.Parse(firstCell.Formula);
                }

                foreach (var analyzerI in analyzers)
                {
                    analyzerI.CalculateRisk(this, analyzer);
                }
            }
            catch (InvalidDataException)
            {
            }
        }
        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
        }

        public string GetRange()
        {
            Location min, max;
            GetCorners(out min, out max);
            var upperLeft = min.ToString();
            var lowerRight = max.ToString();
            return upperLeft + ":" + lowerRight;
        }

        private void GetCorners(out Location min, out Location max)
        {
            // Min is seeded high and max at zero, so the first cell replaces both; with no cells
            // the corners stay at int.MaxValue and 0.
            min = new Location(int.MaxValue, int.MaxValue, false, false);
            max = new Location(0, 0, false, false);

            foreach (var cell in Cells)
            {
                if (cell.Location.Row > max.Row)
                {
                    max.Row = cell.Location.Row;
                }

                if (cell.Location.Column > max.Column)
                {
                    max.Column = cell.Location.Column;
                }

                if (cell.Location.Row < min.Row)
                {
                    min.Row = cell.Location.Row;
                }

                if (cell.Location.Column < min.Column)
                {
                    min.Column = cell.Location.Column;
                }
            }
        }

        internal int GetMinRow()
        {
            // Enumerable.Min and Max throw on an empty sequence, so these helpers need at least
            // one cell.
            return this.Cells.Min(x => x.Location.Row);
        }

        internal int GetMaxRow()
        {
            return this.Cells.Max(x => x.Location.Row);
        }

        internal int GetMinColumn()
        {
            return this.Cells.Min(x => x.Location.Column);
        }

        internal int GetMaxColumn()
        {
            return this.Cells.Max(x => x.Location.Column);
        }

        /// <summary>
        /// Height and width are inclusive spans, so rows 3 to 7 give 5; each call scans Cells
        /// twice.
        /// </summary>
        internal int GetHeight()
        {
            return this.GetMaxRow() - this.GetMinRow() + 1;
        }

        internal int GetWidth()
        {
            return this.GetMaxColumn() - this.GetMinColumn() + 1;
        }
        
        public IList<Cell> ErrorCells()
        {
            var ExcelErrorValues = new List<string>()
            {
                "#REF!",
                "#NULL!",
                "#DIV/0!",
                "#VALUE!",
                "#NAME?",
                "#NUM!",
                "#N/A"
            };
            // A cell matches only when its Content equals one of these error strings exactly.
            return Cells.Where(x => ExcelErrorValues.Contains(x.Content)).ToList();
        }

        private IList<CellRange> GetCellRanges()
        {            
            return RangeExtractor.ExtractRanges(Cells.ToList());
        }
    }
}
