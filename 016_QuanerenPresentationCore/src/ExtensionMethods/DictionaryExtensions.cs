using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Appends value to the list under key. The list is created when the key is missing or maps
        /// to null. Duplicate values are kept.
        /// </summary>
        public static void AddOrAdd<T1, T2>(this Dictionary<T1, List<T2>> dictionary, T1 key, T2 value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, new List<T2> { value });
                return;
            }

            if (dictionary[key] == null)
            {
                dictionary[key] = new List<T2> { value };
                return;
            }

            dictionary[key].Add(value);
        }

        /// <summary>Returns the value of the given dictionary key, or the given default value if the key does not exist.</summary>
        /// <typeparam name="T1">Type of the dictionary's key.</typeparam>
        /// <typeparam name="T2">Type of the dictionary's value.</typeparam>
        /// <param name="dictionary">The source dictionary.</param>
        /// <param name="key">The key whose value to get.</param>
        /// <param name="defaultFunction">A function which returns the value to be returned if the key does not exist.</param>
        /// <returns>The key's value, or the given default value.</returns>
        public static T2 GetOrDefault<T1, T2>(this Dictionary<T1, T2> dictionary, T1 key, Func<T2> defaultFunction)
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            // defaultFunction runs only when the key is missing, and its result is not stored.
            return defaultFunction();
        }

        /// <summary>
        /// Pairs items by index. Unequal counts throw, and a duplicate key throws from
        /// Dictionary.Add.
        /// </summary>
        public static Dictionary<TKey, TValue> GetDictionary<TKey, TValue>(ReadOnlyCollection<TKey> keyItems, ReadOnlyCollection<TValue> valueItems)
        {
            if (keyItems.Count != valueItems.Count)
            {
                throw new ArgumentOutOfRangeException($"Counts for the key and value collections do not match. Keys = {keyItems.Count}. Values = {valueItems.Count}");
            }

            var dictionary = new Dictionary<TKey, TValue>();
            for (var i = 0; i < keyItems.Count; i++)
            {
                dictionary.Add(keyItems[i], valueItems[i]);
            }
            return dictionary;
        }

        /// <summary>
        /// Both lists are filled in one pass, so index i in each list belongs to the same entry.
        /// GetDictionary rebuilds the dictionary from them.
        /// </summary>
        public static (ReadOnlyCollection<TKey> keyItems, ReadOnlyCollection<TValue> valueItems) GetSynchronizedCollections<TKey, TValue>(IDictionary<TKey, TValue> items)
        {
            var keyItems = new List<TKey>();
            var valueItems = new List<TValue>();

            foreach (var kvp in items)
            {
                keyItems.Add(kvp.Key);
                valueItems.Add(kvp.Value);
            }

            return (keyItems: keyItems.AsReadOnly(), valueItems: valueItems.AsReadOnly());
        }

        /// <summary>
        /// Moves the value from oldKey to newKey. A missing oldKey throws before anything changes.
        /// If newKey already exists, Add throws after oldKey has been removed.
        /// </summary>
        public static void Replace<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey oldKey, TKey newKey)
        {
            var val = dict[oldKey];

            dict.Remove(oldKey);
            dict.Add(newKey, val);
        }
    }
}
