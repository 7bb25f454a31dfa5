/*
 * Finds operator repetitions within a source string and returns them as a list.
 */
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    internal interface IOperatorRepetitionDetector
    {
        IList<OperatorRepetition> GetOperatorRepetitions(string repetitionSource);
    }
}
