/*
 * Builds the five draggable handles of a rectangle entity: the center and corners A, B, C and D.
 * Each handle carries three delegates: one moves the related handles during a drag, one draws a
 * preview figure, and one produces the final edited entity. Build creates one
 * RectangleGeometryPointMutationSource and shares it among all handles. The figure and entity
 * delegates read the rectangle through that source, while the translation delegates read the
 * parent visual's entity. GetRectangleLayout turns two opposite corners and a rotation into width,
 * height and rotation for both previews and BuildEntityWith. C and D drags first recover A and B
 * through GetAbFromC and GetAbFromD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Geometry = SharpDX.Direct2D1.Geometry;
using RectangleBuilder = Quaneren.Presentation.Core.Rendering.Builders.RectangleBuilder;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    public static class RectangleGeometryPointBuilder
    {
        /// <summary>
        /// Treats point1 and point2 as opposite corners. point2 is expressed in the rectangle's own
        /// frame, so its absolute offsets become the width and height, and the rotation is then
        /// adjusted by quadrant so that point2 lies at positive width and positive height from
        /// point1.
        /// </summary>
        public static (double width, double height, double rotation) GetRectangleLayout(
            Point2d point1,
            Point2d point2,
            double rotation)
        {
            // The angle is constrained before the quadrant additions below. The sum is constrained
            // again on return, because adding up to three quarter turns can take it out of range.
            rotation = rotation.ConstrainAngle();
            // Rotating by -rotation about point1 and then subtracting point1 gives point2's offset
            // along the rectangle's width and height axes.
            var point = point2.RotateAbout(point1, -rotation) - point1;

            var width = Math.Abs(point.X);
            var height = Math.Abs(point.Y);
            // The registration-mark minimum stops a drag that puts point2 on point1, or on one of
            // the axes, from producing a zero extent. The raw width and height are only used for
            // this clamp.
            var widthToUse = Math.Max(width, Dimensions.RegistrationMarkDimensionMillimeters);
            var heightToUse = Math.Max(height, Dimensions.RegistrationMarkDimensionMillimeters);

            // Each quadrant gets the quarter turn that makes the offset run along positive width
            // and height, and angles in [0, π/2) fall through unchanged. In the second and fourth
            // quadrants the axes trade roles, so the extents are swapped. Example: rotation 0,
            // point1 (0,0), point2 (-3,5): the angle is about 121°, so rotation becomes π/2 and
            // the 3-by-5 offset becomes width 5, height 3 (if both exceed the minimum).
            var angle = point.Angle.ConstrainAngle();
            if (angle >= Math.PI / 2 && angle < Math.PI)
            {
                rotation += Math.PI / 2;
                widthToUse = widthToUse.Swap(ref heightToUse);
            }
            else if (angle >= Math.PI && angle < (3 * Math.PI) / 2)
            {
                rotation += Math.PI;
            }
            else if (angle >= (3 * Math.PI) / 2 && angle < Math.PI * 2)
            {
                rotation += (3 * Math.PI) / 2;
                widthToUse = widthToUse.Swap(ref heightToUse);
            }

            return (width: widthToUse, height: heightToUse, rotation: rotation.ConstrainAngle());
        }

        #region Center Builder

        /// <summary>
        /// Translation delegate for the center handle. It sets the handle's position, then offsets
        /// all four corner handles by delta through SetPositionWithDelta.
        /// </summary>
        private static void TranslateCenter(
            GeometryPoint geometryPoint,
            Vector2 position)
        {
            geometryPoint.SetPosition(position);

            var delta = position - geometryPoint.Position.ToVector2();

            var pointA = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.A);
            var pointB = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.B);
            var pointC = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.C);
            var pointD = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.D);

            pointA.SetPositionWithDelta(delta);
            pointB.SetPositionWithDelta(delta);
            pointC.SetPositionWithDelta(delta);
            pointD.SetPositionWithDelta(delta);
        }

        /// <summary>
        /// Preview for a center drag. It computes the vector from the current center handle to
        /// point and applies it as a translation transform on the first render description's
        /// geometry element. It returns null, so no new figure is built.
        /// </summary>
        private static Geometry BuildFigureWithCenter(
            GeometryPointMutationSource source,
            Point2d point)
        {
            // The cast expects the source created in Build; any other GeometryPointMutationSource
            // type throws InvalidCastException.
            var rectangleSource = (RectangleGeometryPointMutationSource) source;
            var center = rectangleSource.VisualBuilder.GetGeometryPoint(RectangleGeometryPointProperty.Center);

            var renderDescription = rectangleSource.VisualBuilder
                .EntityRenderDescriptions
                .First();


            var delta = point - center.Position;
            renderDescription.ElementAs<GeometryElement>(x => x.SetTransform(
                Matrix3x2.Translation(
                    delta.ToVector2())));

            return null;
        }

        /// <summary>
        /// Final entity for a center drag. The original center is the midpoint of A and B, which
        /// are treated as opposite corners as elsewhere in this class. A clone of the source entity
        /// is translated by point minus that center, so size and rotation stay as they were.
        /// Example: A (0,0), B (4,2), point (5,5): center (2,1), translation (3,4).
        /// </summary>
        private static Entity BuildEntityWithCenter(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var rectangleSource = (RectangleGeometryPointMutationSource) source;
            var originalCenter = (rectangleSource.Entity.A + rectangleSource.Entity.B) / 2;
            var delta = point - originalCenter;
            var clone = rectangleSource.Entity.Clone();

            var transform = new Transform2d();
            transform.Translate(delta);
            clone.Transform(transform);

            return clone;
        }

        /// <summary>
        /// Creates the center handle at the A-B midpoint with a size-all cursor. It uses the same
        /// midpoint formula as BuildEntityWithCenter, so the final translation is measured from
        /// where this handle starts.
        /// </summary>
        private static GeometryPoint BuildCenter(
            GeometryPointBuildProperties properties,
            RectangleGeometryPointMutationSource source)
        {
            var center = (source.Entity.A + source.Entity.B) / 2;
            var renderDescription = GeometryPointBuilder.BuildCenterGeometryPoint(
                properties.VisualBuilder.Editor,
                center,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                RectangleGeometryPointProperty.Center,
                GeometryPointType.Center,
                center,
                Cursors.SizeAll,
                renderDescription,
                displayLineRenderDescription: null,
                translationMethod: TranslateCenter,
                buildFigureMethod: BuildFigureWithCenter,
                buildEntityMethod: BuildEntityWithCenter,
                mutationSource: source,
                priority: RectangleGeometryPointPriority.Center);
        }

        #endregion

        /// <summary>
        /// Creates a new RectangleEntity anchored at startPoint. Width, height and rotation come
        /// from GetRectangleLayout(point1, point2, entity.Rotation), and layer, secondary layers,
        /// seam, dynamic entities, direction and persistent id are taken from entity. The A, C and
        /// D paths pass the new A as both startPoint and point1, and the B path passes the
        /// unchanged A.
        /// </summary>
        public static Entity BuildEntityWith(RectangleEntity entity, Point2d startPoint, Point2d point1,
            Point2d point2)
        {
            var layout = GetRectangleLayout(point1, point2, entity.Rotation);
            return new RectangleEntity(entity.Layer, entity.SecondaryLayers, entity.Seam, entity.DynamicEntities,
                startPoint, new PositiveDouble(layout.width),
                new PositiveDouble(layout.height), layout.rotation, entity.Direction,
                null, -1, entity.PersistentId);
        }
        #region A

        /// <summary>
        /// Live update while A is dragged and B is held. It recomputes the layout from the new A
        /// and the entity's B, steps back from B along the rotated width and height axes to place
        /// two neighbouring corners, moves A, and puts the center at the midpoint of B and the new
        /// A.
        /// </summary>
        private static void TranslateA(GeometryPoint geometryPoint, Vector2 position)
        {
            var entity = (RectangleEntity) geometryPoint.ParentVisual.Entity;
            var layout = GetRectangleLayout(position.ToPoint2d(), entity.B, entity.Rotation);

            // Example: entity rotation 0, B at (4,2), A dragged to (0,0): the layout is 4 by 2 at
            // rotation 0, so the two points are (0,2) and (4,0).
            var pointB = (entity.B - new Point2d(layout.width, 0).Rotate(layout.rotation)).ToVector2();
            var pointD = (entity.B - new Point2d(0, layout.height).Rotate(layout.rotation)).ToVector2();

            // The point one width back from B goes to the D handle, and the point one height back
            // goes to the C handle.
            var relatedPointB = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.D);
            var relatedPointD = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.C);

            relatedPointB.SetPosition(pointB);
            relatedPointD.SetPosition(pointD);

            geometryPoint.SetPosition(position);

            var geometryCenter = entity.B.Center(position.ToPoint2d()).ToVector2();
            geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.Center)
                .SetPosition(geometryCenter);
        }

        /// <summary>
        /// Preview for an A drag. The rectangle is drawn from the dragged point, sized and rotated
        /// by the layout that spans to the source entity's B.
        /// </summary>
        private static Geometry BuildFigureWithA(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var sourceWithBFixedPoint = (RectangleGeometryPointMutationSource) source;
            var layout = GetRectangleLayout(point, sourceWithBFixedPoint.Entity.B, sourceWithBFixedPoint.Entity.Rotation);

            return RectangleBuilder.Make(
                (float) point.X,
                (float) point.Y,
                (float) layout.width,
                (float) layout.height,
                (float) layout.rotation);
        }

        /// <summary>
        /// Final entity for an A drag. The dragged point becomes both the start and the first
        /// layout corner, with the source entity's B as the opposite corner.
        /// </summary>
        private static Entity BuildEntityWithA(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var sourceWithBFixedPoint = (RectangleGeometryPointMutationSource) source;
            return BuildEntityWith(sourceWithBFixedPoint.Entity, point, point, sourceWithBFixedPoint.Entity.B);
        }

        /// <summary>
        /// Creates the A handle with a start-style marker and a cross cursor. Its tangent angle
        /// function returns the rectangle's rotation minus π/4.
        /// </summary>
        private static GeometryPoint BuildA(
            GeometryPointBuildProperties properties,
            RectangleGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildStartGeometryPoint(
                properties.VisualBuilder.Editor,
                source.Entity.A,
                properties.GeometryPointBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                RectangleGeometryPointProperty.A,
                GeometryPointType.Start,
                source.Entity.A,
                Cursors.Cross,
                renderDescription,
                displayLineRenderDescription: null,
                translationMethod: TranslateA,
                buildFigureMethod: BuildFigureWithA,
                buildEntityMethod: BuildEntityWithA,
                mutationSource: source,
                priority: RectangleGeometryPointPriority.A,
                tangentAngleFunction: (e) =>((RectangleEntity) e).Rotation - Math.PI/4);
        }

        #endregion
        #region B

        /// <summary>
        /// Mirror of TranslateA with A held. The layout runs from the entity's A to the dragged B,
        /// the C and D handles are placed one width and one height forward from A along the rotated
        /// axes, and the center goes to the A-B midpoint. Example: A (0,0), rotation 0, B dragged
        /// to (4,2): C (4,0), D (0,2).
        /// </summary>
        private static void TranslateB(GeometryPoint geometryPoint, Vector2 position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;
            var layout = GetRectangleLayout(entity.A, position.ToPoint2d(), entity.Rotation);

            var pointC = (entity.A + new Point2d(layout.width, 0).Rotate(layout.rotation)).ToVector2();
            var pointD = (entity.A + new Point2d(0, layout.height).Rotate(layout.rotation)).ToVector2();

            var relatedPointC = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.C);
            var relatedPointD = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.D);

            relatedPointC.SetPosition(pointC);
            relatedPointD.SetPosition(pointD);

            geometryPoint.SetPosition(position);

            var geometryCenter = entity.A.Center(position.ToPoint2d()).ToVector2();
            geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.Center).SetPosition(geometryCenter);
        }

        /// <summary>
        /// Preview for a B drag. The rectangle stays anchored at the unchanged A and is sized and
        /// rotated from A to the dragged point.
        /// </summary>
        private static Geometry BuildFigureWithB(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var sourceWithAFixedPoint = (RectangleGeometryPointMutationSource)source;
            var layout = GetRectangleLayout(sourceWithAFixedPoint.Entity.A, point, sourceWithAFixedPoint.Entity.Rotation);


            return RectangleBuilder.Make(
                (float)sourceWithAFixedPoint.Entity.A.X,
                (float)sourceWithAFixedPoint.Entity.A.Y,
                (float)layout.width,
                (float)layout.height,
                (float)layout.rotation);
        }

        /// <summary>
        /// Final entity for a B drag. A stays as both start and first corner, and only the opposite
        /// corner changes.
        /// </summary>
        private static Entity BuildEntityWithB(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var sourceWithAFixedPoint = (RectangleGeometryPointMutationSource)source;
            return BuildEntityWith(sourceWithAFixedPoint.Entity, sourceWithAFixedPoint.Entity.A, sourceWithAFixedPoint.Entity.A, point);
        }

        /// <summary>
        /// Creates the B handle with an end-style marker; it uses the same tangent angle rule as A.
        /// </summary>
        private static GeometryPoint BuildB(
            GeometryPointBuildProperties properties,
            RectangleGeometryPointMutationSource source)
        {
            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(
                properties.VisualBuilder.Editor,
                source.Entity.B,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                RectangleGeometryPointProperty.B,
                GeometryPointType.Point,
                source.Entity.B,
                Cursors.Cross,
                renderDescription,
                displayLineRenderDescription: null,
                translationMethod: TranslateB,
                buildFigureMethod: BuildFigureWithB,
                buildEntityMethod: BuildEntityWithB,
                mutationSource: source,
                priority: RectangleGeometryPointPriority.B,
                tangentAngleFunction: (e) =>((RectangleEntity) e).Rotation - Math.PI/4);
        }

        #endregion
        #region C

        /// <summary>
        /// Recovers A and B for a C drag while D is held. C and D are rotated about the entity's
        /// Start into the unrotated frame, where the remaining corners are A = (D.x, C.y) and B =
        /// (C.x, D.y). Both are then rotated back. Example: rotation 0, D (0,0), C moved to (4,2):
        /// A (0,2), B (4,0).
        /// </summary>
        public static (Point2d pointA, Point2d pointB) GetAbFromC(RectangleEntity entity, Point2d cPoint)
        {
            var tempC = cPoint.RotateAbout(entity.Start, -1 * entity.Rotation);
            var tempD = entity.D.RotateAbout(entity.Start, -1 * entity.Rotation);
            var pointA = new Point2d(tempD.X, tempC.Y);
            var pointB = new Point2d(tempC.X, tempD.Y);

            var newPointB = pointB.RotateAbout(entity.Start, entity.Rotation);
            var newPointA = pointA.RotateAbout(entity.Start, entity.Rotation);

            return (pointA: newPointA, pointB: newPointB);
        }

        /// <summary>
        /// Live update for a C drag. It moves A and B to the corners from GetAbFromC, moves C, and
        /// puts the center at the midpoint of the entity's D and the dragged C, since C and D are
        /// opposite corners.
        /// </summary>
        private static void TranslateC(GeometryPoint geometryPoint, Vector2 position)
        {
            var entity = (RectangleEntity)geometryPoint.ParentVisual.Entity;

            var position2D = position.ToPoint2d();


            var layout = GetAbFromC(entity, position2D);

            var relatedPointA = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.A);
            var relatedPointB = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.B);

            relatedPointA.SetPosition(layout.pointA.ToVector2());
            relatedPointB.SetPosition(layout.pointB.ToVector2());

            geometryPoint.SetPosition(position);

            var geometryCenter = entity.D.Center(position2D).ToVector2();
            geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.Center).SetPosition(geometryCenter);
        }

        /// <summary>
        /// Preview for a C drag. It derives A and B, then passes them through GetRectangleLayout as
        /// an A or B drag would, so the minimum size and quadrant rotation rules apply here too.
        /// The figure is anchored at the derived A.
        /// </summary>
        private static Geometry BuildFigureWithC(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var rectangleSource = (RectangleGeometryPointMutationSource)source;

            var abPoints = GetAbFromC(rectangleSource.Entity, point);

            var build = GetRectangleLayout(
                abPoints.pointA,
                abPoints.pointB,
                rectangleSource.Entity.Rotation);

            return RectangleBuilder.Make(
                (float)abPoints.pointA.X,
                (float)abPoints.pointA.Y,
                (float)build.width,
                (float)build.height,
                (float)build.rotation);
        }

        /// <summary>
        /// Final entity for a C drag. The derived A is both start and first corner, and the derived
        /// B is the opposite corner.
        /// </summary>
        private static Entity BuildEntityWithC(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var rectangleSource = (RectangleGeometryPointMutationSource)source;

            var abPoints = GetAbFromC(rectangleSource.Entity, point);

            return BuildEntityWith(
                rectangleSource.Entity,
                abPoints.pointA,
                abPoints.pointA,
                abPoints.pointB);
        }

        /// <summary>
        /// Creates the C handle at the entity's C with an end-style marker and a cross cursor.
        /// </summary>
        private static GeometryPoint BuildC(
            GeometryPointBuildProperties properties,
            RectangleGeometryPointMutationSource source)
        {
            var geometryPointC = source.Entity.C;

            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(
                properties.VisualBuilder.Editor,
                geometryPointC,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                RectangleGeometryPointProperty.C,
                GeometryPointType.Point,
                geometryPointC,
                Cursors.Cross,
                renderDescription,
                displayLineRenderDescription: null,
                translationMethod: TranslateC,
                buildFigureMethod: BuildFigureWithC,
                buildEntityMethod: BuildEntityWithC,
                mutationSource: source,
                priority: RectangleGeometryPointPriority.B,
                tangentAngleFunction: (e) =>((RectangleEntity) e).Rotation - Math.PI/4);
        }

        #endregion
        #region D

        /// <summary>
        /// Counterpart of GetAbFromC with C held and D moved. The corner formulas are the same, so
        /// A still takes D's x and C's y in the unrotated frame. Example: rotation 0, C (4,2), D
        /// moved to (1,0): A (1,2), B (4,0).
        /// </summary>
        public static (Point2d pointA, Point2d pointB) GetAbFromD(RectangleEntity entity, Point2d dPoint)
        {
            var tempD = dPoint.RotateAbout(entity.Start, -1 * entity.Rotation);
            var tempC = entity.C.RotateAbout(entity.Start, -1 * entity.Rotation);
            var pointA = new Point2d(tempD.X, tempC.Y);
            var pointB = new Point2d(tempC.X, tempD.Y);

            var newPointB = pointB.RotateAbout(entity.Start, entity.Rotation);
            var newPointA = pointA.RotateAbout(entity.Start, entity.Rotation);

            return (pointA: newPointA, pointB: newPointB);
        }

        /// <summary>
        /// Live update for a D drag, mirroring TranslateC. A and B come from GetAbFromD, and the
        /// center is the midpoint of the entity's C and the dragged D.
        /// </summary>
        private static void TranslateD(GeometryPoint geometryPoint, Vector2 position)
        {
            var entity = (RectangleEntity) geometryPoint.ParentVisual.Entity;
            var position2D = position.ToPoint2d();


            var layout = GetAbFromD(entity, position2D);

            var relatedPointA = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.A);
            var relatedPointB = geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.B);

            relatedPointA.SetPosition(layout.pointA.ToVector2());
            relatedPointB.SetPosition(layout.pointB.ToVector2());


            geometryPoint.SetPosition(position);

            var geometryCenter = entity.C.Center(position2D).ToVector2();
            geometryPoint.GetRelatedGeometryPoint(RectangleGeometryPointProperty.Center).SetPosition(geometryCenter);
        }

        /// <summary>
        /// Preview for a D drag, built the same way as for C: derived A and B go through
        /// GetRectangleLayout, anchored at the derived A.
        /// </summary>
        private static Geometry BuildFigureWithD(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var rectangleSource = (RectangleGeometryPointMutationSource)source;

            var abPoints = GetAbFromD(rectangleSource.Entity, point);

            var build = GetRectangleLayout(
                abPoints.pointA,
                abPoints.pointB,
                rectangleSource.Entity.Rotation);


            return RectangleBuilder.Make(
                (float)abPoints.pointA.X,
                (float)abPoints.pointA.Y,
                (float)build.width,
                (float)build.height,
                (float)build.rotation);
        }

        /// <summary>
        /// Final entity for a D drag. The derived A is both start and first corner, and the derived
        /// B is the opposite corner.
        /// </summary>
        private static Entity BuildEntityWithD(
            GeometryPointMutationSource source,
            Point2d point)
        {
            var rectangleSource = (RectangleGeometryPointMutationSource)source;

            var abPoints = GetAbFromD(rectangleSource.Entity, point);

            return BuildEntityWith(
                rectangleSource.Entity,
                abPoints.pointA,
                abPoints.pointA,
                abPoints.pointB);
        }

        /// <summary>
        /// Creates the D handle at the entity's D with an end-style marker and a cross cursor.
        /// </summary>
        private static GeometryPoint BuildD(
            GeometryPointBuildProperties properties,
            RectangleGeometryPointMutationSource source)
        {
            var geometryPointD = source.Entity.D;


            var renderDescription = GeometryPointBuilder.BuildEndGeometryPoint(
                properties.VisualBuilder.Editor,
                geometryPointD,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                RectangleGeometryPointProperty.D,
                GeometryPointType.Point,
                geometryPointD,
                Cursors.Cross,
                renderDescription,
                displayLineRenderDescription: null,
                translationMethod: TranslateD,
                buildFigureMethod: BuildFigureWithD,
                buildEntityMethod: BuildEntityWithD,
                mutationSource: source,
                priority: RectangleGeometryPointPriority.B,
                tangentAngleFunction: (e) =>((RectangleEntity) e).Rotation - Math.PI/4);
        }

        #endregion
        /// <summary>
        /// Yields the center, A, B, C and D handles in that order, all sharing one mutation source.
        /// Because this is an iterator, the source and handles are created only when the result is
        /// enumerated. Each new enumeration creates a fresh source and fresh handles.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(
            GeometryPointBuildProperties properties,
            RectangleEntity entity)
        {
            var source = new RectangleGeometryPointMutationSource(
                properties.VisualBuilder,
                entity);

            yield return BuildCenter(properties, source);
            yield return BuildA(properties, source);
            yield return BuildB(properties, source);
            yield return BuildC(properties, source);
            yield return BuildD(properties, source);
        }
    }
}
