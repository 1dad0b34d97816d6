/*
 * Turns domain entities into WPF geometry for display. A static table keyed by an entity's exact
 * runtime type creates the builder for that entity, and the helpers here ask it for a whole
 * geometry or for a single segment that is wrapped in an open figure. Instances keep the entity
 * and tool map and pick a stroke brush from the entity's layer. BuildDynamicEntity draws the
 * primitives of a notch or anchor as one transparent-filled, colored Path. The remaining static
 * helpers copy coordinates between the core Point2d type and WPF Point and Vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Geometry = System.Windows.Media.Geometry;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.GeometryBuilders.Points;
using Quaneren.Presentation.Core.GeometryBuilders.Polygons;
using Quaneren.Presentation.Core.GeometryBuilders.Texts;
using Quaneren.Presentation.Core.VisualModel;
using RectangleBuilder = Quaneren.Presentation.Core.GeometryBuilders.Polygons.RectangleBuilder;

namespace Quaneren.Presentation.Core.GeometryBuilders
{
    internal abstract class GeometryBuilder
    {
        protected readonly Entity Entity;

        protected readonly IToolMapSource ToolMapSource;

        /// <summary>
        ///     Gets the tool brush, which may or maybe not exist in the tool map source.
        /// </summary>
        protected Brush ToolBrush { get; private set; }

        /// <summary>
        ///     Initializes a new (parameterless) instance of the <see cref="GeometryBuilder"/> class.
        /// </summary>
        protected GeometryBuilder()
        {
            // Entity and ToolMapSource stay null on this path, so only the default black brush is
            // set.
            this.ToolBrush = Brushes.Black;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GeometryBuilder"/> class.
        /// </summary>
        protected GeometryBuilder(Entity entity, IToolMapSource toolMapSource)
        {
            // Only the entity is required; a null toolMapSource is allowed and leads to the
            // default color below.
            if (entity == null)
            {
                throw new InvalidOperationException("A required dependency was null.");
            }

            this.Entity = entity;
            this.ToolMapSource = toolMapSource;

            // The layer's brush is used only when the map exists, has the layer as a key and holds
            // a non-null entry for it; otherwise the brush falls back to HSLColor.DefaultColor.
            ToolBrush = ToolMapSource != null && ToolMapSource.ToolMap.ContainsKey(Entity.Layer) && (ToolMapSource.ToolMap[Entity.Layer] != null) ? ToolMapSource.ToolMap[Entity.Layer].Color.Brush : HSLColor.DefaultColor;
        }

        protected static Point ToPoint(Point2d point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Conversion is lazy and runs again each time the result is enumerated.
        /// </summary>
        protected static IEnumerable<Point> ToPoint(IEnumerable<Point2d> points)
        {
            return points.Select(ToPoint);
        }

        protected static Point2d ToPoint(Vector v)
        {
            return new Point2d(v.X, v.Y);
        }

        protected static Point2d ToPoint(Point point)
        {
            return new Point2d(point.X, point.Y);
        }

        protected static Vector ToVector(Point2d point)
        {
            return new Vector(point.X, point.Y);
        }

        protected static Vector ToVector(Point point)
        {
            return new Vector(point.X, point.Y);
        }

        protected static Geometry GetPrimitiveGeometry(Entity primitive, IToolMapSource toolMapSource)
        {
            // Gets a builder for the entity's type and returns the whole geometry that builder
            // makes.
            return GetBuilder(primitive, toolMapSource).MakeGeometry();
        }

        protected static IEnumerable<Geometry> GetPrimitiveGeometries(IEnumerable<Entity> entities,
            IToolMapSource toolMapSource)
        {
            // Lazy, so each builder is created only when the sequence is enumerated.
            return entities.Select(e => GetPrimitiveGeometry(e, toolMapSource));
        }

        protected static PathFigure GetPrimitiveFigure(ContinuousEntity primitive, IToolMapSource toolMapSource)
        {
            IGeometryBuilder builder = GetBuilder(primitive, toolMapSource);
            // The figure starts at the primitive's Start point and holds only the builder's single
            // segment; the false argument leaves it open so no closing edge is drawn back to the
            // start.
            return new PathFigure(ToPoint(primitive.Start), new PathSegment[] { builder.MakeSegment() }, false);
        }

        protected static IEnumerable<PathFigure> GetPrimitiveFigures(IEnumerable<ContinuousEntity> entities,
            IToolMapSource toolMapSource)
        {
            return entities.Select(e => GetPrimitiveFigure(e, toolMapSource));
        }

        /// <summary>
        /// Keys are exact runtime types, so a subclass of a registered entity type finds no entry.
        /// </summary>
        private static readonly Dictionary<Type, Func<Entity, IToolMapSource, IGeometryBuilder>> Builders =
            new Dictionary<Type, Func<Entity, IToolMapSource, IGeometryBuilder>>
                {
                    { typeof (ArcEntity), (e, t) => new ArcBuilder((ArcEntity)e, t) },
                    { typeof (BezierEntity), (e, t) => new BezierBuilder((BezierEntity)e, t) },
                    { typeof (BezierGroupEntity), (e, t) => new BezierGroupBuilder((BezierGroupEntity)e, t) },
                    { typeof (CircleEntity), (e, t) => new CircleBuilder((CircleEntity)e, t) },
                    { typeof (EllipseEntity), (e, t) => new EllipseBuilder((EllipseEntity)e, t) },
                    { typeof (LineEntity), (e, t) => new LineBuilder((LineEntity)e, t) },
                    { typeof (NotchPrimitive), (e, t) => new LineBuilder((LineEntity)e, t) },
                    { typeof (PolyEntity), (e, t) => new PolylineBuilder((PolyEntity)e, t) },
                    { typeof (SplineEntity), (e, t) => new SplineBuilder((SplineEntity)e, t) },
                    { typeof (PointEntity), (e, t) => new PointBuilder((PointEntity)e, t) },
                    { typeof (TextEntity), (e, t) => new TextBuilder((TextEntity)e, t) },
                    { typeof (BarcodeEntity), (e, t) => new BarcodeBuilder((BarcodeEntity)e, t) },
                    { typeof (FontEntity), (e, t) => new FontBuilder((FontEntity)e, t) },
                    { typeof (RectangleEntity), (e, t) => new RectangleBuilder((RectangleEntity)e, t) }
                };

        public static IGeometryBuilder GetBuilder(Entity entity, IToolMapSource toolMapSource)
        {
            Func<Entity, IToolMapSource, IGeometryBuilder> builder;
            // Any type missing from the table yields null rather than an exception.
            if (!Builders.TryGetValue(entity.GetType(), out builder))
            {
                return null;
            }

            return builder(entity, toolMapSource);
        }

        public static Path BuildDynamicEntity(ContinuousEntity entity, DynamicEntity dynamicEntity, IToolMapSource toolMapSource)
        {
            // The stroke layer defaults to the host entity's layer, and a notch or anchor replaces
            // it with its own.
            Layer l = entity.Layer;

            if (dynamicEntity is Notch)
            {
                l = ((Notch)dynamicEntity).Layer;
            }
            else if (dynamicEntity is Anchor)
            {
                l = ((Anchor)dynamicEntity).Layer;
            }

            // A layer absent from the map gets HSLColor.DefaultColor.
            var color = !toolMapSource.ToolMap.ContainsKey(l) ? HSLColor.DefaultColor : toolMapSource.ToolMap[l].Color;
            var primitives = entity.GetDynamicEntityPrimitives(dynamicEntity).ToList();
            // Only line primitives and point or circle primitives are drawn; any other primitive
            // type is dropped.
            var lines = primitives.Where(p => p is LineEntity).ToList();
            var curves = primitives.Where(p => p is PointEntity || p is CircleEntity).ToList();
            PathGeometry pathGeometry = null;

            // Lines win: when at least one line exists, points and circles are not drawn at all,
            // and if neither kind exists no Path is built.
            if (lines.Any())
            {
                // Each line becomes its own open figure, so separate lines are not joined into one
                // outline.
                pathGeometry = new PathGeometry(GetPrimitiveFigures(lines.Cast<ContinuousEntity>(), toolMapSource), FillRule.Nonzero, new MatrixTransform());
            }
            else if (curves.Any())
            {
                // ToList forces every builder to run once before the geometries are merged.
                var geometries = GetPrimitiveGeometries(curves, toolMapSource).ToList();
                var p = new PathGeometry();
                foreach (var pathFigure in geometries)
                {
                    // AddGeometry merges each point or circle geometry into one temporary path so
                    // their figures can be gathered together.
                    p.AddGeometry(pathFigure);
                }
                // The merged figures are rewrapped with a Nonzero fill rule and an identity
                // MatrixTransform, the same settings as the line case.
                pathGeometry = new PathGeometry(p.Figures, FillRule.Nonzero, new MatrixTransform());
            }
            else
            {
                return null;
            }

            // The transparent fill leaves only the stroke visible, and round caps soften the ends
            // of open line figures.
            return new Path
            {
                Data = pathGeometry,
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(color),
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
            };
        }
    }
}
