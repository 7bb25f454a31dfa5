/*
 * Resolves the lookup reference of a given cell into a ReferenceDetail.
 */
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DTO;

namespace Fenravio.BellaTro.SmellAnalyzer.Processors
{
    public interface ICellLookupProcessor
    {
        ReferenceDetail GetLookupReference(Cell cell);
    }
}
