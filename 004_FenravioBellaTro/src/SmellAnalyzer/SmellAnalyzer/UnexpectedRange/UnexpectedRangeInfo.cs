/*
 * Holds one unexpected-range finding: its source formula cell, the flagged, expected and detection
 * range texts, and its sibling class.
 */
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.UnexpectedRange
{
    class UnexpectedRangeInfo
    {
        public Cell Source { get; set; }
        public string UnexpectedRange { get; set; }
        public string DetectionRange { get; set; }
        public string ExpectedRange { get; set; }
        public SiblingClass SiblingClass { get; set; }
    }
}
