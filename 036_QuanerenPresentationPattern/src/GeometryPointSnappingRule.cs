using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.Barcode;
using Quaneren.Presentation.Pattern.Elements.Bezier;
using Quaneren.Presentation.Pattern.Elements.BezierGroup;
using Quaneren.Presentation.Pattern.Elements.Circle;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Elements.Font;
using Quaneren.Presentation.Pattern.Elements.Line;
using Quaneren.Presentation.Pattern.Elements.Point;
using Quaneren.Presentation.Pattern.Elements.Poly;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Spline;
using Quaneren.Presentation.Pattern.Elements.Text;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>   Regel für die Bestimmung der relevanten Punkte bei einem <see cref="GeometryPoint"/>. </summary>
    public abstract class GeometryPointSnappingRule
    {
        /// <summary>   Berechnet jene Punkte auf der Zeichenfläche, auf die man mit der Maus <c>nicht</c> zeigen kann.
        ///             Sie stellen die Objekte dar, an denen sich der interaktive Punkt immer in irgendeiner 
        ///             Weise orientiert. </summary>
        /// <param name="geometryPoint">    Der Punkt für den die Objekt-Punkte bestimmt werden sollen. </param>
        /// <returns>   Eine Auflistung mit den Punkten wo der <see cref="geometryPoint"/> anliegt. </returns>
        public abstract IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint);

        /// <summary>   Initialisiert eine neue Instanz der <see cref="GeometryPointSnappingRule"/> Klasse. </summary>
        /// <param name="visual">   Das Visual auf welches die Regel für Punktberechnungen angewendet wird. </param>
        protected GeometryPointSnappingRule([NotNull] EntityVisual visual)
        {
            // A rule cannot exist without its visual, so null is rejected here.
            Visual = visual ?? throw new ArgumentNullException(nameof(visual));
        }

        /// <summary>   Ruft das Visual auf welches die Regeln zur Punktberechnung angewendet wird ab. </summary>
        [NotNull]
        public EntityVisual Visual { get; }
    }

    /// <summary>   Regelset für die Bestimmung der relevanten Punkte bei einem <see cref="GeometryPoint"/>. </summary>
    public static class GeometryPointSnappingRules
    {
        [NotNull]
        private static GeometryPointSnappingRule GetSnappingRule([NotNull] EntityVisual visual)
        {
            // Only the listed entity kinds have a rule. Any other kind throws, so a new entity
            // type needs a case here.
            switch (visual.Entity)
            {
                case Quaneren.Core.Entities.ArcEntity arc:
                    return new ArcGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.BarcodeEntity barcode:
                    return new BarcodeGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.BezierEntity bezier:
                    return new BezierGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.BezierGroupEntity bezierGroup:
                    return new BezierGroupGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.CircleEntity circle:
                    return new CircleGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.EllipseEntity ellipse:
                    return new EllipseGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.FontEntity font:
                    return new FontGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.LineEntity line:
                    return new LineGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.PointEntity point:
                    return new PointGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.PolyEntity poly:
                    return new PolyGeometryPointSnappingRule(visual);
                // This case matters only if RectangleEntity is not derived from PolyEntity or
                // another type matched earlier, because the first matching case always wins.
                case Quaneren.Core.Entities.RectangleEntity rectangle:
                    return new RectangleGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.SplineEntity spline:
                    return new SplineGeometryPointSnappingRule(visual);
                case Quaneren.Core.Entities.TextEntity text:
                    return new TextGeometryPointSnappingRule(visual);
                default:
                    throw new ArgumentOutOfRangeException(nameof(visual));
            }
        }

        /// <summary>   Berechnet jene Punkte auf der Zeichenfläche, auf die man mit der Maus <c>nicht</c> zeigen kann.
        ///             Sie stellen die Objekte dar, an denen sich der interaktive Punkt immer in irgendeiner 
        ///             Weise orientiert. </summary>
        /// <param name="geometryPoint">    Der Punkt für den die Objekt-Punkte bestimmt werden sollen. </param>
        /// <returns>   Eine Auflistung mit den Punkten wo der <see cref="geometryPoint"/> anliegt. </returns>
        public static IEnumerable<IInteractivePoint> GetImpracticalInteractivePoints(GeometryPoint geometryPoint)
        {
            // The cast throws if the parent visual is not an EntityVisual. A new rule object is
            // created on every call.
            return GetSnappingRule((EntityVisual)geometryPoint.ParentVisual).GetImpracticalInteractivePoints(geometryPoint);
        }
    }
}
