using System.Collections.Generic;

namespace BellaTro.Domain.Observation
{
    /// <summary>
    /// A refactoring suggested for a smell, with the arguments of the refactoring and of its
    /// explanation; either list may be null.
    /// </summary>
    public class Refactoring
    {
        public Refactoring(IList<string> refactoringArguments, IList<string> explanationArguments)
        {
            RefactoringArguments = refactoringArguments;
            ExplanationArguments = explanationArguments;
        }

        public RefactoringType Type { get; set; }

        public IList<string> RefactoringArguments { get; private set; }

        public IList<string> ExplanationArguments { get; private set; }
    }
}
