/*
 * Holds one analyzed workbook: its worksheets, file metadata, named ranges and lookup tables, with
 * queries over all of its cells. Analysis works as a visitor: each Accept hands the workbook to
 * every analyzer or preprocessor, then passes the same set on to each worksheet. The cell queries
 * build on AllCellsOfThisSpreadsheet, which caches the flattened cell list on its first call.
 * UniquePrecedents is filled lazily on first access, so both should be read only after the
 * worksheets, cells and references are loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Fenravio.Parsing;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using Fenravio.Util;
using LogManager = NLog.LogManager;
using Logger = NLog.Logger;
using BellaTro.Domain.Workbook;

namespace Fenravio.BellaTro.DataModel
{
    public class Spreadsheet : IVisitable
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public Dictionary<string, List<Cell>> ValuesLookup = new Dictionary<string, List<Cell>>();

        public IList<Worksheet> Worksheets;

        /// <summary>
        /// Stays null unless InitializeExternalFilesLookup succeeds on an xlsx file.
        /// </summary>
        public Dictionary<int, string> ExternalFilesLookup;
        public ExcelFormulaParser Parser;
        /// <summary>
        /// Keyed by the named range's name; CreateNamedRangeLookup keeps only the first range seen
        /// under each name.
        /// </summary>
        public Dictionary<string, Reference> NamedRangesLookup = new Dictionary<string, Reference>();

        /// <summary>
        /// Built by GetAllUniquePrecedents on the first read of Value and never rebuilt, so cells
        /// added later are not included.
        /// </summary>
        public Lazy<Dictionary<string, Cell>> UniquePrecedents;

        public WorkbookProperties Property { get; set; }
        public WorkbookMetadata Metadata { get; set; }
        public string Filename { get; private set; }
        public string ConvertedFilename { get; set; }
        public string Path { get; private set; }
        public string Filesize { get; private set; }
        public DateTime CreationDate { get; private set; }
        public DateTime TimeStarted { get; private set; }
        public DateTime TimeEnded { get; private set; }
        public DateTime LastAccessDate { get; private set; }
        public DateTime LastWriteDate { get; private set; }
        public string ErrorMessage { get; private set; }
        public bool AnalysisSucceeded { get; private set; }

        /// <summary>
        /// Cache behind AllCellsOfThisSpreadsheet; null until that method first runs.
        /// </summary>
        private IList<Cell> AllCellsFromSpreadsheet { get; set; }

        /// <summary>
        /// A call with no arguments binds to this constructor rather than the one with all-optional
        /// parameters, so both paths end up with the same initialized collections and parser.
        /// </summary>
        public Spreadsheet()
        {
            Worksheets = new List<Worksheet>();
            Parser = new ExcelFormulaParser();
            Property = new WorkbookProperties();
            UniquePrecedents = new Lazy<Dictionary<string, Cell>>(GetAllUniquePrecedents);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the worksheet list, parser, properties
        /// and lazy precedents exist before the file metadata is assigned.
        /// </summary>
        public Spreadsheet(string filename = null, string path = null, string filesize = null, DateTime creationDate = new DateTime(), DateTime timeStarted = new DateTime(), DateTime timeEnded = new DateTime(), DateTime lastAccessDate = new DateTime(), DateTime lastWriteDate = new DateTime(), string errorMessage = null, bool analysisSucceeded = false) : this()
        {
            Filename = filename;
            Path = path;
            Filesize = filesize;
            CreationDate = creationDate;
            TimeStarted = timeStarted;
            TimeEnded = timeEnded;

            LastAccessDate = lastAccessDate;
            LastWriteDate = lastWriteDate;

            ErrorMessage = errorMessage;
            AnalysisSucceeded = analysisSucceeded;
        }

        /// <summary>
        /// Workbook-level risk is computed by every analyzer before any worksheet is visited, so
        /// worksheet-level work runs after all workbook-level results are set.
        /// </summary>
        public void Accept(IList<IRiskAnalyzer> analyzers)
        {
            //foreach analyzer, calculateproperty
            foreach (IRiskAnalyzer analyzer in analyzers)
            {
                analyzer.CalculateRisk(this);
            }

            foreach (Worksheet worksheet in Worksheets)
            {
                worksheet.Accept(analyzers);
            }
        }

        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
            foreach (var preprocessor in preprocessors)
            {
                preprocessor.ProcessWorkbook(this, container, config);
            }

            // The index loop reads Count on each pass, so a worksheet appended to a List during
            // preprocessing is still visited; a foreach over a List would throw on such a change.
            for (int i = 0; i < Worksheets.Count; i++)
            {
                Worksheets[i].Accept(preprocessors, container, config);
            }
        }

        public void SetAnalysisSucceeded(bool analysisSucceeded, string errorMessage = null)
        {
            AnalysisSucceeded = analysisSucceeded;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Worksheets should already be filled, because each reference is anchored to a placeholder
        /// A1 cell on the worksheet with the same name. If no worksheet matches, that cell gets a
        /// null worksheet.
        /// </summary>
        public void CreateNamedRangeLookup(ExcelFile ef)
        {
            string localName = "";
            Reference reference;
            foreach (ExcelWorksheet currentWorksheet in ef.Worksheets)
            {
                foreach (var worksheetNamedRange in currentWorksheet.NamedRanges.Where(x => !IsSystemNamedRange(x.Name)))
                {
                    localName = worksheetNamedRange.Name;
                    // When the name is absent, TryGetValue sets reference to null, which is what
                    // the check below tests. A name repeated on a later sheet is therefore skipped
                    // rather than overwriting the first one.
                    NamedRangesLookup.TryGetValue(localName, out reference);
                    if (reference == null)
                    {
                        // The start and end Locations come from the range's first and last column
                        // and row indexes, so a range such as B2:D5 spans columns 1 to 3 and rows
                        // 1 to 4 in zero-based terms.
                        NamedRangesLookup.Add(localName, new Reference(new Cell(Worksheets.FirstOrDefault(x => x.Name == currentWorksheet.Name), new Location("A1"), null, null, null, CellType.Unknown), ReferenceType.Named, currentWorksheet.Name, null, null, worksheetNamedRange.Range.ToString(), localName, new Location(worksheetNamedRange.Range.FirstColumnIndex, worksheetNamedRange.Range.FirstRowIndex, true, true), new Location(worksheetNamedRange.Range.LastColumnIndex, worksheetNamedRange.Range.LastRowIndex, true, true)));
                    }
                }
            }
        }

        /// <summary>
        /// A name is treated as internal when it starts with an underscore or ends with one of the
        /// listed suffixes, and is then left out of NamedRangesLookup.
        /// </summary>
        private static bool IsSystemNamedRange(string name)
        {
            if (name[0] == '_')
            {
                return true;
            }
            //2003 naming convention.
            string[] systemNamedRangePostFixes = { "_.wvu.PrintArea", "_.wvu.PrintTitles", "_.wvu.Cols", "_.wvu.Rows", "_.wvu.FilterCriteria", "_.wvu.FilterData", "!_FilterDatabase", "!Criteria" };

            foreach (var systemNamedRangePostFix in systemNamedRangePostFixes)
            {
                if (name.EndsWith(systemNamedRangePostFix))
                {
                    return true;
                }
            }
            return false;
        }

        public string FullFilename()
        {
            // Path.Combine returns Filename unchanged when Filename is itself a rooted path.
            return System.IO.Path.Combine(Path, Filename);
        }

        public void InitializeExternalFilesLookup()
        {
            // Only the exact extension string "xlsx" is read for external links; every other
            // extension clears the lookup.
            if (AuxFiles.Extension(Filename) == "xlsx")
            {
                try
                {
                    ExternalFilesLookup = XlsxReader.GetExternalFiles(System.IO.Path.Combine(Path, Filename));
                }
                catch (Exception ex)
                {
                    // Any failure is logged and swallowed, which leaves ExternalFilesLookup at its
                    // previous value.
                    Log.ErrorException("Failed to initialize ExternalFilesLookup", ex);
                }
            }
            else
            {
                ExternalFilesLookup = null;
            }
        }

        public Dictionary<int, string> SqlCouplingLookup()
        {
            if (AuxFiles.Extension(Filename) == "xlsx")
            {
                string dir = System.IO.Path.GetTempPath();
                // Unpacks the workbook package into the system temp directory, where the
                // relationship file of the first external link is then opened.
                XlsxReader.UnzipFile(Path + "\\" + Filename, dir);

                Dictionary<int, string> extFiles = null;
                // The FileStream constructor throws when that relationships file does not exist in
                // the unpacked package.
                FileStream fs = new FileStream(System.IO.Path.Combine(dir, "xl\\externalLinks\\_rels\\externalLink1.xml.rels"), FileMode.Open, FileAccess.Read);
                fs.Close();
                return extFiles;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Not cached: it walks every worksheet on each call and keeps only cells whose type is
        /// Unknown.
        /// </summary>
        public List<Cell> AllValueCellsOfThisSpreadsheet()
        {
            var valueCells = new List<Cell>();
            foreach (Worksheet worksheet in Worksheets)
            {
                foreach (var cell in worksheet.Cells.Select(x => x.Value))
                {
                    if (cell.CellType.Equals(CellType.Unknown))
                    {
                        valueCells.Add(cell);
                    }
                }
            }
            return valueCells;
        }

        public List<Cell> AllFormulaCellsOfThisSpreadsheet()
        {
            // Filters the cached list, so formula cells added after the first
            // AllCellsOfThisSpreadsheet call are not seen.
            return AllCellsOfThisSpreadsheet().Where(x => x.CellType == CellType.Formula).ToList();
        }

        public List<Cell> AllFormulaCellsWithPrecedentsOfThisSpreadsheet()
        {
            return AllFormulaCellsOfThisSpreadsheet().Where(x => x.GetPrecedents().Count > 0).ToList();
        }

        public List<Cell> AllFormulaCellsWithDependentsOfThisSpreadsheet()
        {
            return AllFormulaCellsOfThisSpreadsheet().Where(x => x.NDependents > 0).ToList();
        }

        public List<SiblingClass> AllSiblingClasses()
        {
            return Worksheets.SelectMany(x => x.SiblingClasses).ToList();
        }

        /// <summary>
        /// The first call fixes the result for the life of this object; later calls return the same
        /// list instance.
        /// </summary>
        public IList<Cell> AllCellsOfThisSpreadsheet()
        {
            if (AllCellsFromSpreadsheet != null)
            {
                return AllCellsFromSpreadsheet;
            }
            var formulas = new List<Cell>();
            foreach (Worksheet worksheet in Worksheets)
            {
                formulas.AddRange(worksheet.Cells.Select(c => c.Value));
            }
            AllCellsFromSpreadsheet = formulas;
            return formulas;
        }

        public List<Cell> ClonedCellsOnePerSiblingClass()
        {
            var clonedCells = new List<Cell>();
            foreach (var siblingClass in Worksheets.SelectMany(x => x.SiblingClasses))
            {
                // Takes the first cell flagged as part of a clone cluster; a sibling class with no
                // such cell adds nothing.
                Cell clonedCell = siblingClass.Cells.FirstOrDefault(x => x.InCloneCluster);
                if (clonedCell != null)
                {
                    clonedCells.Add(clonedCell);
                }

            }

            return clonedCells;
        }

        public List<Cell> AllUniqueFormulaCellsOfThisSpreadsheet()
        {
            // One representative per sibling class, the first non-null cell. A class with no
            // non-null cells adds a null entry.
            return Worksheets.SelectMany(worksheet => worksheet.SiblingClasses, (worksheet, siblingClass) => siblingClass.Cells.FirstOrDefault(x => x != null)).ToList();
        }

        public Worksheet GetWorksheet(string name)
        {
            // Exact, case-sensitive name match; returns null when no worksheet has that name.
            return Worksheets.FirstOrDefault(x => x.Name == name);
        }

        private Dictionary<string, Cell> GetAllUniquePrecedents()
        {
            var precedents = new Dictionary<string, Cell>();
            var allreferences = Worksheets.SelectMany(x =>
                x.Cells.Select(c => c.Value))
                .SelectMany(x => x.ReferencedCellsOrRanges);
            foreach (var reference in allreferences)
            {
                foreach (var precedentCell in reference.ReferencedCells)
                {
                    // Keyed by the location string that includes the sheet name, so a cell
                    // referenced by many formulas is stored once and the last one seen wins.
                    precedents[precedentCell.GetLocationIncludingSheetnameString()] = precedentCell;
                }
            }
            return precedents;
        }

    }

}
