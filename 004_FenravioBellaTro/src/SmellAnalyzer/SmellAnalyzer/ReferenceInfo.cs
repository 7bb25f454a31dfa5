/*
 * Counts, for one formula cell, how many cells its references cover on its own worksheet and on
 * each other worksheet of the spreadsheet, weighting every reference by its rectangular area. The
 * constructor fills both tallies at once. The derived properties compare them, giving the
 * most-referenced outside sheets and the outside total minus the inside total.
 */
using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public class ReferenceInfo
    {
        public List<string> MaxReferencedWorksheets
        {
            get { return ExternalReferences.Where(x => x.Value == MaxOutsideReferencesCount).Select(x => x.Key).ToList(); }
        }

        public Dictionary<string, int> ExternalReferences { get; set; }
        public int MaxOutsideReferencesCount
        {
            // Max throws on an empty sequence, so this and MaxReferencedWorksheets need at least
            // one outside sheet to have been counted.
            get { return ExternalReferences.Values.Max(); }
        }
        public int NumberOfInsideReferences { get; set; }

        public int ReferenceDifference
        {
            // A cell referencing Sheet2!A1:B3 and a local C1 gives 6 minus 1, so 5.
            get { return ExternalReferences.Values.Sum() - NumberOfInsideReferences; }
        }

        public ReferenceInfo(Cell cell)
        {
            ExternalReferences = new Dictionary<string, int>();

            ComputeInsidePrecedents(cell);
            ComputeExternalReferences(cell);
        }

        private void ComputeInsidePrecedents(Cell cell)
        {
            NumberOfInsideReferences = GetReferencesToSheet(cell, cell.Worksheet);
        }

        private void ComputeExternalReferences(Cell cell)
        {
            var worksheets = cell.Worksheet.Spreadsheet.Worksheets.Where(x => x != cell.Worksheet);
            foreach (var worksheet in worksheets)
            {
                var referencesToSheet = GetReferencesToSheet(cell, worksheet);
                if (referencesToSheet <= 0)
                    continue;

                if (ExternalReferences.ContainsKey(worksheet.Name))
                {
                    ExternalReferences[worksheet.Name] += referencesToSheet;
                }
                else
                {
                    ExternalReferences.Add(worksheet.Name, referencesToSheet);
                }
            }
        }

        private int GetReferencesToSheet(Cell cell, Worksheet worksheet)
        {
            // A reference that spans several sheets adds its full area to every sheet it names.
            var references = cell.ReferencedCellsOrRanges.Where(x => x.GetReferencedWorksheets().Contains(worksheet)).Sum(x => ComputeReferenceArea(x));
            return references;
        }

        /// <summary>
        /// Area is width times height with inclusive bounds: A1:B3 gives 2 by 3, so 6, and a single
        /// cell gives 1.
        /// </summary>
        private int ComputeReferenceArea(Reference reference)
        {
            // ReSharper disable once ArrangeRedundantParentheses
            var sumArea = (reference.MaxLocation.Column - reference.MinLocation.Column + 1) *
                          (reference.MaxLocation.Row - reference.MinLocation.Row + 1);
            return sumArea;
        }
    }
}
