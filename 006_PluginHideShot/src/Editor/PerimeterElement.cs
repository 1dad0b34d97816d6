/*
 * Holds a fixed list of points and a location for the perimeter visual; With returns this same
 * instance, so the element's location never changes.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Plugin.HideShot.Editor
{
    public sealed class PerimeterElement : Quaneren.Presentation.Imaging.Element
    {
        public PerimeterElement(Point2d location, IReadOnlyList<Point2d> points) : base(location)
        {
            Points = points;
        }

        public IReadOnlyList<Point2d> Points { get; }

        public override Quaneren.Presentation.Imaging.Element With(Point2d location)
        {
            return this;
        }
    }
}
