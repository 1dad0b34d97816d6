/*
 * Creates the drag handles for a polyline visual: a start or first-point handle, interior point
 * handles, an end handle for open shapes and a hidden snapping handle at mid-length. Each handle
 * previews a move with MutatePointAt, which writes straight into the displayed PolyLineSegment,
 * and commits with CreateEntityAt, which returns a new entity with the moved point.
 * GetAdjacentPoints is a static helper that reads the handle positions on either side of an
 * interior vertex.
 */
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using System.Windows.Input;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System.Linq;

namespace Quaneren.Presentation.Core.GeometryBuilders.Lines
{
    internal sealed class PolylineHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly PolyEntity _entity;

        public PolylineHandleBuilder(IToolHost host, EntityVisual visual)
            : base(visual)
        {
            _host = host;
            _entity = (PolyEntity)visual.Entity;
        }

        /// <summary>
        /// The figure's StartPoint holds vertex 0 and the PolyLineSegment holds the rest shifted by
        /// one, so vertex 3 is written to segment.Points[2].
        /// </summary>
        private void MutatePointAt(int index, Point2d point)
        {
            PathGeometry geom = (PathGeometry)Visual.Path.Data;
            PathFigure figure = geom.Figures[0];
            PolyLineSegment segment = (PolyLineSegment)figure.Segments[0];
            Point p = GeometryBuilder.ToPoint(point);
            if (index == 0)
            {
                figure.StartPoint = p;
            }
            else
            {
                segment.Points[index - 1] = p;
            }
            // Handle position and vertex index coincide because Make yields handles from vertex 0
            // in order.
            Visual.Handles[index].SetPosition(point);
        }

        /// <summary>
        /// Works on a copy of the points, so the visual and _entity stay unchanged.
        /// </summary>
        private Entity CreateEntityAt(int index, Point2d point)
        {
            Point2d[] points = _entity.Points.ToArray();
            points[index] = point;
            // A closed polyline repeats its first point at the end; with five points, moving index
            // 0 also moves index 4, and moving 4 moves 0.
            if (_entity.IsClosed)
            {
                if (index == 0)
                {
                    points[points.Length - 1] = point;
                }
                else if (index == points.Length - 1)
                {
                    points[0] = point;
                }
            }
            // Only the new Poly2d geometry is passed; the other two arguments are null.
            return _entity.With(null, null, new Poly2d(points));
        }

        private GeometryHandle BuildStartHandle()
        {
            return new GeometryHandle(Visual,
                PolylineHandleProperty.Start,
                GeometryPointType.Start,
                0,
                _entity.Start,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Start, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Start, Cursors.Cross),
                null,
                (h, p) => MutatePointAt(0, p),
                p => CreateEntityAt(0, p),
                true,
                false
            );
        }

        private GeometryHandle BuildPointHandle(int index, Point2d point, bool canBreak)
        {
            return new GeometryHandle(Visual,
                PolylineHandleProperty.Point,
                GeometryPointType.Point,
                index,
                point,
                MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "PointHandleFillBrush", "PointHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.Cross),
                null,
                (h, p) => MutatePointAt(index, p),
                p => CreateEntityAt(index, p),
                true,
                canBreak
            );
        }

        private GeometryHandle BuildEndHandle(int index, Point2d point)
        {
            return new GeometryHandle(Visual,
                PolylineHandleProperty.End,
                GeometryPointType.End,
                index,
                point,
                MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.Cross),
                null,
                (h, p) => MutatePointAt(index, p),
                p => CreateEntityAt(index, p),
                true,
                false
            );
        }

        private GeometryHandle BuildMiddleSnapPoint()
        {
            // Placed at half the arc length and hidden, so nothing is drawn for it.
            Point2d point = _entity.GetPointAtDistance(_entity.GetArcLength() / 2, 0.005);
            System.Windows.Shapes.Shape shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;
            return new VisualModel.Handles.SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            // For a closed polyline the last point duplicates the first, so it gets no handle:
            // five closed points give handles 0 to 3 then the snap handle.
            int lastIndex = _entity.Geometry.Count - 1;
            yield return _entity.IsClosed ? BuildPointHandle(0, _entity.Geometry[0], false) : BuildStartHandle();
            for (int i = 1; i < lastIndex; i++)
            {
                yield return BuildPointHandle(i, _entity.Geometry[i], true);
            }
            if (!_entity.IsClosed)
            {
                // The end handle takes its position from _entity.End rather than
                // Geometry[lastIndex].
                yield return BuildEndHandle(lastIndex, _entity.End);
            }
            yield return BuildMiddleSnapPoint();
        }

        public static Point2d[] GetAdjacentPoints(EntityVisual visual, GeometryHandle handle)
        {
            int index = visual.Handles.IndexOf(handle);
            if (index == -1)
            {
                // IndexOf returns -1 when the handle is not in this visual's list.
                throw new System.InvalidOperationException("Handle does not belong to entity visual.");
            }
            // The first and last handles have only one neighbour, so asking for both would index
            // out of range.
            // The trailing snap handle is not a vertex; a closed shape's last vertex wraps to the first.
            int lastVertex = visual.Handles.Count - 2;
            bool closed = (visual.Entity as PolyEntity)?.IsClosed == true;
            if (index == 0 || index > lastVertex || (index == lastVertex && !closed))
            {
                throw new System.InvalidOperationException("Handle must not be a start or end handle.");
            }
            // An open polyline with four vertices has five handles and lastVertex 3, so index 1
            // returns handles 0 and 2 and index 3 throws. A closed one stored as five points has
            // handles 0 to 3 plus snap, so index 3 returns handles 2 and 0.
            return new[]
            {
                visual.Handles[index - 1].Point,
                visual.Handles[index == lastVertex ? 0 : index + 1].Point,
            };
        }
    }
}
