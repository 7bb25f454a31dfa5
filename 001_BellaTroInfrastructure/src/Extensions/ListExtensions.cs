/*
 * Checks set inclusion: true when every item of list is in value, duplicates counted once; an
 * empty list gives true, a null value false.
 */
using System.Collections.Generic;
using System.Linq;

namespace BellaTro.Infrastructure.Extensions
{
    public static class ListExtensions
    {
        public static bool ContainsAll<T>(this List<T> value, List<T> list)
        {
            if (value == null)
            {
                return false;
            }

            return list.All(value.Contains);
        }
    }
}
