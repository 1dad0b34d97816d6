/*
 * Builds the editing handles for a rotated ellipse: an A handle and a B handle on its axes, a
 * center handle, and two hidden snapping points. Unlike the circle builder, it keeps the live
 * shape in `_mutated`. This copy of the entity is replaced on every mutate callback, and the whole
 * path geometry is rebuilt from it with EllipseBuilder.MakeGeometry. Create callbacks work from
 * the original `_entity` instead, so the entity they return depends only on the starting ellipse
 * and the final point. The snap points are placed from `_entity` without applying its rotation.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.GeometryBuilders.Conics
{
    internal sealed class EllipseHandleBuilder : GeometryHandleBuilder , IGeometryHandleBuilder
    {
        public static readonly double MinimumRadius = 0.001;
        private readonly IToolHost _host;
        private readonly EllipseEntity _entity;
        /// <summary>
        /// Running state shared by all mutate callbacks, so each drag step builds on the previous
        /// one.
        /// </summary>
        private EllipseEntity _mutated;

        public EllipseHandleBuilder(IToolHost host, EntityVisual visual) : base (visual)
        {
            _host = host;
            _entity = (EllipseEntity)visual.Entity;
            _mutated = _entity;
        }

        #region PointAHandle
        /// <summary>
        /// These helpers copy every parameter of `_mutated` except the one being replaced.
        /// </summary>
        private Ellipse2d WithA(double a)
        {
            return new Ellipse2d(_mutated.Center, a, _mutated.B, _mutated.Rotation, _mutated.Direction);
        }

        private Ellipse2d WithB(double b)
        {
            return new Ellipse2d(_mutated.Center, _mutated.A, b, _mutated.Rotation, _mutated.Direction);
        }

        private Ellipse2d WithCenter(Point2d center)
        {
            return new Ellipse2d(center, _mutated.A, _mutated.B, _mutated.Rotation, _mutated.Direction);
        }

        /// <summary>
        /// Converts the pointer into the ellipse's unrotated frame, where the X offset from the
        /// center is the new A. Example: center (0,0) rotated a quarter turn, pointer (0,3) maps to
        /// (3,0), giving A = 3.
        /// </summary>
        private void MutatePointA(GeometryHandle handle, Point2d point)
        {
            //Adjust Ellipse2d. We have to do the new A calculation by projecting
            //back into Ellipse2d coordinates
            Point2d rp = point.RotateAbout(_mutated.Center, -_mutated.Rotation) - _mutated.Center;
            // Offsets within MinimumRadius of zero are raised to MinimumRadius; otherwise the
            // local X offset is used directly.
            double newA = Math.Abs (rp.X) < MinimumRadius ? MinimumRadius : rp.X;

            //Get the moved point
            Point2d beforeMove = _mutated.Geometry.APoint;

            _mutated = _mutated.WithGeometry(WithA(newA));

            // The handle follows the ellipse's actual A point, not the pointer, so it stays on the
            // curve.
            Vector delta = GeometryBuilder.ToVector(_mutated.Geometry.APoint - beforeMove);

            //Mutate PathGeometry. It's inefficient to rebuild the whole path . . .
            Visual.Path.Data = new EllipseBuilder(_mutated, null).MakeGeometry();

            handle.Translate(delta);
        }

        private Entity CreateEntityWithA(Point2d point)
        {
            //Adjust Ellipse2d. We have to do the new A calculation by projecting
            //back into Ellipse2d coordinates
            Point2d rp = point.RotateAbout(_entity.Center, -_entity.Rotation) - _entity.Center;
            // Uses the absolute local X offset, with MinimumRadius as the floor. Example: an
            // offset of -2.5 gives A = 2.5. B, the center, the rotation and Direction are kept.
            double newA = Math.Abs(rp.X) < MinimumRadius ? MinimumRadius : Math.Abs(rp.X);
            return Math.Abs(newA) < MinimumRadius ? _entity : _entity.WithGeometry(new Ellipse2d(_entity.Center, newA, _entity.B, _entity.Rotation, _entity.Direction));
        }

        private GeometryHandle BuildPointAHandle()
        {
            // The point is placed at the positive end of the A axis before rotation, then rotated
            // about the center into place.
            Point2d point = new Point2d(_entity.Center.X + _entity.A, _entity.Center.Y)
                .RotateAbout(_entity.Center, _entity.Rotation);

#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            return new GeometryHandle(Visual, EllipseHandleProperty.A, GeometryPointType.Point, -1, point,
                MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.SizeWE), null,
                MutatePointA, CreateEntityWithA);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }

        #endregion

        #region PointBHandle
        /// <summary>
        /// Subtracting the rotated pointer from the center flips the sign, so a pointer below the
        /// center in the local frame gives a positive B. Example: no rotation, center (0,0),
        /// pointer (0,-4) gives rp (0,4), so B = 4.
        /// </summary>
        private void MutatePointB(GeometryHandle handle, Point2d point)
        {
            //Adjust Ellipse2d. We have to do the new B calculation by projecting
            //back into Ellipse2d coordinates
            Point2d rp = _mutated.Center - point.RotateAbout(_mutated.Center, -_mutated.Rotation);
            double newB = Math.Abs(rp.Y) < MinimumRadius ? MinimumRadius : rp.Y;

            //Get the moved point
            Point2d beforeMove = _mutated.Geometry.BPoint;

            _mutated = _mutated.WithGeometry(WithB(newB));
            // Both B points are read from `_mutated`, before and after replacement, to size the
            // handle's move.
            Point2d afterMove = _mutated.Geometry.BPoint;

            Vector delta = GeometryBuilder.ToVector(beforeMove - afterMove );

            //Mutate PathGeometry. It's inefficient to rebuild the whole path . . .
            Visual.Path.Data = new EllipseBuilder(_mutated, null).MakeGeometry();

            handle.Translate(delta);
        }

        private Entity CreateEntityWithB(Point2d point)
        {
            //Adjust Ellipse2d. We have to do the new B calculation by projecting
            //back into Ellipse2d coordinates
            Point2d rp = _entity.Center - point.RotateAbout(_entity.Center, -_entity.Rotation);
            // Uses the absolute local Y offset, with MinimumRadius as the floor. Every other
            // ellipse parameter comes from the original entity.
            double newB = Math.Abs(rp.Y) < MinimumRadius ? MinimumRadius : Math.Abs(rp.Y);
            return Math.Abs (newB) < MinimumRadius ? _entity : _entity.WithGeometry(new Ellipse2d(_entity.Center, _entity.A, newB, _entity.Rotation, _entity.Direction));
        }

        private GeometryHandle BuildPointBHandle()
        {
            // The B handle sits below the center on the unrotated B axis, which matches the sign
            // used in the B calculations above. It gets a north–south resize cursor.
            Point2d point = new Point2d(_entity.Center.X, _entity.Center.Y - _entity.B)
                .RotateAbout(_entity.Center, _entity.Rotation);

#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            return new GeometryHandle(Visual, EllipseHandleProperty.B, GeometryPointType.Point, -1, point,
                MakeEllipseShape(GeometryHandle.DefaultSize, point, _host, "EndHandleFillBrush", "EndHandleStrokeBrush"),
                MakeEllipseCursorShape(point, Cursors.SizeNS), null,
                MutatePointB, CreateEntityWithB);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }
        #endregion

        #region CenterHandle

        /// <summary>
        /// The offset is measured from the live center in `_mutated`, so repeated calls give
        /// step-by-step moves. Every handle, including the hidden snap points, shifts by the same
        /// offset.
        /// </summary>
        private void MutateCenter (GeometryHandle handle, Point2d point)
        {
            Vector delta = GeometryBuilder.ToVector(point - _mutated.Center);

            _mutated = _mutated.WithGeometry(WithCenter (point));

            //Mutate PathGeometry. It's inefficient to rebuild the whole path . . .
            Visual.Path.Data = new EllipseBuilder(_mutated, null).MakeGeometry();

            foreach (GeometryHandle h in Visual.Handles)
                h.Translate(delta);
        }

        private Entity CreateEntityWithCenter(Point2d point)
        {            
            // Only the center is replaced; the axes, rotation and Direction come from the original
            // entity.
            return _entity.WithGeometry(new Ellipse2d(point, _entity.A, _entity.B, _entity.Rotation, _entity.Direction));
        }

        private GeometryHandle BuildCenterHandle()
        { 
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            return new GeometryHandle (Visual, EllipseHandleProperty.Center, GeometryPointType.Center, -1, _entity.Center,
                MakeRectangleShape(GeometryHandle.DefaultSize, _entity.Center, _host, "StartHandleFillBrush", "StartHandleStrokeBrush"),
                MakeRectangleCursorShape(_entity.Center, Cursors.SizeAll), null,
                MutateCenter, CreateEntityWithCenter);
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }
        #endregion

        private GeometryHandle BuildLeftSnapPoint()
        {
            // Snap points use the unrotated left and top positions (center minus A along X, center
            // plus B along Y) and are hidden cross shapes without edit callbacks.
            Point2d point = new Point2d(_entity.Center.X - _entity.A, _entity.Center.Y);

            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;

            return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
            
        }

        private GeometryHandle BuildTopSnapPoint()
        {
            Point2d point = new Point2d(_entity.Center.X, _entity.Center.Y + _entity.B);

            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, _host, "StartHandleFillBrush", "StartHandleStrokeBrush");
            shape.Visibility = Visibility.Hidden;

            return new SnappingHandle(Visual, point, shape, GeometryHandle.DefaultSize);
        }

        /// <summary>
        /// Yields A, B, center, then the left and top snap points, creating new handles on each
        /// enumeration.
        /// </summary>
        public IEnumerable<GeometryHandle> Make()
        {
            yield return BuildPointAHandle();
            yield return BuildPointBHandle();
            yield return BuildCenterHandle();

            yield return BuildLeftSnapPoint();
            yield return BuildTopSnapPoint();
        }
    }
}
