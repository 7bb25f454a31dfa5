/*
 * Reports formulas that are repeated on one worksheet. Formula cells with at least one function
 * are gathered, each merged range is reduced to one representative cell, and the cells are grouped
 * by formula text with every $ and whitespace character removed. Each group of two or more cells
 * becomes one Smell whose cell is the first in location-text order. The group size is its fourth
 * argument, and its location string lists all members.
 */
using BellaTro.Domain.Observation;

using Fenravio.BellaTro.DataModel;

using Fenravio.Util;

using BellaTro.Infrastructure.AppUtils;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class DuplicatedCalculationAnalyzer : RiskAnalyzer
    {
        private const int MinNumberOfFunctions = 1;
        private const int MinNumberOfOccurences = 2;
        private static readonly Regex Pattern = new Regex(@"[$]|[\s]");

        public DuplicatedCalculationAnalyzer()
        {
            AnalysisType = ObservationType.DuplicatedCalculations;
        }

        public override void CalculateRisk(Worksheet worksheet)
        {
            /*
             * 1. Select all formula cells with at least MinNumberOfFunctions functions
             */
            var definingCells = worksheet.Cells.Values.Where(cell => cell.IsFormula && !(cell.Functions.Count() < MinNumberOfFunctions)).ToList();

            /*
             * 2. From all merged definingCells, select a single one per merged range
             */
            var mergedCells = definingCells.Where(cell => !cell.IsMerged).ToList();
            // Except leaves only the merged cells, which are grouped by their MergedRange text so
            // that each merged range counts once; mergedCells above holds the cells that are not
            // merged.
            var mergedRangeCells = definingCells.Except(mergedCells).GroupBy(x => x.MergedRange.ToString()).Select(x => x.First()).ToList();

            /*
             * 3. Group cells that are identical in formula, ignoring $ signs and whitespace
             */
            var groups = (from x in mergedCells.Concat(mergedRangeCells).OrderBy(x => x.Location.ToString()) 
                          group x by Pattern.Replace(x.Formula, string.Empty) 
                              into g where g.Count() >= MinNumberOfOccurences select g);

            // Members are ordered by comparing Location strings as text, not by row and column
            // numbers. "=SUM($A$1:A2)" and "=SUM(A1:A2)" share the key "=SUM(A1:A2)" and so form
            // one group.
            foreach (var group in groups)
            {
                var groupLength = group.Count();
                Smells.Add(new Smell(ObservationType.DuplicatedCalculations, group.First(), 
                    RiskSourceType.DuplicatedCalculation, 
                    groupLength,
                    RefactoringType.DuplicateCell,
                    explanationArguments: GetExplanationArguments(group, worksheet),
                    locationString: string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), group.Select(x => x.Location))));
            }
        }

        private List<string> GetExplanationArguments(IEnumerable<Cell> group, Worksheet worksheet)
        {
            var definedCellList = group.ToList();
            // For a group of three cells, the arguments are "3", the sheet name, the first two
            // locations joined with the configured separator, and the third location as the
            // origin; the last cell in the sorted order is always the origin.
            var copyCells = string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), definedCellList.Take(definedCellList.Count - 1).Select(x => x.Location)); //all except last one
            var originCell = definedCellList.Last().Location.ToString();
            var retVal = new List<string>  
                { 
                    definedCellList.Count.ToString(),
                    worksheet.Name,
                    copyCells,
                    originCell
                };
               return retVal;
        }
    }
}
