/*
 * Matches found fiducial locations against a five-point design through DesignNester and
 * PointMatcher. Found points are the design shifted by (2, 1) and listed in reverse, so valid
 * pairs must differ by exactly that shift. Matching twice with two found points must give the same
 * correspondences. With no found points, the cut paths cannot be regenerated.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Vision.ImageProcessing;
using Xunit;

namespace Quaneren.Tests.Vision
{
    public class FiducialMatchingTests
    {
        /// <summary>
        /// Four rectangle corners plus the inner point (4, 3), which breaks the rectangle's
        /// symmetry.
        /// </summary>
        private static readonly Point2d[] Design =
        {
            new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 8), new Point2d(0, 8), new Point2d(4, 3)
        };

        private static IReadOnlyList<FiducialLocation> Locations(IEnumerable<Point2d> points)
            => points.Select(p => new FiducialLocation(p)).ToList();

        [Fact]
        public void PrintedFiducialsFoundInAnyOrderAreMatchedToTheDesignFiducials()
        {
            var offset = new Point2d(2, 1);
            var found = Locations(Design.Reverse().Select(p => p + offset));
            var nester = new DesignNester(Locations(Design), new EntityCollection());

            var result = nester.ProcessFiducials(found, 4);

            Assert.True(result.CanRegenerateEntities);
            Assert.Equal(Design.Length, result.ValidEditorFiducials.Count);
            for (var i = 0; i < Design.Length; i++)
            {
                Assert.Equal(result.ValidDesignFiducials[i].Location.X + 2, result.ValidEditorFiducials[i].Location.X, 9);
                Assert.Equal(result.ValidDesignFiducials[i].Location.Y + 1, result.ValidEditorFiducials[i].Location.Y, 9);
            }
        }

        [Fact]
        public void MatchingAgainWithFewerFoundFiducialsPairsTheSameDesignFiducials()
        {
            var matcher = new PointMatcher(Design, new[] { Design[2], Design[0] });

            matcher.MatchPoints();
            matcher.MatchPoints();

            // Indexed by design point: Design[0] pairs with found index 1, Design[2] with found
            // index 0, and -1 marks design points left unmatched.
            Assert.Equal(new[] { 1, -1, 0, -1, -1 }, matcher.Correspondences);
        }

        [Fact]
        public void NoFoundFiducialsCannotRegenerateTheCutPaths()
        {
            var nester = new DesignNester(Locations(Design), new EntityCollection());

            Assert.False(nester.ProcessFiducials(new FiducialLocation[0], 4).CanRegenerateEntities);
        }
    }
}
