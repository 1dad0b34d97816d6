/*
 * Creates the three draggable geometry points of an ellipse: the center, a handle on the A axis
 * and a handle on the B axis. Each GeometryPoint receives three callbacks for a drag. A
 * translation method keeps the point on its allowed path, a figure method builds a Direct2D
 * preview ellipse, and an entity method produces the edited EllipseEntity. The points from one
 * Build call share a single EllipseGeometryPointMutationSource, and the figure and entity methods
 * read the stored ellipse from it. Dragged axis lengths are clamped to at least 0.0195.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public static class EllipseGeometryPointPriority
    {
        public static readonly int Center = 0, A = 2, B = 1;
    }

    /// <summary>
    /// Carries the ellipse being edited to the figure and entity callbacks, which cast the generic
    /// source back to this type. A null entity is rejected.
    /// </summary>
    public class EllipseGeometryPointMutationSource : GeometryPointMutationSource
    {
        public EllipseGeometryPointMutationSource(EllipseEntity entity)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }

        public EllipseEntity Entity { get; }
    }

    public static class EllipseGeometryPointBuilder
    {
        #region Center

        /// <summary>
        /// Moves the center to the pointer, then passes a delta to the related A and B handles
        /// through SetPositionWithDelta.
        /// </summary>
        private static void TranslateCenter(GeometryPoint geometryPoint, Vector2 position)
        {
            geometryPoint.SetPosition(position);

            var delta = position - geometryPoint.Position.ToVector2();

            var relatedA = geometryPoint.GetRelatedGeometryPoint(EllipseGeometryPointProperty.A);
            var relatedB = geometryPoint.GetRelatedGeometryPoint(EllipseGeometryPointProperty.B);

            relatedA.SetPositionWithDelta(delta);
            relatedB.SetPositionWithDelta(delta);
        }

        /// <summary>
        /// Preview for a center drag: the stored A, B and rotation are drawn around the new point,
        /// narrowed to float for EllipseBuilder. The cast throws if the source belongs to another
        /// shape.
        /// </summary>
        private static Geometry BuildFigureWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;
            
            return EllipseBuilder.Make(
                point.ToVector2(),
                (float) typedSource.Entity.A,
                (float) typedSource.Entity.B,
                (float) typedSource.Entity.Rotation);
        }

        /// <summary>
        /// Result of a center drag: the stored ellipse with only the center replaced, keeping A, B,
        /// rotation and direction.
        /// </summary>
        private static Entity BuildEntityWithCenter(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;

            return typedSource.Entity.With(
                geometry: new Ellipse2d(point, typedSource.Entity.A, typedSource.Entity.B, typedSource.Entity.Rotation,
                    typedSource.Entity.Direction));
        }

        /// <summary>
        /// The center point uses the center marker, a move-all cursor and priority 0.
        /// </summary>
        private static GeometryPoint BuildCenter(GeometryPointBuildProperties properties,
                                                 EllipseGeometryPointMutationSource source)
        {
            var render = GeometryPointBuilder.BuildCenterGeometryPoint(
                properties.VisualBuilder.Editor,
                source.Entity.Center,
                properties.GeometryPointBrush,
                properties.BackgroundBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                EllipseGeometryPointProperty.Center,
                GeometryPointType.Center,
                source.Entity.Center,
                Cursors.SizeAll,
                renderDescription: render,
                translationMethod: TranslateCenter,
                buildFigureMethod: BuildFigureWithCenter,
                buildEntityMethod: BuildEntityWithCenter,
                mutationSource: source,
                priority: EllipseGeometryPointPriority.Center);
        }

        #endregion

        #region A

        /// <summary>
        /// Keeps the A handle on the positive side of the ellipse's local X axis. The pointer is
        /// rotated back about the center by the ellipse rotation, and only the absolute X offset is
        /// kept, clamped to 0.0195. With center (0,0) and rotation 0, a drag to (-3, 2) gives
        /// distance 3, and the handle lands on (3, 0). The ellipse is read from the parent visual,
        /// not from the mutation source.
        /// </summary>
        private static void TranslateA(GeometryPoint geometryPoint, Vector2 position)
        {
            var visual = (EllipseEntity) geometryPoint.ParentVisual.Entity;

            var inner = position.ToPoint2d().RotateAbout(visual.Center, -visual.Rotation) - visual.Center;
            var distance = Math.Abs(inner.X) < 0.0195 ? 0.0195 : Math.Abs(inner.X);

            var move = (visual.Center + new Point2d(distance, 0)).RotateAbout(visual.Center, visual.Rotation);
            geometryPoint.SetPosition(move.ToVector2());
        }

        /// <summary>
        /// Applies the same projection and clamp as TranslateA to the source's entity. A point
        /// within 0.0195 of the local Y axis yields 0.0195.
        /// </summary>
        private static double GetRotatedALength(EllipseEntity entity, Point2d point)
        {
            var distance = Math.Abs((point.RotateAbout(entity.Center, -entity.Rotation) - entity.Center).X);

            return distance < 0.0195 ? 0.0195 : distance;
        }

        /// <summary>
        /// Preview with the projected A length, while B, center and rotation stay as stored.
        /// </summary>
        private static Geometry BuildFigureWithA(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;
            var distance = GetRotatedALength(typedSource.Entity, point);

            return EllipseBuilder.Make(
                typedSource.Entity.Center.ToVector2(),
                (float) distance,
                (float) typedSource.Entity.B,
                (float) typedSource.Entity.Rotation);
        }

        /// <summary>
        /// Returns the stored ellipse with A replaced by the projected length.
        /// </summary>
        private static Entity BuildEntityWithA(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;
            var distance = GetRotatedALength(typedSource.Entity, point);

            return typedSource.Entity.WithGeometry(new Ellipse2d(typedSource.Entity.Center, distance,
                typedSource.Entity.B, typedSource.Entity.Rotation, typedSource.Entity.Direction));
        }

        /// <summary>
        /// The handle starts at center + (A, 0) rotated by the ellipse rotation, the spot
        /// TranslateA places it on. It uses a horizontal resize cursor.
        /// </summary>
        private static GeometryPoint BuildA(GeometryPointBuildProperties properties,
                                            EllipseGeometryPointMutationSource source)
        {
            var center = source.Entity.Center;
            var handle = (new Point2d(center.X + source.Entity.A, center.Y)).RotateAbout(center, source.Entity.Rotation);

            var render = GeometryPointBuilder.BuildHandleGeometryPoint(
                properties.VisualBuilder.Editor,
                handle,
                properties.GeometryPointBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                EllipseGeometryPointProperty.A,
                GeometryPointType.Point,
                handle,
                Cursors.SizeWE,
                renderDescription: render,
                translationMethod: TranslateA,
                buildFigureMethod: BuildFigureWithA,
                buildEntityMethod: BuildEntityWithA,
                mutationSource: source,
                priority: EllipseGeometryPointPriority.A);
        }

        #endregion

        #region B

        /// <summary>
        /// Keeps the B handle on the negative side of the local Y axis. Inner is the center minus
        /// the back-rotated pointer, its absolute Y is clamped to 0.0195, and the handle is placed
        /// below the center. With center (0,0) and rotation 0, a drag to (5, 4) gives inner (-5,
        /// -4), distance 4, and a handle at (0, -4).
        /// </summary>
        private static void TranslateB(GeometryPoint geometryPoint, Vector2 position)
        {
            var visual = (EllipseEntity) geometryPoint.ParentVisual.Entity;
            var inner = visual.Center - position.ToPoint2d().RotateAbout(visual.Center, -visual.Rotation);

            var distance = Math.Abs(inner.Y) < 0.0195 ? 0.0195 : Math.Abs(inner.Y);

            var move = (visual.Center - new Point2d(0, distance)).RotateAbout(visual.Center, visual.Rotation);
            geometryPoint.SetPosition(move.ToVector2());
        }
        
        /// <summary>
        /// Mirror of GetRotatedALength for the B axis: it uses the absolute local Y offset with the
        /// same 0.0195 minimum.
        /// </summary>
        private static double GetRotatedBLength(EllipseEntity entity, Point2d point)
        {
            var distance = Math.Abs((entity.Center - point.RotateAbout(entity.Center, -entity.Rotation)).Y);

            return distance < 0.0195 ? 0.0195 : distance;
        }
        
        private static Geometry BuildFigureWithB(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;
            var distance = GetRotatedBLength(typedSource.Entity, point);

            return EllipseBuilder.Make(
                typedSource.Entity.Center.ToVector2(),
                (float) typedSource.Entity.A,
                (float) distance,
                (float) typedSource.Entity.Rotation);
        }
        
        private static Entity BuildEntityWithB(GeometryPointMutationSource source, Point2d point)
        {
            var typedSource = (EllipseGeometryPointMutationSource) source;
            var distance = GetRotatedBLength(typedSource.Entity, point);

            return typedSource.Entity.WithGeometry(new Ellipse2d(typedSource.Entity.Center, typedSource.Entity.A,
                distance, typedSource.Entity.Rotation, typedSource.Entity.Direction));
        }
        
        /// <summary>
        /// The handle sits at center - (0, B) rotated, matching where TranslateB places it, and
        /// uses a vertical resize cursor.
        /// </summary>
        private static GeometryPoint BuildB(GeometryPointBuildProperties properties,
            EllipseGeometryPointMutationSource source)
        {
            var center = source.Entity.Center;
            var handle = (new Point2d(center.X, center.Y - source.Entity.B)).RotateAbout(center, source.Entity.Rotation);

            var render = GeometryPointBuilder.BuildHandleGeometryPoint(
                properties.VisualBuilder.Editor,
                handle,
                properties.GeometryPointBrush,
                properties.IsVisible);

            return new GeometryPoint(
                properties.VisualBuilder,
                EllipseGeometryPointProperty.B,
                GeometryPointType.Point,
                handle,
                Cursors.SizeNS,
                renderDescription: render,
                translationMethod: TranslateB,
                buildFigureMethod: BuildFigureWithB,
                buildEntityMethod: BuildEntityWithB,
                mutationSource: source,
                priority: EllipseGeometryPointPriority.B);
        }

        #endregion

        /// <summary>
        /// As an iterator, this runs nothing until it is enumerated, so a null entity throws only
        /// at that point. Each enumeration builds a new mutation source and three new points, in
        /// the order center, A, B.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, EllipseEntity entity)
        {
            var source = new EllipseGeometryPointMutationSource(entity);
            
            yield return BuildCenter(properties, source);
            yield return BuildA(properties, source);
            yield return BuildB(properties, source);
        }
    }
}
