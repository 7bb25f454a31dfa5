/*
 * Finds runs of two or more arithmetic operators (-, /, +, *) in formula text after removing
 * double-quoted literals. It returns one OperatorRepetition per run, holding the run's text, its
 * length and whether every character is the same. Runs whose whole text is "/-", "*-" or "+-" are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    internal class OperatorRepetitionDetector : IOperatorRepetitionDetector
    {
        private readonly Regex MultipleOperators = new Regex(@"(-|/|\+|\*)(-|/|\+|\*)+", RegexOptions.Compiled);
        /// <summary>
        /// These are compared with the whole match, and the regex is greedy, so "*--" is one run of
        /// three and is reported even though it starts with "*-".
        /// </summary>
        private List<string> IgnoredRepetitions = new List<string>{ "/-", "*-", "+-"};
        /// <summary>
        /// Strings are removed first so that operators inside text literals such as "a--b" are not
        /// reported. An empty literal or an escaped quote ("") matches as a literal of its own.
        /// </summary>
        private const string StringsPattern = @"\""[^\""]*\""";

        public IList<OperatorRepetition> GetOperatorRepetitions(string repetitionSource)
        {
            IList<OperatorRepetition> operatorRepetitions = new List<OperatorRepetition>();

            // Null or empty input gives an empty list, not null.
            if (string.IsNullOrEmpty(repetitionSource))
                return operatorRepetitions;

            string searchString = RemoveStrings(repetitionSource);

            MatchCollection matches = MultipleOperators.Matches(searchString);

            OperatorRepetition operatorRepetition;
            foreach (Match match in matches)
            {
                if (IgnoredRepetitions.Contains(match.Value))
                    continue;

                operatorRepetition = GetOperatorRepetition(match);
                operatorRepetitions.Add(operatorRepetition);
            }

            return operatorRepetitions;
        }

        private OperatorRepetition GetOperatorRepetition(Match multipleOperatorsMatch)
        {
            var operatorRepetition = new OperatorRepetition();
            // Match length equals the operator count, since every matched character is an
            // operator; "--" gives 2 and "*--" gives 3.
            operatorRepetition.OperatorCount = multipleOperatorsMatch.Length;
            operatorRepetition.SourceString = multipleOperatorsMatch.Value;
            operatorRepetition.SameOperator = AreAllCharactersTheSame(operatorRepetition.SourceString);
            return operatorRepetition;
        }

        private bool AreAllCharactersTheSame(string input)
        {
            // A match always has at least two characters, so one distinct character means a run
            // like "--" or "+++".
            bool retVal = input.Distinct().Count() == 1? true : false;
            return retVal;
        }

        private string RemoveStrings(string source)
        {
            string resultString = Regex.Replace(source, StringsPattern, string.Empty);
            return resultString;
        }
    }
}
