/*
 * Reports lookup formulas as approximate-lookup smells. CalculateRisk skips cells that are not
 * lookup formulas and asks the cell lookup processor for the reference detail. It then adds one
 * smell whose severity depends on whether the lookup is sorted. The two argument lists are built
 * from that same detail.
 */
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Processors;
using System;
using System.Collections.Generic;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class ApproximateLookupAnalyzer : RiskAnalyzer
    {
        /// <summary>
        /// Splitting on this marker and keeping index 0 leaves the function name, e.g.
        /// "VLOOKUP(A1,B2:C9,2)" gives "VLOOKUP".
        /// </summary>
        private const char ParanthesisOpeningMarker = '(';
        private readonly ICellLookupProcessor _cellLookupProcessor;

        public ApproximateLookupAnalyzer() : base()
        {
            _cellLookupProcessor = new CellLookupProcessor();
            AnalysisType = ObservationType.ApproximateLookup;
        }

        public override void CalculateRisk(Cell cell)
        {
            if (!cell.IsFormula || !cell.IsLookup)
            {
                return;
            }

            var lookupReferenceDetail = _cellLookupProcessor.GetLookupReference(cell);

            // A null detail means the processor found nothing to report, so no smell is added.
            if (lookupReferenceDetail != null)
            {
                // Severity is 1 when the lookup range is sorted and 3 when it is not.
                Smells.Add(new Smell(ObservationType.ApproximateLookup,
                                        cell,
                                        RiskSourceType.SpreadsheetCell,
                                        lookupReferenceDetail.IsSorted ? 1 : 3,
                                        RefactoringType.UseAnAddress,
                                        explanationArguments: GetRefactoringArguments(lookupReferenceDetail),
                                        refactoringArguments: GetExplanationArguments(lookupReferenceDetail)));
            }
        }




        /// <summary>
        /// The order is the sorted flag as "True" or "False", the bare function name, then the
        /// lookup reference text.
        /// </summary>
        private List<string> GetRefactoringArguments(DTO.ReferenceDetail referenceDetail)
        {
            return new List<string>()
            {
                referenceDetail.IsSorted.ToString(),
                referenceDetail.Function.Split(ParanthesisOpeningMarker)[0],
                                                      referenceDetail.LookupReference.ToString()
            };
        }

        /// <summary>
        /// Builds the same three entries in the same order as the other argument builder.
        /// </summary>
        private List<string> GetExplanationArguments(DTO.ReferenceDetail referenceDetail)
        {
            return new List<string>()
            {
                referenceDetail.IsSorted.ToString(),
                referenceDetail.Function.Split(ParanthesisOpeningMarker)[0],
                                                      referenceDetail.LookupReference.ToString()
            };
        }
    }
}
