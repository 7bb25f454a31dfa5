/*
 * Fluent builder for double-operator smells: each With method returns the builder, so sibling
 * class, repetition and source cell can be chained before Build.
 */
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    internal interface IDoubleOperatorSmellBuilder
    {
        IDoubleOperatorSmellBuilder WithSiblingClass(SiblingClass siblingClass);
        IDoubleOperatorSmellBuilder WithOperatorRepetition(OperatorRepetition operatorRepetition);
        IDoubleOperatorSmellBuilder WithSourceCell(Cell sourceCell);
        Smell Build();
    };
}
