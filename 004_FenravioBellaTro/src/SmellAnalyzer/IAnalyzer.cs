/*
 * Contract for analyzing a named file, reporting progress to listeners and returning the resulting
 * Spreadsheet model.
 */
using System;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public interface IAnalyzer
    {
        void Analyze(String fileName, bool deleteConvertedFiles = true);

        void AddListener(Action<string> reportProgress);

        Fenravio.BellaTro.DataModel.Spreadsheet GetResult();

        bool AddVisualization { set; get; }
    }
}
