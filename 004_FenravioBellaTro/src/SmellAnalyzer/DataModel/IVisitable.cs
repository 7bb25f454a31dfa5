/*
 * Visitor contract: an element accepts a list of risk analyzers, or a set of preprocessors with a
 * files container and config.
 */
using Fenravio.BellaTro.SmellAnalyzer.Preprocessors;
using Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer;
using System.Collections.Generic;

namespace Fenravio.BellaTro.SmellAnalyzer.DataModel
{
    interface IVisitable
    {
        void Accept(IList<IRiskAnalyzer> analyzers);

        void Accept(ISet<IPreprocessor> preprocessors, ExternalPartyFilesContainer container, PreprocessingConfig config);
    }
}
