/*
 * Lists the refactorings that can be suggested for a smell; a Refactoring holds one in its Type.
 */
namespace BellaTro.Domain.Observation
{
    /// <summary>
    /// The refactoring suggested for a smell.
    /// </summary>
    public enum RefactoringType
    {
        /// <summary>
        /// None is 0, so a Refactoring whose Type is never set reports None.
        /// </summary>
        None,
        ConditionalIf,
        DeleteHiddenCells,
        DeleteHiddenColumns,
        DisplaySheet,
        DisplaySheetVeryHidden,
        DoNothing,
        DuplicateCell,
        ExpandTheArguments,
        FeatureEnvyFile,
        FeatureEnvySheet,
        FixDivisionByZero,
        FixInvalidNumber,
        FixInvalidReference,
        FixInvalidValue,
        FixNotAvailable,
        FixNullIntersection,
        FixSumIncludesSubtotals,
        FixUnknownName,
        FixedNumber011SmellDoubleName,
        FixedNumber011SmellMultipleName,
        FixedNumber011SmellSingleName,
        FixedNumber012SmellName,
        Generalization,
        IntroduceParameter,
        KeepOnlyOneArgument,
        RemoveGroupOfFormulasWithEmptyCellReference,
        RemovePairOfEmptyCellReferences,
        RemovePairOfFormulasWithSingleEmptyCellReference,
        RemoveSingleEmptyCellReference,
        RemoveSingleFormulaWithManyEmptyCellReferences,
        RemoveValuesFromRange,
        SecondDegreeErrorInMultipleFormulas,
        SecondDegreeErrorInSingleFormula,
        SwitchReferenceToTopLeftCell,
        /// <summary>
        /// These explicit values equal the implicit count (SwitchReferenceToTopLeftCell is 34), so
        /// inserting a member above would give two names the same number.
        /// </summary>
        SingleDoubleOperator = 35,
        SingleMultipleDoubleOperator = 36,
        MultipleDoubleOperator = 37,
        MultipleMultipleDoubleOperator = 38,
        /// <summary>
        /// Counting resumes after 38, so TestCircularChain is 39 and UseAnAddress 43.
        /// </summary>
        TestCircularChain,
        UnhideRows,
        UnmergeCell,
        UnmergeCellAndAlign,
        UseAnAddress
    }
}
