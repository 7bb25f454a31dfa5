using System.Collections.Generic;
using System.Linq;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain.Observation;

namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    public abstract class BaseCellErrorAnalyzer : RiskAnalyzer
    {
        protected const int NumberOfShownInExplanationRanges = 5;
        /// <summary>
        /// Cell content is compared by exact string, so only these spellings count as error values.
        /// </summary>
        protected static readonly ISet<string> Errors = new HashSet<string>
                        {
                            "#REF!", 
                            "#NULL!", 
                            "#DIV/0!", 
                            "#VALUE!", 
                            "#NAME?", 
                            "#NUM!", 
                            "#N/A"
                        };

        /// <summary>
        /// Follows the first error-valued precedent down the chain and returns the deepest one;
        /// returns null when no precedent holds an error. In a cycle of error-valued precedents the
        /// chain stops before a cell it has already passed.
        /// </summary>
        protected Cell GetErrorSource(Cell cell, ISet<Cell> visited = null)
        {
            visited = visited ?? new HashSet<Cell> { cell };
            var precedents = cell.GetPrecedents();
            if (precedents == null || precedents.Count == 0)
            {
                return null;
            }
            var prec = precedents.FirstOrDefault(precedent => Errors.Contains(precedent.Content));
            if (prec == null || !visited.Add(prec))
            {
                return null;
            }
            var source = GetErrorSource(prec, visited);
            return source ?? prec;
        }
    }
}
