/*
 * Checks that HSLColor gives hue as a fraction of a full turn, and that TryParsePsxmlColor accepts
 * comma-separated values while rejecting other text.
 */
using Quaneren.Core;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class HSLColorTests
    {
        [Fact]
        public void HslColorsReadAsHueSaturationLightnessWithHueInRange()
        {
            // Full red and blue with no green sit at 300 degrees, which is 5/6 of the hue range 0
            // to 1.
            Assert.Equal(5.0 / 6.0, HSLColor.FromArgb(255, 255, 0, 255).Hue, 6);

            Assert.True(HSLColor.TryParsePsxmlColor("0.5,1,0.5,1", out var parsed));
            Assert.Equal(0.5, parsed.Hue, 6);
            Assert.False(HSLColor.TryParsePsxmlColor("#ZZ0000", out _));
        }
    }
}
