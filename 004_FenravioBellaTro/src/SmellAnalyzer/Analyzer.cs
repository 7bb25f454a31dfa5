/*
 * Runs the analysis of one file through an AnalysisController that owns a progress-reporting
 * BackgroundWorker, then exposes the resulting Spreadsheet. Listeners added with AddListener
 * receive each progress message as text, so they must be attached before Analyze runs in order to
 * see its progress.
 */
using System;
using Fenravio.Util;
using Fenravio.BellaTro.DataModel;
using System.ComponentModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using NLog;
using BellaTro.Infrastructure.FileOperation;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class DefaultAnalyzer : IAnalyzer
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        public AnalysisController AnalysisController { get; private set; }

        public bool AddVisualization { get; set; }

        public DefaultAnalyzer()
        {


            // Sets the default culture to invariant for threads started afterwards across the
            // application domain, not just for this instance.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            AnalysisController = new AnalysisController
            {
                Worker = new BackgroundWorker { WorkerReportsProgress = true }
            };
        }

        public void Analyze(string excelFile, bool deleteConvertedFiles = true)
        {
            Log.Trace("Starting default analysis for {0}.", excelFile);
            AnalysisController.Filename = excelFile;
            AnalysisController.RunAnalysis(deleteConvertedFiles);
            // A failed run surfaces as an AnalyzerException carrying the spreadsheet's error
            // message; GetResult still returns that Spreadsheet.
            if (!AnalysisController.Spreadsheet.AnalysisSucceeded)
                throw new AnalyzerException(AnalysisController.Spreadsheet.ErrorMessage);
        }

        public void AddListener(Action<string> reportProgress)
        {
            // e.UserState is converted with ToString, so progress reported without a user state
            // would throw inside this handler.
            AnalysisController.Worker.ProgressChanged += (sender, e) => reportProgress(e.UserState.ToString());
        }

        public Spreadsheet GetResult()
        {
           return AnalysisController.Spreadsheet;
        }
    }
}
