/*
 * Builds three handles for a rectangle entity (corner A, corner B and the center) and computes the
 * rectangle that results when one of them is dragged. Corner drags go through MutateEntity, which
 * derives the new width, height and rotation from the diagonal between the fixed corner and the
 * moving corner. MutateShape then redraws the outline and re-centers the center handle. The center
 * handle moves the whole visual by a render transform during a drag and builds a translated clone
 * for the result. All calculations start from the entity captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Polygons
{
    internal sealed class RectangleHandleBuilder : GeometryHandleBuilder, IGeometryHandleBuilder
    {
        private readonly IToolHost _host;
        private readonly RectangleEntity _entity;

        public RectangleHandleBuilder(IToolHost host, EntityVisual visual) : base(visual)
        {
            _host = host;
            _entity = (RectangleEntity)visual.Entity;
        }

        private Entity MutateEntity(Point2d startPoint, Point2d point1, Point2d point2, Func<Point2d, Point2d, Point2d> vectorFunction)
        {
            // Rotating by minus the current rotation puts point1 into the rectangle's unrotated
            // frame, so the diagonal's components can be read directly as width and height.
            var p1 = point1.RotateAbout(point2, -_entity.Rotation);
            var p2 = vectorFunction.Invoke(p1, point2);

            var angle = p2.Angle.ConstrainAngle();
            var p2x = Math.Abs(p2.X);
            var p2y = Math.Abs(p2.Y);
            // Width and height are floored at 0.001, so a degenerate drag still produces valid
            // PositiveDouble values.
            var w = (p2x < 0.001) ? 0.001 : p2x;
            var h = (p2y < 0.001) ? 0.001 : p2y;
            var rotation = _entity.Rotation;

            // The quadrant of the diagonal picks how many quarter turns to add, and the odd turns
            // call Swap on width and height. For counterclockwise rectangles, quadrant 1 is
            // unchanged. For clockwise rectangles, quadrant 4 is unchanged. For example, a
            // counterclockwise rectangle with rotation 0 and diagonal (-3,4) lies in quadrant 2,
            // so rotation becomes π/2 and Swap is called with w 3 and h 4.
            if (_entity.Direction == CircularDirection.Counterclockwise)
            {
                if (angle >= 0.5 * Math.PI && angle < Math.PI)
                {
                    rotation += 0.5 * Math.PI;
                    w = w.Swap(ref h);
                }
                else if (angle >= Math.PI && angle < 1.5 * Math.PI)
                {
                    rotation += Math.PI;
                }
                else if (angle >= 1.5 * Math.PI && angle < 2 * Math.PI)
                {
                    rotation += 1.5 * Math.PI;
                    w = w.Swap(ref h);
                }
            }
            else
            {
                if (angle < 0.5 * Math.PI)
                {
                    rotation += 0.5 * Math.PI;
                    w = w.Swap(ref h);
                }
                else if (angle < Math.PI)
                {
                    rotation += Math.PI;
                }
                else if (angle < 1.5 * Math.PI)
                {
                    rotation += 1.5 * Math.PI;
                    w = w.Swap(ref h);
                }
            }

            // Layer, secondary layers, seam and dynamic entities carry over. The start point is
            // the dragged point for an A drag and the original A for a B drag.
            return new RectangleEntity(
                _entity.Layer,
                _entity.SecondaryLayers,
                _entity.Seam,
                _entity.DynamicEntities,
                startPoint,
                new PositiveDouble(w),
                new PositiveDouble(h),
                rotation.ConstrainAngle());
        }

        private void MutateShape(GeometryHandle handle, Point2d point, RectangleEntity entity)
        {
            // GetBuilder is called with no tool map source. The cast assumes that the visual's
            // path data is a PathGeometry, and it throws otherwise.
            IEnumerable<PathFigure> figures = GeometryBuilder.GetBuilder(entity, null).MakeFigures();
            ((PathGeometry)Visual.Path.Data).Figures = new PathFigureCollection(figures);
            handle.SetPosition(point);

            // The center handle follows the midpoint of the new A and B, so the lookup needs the
            // center handle to exist in Visual.Handles.
            var centerHandle = Visual.Handles.GetHandle(RectangleHandleProperty.Center);
            var p = (entity.A + entity.B) / 2.0;
            centerHandle.SetPosition(p);
        }

        private void MutatePointA(GeometryHandle handle, Point2d point)
        {
            MutateShape(handle, point, (RectangleEntity)MutateEntityPointA(point));
        }

        private Entity MutateEntityPointA(Point2d point)
        {
            // For an A drag, the diagonal is the fixed B minus the new A.
            return MutateEntity(point, point, _entity.B, (p1, p2) => p2 - p1);
        }

        private GeometryHandle BuildPointA()
        {
            return new GeometryHandle(
                Visual,
                RectangleHandleProperty.PointA,
                GeometryPointType.Start,
                -1,
                _entity.A,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.A, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.A, Cursors.Cross),
                null,
                MutatePointA,
                MutateEntityPointA);
        }

        private void MutatePointB(GeometryHandle handle, Point2d point)
        {
            MutateShape(handle, point, (RectangleEntity)MutateEntityPointB(point));
        }

        private Entity MutateEntityPointB(Point2d point)
        {
            // For a B drag, the new point is rotated about the fixed A, and the diagonal is that
            // point minus A. The start stays at A.
            return MutateEntity(_entity.A, point, _entity.A, (p1, p2) => p1 - p2);
        }

        private GeometryHandle BuildPointB()
        {
            return new GeometryHandle(
                Visual,
                RectangleHandleProperty.PointB,
                GeometryPointType.End,
                -1,
                _entity.B,
                MakeEllipseShape(GeometryHandle.DefaultSize, _entity.B, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(_entity.B, Cursors.Cross),
                null,
                MutatePointB,
                MutateEntityPointB);
        }

        private void MutateCenter(GeometryHandle handle, Point2d point)
        {
            // Moves the path by a render transform instead of rebuilding its geometry, and shifts
            // every handle, including this one, by the same offset.
            var v = point - handle.Point;
            Visual.Path.RenderTransform = new MatrixTransform(1.0, 0.0, 0.0, 1.0, v.X, v.Y);
            foreach (var h in Visual.Handles)
            {
                h.SetPosition(h.Point + v);
            }
        }

        private Entity MutateEntityCenter(Point2d center)
        {
            // The translation is the new center minus the current midpoint. For example, a
            // midpoint of (5,5) and a center of (8,6) give a translation of (3,1), which is
            // applied to a clone instead of to _entity.
            var p = (_entity.A + _entity.B) / 2.0;
            var v = center - p;
            var entity = _entity.Clone();
            var transform = new Transform2d();
            transform.Translate(v);
            entity.Transform(transform);
            return entity;
        }

        private GeometryHandle BuildCenter()
        {
            var p = (_entity.A + _entity.B) / 2.0;

            return new GeometryHandle(
                Visual,
                RectangleHandleProperty.Center,
                GeometryPointType.Center,
                -1,
                p,
                MakeRectangleShape(GeometryHandle.DefaultSize, p, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(p, Cursors.SizeAll),
                null,
                MutateCenter,
                MutateEntityCenter);
        }

        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildPointA();
            yield return BuildPointB();
            yield return BuildCenter();
        }
    }
}
