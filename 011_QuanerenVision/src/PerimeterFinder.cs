/*
 * Finds object outlines in image files with OpenCV. FindHidePerimeter reads an image and picks,
 * from seven single-channel versions (B, G, R, the three HSV channels and gray), the one whose
 * mean differs most between small squares around a foreground and a background point. It
 * thresholds that channel around the foreground brightness, extracts outer contours with an
 * adaptive threshold, and returns the smallest contour enclosing the foreground point, scaled to
 * inches. FindContours is a separate path that returns raw pixel contours of a grayscale version
 * of the image. The IsHide flag, fixed at construction, limits how noisy the sampled squares may
 * be.
 */
using OpenCvSharp;
using Point2d = Quaneren.Core.Geometry.Point2d;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Vision
{
        public class PerimeterFinder
        {
                private PerimeterFinder(bool isHide) => IsHide = isHide;

                private bool IsHide { get; }

                /// <summary>
                /// Point coordinates are rounded to whole pixels. Each result point is divided by
                /// pixelsPerInch and y is flipped so the origin is at the bottom-left. For example,
                /// with image height 1000, pixelsPerInch 50 and pixel (100, 200), the result is (2,
                /// 16). The list is empty when no contour encloses the foreground point.
                /// </summary>
                public static IReadOnlyList<Point2d> FindHidePerimeter(string jpgPath, double pixelsPerInch,
                                double foregroundPosX, double foregroundPosY, double backgroundPosX, double backgroundPosY)
                {
                        PerimeterFinder pf = new PerimeterFinder(isHide: true);
                        using (Mat image = Cv2.ImRead(jpgPath))
                        {
                                int imageHeightInPixels = image.Rows;
                                Point foregroundPoint = new Point((int)Math.Round(foregroundPosX), (int)Math.Round(foregroundPosY));
                                Point backgroundPoint = new Point((int)Math.Round(backgroundPosX), (int)Math.Round(backgroundPosY));

                                return pf.FindPixelPerimeter(image, foregroundPoint, backgroundPoint)
                                                .Select(pt => new Point2d(pt.X / pixelsPerInch, (imageHeightInPixels - pt.Y) / pixelsPerInch))
                                                .ToList();
                        }
                }

                /// <summary>
                /// The points stay in pixel units with no y flip, unlike FindHidePerimeter.
                /// Non-zero gray pixels count as shapes.
                /// </summary>
                public static IEnumerable<Point2d[]> FindContours(string imagePath, int minimumContourSize, bool findInteriorPerimeters)
                {
                        using (Mat image = Cv2.ImRead(imagePath))
                        {
                                using (Mat image2 = new Mat())
                                {
                                        Cv2.CvtColor(image, image2, ColorConversionCodes.BGRA2GRAY, 0);
                                        // CComp builds a two-level hierarchy of outer boundaries
                                        // and their holes. ApproxNone keeps every boundary pixel,
                                        // so a contour's Length is its perimeter in pixels, and
                                        // that is what minimumContourSize is compared against.
                                        Cv2.FindContours(image2, out Point[][] contours, out HierarchyIndex[] hierarchy, RetrievalModes.CComp, ContourApproximationModes.ApproxNone);

                                        // Parent < 0 keeps only top-level outer boundaries. The
                                        // size test is strict, so a contour of exactly
                                        // minimumContourSize points is dropped.
                                        var exteriorPerimeters = contours.Where((contour, index) => contour.Length > minimumContourSize && hierarchy[index].Parent < 0)
                                                        .Select(a => a.Select(p => new Point2d(p.X, p.Y)).ToArray())
                                                        .ToList();
                                        // Child < 0 keeps contours with nothing nested inside
                                        // them.
                                        var interiorPerimeters = findInteriorPerimeters
                                                        ? contours.Where((contour, index) => contour.Length > minimumContourSize && hierarchy[index].Child < 0)
                                                                        .Select(a => a.Select(p => new Point2d(p.X, p.Y)).ToArray())
                                                                        .ToList()
                                                        : new List<Point2d[]>();

                                        return exteriorPerimeters.Concat(interiorPerimeters);
                                }
                        }
                }

                /// <summary>
                /// The order matters: the foreground and background points are sampled on the
                /// original image to build a binary image, and only then are contours traced and
                /// filtered by the foreground point.
                /// </summary>
                private IReadOnlyList<Point> FindPixelPerimeter(Mat inputImage, Point foregroundPoint, Point backgroundPoint)
                        {
                                using (Mat higherContrastImage = MaximizeImageContrast(inputImage, foregroundPoint, backgroundPoint))
                                {
                                        List<Point[]> exteriorContours = FindImageContours(higherContrastImage);
                                        return FindPerimeterContour(exteriorContours, foregroundPoint);
                                }
                        }

                /// <summary>
                /// Returns a new 3-channel binary image in which the foreground side of the chosen
                /// channel is 0 and the other side 255. It returns the input image itself when no
                /// channel gives a usable difference.
                /// </summary>
                private Mat MaximizeImageContrast(Mat image, Point foregroundPoint, Point backgroundPoint)
                {
                        using (Mat colorMat = new Mat())
                        using (Mat bgrToGray = new Mat())
                        {
                                Cv2.CvtColor(image, colorMat, ColorConversionCodes.BGR2HSV, 0);
                                Cv2.Split(image, out Mat[] bgrImages);
                                Cv2.Split(colorMat, out Mat[] labImages);

                                Cv2.CvtColor(image, bgrToGray, ColorConversionCodes.BGR2GRAY, 0);
                                Cv2.Split(bgrToGray, out Mat[] grayImages);

                                // These seven channel Mats are all disposed in the finally block.
                                // Only the converted copy made from the winning channel survives.
                                List<Mat> finalImages = bgrImages.Concat(labImages).Concat(grayImages).ToList();
                                try
                                {

                                double largestDiff = 0;
                                int indexOfLargestDiff = -1;
                                for (int imageIndex = 0; imageIndex < finalImages.Count; imageIndex++)
                                {
                                        double diffBetweenAreas = DifferenceBetweenAreas(finalImages[imageIndex], foregroundPoint, backgroundPoint);
                                        // Comparison is by magnitude, so a darker or a brighter
                                        // foreground can win. A NaN difference (a failed or noisy
                                        // sample) never wins, because Math.Abs(NaN) > x is false.
                                        if (Math.Abs(diffBetweenAreas) > Math.Abs(largestDiff))
                                        {
                                                largestDiff = diffBetweenAreas;
                                                indexOfLargestDiff = imageIndex;
                                        }
                                }

                                // The index stays -1 when every difference is NaN or zero, which
                                // leads to returning the original image below.
                                if (indexOfLargestDiff >= 0)
                                {
                                        // Both choices make the foreground 0. With a darker
                                        // foreground (negative difference), Binary sends the
                                        // pixels below the threshold to 0. With a brighter
                                        // foreground, BinaryInv sends the pixels above it to 0.
                                        ThresholdTypes thresholdType = (largestDiff < 0)
                                                ? ThresholdTypes.Binary
                                                : ThresholdTypes.BinaryInv;

                                        // The threshold is the unfiltered 3×3 mean at the
                                        // foreground point, moved 40% of the way toward the
                                        // background. For example, foreground 200 and background
                                        // 100 give a difference of 100 and a threshold of 160.
                                        // Foreground 50 and background 150 give a difference of
                                        // -100 and a threshold of 90.
                                        int nonMarkersMean = (int)Math.Round(MeanInRect(finalImages[indexOfLargestDiff],
                                                foregroundPoint, 3, double.MaxValue) - largestDiff * 0.4);

                                        Cv2.Threshold(finalImages[indexOfLargestDiff], finalImages[indexOfLargestDiff], nonMarkersMean, 255, thresholdType);

                                        Mat colors = new Mat();
                                        // The channel is converted back to 3 channels because
                                        // FindImageContours starts with a color-to-gray
                                        // conversion.
                                        Cv2.CvtColor(finalImages[indexOfLargestDiff], colors, ColorConversionCodes.GRAY2BGR, 0);

                                        return colors;
                                }
                                }
                                finally
                                {
                                        foreach (Mat channel in finalImages)
                                                channel.Dispose();
                                }
                        }
                        return image;
                }

                private double DifferenceBetweenAreas(Mat image, Point foregroundPoint, Point backgroundPoint, int squareSize = 15)
                {
                        // In hide mode, a foreground square with a standard deviation above 5, or
                        // a background square above 3, yields NaN. That excludes the channel from
                        // selection. Otherwise there is no limit.
                        double maxAllowableForegroundStdDev = IsHide ? 5 : double.MaxValue;
                        double maxAllowableBackgroundStdDev = IsHide ? 3 : double.MaxValue;

                        double foregroundMean = MeanInRect(image, foregroundPoint, squareSize, maxAllowableForegroundStdDev);
                        double backgroundMean = MeanInRect(image, backgroundPoint, squareSize, maxAllowableBackgroundStdDev);

                        return foregroundMean - backgroundMean;
                }

                /// <summary>
                /// Returns the mean of the first channel inside the square around pt. It returns
                /// NaN when the standard deviation exceeds the limit or when OpenCV rejects the
                /// rectangle, for example an empty one from a point outside the image.
                /// </summary>
                private static double MeanInRect(Mat image, Point pt, int sideLength, double maxAllowableStdDev = double.MaxValue)
                {
                        try
                        {
                                Rect square = SquareAroundPoint(image, pt, sideLength);
                                {
                                        Cv2.MeanStdDev(image.SubMat(square), out Scalar sideAverages, out Scalar stdDevs);
                                        return (stdDevs[0] <= maxAllowableStdDev) ? sideAverages[0] : double.NaN;
                                }
                        }
                        catch (OpenCVException)
                        {
                                return double.NaN;
                        }
                }

                private static Rect SquareAroundPoint(Mat image, Point pt, int sideLength)
                {
                        // Careful with squares with an even sideLength.  Assumes that sideLength is odd
                        int sideRadius = sideLength / 2;
                        // With side 15, the radius is 7 and the upper radius 8, giving columns x-7
                        // through x+7 (right edge exclusive). That is 15 pixels centered on x
                        // before clamping to the image bounds.
                        int sideRadiusUpper = sideLength - sideRadius;
                        int left = Math.Max(pt.X - sideRadius, 0);
                        int top = Math.Max(pt.Y - sideRadius, 0);
                        int right = Math.Min(image.Cols, pt.X + sideRadiusUpper);
                        int bottom = Math.Min(image.Rows, pt.Y + sideRadiusUpper);
                        return new Rect(left, top, right - left, bottom - top);
                }

                private static List<Point[]> FindImageContours(Mat inputImage, int minimumContourSize = 100)
                {
                        using (Mat image = new Mat())
                        using (Mat image2 = new Mat())
                        {
                                Cv2.CvtColor(inputImage, image, ColorConversionCodes.BGRA2GRAY, 0);
                                // A pixel becomes 255 when it is more than 4 (Math.Ceiling(3.3))
                                // below the mean of its 11×11 neighbourhood, so edges of the dark
                                // foreground regions light up for contour tracing.
                                Cv2.AdaptiveThreshold(image, image2, 255, AdaptiveThresholdTypes.MeanC, ThresholdTypes.BinaryInv, 11, Math.Ceiling(3.3));
                                Cv2.FindContours(image2, out Point[][] contours, out HierarchyIndex[] hierarchy, RetrievalModes.CComp, ContourApproximationModes.ApproxNone);
                                // Only top-level outer contours longer than minimumContourSize
                                // points (100 by default) are returned.
                                return contours.Where((contour, index) => contour.Length > minimumContourSize && hierarchy[index].Parent < 0)
                                        .ToList();
                        }
                }

                private static IReadOnlyList<Point> FindPerimeterContour(IReadOnlyList<Point[]> exteriorContours, Point foregroundPoint)
                {
                        // For markers, find the contour that corresponds to the actual marker, as opposed to some array of objects about the size of a marker
                        // Without this, we would pick one of the larger arrays with a couple of pegs in it
                        int smallestContourWithPoint = int.MaxValue;
                        int indexOfSmallestContourWithPoint = -1;
                        for (int contourIndex = 0; contourIndex < exteriorContours.Count; contourIndex++)
                        {
                                // PointPolygonTest returns a positive value only when the point is
                                // strictly inside the contour, so a point lying on a contour's
                                // edge does not select it. When two contours have equal length,
                                // the earlier one is kept.
                                if (Cv2.PointPolygonTest(exteriorContours[contourIndex], foregroundPoint, measureDist: false) > 0
                                        && exteriorContours[contourIndex].Length < smallestContourWithPoint)
                                {
                                        indexOfSmallestContourWithPoint = contourIndex;
                                        smallestContourWithPoint = exteriorContours[contourIndex].Length;
                                }
                        }
                        if (indexOfSmallestContourWithPoint < 0)
                        {
                                // An empty array
                                return new Point[0];
                        }
                        else
                        {
                                return exteriorContours[indexOfSmallestContourWithPoint];
                        }
                }
        }
}
