/*
 * Adds two dictionary helpers: one moves a value to a new key, the other adds a KeyValuePair.
 */
using System.Collections.Generic;

namespace Quaneren.CadShotVision.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A missing oldKey throws at the lookup before anything changes. An existing newKey throws
        /// at Add after oldKey has already been removed.
        /// </summary>
        public static void Replace<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey oldKey, TKey newKey)
        {
            var value = dict[oldKey];
            dict.Remove(oldKey);
            dict.Add(newKey, value);
        }

        public static void Add<TKey, TValue>(this IDictionary<TKey, TValue> dict, KeyValuePair<TKey, TValue> pair)
        {
            dict.Add(pair.Key, pair.Value);
        }
    }
}
