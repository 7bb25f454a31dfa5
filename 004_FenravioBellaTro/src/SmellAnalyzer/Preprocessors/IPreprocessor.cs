/*
 * Preprocessing contract applied at workbook or worksheet level, given an external-party files
 * container and an optional config that defaults to null.
 */
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.Preprocessors
{
    public interface IPreprocessor
    {
        void ProcessWorkbook(Spreadsheet spreadsheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null);
        void ProcessWorksheet(Worksheet worksheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null);
    }
}
