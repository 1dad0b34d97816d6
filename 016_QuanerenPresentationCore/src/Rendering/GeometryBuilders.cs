/*
 * Turns drawing entities into Direct2D geometries, either one entity at a time or as a single
 * closed path built from a list of continuous entities. Get picks a builder by entity type through
 * GetGeometry and wraps the result in a TransformedGeometry. GetPath opens a path sink, starts one
 * filled figure and lets AddToSink append each entity's segments. Both return null when there is
 * nothing to draw, and both create their geometries from the shared
 * ResourceManager.Direct2DFactory.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering
{
    public static class GeometryBuilders
    {
        /// <summary>
        /// Cases are tried top to bottom, so a NotchPrimitive is caught before any other case and
        /// drawn by the line builder after a cast to LineEntity; any type not listed falls through
        /// and returns null.
        /// </summary>
        private static Geometry GetGeometry(Entity entity, ToolMap toolMap)
        {
            switch (entity)
            {
                case NotchPrimitive notchPrimitive:        return LineBuilder.Make((LineEntity)notchPrimitive);
                case PointEntity pointEntity:              return PointBuilder.Make(pointEntity, toolMap);
                case LineEntity lineEntity:                return LineBuilder.Make(lineEntity);
                case PolyEntity polyEntity:                return PolylineBuilder.Make(polyEntity);
                case RectangleEntity rectangleEntity:      return RectangleBuilder.Make(rectangleEntity);
                case ArcEntity arcEntity:                  return ArcBuilder.Make(arcEntity);
                case CircleEntity circleEntity:            return CircleBuilder.Make(circleEntity);
                case EllipseEntity ellipseEntity:          return EllipseBuilder.Make(ellipseEntity);
                case BezierEntity bezierEntity:            return BezierBuilder.Make(bezierEntity);
                case BezierGroupEntity bezierGroupEntity:  return BezierGroupBuilder.Make(bezierGroupEntity);
                case SplineEntity splineEntity:            return SplineBuilder.Make(splineEntity);
                case TextEntity textEntity:                return TextBuilder.Make(textEntity);
                case FontEntity fontEntity:                return FontBuilder.Make(fontEntity);
            }

            return null;
        }

        /// <summary>
        /// Returns null when GetGeometry has no builder for the entity type, so callers must check
        /// the result before drawing it.
        /// </summary>
        public static Geometry Get(Entity entity, ToolMap toolMap, Matrix3x2 transform)
        {
            var geometry = GetGeometry(entity, toolMap);

            if (geometry == null)
                return null;

            return new TransformedGeometry(ResourceManager.Direct2DFactory, geometry, transform);
        }

        /// <summary>
        /// Only line, poly, arc, Bezier, Bezier group and spline entities add segments; notches and
        /// every other entity type leave the sink unchanged.
        /// </summary>
        private static void AddToSink(GeometrySink sink, Entity entity)
        {
            switch (entity)
            {
                case NotchPrimitive _:                     break;
                case LineEntity lineEntity:                LineBuilder.Add(sink, lineEntity); break;
                case PolyEntity polyEntity:                PolylineBuilder.Add(sink, polyEntity); break;
                case ArcEntity arcEntity:                  ArcBuilder.Add(sink, arcEntity); break;
                case BezierEntity bezierEntity:            BezierBuilder.Add(sink, bezierEntity); break;
                case BezierGroupEntity bezierGroupEntity:  BezierGroupBuilder.Add(sink, bezierGroupEntity); break;
                case SplineEntity splineEntity:            SplineBuilder.Add(sink, splineEntity); break;
            }
        }

        public static Geometry GetPath(IList<ContinuousEntity> entities, Matrix3x2 transform)
        {
            // A notch cannot start the figure, so the first non-notch entity supplies the start
            // point; an empty list, or one holding only notches, returns null.
            var firstNonNotch = entities.FirstOrDefault(e => !(e is NotchPrimitive));

            if (firstNonNotch == null)
                return null;

            var geometry = new PathGeometry(ResourceManager.Direct2DFactory);

            using (var sink = geometry.Open())
            {
                // Winding fill and a Filled figure let the closed outline be filled; for example,
                // with [notch, line A to B, arc B to C] the figure starts at A, the notch adds
                // nothing, and EndFigure(Closed) adds the closing edge from C back to A.
                sink.SetFillMode(FillMode.Winding);
                sink.BeginFigure(firstNonNotch.Start.ToVector2(), FigureBegin.Filled);

                foreach (ContinuousEntity entity in entities)
                    AddToSink(sink, entity);

                sink.EndFigure(FigureEnd.Closed);
                sink.Close();
            }

            return new TransformedGeometry(ResourceManager.Direct2DFactory, geometry, transform);
        }
    }
}
