using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Plotting.Sorting.Extensions
{
    /// <summary>
    /// Figure extensions to find the left most figure, bottom most and top most
    /// </summary>
    public static class FigureExtensions
    {
        /// <summary>
        /// Infinite sequence starting from `start`, counting up to infinity.
        /// </summary>
        /// <param name="start"></param>
        /// <returns>infinite sequence</returns>
        public static IEnumerable<int> To(this int start)
        {
            // The sequence is lazy, so callers must bound it, for example by zipping it with a
            // finite list as IndexMaxBy does.
            var i = start;
            
            while (true)
            {
                yield return i;
                // Past int.MaxValue this wraps to int.MinValue in an unchecked context, so indexes
                // stay exact only below that bound.
                i++; 
            };
        }

        /// <summary>
        /// Find the maximum value of an enumerable set using certain comparator
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="comparer"></param>
        /// <returns>the maximum value of an enumerable set</returns>
        public static T MaxBy<T>(
            this IEnumerable<T> items,
            Func<T, T, int> comparer)
        {
            // Lists are used as they are; any other sequence is materialized once so it is not
            // enumerated twice.
            var seq = items as IList<T> ?? items.ToList();
            // An empty input returns default(T) rather than throwing, unlike IndexMaxBy.
            if (seq.Count == 0)
                return default(T);

            // On a tie the comparer returns 0 and the later item wins.
            return seq.Aggregate(
                (a, b) => comparer(a, b) > 0 ? a : b);
        }

        /// <summary>
        /// Find the maximum value in the set (in Tuple) 
        /// (0, elemStart), (1, elemSecond), ... (n, elem-nth) 
        /// using the comparator
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static Tuple<int, T> IndexMaxBy<T>(
            this IEnumerable<T> items,
            Func<T, T, int> comparer)
        {
            // The input is materialized once because it is read twice, for First and for the zip.
            var counted = items is IList<T> values ? values : items.ToList();

            if (counted.Count == 0)
                throw new ArgumentException(
                    "Cannot compute maximum value of an empty list.");

            // Zipping with 0, 1, 2, ... pairs each item with its index. The seed repeats element
            // 0, and on ties the later pair wins, so for {3, 5, 5} the result is (2, 5).
            return To(0).Zip(counted, Tuple.Create).
                Aggregate(
                    Tuple.Create(0, counted.First()),
                    (a, b) => comparer(a.Item2, b.Item2) > 0 ? a : b);
        }

        /// <summary>
        /// Find the index of the point (x, y) with the maximum y value.
        /// </summary>
        /// <param name="poly"></param>
        /// <returns>the index of the bottom most point</returns>
        public static Tuple<int, Point2d> IndexOfMaxY(this IEnumerable<Point2d> poly)
        {
            return poly.IndexMaxBy((a, b) => a.Y.CompareTo(b.Y));
        }

        /// <summary>
        /// Find the index of the point (x, y) with the minimum y value.
        /// </summary>
        /// <param name="poly"></param>
        /// <returns>the index of the top most point</returns>
        public static Tuple<int, Point2d> IndexOfMinY(this IEnumerable<Point2d> poly)
        {
            // Negating the comparison turns the maximum search into a minimum search; for Y values
            // {4, 1, 7} the result is (1, 1).
            return poly.IndexMaxBy((a, b) => -a.Y.CompareTo(b.Y));
        }

        /// <summary>
        /// Find the index of the point (x, y) with the maximum x value.
        /// </summary>
        /// <param name="poly"></param>
        /// <returns>the index of the right most point</returns>
        public static Tuple<int, Point2d> IndexOfMaxX(this IEnumerable<Point2d> poly)
        {
            return poly.IndexMaxBy((a, b) => a.X.CompareTo(b.X));
        }

        /// <summary>
        /// Find the index of the point (x, y) with the minimum x value.
        /// </summary>
        /// <param name="poly"></param>
        /// <returns>the index of the left most point</returns>
        public static Tuple<int, Point2d> IndexOfMinX(this IEnumerable<Point2d> poly)
        {
            return poly.IndexMaxBy((a, b) => -a.X.CompareTo(b.X));
        }

        /// <summary>
        /// Find the FIRST closest index in the enumerable set 
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="pt"></param>
        /// <returns>the index of the closest point in the polygon</returns>
        public static int ClosestIndex(this IEnumerable<Point2d> poly, Point2d pt)
        {
            var seq = poly as IList<Point2d> ?? poly.ToList();
            // A single point needs no distance work. An empty input falls through to IndexMaxBy,
            // which throws ArgumentException.
            if (seq.Count() == 1) return 0;

            // Squared distances keep the same order as real distances without a square root.
            // Because ties go to the later item, equal distances pick the last closest index.
            return seq
                .Select(p => p.DistanceToSquared(pt))
                .IndexMaxBy((a, b) => -a.CompareTo(b))
                .Item1;
        }

        /// <summary>
        /// Filter out predicated points in the polygon
        /// </summary>
        /// <param name="es"></param>
        /// <param name="a"></param>
        /// <param name="basis"></param>
        /// <param name="isBefore"></param>
        /// <returns>the predicated points in the polygon; when none, return polygon itself</returns>
        public static IEnumerable<Point2d> OnASide(
            this IEnumerable<Point2d> es, 
            double a,
            Func<Point2d, double> basis,
            bool isBefore)
        {
            // A 0.1 tolerance keeps points on or just past the line a. With a = 5, a basis value
            // of 5.05 counts as before, and 4.95 counts as after.
            Func<Point2d, bool> predicate = isBefore
                ? (Func<Point2d, bool>) (p => basis(p) < a + 0.1)
                : (p => basis(p) > a - 0.1);
            var seq = es as IList<Point2d> ?? es.ToList();

            var onASide = seq.Where(predicate);
            
            var ps = onASide as IList<Point2d> ?? onASide.ToList();
            // If no point passes the filter, the whole input is returned, so the result is never
            // empty unless the input was.
            return ps.Any() ? ps : seq;
        }
    }
}
