using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.PrintedGraphics.Editor.Elements
{
    public sealed class TriangleElement : Element
    {
        /// <summary>
        /// Instanties a new <see cref="TriangleElement"/>.
        /// </summary>
        /// <param name="points">The points on the figure</param>
        /// <param name="isClosed">Whether outline of the polygon drawn. If true, connect the last and first point in the polygon, otherwise not</param>
        public TriangleElement(IEnumerable<Point2d> points, bool isClosed) : base(Point2d.Zero)
        {
            // The points are enumerated only once. An array is reused as is, and any other
            // sequence is copied to an array first.
            var pointsArray = points as Point2d[] ?? points.ToArray();
            // When the shape is closed, the first point is appended again, so three points become
            // four. With no points, First() throws, so a closed figure needs at least one point.
            Points = isClosed ? pointsArray.Concat(new[] { pointsArray.First() }).ToList().AsReadOnly() :
                pointsArray.ToList().AsReadOnly();
        }

        /// <summary>
        /// Returns points on the figure
        /// </summary>
        public ReadOnlyCollection<Point2d> Points { get; }

        private TriangleElement(ReadOnlyCollection<Point2d> points, Point2d location) : base(location)
        {
            Points = points;
        }

        /// <inheritdoc />
        public override Element With(Point2d location)
        {
            // Moving keeps the stored points as they are, so open figures stay open and closed
            // figures keep their single closing point, and applies the new location.
            return new TriangleElement(Points, location);
        }
    }
}
