/*
 * A list that carries a settable key, so it can act as an IGrouping.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenravio.BellaTro.SmellAnalyzer.Utils
{
    public class DefaultGrouping<TKey, TElement> : List<TElement>, IGrouping<TKey, TElement>
    {
        public TKey Key { get; set; }
    }
}
