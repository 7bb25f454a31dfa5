/*
 * Names each kind of risk an analyzer can report, one member per kind, with no explicit values.
 */
namespace BellaTro.Domain.Observation
{
    /// <summary>
    /// The kind of risk an analyzer observed.
    /// </summary>
    public enum ObservationType
    {
        /// <summary>
        /// Values count from 0 in declaration order, so inserting a member shifts the number of
        /// every member after it.
        /// </summary>
        ApproximateLookup,
        CircularChain,
        ConditionalComplexity,
        DoubleOperator,
        DuplicatedCalculations,
        EmptyCellReference,
        FeatureEnvy,
        Hidden,
        HiddenColumn,
        HiddenRow,
        HiddenSheet,
        InterruptedFormulaRange,
        ManyOperations,
        ManyReferences,
        MergedCell,
        NumberInFormulaSmell,
        ReferenceToMergedCell,
        SecondDegreeErrorInFormula,
        StandardCellError,
        SumIncludesSubtotals,
        UnexpectedRange
    }
}
