/*
 * Fluent builder that turns one OperatorRepetition found in a sibling class's formula into a
 * DoubleOperator Smell. The three With methods store their argument and return the builder, so the
 * calls can be chained. Build then requires all three values to be set and classifies the
 * repetition into one of four refactoring types from SameOperator and OperatorCount. It also picks
 * which operators to quote in the explanation and joins the sibling class's contiguous ranges into
 * the location text.
 */
using System;
using System.Collections.Generic;

using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    internal class DoubleOperatorSmellBuilder : IDoubleOperatorSmellBuilder
    {
        private OperatorRepetition _operatorRepetition;
        private BellaTro.DataModel.SiblingClass _siblingClass;
        private BellaTro.DataModel.Cell _sourceCell;

        public IDoubleOperatorSmellBuilder WithOperatorRepetition(OperatorRepetition operatorRepetition)
        {
            _operatorRepetition = operatorRepetition;
            return this;
        }

        public IDoubleOperatorSmellBuilder WithSiblingClass(BellaTro.DataModel.SiblingClass siblingClass)
        {
            _siblingClass = siblingClass;
            return this;
        }

        public IDoubleOperatorSmellBuilder WithSourceCell(BellaTro.DataModel.Cell sourceCell)
        {
            _sourceCell = sourceCell;
            return this;
        }

        public Smell Build()
        {
            // Each check throws before any classification, so a builder missing any of the three
            // inputs never yields a Smell.
            if (_operatorRepetition == null) throw new ArgumentNullException("repetitionDetector");
            if (_siblingClass == null) throw new ArgumentNullException("siblingClass");
            if (_sourceCell == null) throw new ArgumentNullException("sourceCell");

            RefactoringType refactoringType = GetRefactoringType(_operatorRepetition);
            if (refactoringType == RefactoringType.None)
                return null;

            var explanationArguments = GetExplanationArguments(refactoringType, _operatorRepetition);

            // Two ranges join as "first|second", while a single range gives its own text with no
            // separator.
            var location = string.Join("|", _siblingClass.ContiguousCellRanges);

            Smell issueFound = new Smell(ObservationType.DoubleOperator,
                _siblingClass,
                RiskSourceType.Formula,
                1, 
                refactoringType,
                explanationArguments:explanationArguments,
                locationString:location
            );
            return issueFound;
        }

        private List<string> GetExplanationArguments(RefactoringType refactoringType, OperatorRepetition _operatorRepetition)
        {
            var ret = new List<string>();
            // Only the mixed two-operator case quotes both operators: for "-+" the arguments are
            // "-" and "+", while "---" (SingleMultipleDoubleOperator) quotes only "-".
            switch (refactoringType)
            {
                case RefactoringType.SingleDoubleOperator://SingleDoubleOperator = 35
                    ret.Add(_operatorRepetition.FirstOperator);
                    break;
                case RefactoringType.SingleMultipleDoubleOperator://SingleMultipleDoubleOperator = 36
                    ret.Add(_operatorRepetition.FirstOperator);
                    break;
                case RefactoringType.MultipleDoubleOperator://MultipleDoubleOperator = 37
                    ret.Add(_operatorRepetition.FirstOperator);
                    ret.Add(_operatorRepetition.SecondOperator);
                    break;
                case RefactoringType.MultipleMultipleDoubleOperator://MultipleMultipleDoubleOperator = 38
                    ret.Add(_operatorRepetition.FirstOperator);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reads the field rather than its parameter; Build passes that same field, so the two
        /// agree. For example, "--" (same operator, count 2) gives SingleDoubleOperator, and "-+-"
        /// (mixed, count 3) gives MultipleMultipleDoubleOperator.
        /// </summary>
        private RefactoringType GetRefactoringType(OperatorRepetition operatorRepetition)
        {
            RefactoringType retVal = RefactoringType.None;
            if (_operatorRepetition.SameOperator) //e.g ")--("
            {
                if (_operatorRepetition.OperatorCount > 2)
                    retVal = RefactoringType.SingleMultipleDoubleOperator;
                else
                    retVal = RefactoringType.SingleDoubleOperator;
            }
            else //e.g. ")*-("
            {
                if (_operatorRepetition.OperatorCount > 2)
                    retVal = RefactoringType.MultipleMultipleDoubleOperator;
                else
                    retVal = RefactoringType.MultipleDoubleOperator;
            }
            return retVal;
        }
    }
}
