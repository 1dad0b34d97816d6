/*
 * Checks that centring the entities of a quarter-turned pattern leaves its line where it was
 * drawn.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class PatternTests
    {
        [Fact]
        public void CenteringEntitiesKeepsARotatedPatternInPlace()
        {
            var line = new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(10, 0), new Point2d(12, 0));
            var pattern = new Pattern(new Entity[] { line }).With(rotation: Math.PI / 2);

            // The line's midpoint is (11,0). Turned by π/2 it becomes (0,11), and that is the
            // location the assert expects.
            var centered = pattern.CenterEntities(true);

            Assert.Equal(0d, centered.Location.X, 6);
            Assert.Equal(11d, centered.Location.Y, 6);
        }
    }
}
