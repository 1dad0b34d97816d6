/*
 * Turns traced outlines into on-screen edge shapes and groups outlines and editor entities into
 * patterns. BuildEdges thins and scales the polygons on a background worker behind a modal
 * OperationWindow, then pairs each original with its processed copy by index and yields Edge
 * objects whose color and thickness stay bound to the settings. BuildPatterns nests polygons by
 * containment, tags them with layers from the Layer table, adds the editor entities that fall
 * inside, and recenters each pattern. Both are iterators, so their work runs only as the caller
 * enumerates.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Diagnostics;

using Quaneren.CadShot.Core;
using Quaneren.CadShot.Properties;
using Quaneren.CadShot.UI;
using Quaneren.Core;
using Quaneren.Mathematics;

using Rectangle = System.Windows.Shapes.Rectangle;


namespace Quaneren.CadShot
{
    internal static class Builders
    {

        #region Build Edges

        /// <summary>
        /// Because of yield return, the null check, the dialog and all processing start only when
        /// the result is first enumerated; enumerating it twice shows the dialog twice.
        /// </summary>
        internal static IEnumerable<Edge> BuildEdges(CadShotView owner, Poly2d[] originals, Settings settings)
        {
            if (originals == null)
                throw new ArgumentException("Cannot build edges for a null array of polygons.");

            OperationWindow window = new OperationWindow();
            window.Owner = Window.GetWindow(owner);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The delegate runs on the worker; a null from either ThinAsync or ScaleAsync leaves
            // Result null, so the check after the dialog yields nothing.
            window.ShowDialog(
                delegate(object sender, DoWorkEventArgs args)
                    {
                        BackgroundWorker worker = sender as BackgroundWorker;

                        Poly2d[] thinned = Operations.ThinAsync(originals, settings.EdgeThinningTolerance, worker);

                        if (thinned == null)
                        {
                            args.Result = null;
                            return;
                        }

                        thinned = Operations.ScaleAsync(thinned, 96, 96, worker);

                        if (thinned == null)
                        {
                            args.Result = null;
                            return;
                        }

                        args.Result = thinned;
                    }, "Rendering edges...", false);

            var thinnedEdges = window.Result as Poly2d[];

            // thinnedEdges is read with the same index as originals, so the processed array must
            // keep one entry per original, in the same order.
            if (!window.WasCanceled && thinnedEdges != null)
            {
                int count = originals.Count();

                for (int i = 0; i < count; i++)
                {
                    // Polygons with fewer than three points, before or after thinning, are
                    // skipped, so fewer edges than originals may be yielded.
                    if ((originals[i].Count >= 3) && (thinnedEdges[i].Count >= 3))
                    {
                        // create color and thickness binding from settings
                        // so that they update when user changes settings.
                        Binding colorBinding = new Binding();
                        colorBinding.Source = settings;
                        colorBinding.Path = new PropertyPath("EdgeColor");
                        colorBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        colorBinding.Mode = BindingMode.OneWay;
                        colorBinding.Converter = new ColorBrushConverter();

                        Binding thicknessBinding = new Binding();
                        thicknessBinding.Source = settings;
                        thicknessBinding.Path = new PropertyPath("EdgeThickness");
                        thicknessBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        thicknessBinding.Mode = BindingMode.OneWay;

                        yield return new Edge(originals[i], thinnedEdges[i], colorBinding, thicknessBinding);
                    }
                }
            }
        }

        internal static Edge BuildEdge(IEnumerable<Point2d> poly, double tolerance)
        {
            var sw = new Stopwatch();
            sw.Start();
            // drop all colinear points to reduce geometry complexity 
            var scaled = from point in Utilities.FilterCrossings(poly, tolerance)
                         select new System.Windows.Point(point.X, point.Y);
            sw.Stop();
            
            // Count runs the deferred filter; with fewer than three points no closed shape exists,
            // so null is returned instead of an Edge.
            if (scaled.Count() < 3)
                return null;

            scaled = from point in scaled
                     select new System.Windows.Point(point.X * 96, point.Y * 96);

            var figure = new PathFigure();
            // The first point becomes StartPoint and the rest feed the polyline; IsClosed adds the
            // side back to the start, so (0,0), (96,0), (0,96) draws three sides.
            var seg = new PolyLineSegment(scaled.Skip(1), true);
            figure.StartPoint = scaled.First();
            figure.IsClosed = true;
            figure.Segments.Add(seg);

            // The Path ignores hit tests, so mouse input passes through it; the Edge also keeps
            // the unscaled input points.
            return new Edge(
                new Path()
                {
                    Data = new PathGeometry(new PathFigure[] { figure }),
                    Stroke = Brushes.Red,
                    StrokeLineJoin = PenLineJoin.Round,
                    StrokeThickness = 4,
                    IsHitTestVisible = false
                },
                poly);
        }

        #endregion

        #region Building Patterns

        /// <summary>
        /// Maps layer names to the numbers stored in Entity.Layer; BuildPatterns reads Plot,
        /// Outline and Interior from it.
        /// </summary>
        private static readonly Dictionary<string, int> layer = new Dictionary<string, int>() {
            { "Outline", 0 },
            { "Interior", 1 },
            { "Plot", 2 },
            { "Cut", 3},
            { "Reference", 4},
            { "Count", 5} // Entities to be counted
        };
        internal static Dictionary<string, int> Layer { get { return layer; } }

        internal static IEnumerable<Pattern> BuildPatterns(IEnumerable<IEnumerable<Point2d>> foundEdges, IEnumerable<Entity> editorEntities)
        {
            var edges = from p in foundEdges
                        select new Poly2d(p.Reverse()); // We need to reverse for our containment test due to the Y-down axis.

            // Each pair's Key is used as an outline and its Value as the polygons nested in it,
            // with InPolygon as the containment test.
            var plots = Utilities.SortContainment(
                (a, b) => Utilities.InPolygon(a, b),
                edges.ToArray());

            // SetLayer moves every editor entity to the Plot layer in place, before any is
            // assigned to a pattern.
            var remainingEntities = new List<Entity>(SetLayer(editorEntities, Layer["Plot"])); // Use a copy of the entities,
            // since we will be removing the entites in a foreach loop.

            foreach (var pair in plots)
            {
                var pattern = new Pattern();
                pattern.Entities.Add(BuildPatternPoly(pair.Key, Layer["Outline"]));
                pattern.Entities.AddRange(pair.Value.Select(p => BuildPatternPoly(p, Layer["Interior"])).Cast<Entity>());

                // Entities inside this outline are taken out of remainingEntities, so what is left
                // after the loop is what no outline claimed; that remainder becomes one extra
                // pattern without an outline.
                var interiorEntities = Utilities.FilterRemove(remainingEntities, e => Utilities.InPolygon(pair.Key, e));
                
                pattern.Entities.AddRange(interiorEntities);
                pattern.MakePerimBox(); // we must set the pattern dimensions before updating the position.
                yield return CenterPattern(pattern); // Set centroid of patterns at [0.00, 0.00]
            }

            if (remainingEntities.Count > 0)
            {
                var pattern = new Pattern();
                pattern.Entities.AddRange(remainingEntities);
                pattern.MakePerimBox();
                yield return CenterPattern(pattern);
            }
        }

        internal static IEnumerable<Entity> SetLayer(IEnumerable<Entity> entities, int layer)
        {
            foreach (Entity e in entities)
                e.Layer = layer;

            return entities;
        }

        /// <summary>
        /// Shifts the entities so the center of their bounding box is at the origin and adds that
        /// center to Position; e.g. a box from (2,4) to (6,8) has center (4,6), so entities move by
        /// (-4,-6) and Position grows by (4,6). It changes the result of Clone, not pat.
        /// </summary>
        private static Pattern CenterPattern(Pattern pat)
        {
            Pattern p = pat.Clone();
            var point = p.EntitiesMinMax.Center;
            var transform = new Transform2d();
            transform.Translate(-point);
                                    
            foreach (Entity e in p.Entities)
            {
                e.Transform(transform);
            }

            p.Position += point;
            return p;
        }

        internal static PolyEntity BuildPatternPoly(IEnumerable<Point2d> points, int layer)
        {
            var poly = new PolyEntity(points);
            poly.PlotType = PlotType.Stitches;
            poly.Layer = layer;
            return poly;
        }

        #endregion // Building Patterns

        #region Helpers
        
        /// <summary>
        /// Returns the largest even number in [min, max] that divides length with no remainder;
        /// e.g. length 24, range 3 to 10 gives divisors 3, 4, 6, 8, so 8. If none qualifies or max
        /// is below min, Max runs on an empty sequence and throws InvalidOperationException.
        /// </summary>
        internal static int GetDotCount(double length, int min, int max)
        {
            return (from i in Enumerable.Range(min, Math.Max(0, max - min + 1))
                    where length % i == 0
                    where i % 2 == 0
                    select i).Max();
        }

        #endregion // Helpers

    }
}
