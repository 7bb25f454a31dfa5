/*
 * Drives one spreadsheet analysis. The constructor sets the option flags, builds the fixed list of
 * risk analyzers and adds two preprocessors. RunAnalysis then opens Filename through ExcelReader,
 * lets the preprocessors fill the Spreadsheet, runs the analyzers when Metrics is set and
 * publishes the workbook with DetectedSmells. The Spreadsheet property and DetectedSmells are
 * shared state: OpenSpreadsheet must assign Spreadsheet before RunQualityAnalysis or clone
 * detection can use it, and nothing here clears DetectedSmells between runs on the same instance.
 * Worker has to be assigned before RunAnalysis, because its first step reports progress through
 * it. Read and format failures are recorded on the Spreadsheet instead of being thrown, and other
 * failures are rethrown only when no Spreadsheet exists yet.
 */
#region

using Fenravio.BellaTro.CloneDetection;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DTO;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using NLog;
using BellaTro.Infrastructure.FileOperation;
using BellaTro.Infrastructure.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Threading;

#endregion

namespace Fenravio.BellaTro.SmellAnalyzer
{
    [Serializable]
    public class AnalysisController : IDisposable
    {
        /// <summary>
        /// Set by OpenSpreadsheet only after LoadSheet returns, so it keeps the object from a
        /// previous run until a new load succeeds; a later failure before that point is recorded on
        /// the old object.
        /// </summary>
        public Spreadsheet Spreadsheet { get; set; }

        /// <summary>
        /// Path that RunAnalysis opens; it is also compared with the converted filename to decide
        /// whether that copy is deleted.
        /// </summary>
        public string Filename { get; set; }
        public bool Color { get; set; }
        public bool MakeGraph { get; set; }
        public bool Metrics { get; set; }
        public bool ConnectionMap { get; set; }
        public bool Cloning { get; set; }
        /// <summary>
        /// Replaced as a whole by RegisterRiskAnalyzers; RunQualityAnalysis gathers each analyzer's
        /// Smells in this list order.
        /// </summary>
        public IList<IRiskAnalyzer> RiskAnalyzers { get; set; }

        public const string ToolName = "BellaTro";
        public ISet<IPreprocessor> Preprocessors { get; set; }

        private ExcelReader _reader;

        /// <summary>
        /// Public field that WriteProgress calls directly; the constructor leaves it null.
        /// </summary>
        public BackgroundWorker Worker;

        public List<Smell> DetectedSmells { get; set; }

        private readonly Logger _log = LogManager.GetCurrentClassLogger();

        public AnalysisController()
        {
            // Colouring, graph and metrics are on by default, while connection map and clone
            // detection are off, so copy-paste relations are found only when a caller sets
            // Cloning.
            Color = true;
            MakeGraph = true;
            Metrics = true;
            ConnectionMap = false;
            Cloning= false;
            this.Preprocessors = new HashSet<IPreprocessor>();
            DetectedSmells = new List<Smell>();

            _reader = new ExcelReader();
            RegisterRiskAnalyzers();
            RegisterPreprocessors();
        }

        public void RegisterRiskAnalyzers()
        {
            RiskAnalyzers = new List<IRiskAnalyzer>
                                {
                                    new FixedNumbersAnalyzer(),
                                    new FeatureEnvyAnalyzer(),
                                    new ManyOperationsAnalyzer(),
                                    new SmellAnalyzer.DoubleOperator.DoubleOperatorAnalyzer(),
                                    new ManyReferencesAnalyzer(),
                                    new HiddenSheetAnalyzer(),
                                    new StandardCellErrorAnalyzer(),
                                    new SecondDegreeCellErrorAnalyzer(),
                                    new HiddenRowAnalyzer(),
                                    new HiddenColumnAnalyzer(),
                                    new HiddenFormulaAnalyzer(),
                                    new DuplicatedCalculationAnalyzer(),
                                    new SmellAnalyzer.EmptyCellReference.EmptyCellReferenceAnalyzer(),
                                    new InterruptedFormulaRangeAnalyzer(),
                                    new MergedCellAnalyzer(),
                                    new ReferenceMergedCellsAnalyzer(),
                                    new SumIncludesSubtotalsAnalyzer(),
                                    new ConditionalComplexity(),
                                    new SmellAnalyzer.UnexpectedRange.UnexpectedRangeAnalyzer(),
                                    new ApproximateLookupAnalyzer(),
                                    new CircleChainAnalyzer()
                                };
        }

        /// <summary>
        /// Unlike RegisterRiskAnalyzers, this adds to the existing set rather than replacing it.
        /// </summary>
        public void RegisterPreprocessors()
        {
            this.Preprocessors.Add(new GemboxPreprocessor());
            this.Preprocessors.Add(new SpireXlsPreprocessor());
        }

        public void WriteProgress(string text)
        {
            // The progress percentage is always 0; only the text travels as user state.
            Worker.ReportProgress(0, text);
            // Running a frame until a Background-priority callback ends it lets the current
            // dispatcher handle queued work first, so the progress text can show up before the
            // next step blocks.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }

        public void Dispose()
        {
        }

        public Spreadsheet OpenSpreadsheet(string filename, bool analyzeAllSiblings = false, bool precedentsForAllSiblings = false)
        {
            ExternalPartyFilesContainer extPartyFilesContainer = _reader.LoadSheet(filename);
            var fileInfo = new FileInfo(filename);
            // Size is whole kilobytes by integer division, so a 1,500-byte file gives "1" and
            // anything under 1,024 bytes gives "0"; two of the date arguments are left at
            // default(DateTime).
            Spreadsheet = new Spreadsheet(fileInfo.Name, fileInfo.DirectoryName, (fileInfo.Length/1024).ToString(CultureInfo.InvariantCulture), fileInfo.CreationTime, default(DateTime), default(DateTime), fileInfo.LastAccessTime, fileInfo.LastWriteTime);
            Spreadsheet.ConvertedFilename = extPartyFilesContainer.ProcessedWorkbookFilename;
            // Preprocessors read the loaded data through the container, and the two flags reach
            // them as the PreprocessingConfig.
            Spreadsheet.Accept(this.Preprocessors, extPartyFilesContainer, new PreprocessingConfig() { AnalyzeAllSiblings = analyzeAllSiblings, ExtractPrecedentsForSiblings = precedentsForAllSiblings });
            return Spreadsheet;
        }

        public void RunQualityAnalysis()
        {
            // Needs Spreadsheet to be opened first; each analyzer's Smells is appended after the
            // visit, so repeated calls add to earlier results.
            Spreadsheet.Accept(RiskAnalyzers);
            foreach (var riskAnalyzer in RiskAnalyzers)
            {
                DetectedSmells.AddRange(riskAnalyzer.Smells);
            }
        }

        /// <summary>
        /// With deleteConvertedFiles set, the converted copy is deleted when its name differs
        /// from Filename.
        /// </summary>
        public void RunAnalysis(bool deleteConvertedFiles = true)
        {
            WriteProgress("Analysis Started");
            Spreadsheet spreadsheet;

            try
            {
                // Returns the same object it stores in the Spreadsheet property, so spreadsheet
                // and Spreadsheet refer to one workbook from here on. Precedents are extracted for
                // siblings, but not all siblings are analyzed.
                spreadsheet = OpenSpreadsheet(Filename, false, true);
                if (Metrics)
                {
                    RunQualityAnalysis();
                    // Clone detection runs only when Metrics, MakeGraph and Cloning are all set.
                    if (MakeGraph && Cloning)
                    {
                        WriteProgress("Finding Copy-Paste Relations");
                        CloneDetector.CreateCloneConnections(Spreadsheet);
                    }
                }

                // When the loader reports the input path itself as the processed file, deletion is
                // skipped so the input is not removed.
                if (deleteConvertedFiles && spreadsheet.ConvertedFilename != Filename)
                {
                    CleanAnalysisArtifacts(spreadsheet.ConvertedFilename);
                }

                Spreadsheet.SetAnalysisSucceeded(true);
                // Reached only when every step above succeeded; the event carries the workbook
                // together with all smells gathered so far on this controller.
                NotificationUtil.Instance.PublishAsync(new WorkbookProcessedEvent() { Payload = new WorkbookProcessedEventPayload() { Workbook = Spreadsheet, Smells = DetectedSmells } });
            }
            catch (FileFormatException ffe)
            {
                // The Spreadsheet property is only assigned after LoadSheet returns, so a load
                // that fails on the first run gets a spreadsheet here to carry the error.
                Spreadsheet = Spreadsheet ?? new Spreadsheet(Path.GetFileName(Filename));
                Spreadsheet.SetAnalysisSucceeded(
                    false, 
                    "The file could not be read. " + Environment.NewLine +
                    "This could be because the file is broken, or it is password protected. Please open the file in Excel, save without password and try again." + Environment.NewLine + 
                    ffe.Message);

                _log.Trace("FORMAT: + {0}, exception = {1}/{2}.", Spreadsheet.ErrorMessage, ffe.GetType().FullName, ffe.Message, ffe);
            }
            catch (IOException ex)
            {
                Spreadsheet = Spreadsheet ?? new Spreadsheet(Path.GetFileName(Filename));
                Spreadsheet.SetAnalysisSucceeded(
                    false,
                    "The file could not be read. " + Environment.NewLine + Environment.NewLine
                    + ex.Message);

                _log.Trace("IOE: + {0}, exception = {1}/{2}.", Spreadsheet.ErrorMessage, ex.GetType().FullName, ex.Message, ex);
            }
            catch (Exception exception)
            {
                // Unlike the read failures, an unexpected error with no Spreadsheet yet is logged
                // and rethrown to the caller. With one, the message, any inner exception and the
                // stack trace are stored on it and the method returns normally.
                if (Spreadsheet != null)
                {
                    Spreadsheet.SetAnalysisSucceeded(
                        false, 
                        "An unexpected error has occurred." + Environment.NewLine +
                        exception.Message +
                        (exception.InnerException == null ? "" : Environment.NewLine + " Details: " + exception.InnerException) +
                        exception.StackTrace);

                    _log.ErrorException("Unexpected", exception);
                }
                else
                {
                    _log.ErrorException("Sheet analysis failed ", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes the given file through FileManagementUtil; RunAnalysis calls it with the
        /// converted copy's name.
        /// </summary>
        public void CleanAnalysisArtifacts(string inputFilename)
        {
            FileManagementUtil.DeleteFile(inputFilename);
        }
    }
}
