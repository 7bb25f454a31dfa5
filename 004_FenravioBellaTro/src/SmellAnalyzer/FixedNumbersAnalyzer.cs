/*
 * Finds numeric literals written directly into formulas and reports them as smells at three risk
 * levels. Only the first cell's formula of each sibling class is parsed, and listed constants are
 * dropped. The remaining numbers are grouped into containers keyed by their round-trip string,
 * each holding the cells that use that number. CalculateRisk then runs four passes over the same
 * containers: one number alone in one cell, one number shared by several cells, several numbers in
 * one cell, and several numbers in cells that also share them. Every match becomes a Smell
 * appended to the inherited Smells list.
 */
using System;
using Fenravio.BellaTro.DataModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fenravio.Parsing;
using BellaTro.Domain.Observation;
using BellaTro.Infrastructure.Extensions;
using NLog;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class FixedNumbersAnalyzer : SmellAnalyzer.RiskAnalyzer
    {        
        /// <summary>
        /// Risk levels given to the smells: low for the single-cell passes, medium for a lone
        /// shared number, high for shared numbers mixed in one cell.
        /// </summary>
        private const int LowRiskLevel = 1;
        private const int MediumRiskLevel = 2;
        private const int HighRiskLevel = 3;

        private readonly Logger _log = LogManager.GetCurrentClassLogger();   
        /// <summary>
        /// Parsed values equal to any of these doubles are dropped before grouping, so they never
        /// produce a smell.
        /// </summary>
        private readonly List<double> _ignoredFixedNumbers = new List<double> {0, 0.01, 1, 10, 2, 12, 100, 365, 1000};

        /// <summary>
        /// Pairs one number, in its string form, with every cell whose formula contains it.
        /// </summary>
        private class FixedNumberContainer
        {
            public string FixedNumber { get; set; }
            public List<Cell> Cells { get; set; }
            
            public FixedNumberContainer()
            {
                Cells = new List<Cell>();
            }            
        }
        
        public FixedNumbersAnalyzer()
        {
            // Every Smell built below carries this type.
            AnalysisType = ObservationType.NumberInFormulaSmell;
        }

        /// <summary>
        /// Appends to Smells without clearing it, so calling this again for the same sheet adds the
        /// smells a second time.
        /// </summary>
        public override void CalculateRisk(Worksheet worksheet)
        {
            var containers = GetFixedNumbers(worksheet.SiblingClasses.ToList(), worksheet.Spreadsheet.Parser);
            
            Smells.AddRange(GetFixedNumberRisks(containers));
        }

        private List<Smell> GetFixedNumberRisks(List<FixedNumberContainer> containers)
        {
            var smells = new List<Smell>();
            
            smells.AddRange(GetIndividualFixedNumberSingleCellSmells(containers));
            smells.AddRange(GetIndividualFixedNumberMultipleCellSmells(containers));
            smells.AddRange(GetMultipleFixedNumberSingleCellSmells(containers));
			smells.AddRange(GetMultipleFixedNumberMultipleCellSmells(containers));
            
            return smells;
        }

        private List<Smell> GetIndividualFixedNumberSingleCellSmells(List<FixedNumberContainer> containers)
        {
            var riskySingleCellContainers = new List<FixedNumberContainer>();
            
            // GetFixedNumbers makes one container per number string, so each group holds a single
            // container and this step keeps numbers found in exactly one cell.
            var singleCellContainers = containers.Where(x => x.Cells.Count == 1).GroupBy(x => x.FixedNumber)
                .Where(x => x.Count() == 1).SelectMany(x => x).ToList();

            foreach (var container in singleCellContainers)
            {
                // Kept only if that cell holds no other counted number; A1 = B1*1.19 qualifies,
                // while A1 = B1*1.19+7 is left to the several-numbers passes.
                if (!containers.Any(c => c.Cells.Intersect(container.Cells).Any() && c != container))               
                {
                    riskySingleCellContainers.Add(container);
                }
            }
            
            return riskySingleCellContainers
                .Select(x => 
                    new Smell(AnalysisType, x.Cells.First(), RiskSourceType.Individual, LowRiskLevel, RefactoringType.FixedNumber011SmellSingleName, new List<string> { x.FixedNumber })
                ).ToList();
        }
        
        private List<Smell> GetIndividualFixedNumberMultipleCellSmells(List<FixedNumberContainer> containers)
        {
            var multipleCellContainers = containers.Where(x => x.Cells.Count > 1).ToList();            
            var riskyMultipleCellContainers = new List<FixedNumberContainer>();

            foreach (var container in multipleCellContainers)
            {
                // A shared number is reported here only when none of its cells holds another
                // counted number.
                if (!containers.Any(c => c.Cells.Intersect(container.Cells).Any() && c != container))
                {
                    riskyMultipleCellContainers.Add(container);
                }
            }
            
            return riskyMultipleCellContainers
                        .Select(x => 
                            new Smell(
                                AnalysisType,
                                x.Cells.First(),
                                RiskSourceType.Individual,
                                MediumRiskLevel,
                                x.Cells.Count == 2 ? RefactoringType.FixedNumber011SmellDoubleName : RefactoringType.FixedNumber011SmellMultipleName,
                                new List<string> { x.FixedNumber },
                                x.Cells.Count == 2 
                                    ? new List<string>() { x.Cells.Last().Worksheet.Name, x.Cells.Last().Location.ToString() } 
                                    : new List<string>() { (x.Cells.Count - 1).ToString() }
                            )
                        ).ToList();
        }

        private List<Smell> GetMultipleFixedNumberSingleCellSmells(List<FixedNumberContainer> containers)
        {
            // Groups single-cell numbers by their cell and keeps cells holding at least two of
            // them.
            var buckets = containers.Where(x => x.Cells.Count == 1).GroupBy(x => x.Cells.First(), (key, group) => new { FixedCell = key, FixedNumbers = group.ToList() }).Where(x => x.FixedNumbers.Count > 1).ToList();
            var multipleCellContainers = containers.Where(x => x.Cells.Count > 1).ToList();
            // A cell that also holds a number shared with other cells is left to
            // GetMultipleFixedNumberMultipleCellSmells, so the same cell is not reported by both
            // passes.
            var bucketsWithoutCommonCell = buckets.Where(x => multipleCellContainers.All(bucket => !bucket.Cells.Contains(x.FixedCell))).ToList();

            return bucketsWithoutCommonCell.Select(x =>
                new Smell(
                        AnalysisType,
                        x.FixedCell,
                        RiskSourceType.Individual,
                        LowRiskLevel,
                        RefactoringType.FixedNumber012SmellName,
                        x.FixedNumbers.Select(c => c.FixedNumber).ToList()
                )
            ).ToList();
        }
		
	    private List<Smell> GetMultipleFixedNumberMultipleCellSmells(List<FixedNumberContainer> containers)
        {
            var riskyCells = new List<Cell>();
            var multipleCellContainers = containers.Where(x => x.Cells.Count > 1).ToList();
            // Keeps shared numbers whose cells also hold some other number: if 0.19 appears in A1
            // and C1 and A1 also holds 5, the container for 0.19 qualifies.
            var multipleAlternativesContainers = multipleCellContainers.Where(x => containers.Any(bucket => x != bucket && bucket.Cells.Intersect(x.Cells).Any())).ToList();

            foreach(var multipleFixedNumberContainer in multipleAlternativesContainers)
            {
                // Intersecting with every other container yields the cells where this shared
                // number sits beside another one; in the example that is A1, reached through the
                // container for 5.
                var cells = containers
                    .Where(x => x != multipleFixedNumberContainer)
                    .SelectMany(x => x.Cells.Intersect(multipleFixedNumberContainer.Cells))
                    .ToList();
                
                riskyCells.AddRange(cells);
            }
            
            // A cell reached through several containers appears once per container; grouping keeps
            // one entry per cell in first-seen order.
            riskyCells = riskyCells.GroupBy(x => x).Select(x => x.First()).ToList();
            var coveredCells = new List<Cell>();
            
            foreach(var riskyCell in riskyCells)
            {                
                // A cell counts as covered if another risky cell that is not covered itself holds all
                // of its numbers. Only the cell with the widest set is reported, and of cells with
                // the same set only the last, so the same group of numbers is flagged once.
                var similarCells = riskyCells.Where(x => x != riskyCell && !coveredCells.Contains(x) && x.FixedNumbers.ContainsAll(riskyCell.FixedNumbers));
                if (riskyCells.Any(similarCells.Contains))
                {
                    coveredCells.Add(riskyCell);
                }
            }
			
            // Removal waits until after the loop so each coverage check runs against the full
            // list.
            riskyCells.RemoveAll(coveredCells.Contains);			

            return riskyCells.Select(x =>
                new Smell(AnalysisType, x, RiskSourceType.Individual, HighRiskLevel, RefactoringType.FixedNumber012SmellName, x.FixedNumbers)
            ).ToList();

        }

        /// <summary>
        /// Only the first cell of each sibling class is parsed and recorded, so smells point at
        /// that cell.
        /// </summary>
        private List<FixedNumberContainer> GetFixedNumbers(List<SiblingClass> siblingClasses, ExcelFormulaParser parser)
        {
            var containers = new List<FixedNumberContainer>();
            var analyzer = new FormulaAnalyzer(parser);

            foreach (var siblingClass in siblingClasses)
            {
                var fixedNumbers = GetFixedNumbersFromFormula(siblingClass.Cells[0].Formula, analyzer);
                
                // A formula that failed to parse skips its class instead of stopping the whole
                // sheet.
                if (fixedNumbers == null)
                {
                    continue;
                }

                foreach (var fixedNumber in fixedNumbers)
                {
                    // Lookup is by exact string, so two values share a container only when their
                    // round-trip text is equal.
                    var container = containers.FirstOrDefault(c => c.FixedNumber == fixedNumber);
                    
                    if (container != null)
                    {
                        container.Cells.Add(siblingClass.Cells[0]);
                    }
                    else
                    {
                        containers.Add(new FixedNumberContainer
                        {
                            FixedNumber = fixedNumber,
                            Cells = new List<Cell>() {siblingClass.Cells[0]}
                        });
                    }
                }
            }
            return containers;
        }

        private List<string> GetFixedNumbersFromFormula(string formula, FormulaAnalyzer analyzer)
        {
            try
            {
                // One analyzer instance serves every formula, so Parse must run before
                // FixedNumbers is read.
                analyzer.Parse(formula);
                return analyzer
                    .FixedNumbers()
                    .Where(num => !_ignoredFixedNumbers.Contains(num))
                    .Select(num => num.ToString("R", CultureInfo.InvariantCulture)).ToList();              
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so analysis goes on with the next
                // class.
                _log.Error("Formula parsing failed for [Formula: {0}] with [Exception: {1}].", formula, ex);
            }

            return null;
        }
    }
}
