/*
 * Draws a dark rectangle on a white picture in a per-test temp folder, runs FindHidePerimeter on
 * it and checks the outline it returns. The first test starts from a point inside the piece, and
 * the second from a point on the white table.
 */
using System;
using System.IO;
using System.Linq;
using OpenCvSharp;
using Quaneren.Vision;
using Xunit;

namespace Quaneren.Tests.Vision
{
    public class PerimeterFinderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vision-" + Guid.NewGuid().ToString("N"));

        public PerimeterFinderTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        // A 400 x 300 white table with a dark 200 x 100 piece whose corners are (100, 100) and (300, 200).
        private string DrawPiece()
        {
            var path = Path.Combine(_folder, "piece.png");
            using (var image = new Mat(300, 400, MatType.CV_8UC3, Scalar.White))
            {
                // A thickness of -1 fills the rectangle.
                Cv2.Rectangle(image, new Rect(100, 100, 200, 100), Scalar.Black, -1);
                Cv2.ImWrite(path, image);
            }
            return path;
        }

        [Fact]
        public void HidePerimeterIsTheOutlineAroundTheForegroundPointInInchesFromTheBottomLeft()
        {
            // The point (200, 150) lies inside the piece, so the outline comes back.
            var outline = PerimeterFinder.FindHidePerimeter(DrawPiece(), 100, 200, 150, 20, 20);

            Assert.NotEmpty(outline);
            Assert.InRange(outline.Min(p => p.X), 0.95, 1.05);
            Assert.InRange(outline.Max(p => p.X), 2.95, 3.05);
            // Rows 100 to 200 of a 300-row image are 1 to 2 inches above its bottom edge.
            Assert.InRange(outline.Min(p => p.Y), 0.95, 1.05);
            Assert.InRange(outline.Max(p => p.Y), 1.95, 2.05);
        }

        [Fact]
        public void HidePerimeterIsEmptyWhenTheForegroundPointIsOnTheBackground()
        {
            // The point (350, 50) is in the white margin outside the piece.
            Assert.Empty(PerimeterFinder.FindHidePerimeter(DrawPiece(), 100, 350, 50, 20, 20));
        }
    }
}
