/*
 * Implements an interactive tool that lengthens or shortens the selected open curves so they meet
 * a target curve the user points at. While the mouse moves, HoverPreview restarts a 50 ms timer,
 * and each tick rebuilds throwaway preview entities through GetPreviewEntities and marks each end
 * point with an intersection handle. A click runs ExtendVisuals inside one undo recording; for
 * each entity it picks a static factory and hands it to PatternManager.Replace. The two paths
 * choose their cases in matching order: entities that already cross the target are split
 * (trimmed), arcs and line or poly entities meeting an arc use dedicated helpers, and anything
 * else has its nearer end moved onto the target. Holding Ctrl sets _isSwapped, which keeps the
 * shorter split part or works from the farther end instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Extends;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing
{
    /// <summary>
    ///     A tool that allows the user to extend and shorten entities
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class Extend : PreviewTool
    {
        /// <summary>
        /// Action ids that tie the input profiles in GetProfiles to the handlers returned by
        /// GetAction.
        /// </summary>
        public static readonly string ExtendId = "Extend";
        public static readonly string EnableSwappingId = "EnableSwapping";
        public static readonly string DisableSwappingId = "DisableSwapping";
        /// <summary>
        /// Debounce timer for the hover preview: each tick rebuilds the preview only if
        /// _needsUpdate was set since the last rebuild.
        /// </summary>
        private readonly DispatcherTimer _updateTimer;
        /// <summary>
        /// Set while Ctrl is held; both the preview and the applied edit read it, so a click made
        /// with Ctrl down performs the swapped variant the user was shown.
        /// </summary>
        private bool _isSwapped;
        /// <summary>
        /// Set by HoverPreview and cleared by ClearUpdateStatus once a preview has been built, so
        /// timer ticks without new mouse movement do nothing.
        /// </summary>
        private bool _needsUpdate;
        /// <summary>
        /// Shared with the Select and Multiselect behaviours and cleared by ResetVisualState when
        /// everything is deselected.
        /// </summary>
        private VisualInstance _visualInstance;

        /// <summary>
        ///     Creates a new instance of the Extend tool
        /// </summary>
        /// <param name="host">The tool host</param>
        /// <param name="branch">The profile branch</param>
        public Extend(IToolHost host, Branch branch) : base(host, branch, true)
        {
            _visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);
            // Select gets a condition that is true only while no interactable is selected, plus
            // IsLegalEntity as its entity filter.
            InitializeBehavior(new Select(host, _visualInstance, handleInstance,
                () => !host.Visuals.SelectedInteractable.Any(), IsLegalEntity));
            // SelectAll and MarqueeSelect receive the inverse predicate IsIllegalEntity, while
            // Select and Multiselect receive IsLegalEntity.
            InitializeBehavior(new SelectAll(host, IsIllegalEntity));
            InitializeBehavior(new Multiselect(host, _visualInstance, null, IsLegalEntity));
            InitializeBehavior(new MarqueeSelect(host, _visualInstance, handleInstance, null, IsIllegalEntity));
            InitializeBehavior(new DeselectAll(host, ResetVisualState));
            InitializeBehavior(new Remove(host));

            // A selection made before the tool opened may contain closed shapes, so it is reduced
            // to legal entities right away.
            DeselectIllegalEntities();

            // The tick handler runs on the host's dispatcher, so previews are built on the UI
            // thread; it does nothing until HoverPreview sets _needsUpdate.
            _updateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Normal, OnUpdateTimer,
                Host.Dispatcher);
        }

        /// <summary>
        /// Clears the shared visual instance and makes every interactable visual visible again,
        /// undoing the Hide calls made while previews were built.
        /// </summary>
        public void ResetVisualState()
        {
            _visualInstance.Visual = null;
            foreach (EntityVisual visual in Host.Visuals.Interactable.ToList())
            {
                visual.Show();
            }
        }

        /// <summary>
        /// Stops the preview timer before base cleanup so no tick can rebuild a preview after the
        /// tool is gone.
        /// </summary>
        public override void Cleanup()
        {
            _updateTimer.Stop();
            base.Cleanup();
        }

        /// <summary>
        /// Builds a segment that runs from one StartVector beyond Start back to Start; the default
        /// case intersects it with the target to find where the start should move.
        /// </summary>
        private static Line2d GetLineFromStart(ContinuousEntity entity)
        {
            return new Line2d(entity.Start + entity.StartVector, entity.Start);
        }

        /// <summary>
        /// Mirror of GetLineFromStart for the end side: the segment runs from End minus EndVector
        /// to End.
        /// </summary>
        private static Line2d GetLineFromEnd(ContinuousEntity entity)
        {
            return new Line2d(entity.End - entity.EndVector, entity.End);
        }

        /// <summary>
        /// Filter for the end-ray intersections: it keeps only the intersection codes OnAandB, OnA
        /// and NotOnAorB and rejects the rest.
        /// </summary>
        private static bool TestIntersection(IntersectionCode code)
        {
            return code == IntersectionCode.OnAandB
                   || code == IntersectionCode.OnAandB
                   || code == IntersectionCode.OnA
                   || code == IntersectionCode.NotOnAorB;
        }

        /// <summary>
        /// Stricter filter that accepts only OnAandB, used when two polygonal curves must truly
        /// cross.
        /// </summary>
        private static bool IntersectionOnSelectedOnly(IntersectionCode code)
        {
            return code == IntersectionCode.OnAandB;
        }

        /// <summary>
        /// Decides which entities the tool may change: a continuous entity that is not a circle,
        /// ellipse or rectangle; a PolyEntity qualifies only when open. For example, a closed poly
        /// returns false and an open poly returns true.
        /// </summary>
        private static bool IsLegalEntity(EntityVisual visual)
        {
            if (null == visual) return false;

            var entity = visual.Entity as ContinuousEntity;
            if (null == entity) return false;

            if (visual.Entity is CircleEntity
                || visual.Entity is EllipseEntity
                || visual.Entity is RectangleEntity)
            {
                return false;
            }

            if (visual.Entity is PolyEntity polyEntity)
            {
                return !polyEntity.IsClosed;
            }

            return true;
        }

        /// <summary>
        /// Inverse of IsLegalEntity; a null visual counts as illegal.
        /// </summary>
        private static bool IsIllegalEntity(EntityVisual visual)
        {
            if (null == visual) return true;

            return !IsLegalEntity(visual);
        }

        /// <summary>
        /// Keeps only the selected visuals that pass IsLegalEntity and deselects all others through
        /// the host.
        /// </summary>
        private void DeselectIllegalEntities()
        {
            IEnumerable<EntityVisual> validVisuals = Host.Visuals.SelectedInteractable.Where(IsLegalEntity);
            Host.DeselectAllExcept(validVisuals);
        }

        /// <summary>
        /// Turns a computed entity into a preview copy: the first With moves it to a new layer
        /// named PreviewLayer, and the second replaces its dynamic entities with an empty
        /// collection.
        /// </summary>
        private static ContinuousEntity SetupPreviewEntity(ContinuousEntity entity)
        {
            var layer = new Layer("PreviewLayer");
            ReadOnlyCollection<DynamicEntity> dynamicEntities = new DynamicEntityCollection().AsReadOnly();
            return entity.With(layer, null, null, null, null).With(null, null, dynamicEntities, null, null);
        }

        /// <summary>
        /// Lazy iterator that yields one pair per selected entity it can change: the preview entity
        /// and the point where its intersection handle goes. Because it is lazy, the Hide and
        /// HideHandles calls on originals happen only when the caller enumerates it, and that is
        /// why OnUpdateTimer calls ToArray.
        /// </summary>
        private IEnumerable<KeyValuePair<ContinuousEntity, Point2d>> GetPreviewEntities(
            IEnumerable<EntityVisual> visuals,
            EntityVisual intersectingVisual)
        {
            // The base entity we are going to extend/shorten towards
            var intersectingEntity = (ContinuousEntity) intersectingVisual.Entity;
            // Convert all non-linear entities to its poly form
            Poly2d intersectingPoly = intersectingEntity.GetInterpolatedPoly(0.04);
            // Wraps the interpolated polygon in a PolyEntity so it can be passed to
            // GetIntersectionPoints and GetIntersectingEntity as an entity.
            var intersectingPolyEntity = new PolyEntity(intersectingEntity.Layer,
                intersectingEntity.SecondaryLayers,
                intersectingPoly,
                intersectingEntity.Seam,
                intersectingEntity.DynamicEntities);

            // Projects the tracked mouse position onto the target curve; this point decides which
            // of several crossings to use and feeds the arc helpers.
            Point2d closestPoint = intersectingEntity.ClosestCurvePoint(Host.CanvasManager.GetPosition(Host.TrackedPosition));

            // Both curves must be line based before the polygon-crossing check further down is
            // tried.
            var intersectingEntityIsLineBased = intersectingEntity is LineEntity ||
                intersectingEntity is PolyEntity;

            foreach (EntityVisual visual in visuals)
            {
                var entity = visual.Entity as ContinuousEntity;
                if (null == entity) continue;

                var currentVisualIsLineBased = entity is LineEntity ||
                    entity is PolyEntity;

                // Case 1, trim: the entity already crosses the target (tolerance 0.001), so the
                // preview shows the part that remains after splitting.
                var intersectingPoints = new List<Point2d>(entity.GetIntersectionPoints(intersectingPolyEntity, 0.001));
                if (intersectingPoints.Count >= 1)
                {
                    // Narrows the target to the crossing nearest the cursor, so that the split
                    // below yields exactly two parts.
                    KeyValuePair<ContinuousEntity, Point2d> closestEntity = GetIntersectingEntity(intersectingPoints,
                        closestPoint, intersectingPolyEntity);

                    // Returns null unless the split gives exactly two parts; in that case nothing
                    // is yielded, and the original stays visible and untouched.
                    ContinuousEntity intersectedEntityPreview = GetIntersectingPreviewEntity(entity, closestEntity.Key);
                    if (null != intersectedEntityPreview)
                    {
                        visual.Hide();
                        visual.HideHandles();
                        yield return new KeyValuePair<ContinuousEntity, Point2d>(intersectedEntityPreview,
                            closestEntity.Value);
                    }
                    continue;
                }

                // Case 2, used only for the preview: the exact test found no crossing, so the
                // target polygon is checked against a 0.01 polygon form of the entity, and only a
                // single true crossing is used.
                if (intersectingEntityIsLineBased && currentVisualIsLineBased)
                {
                    intersectingPoints =
                        new List<Point2d>(intersectingPoly.Intersect(entity.GetPoly(new PositiveDouble(0.01)), IntersectionOnSelectedOnly));

                    if (intersectingPoints.Count == 1)
                    {
                        // Splits with a temporary line from the cursor's curve point to the
                        // crossing.
                        ContinuousEntity intersectedEntityPreview = GetIntersectingPreviewEntity(entity, closestPoint, intersectingPoints[0]);
                        if (null == intersectedEntityPreview)
                            continue;

                        visual.Hide();
                        visual.HideHandles();
                        yield return new KeyValuePair<ContinuousEntity, Point2d>(intersectedEntityPreview,
                            intersectingPoints[0]);
                        continue;
                    }
                }

                // Case 3: arcs are extended along their own circle by ArcTo, and the handle goes
                // on the new arc's End.
                if (entity is ArcEntity arc)
                {
                    ContinuousEntity preview = ArcTo.GetExtendedArc(arc, intersectingEntity, closestPoint, ArcOutput.Full);
                    if (null != preview)
                        yield return new KeyValuePair<ContinuousEntity, Point2d>(SetupPreviewEntity(preview),
                            preview.End);
                    continue;
                }

                // Case 4: a line meeting an arc target is resolved by LineToArc around the
                // cursor's curve point.
                if (entity is LineEntity && intersectingEntity is ArcEntity)
                {
                    ContinuousEntity preview = LineToArc.GetEntity((LineEntity) visual.Entity,
                        (ArcEntity) intersectingEntity, closestPoint);
                    if (null != preview)
                        yield return new KeyValuePair<ContinuousEntity, Point2d>(SetupPreviewEntity(preview),
                            preview.End);
                    continue;
                }

                // Case 5: an open poly meeting an arc target is resolved by PolyToArc, in the same
                // way as the line case.
                if (entity is PolyEntity && intersectingEntity is ArcEntity)
                {
                    ContinuousEntity preview = PolyToArc.GetEntity((PolyEntity) visual.Entity,
                        (ArcEntity) intersectingEntity, closestPoint);
                    if (null != preview)
                        yield return new KeyValuePair<ContinuousEntity, Point2d>(SetupPreviewEntity(preview),
                            preview.End);
                    continue;
                }

                // We want to determine whether the closest point is at the beginning or the end of the curves
                Line2d currentVisualStartToLine = GetLineFromStart(entity);
                Line2d currentVisualLineToEnd = GetLineFromEnd(entity);

                // Case 6, the default: the target polygon is intersected with a segment at each
                // end of the entity, pointing away from the entity. Hits are then ranked by their
                // distance to that end.
                ICollection<Point2d> startingPoints = intersectingPoly.Intersect(currentVisualStartToLine, TestIntersection);
                ICollection<Point2d> endingPoints = intersectingPoly.Intersect(currentVisualLineToEnd, TestIntersection);

                var encodedStart = startingPoints
                    .Select(p => new { Point = p, Distance = p.DistanceTo(entity.Start) });
                var encodedEnd =
                    endingPoints.Select(p => new { Point = p, Distance = p.DistanceTo(entity.End) });

                var encodedStartArray = encodedStart.OrderBy(a => a.Distance).ToArray();
                var encodedEndArray = encodedEnd.OrderBy(a => a.Distance).ToArray();

                // Neither end segment reaches the target, so this entity gets no preview.
                if (encodedStartArray.Length == 0 && encodedEndArray.Length == 0) continue;

                // A side without any hit gets positive infinity, so it can never win the
                // comparison below.
                var lowestStartDistance =
                    encodedStartArray.Length != 0 ? encodedStartArray[0].Distance : double.PositiveInfinity;
                var lowestEndDistance = encodedEndArray.Length != 0 ? encodedEndArray[0].Distance : double.PositiveInfinity;

                var infinityCheckStart = !double.IsPositiveInfinity(lowestStartDistance);
                var infinityCheckEnd = !double.IsPositiveInfinity(lowestEndDistance);

                // Normal logic; closest point is at the start so extension will happen from the start
                // When swapped closest point is at the end
                if (_isSwapped ? lowestStartDistance > lowestEndDistance : lowestStartDistance < lowestEndDistance)
                {
                    // Unswapped, the side with the smaller distance is used, and a side with no
                    // hit loses automatically. Swapped, the larger distance is chosen, and if only
                    // one side has a hit the entity is skipped.
                    if (!infinityCheckStart) continue;
                }
                else if (!infinityCheckEnd) continue;

                // If they both intersect we should extend from the closer of the two else it will extend to the only closest
                Line2d newLine = lowestStartDistance < lowestEndDistance
                    ? new Line2d(entity.Start, encodedStartArray[0].Point)
                    : new Line2d(entity.End, encodedEndArray[0].Point);

                // Swapped logic
                if (_isSwapped) newLine = lowestStartDistance > lowestEndDistance
                    ? new Line2d(entity.Start, encodedStartArray[0].Point)
                    : new Line2d(entity.End, encodedEndArray[0].Point);

                // The preview is only the added piece, from the chosen end to its hit. For
                // example, with a start hit 3 away and an end hit 7 away, unswapped gives
                // Start→startHit and swapped gives End→endHit; the handle goes on that hit.
                yield return new KeyValuePair<ContinuousEntity, Point2d>(
                    new LineEntity(new Layer("PreviewLayer"), entity.SecondaryLayers, newLine, entity.Seam,
                        new DynamicEntityCollection().AsReadOnly()), newLine.B);
            }
        }

        /// <summary>
        /// Chooses what a crossing entity is split against and which crossing point is used. With
        /// one crossing, the polygon target and that point are returned unchanged.
        /// </summary>
        private KeyValuePair<ContinuousEntity, Point2d> GetIntersectingEntity(
            List<Point2d> intersectingPoints,
            Point2d closestPoint, PolyEntity intersectingEntity)
        {
            // If there is only one intersection there is no need for the logic below to see what segment is intersecting
            if (intersectingPoints.Count == 1)
            {
                return new KeyValuePair<ContinuousEntity, Point2d>(intersectingEntity, intersectingPoints[0]);
            }

            // Get the intersection point this entity is intersecting
            Point2d closestIntersectingPoint = intersectingPoints.Select(
                    p => new { Point = p, Distance = p.DistanceTo(closestPoint) })
                .OrderBy(a => a.Distance).ToArray()[0].Point;

            // For when the entity we are extending/trimming against is a line we need to see what line is intersecting
            // If the entity is not a line we pass it unchanged as we need an entity later on after the if-statement for its type to decide how to extend/trim
            if (intersectingEntity.Points.Count() == 2)
            {
                // A two-point polygon is a straight line. It is rebuilt with a midpoint vertex
                // between consecutive crossings. For example, a line from 0 to 10 crossed at 2 and
                // 6 becomes 0,1,2,4,6,8,10.
                var allIntersectionsSortedByDistance = intersectingPoints.Select(
                        p => new { Point = p, Distance = p.DistanceTo(intersectingEntity.Start) })
                    .OrderBy(a => a.Distance).ToArray();

                // The first and las point need to be added manually, but is in fact Entity.Start and Entity.End
                var points = new List<Point2d>();
                // Start and End are added by hand around the crossings, and the midpoints between
                // them keep each crossing on its own short segments.
                points.Add(intersectingEntity.Start);

                // Crossings are visited in order of distance from Start, so the new vertices stay
                // in order along the line.
                Point2d previousPoint = intersectingEntity.Start;
                foreach (var intersection in allIntersectionsSortedByDistance)
                {
                    points.Add(previousPoint.Center(intersection.Point));
                    points.Add(intersection.Point);
                    previousPoint = intersection.Point;
                }

                points.Add(previousPoint.Center(intersectingEntity.End));
                points.Add(intersectingEntity.End);

                // Only the geometry is replaced; layer, seam and dynamic entities are kept.
                intersectingEntity = intersectingEntity.With(null, null, new Poly2d(points), null, null);
            }

            // Returns, as a LineEntity, the first segment that contains the chosen crossing within
            // a tolerance of 0.2; splitting against that one segment cuts the entity at that
            // crossing only.
            foreach (Line2d segment in intersectingEntity.Geometry.PolygonSegments)
            {
                if (closestIntersectingPoint.IsBetween(segment.A, segment.B, 0.2))
                {
                    // The segment keeps the target's layers, seam and dynamic entities.
                    return new KeyValuePair<ContinuousEntity, Point2d>(new LineEntity(intersectingEntity.Layer,
                            intersectingEntity.SecondaryLayers, segment, intersectingEntity.Seam,
                            intersectingEntity.DynamicEntities),
                        closestIntersectingPoint);
                }
            }

            // If not and only then do we return the entity itself
            return new KeyValuePair<ContinuousEntity, Point2d>(intersectingEntity, closestIntersectingPoint);
        }

        /// <summary>
        /// Splits a clone of the entity against the target with a 0.011 tolerance, so the displayed
        /// entity is never changed. When there are two parts, the longer one counts as extended and
        /// the shorter as trimmed.
        /// </summary>
        private ContinuousEntity GetIntersectingPreviewEntity(ContinuousEntity entity,
            ContinuousEntity intersectingEntity)
        {
            // Split it up in the parts that are trimmed and extended, parts will be deleted later
            EntitySplitResult result = ((ContinuousEntity) entity.Clone()).SplitAtIntersections(intersectingEntity, 0.011);

            // There should be 2 results, or none otherwise there is no more to extend or trim and it will only return a split portion from an intersection if there is one
            if (result.Result.Count() != 2)
                return null;

            // Return the extended part for the point based on the results
            ContinuousEntity extendedEntity = result.Result.First().GetArcLength() >= result.Result.Last().GetArcLength()
                ? result.Result.First()
                : result.Result.Last();

            // The parts are told apart by reference against the first result.
            ContinuousEntity trimmedEntity = extendedEntity == result.Result.First()
                ? result.Result.Last()
                : result.Result.First();

            // For example, with parts of length 8 and 2, the preview shows the 8 part normally and
            // the 2 part when swapped; an exact tie picks the first part as extended.
            return _isSwapped ? SetupPreviewEntity(trimmedEntity) : SetupPreviewEntity(extendedEntity);
        }

        /// <summary>
        /// Same split-and-pick rule as the other overload, but the cutter is a temporary line from
        /// the cursor's curve point to the single polygon crossing found in case 2.
        /// </summary>
        private ContinuousEntity GetIntersectingPreviewEntity(ContinuousEntity entity, Point2d closestPoint,
            Point2d intersectingPoint)
        {
            var clone = (ContinuousEntity) entity.Clone();
            // The temporary cutter has an empty seam and no dynamic entities; it is only used for
            // the split.
            var line = new LineEntity(entity.Layer, entity.SecondaryLayers, closestPoint, intersectingPoint,
                Seam.EmptySeam, DynamicEntityCollection.EmptyCollection);
            EntitySplitResult result = clone.SplitAtIntersections(line, 0.011);

            if (result.Result.Count() != 2)
                return null;

            ContinuousEntity extendedEntity = result.Result.First().GetArcLength() >= result.Result.Last().GetArcLength()
                ? result.Result.First()
                : result.Result.Last();

            ContinuousEntity trimmedEntity = extendedEntity == result.Result.First()
                ? result.Result.Last()
                : result.Result.First();

            return _isSwapped ? SetupPreviewEntity(trimmedEntity) : SetupPreviewEntity(extendedEntity);
        }

        /// <summary>
        /// Replace factory for the trim case: it splits the real entity at the target with a
        /// tolerance of 0.001 and keeps the longer part, or the shorter one when the recorded swap
        /// flag is set. It returns null if the split does not give exactly two parts.
        /// </summary>
        private static Entity TrimEntity(object state)
        {
            var source = (EntityExtendTrimSource) state;
            var visualEntity = (ContinuousEntity) source.Visual.Entity;
            var intersectingEntity = (ContinuousEntity) source.Entity;

            // The first Anchor of the original is captured before the split so it can be carried
            // over to the result.
            DynamicEntity firstAnchor = visualEntity.DynamicEntities.FirstOrDefault(d => d is Anchor);

            EntitySplitResult result = visualEntity.SplitAtIntersections(intersectingEntity, 0.001);
            if (result.Result.Count() != 2)
                return null;

            ContinuousEntity entity1 = result.Result.First().GetArcLength() >= result.Result.Last().GetArcLength()
                ? result.Result.First()
                : result.Result.Last();
            ContinuousEntity entity2 = entity1 == result.Result.First() ? result.Result.Last() : result.Result.First();

            // Each part has its own anchors removed and the original's first anchor added, so the
            // result keeps exactly that one anchor plus its non-anchor dynamic entities.
            if (null != firstAnchor)
            {
                List<DynamicEntity> list1 = entity1.DynamicEntities.Where(d => !(d is Anchor)).ToList();
                list1.Add(firstAnchor);
                entity1 = entity1.With(null, null, list1.AsReadOnly(), null, null);

                List<DynamicEntity> list2 = entity2.DynamicEntities.Where(d => !(d is Anchor)).ToList();
                list2.Add(firstAnchor);
                entity2 = entity2.With(null, null, list2.AsReadOnly(), null, null);
            }

            // The swap state comes from the source object, which stored _isSwapped when the click
            // happened.
            return source.IsSwapped ? entity2 : entity1;
        }

        /// <summary>
        /// Replace factory for arcs; it uses the same ArcTo call as the preview, with the stored
        /// cursor curve point.
        /// </summary>
        private static Entity ExtendArcEntity(object state)
        {
            var source = (EntityExtendTrimSource) state;
            var visualEntity = (ArcEntity) source.Visual.Entity;
            var intersectingEntity = (ContinuousEntity) source.Entity;

            return ArcTo.GetExtendedArc(visualEntity, intersectingEntity, source.Point, ArcOutput.Full);
        }

        /// <summary>
        /// Moves one endpoint of a line onto the hit point: B when isEnd is true, otherwise A.
        /// </summary>
        private static LineEntity MakeExtendedEntity(LineEntity entity, Point2d point, bool isEnd)
        {
            Line2d geometry = isEnd ? new Line2d(entity.A, point) : new Line2d(point, entity.B);
            return entity.WithGeometry(geometry);
        }

        /// <summary>
        /// Moves the last vertex when isEnd is true and the first otherwise; all inner vertices
        /// stay unchanged.
        /// </summary>
        private static PolyEntity MakeExtendedEntity(PolyEntity entity, Point2d point, bool isEnd)
        {
            Point2d[] points = entity.Points.ToArray();
            var index = isEnd ? points.Length - 1 : 0;
            points[index] = point;
            return entity.With(null, null, new Poly2d(points), null, null);
        }

        /// <summary>
        /// Replaces the first or last control point, and rebuilds the spline with the original
        /// closed flag, layers, seam and dynamic entities.
        /// </summary>
        private static SplineEntity MakeExtendedEntity(SplineEntity entity, Point2d point, bool isEnd)
        {
            Point2d[] points = entity.ControlPoints.ToArray();
            var index = isEnd ? points.Length - 1 : 0;
            points[index] = point;
            return new SplineEntity(entity.Layer, entity.SecondaryLayers, points, entity.IsClosed,
                entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// Same endpoint rule for Bezier curves: only the first or last control point moves.
        /// </summary>
        private static BezierEntity MakeExtendedEntity(BezierEntity entity, Point2d point, bool isEnd)
        {
            Point2d[] points = entity.ControlPoints.ToArray();
            var index = isEnd ? points.Length - 1 : 0;
            points[index] = point;
            return entity.WithGeometry(new Bezier2d(points));
        }

        /// <summary>
        /// Same endpoint rule for a Bezier group, applied to its flattened control point list.
        /// </summary>
        private static BezierGroupEntity MakeExtendedEntity(BezierGroupEntity entity, Point2d point, bool isEnd)
        {
            Point2d[] points = entity.ControlPoints.ToArray();
            var index = isEnd ? points.Length - 1 : 0;
            points[index] = point;
            return entity.WithGeometry(new BezierGroup2d(points));
        }

        /// <summary>
        /// Dispatches on the runtime type; the ?? chain takes the first non-null result among the
        /// per-type overloads, so a type not listed here ends up with null.
        /// </summary>
        private static ContinuousEntity MakeExtendedEntity(ContinuousEntity entity, Point2d point, bool isEnd)
        {
            return entity.As<LineEntity, ContinuousEntity>(e => MakeExtendedEntity(e, point, isEnd)) ??
                   entity.As<PolyEntity, ContinuousEntity>(e => MakeExtendedEntity(e, point, isEnd)) ??
                   entity.As<SplineEntity, ContinuousEntity>(e => MakeExtendedEntity(e, point, isEnd)) ??
                   entity.As<BezierEntity, ContinuousEntity>(e => MakeExtendedEntity(e, point, isEnd)) ??
                   entity.As<BezierGroupEntity, ContinuousEntity>(e => MakeExtendedEntity(e, point, isEnd));
        }

        /// <summary>
        /// Replace factory for the default extend case; it reads the visual, the hit point and the
        /// end flag from the IntersectionSource.
        /// </summary>
        private static Entity MakeExtendedEntity(object state)
        {
            var source = (IntersectionSource) state;
            return MakeExtendedEntity((ContinuousEntity) source.Visual.Entity, source.Point, source.IsEnd);
        }

        /// <summary>
        /// Replace factory for a line meeting an arc; it uses the same LineToArc call as the
        /// preview.
        /// </summary>
        private static ContinuousEntity ExtendLineToArc(object state)
        {
            var source = (EntityExtendTrimSource) state;
            var visualEntity = (LineEntity) source.Visual.Entity;
            var intersectingEntity = (ArcEntity) source.Entity;

            return LineToArc.GetEntity(visualEntity, intersectingEntity, source.Point);
        }

        /// <summary>
        /// Replace factory for an open poly meeting an arc, mirroring the PolyToArc preview case.
        /// </summary>
        private static ContinuousEntity ExtendPolyToArc(object state)
        {
            var source = (EntityExtendTrimSource) state;
            var visualEntity = (PolyEntity) source.Visual.Entity;
            var intersectingEntity = (ArcEntity) source.Entity;

            return PolyToArc.GetEntity(visualEntity, intersectingEntity, source.Point);
        }

        /// <summary>
        /// Applies the edit to each entity with the same case order as GetPreviewEntities. Each
        /// case only packs its inputs into a source object and passes a static factory to
        /// PatternManager.Replace, which gets that object back as its state.
        /// </summary>
        private void ExtendVisuals(IEnumerable<EntityVisual> visuals, EntityVisual intersectingVisual,
            Point2d point)
        {
            // The base entity we are going to extend/shorten towards
            var intersectingEntity = (ContinuousEntity) intersectingVisual.Entity;
            // Convert all non-linear entities to its poly form
            Poly2d intersectingPoly = intersectingEntity.GetInterpolatedPoly(0.04);
            var intersectingPolyEntity = new PolyEntity(intersectingEntity.Layer,
                intersectingEntity.SecondaryLayers,
                intersectingPoly,
                intersectingEntity.Seam,
                intersectingEntity.DynamicEntities);

            // Uses the clicked canvas position instead of the tracked one, so the choice of
            // crossing follows the click.
            Point2d closestPoint = intersectingEntity.ClosestCurvePoint(point);

            // Materialized first, so the lazy selection query is evaluated once, before any
            // Replace runs.
            foreach (EntityVisual visual in visuals.ToArray())
            {
                var entity = visual.Entity as ContinuousEntity;

                if (null == entity) continue;

                var intersectingPoints = new List<Point2d>(entity.GetIntersectionPoints(intersectingPolyEntity, 0.001));
                if (intersectingPoints.Count >= 1)
                {
                    // The trim target is the narrowed segment or polygon from
                    // GetIntersectingEntity, while the source stores the curve point and the
                    // current swap state.
                    KeyValuePair<ContinuousEntity, Point2d> closestEntity = GetIntersectingEntity(intersectingPoints,
                        closestPoint, intersectingPolyEntity);

                    // Trimming
                    Host.PatternManager.Replace(visual.Entity,
                        new EntityExtendTrimSource(visual, closestEntity.Key, closestPoint, _isSwapped),
                        TrimEntity,
                        AddToHost);

                    continue;
                }

                // Extending
                if (entity is ArcEntity)
                {
                    // Arcs that do not cross the target are extended along their circle.
                    Host.PatternManager.Replace(visual.Entity,
                        new EntityExtendTrimSource(visual, intersectingEntity, closestPoint, _isSwapped),
                        ExtendArcEntity,
                        AddToHost);

                    continue;
                }

                // Line-to-arc and poly-to-arc keep the target as a true ArcEntity rather than its
                // polygon form.
                if (entity is LineEntity && intersectingEntity is ArcEntity)
                {
                    Host.PatternManager.Replace(visual.Entity,
                        new EntityExtendTrimSource(visual, intersectingEntity, closestPoint, _isSwapped),
                        ExtendLineToArc,
                        AddToHost);

                    continue;
                }

                if (entity is PolyEntity && intersectingEntity is ArcEntity)
                {
                    Host.PatternManager.Replace(visual.Entity,
                        new EntityExtendTrimSource(visual, intersectingEntity, closestPoint, _isSwapped),
                        ExtendPolyToArc,
                        AddToHost);

                    continue;
                }

                // We want to determine whether the closest point is at the beginning or the end of the curves
                Line2d currentVisualStartToLine = GetLineFromStart(entity);
                // End-ray logic identical to the preview path, so the applied result matches what
                // the user saw.
                Line2d currentVisualLineToEnd = GetLineFromEnd(entity);

                ICollection<Point2d> startingPoints = intersectingPoly.Intersect(currentVisualStartToLine, TestIntersection);
                ICollection<Point2d> endingPoints = intersectingPoly.Intersect(currentVisualLineToEnd, TestIntersection);

                var encodedStart = startingPoints
                    .Select(p => new { Point = p, Distance = p.DistanceTo(entity.Start) });
                var encodedEnd =
                    endingPoints.Select(p => new { Point = p, Distance = p.DistanceTo(entity.End) });

                var encodedStartArray = encodedStart.OrderBy(a => a.Distance).ToArray();
                var encodedEndArray = encodedEnd.OrderBy(a => a.Distance).ToArray();

                // Neither end reaches the target; this entity is left unchanged.
                if (encodedStartArray.Length == 0 && encodedEndArray.Length == 0) continue;

                var lowestStartDistance =
                    encodedStartArray.Length != 0 ? encodedStartArray[0].Distance : double.PositiveInfinity;
                var lowestEndDistance = encodedEndArray.Length != 0 ? encodedEndArray[0].Distance : double.PositiveInfinity;

                var infinityCheckStart = !double.IsPositiveInfinity(lowestStartDistance);
                var infinityCheckEnd = !double.IsPositiveInfinity(lowestEndDistance);

                // Normal logic; closest point is at the start so extension will happen from the start
                // When swapped closest point is at the end
                if (_isSwapped ? lowestStartDistance > lowestEndDistance : lowestStartDistance < lowestEndDistance)
                {
                    // Skip rules match the preview: unswapped, whichever side has a hit is used;
                    // swapped, both sides must have a hit.
                    if (!infinityCheckStart)
                        continue;
                }
                else if (!infinityCheckEnd)
                {
                    continue;
                }

                // If they both intersect we should extend from the closer of the two else it will extend to the only closest
                Point2d pointToBeConnectedWith = lowestStartDistance < lowestEndDistance
                    ? encodedStartArray[0].Point
                    : encodedEndArray[0].Point;

                // Swapped logic
                if (_isSwapped) pointToBeConnectedWith = lowestStartDistance > lowestEndDistance
                    ? encodedStartArray[0].Point
                    : encodedEndArray[0].Point;

                // isEnd says which end moves. For example, with a start hit at 3 and an end hit at
                // 7, unswapped gives false (the start moves to the start hit) and swapped gives
                // true (the end moves to the end hit).
                var source = new IntersectionSource(visual, pointToBeConnectedWith,
                    _isSwapped ? lowestStartDistance <= lowestEndDistance : lowestStartDistance >= lowestEndDistance);

                Host.PatternManager.Replace(visual.Entity, source, MakeExtendedEntity, AddToHost);
            }
        }

        /// <summary>
        /// A WPF ellipse centred on position: the negative half-size margin shifts it by half its
        /// size. For example, a 14×14 ellipse gets a margin of -7,-7 before the matrix transform
        /// places it.
        /// </summary>
        private static System.Windows.Shapes.Shape MakeEllipse(Point2d position, Size size)
        {
            return new Ellipse
            {
                Width = size.Width,
                Height = size.Height,
                Margin = new Thickness((-0.5)*size.Width, (-0.5)*size.Height, 0, 0),
                RenderTransform = CanvasManager.MakeMatrixTransform(position),
                SnapsToDevicePixels = true,
                Cursor = Cursors.Hand
            };
        }

        /// <summary>
        /// Draws two concentric circles at each point: a larger white one with a black outline
        /// behind a smaller one filled in the entity's stroke colour. Both are registered as
        /// handles of the visual and placed on its handle canvas.
        /// </summary>
        private void CreateIntersectionHandles(EntityVisual visual,
            IEnumerable<Point2d> intersections)
        {
            // The outer circle is 6 units wider than the default handle, which leaves a ring
            // around the inner one; both use the default width for their height, so both are
            // circles.
            var darkHandleSize = new Size(GeometryHandle.DefaultSize.Width + 6, GeometryHandle.DefaultSize.Width + 6);
            var lightHandleSize = new Size(GeometryHandle.DefaultSize.Width, GeometryHandle.DefaultSize.Width);

            foreach (Point2d point in intersections)
            {
                Shape darkEllipse = MakeEllipse(point, darkHandleSize);
                Shape lightEllipse = MakeEllipse(point, lightHandleSize);

                // Only the outer handle gets the hand-cursor shape; the drawn ellipses themselves
                // are not hit-testable.
                Shape shape = GeometryBuilders.GeometryHandleBuilder.MakeEllipseCursorShape(point, Cursors.Hand);

                darkEllipse.Fill = Brushes.White;
                darkEllipse.Stroke = Brushes.Black;
                darkEllipse.IsHitTestVisible = false;

                // The fill is bound to the path's Stroke, so the inner circle follows any later
                // change of the entity's colour.
                lightEllipse.SetBinding(Shape.FillProperty, new Binding("Stroke")
                {
                    Source = visual.Path
                });

                lightEllipse.IsHitTestVisible = false;

                var darkHandle = new IntersectionHandle(visual, point, darkEllipse, shape, darkHandleSize);
                var lightHandle = new IntersectionHandle(visual, point, lightEllipse, null, lightHandleSize);

                // The canvas manager positions each handle before the handle is added to the
                // visual.
                Host.CanvasManager.UpdateHandleDisplay(darkHandle);
                Host.CanvasManager.UpdateHandleDisplay(lightHandle);

                visual.Handles.Add(darkHandle);
                visual.Handles.Add(lightHandle);

                visual.CanvasForHandles.Children.Add(darkEllipse);
                visual.CanvasForHandles.Children.Add(lightEllipse);
            }
        }

        /// <summary>
        /// Marks the preview as current and stops the timer until the next HoverPreview restarts
        /// it.
        /// </summary>
        private void ClearUpdateStatus()
        {
            _needsUpdate = false;
            _updateTimer.Stop();
        }

        /// <summary>
        /// Rebuilds the preview at most once per HoverPreview burst: it clears old previews,
        /// hit-tests the curve under the cursor as the target, and adds a preview with a handle for
        /// each selected entity that can change.
        /// </summary>
        private void OnUpdateTimer(object sender, EventArgs e)
        {
            if (!_needsUpdate)
                return;

            // Clearing first makes the original visuals visible again, in case this pass hides a
            // different set.
            ClearPreview();

            // If nothing continuous is under the cursor, the hover preview is cleared and no new
            // previews are built.
            EntityVisual closest = FasterHitTestVisual(Host.TrackedPosition);
            if (null == closest || !IsContinuous(closest))
            {
                ClearHoverPreview();
                ClearUpdateStatus();
                return;
            }

            // The target is excluded, so an entity is never extended against itself.
            IEnumerable<EntityVisual> visuals = Host.Visuals.SelectedInteractable.Where(IsLegalEntity).Except(new[] {closest});

            // ToArray runs the lazy iterator in full, including its Hide calls, before the preview
            // visuals are added.
            foreach (KeyValuePair<ContinuousEntity, Point2d> entity in GetPreviewEntities(visuals, closest).ToArray())
            {
                EntityVisual previewEntity = AddPreviewEntity(entity.Key);
                previewEntity.ShowHandles();
                // Create a handle where the tail of the line should be
                CreateIntersectionHandles(previewEntity, new[] {entity.Value});
            }

            ClearUpdateStatus();
        }

        /// <summary>
        /// Called on every mouse move. Stopping and restarting the timer restarts the 50 ms
        /// interval, so the preview is rebuilt only after the pointer has paused.
        /// </summary>
        protected override void HoverPreview(ProfileData data)
        {
            _needsUpdate = true;
            _updateTimer.Stop();
            _updateTimer.Start();
        }

        /// <summary>
        /// Besides removing preview entities, it shows again the selected continuous visuals that
        /// GetPreviewEntities hid and hides their handles.
        /// </summary>
        protected override void ClearPreview()
        {
            base.ClearPreview();

            foreach (EntityVisual visual in Host.Visuals.SelectedInteractable.Where(IsContinuous).ToList()
            )
            {
                visual.Show();
                visual.HideHandles(true);
            }
        }

        public override void Cancel(ProfileData data)
        {
            // Previews exist only when something is selected, so clearing is skipped otherwise.
            if (Host.Visuals.SelectedInteractable.Any())
                ClearPreview();

            base.Cancel(data);
        }


        #region Profiles

        /// <summary>
        /// Click handler: needs a selection and a continuous entity under the click as target. It
        /// applies the edit to every other legal selected entity, recorded as one undo step.
        /// </summary>
        private void ExtendAndTrim(ProfileData data)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
                return;

            // An empty rejection list is passed to HitTestVisual, so the topmost visual at the
            // click is used.
            Point clickedPosition = Host.ClickedPoint;
            var rejectedEntities = new List<EntityVisual>();
            EntityVisual clickedVisual = Host.HitTestVisual(clickedPosition, rejectedEntities);
            if (null == clickedVisual)
                return;

            if (!(clickedVisual.Entity is ContinuousEntity)) return;

            IEnumerable<EntityVisual> selected = Host.Visuals.SelectedInteractable.Where(IsLegalEntity)
                .Except(new[] {clickedVisual});

            // Everything ExtendVisuals replaces falls between Record and Stop, so one undo reverts
            // the whole click.
            Host.UndoRedo.Record(PreviewVisuals);
            ExtendVisuals(selected, clickedVisual, Host.CanvasManager.GetPosition(clickedPosition));
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ExtendUndoHeader);

            // Queued on the dispatcher rather than called directly, so it runs after the current
            // input handling has finished.
            Host.Dispatcher.BeginInvoke((Action) ClearPreview);
        }

        /// <summary>
        /// Pressing Ctrl switches to the swapped mode and asks for a fresh preview, so the display
        /// changes without moving the mouse.
        /// </summary>
        private void EnableSwapping(ProfileData data)
        {
            _isSwapped = true;
            HoverPreview(null);
        }

        /// <summary>
        /// Releasing Ctrl goes back to normal mode and refreshes the preview in the same way.
        /// </summary>
        private void DisableSwapping(ProfileData data)
        {
            _isSwapped = false;
            HoverPreview(null);
        }

        /// <summary>
        /// Maps each action id to its input bindings, then appends the base tool's bindings for the
        /// same id.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == ExtendId)
            {
                yield return new MouseProfile(
                    ExtendId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released);

                // A second click binding with one Ctrl key held, so a click also applies the edit
                // while swapping is active.
                yield return new ModifierMouseProfile(
                    ExtendId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] {Key.LeftCtrl, Key.RightCtrl},
                    ModifierKeyState.One);
            }

            // Swapping follows either Ctrl key: key down enables it and key up disables it.
            if (id == EnableSwappingId)
            {
                yield return new KeyProfile(
                    EnableSwappingId,
                    Key.LeftCtrl,
                    KeyState.Down);

                yield return new KeyProfile(
                    EnableSwappingId,
                    Key.RightCtrl,
                    KeyState.Down);
            }

            if (id == DisableSwappingId)
            {
                yield return new KeyProfile(
                    DisableSwappingId,
                    Key.LeftCtrl,
                    KeyState.Up);

                yield return new KeyProfile(
                    DisableSwappingId,
                    Key.RightCtrl,
                    KeyState.Up);
            }

            // Adds a mouse-move binding with Ctrl held, so the preview keeps updating while
            // swapping is active.
            if (id == HoverPreviewId)
            {
                yield return new ModifierMouseProfile(
                    HoverPreviewId,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }

            foreach (Profile profile in base.GetProfiles(id)) yield return profile;
        }

        /// <summary>
        /// Returns this tool's handlers for its three ids and defers every other id to the base
        /// tool.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == ExtendId) return ExtendAndTrim;
            if (id == EnableSwappingId) return EnableSwapping;
            if (id == DisableSwappingId) return DisableSwapping;

            return base.GetAction(id);
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.ExtendTool;

        public override string Description => Quaneren.Presentation.Core.Properties.Resources.ExtendToolDescription;

        /// <summary>
        /// Lists this tool's ids ahead of the base tool's.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return ExtendId;
                yield return EnableSwappingId;
                yield return DisableSwappingId;

                foreach (string a in base.ActionIds) yield return a;
            }
        }
        #endregion

        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            // The received arguments are replaced by a new instance built with true before the
            // base handler runs.
            e = new CloseToolEventArgs(true);
            base.OnCloseRequested(e);
        }
    }
}
