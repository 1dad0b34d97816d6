using Quaneren.Presentation.Core.Editors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The elements that are not null, in order.
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(element => element != null);
        }

        /// <summary>
        /// A sequence holding just this item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// Runs action on each element in order and returns how many were visited. An empty source
        /// gives 0.
        /// </summary>
        public static int ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            var result = 0;
            foreach (var element in source)
            {
                action(element);
                result++;
            }
            return result;
        }

        /// <summary>
        /// The first occurrence of each element wins. Later duplicates are skipped, and
        /// valueSelector is not called for them.
        /// </summary>
        public static BrushMap<T> ToBrushMap<T>(this IEnumerable<T> source, Func<T, int> valueSelector)
        {
            var brushMap = new BrushMap<T>();
            foreach (var element in source)
            {
                if (!brushMap.ContainsKey(element))
                {
                    brushMap.Add(element, valueSelector(element));
                }
            }

            return brushMap;
        }

        /// <summary>
        /// Keys come from keySelector. When two entries map to the same key, the first one
        /// enumerated keeps its value.
        /// </summary>
        public static BrushMap<T> ToBrushMap<T, TKey, TValue>(this IDictionary<TKey, TValue> source, Func<KeyValuePair<TKey, TValue>, T> keySelector, Func<KeyValuePair<TKey, TValue>, int> valueSelector)
        {
            var brushMap = new BrushMap<T>();
            foreach (var element in source)
            {
                var key = keySelector(element);
                if (!brushMap.ContainsKey(key))
                {
                    brushMap.Add(key, valueSelector(element));
                }
            }

            return brushMap;
        }

        /// <summary>
        /// Determines whether [contains sequence] [the specified input list].
        /// </summary>
        /// <typeparam name="T">The type of item in the sequence.</typeparam>
        /// <param name="data1">First data.</param>
        /// <param name="data2">Second data.</param>
        /// <returns>
        ///   <c>true</c> if [contains sequence] [the specified input list]; otherwise, <c>false</c>.
        /// </returns>
        public static bool ContainsSequence<T>(this IEnumerable<T> data1, IEnumerable<T> data2)
        {
            // Both inputs are copied to lists once, so they are not enumerated again for every
            // offset.
            var input = data1.ToList();
            var compareSequence = data2.ToList();
            var allCount = input.Count;
            var compareCount = compareSequence.Count;
            if (allCount < compareCount)
            {
                return false;
            }

            // Tries each start offset. For 5 items and a 2-item sequence, that is offsets 0 to 3.
            // An empty sequence always matches.
            return Enumerable.Range(0, allCount - compareCount + 1).Any(
                skip => input.Skip(skip).Take(compareCount).SequenceEqual(compareSequence));
        }

        /// <summary>
        /// Generates a unique name from a set of string using the provided format.
        /// </summary>
        /// <param name="enumerable">The initial collection of names.</param>
        /// <param name="format">The name format.</param>
        /// <returns>A unique name using the provided format.</returns>
        public static string GetUniqueName(this IEnumerable<string> enumerable, string format)
        {
            // Takes names from the generator, starting at index 2, until one is not in the
            // existing list. The comparison is case-sensitive.
            var namer = new IndexedNameGenerator(format, 2);
            var name = namer.GetNextName();
            var existingNames = enumerable.ToList();

            while (existingNames.Contains(name))
            {
                name = namer.GetNextName();
            }

            return name;
        }
    }
}
