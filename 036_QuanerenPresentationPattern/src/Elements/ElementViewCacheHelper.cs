/*
 * Registers view types with ViewCacheFactory and lets callers release that cache again. Initialize
 * builds the list of view types (the element explorer view plus the single-element and
 * consolidated properties views of each listed element kind) and hands it to the factory in one
 * call. Cleanup only forwards to the factory's cleanup.
 */
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Elements
{
    public static class ElementViewCacheHelper
    {
        /// <summary>Loads the view cache.</summary>
        public static void Initialize()
        {
            // Twelve element kinds appear here, each with both a single-element and a consolidated
            // properties view, plus the explorer and two shared consolidated views, 27 types in
            // all; a new element kind needs both of its views added to be cached.
            var types = new List<Type>
            {
                typeof(ElementExplorerView),
                // element view properties menu
                typeof(Arc.ArcPropertiesView),
                typeof(Barcode.BarcodePropertiesView),
                typeof(Bezier.BezierPropertiesView),
                typeof(BezierGroup.BezierGroupPropertiesView),
                typeof(Circle.CirclePropertiesView),
                typeof(Ellipse.EllipsePropertiesView),
                typeof(Line.LinePropertiesView),
                typeof(Point.PointPropertiesView),
                typeof(Poly.PolyPropertiesView),
                typeof(Rectangle.RectanglePropertiesView),
                typeof(Spline.SplinePropertiesView),
                typeof(Text.TextPropertiesView),
                //consolidated properties
                typeof(ConsolidatedElementPropertiesView),
                typeof(ConsolidatedDiscretePropertiesView),
                //consolidated view properties menu
                typeof(Arc.ConsolidatedArcPropertiesView),
                typeof(Barcode.ConsolidatedBarcodePropertiesView),
                typeof(Bezier.ConsolidatedBezierPropertiesView),
                typeof(BezierGroup.ConsolidatedBezierGroupPropertiesView),
                typeof(Circle.ConsolidatedCirclePropertiesView),
                typeof(Ellipse.ConsolidatedEllipsePropertiesView),
                typeof(Line.ConsolidatedLinePropertiesView),
                typeof(Point.ConsolidatedPointPropertiesView),
                typeof(Poly.ConsolidatedPolyPropertiesView),
                typeof(Rectangle.ConsolidatedRectanglePropertiesView),
                typeof(Spline.ConsolidatedSplinePropertiesView),
                typeof(Text.ConsolidatedTextPropertiesView),
            };

            // The factory takes an array, so the list is converted once; all 27 types are passed
            // together in the order listed.
            ViewCacheFactory.InitializeCache(types.ToArray());
        }

        /// <summary>Cleanup the view cache.</summary>
        public static void Cleanup()
        {
            // Delegates entirely to the factory and is the counterpart of Initialize.
            ViewCacheFactory.Cleanup();
        }
    }
}
