/*
 * Builds the two draggable handles for a line, one at start A and one at end B. Build wraps the
 * entity in a single LineGeometryPointMutationSource that both handles share, then lazily yields A
 * and then B. Each handle is a GeometryPoint with three callbacks. Translate moves the marker.
 * BuildFigureWith draws a preview line from the dragged point to the fixed end. BuildEntityWith
 * produces the new entity, pushing the dragged end out to the minimum length when it comes too
 * close to the other end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SD   = SharpDX;
using SDD  = SharpDX.Direct2D1;

namespace Quaneren.Presentation.Pattern.Elements.Line
{
    #region positioning
    public static class LineGeometryPointBuilder
    {
        #region A
        /// <summary>
        /// Both handles share this callback; it only moves the marker to the given position.
        /// </summary>
        private static void Translate(GeometryPoint geometryPoint, SD.Vector2 position)
        {
            geometryPoint.SetPosition(position);
        }

        /// <summary>
        /// The preview runs from the dragged point to the unchanged B and is not clamped to the
        /// minimum length, unlike BuildEntityWithA.
        /// </summary>
        private static SDD.Geometry BuildFigureWithA(GeometryPointMutationSource source, Point2d point)
        {
            // The callback receives the base source type, so it must be a
            // LineGeometryPointMutationSource for this cast to succeed.
            var liSource  =  (LineGeometryPointMutationSource) source;
            return LineBuilder.Make(point.ToVector2(), liSource.Entity.B.ToVector2(), 0f);
        }

        private static Quaneren.Core.Entities.Entity BuildEntityWithA(GeometryPointMutationSource source, Point2d point)
        {
            var liSource = (LineGeometryPointMutationSource) source;
            // can't set length less than the minimum length
            if (LineGeometry.IsLengthBelowMinimum(liSource.Entity.B, point))
            {
                // fix length
                var v = (point - liSource.Entity.B).Unit();
                // With the pointer exactly on B this direction is zero, so the positive x-axis is
                // used instead.
                if (v.IsZero)
                {
                    v = new Point2d(1.0d, .0d);    // default
                }
                // A is placed 0.0195 from B along that direction: B=(0,0) and pointer (0.01,0)
                // give A=(0.0195,0).
                var p2 = liSource.Entity.B + (v * 0.0195);
                return liSource.Entity.With(null, null, new Line2d(p2, liSource.Entity.B));
            }
            return liSource.Entity.With(null, null, new Line2d(point, liSource.Entity.B));
        }

        private static GeometryPoint BuildA(GeometryPointBuildProperties properties, LineGeometryPointMutationSource source)
        {
            // The start handle uses BuildStartGeometryPoint; the end handle's builder also takes
            // the background brush.
            var render     =  GeometryPointBuilder.BuildStartGeometryPoint(properties.VisualBuilder.Editor, source.Entity.A, properties.GeometryPointBrush, properties.IsVisible);
            var geoPoint   =  new GeometryPoint(properties.VisualBuilder,
                                                LineGeometryPointProperty.A, 
                                                GeometryPointType.Start, 
                                                source.Entity.A, 
                                                Cursors.Cross, 
                                                render,
                                                translationMethod:   Translate,
                                                buildFigureMethod: BuildFigureWithA,
                                                buildEntityMethod: BuildEntityWithA,
                                                mutationSource:            source,
                                                priority:          LineGeometryPointPriority.A);
            return geoPoint;
        }
        #endregion A
        #region B
        private static SDD.Geometry BuildFigureWithB(GeometryPointMutationSource source, Point2d point)
        {
            var liSource  =  (LineGeometryPointMutationSource)source;
            return LineBuilder.Make(liSource.Entity.A.ToVector2(), point.ToVector2(), 0f);
        }

        /// <summary>
        /// Mirror of BuildEntityWithA: here A stays fixed and B is pushed out along the direction
        /// from A to the pointer.
        /// </summary>
        private static Quaneren.Core.Entities.Entity BuildEntityWithB(GeometryPointMutationSource source, Point2d point)
        {
            var liSource = (LineGeometryPointMutationSource)source;
            // can't set length less than the minimum length
            if (LineGeometry.IsLengthBelowMinimum(liSource.Entity.A, point))
            {
                // fix length
                var v = (point - liSource.Entity.A).Unit();
                if (v.IsZero)
                {
                    v = new Point2d(1.0d, .0d); // default
                }
                // With A=(2,2) and the pointer on A, the default direction puts B at (2.0195,2).
                var p2 = liSource.Entity.A + (v * 0.0195);
                return liSource.Entity.With(null, null, new Line2d(liSource.Entity.A, p2));
            }
            return liSource.Entity.With(null, null, new Line2d(liSource.Entity.A, point));
        }

        private static GeometryPoint BuildB(GeometryPointBuildProperties properties, LineGeometryPointMutationSource source)
        {
            var render    =  GeometryPointBuilder.BuildEndGeometryPoint(properties.VisualBuilder.Editor, source.Entity.B, properties.GeometryPointBrush, properties.BackgroundBrush, properties.IsVisible);
            var geoPoint  =  new GeometryPoint(properties.VisualBuilder,
                                               LineGeometryPointProperty.B,
                                               GeometryPointType.End,
                                               source.Entity.B, 
                                               Cursors.Cross, 
                                               render,
                                               translationMethod:   Translate,
                                               buildFigureMethod: BuildFigureWithB,
                                               buildEntityMethod: BuildEntityWithB,
                                               mutationSource:            source,
                                               priority:          LineGeometryPointPriority.B);
            return geoPoint;
        }
        #endregion B

        /// <summary>
        /// This is a lazy iterator. Nothing is built until it is enumerated, and each enumeration
        /// creates a new source and new handles.
        /// </summary>
        public static IEnumerable<GeometryPoint> Build(GeometryPointBuildProperties properties, LineEntity entity)
        {
            // Both handles share one source, so their callbacks read the entity as it was when
            // Build ran; Entity is get-only.
            var source = new LineGeometryPointMutationSource(entity);
            yield return BuildA(properties, source);
            yield return BuildB(properties, source);
        }
    }
    #endregion positioning
    #region source
    /// <summary>
    /// Carries the line being dragged to the handle callbacks, which cast the base source back to
    /// this type.
    /// </summary>
    public class LineGeometryPointMutationSource : GeometryPointMutationSource
    {
        public LineGeometryPointMutationSource(LineEntity entity)
        {
            // A null entity is rejected here, so callbacks can use Entity without checking.
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }

        public LineEntity Entity { get; }
    }
    #endregion source
}
