/*
 * Checks that two identical open intervals contain and overlap each other, even though neither
 * includes its endpoints.
 */
using Quaneren.Core;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class IntervalTests
    {
        [Fact]
        public void CoincidingOpenIntervalsContainAndOverlapEachOther()
        {
            var a = Interval<double>.Open(0, 1);
            var b = Interval<double>.Open(0, 1);

            Assert.True(a.Contains(b));
            Assert.True(a.Overlaps(b));
        }
    }
}
