using System;
using System.Collections.Generic;
using System.Linq;

namespace Templates.Engine.Extensions {
  public static class ListExtensions {
    /// <summary>
    /// Adds the items of a new list to a list of the same type, only
    /// once, i.e. if the number of items added exceed the number of items
    /// in the original list, the duplicate item is not added.
    /// E.g. if the the list "A, B, C" has added to it the second list:
    /// "A, B, C, C, C, C", the resultant list will still be "A, B, C".
    /// </summary>
    /// <typeparam name="T">The type of the list.</typeparam>
    /// <param name="list">The original list.</param>
    /// <param name="newList">The list to add.</param>
    public static void AddRangeWithoutDuplicates<T>(this List<T> list, IEnumerable<T> newList) {
      // Each member is checked against the list as it grows, so duplicates within newList are
      // dropped too, not only those already present. Default equality is used, and the repeated
      // Contains makes this quadratic in size.
      foreach (T member in newList) {
        if (!list.Contains(member)) {
          list.Add(member);
        }
      }
    }

    /// <summary>
    /// Lets a list of pairs be filled with dictionary-style collection initializers while keeping
    /// duplicate keys and insertion order.
    /// </summary>
    public static void Add<TKey, TValue>(this List<KeyValuePair<TKey, TValue>> list, TKey key, TValue value) {
      list.Add(new KeyValuePair<TKey, TValue>(key, value));
    }

    /// <summary>
    /// Determines whether a sequence of strings contains a specified element by using a specified System.StringComparison.
    /// </summary>
    /// <param name="list">A sequence in which to locate a value.</param>
    /// <param name="value">The value to locate in the sequence.</param>
    /// <param name="comparison">One of the enumeration values that specifies the rules to use in the comparison.</param>
    /// <returns>true if the source sequence contains an element that has the specified value; otherwise, false.</returns>
    public static bool Contains(this IList<string> list, string value, StringComparison comparison) {
      // Equals is called on each element, so a null element in the list throws.
      return list.Any(s => s.Equals(value, comparison));
    }
  }
}
