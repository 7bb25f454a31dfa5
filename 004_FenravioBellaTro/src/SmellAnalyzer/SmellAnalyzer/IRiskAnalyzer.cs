/*
 * Risk analyzer contract with CalculateRisk overloads for a cell, sibling class, row, column,
 * worksheet and spreadsheet, which collects its results in Smells.
 */
using Fenravio.Parsing;
using Fenravio.BellaTro.DataModel;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public interface IRiskAnalyzer
    {
        List<Smell> Smells { get; }
        void CalculateRisk(Cell c);
        void CalculateRisk(SiblingClass s, FormulaAnalyzer analyzer = null);
        void CalculateRisk(Row r);
        void CalculateRisk(Column c);
        void CalculateRisk(Worksheet w);
        void CalculateRisk(Spreadsheet s);
    }

    /// <summary>
    /// Content kinds for merged cells: none, formula or number.
    /// </summary>
    enum MergedCellContent
    {
        None,
        Formula,
        Number
    };
}
