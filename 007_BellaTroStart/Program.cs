/*
 * Runs one analysis from the command line. Every argument other than "-clones" counts as a
 * workbook path, and exactly one is required. Progress messages go to the console. After Analyze
 * returns, the program waits up to ten seconds for the WorkbookProcessed notification, then prints
 * each detected smell and each clone connection. It exits with 1 on bad usage, 2 on an
 * AnalyzerException and 0 otherwise.
 */
using System;
using System.Linq;
using System.Threading;
using BellaTro.Infrastructure.Notifications;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.DTO;
using Fenravio.Util;

namespace BellaTro.Start
{
    /// <summary>
    /// The console program: analyzes the workbook named on the command line and prints its smells.
    /// </summary>
    public static class Program
    {
        private const string ClonesOption = "-clones";

        public static int Main(string[] args)
        {
            NLogging.ConfigureLogFile();
            // "-clones" may stand anywhere and more than once; it is removed before the single
            // path is checked.
            var files = args.Where(x => x != ClonesOption).ToList();
            if (files.Count != 1)
            {
                Console.WriteLine("Usage: BellaTro.exe [" + ClonesOption + "] <workbook.xlsx|.xlsm|.xls>");
                return 1;
            }

            var analyzer = new DefaultAnalyzer();
            analyzer.AnalysisController.Cloning = args.Contains(ClonesOption);
            analyzer.AddListener(Console.WriteLine);
            var processed = new ManualResetEventSlim();
            // The handler prints the sheet and smell counts and releases the wait below.
            NotificationUtil.Instance.Subscribe(NotificationEventType.WorkbookProcessed, notification =>
            {
                var payload = (WorkbookProcessedEventPayload)notification.Payload;
                Console.WriteLine("Workbook processed: {0} sheets, {1} smells", payload.Workbook.Worksheets.Count, payload.Smells.Count);
                processed.Set();
            });

            try
            {
                analyzer.Analyze(files[0]);
            }
            catch (AnalyzerException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            // The result of the wait is ignored, so printing goes ahead even when no notification
            // arrived within ten seconds.
            processed.Wait(TimeSpan.FromSeconds(10));

            foreach (var smell in analyzer.AnalysisController.DetectedSmells)
            {
                // Prints the type, the described source, an optional location in brackets, the
                // risk and the refactoring with its arguments; null arguments print as an empty
                // list.
                Console.WriteLine("{0} at {1}{2}: risk {3}, {4}({5})", smell.AnalysisType, Describe(smell.Source),
                    smell.Location == null ? "" : " [" + smell.Location + "]", smell.RiskValue, smell.Refactoring.Type,
                    string.Join(", ", smell.Refactoring.RefactoringArguments ?? new string[0]));
            }

            foreach (var worksheet in analyzer.GetResult().Worksheets)
            {
                // Only Clone connections are printed, from the connected sheet to the sheet that
                // holds the connection.
                foreach (var connection in worksheet.WorksheetConnections.Where(x => x.Type == ConnectionType.Clone))
                {
                    Console.WriteLine("Clone: {0} -> {1}, {2} cells", connection.ConnectedSheet.Name, worksheet.Name, connection.Thickness);
                }
            }
            return 0;
        }

        private static string Describe(object source)
        {
            // Tries Cell, SiblingClass, Row and Worksheet in that order; any other source falls
            // back to ToString.
            var cell = source as Cell;
            if (cell != null)
                return cell.GetLocationIncludingSheetnameString();
            var siblingClass = source as SiblingClass;
            if (siblingClass != null)
                return siblingClass.Worksheet.Name + "!" + siblingClass.GetRange();
            var row = source as Row;
            if (row != null)
                return row.GetName();
            var worksheet = source as Worksheet;
            return worksheet != null ? worksheet.Name : source.ToString();
        }
    }
}
