/*
 * Stores a merged cell's content as a number or a formula string, and GetContent uses the Type tag
 * to choose which one to return.
 */
using System;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    class MergedCellsDetail
    {
        public MergedCellContent Type { get; set; }
        public string Formula { get; set; }
        public string Number { get; set; }
        public string GetContent()
        {
            switch (this.Type)
            {
                case MergedCellContent.Number:
                    return this.Number;
                case MergedCellContent.Formula:
                    return this.Formula;
                // Any other Type value gives null, so callers must handle a null result.
                default:
                    return null;
            }
        }
    }
}
