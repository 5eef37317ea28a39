/*
 * Moves a dictionary value from one key to another, replacing any value already stored under the
 * target key.
 */
using System.Collections.Generic;

namespace DalneLia.Collections
{
    public static class DictionaryExtensions
    {
        public static void UpdateKey<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey fromKey, TKey toKey)
        {
            var value = dic[fromKey];

            dic.Remove(fromKey);

            dic[toKey] = value;

        }
    }
}
