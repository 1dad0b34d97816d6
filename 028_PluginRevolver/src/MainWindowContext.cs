/*
 * The view model for the revolver plug-in window. On construction it picks the single reference
 * line and the one path of other continuous entities from the pattern. It orders the path top to
 * bottom, turns it so the reference line points along +Y, and gives it to the editor as a 3D poly
 * in the XZ plane. GetGorePattern reads the editor's GorePoly back and undoes that turn using the
 * stored center line. For the configured gore count it works out each point's distance along the
 * gore and its half-width, mirrors that edge and closes the ends into one gore outline. That
 * outline is wrapped in a pattern with a quota of GoreCount. Done and Cancel set Accept and close
 * the main window.
 */
using Quaneren.Common.UI.About;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.PatternEditing;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Revolver.Composition;
using Plugin.Revolver.Editor;
using Plugin.Revolver.Extensions;
using Plugin.Revolver.Properties;
using Plugin.Revolver.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Unity;
using Resources = Plugin.Revolver.Properties.Resources;

namespace Plugin.Revolver
{
    public class MainWindowContext : FocusableObject
    {
        private readonly Pattern _pattern;
        private readonly RevolverDataContainer _data;
        /// <summary>
        /// Set through the out parameter of GetGoreElements while the constructor runs, already
        /// moved into the editor's frame; GetGorePattern uses its A and angle to put the axis back
        /// on +X.
        /// </summary>
        private readonly Line2d _centerLine;
        private RelayCommand _doneCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _resetLayoutCommand;

        public MainWindowContext(Pattern pattern, RevolverDataContainer data)
        {
            _pattern = pattern;
            _data = data;
            
            Title = About.GetAttribute<AssemblyTitleAttribute>(typeof(MainWindowContext).Assembly).Title;
            // GetGoreElements runs inside this initializer, so any RevolverException about an
            // unusable profile leaves the constructor, and no context is created.
            Editor = new RevolverEditor(data.Settings) { GorePoly = GetGoreElements(out _centerLine), ZoomFactor = _data.ZoomFactor };
            // Binds the editor's zoom properties to the settings source's properties of the same
            // name, so later changes there reach the editor.
            System.Windows.Data.BindingOperations.SetBinding(Editor, RevolverEditor.ZoomFactorProperty, new System.Windows.Data.Binding(nameof(RevolverEditor.ZoomFactor)) { Source = data.Settings.SettingsSource });
            System.Windows.Data.BindingOperations.SetBinding(Editor, RevolverEditor.InvertZoomDirectionProperty, new System.Windows.Data.Binding(nameof(RevolverEditor.InvertZoomDirection)) { Source = data.Settings.SettingsSource });
            RevolverSettingsContext = new RevolverSettingsContext(data.Settings);
        }

        public string Title { get; }

        public RevolverSettings Settings => _data.Settings;

        public RevolverSettingsContext RevolverSettingsContext { get; }

        public RevolverEditor Editor { get; }

        /// <summary>
        /// The plug-in's help, registered once in its container; the ribbon's Help tab shows it.
        /// </summary>
        public Help.Help Help => ApplicationContainer.Default.Resolve<Help.Help>();

        /// <summary>
        /// Stays false unless Done runs; it is set before the window closes, so code that reads it
        /// after the close sees the choice.
        /// </summary>
        public bool Accept { get; private set; }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public RelayCommand DoneCommand => _doneCommand ?? (_doneCommand = new RelayCommand(Done));

        private void Done()
        {
            Close(true);
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

        private void Cancel()
        {
            Close(false);
        }

        private void Close(bool accept)
        {
            Accept = accept;
            // ReSharper disable once PossibleNullReferenceException
            ApplicationContainer.MainWindow.Close();
        }

        private static void ResetLayout()
        {
            ApplicationContainer.Default.Resolve<DockingManager>().ResetLayout();
        }

        public RelayCommand ResetLayoutCommand => _resetLayoutCommand ?? (_resetLayoutCommand = new RelayCommand(ResetLayout));

        /// <summary>
        /// Needs exactly one LineEntity on a Reference-process layer, and all other continuous
        /// entities joined within 0.011 into one counterclockwise path; each failure throws a
        /// RevolverException with its own message.
        /// </summary>
        private Poly3d GetGoreElements(out Line2d centerLine)
        {
            var reference = _pattern.Entities.OfType<LineEntity>().Where(l => _data.ToolMap[l.Layer].ProcessType == ProcessType.Reference).ToList();
            if (reference.Count != 1)
                throw new RevolverException(Resources.NoCenterReferenceLine);

            var guide = reference.First();
            // Orients the center line so A is the lower end: A=(0,10), B=(0,0) gives
            // Line2d((0,0),(0,10)).
            centerLine = guide.B.Y < guide.A.Y ? new Line2d(guide.B, guide.A) : new Line2d(guide.A, guide.B);
            var entityCollection = new EntityCollection(_pattern.Entities.OfType<ContinuousEntity>());
            entityCollection.Remove(guide);
            if (!entityCollection.Any())
                throw new RevolverException(Resources.NoElementToRevolve);

            var graph = entityCollection.GetGroupedEntities(new PerimeterOptions(true), DirectionConstraint.CounterClockwise, CycleGroups.Perimeter, 0.011);
            if (graph.PathsResult.Count != 1)
                throw new RevolverException(Resources.ElementsMustBeSinglePath);

            var entities = graph.PathsResult[0];
            // Makes the path start at the top: if the first entity spans Y 0..5 and the last spans
            // 8..12, then 0 < 12 - 0.011 and the list is reversed.
            if (entities.Count > 1 && new RectangleBuilder(entities.First()).GetBounds().Min.Y < new RectangleBuilder(entities.Last()).GetBounds().Max.Y - 0.011)
                entities = entities.Reverse().ToList().AsReadOnly();

            var firstEntity = entities.First();
            var pointList = new List<Point2d>();
            // Seeds the list with the higher end of the first entity; each entity is then turned
            // to run downward, and Skip(1) drops its first tessellated point, which repeats the
            // previous end.
            pointList.Add(firstEntity.Start.Y < firstEntity.End.Y ? firstEntity.End : firstEntity.Start);
            foreach (var e in entities)
            {
                if (e.Start.Y < e.End.Y)
                    e.Reverse();
                pointList.AddRange((e.GetPoly(new PositiveDouble(0.01))).Points.Skip(1));
            }

            var last = pointList.First();
            // Y must fall strictly at every step, so flat runs as well as upward turns are
            // rejected.
            foreach (var next in pointList.Skip(1))
            {
                if (next.Y >= last.Y)
                    throw new RevolverException(Resources.PathMustNotDoubleBack);

                last = next;
            }

            var translationDist = (pointList.Last().Center(pointList.First()));
            var translation = centerLine.Perpendicular(translationDist);
            var transformer = new Transform2d();
            transformer.Translate(new Point2d(-translation.X, -translation.Y));
            // Rotating by π/2 minus the line's angle makes the center line point along +Y; a line
            // at angle 0 is turned by π/2.
            var rotateRadians = Math.PI / 2 - centerLine.V.Angle;
            transformer.Rotate(rotateRadians);

            var poly = new Poly2d(transformer.Transform(pointList), false);
            centerLine = transformer.Transform(centerLine);
            // The side of the axis is taken from the first point more than 0.01 away; points
            // within 0.01 of the axis count as on either side.
            var firstPointOffCenter = poly.Points.First(p => Math.Abs(p.X) > 0.01);
            var xSign = Math.Sign(firstPointOffCenter.X);
            if (poly.Points.Any(p => Math.Abs(p.X) > 0.01 && Math.Sign(p.X) != xSign))
                throw new RevolverException(Resources.CrossesReferenceLine);

            // The 2D (x, y) becomes (x, 0, y), so the editor sees the profile in the XZ plane.
            return new Poly3d(poly.Select(point => new Point3d(point.X, 0, point.Y)));
        }

        public Pattern GetGorePattern()
        {
            var guidePoly = new Poly3d(Editor.GorePoly);
            // Takes the layer of the first continuous entity not on a reference layer, else the
            // layer of the first continuous entity.
            var layer = _pattern.Entities.ContinuousEntities.FirstOrDefault(l => _data.ToolMap[l.Layer].ProcessType != ProcessType.Reference)?.Layer ?? _pattern.Entities.ContinuousEntities.First().Layer;
            
            // Pads to at least five points by inserting midpoints after the first point: three
            // points become four, then five, all new points lying between the first two.
            while (guidePoly.Count < 5)
                guidePoly.Insert(1, guidePoly[0].Center(guidePoly[1]));

            var transformer = new Transform2d();
            transformer.Translate(-_centerLine.A);
            transformer.Rotate(-_centerLine.V.Angle);
            // After this transform the axis runs along +X from the origin, so each point's Y is
            // its signed distance from the axis.
            var spline = new Poly2d(transformer.Transform(guidePoly.Select(p => new Point2d(p.X, p.Z))), false);
            // Mirrors the profile if needed so that its first point never lies above the axis.
            if (spline.First().Y > 0)
            {
                var mirrorer = new Transform2d();
                mirrorer.Scale(1, -1);
                spline = new Poly2d(mirrorer.Transform(spline.Points), false);
            }

            var guideSpline = new Spline2d(spline, false);
            // The angular width of one gore, for example π/4 for eight gores.
            var angle = 2 * Math.PI / _data.Settings.GoreCount;
            var goreRadiusCircles = new Poly2d();
            var theta = Math.PI + guideSpline.TangentAtStart().Angle;
            var previousRadius = spline[0].Y;
            var previousArc = FindArcDistance(previousRadius, theta, angle);
            var radialDistance = 0.0;
            goreRadiusCircles.Add(new Point2d(radialDistance, previousArc / 2));
            for (var index = 1; index < spline.Count; index++)
            {
                var radius = spline[index].Y;
                var theta2 = Math.PI + guideSpline.TangentAtCurveIndex(index).Angle;
                var currentArc = FindArcDistance(radius, theta2, angle);
                var deltaRadius = radius - previousRadius;
                var deltaX = spline[index].X - spline[index - 1].X;
                var hypoteneuse = Math.Sqrt(deltaX * deltaX + deltaRadius * deltaRadius);
                // The half-width changes by half the arc difference over a profile segment of
                // length hypoteneuse: with hypoteneuse 5 and arcs 10 then 16, cos is 0.6, sin is
                // 0.8, the gore advances 4 and the half-width goes from 5 to 8, keeping the edge
                // segment 5 long.
                var cosTheta = (currentArc - previousArc) / (2 * hypoteneuse);
                var sinTheta = Math.Sqrt(1 - cosTheta * cosTheta);
                // NaN arises when the width change exceeds the segment length (|cos| > 1) or the
                // segment has zero length.
                if (double.IsNaN(sinTheta))
                    throw new RevolverException(string.Format(Resources.ProfileTooComplex, _data.Settings.GoreCount));

                var tempRadial = radialDistance + hypoteneuse * sinTheta;
                var tempRadius = 0.5 * currentArc;
                goreRadiusCircles.Add(new Point2d(tempRadial, tempRadius));
                previousRadius = radius;
                previousArc = currentArc;
                radialDistance = tempRadial;
            }

            var goreCurvedEdge = new PolyEntity(layer, null, goreRadiusCircles);
            
            // The end tangent's slope sets where a cap meets the axis; a slope under 0.001 in size
            // puts that point straight below the end, which gives a straight cap.
            var tangent1 = Math.Tan(-goreCurvedEdge.StartVector.Angle);
            var extraY1 = Math.Abs(tangent1) > 0.001 ? Math.Abs(goreRadiusCircles[0].Y) / tangent1 : 0;
            var secondPoint1 = new Point2d(goreRadiusCircles[0].X - extraY1, 0);
            var tangent2 = Math.Tan(-goreCurvedEdge.EndVector.Angle);
            var extraY2 = Math.Abs(tangent2) > 0.001 ? Math.Abs(goreRadiusCircles.Last().Y) / tangent2 : 0;
            var secondPoint2 = new Point2d(goreRadiusCircles.Last().X - extraY2, 0);

            var profileEntities = new EntityCollection(goreCurvedEdge);
            var profileStart = goreCurvedEdge.Start;
            var profileStartFlipped = new Point2d(profileStart.X, -profileStart.Y);
            // Joins the edge's start to its mirror image; it is skipped when the two lie within
            // 0.011, as at a pointed tip.
            var line1 = GetEndCapEntity(profileStart, secondPoint1, profileStartFlipped, extraY1 < 0, layer);
            if (line1 != null)
                profileEntities.Add(line1);
            // The mirrored copy has its points reversed, so it runs from the mirrored end back to
            // the mirrored start.
            profileEntities.Add(FlipPolyHorizontal(goreCurvedEdge, 0));
            var profileEnd = goreCurvedEdge.End;
            var profileEndFlipped = new Point2d(profileEnd.X, -profileEnd.Y);
            var line2 = GetEndCapEntity(profileEnd, secondPoint2, profileEndFlipped, extraY2 < 0, layer);
            if (line2 != null)
                profileEntities.Add(line2);

            return CreatePatternFromEntities(profileEntities);
        }

        private Pattern CreatePatternFromEntities(EntityCollection entities)
        {
            var bounds = entities.GetBounds();
            // The label is GoreCount followed by a resource word, placed at the bounds center on
            // the first reference layer or the default layer.
            var text = $"{_data.Settings.GoreCount} {Resources.Gores}";
            var font = _data.ToolMap.Keys.FirstOrDefault(l => _data.ToolMap[l].ProcessType == ProcessType.Reference) ?? Layer.DefaultLayer;
            entities.Add(new TextEntity(font, null, bounds.Center, 0, text, 1, 0));
            var transformer = new Transform2d();
            transformer.Translate(-bounds.Center);
            // The whole set is shifted so its bounds center is at the origin, and it is given a
            // derived perimeter and a quota of GoreCount.
            var gorePattern = new Pattern(entities.GetTransformedEntities(transformer))
                .With(null, null, null, PerimeterType.Derived, null, new PatternConstraintContainer().With(new QuotaConstraint(_data.Settings.GoreCount, 1, false))).WithCounterClockwisePerimeter();

            // A derived perimeter that is invalid falls back to the bounding box.
            if (gorePattern.HasInvalidDerivedPerimeter(out var _))
                gorePattern = gorePattern.With(null, null, null, PerimeterType.Box, null, null);

            return gorePattern;
        }

        /// <summary>
        /// Reflects each Y about yAverage as 2·yAverage − Y, so with 0 the point (3,2) becomes
        /// (3,−2), and reverses the point order.
        /// </summary>
        private static PolyEntity FlipPolyHorizontal(PolyEntity entity, double yAverage)
        {
            var flipValue = 2.0 * yAverage;
            var list = entity.Points.Select(point => new Point2d(point.X, flipValue - point.Y)).ToList();
            list.Reverse();
            return entity.With(null, null, new Poly2d(list));
        }

        private static Entity GetEndCapEntity(Point2d arcStart, Point2d arcCenter, Point2d arcEnd, bool clockwise, Layer layer)
        {
            if (arcStart.IsWithinCircle(arcEnd, tolerance : 0.011))
                return null;

            // A cap whose second point lies within 0.011 in X of its start is a straight line;
            // otherwise it is an arc built from the three points.
            return Math.Abs(arcStart.X - arcCenter.X) <= 0.011 ? (Entity)new LineEntity(layer, null, arcStart, arcEnd) : new ArcEntity(layer, null, new Arc2d(arcStart, arcCenter, arcEnd, clockwise));
        }

        /// <summary>
        /// The chord c spans one gore on a circle of radius r, and h is that chord's sagitta scaled
        /// by cos θ. The result is the arc length through the chord with that height. At θ = 0,
        /// radius2 equals r and the result is r·φ. A radius near zero gives a fixed 0.01, so points
        /// on the axis keep a small width.
        /// </summary>
        private static double FindArcDistance(double radius, double theta, double phi)
        {
            if (Math.Abs(radius) <= 0.005)
                return 0.01;

            var c = 2 * radius * Math.Sin(phi / 2);
            var h = radius * (1 - Math.Cos((phi / 2))) * Math.Cos(theta);
            var radius2 = (c * c / (8 * h) + h / 2);
            var theta2 = Math.Asin(c / (2 * radius2));
            return 2 * radius2 * theta2;
        }

        public override void Cleanup()
        {
            // Releases the editor's resources along with this context.
            Editor.Cleanup();
        }
    }
}
