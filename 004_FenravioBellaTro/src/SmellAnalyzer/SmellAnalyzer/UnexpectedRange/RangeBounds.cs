/*
 * Records the first and last cells of a range and the cell next to each, with one flag per cell
 * saying whether it is inconsistent or consistent.
 */
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.UnexpectedRange
{
    internal class RangeBounds
    {
        public Cell LowerExtremity { get; set; }
        public Cell NextToLowerExtremity { get; set; }
        public Cell UpperExtremity { get; set; }
        public Cell NextToUpperExtremity { get; set; }

        public bool IsLowerExtremityInconsistent { get; set; }
        public bool IsNextToLowerExtremityConsistent { get; set; }
        public bool IsUpperExtremityInconsistent { get; set; }
        public bool IsNextToUpperExtremityConsistent { get; set; }
    }
}
