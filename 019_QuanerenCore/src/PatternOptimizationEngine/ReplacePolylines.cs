/*
 * Replaces polyline targets with lines, arcs, fillets, Béziers or splines when they fit within the
 * configured deviations. Replace runs its passes in a fixed order, and each pass only considers
 * sets whose ReplacementEntity is still null, so an earlier pass claims a set before a later one
 * sees it. The fillet passes also read the neighboring sets' replacements and, for arc fillets,
 * overwrite them, treating the collection as a closed loop. Progress is reported from 75 up to 95,
 * and cancellation is checked before each set.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using System.Linq;
using Transform2d = Quaneren.Core.Geometry.Transform2d;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class ReplacePolylines
    {
        public static void Replace(IProcessNotificationSource processNotificationSource, TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (targetSetCollection == null || !targetSetCollection.Any() || config == null)
                return;

            // A disabled Smoothing section ends the run before any progress is reported.
            if (!config.Smoothing.Enabled)
                return;

            // find and replace Lines with Polys that are relly lines
            if (config.Smoothing.Lines.Enabled)
            {
                if (processNotificationSource != null)
                    processNotificationSource.ProgressValue = 75.0;

                foreach (TargetSet pi in targetSetCollection)
                {
                    if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                        return;

                    // Two-point polys always count as lines; longer ones are tested against
                    // Lines.MaxDeviation.
                    if (pi is TargetSetPoly info 
                     && info.ReplacementEntity == null 
                     && info.TargetEntity is PolyEntity pe 
                     && IsLine(pe, config.Smoothing.Lines.MaxDeviation))
                    {
                        Poly2d geometry = pe.Geometry;

                        // Only the start and end are kept, so interior vertices are dropped.
                        pi.ReplacementEntity = new LineEntity(pe.Layer, pe.SecondaryLayers, new Line2d(geometry.Start, geometry.End), pe.Seam, pe.DynamicEntities);
                    }
                }

                // find and replace Polys with ArcEntities.. only if curve smoothing disabled
                if (!config.Smoothing.ReplaceArcsWithCurves)
                {
                    // This three-point arc pass is nested in the Lines branch, so it runs only
                    // when line smoothing is enabled.
                    if (processNotificationSource != null)
                        processNotificationSource.ProgressValue = 80.0;

                    foreach (TargetSet pi in targetSetCollection)
                    {
                        if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                            return;

                        if (pi is TargetSetPoly info && info.ReplacementEntity == null)
                        {
                            if (info.TargetEntity is PolyEntity pe && IsshallowArc(pe))
                            {
                                Poly2d geometry = pe.Geometry;
                                // IsshallowArc admits exactly three points, so the arc passes
                                // through all of them.
                                pi.ReplacementEntity = new ArcEntity(pe.Layer, pe.SecondaryLayers, new Arc2d(geometry[0], geometry[1], geometry[2]), pe.Seam, pe.DynamicEntities);
                            }
                        }
                    }
                }
            }

            // find and replace Polys with fillets
            if (config.Smoothing.Fillets.Enabled)
            {
                if (!config.Smoothing.ReplaceArcsWithCurves)
                {
                    if (processNotificationSource != null)
                        processNotificationSource.ProgressValue = 85.0;

                    // The loop is index-based because MakeArcFillet needs the position to reach
                    // the previous and next sets.
                    for (int index = 0; index < targetSetCollection.Count; index++)
                    {
                        if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                            return;

                        if (targetSetCollection[index] is TargetSetPoly info && info.ReplacementEntity == null)                            
                            MakeArcFillet(targetSetCollection, info, index, config.Smoothing.Fillets.MaxDeviation);
                    }
                }

                // Runs whether or not arc fillets ran; sets already claimed by an arc fillet,
                // including neighbors it rewrote, are skipped.
                for (int index = 0; index < targetSetCollection.Count; index++)
                {
                    if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                        return;

                    if (targetSetCollection[index] is TargetSetPoly info && info.ReplacementEntity == null)                    
                        MakeBezierFillet(targetSetCollection, info, index, config.Smoothing.Fillets.MaxDeviation);                    
                }
            }

            if (processNotificationSource != null)
                processNotificationSource.ProgressValue = 90.0;
            // find and replace Polys with Arcs
            if (config.Smoothing.Arcs.Enabled && !config.Smoothing.ReplaceArcsWithCurves)
            {
                foreach (TargetSet pi in targetSetCollection)
                {
                    if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                        return;

                    if (pi is TargetSetPoly info && info.ReplacementEntity == null && info.TargetEntity is PolyEntity)
                        MakeArc(info, config.Smoothing.Arcs.MaxDeviation);
                }
            }

            if (processNotificationSource != null)
                processNotificationSource.ProgressValue = 95.0;
            // find and replace Polys with Beziers
            if (config.Smoothing.Curves.Enabled)
            {
                foreach (TargetSet pi in targetSetCollection)
                {
                    if (processNotificationSource != null && processNotificationSource.CancellationTokenSource.IsCancellationRequested)
                        return;

                    if (pi is TargetSetPoly info && info.ReplacementEntity == null && info.TargetEntity is PolyEntity)
                    {
                        // MakeBezier may replace info.TargetEntity with a thinned poly, and for
                        // fewer than five points it has already tried a spline. The fallback below
                        // therefore works on whatever target remains.
                        BezierGroupEntity beg = MakeBezier(info, config.Smoothing.Curves.MaxDeviation);
                        if (beg is null)
                            MakeSpline(info, config.Smoothing.Curves.MaxDeviation);
                        else if (config.Smoothing.ReplacementMode == AutomaticReplacementSmoothing.ReplaceMode.Spline)
                        {                            
                            // Converts the fitted group to a spline through a resampled poly; if
                            // resampling fails, the set is left with a null ReplacementEntity.
                            SplineEntity se = MakeSpline(beg, config.Smoothing.Curves.MaxDeviation);
                            if(se != null)
                                info.ReplacementEntity = se;
                        }
                        else
                            info.ReplacementEntity = beg;
                    }
                }
            }
        }

        private static bool IsLine(PolyEntity pe, double lineTolerance)
        {            
            bool rval;
                    
            if (pe.Points.Count() == 2)
                rval = true;
            else
                rval = pe.Geometry.IsLine(lineTolerance);
            
            return rval;
        }

        /// <summary>
        /// Tries to replace a polyline and both of its neighbors with the results of
        /// EntityProcessor.MakeFillet. It requires at least four points, end directions within 8
        /// degrees of the neighbors' lines, neighbor lines whose intersection lies on neither line,
        /// and a vertex radius matching the measured radius within the tolerance. Any failure
        /// returns without changes.
        /// </summary>
        private static void MakeArcFillet(TargetSetCollection targetSetCollection, TargetSetPoly targetPoly, int index, double filletTollerence)
        {
            if (!(targetPoly.TargetEntity is PolyEntity polyEntity))
                return;

            if (polyEntity.Points.Count() < 4)
                return;

            Poly2d geometry = polyEntity.Geometry;

            double maxAngleDeltaDeg = 8.0;

            // Indices wrap, so the first set's previous neighbor is the last set and the last
            // set's next neighbor is the first.
            int preIndex = (index > 0 ? index - 1 : targetSetCollection.Count - 1);
            int postIndex = (index < targetSetCollection.Count - 1 ? index + 1 : 0);

            // A neighbor's replacement wins over its original target, so earlier passes change the
            // directions used here.
            Entity preEnt = targetSetCollection[preIndex].ReplacementEntity ?? targetSetCollection[preIndex].TargetEntity;
            Entity postEnt = targetSetCollection[postIndex].ReplacementEntity ?? targetSetCollection[postIndex].TargetEntity;

            Line2d lastLine;

            if (preEnt is PolyEntity prePoly)
            {
                Poly2d poly = prePoly.Geometry;
                lastLine = new Line2d(poly.EndLine);
            }
            else if (preEnt is LineEntity preLine)
                lastLine = preLine.Geometry;
            else if (preEnt is SplineEntity preSpline)
            {
                Spline2d spline = preSpline.Geometry;
                // For a spline neighbor, the line is built from its last control point and its end
                // tangent.
                lastLine = new Line2d(spline.ControlPoints.Last(), spline.TangentAtEnd());
            }
            else
                return;

            if (Geometry.Point2d.AngleBetween(lastLine.B - lastLine.A, geometry[1] - geometry[0]).ToDegrees() > maxAngleDeltaDeg)
                return;

            Line2d nextLine;

            if (postEnt is PolyEntity postPoly)
            {
                Poly2d poly = postPoly.Geometry;
                nextLine = new Line2d(poly.StartLine);
            }
            else if (postEnt is LineEntity postLine)
                nextLine = postLine.Geometry;
            else if (postEnt is SplineEntity postSpline)
            {
                Spline2d spline = postSpline.Geometry;
                nextLine = new Line2d(spline.ControlPoints.First(), spline.TangentAtStart());
            }
            else
                return;

            if (Geometry.Point2d.AngleBetween(nextLine.B - nextLine.A, geometry[geometry.Count - 1] - geometry[geometry.Count - 2]).ToDegrees() > maxAngleDeltaDeg)
                return;

            Point2d pL1;
            // Proceeds only when the two neighbor lines' intersection lies on neither of them.
            if (lastLine.Intersection(nextLine, out pL1) != IntersectionCode.NotOnAorB)
                return;

            double radius = new EntityCollection() { preEnt, postEnt, polyEntity }.TryCalculateMeasuredRadius(polyEntity);            

            // Checks vertices 1 through Count-3; a five-point poly tests points 1 and 2.
            for (int ptIndex = 1; ptIndex < geometry.Count() - 2; ptIndex++)
            {
                double criteria = Math.Abs(Arc2d.ThreePointCenter(geometry[ptIndex - 1], geometry[ptIndex], geometry[ptIndex + 1]).DistanceTo(geometry[ptIndex]));

                if (Math.Abs(criteria - radius) > filletTollerence)
                    return;
            }

            System.Collections.Generic.List<Entity> fillets = new System.Collections.Generic.List<Entity>();

            fillets.AddRange(EntityProcessor.MakeFillet(geometry[1], radius, (ContinuousEntity)preEnt, (ContinuousEntity)postEnt));

            if (!fillets.Any())
                return;

            // The three results are taken in order as the previous, current and next replacements,
            // so both neighbors are overwritten too.
            targetSetCollection[preIndex].ReplacementEntity = fillets[0] as ContinuousEntity;
            targetSetCollection[index].ReplacementEntity = fillets[1] as ContinuousEntity;
            targetSetCollection[postIndex].ReplacementEntity = fillets[2] as ContinuousEntity;
        }

        /// <summary>
        /// Builds a SplineEntity from a resampled poly of the group, keeping its closed flag;
        /// returns null when resampling fails.
        /// </summary>
        private static SplineEntity MakeSpline(BezierGroupEntity entity, double maxTolerance)
        {
            Poly2d rval = GetSplinablePoly(entity, maxTolerance);

            if (rval is null)
                return null;

            return new SplineEntity(entity.Layer, 
                entity.SecondaryLayers, 
                rval, 
                entity.IsClosed, 
                entity.Seam,
                entity.DynamicEntities);
        }

        private static Poly2d GetSplinablePoly(ContinuousEntity entity, double tollerence)
        {
            int tries = 6;

            PositiveDouble testDouble = new PositiveDouble(tollerence);

            Poly2d testPoly = entity.GetPoly(testDouble);

            int tryCount = 0;

            // Resamples until the poly has 5 to 50 points: too few points halves the tolerance,
            // too many adds 0.01. For example, 0.04 giving 3 points retries at 0.02.
            while (tryCount < tries && (testPoly.Count < 5 || testPoly.Count > 50))
            {
                if (testPoly.Count < 5)                
                    testDouble = new PositiveDouble((double)testDouble / 2.0);                
                else                
                    testDouble = new PositiveDouble((double)testDouble + 0.01);                                

                testPoly = entity.GetPoly(testDouble);

                tryCount++;
            }

            // Returns null after six adjustments, so only a sample that lands in range within five
            // adjustments is returned.
            if (tryCount >= tries) // no success
                return null;

            return testPoly;
        }

        /// <summary>
        /// Replaces only this poly with a single Bézier, when both ends are within 8 degrees of the
        /// neighbors' directions and every interior vertex lies within the tolerance of the fitted
        /// curve. Neighbor kinds are matched by exact type, so entities of derived types return
        /// early.
        /// </summary>
        private static void MakeBezierFillet(TargetSetCollection targetSetCollection, TargetSetPoly targetPoly, int index, double filletTollerence)
        {
            if (!(targetPoly.TargetEntity is PolyEntity polyEntity)) return;
            if (polyEntity.Points.Count() < 4) return;

            Poly2d geometry = polyEntity.Geometry;

            Line2d lastLine;
            double maxAngleDeltaDeg = 8.0;
            Line2d nextLine;

            int prevIndex = (index > 0 ? index - 1 : targetSetCollection.Count - 1);
            int nextIndex = (index < targetSetCollection.Count - 1 ? index + 1 : 0);

            Entity preEnt = targetSetCollection[prevIndex].ReplacementEntity ?? targetSetCollection[prevIndex].TargetEntity;
            Entity postEnt = targetSetCollection[nextIndex].ReplacementEntity ?? targetSetCollection[nextIndex].TargetEntity;

            if (preEnt.GetType() == typeof(PolyEntity))
            {
                Poly2d poly = ((PolyEntity)preEnt).Geometry;
                lastLine = new Line2d(poly.EndLine);
            }
            else if (preEnt.GetType() == typeof(LineEntity))
            {
                lastLine = ((LineEntity)preEnt).Geometry;
            }
            else if (preEnt.GetType() == typeof(SplineEntity))
            {
                Spline2d spline = ((SplineEntity)preEnt).Geometry;
                lastLine = new Line2d(spline.ControlPoints.Last(), spline.TangentAtEnd());
            }
            else
            {
                return;
            }

            if (Geometry.Point2d.AngleBetween(lastLine.B - lastLine.A, geometry[1] - geometry[0]).ToDegrees() > maxAngleDeltaDeg)
                return;

            Point2d point;
            // The start check intersects the previous line with the poly's own first segment.
            if (lastLine.Intersection(geometry.StartLine, out point) != IntersectionCode.NotOnAorB)
                return;

            if (postEnt.GetType() == typeof(PolyEntity))
            {
                Poly2d poly = ((PolyEntity)postEnt).Geometry;
                nextLine = new Line2d(poly.StartLine);
            }
            else if (postEnt.GetType() == typeof(LineEntity))
            {
                nextLine = ((LineEntity)postEnt).Geometry;
            }
            else if (postEnt.GetType() == typeof(SplineEntity))
            {
                SplineEntity ent = ((SplineEntity)postEnt);
                Spline2d spline = ent.Geometry;
                nextLine = new Line2d(spline.ControlPoints.First(), spline.TangentAtStart());
            }
            else
            {
                return;
            }

            nextLine = nextLine.Reverse();

            if (Geometry.Point2d.AngleBetween(nextLine.A - nextLine.B, geometry[geometry.Count - 1] - geometry[geometry.Count - 2]).ToDegrees() > maxAngleDeltaDeg)
                return;

            // End tangents come from the previous line and the reversed next line; point only
            // serves as scratch storage for the unit vectors.
            Bezier2d bezier = Bezier2d.Fit(geometry.Start, (point = lastLine.V).Unit(), (point = nextLine.V).Unit(), geometry[geometry.Count - 1]);

            // A nearly straight fit is left for later passes.
            if (bezier.IsLine(0.001))
                return;

            bezier = Bezier2d.FitBezierHandles(bezier, geometry, Bezier2d.BezierFitStyle.Handles, new PositiveDouble(0.001), 0.0, 0.0).Curve;

            // Only interior vertices are checked, since the ends are the curve's endpoints.
            for (int i = 1; i <= geometry.Count() - 2; i++)
            {
                Point2d pt = geometry[i];

                if (bezier.DistanceTo(pt) > filletTollerence)
                    return;
            }

            BezierEntity bEnt = new BezierEntity(polyEntity.Layer, polyEntity.SecondaryLayers, bezier, polyEntity.Seam, polyEntity.DynamicEntities);

            targetPoly.ReplacementEntity = bEnt;
        }

        /// <summary>
        /// Fits one arc to a poly of four or more points. The center is the average of the
        /// circumcenters through start, each interior vertex and end, so six points give four
        /// circumcenters; the radius is the start's distance from that center. Any interior vertex
        /// off that radius by more than arcTolerance cancels the replacement.
        /// </summary>
        private static void MakeArc(TargetSetPoly targetPoly, double arcTolerance)
        {
            if (!(targetPoly.TargetEntity is PolyEntity polyEntity)) return;

            Poly2d geometry = polyEntity.Geometry;
            if (geometry.Count < 4) return;

            Point2d start = geometry.Start;
            Point2d end = geometry.End;

            Point2d center = Point2d.Zero;

            for (int i = 1; i < geometry.Count - 1; i++)
            {
                Point2d temp = Arc2d.ThreePointCenter(start, geometry[i], end);
                center += temp;
            }
            center /= (double)(geometry.Count - 2);

            double radius = center.DistanceTo(start);

            for (int i = 1; i < geometry.Count - 1; i++)
            {
                double dist = center.DistanceTo(geometry[i]);
                if (Math.Abs(radius - dist) > arcTolerance)
                    return;
            }

            // apply translate and rotate and make sure angles are kept under 2*pi

            var transform = new Transform2d();
            // Moves start to the origin and turns the chord onto the positive x axis, so the sign
            // of a transformed Y tells which side of the chord a point lies on.
            transform.Translate(-start);
            transform.Rotate(-(end - start).Angle);
            Poly2d polyTransform = new Poly2d(transform.Transform(geometry), false);

            Point2d centerTransform = transform.Transform(center);
            double startAngle = (-centerTransform).Angle;
            // Sweep from start to end as seen from the transformed center.
            double endAngle = (polyTransform.End - centerTransform).Angle - startAngle;

            Point2d extremeMiddle = polyTransform[polyTransform.Count / 2];

            // When the middle vertex and the center are on the same side of the chord, the arc is
            // longer than a half circle, so the sweep shifts by a full turn: down when the center
            // is above the chord, up when it is below.
            if (Math.Sign(centerTransform.Y) == Math.Sign(extremeMiddle.Y))
            {
                if (Math.Sign(centerTransform.Y) > 0)
                    endAngle -= 2 * Math.PI;
                else
                    endAngle = 2 * Math.PI + endAngle;
            }

            // The start angle is measured in original coordinates, because the arc is built there.
            double rotationAngle = (start - center).Angle;

            Arc2d arc = new Arc2d(center, radius, rotationAngle, endAngle, false);
            ArcEntity offset = new ArcEntity(polyEntity.Layer, polyEntity.SecondaryLayers, arc, polyEntity.Seam, polyEntity.DynamicEntities);

            targetPoly.ReplacementEntity = offset;
        }

        /// <summary>
        /// Fits a Bézier group, thinning the poly at most once when the first fit fails or misses a
        /// vertex. Thinning writes the new poly back to targetPoly.TargetEntity, so it persists for
        /// later fallbacks. Returns null whenever fitting fails.
        /// </summary>
        private static BezierGroupEntity MakeBezier(TargetSetPoly targetPoly, double curveTolerance)
        {
            if (!(targetPoly.TargetEntity is PolyEntity polyEntity)) return null;

            Poly2d geometry = polyEntity.Geometry;

            if (geometry.Count < 5)
            {
                // With fewer than five points, a spline is tried instead, which always sets a
                // replacement, and null is returned.
                MakeSpline(targetPoly, curveTolerance);
                return null;
            }
            bool oldThinner = false;

            BezierGroup2d bizier = BezierGroup2d.Fit(geometry, Bezier2d.BezierFitStyle.Handles, new PositiveDouble(curveTolerance));

            if (bizier is null)
            {
                // A group fitted after this thinning is returned without the vertex check below.
                polyEntity = MakeThinPoly(polyEntity, curveTolerance);
                targetPoly.TargetEntity = polyEntity;
                geometry = polyEntity.Geometry;
                bizier = BezierGroup2d.Fit(geometry, Bezier2d.BezierFitStyle.Handles, new PositiveDouble(curveTolerance));
                if (bizier is null)
                    return null;
            }
            else
            {
                for (int i = 0; i < geometry.Count - 1; i++)
                {
                    // The last vertex is not checked.
                    if (bizier.DistanceTo(geometry[i]) > curveTolerance)
                    {
                        if (oldThinner)
                            return null;
                        polyEntity = MakeThinPoly(polyEntity, curveTolerance);
                        oldThinner = true;
                        targetPoly.TargetEntity = polyEntity;
                        geometry = polyEntity.Geometry;
                        bizier = BezierGroup2d.Fit(geometry, Bezier2d.BezierFitStyle.Handles, new PositiveDouble(curveTolerance));
                        if (bizier is null)
                            return null;
                        // Restarts the check from vertex 0 on the thinned poly; a second miss
                        // returns null.
                        i = -1;
                    }
                }
            }

            BezierGroupEntity offset = new BezierGroupEntity(polyEntity.Layer, polyEntity.SecondaryLayers, bizier, polyEntity.Seam, polyEntity.DynamicEntities);

            return offset;
        }

        /// <summary>
        /// Always sets a replacement for a PolyEntity target: a spline through the points if every
        /// vertex but the last lies within curveTolerance, otherwise the poly entity itself. Polys
        /// of three or fewer points also keep the poly.
        /// </summary>
        private static void MakeSpline(TargetSetPoly targetPoly, double curveTolerance)
        {
            if (!(targetPoly.TargetEntity is PolyEntity polyEntity)) return;

            Poly2d geometry = polyEntity.Geometry;

            if (geometry.Count <= 3)
            {
                targetPoly.ReplacementEntity = polyEntity;
                return;
            }

            Spline2d spline = new Spline2d(geometry.Points, false);

            for (int i = 0; i < geometry.Count - 1; i++)
            {
                if (spline.DistanceTo(geometry[i]) > curveTolerance)
                {
                    targetPoly.ReplacementEntity = polyEntity;
                    return;
                }
            }

            SplineEntity offset = new SplineEntity(polyEntity.Layer, polyEntity.SecondaryLayers, spline, polyEntity.Seam, polyEntity.DynamicEntities);

            targetPoly.ReplacementEntity = offset;
        }

        /// <summary>
        /// Resample poly so for the arc-fit algorithms to work better on short and narrow polys
        /// </summary>
        private static PolyEntity MakeThinPoly(PolyEntity pe, double curveTolerance)
        {
            Poly2d geometry = pe.Geometry;

            // Uses a quarter of the tolerance unless that falls below 0.01. For example, 0.08
            // gives 0.02, but 0.02 would give 0.005, so the tolerance stays at 0.02.
            double tolerance = curveTolerance / 4;
            tolerance = (tolerance >= 0.01) ? tolerance : curveTolerance;

            Poly2d thinPoly = geometry.Thin(new PositiveDouble(tolerance));

            return new PolyEntity(pe.Layer, pe.SecondaryLayers, thinPoly.Points, pe.Seam, pe.DynamicEntities);
        }

        /// <summary>
        /// True only for a three-point poly whose circumcenter is not the zero point and whose two
        /// segments are each at least a length derived from the radius. For example, radius 50.005
        /// gives sqrt(50 / 12.5) = 2, so both segments must be at least 2.
        /// </summary>
        private static bool IsshallowArc(PolyEntity pe)
        {
            bool rval = false;

            if (pe.Points.Count() == 3)
            {
                var geometry = pe.Geometry;

                var center = Quaneren.Core.Geometry.Arc2d.ThreePointCenter(geometry[0], geometry[1], geometry[2]);


                double testSagitta = Math.Sqrt(((center.DistanceTo(geometry[0]) - 0.005) / 12.5));
                if (center != Quaneren.Core.Geometry.Point2d.Zero &&
                    testSagitta <= geometry[0].DistanceTo(geometry[1]) &&
                    testSagitta <= geometry[1].DistanceTo(geometry[2]))
                {
                    return true;
                }
                return false;
            }

            return rval;
        }
    }
}
