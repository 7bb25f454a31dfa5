using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;
using System;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer
{
    public class Smell
    {
        public Guid Id { get; set; }
        public ObservationType AnalysisType { get; set; }
        public Guid? CellId { get; set; }
        
        public Worksheet Worksheet { get; set; }
        public long? WorksheetId { get; set; }
        
        public int RiskValue { get; private set; }

        public object Source { get; set; }
        public RiskSourceType SourceType { get; set; }
        public Refactoring Refactoring { get; private set; }

        public string Location { get; private set; }

        /// <summary>
        /// Counts as cell-based when either the source object is a Cell or the source type says
        /// Cell, so a source of another type tagged as Cell still returns true.
        /// </summary>
        public bool IsCellBased()
        {
            if (this.Source is Cell || this.SourceType == RiskSourceType.Cell)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Initializes a new instance of the Smell class.
        /// </summary>
        /// <param name="analysisType">The analysis type that discovered this smell.</param>
        /// <param name="source">The source of the smell.</param>
        /// <param name="sourceType">The type of the source.</param>
        /// <param name="riskValue">The risk value of this smell.</param>
        /// <param name="refactoringType">The type of refactoring that has been suggested for the smell.</param>
        /// <param name="refactoringArguments">The arguments to go with the refactoring</param>
        /// <param name="explanationArguments">The arguments to go with the refactoring explanation</param>
        /// <param name="locationString">The location of the observation.</param>
        public Smell(ObservationType analysisType, object source, RiskSourceType sourceType, int riskValue, RefactoringType refactoringType, IList<string> refactoringArguments = null, IList<string> explanationArguments = null, string locationString = null)
        {
            // Id, CellId, Worksheet and WorksheetId are not set here; they keep Guid.Empty and
            // null until assigned.
            this.AnalysisType = analysisType;
            this.Source = source;
            this.SourceType = sourceType;
            this.RiskValue = riskValue;
            this.Location = locationString;
            // A Refactoring is always created, even when both argument lists are null; those nulls
            // are passed straight to it.
            this.Refactoring = new Refactoring(refactoringArguments, explanationArguments)
            {
                Type = refactoringType
            };
        }
    }
}
