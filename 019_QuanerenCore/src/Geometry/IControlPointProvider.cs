/*
 * Exposes control points in three ways: by index, as a count, and as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Geometry
{
    public interface IControlPointProvider
    {
        Point2d GetControlPoint(int i);

        int GetControlPointCount();

        IEnumerable<Point2d> ControlPoints { get; }
    }
}
