using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core {
    public static class Extensions {
        /// <summary> Cumulative Sum (running total)
        /// "Calculates the cumulative sum (running total) of a list of doubles."
        /// http://stackoverflow.com/questions/10737669/cumulative-sum-linq
        /// "The use of a closure means that running totals are calculated 
        /// on demand as needed and the entire output doesn't have to 
        /// be stored in memory. It reduces complexity from O(n^2) to O(n). 
        /// The solution is very generic and can be applied to any list or 
        /// use any arbitrary sum expression."
        /// "This is reasonably straight forward and works in O(n) time. 
        /// It relies on C#'s ability to capture variable values in a 
        /// closure (i.e. the anonymous function we pass to Select)."
        /// </summary>
        /// <param name="sequence">The data to be summed</param>
        /// <returns>A running total as a IEnumerable of doubles</returns>
        public static IEnumerable<double> CumulativeSum(this IEnumerable<double> sequence) {
            // Lazy running total, e.g. [1, 2, 3] yields 1, 3, 6. Empty input yields nothing.
            double sum = 0;
            foreach (double item in sequence) {
                sum += item;
                yield return sum;
            }
        }

        /// <summary> Skip (n) Linq
        /// http://stackoverflow.com/questions/3129700/is-there-a-built-in-skipn-method-for-linq
        /// https://code.google.com/archive/p/morelinq/
        /// </summary>
        /// <typeparam name="T">Generic</typeparam>
        /// <param name="sequence">An enumerable to return</param>
        /// <param name="n">The number to skip</param>
        public static IEnumerable<T> SkipN<T>(this IEnumerable<T> sequence, int n) {
            // Starting at n makes the first item always yielded, then every (n+1)-th: n = 2 over
            // 0..6 yields 0, 3, 6. Zero or negative n yields every item.
            int position = n;
            foreach (T item in sequence) {
                if (position >= n) {
                    position = 0;
                    yield return item;
                }
                else {
                    position++;
                }
            }
        }

        // http://stackoverflow.com/questions/273313/randomize-a-listt
        private static readonly Random _random = new Random();

        /// <summary>
        /// Fisher-Yates shuffle on a copy. The input sequence is left untouched.
        /// </summary>
        public static IList<T> Randomize<T>(this IEnumerable<T> list) {
            List<T> theList = list.ToList();
            int n = theList.Count;
            while (n > 1) {
                n--;
                int k = _random.Next(n + 1);
                T value = theList[k];
                theList[k] = theList[n];
                theList[n] = value;
            }
            return theList;
        }

        // http://stackoverflow.com/questions/8060307/using-equalitycomparison-with-mutliple-values
        public static IEnumerable<TSource> DistinctWithTolerance<TSource>(this IList<TSource> source, Func<TSource, TSource, bool> equalityComparison) {
            // Null or empty input yields nothing.
            if (source == null || source.Count == 0)
                yield break;

            // Keeps an item only if no later item matches it, so the last of each matching group
            // survives. Example: [1.0, 1.05, 2.0] with a 0.1 tolerance yields 1.05, 2.0.
            for (int i = 0; i < source.Count - 1; i++) {
                TSource firstItem = source[i];
                bool valueFoundLater = false;
                for (int j = i + 1; j < source.Count; j++) {
                    if (equalityComparison(firstItem, source[j])) {
                        valueFoundLater = true;
                        break;
                    }
                }

                if (!valueFoundLater) {
                    yield return firstItem;
                }
            }

            // Nothing follows the last element, so it is always kept.
            yield return source[source.Count - 1];
        }

        /// <summary>
        /// Drops every item of first that matches any item of second. Duplicates within first are
        /// kept, and the cost is O(n·m).
        /// </summary>
        public static IEnumerable<TSource> ExceptWithTolerance<TSource>(this IEnumerable<TSource> first,
            ICollection<TSource> second,
            Func<TSource, TSource, bool> equalityComparison) =>
            first.Where(f => !second.Any(s => equalityComparison(f, s)));

        /// <summary>
        /// Edits the list in place and returns it. Each point is compared with the point kept
        /// before it, and removal stops once the count falls below minimumPoints.
        /// </summary>
        public static List<Point2d> RemoveOverlappingPoints(this List<Point2d> points, double tolerance = 0.001, int minimumPoints = 1) {
            for (int i = 1; i < points.Count && points.Count >= minimumPoints; ) {
                if (points[i].IsWithinCircle(points[i - 1], tolerance))
                    points.RemoveAt(i);
                else
                    i++;
            }

            return points;
        }

        /// <summary>
        /// Only the first curve contributes its Start, so n curves yield 3n + 1 points, e.g. 2
        /// curves give 7.
        /// </summary>
        public static IEnumerable<Point2d> BezierControlPoints(this IEnumerable<Bezier2d> beziers) {
            bool isFirst = true;
            foreach (Bezier2d bezier in beziers) {
                if (isFirst) {
                    yield return bezier.Start;
                    isFirst = false;
                }
                yield return bezier.StartHandle;
                yield return bezier.EndHandle;
                yield return bezier.End;
            }
        }
    }
}
