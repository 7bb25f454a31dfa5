/*
 * Tests a string against several candidates, stopping at the first match; an empty candidate set
 * gives false.
 */
using System.Collections.Generic;
using System.Linq;

namespace BellaTro.Infrastructure.Extensions
{
    public static class StringUtilExtensions
    {
        public static bool ContainsAny(this string value, IEnumerable<string> tokens)
        {
            return tokens.Any(value.Contains);
        }

        public static bool StartsWithAny(this string value, IEnumerable<string> candidates)
        {
            // The one-argument StartsWith and EndsWith compare by current culture, unlike
            // Contains, which is ordinal.
            return candidates.Any(value.StartsWith);
        }

        public static bool EndsWithAny(this string value, IEnumerable<string> candidates)
        {
            return candidates.Any(value.EndsWith);
        }
    }
}
