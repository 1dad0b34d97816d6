/*
 * Builds the editing handles for a circle's visual: a radius handle at the circle's rightmost
 * point, a center handle, and three hidden snapping points at the left, top and bottom. Each
 * draggable handle gets two callbacks. The mutate callback reshapes the EllipseGeometry already on
 * the visual's path in place and moves handles to match. The create callback returns a new entity
 * built from the original `_entity` and the given point. `_entity` itself is never changed, so
 * create callbacks always measure from the circle as it was when the builder was constructed.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    internal sealed class CircleHandleBuilder : GeometryHandleBuilder , IGeometryHandleBuilder
    {
        /// <summary>
        /// Smallest radius accepted by both the mutate and create paths; shorter distances are
        /// ignored rather than applied.
        /// </summary>
        public static readonly double MinimumRadius = 0.001;
        private readonly IToolHost _host;
        private readonly CircleEntity _entity;
        
        public CircleHandleBuilder(IToolHost host, EntityVisual visual) : base (visual)
        {
            _host = host;
            // The visual's entity must be a CircleEntity; any other type makes this cast throw.
            _entity = (CircleEntity)visual.Entity;
        }

        #region RadiusHandle
        /// <summary>
        /// Measures the new radius from the center currently on the path, not from `_entity`, so it
        /// stays correct after the center handle has moved the shape. Example: center (0,0), point
        /// (3,4) gives radius 5.
        /// </summary>
        private void MutateRadius(GeometryHandle handle, Point2d point)
        {
            // Requires the visual's path data to be an EllipseGeometry.
            EllipseGeometry data = (EllipseGeometry)Visual.Path.Data;

            Point2d dp = point - GeometryBuilder.ToPoint(data.Center);
            double radius = dp.Abs();

            // Distances below MinimumRadius leave both the geometry and the handle untouched.
            if (radius < MinimumRadius)
                return;

            double oldRadius = data.RadiusX;
            data.RadiusX = radius;
            data.RadiusY = radius;

            // Moves the handle only horizontally, by the change in radius, so it stays at the
            // rightmost point whatever the pointer's vertical position. Example: old radius 2, new
            // radius 5 moves it by (3,0).
            handle.Translate(new Vector(radius - oldRadius, 0));
        }

        /// <summary>
        /// Returns the unchanged entity when the point is within MinimumRadius of the center;
        /// otherwise it keeps the center and Direction and replaces only the radius.
        /// </summary>
        private Entity CreateEntityWithRadius(Point2d point)
        {
            double radius = (_entity.Center - point).Abs();
            return radius < MinimumRadius ? _entity : _entity.WithGeometry(new Circle2d(_entity.Center, radius, _entity.Direction));
        }

        private GeometryHandle BuildRadiusHandle()
        {
            // Right-hand extreme of the circle, which matches the horizontal-only movement in
            // MutateRadius.
            Point2d point = new Point2d(_entity.Center.X + _entity.Radius, _entity.Center.Y);

#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            return new GeometryHandle(Visual, CircleHandleProperty.Radius, GeometryPointType.Point, -1, point,
                MakeEllipseShape (GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.SizeWE), null,
                MutateRadius, CreateEntityWithRadius);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }

        #endregion

        #region CenterHandle

        /// <summary>
        /// Moves the path's ellipse center to the point, then shifts every handle of the visual by
        /// the same offset, so the radius handle and the hidden snap points move with it. Example:
        /// old center (1,1), new (4,5) moves each handle by (3,4).
        /// </summary>
        private void MutateCenter(GeometryHandle handle, Point2d point)
        {
            EllipseGeometry data = (EllipseGeometry)Visual.Path.Data;

            // The old center is captured before the assignment below; the offset depends on it.
            Point2d dp = GeometryBuilder.ToPoint(data.Center);

            data.Center = GeometryBuilder.ToPoint(point);

            Vector vector = GeometryBuilder.ToVector(point - dp);
            foreach (GeometryHandle h in Visual.Handles)
                h.Translate(vector);
        }

        private Entity CreateEntityWithCenter(Point2d point)
        {
            // Keeps the original radius and Direction; only the center changes.
            return _entity.WithGeometry(new Circle2d(point, _entity.Radius, _entity.Direction));
        }

        private GeometryHandle BuildCenterHandle()
        {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            return new GeometryHandle(Visual, CircleHandleProperty.Center, GeometryPointType.Center, -1, _entity.Center,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Center, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Center, Cursors.SizeAll), null,
                MutateCenter, CreateEntityWithCenter);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }
        #endregion

        /// <summary>
        /// Hidden cross-shaped snapping handle at the leftmost point. The rightmost point already
        /// holds the radius handle.
        /// </summary>
        private GeometryHandle BuildLeftSnapPoint()
        {
            Point2d point = new Point2d(_entity.Center.X - _entity.Radius, _entity.Center.Y);

            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;

            // A snapping handle gets no mutate or create callback, so it cannot reshape the
            // circle.
            return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        private GeometryHandle BuildTopSnapPoint()
        {
            Point2d point = new Point2d(_entity.Center.X, _entity.Center.Y + _entity.Radius);

            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;

            return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        private GeometryHandle BuildBottomSnapPoint()
        {
            Point2d point = new Point2d(_entity.Center.X, _entity.Center.Y - _entity.Radius);

            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;

            return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        /// <summary>
        /// Handles are built lazily, so each enumeration creates new handle objects. The order is
        /// radius, center, left, top, bottom.
        /// </summary>
        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildRadiusHandle();
            
            yield return BuildCenterHandle();

            yield return BuildLeftSnapPoint();
            yield return BuildTopSnapPoint();
            yield return BuildBottomSnapPoint();
        }
    }
}
