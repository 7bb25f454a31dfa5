/*
 * Base class for analyzers that holds the analysis type and a shared list of found smells. It
 * offers a CalculateRisk overload for each granularity, from cell up to spreadsheet. Every
 * overload does nothing by default, so a subclass overrides only the level it inspects and
 * inherits no-ops for the rest.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    using Fenravio.BellaTro.DataModel;
    using global::BellaTro.Domain.Observation;
    using System.Collections.Generic;

    public abstract class RiskAnalyzer : IRiskAnalyzer
    {
        /// <summary>
        /// The risk scale runs from 0 to 3. CircleChainAnalyzer reports its smells with
        /// DefaultRiskValue.
        /// </summary>
        protected const int NoRiskValue = 0;
        protected const int DefaultRiskValue = 1;
        protected const int MediumRiskValue = 2;
        protected const int HighRiskValue = 3;

        public RiskAnalyzer()
        {
            // The list starts empty and is only appended to, so smells from repeated CalculateRisk
            // calls accumulate.
            this.Smells = new List<Smell>();
        }

        public ObservationType AnalysisType { get; set; }

        public List<Smell> Smells { get; set; }

        public virtual void CalculateRisk(Cell c)
        {
        }

        public virtual void CalculateRisk(SiblingClass s, Fenravio.Parsing.FormulaAnalyzer analyzer = null)
        {
        }

        public virtual void CalculateRisk(Row r)
        {
        }

        public virtual void CalculateRisk(Column c)
        {
        }

        public virtual void CalculateRisk(Worksheet w)
        {
        }

        public virtual void CalculateRisk(Spreadsheet s)
        {
        }
    }
}
