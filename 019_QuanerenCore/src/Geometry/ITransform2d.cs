/*
 * Maps coordinates, points, point sequences, arrays and lines through a 2D transform, and turns a
 * point with an angle into a Line2d. Data exposes the matrix. DataEquals uses double.Epsilon, the
 * smallest positive double, as its default tolerance, so by default it compares almost exactly.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Geometry
{
    public interface ITransform2d
    {
        Point2d Transform(double x, double y);
        Point2d Transform(Point2d pt);
        Line2d Transform(Point2d pt, double angle);
        IEnumerable<Point2d> Transform(IEnumerable<Point2d> pts);
        Line2d Transform(Line2d ln);
        Point2d[] Transform(Point2d[] poly);

        bool IsResizeTransform();
        bool IsScaleTransform();
        bool IsShearTransform();

        double Resize(double size);

        double Determinate();
        double[,] Data { get; }
        bool DataEquals(ITransform2d transform, double tolerance = double.Epsilon);
    }
}
