/*
 * Option flags read by GemboxPreprocessor when updating each worksheet.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.Preprocessors
{
    public class PreprocessingConfig
    {
        public bool ExtractPrecedentsForSiblings { get; set; }
        public bool AnalyzeAllSiblings { get; set; }
    }
}
