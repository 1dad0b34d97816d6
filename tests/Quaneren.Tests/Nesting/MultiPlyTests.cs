using System.Collections.Generic;
using Quaneren.Nesting.MultiPlyNesting;
using Xunit;

namespace Quaneren.Tests.Nesting
{
    public class MultiPlyTests
    {
        /// <summary>
        /// MultiPlyUtilities is internal: its ply search is reached the way the Forge dialog's
        /// multi-ply run reaches it, by the quotas and the maximum ply.
        /// </summary>
        private static List<int> ConsideredPlies(IEnumerable<int> quotas, int maximumPly) =>
            (List<int>)typeof(NestNode).Assembly.GetType("Quaneren.Nesting.MultiPlyNesting.MultiPlyUtilities")
                .GetMethod("GetGcfFrequency").Invoke(null, new object[] { quotas, maximumPly });

        [Fact]
        public void QuotasAreSplitOnlyIntoPliesThatDivideThemOrTheMaximum()
        {
            // A quota equal to the maximum ply: only the divisors of the quotas are tried, largest
            // first, and a zero quota adds nothing.
            Assert.Equal(new[] { 5, 1 }, ConsideredPlies(new[] { 5, 7, 0 }, 5));
            // No quota reaches the maximum: the maximum and its divisors join those of the quotas.
            Assert.Equal(new[] { 6, 3, 2, 1 }, ConsideredPlies(new[] { 9 }, 6));
        }
    }
}
