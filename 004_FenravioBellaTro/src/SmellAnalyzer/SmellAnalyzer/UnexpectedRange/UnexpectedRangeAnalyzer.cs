using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Processors;
using System.Collections.Generic;
using System.Linq;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.UnexpectedRange
{
    /// <summary>
    /// Flags formula ranges whose first or last cell breaks the data type of the cells inside, or
    /// whose neighbouring outside cell would fit in, and reports at most one smell per sibling
    /// class.
    /// </summary>
    public class UnexpectedRangeAnalyzer : RiskAnalyzer
    {
        /// <summary>
        /// Ranges with fewer than four cells, before or after trimming, are skipped, so the bound
        /// helpers can index the second and second-to-last cells.
        /// </summary>
        private const int minimumRangeLength = 4;

        /// <summary>
        /// Unused by the shown code; the multiple-range rule is enforced by
        /// CellContainsMoreThanOneRange instead.
        /// </summary>
        List<string> FunctionsThatRequireMultipleRanges = new List<string>();

        List<string> AcceptedFunctions = new List<string>() {   ExcelFunctions.LOOKUP,
                                                                ExcelFunctions.VLOOKUP,
                                                                ExcelFunctions.HLOOKUP,
                                                                ExcelFunctions.SUMIF,
                                                                ExcelFunctions.INDEX,
                                                                ExcelFunctions.MATCH,
                                                                ExcelFunctions.COUNT,
                                                                ExcelFunctions.COUNTA,
                                                                ExcelFunctions.COUNTIF};

        public UnexpectedRangeAnalyzer() : base()
        {
            AnalysisType = ObservationType.UnexpectedRange;
        }

        public override void CalculateRisk(SiblingClass siblingClass, Fenravio.Parsing.FormulaAnalyzer analyzer = null)
        {
            List<UnexpectedRangeInfo> foundUnexpectedRanges = new List<UnexpectedRangeInfo>();

            //Start of the execution process: analyze all cells of the given sibling class
            foreach (Cell formulaCell in siblingClass.Cells)
            {
                // Formulas with two or more multi-cell references are skipped entirely, so a range
                // paired with another range in one formula is never judged.
                if (!CellContainsAcceptedFunctions(formulaCell) || CellContainsMoreThanOneRange(formulaCell.ReferencedCellsOrRanges))
                    continue;

                //if we got this far then we can iterate over every reference list and search for unexpected ranges on each one
                foreach (Reference reference in GetRangesInFormulaCell(formulaCell))
                {
                    //step 2: take the references contained in the formula and for each such reference:
                    //let verticalRange = the column, and horizontalRange = row of this range
                    //step 3: take the range which is not "empty" between all and check if it's expected or not

                    UnexpectedRangeInfo unexpectedRangeInfo = FindUnexpectedRangeInReference(reference, formulaCell, siblingClass);

                    if (unexpectedRangeInfo != null) foundUnexpectedRanges.Add(unexpectedRangeInfo);
                }
            }

            if (!foundUnexpectedRanges.Any())
                return;

            // Only the first finding is reported; with several findings the smell switches to the
            // multiple-ranges refactoring but still quotes just this one.
            UnexpectedRangeInfo unexpectedRange = foundUnexpectedRanges.First();
            Smell smell = null;
            if (foundUnexpectedRanges.Count == 1)
                smell = CreateUnexpectedRangeSmell(unexpectedRange);
            else if (foundUnexpectedRanges.Count > 1)
                smell = CreateMultipleUnexpectedRangesSmell(unexpectedRange);

            Smells.Add(smell);
        }

        private bool CellContainsAcceptedFunctions(Cell formulaCell)
        {
            bool containsAcceptedFunctions = false;

            //ensure we don't get nulls
            if (formulaCell.Functions != null)
                containsAcceptedFunctions = formulaCell.Functions.Intersect(AcceptedFunctions).Any();

            return containsAcceptedFunctions;
        }

        private bool CellContainsMoreThanOneRange(List<Reference> references)
        {
            // Single-cell references do not count, so A1 plus B1:B10 still passes as one range.
            return references.Where(reference => reference.ReferencedCells.Count > 1).Count() > 1;
        }

        private Smell CreateUnexpectedRangeSmell(UnexpectedRangeInfo unexpectedRangeInfo)
        {
            string source = unexpectedRangeInfo.Source.Location.ToString();

            List<string> refactoringArgs = new List<string>() { unexpectedRangeInfo.UnexpectedRange, source };
            List<string> explanationArgs = new List<string>() { unexpectedRangeInfo.UnexpectedRange,
                                                                 unexpectedRangeInfo.ExpectedRange, source };
            string sourceInfo = string.Join("|", unexpectedRangeInfo.SiblingClass.ContiguousCellRanges);

            Smell smell = new Smell(AnalysisType,
                unexpectedRangeInfo.SiblingClass,
                RiskSourceType.SpreadsheetFormula,
                1,
                RefactoringType.ExpandTheArguments,
                explanationArgs,
                refactoringArgs,
                sourceInfo);

            return smell;
        }

        private Smell CreateMultipleUnexpectedRangesSmell(UnexpectedRangeInfo unexpectedRangeInfo)
        {
            string source = unexpectedRangeInfo.Source.Location.ToString();

            List<string> refactoringArgs = new List<string>    { unexpectedRangeInfo.DetectionRange,
                                                                 unexpectedRangeInfo.UnexpectedRange,
                                                                 source};
            List<string> explanationArgs = new List<string>    { unexpectedRangeInfo.UnexpectedRange,
                                                                 unexpectedRangeInfo.ExpectedRange,
                                                                 source,
                                                                 unexpectedRangeInfo.DetectionRange};
            string sourceInfo = string.Join("|", unexpectedRangeInfo.SiblingClass.ContiguousCellRanges);

            Smell smell = new Smell(AnalysisType,
                unexpectedRangeInfo.SiblingClass,
                RiskSourceType.SpreadsheetFormula,
                1,
                RefactoringType.KeepOnlyOneArgument,
                explanationArgs,
                refactoringArgs,
                sourceInfo);

            return smell;
        }

        /// <summary>
        /// Takes a reference and checks if it is expected or not. If not, than returns <see cref="UnexpectedRangeInfo"/> containing
        /// all the needed info for creating a smell as well as for future use when refactoring.
        /// </summary>
        /// <param name="reference">Reference to analyze</param>
        /// <param name="formulaCell">The parent formula</param>
        /// <param name="siblingClass">Corresponding sibling class</param>
        /// <returns></returns>
        private UnexpectedRangeInfo FindUnexpectedRangeInReference(Reference reference, Cell formulaCell, SiblingClass siblingClass)
        {
            List<Cell> verticalRange = null, horizontalRange = null;

            bool isReferenceVertical = IsReferenceVertical(reference);
            bool isReferenceHorizontal = IsReferenceHorizontal(reference);
            // A reference spanning several rows and columns is treated as diagonal and checked
            // through its first column and first row only.
            bool isReferenceDiagonal = !isReferenceVertical && !isReferenceHorizontal;

            if (isReferenceDiagonal)
            {
                // take first row and first column
                verticalRange = TrimRange(TakeFirstColumn(reference));
                horizontalRange = TrimRange(TakeFirstRow(reference));
            }
            else
            {
                if (isReferenceVertical)
                    verticalRange = TrimRange(reference.ReferencedCells);
                else if (isReferenceHorizontal)
                    horizontalRange = TrimRange(reference.ReferencedCells);
            }

            RangeBounds bounds;

            // For a diagonal reference an HLOOKUP skips the column check and, below, a VLOOKUP
            // skips the row check; the vertical result wins when both would flag.
            if ((isReferenceVertical || isReferenceDiagonal && !formulaCell.IsHlookup) && verticalRange.Count >= minimumRangeLength)
            {
                bounds = GetRangeBoundsFromVerticalRange(verticalRange);
                if (CheckUnexpectedRange(bounds, verticalRange, formulaCell.Formula))
                    return CreateUnexpectedRangeInfo(verticalRange, bounds, formulaCell, siblingClass);
            }

            if ((isReferenceHorizontal || isReferenceDiagonal && !formulaCell.IsVlookup) && horizontalRange.Count >= minimumRangeLength)
            {
                bounds = GetRangeBoundsFromHorizontalRange(horizontalRange);
                if (CheckUnexpectedRange(bounds, horizontalRange, formulaCell.Formula))
                    return CreateUnexpectedRangeInfo(horizontalRange, bounds, formulaCell, siblingClass);
            }

            return null;
        }

        private IEnumerable<Reference> GetRangesInFormulaCell(Cell formulaCell)
        {
            // Whole-row or whole-column references are excluded, since their ends are the sheet
            // edges rather than chosen cells.
            return formulaCell.ReferencedCellsOrRanges.Where(reference => !reference.IsAnEntireRowOrColumn)
                                                      .Where(reference => reference.ReferencedCells.Count >= minimumRangeLength);
        }

        private bool IsReferenceVertical(Reference reference)
        {
            return reference.MinLocation.Column == reference.MaxLocation.Column;
        }

        private bool IsReferenceHorizontal(Reference reference)
        {
            return reference.MinLocation.Row == reference.MaxLocation.Row;
        }

        /// <summary>
        /// This functions assumes that the <paramref name="horizontalRange"/> has a minimum length of 4.
        /// </summary>
        /// <param name="horizontalRange"></param>
        /// <returns></returns>
        private RangeBounds GetRangeBoundsFromHorizontalRange(List<Cell> horizontalRange)
        {
            Cell firstCell = horizontalRange.First();
            Cell lastCell = horizontalRange.Last();

            RangeBounds bounds = new RangeBounds()
            {
                LowerExtremity = firstCell,
                NextToLowerExtremity = firstCell.Worksheet.GetCell(firstCell.Location.Column - 1, firstCell.Location.Row),
                UpperExtremity = lastCell,
                NextToUpperExtremity = lastCell.Worksheet.GetCell(lastCell.Location.Column + 1, lastCell.Location.Row)
            };

            return bounds;
        }

        /// <summary>
        /// This functions assumes that the <paramref name="verticalRange"/> has a minimum length of 4.
        /// </summary>
        /// <param name="verticalRange"></param>
        /// <returns></returns>
        private RangeBounds GetRangeBoundsFromVerticalRange(List<Cell> verticalRange)
        {
            Cell firstCell = verticalRange.First();
            Cell lastCell = verticalRange.Last();

            RangeBounds bounds = new RangeBounds()
            {
                LowerExtremity = firstCell,
                NextToLowerExtremity = firstCell.Worksheet.GetCell(firstCell.Location.Column, firstCell.Location.Row - 1),
                UpperExtremity = lastCell,
                NextToUpperExtremity = lastCell.Worksheet.GetCell(lastCell.Location.Column, lastCell.Location.Row + 1)
            };

            return bounds;
        }

        /// <summary>
        /// Checks if one of the extremities of the <paramref name="rangeBounds"/> is inconsistent with the rest of <paramref name="range"/>.
        /// </summary>
        /// <returns>True if unexpected range is found, false if all extremities are consistent</returns>
        private bool CheckUnexpectedRange(RangeBounds rangeBounds, List<Cell> range, string formula)
        {
            // Each reference type is computed from interior cells so the extremity being tested
            // does not decide its own expected type.
            CellDataType lowerExtremityRangeType = GetRangeTypeForLowerExtremity(range);
            CellDataType upperExtremityRangeType = GetRangeTypeForUpperExtremity(range);
            CellDataType nextToLowerExtremityRangeType = GetRangeTypeForNextToLowerExtremity(range);
            CellDataType nextToUpperExtremityRangeType = GetRangeTypeForNextToUpperExtremity(range);

            //check if the extremities are of consistent type with their range
            if (rangeBounds.LowerExtremity != null)
                rangeBounds.IsLowerExtremityInconsistent = IsInconsistent(rangeBounds.LowerExtremity, lowerExtremityRangeType, formula);

            if (rangeBounds.UpperExtremity != null)
                rangeBounds.IsUpperExtremityInconsistent = IsInconsistent(rangeBounds.UpperExtremity, upperExtremityRangeType, formula);

            //if either of these is true then we know for sure that one of the extremities is of inconsistent type compared to its corresponding range
            if (!rangeBounds.IsLowerExtremityInconsistent && rangeBounds.NextToLowerExtremity != null)
                rangeBounds.IsNextToLowerExtremityConsistent = !IsInconsistent(rangeBounds.NextToLowerExtremity, nextToLowerExtremityRangeType, formula);

            if (!rangeBounds.IsUpperExtremityInconsistent && rangeBounds.NextToUpperExtremity != null)
                rangeBounds.IsNextToUpperExtremityConsistent = !IsInconsistent(rangeBounds.NextToUpperExtremity, nextToUpperExtremityRangeType, formula);

            // True when an end should be dropped or a neighbour should be added.
            return rangeBounds.IsLowerExtremityInconsistent || rangeBounds.IsUpperExtremityInconsistent
                   || rangeBounds.IsNextToLowerExtremityConsistent || rangeBounds.IsNextToUpperExtremityConsistent;
        }

        /// <summary>
        /// Determines whether a cell is inconsistent with the rest of the range.
        /// This is done based on the new inconsistency detection conventions.
        /// </summary>
        /// <param name="cell">Extremity cell</param>
        /// <param name="rangeType">Type of the range</param>
        /// <param name="formula">The source of the unexpected range</param>
        /// <returns></returns>
        private bool IsInconsistent(Cell cell, CellDataType rangeType, string formula)
        {
            if (cell == null || rangeType == null)
                return false;

            bool cellsHaveDifferentTypes = CellsHaveDifferentTypes(cell, rangeType);
            bool cellIsEmpty = cell.IsEmpty;
            // A cell holding the same formula text as the analysed cell counts as inconsistent, as
            // does an empty cell or the text "0".
            bool cellIsFormula = cell.Formula == formula;
            bool cellContains0 = cell.Content == 0.ToString();

            if (cellsHaveDifferentTypes || cellIsEmpty || cellIsFormula || cellContains0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Calculates the <see cref="CellDataType"/> that is common to all cells in the given range.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private CellDataType GetRangeType(IList<Cell> range)
        {
            if (!range.Any())
                return null;

            CellDataType type = range.First().DataType;

            foreach (Cell cell in range)
            {
                // Any mixed type among the sample returns null, and IsInconsistent then treats the
                // extremity as consistent.
                if (cell.DataType != type)
                    return null;
            }

            return type;
        }

        /// <summary>
        /// Calculates the common type of up to three elements that follow the first element of the given range.
        /// This will be used for detecting the type of the lower extremity range.
        /// </summary>
        /// <param name="range">Range to analyze.</param>
        /// <returns></returns>
        private CellDataType GetRangeTypeForLowerExtremity(List<Cell> range)
        {
            if (range.Count == 3)
            {
                // With three cells only the two after the first exist; with more, cells 2 to 4 are
                // sampled.
                return GetRangeType(range.Skip(1).Take(2).ToList());
            }
            else if (range.Count > 3)
            {
                return GetRangeType(range.Skip(1).Take(3).ToList());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Similarly as for lower extremity, we analyze up to three elements that precede the last element of the range.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private CellDataType GetRangeTypeForUpperExtremity(List<Cell> range)
        {
            if (range.Count == 3)
            {
                return GetRangeType(range.Take(2).ToList());
            }
            else if (range.Count > 3)
            {
                // For ten cells this skips six and takes indexes 6 to 8, the three before the
                // last.
                return GetRangeType(range.Skip(range.Count - 4).Take(3).ToList());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The first three elements of the range are taken and passed to <see cref="GetRangeType(IList{Cell})"/>
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private CellDataType GetRangeTypeForNextToLowerExtremity(List<Cell> range)
        {
            // Includes the first cell itself, since the neighbour sits outside the range.
            return GetRangeType(range.Take(3).ToList());
        }

        /// <summary>
        /// The last three elements of the range are taken and passed to <see cref="GetRangeType(IList{Cell})"/>
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private CellDataType GetRangeTypeForNextToUpperExtremity(List<Cell> range)
        {
            if (range.Count == 3)
            {
                return GetRangeType(range.Take(3).ToList());
            }
            else if (range.Count > 3)
            {
                return GetRangeType(range.Skip(range.Count - 3).Take(3).ToList());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Simple method for checking if two cells have different typoes based on the parameters of the range it has been passed with.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="rangeType"></param>
        /// <returns></returns>
        private bool CellsHaveDifferentTypes(Cell cell, CellDataType rangeType)
        {
            if (cell == null)
                return false;

            return cell.DataType != rangeType;
        }

        /// <summary>
        /// Takes only the cells in the referenced cells which belong on the first column
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        private List<Cell> TakeFirstColumn(Reference reference)
        {
            Cell firstCell = reference.ReferencedCells.FirstOrDefault();

            if (firstCell == null)
                return new List<Cell>();

            List<Cell> firstColumnCells = reference.ReferencedCells.Where(cell => cell.Location.Column == firstCell.Location.Column).ToList();

            return firstColumnCells;
        }

        /// <summary>
        /// Takes only the cells in the referenced cells which belong on the first row
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        private List<Cell> TakeFirstRow(Reference reference)
        {
            Cell firstCell = reference.ReferencedCells.FirstOrDefault();

            if (firstCell == null)
                return new List<Cell>();

            List<Cell> firstRowCells = reference.ReferencedCells.Where(cell => cell.Location.Row == firstCell.Location.Row).ToList();

            return firstRowCells;
        }

        /// <summary>
        /// Takes a range and removed the empty cells on the extremities.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        private List<Cell> TrimRange(List<Cell> range)
        {
            // If every cell is empty both indexes are -1, so Skip(-1).Take(1) yields the first
            // cell, and the length check then rejects the range.
            int start = range.FindIndex(cell => !cell.IsEmpty);
            int end = range.FindLastIndex(cell => !cell.IsEmpty);

            return range.Skip(start).Take(end - start + 1).ToList();
        }

        private UnexpectedRangeInfo CreateUnexpectedRangeInfo(List<Cell> range, RangeBounds rangeBounds, Cell formulaCell, SiblingClass siblingClass)
        {
            if (!range.Any())
                return null;

            string expectedRange = GetExpectedRange(range, rangeBounds);
            // Reported as first:last of the trimmed range, so it may differ from the formula text
            // when empty ends were trimmed.
            string unexpectedRange = $"{range.First().Location}:{range.Last().Location}";
            string detectionRange = string.Join(" ", siblingClass.ContiguousCellRanges);

            var unexpectedRangeInfo = new UnexpectedRangeInfo()
            {
                DetectionRange = detectionRange,
                ExpectedRange = expectedRange,
                UnexpectedRange = unexpectedRange,
                Source = formulaCell,
                SiblingClass = siblingClass,
            };

            return unexpectedRangeInfo;
        }

        /// <summary>
        /// Gets the expected range based on the rules above.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="rangeBounds"></param>
        /// <returns></returns>
        private string GetExpectedRange(List<Cell> range, RangeBounds rangeBounds)
        {
            string lowerExtremity = range.First().Location.ToString();
            string upperExtremity = range.Last().Location.ToString();

            // Shrinking takes priority; if either end is inconsistent, neighbour expansion is
            // ignored, e.g. A1:A10 with a header in A1 becomes A2:A10.
            if (rangeBounds.IsLowerExtremityInconsistent)
            {
                lowerExtremity = range.ElementAt(1).Location.ToString();
            }

            if (rangeBounds.IsUpperExtremityInconsistent)
            {
                upperExtremity = range.ElementAt(range.Count - 2).Location.ToString();
            }

            if (rangeBounds.IsLowerExtremityInconsistent || rangeBounds.IsUpperExtremityInconsistent)
                return $"{lowerExtremity}:{upperExtremity}";

            // Otherwise a consistent neighbour extends that end, e.g. A2:A9 with matching A10
            // becomes A2:A10.
            if (rangeBounds.NextToLowerExtremity != null && rangeBounds.IsNextToLowerExtremityConsistent)
            {
                lowerExtremity = rangeBounds.NextToLowerExtremity.Location.ToString();
            }

            if (rangeBounds.NextToUpperExtremity != null && rangeBounds.IsNextToUpperExtremityConsistent)
            {
                upperExtremity = rangeBounds.NextToUpperExtremity.Location.ToString();
            }

            return $"{lowerExtremity}:{upperExtremity}";
        }
    }
}
