/*
 * Flags a sibling class of cells as feature envy when its first cell's formula has more references
 * to an outside target than inside references. CalculateRisk gathers the counts through
 * ReferenceInfo and scores them with CalculateRiskValue. On a positive score it adds a Smell to
 * Smells, with the most-referenced worksheet names as its arguments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using Fenravio.Parsing;
using BellaTro.Infrastructure.AppUtils;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer {

    /// <summary>
    /// Analyzes feature envy
    /// </summary>
    public class FeatureEnvyAnalyzer : RiskAnalyzer {
        #region cons

        /// <summary>
        /// Basic constructor
        /// </summary>
        public FeatureEnvyAnalyzer() {            
            AnalysisType = ObservationType.FeatureEnvy;
        }

        #endregion

        #region private methods

        /// <summary>
        /// The sheet variant is chosen when MaxReferencedWorksheets holds more than one entry; with
        /// one or zero entries the file variant is chosen.
        /// </summary>
        private RefactoringType GetRefactoringType(ReferenceInfo referenceInfo) {
            return referenceInfo.MaxReferencedWorksheets.Count > 1 ? 
                RefactoringType.FeatureEnvySheet : RefactoringType.FeatureEnvyFile;
        }

        #endregion

        #region override methods

        /// <summary>
        /// Calculates the risk value for this detection mechanism
        /// </summary>
        public override void CalculateRisk(SiblingClass siblingClass, FormulaAnalyzer analyzer = null) {
            // Only the first cell is inspected, and it stands for the whole sibling class.
            Cell featureCell = siblingClass.Cells[0];

            // Lookup cells and formulas containing INDEX (case-sensitive match) are skipped and
            // never produce a smell.
            if (featureCell.IsLookup || featureCell.Formula.Contains("INDEX")) {
                return;
            }

            ReferenceInfo info = new ReferenceInfo(featureCell);
            int referenceDifference = CalculateRiskValue(info);

            // A zero or negative score means inside references equal or outnumber the outside
            // count, so nothing is recorded.
            if (referenceDifference > 0) {
                string rangesAsString = string.Join("|", siblingClass.ContiguousCellRanges);
                RefactoringType refactoringType = GetRefactoringType(info);
                Smell smell = new Smell(AnalysisType, siblingClass, RiskSourceType.Formula, referenceDifference, refactoringType,
                    GetRefactoringArguments(info), GetExplanationArguments(info, referenceDifference), rangesAsString);
                Smells.Add(smell);
            }
        }

        /// <summary>
        /// Returns 0 when there are no external references at all; otherwise 5 outside minus 2
        /// inside gives 3, while 2 minus 4 gives -2.
        /// </summary>
        private int CalculateRiskValue(ReferenceInfo referenceInfo) {
            if (!referenceInfo.ExternalReferences.Any()) {
                return 0;
            }

            return referenceInfo.MaxOutsideReferencesCount - referenceInfo.NumberOfInsideReferences;
        }

        private List<String> GetRefactoringArguments(ReferenceInfo referenceInfo) {
            // Worksheet names are joined with the configured comma separator into one argument.
            string worksheetName = String.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), referenceInfo.MaxReferencedWorksheets);
            return new List<string>() { worksheetName };
        }

        private List<String> GetExplanationArguments(ReferenceInfo referenceInfo, int referenceDifference) {
            string worksheetName = String.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(),referenceInfo.MaxReferencedWorksheets);
            return new List<string>() { referenceDifference.ToString(), worksheetName };
        }
        #endregion
    }
}
