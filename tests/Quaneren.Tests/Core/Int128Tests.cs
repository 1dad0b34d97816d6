/*
 * Checks that converting negative Int128 values to double keeps both their sign and their
 * magnitude.
 */
using Quaneren.Core.Mathematics;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class Int128Tests
    {
        [Fact]
        public void ANegativeInt128ConvertsToDouble()
        {
            Assert.Equal(-1d, (double)new Int128(-1));
            Assert.Equal(-5d, (double)new Int128(-5));
        }
    }
}
