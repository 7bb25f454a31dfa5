/*
 * Carries a looked-up Reference together with a function name and a sorted flag, with no behaviour
 * of its own.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.DTO
{
    using Fenravio.BellaTro.DataModel;

    public class ReferenceDetail
    {
        public ReferenceDetail()
        {
        }

        public Reference LookupReference { get; set; }

        public string Function { get; set; }

        public bool IsSorted { get; set; }
    }
}
