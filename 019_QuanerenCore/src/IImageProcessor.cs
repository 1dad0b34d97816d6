using System.Collections.Generic;
using System.Linq;
using TSPoint = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Core
{
  /// <summary>Interface for classes that are available from IImageProcessor.</summary>
  public interface IImageProcessor
  {
    /// <summary>The default value to use for the minimum contour size property.</summary>
    int DefaultMinimumContourSize { get; }
    /// <summary>
    /// This function corrects the image at <paramref name="inputFileName"/>
    /// using the calibration file at <paramref name="calibrationFileName"/> and
    /// stores the result in <paramref name="outputFileName"/>.
    /// </summary>
    int CorrectDistortedImage(string calibrationFileName, string inputFileName, string outputFileName, bool rotate);
    /// <summary>
    /// Locate the outline of a part given a concentric background and a part image.
    /// </summary>
    /// <param name="jpgPath">
    /// The path to the jpg.
    /// </param>
    /// <param name="pixelsPerInch">
    /// The pixels per inch of the image.
    /// </param>
    /// <param name="foreground">
    /// The desired foreground color.
    /// </param>
    /// <param name="background">
    /// The desired background color.
    /// </param>
    IReadOnlyList<TSPoint> FindHidePerimeter(
      string jpgPath,
      double pixelsPerInch,
      TSPoint foreground,
      TSPoint background);
    /// <summary>Create a list of contours from an image.</summary>
    /// <param name="imagePath">The <see cref="string"/> containing the path to the image file to read.</param>
    /// <param name="minimumContourSize">Minimum count of points to consider as a contour. All contours with less
    /// points than this value will be discarded.</param>
    /// <returns>An <see cref="IEnumerable"/> &lt; Point2d[]&gt; of contours.</returns>
    IEnumerable<TSPoint[]> FindContours(string imagePath, int minimumContourSize);
  }
}
