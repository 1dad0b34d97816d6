/*
 * Creates the drag handles for a spline visual and the callbacks they run. Make yields one handle
 * per editable control point in control-point order, then a hidden snapping handle at mid-length.
 * Each handle previews a move with MutatePoint, which rebuilds the displayed Bezier segment from a
 * moved clone, and commits with MakeEntityFromPoint, which returns the moved clone. Both start
 * from the unchanged _entity, so every drag step is computed from the original points, not from
 * the previous step.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.PatternEditing;
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Core.Geometry;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    internal sealed class SplineHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly SplineEntity _entity;
        /// <summary>
        /// Replaced on every MutatePoint call with the clone behind the current preview.
        /// </summary>
        private SplineEntity _lastClone;

        public SplineHandleBuilder(IToolHost host, EntityVisual visual)
            : base(visual)
        {
            _host = host;
            _entity = (SplineEntity)visual.Entity;
        }

        private void MutatePoint(int index, Point2d point)
        {
            _lastClone = (SplineEntity)_entity.Clone();
            _lastClone.Geometry.SetControlPoint(index, point);
            // A closed spline stores its seam point twice, first and last, so moving either copy
            // moves the other; with five control points, index 0 also sets 4 and index 4 also sets
            // 0.
            if (_entity.IsClosed)
            {
                // This holds the count, so the last valid index is lastIndex - 1.
                int lastIndex = _lastClone.Geometry.GetControlPointCount();
                if (index == 0)
                {
                    _lastClone.Geometry.SetControlPoint(lastIndex - 1, point);
                }
                else if (index == lastIndex - 1)
                {
                    _lastClone.Geometry.SetControlPoint(0, point);
                }
            }
            EntityToBezierConverter converter = new EntityToBezierConverter();
            BezierGroupEntity bge = (BezierGroupEntity)converter.Convert(_lastClone).First();
            // Only MakeSegment is called here, so no Path or stroke brush is built.
            BezierGroupBuilder builder = new BezierGroupBuilder(bge, null);
            // The visual's existing geometry is edited in place, relying on the one-figure,
            // one-segment layout that SplineBuilder produces.
            PathGeometry geom = (PathGeometry)Visual.Path.Data;
            PathFigure figure = geom.Figures[0];
            figure.StartPoint = GeometryBuilder.ToPoint(bge.ControlPoints.First());
            figure.Segments[0] = builder.MakeSegment();
            // Handles[index] matches the control point index because Make yields handles from
            // index 0 in order.
            Visual.Handles[index].SetPosition(point);
        }

        /// <summary>
        /// Same point move as MutatePoint, but the visual is left untouched and the moved clone is
        /// returned as the new entity.
        /// </summary>
        private Entity MakeEntityFromPoint(int index, Point2d point)
        {
            SplineEntity clone = (SplineEntity)_entity.Clone();
            clone.Geometry.SetControlPoint(index, point);
            if (clone.IsClosed)
            {
                int lastIndex = clone.Geometry.GetControlPointCount();
                if (index == 0)
                {
                    clone.Geometry.SetControlPoint(lastIndex - 1, point);
                }
                else if (index == lastIndex - 1)
                {
                    clone.Geometry.SetControlPoint(0, point);
                }
            }
            return clone;
        }

        private GeometryHandle BuildStart()
        {
            return new GeometryHandle(Visual,
                SplineHandleProperty.Start,
                GeometryPointType.Start,
                0,
                _entity.Start,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Start, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Start, Cursors.Cross),
                null,
                (h, p) => MutatePoint(0, p),
                p => MakeEntityFromPoint(0, p),
                true,
                false
            );
        }

        private GeometryHandle BuildPoint(int index, Point2d point, bool canBreak)
        {
            return new GeometryHandle(Visual,
                SplineHandleProperty.Point,
                GeometryPointType.Point,
                index,
                point,
                MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "PointHandleFillBrush", "PointHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.Cross),
                null,
                (h, p) => MutatePoint(index, p),
                p => MakeEntityFromPoint(index, p),
                true,
                canBreak
            );
        }

        private GeometryHandle BuildEnd()
        {
            int index = _entity.Geometry.GetControlPointCount() - 1;
            return new GeometryHandle(Visual,
                SplineHandleProperty.End,
                GeometryPointType.End,
                index,
                _entity.End,
                MakeEllipseShape(GeometryHandle.DefaultSize, _entity.End, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(_entity.End, Cursors.Cross),
                null,
                (h, p) => MutatePoint(index, p),
                p => MakeEntityFromPoint(index, p),
                true,
                false
            );
        }

        private GeometryHandle BuildMiddleSnapPoint()
        {
            // Placed at half the spline's arc length; its shape is hidden so nothing is drawn for
            // it.
            Point2d point = _entity.Geometry.PointAtDistance(_entity.GetArcLength() / 2, 0.005);
            System.Windows.Shapes.Shape shape = MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;
            return new VisualModel.Handles.SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            Point2d[] points = _entity.ControlPoints.ToArray();
            // A closed spline gives its first point a plain point handle and no handle to its
            // duplicate at the last index: five closed points yield handles 0 to 3 then the snap
            // handle, while an open spline yields start, 1 to 3, end, snap.
            yield return _entity.IsClosed ? BuildPoint(0, points[0], false) : BuildStart();
            for (int i = 1; i < points.Length - 1; i++)
            {
                yield return BuildPoint(i, points[i], true);
            }
            if (!_entity.IsClosed)
            {
                yield return BuildEnd();
            }
            yield return BuildMiddleSnapPoint();
        }
    }
}
