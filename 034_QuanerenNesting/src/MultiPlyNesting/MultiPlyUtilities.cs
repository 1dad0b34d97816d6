/*
 * Collects divisors no larger than the ply across a set of counts, and estimates total pattern
 * area. Factorize pairs each small divisor with its cofactor; GetGcfFrequency unions those sets,
 * adds the ply's own divisors when no count equals it, and returns them largest first.
 */
using Quaneren.Core;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Nesting.MultiPlyNesting
{
    static class MultiPlyUtilities
    {
        private static IReadOnlyCollection<int> Factorize(int number, int ply)
        {
            var factors = new List<int>();
            // Pairs each divisor up to the square root with its cofactor, keeping only values up
            // to ply; for 12 with ply 4 this yields 1, 2, 3, 4.
            for (var i = 1; i * i <= number && i <= ply; i++)
            {
                if (number % i == 0)
                {
                    factors.Add(i);
                    var nextFactor = number / i;
                    if (i * i != number && nextFactor <= ply)
                    {
                        factors.Add(nextFactor);
                    }
                }
            }
            return factors;
        }

        public static List<int> GetGcfFrequency(IEnumerable<int> numbers, int ply)
        {
            var gcfs = new HashSet<int>();
            var foundOne = false;
            foreach (var number in numbers)
            {
                // Zero is skipped, since every i divides it.
                if (number == 0) continue;
                if (number == ply)
                {
                    foundOne = true;
                }
                foreach (var factor in Factorize(number, ply))
                {
                    gcfs.Add(factor);
                }
            }
            if (!foundOne)
            {
                foreach (var factor in Factorize(ply, ply))
                {
                    gcfs.Add(factor);
                }
            }
            var sorted = from g in gcfs orderby g descending select g;
            return sorted.ToList();
        }

        public static double EstimateArea(IReadOnlyList<Pattern> patterns, double derivedPerimeterMultiplier)
        {
            // Non-box patterns get the multiplier on top of area times quota.
            return patterns.Sum(pattern =>
                pattern.PerimeterType == PerimeterType.Box
                    ? pattern.GetArea() * pattern.Constraints.Quota.TotalQuota
                    : pattern.GetArea() * pattern.Constraints.Quota.TotalQuota * derivedPerimeterMultiplier
            );
        }
    }
}
