using Quaneren.Core.Geometry;
using PdfSharp.Drawing;

namespace Quaneren.CadShotVision.IO.Pdf
{
  internal static class PdfExtensions
  {
    internal static XPoint ToXPoint(this Point2d point)
    {
      return new XPoint(point.X, point.Y);
    }

    internal static XRect ToXRect(this RectangularBounds bounds)
    {
      // Top is taken from Min.Y, so the rectangle spans the bounds from Min.Y to Max.Y.
      var top = bounds.Min.Y;

      return new XRect(bounds.Min.X, top, bounds.Width, bounds.Height);
    }
  }
}
