using System;
using System.Collections.Generic;
using System.Linq;

namespace Templates.Engine.Extensions {
  /// <summary>
  /// These scan every key or value in turn, so unlike ContainsKey they cost time in proportion to
  /// the dictionary size. An empty dictionary always yields false.
  /// </summary>
  internal static class DictionaryExtensions {
    /// <summary>
    /// Returns true if any key of a dictionary matches a predicate.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="dict">The dictionary.</param>
    /// <param name="match">The predicate.</param>
    /// <returns>True if the match was found, false if not.</returns>
    internal static bool KeyExists<TKey, TValue>(this Dictionary<TKey, TValue> dict, Predicate<TKey> match) {
      // The predicate is not called again after the first match.
      return dict.Keys.Any(p => match(p));
    }

    /// <summary>
    /// Returns true if any value of a dictionary matches a predicate.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="dict">The dictionary.</param>
    /// <param name="match">The predicate.</param>
    /// <returns>True if the match was found, false if not.</returns>
    internal static bool ValueExists<TKey, TValue>(this Dictionary<TKey, TValue> dict, Predicate<TValue> match) {
      return dict.Values.Any(p => match(p));
    }
  }
}
