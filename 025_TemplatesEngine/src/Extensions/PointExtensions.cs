using Quaneren.Core.Geometry;

namespace Templates.Engine.Extensions {
  public static class PointExtensions {
    /// <summary>
    /// Computes the slope between points.
    /// </summary>
    /// <param name="p">p === start</param>
    /// <param name="point">point === end</param>
    /// <returns>The slope between the points.</returns>
    public static double SlopeBetween(this Point2d p, Point2d point) {
      // Rise over run from p to point, e.g. (0,0) to (2,4) gives 2. Equal X values give infinity
      // or NaN from the double division rather than an exception.
      return (point.Y - p.Y) / (point.X - p.X);
    }
  }
}
