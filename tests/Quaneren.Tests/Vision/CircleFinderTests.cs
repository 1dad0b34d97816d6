/*
 * Draws three nearly round black ellipses, a bar and a large disc on a white 400 by 300 image. It
 * saves the image as a PNG and checks that CircleFinder reports exactly the three ellipse centres.
 */
using System;
using System.IO;
using System.Linq;
using OpenCvSharp;
using Quaneren.Vision.ImageProcessing;
using Xunit;

namespace Quaneren.Tests.Vision
{
    public class CircleFinderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vision-" + Guid.NewGuid().ToString("N"));

        public CircleFinderTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void PrintedFiducialCirclesAreFoundAndOtherShapesAreNot()
        {
            // At 100 ppi a quarter-inch fiducial is a circle of radius 12.5 pixels; photographed, it is
            // never perfectly round.
            var path = Path.Combine(_folder, "table.png");
            using (var image = new Mat(300, 400, MatType.CV_8UC3, Scalar.White))
            {
                // Semi-axes of 12 and 11 pixels, close to the 12.5-pixel radius but not quite
                // round.
                Cv2.Ellipse(image, new Point(50, 60), new Size(12, 11), 0, 0, 360, Scalar.Black, -1);
                Cv2.Ellipse(image, new Point(320, 80), new Size(12, 11), 0, 0, 360, Scalar.Black, -1);
                Cv2.Ellipse(image, new Point(200, 240), new Size(12, 11), 0, 0, 360, Scalar.Black, -1);
                // A printed bar and a dot far too large to be fiducials.
                Cv2.Rectangle(image, new Rect(150, 100, 60, 8), Scalar.Black, -1);
                // A 40-pixel radius is 0.8 inch across at 100 ppi, far beyond the fiducial size.
                Cv2.Circle(image, new Point(330, 220), 40, Scalar.Black, -1);
                Cv2.ImWrite(path, image);
            }

            // Ordering by X makes the checks independent of detection order: 50, then 200, then
            // 320.
            var circles = new CircleFinder(path, 0.25, 0.15, 0.35, 100).FindCircles()
                .OrderBy(p => p.X).ToArray();

            Assert.Equal(3, circles.Length);
            Assert.Equal(50, circles[0].X, 0);
            Assert.Equal(60, circles[0].Y, 0);
            Assert.Equal(200, circles[1].X, 0);
            Assert.Equal(240, circles[1].Y, 0);
            Assert.Equal(320, circles[2].X, 0);
            Assert.Equal(80, circles[2].Y, 0);
        }
    }
}
