using System;
using Quaneren.Conversion.Ntv;
using Quaneren.Core;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// NTV pattern header lines: a counted name, the position, the rotation in degrees and the
    /// perimeter / sub-pattern flag. The entity records build Core entities, which cannot be
    /// created under Mono.
    /// </summary>
    public class NtvTests
    {
        [Fact]
        public void PatternHeaderGivesNamePositionRotationAndPerimeterType()
        {
            var perimeter = PatternHeader.ParsePatternHeader("1A 8 FRONT 12 (1.5, 2) 90 1 1 1 0 0");
            var subPattern = PatternHeader.ParsePatternHeader("1A 4 CUFF (0,0) 0 0 0 0 0 0");

            Assert.Equal("FRONT 12", perimeter.PatternName);
            Assert.Equal(1.5, perimeter.Position.X);
            Assert.Equal(2, perimeter.Position.Y);
            Assert.Equal(Math.PI / 2, perimeter.Rotation, 12);
            Assert.Equal(PerimeterType.Derived, perimeter.PerimeterType);
            Assert.True(perimeter.IsFlipped);
            Assert.Equal(PerimeterType.Box, subPattern.PerimeterType);
            Assert.Null(PatternHeader.ParsePatternHeader("1A 4 CUFF (0,0) 0 0"));
        }
    }
}
