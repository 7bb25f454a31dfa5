using System.Linq;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer.DoubleOperator
{
    /// <summary>
    /// One run of consecutive arithmetic operators found inside a formula.
    /// </summary>
    internal class OperatorRepetition
    {
        public string SourceString { get; set; }
        /// <summary>
        /// This equals the length of SourceString, because each operator is one character.
        /// </summary>
        public int OperatorCount { get; set; }
        public bool SameOperator { get; set; }

        /// <summary>
        /// Returns the first operator in this repetition or <b>String.Empty</b>
        /// if none is found.
        /// </summary>
        public string FirstOperator
        {
            get 
            {
                if (string.IsNullOrEmpty(SourceString))
                    return string.Empty;

                return SourceString.FirstOrDefault().ToString();
            }
        }

        /// <summary>
        /// Returns the second operator in this repetition or <b>String.Empty</b>
        /// if none is found.
        /// </summary>
        public string SecondOperator
        {
            get
            {
                if (string.IsNullOrEmpty(SourceString) || (SourceString.Length == 1))
                    return string.Empty;

                return SourceString.ElementAt(1).ToString();
            }
        }
    }
}
