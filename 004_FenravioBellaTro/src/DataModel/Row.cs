/*
 * A worksheet row that risk analyzers visit, named from its zero-based Index.
 */
using System.Collections.Generic;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;

namespace Fenravio.BellaTro.DataModel
{
    public class Row : IVisitable
    {
        public Worksheet Worksheet { get; set; }
        public int Index { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>
        /// Runs each analyzer's CalculateRisk on this row in list order.
        /// </summary>
        public void Accept(IList<IRiskAnalyzer> analyzers)
        {
            foreach (var riskAnalyzer in analyzers)
            {
                riskAnalyzer.CalculateRisk(this);
            }
        }

        public string GetName()
        {
            // Index is zero-based, so row 0 of sheet "Data" is named "Data!1".
            return this.Worksheet.Name + "!" + (Index + 1);
        }

        public override string ToString()
        {
            return (Index + 1).ToString();
        }

        /// <summary>
        /// Does nothing, so rows take no part in preprocessing.
        /// </summary>
        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
        }
    }
}
