/*
 * Represents one worksheet column by its index and hidden flag, and lets risk analyzers visit it
 * through Accept. GetName and ToString both turn Index into text through AuxConverter, and GetName
 * puts the worksheet name in front.
 */
using System.Collections.Generic;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using Fenravio.Util;

namespace Fenravio.BellaTro.DataModel
{
    public class Column : IVisitable
    {
        private Worksheet _worksheet;
        private int _index;
        private bool _isHidden;

        public Worksheet Worksheet
        {
            get { return _worksheet; }
            set { _worksheet = value; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; }
        }

        /// <summary>
        /// Visits the analyzers in list order, passing each one this column; an empty list does
        /// nothing.
        /// </summary>
        public void Accept(IList<IRiskAnalyzer> analyzers)
        {
            foreach (IRiskAnalyzer analyzer in analyzers)
            {
                analyzer.CalculateRisk(this);
            }
        }

        public void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config)
        {
            
        }


        public string GetName()
        {
            // Needs Worksheet to be set, since its Name is read; the sheet part and the column
            // part are joined by "!".
            return Worksheet.Name + "!" + AuxConverter.ConvertColumnToStr(Index);
        }

        public override string ToString()
        {
            return AuxConverter.ConvertColumnToStr(Index);
        }
    }
}
