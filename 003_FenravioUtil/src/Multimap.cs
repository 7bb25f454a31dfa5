using System.Collections.Generic;

namespace Fenravio.Util
{
    public static class Multimap
    {
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        public static void Add<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue value)
        {

            List<TValue> list;
            if (!dictionary.ContainsKey(key))
            {
                list = new List<TValue>();
                list.Add(value);
                dictionary.Add(key, list);
            }
            else
            {
                dictionary.TryGetValue(key, out list);
                list.Add(value);
            }

        }
    }
}
