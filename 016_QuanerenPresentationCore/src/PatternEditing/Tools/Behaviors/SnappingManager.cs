/*
 * Snaps a dragged handle, or a dragged selection, to nearby targets in the pattern editor and
 * commits the result as an undoable edit. Enable collects the candidate targets for the chosen
 * scheme into _snappingHandles: existing snap-capable handles, intersection points, tangent and
 * perpendicular points, and guides. It hides the other handles and adds overlay shapes for the
 * generated targets. While the pointer moves, Snap either moves the dragged handle or shifts the
 * canvas transform toward the nearest target. The Commit methods then replace entities through
 * PatternManager inside one undo record. Disable restores handle visibility, removes the overlays
 * and clears the target list, so Enable must run before Snap or GetNearestHandle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class SnappingManager
    {
        private readonly IToolHost _host;
        private readonly VisualInstance _visualInstance;
        private readonly HandleInstance _handleInstance;
        /// <summary>
        /// Set only by Enable and reset to null by Disable. It is materialised once so that the
        /// overlay shapes added in Enable are the same instances removed in Disable.
        /// </summary>
        private ReadOnlyCollection<IVisualHandle> _snappingHandles;
        /// <summary>
        /// Becomes true on the first entity-snap move, so the selected visuals' paths are removed
        /// only once per drag. CommitEntitySnapping clears it.
        /// </summary>
        private bool _isMoving;

        public SnappingManager(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance)
        {
            // Any null dependency throws NullReferenceException instead of failing later at first
            // use.
            if (host == null || visualInstance == null || handleInstance == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _host = host;
            _visualInstance = visualInstance;
            _handleInstance = handleInstance;
            // Starting at None makes Disable a no-op until Enable has succeeded.
            Scheme = SnappingScheme.None;
        }

        private static Boolean CanSnap(IVisualHandle handle)
        {
            return handle.CanSnap;
        }

        private static IEnumerable<IVisualHandle> AllHandles(EntityVisual visual)
        {
            return visual.Handles;
        }

        /// <summary>
        /// Compares by reference, so the handle being dragged can never become its own snap target.
        /// </summary>
        private Boolean NotHandleInstance(IVisualHandle handle)
        {
            return !ReferenceEquals(handle, _handleInstance.Handle);
        }

        private static Boolean NotGuide(IVisualHandle handle)
        {
            return !(handle is GuideVisual);
        }

        /// <summary>
        /// Gathers entity–entity intersections (only when the editor setting allows them),
        /// entity–guide intersections and guide–guide intersections, then merges near-duplicates.
        /// </summary>
        private static IEnumerable<Point2d> GetIntersectionPoints(IToolHost host, params EntityVisual[] excludedVisuals)
        {
            const Double intersectionTolerance = 0.001;
            List<Point2d> intersections = new List<Point2d>(100);
            // The excluded visuals, normally the one being edited, are left out so their own
            // geometry produces no targets. Only continuous entities take part.
            ReadOnlyCollection<ContinuousEntity> interactables = host.Visuals.Interactable.Except(excludedVisuals).Select(v => v.Entity).OfType<ContinuousEntity>().ToList().AsReadOnly();
            List<ContinuousEntity> remainingInteractables = interactables.ToList();

            foreach (ContinuousEntity interactable1 in interactables)
            {
                if (host.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingSnapPointsFromElementIntersections)
                {
                    ContinuousEntity entity1 = interactable1;
                    // remainingInteractables loses each entity after its turn, so every unordered
                    // pair is tested once. With A, B, C: A is tested against B and C, B against C,
                    // and C against nothing.
                    foreach (ContinuousEntity interactable2 in remainingInteractables.Where(e => !ReferenceEquals(entity1, e)))
                    {
                        List<Point2d> curveIntersections = entity1.GetIntersectionPoints(interactable2, intersectionTolerance).ToList();
                        if (curveIntersections.Count > 0)
                        {
                            intersections.AddRange(curveIntersections);
                        }
                    }
                }

                remainingInteractables.Remove(interactable1);

                // Guide intersections with each entity are added whatever the intersection setting
                // says.
                intersections.AddRange(host.Guides.SelectMany(g => g.GetIntersections(host, interactable1)));
            }

            // Each guide is paired with every other guide in both directions, so the same point
            // can appear twice; Distinct below merges such repeats.
            foreach (GuideVisual guide in host.Guides)
            {
                GuideVisual[] visibleGuides = host.Guides.Where(g => !ReferenceEquals(g, guide)).ToArray();
                intersections.AddRange(visibleGuides.SelectMany(g => g.GetIntersections(host, guide)));
            }

            // Points are compared with a Point2dComparer built from the same 0.001 tolerance used
            // for the intersection tests.
            return intersections.Distinct(new Point2dComparer(new PositiveDouble(intersectionTolerance)));
        }

        private static SnappableHandle MakeSnappableHandle(IToolHost host, Point2d point)
        {
            // A cross-shaped overlay at the point, drawn with the named start-handle brushes at
            // the default handle size.
            Shape shape = GeometryHandleBuilder.MakeCrossShape(GeometryHandle.DefaultSize, point, host, "StartHandleFillBrush", "StartHandleStrokeBrush");

            return new SnappableHandle(point, shape, GeometryHandle.DefaultSize);
        }

        public static IEnumerable<IVisualHandle> MakeIntersectionHandles(IToolHost host, params EntityVisual[] excludedVisuals)
        {
            return GetIntersectionPoints(host, excludedVisuals).Select(p => MakeSnappableHandle(host, p));
        }

        private static Line2d GetLineSegmentFromLine(LineEntity entity, IVisualHandle handle)
        {
            // Returns the segment with the fixed endpoint as A and the dragged end as B. If the
            // handle sits at A, the result is (B, A). Otherwise it is (A, B).
            return !handle.Point.IsWithinCircle(entity.A, 0.001) ? new Line2d(entity.A, entity.B) : new Line2d(entity.B, entity.A);
        }

        private static Line2d GetLineSegmentFromPoly(PolyEntity entity, IVisualHandle handle)
        {
            Poly2d polyGeometry = entity.Geometry;
            // A is the neighbouring vertex and B is the handle's vertex. The next vertex is used
            // when there is one, and the previous vertex for the last point. An index that matches
            // neither case ends in InvalidOperationException.
            Int32 index = polyGeometry.IndexOf(handle.Point);
            if (index >= 0 && index < polyGeometry.Count - 1) {
                return new Line2d(polyGeometry[index + 1], polyGeometry[index]);
            }

            if (index == polyGeometry.Count - 1) {
                return new Line2d(polyGeometry[index - 1], polyGeometry[index]);
            }

            throw new InvalidOperationException();
        }

        private static Line2d? GetLineSegment(EntityVisual visual, IVisualHandle handle)
        {
            // The ?? chain tries a line first, then a poly. Any other entity type yields null.
            return visual.Entity.As<LineEntity, Line2d?>(e => GetLineSegmentFromLine(e, handle)) ?? visual.Entity.As<PolyEntity, Line2d?>(e => GetLineSegmentFromPoly(e, handle));
        }

        private static Point2d? GetConicCenter(Entity entity)
        {
            return entity.As<CircleEntity, Point2d?>(e => e.Center) ?? entity.As<ArcEntity, Point2d?>(e => e.Center);
        }

        private static Double? GetConicRadius(Entity entity)
        {
            return entity.As<CircleEntity, Double?>(e => e.Radius) ?? entity.As<ArcEntity, Double?>(e => e.Radius);
        }

        /// <summary>
        /// A tangent from an outside point p to a circle (centre c, radius r) touches it where a
        /// circle around p of radius sqrt(|pc|² − r²) crosses the conic. For |pc| = 5 and r = 3
        /// that radius is 4, which gives two tangent points. For an arc, only crossings on the arc
        /// itself come back.
        /// </summary>
        private static IEnumerable<IVisualHandle> GetTangentIntersectionHandles(IToolHost host, EntityVisual visual, Point2d center)
        {
            Point2d? conicCenter = GetConicCenter(visual.Entity);
            Double? conicRadius = GetConicRadius(visual.Entity);
            
            if (conicCenter is Point2d c && conicRadius is Double r) {
                ContinuousEntity entity = (ContinuousEntity)visual.Entity;
                Line2d offsetLine = new Line2d(center, c);
                Double discriminant = offsetLine.Length * offsetLine.Length - r * r;

                // A zero or negative value means p lies on or inside the circle, so there is no
                // tangent point.
                if (discriminant <= 0) {
                    yield break;
                }

                Double innerRadius = Math.Sqrt(discriminant);
                if (double.IsNaN(innerRadius) || double.IsPositiveInfinity(innerRadius)) {
                    yield break;
                }

                // This circle is built only to be intersected with the conic and is never added to
                // the pattern.
                CircleEntity innerCircle = new CircleEntity(new Layer(), new List<Layer>().AsReadOnly(), new Circle2d(center, innerRadius), new Seam(new Layer(), 1, SeamStyle.Extend), new DynamicEntityCollection().AsReadOnly());
                IEnumerable<Point2d> intersectionPoints = entity.GetIntersectionPoints(innerCircle, 0.001);

                foreach (Point2d intersection in intersectionPoints) {
                    yield return MakeSnappableHandle(host, intersection);
                }
            }
        }

        public static IEnumerable<IVisualHandle> MakeTangentHandles(IToolHost host, IVisualHandle handle)
        {
            // A null handle yields no targets.
            if (handle == null)
            {
                return new IVisualHandle[0];
            }

            Line2d? line = GetLineSegment(handle.Visual, handle);

            if (line is Line2d l)
            {
                // Tangents are measured from the segment's fixed endpoint, so the dragged end can
                // snap to where the segment would touch a circle or arc.
                return host.Visuals.Interactable.SelectMany(v => GetTangentIntersectionHandles(host, v, l.A));
            }
            
            return new IVisualHandle[0];
        }

        private static Point2d? GetPerpendicularPointFromLine(LineEntity entity, Point2d point)
        {
            Point2d result = entity.Geometry.Perpendicular(point);
            // The foot of the perpendicular is kept only when the line's IsCloseEnough check
            // accepts it within 0.001. Otherwise null is returned.
            return entity.Geometry.IsCloseEnough(result, 0.001) ? result : (Point2d?)null;
        }

        private static Point2d? GetPerpendicularPointFromPoly(PolyEntity entity, Point2d point)
        {
            Poly2d geometry = entity.Geometry;
            // Only the segment closest to the point is tested. An index of −1 means no segment was
            // found.
            Int32 index = geometry.ClosestSegment(point);

            if (index == -1) {
                return null;
            }

            Line2d segment = geometry.GetSegment(index);
            Point2d result = segment.Perpendicular(point);
            return segment.IsCloseEnough(result, 0.001) ? result : (Point2d?)null;
        }

        /// <summary>
        /// Targets are the perpendicular feet dropped from the fixed endpoint onto other line and
        /// poly visuals and onto guide lines. Snapping to one makes the edited segment
        /// perpendicular to that element.
        /// </summary>
        public static IEnumerable<IVisualHandle> MakePerpendicularHandles(IToolHost host, IVisualHandle handle)
        {
            if (handle == null)
            {
                yield break;
            }

            Line2d? line = GetLineSegment(handle.Visual, handle);

            if (!line.HasValue)
            {
                yield break;
            }

            // The handle's own visual is skipped, and feet that fail the closeness check are
            // filtered out.
            IEnumerable<Point2d?> intersectionPoints1 = host.Visuals.Interactable.Where(v => !ReferenceEquals(v, handle.Visual)).Select(v => v.Entity.As<LineEntity, Point2d?>(e => GetPerpendicularPointFromLine(e, line.Value.A)) ?? v.Entity.As<PolyEntity, Point2d?>(e => GetPerpendicularPointFromPoly(e, line.Value.A))).Where(p => p != null);

            // Guides contribute only the line entities they generate; circular guides add no
            // perpendicular points.
            IEnumerable<Point2d?> secondaryIntersectionPoints = host.Guides.Select(g => g.MakeEntities(host).OfType<LineEntity>()).SelectMany(entities => entities.ToList(), (entities, entity) => GetPerpendicularPointFromLine(entity, line.Value.A)).Where(p => p != null);
            IEnumerable<Point2d?> intersectionPoints = intersectionPoints1.Concat(secondaryIntersectionPoints);

            foreach (Point2d? intersectionPoint in intersectionPoints)
            {
                // Value cannot throw here, because null points were filtered out above.
                yield return MakeSnappableHandle(host, intersectionPoint.Value);
            }
        }

        public Boolean Enable(SnappingScheme scheme)
        {
            // Returns false, leaving Scheme unchanged, when nothing is being dragged or no scheme
            // is requested.
            if (_handleInstance.Handle == null || scheme == SnappingScheme.None)
            {
                return false;
            }

            EntityVisual visual = _handleInstance.Handle.Visual;
            // First every handle except the dragged one is hidden. Targets are then revealed one
            // by one by GetNearestHandle as the pointer comes near.
            IVisualHandle[] activeHandles = _host.Visuals.Interactable.SelectMany(AllHandles).Where(NotHandleInstance).ToArray();

            foreach (IVisualHandle handle in activeHandles)
            {
                handle.Hide();
            }

            if (scheme == SnappingScheme.Entity)
            {
                // In entity mode the selected visuals move together, so their own handles are
                // removed from the targets. Handle mode instead drops the handles that
                // GeometryHandleSnappingRules judges impractical and adds tangent and
                // perpendicular targets.
                _snappingHandles = activeHandles.Where(CanSnap).Except(_host.Visuals.SelectedInteractable.SelectMany(AllHandles)).Concat(MakeIntersectionHandles(_host, visual)).Concat(_host.Guides).ToList().AsReadOnly();
            }
            else
            {
                IEnumerable<GeometryHandle> impracticalHandles = GeometryHandleSnappingRules.GetImpracticalHandles(visual, _handleInstance.Handle);
                _snappingHandles = activeHandles.Where(CanSnap).Except(impracticalHandles).Concat(MakeIntersectionHandles(_host, visual)).Concat(MakeTangentHandles(_host, _handleInstance.Handle)).Concat(MakePerpendicularHandles(_host, _handleInstance.Handle)).Concat(_host.Guides).ToList().AsReadOnly();
            }

            // Guides are skipped and stay visible. Every other target starts hidden, has its
            // display refreshed, and gets its overlay shape added if it was generated.
            foreach (IVisualHandle handle in _snappingHandles.Where(NotGuide))
            {
                handle.Hide();
                _host.CanvasManager.UpdateHandleDisplay(handle);

                if (handle is SnappableHandle h)
                {
                    _host.AddCanvasOverlay(h.Shape);
                }
            }

            foreach (EntityVisual expandingVisual in _host.Visuals.Interactable)
            {
                expandingVisual.ShowHandles();
            }

            switch (scheme)
            {
                case SnappingScheme.Handle:
                    // Handle mode snaps at once to LastPoint, so the handle jumps to a target as
                    // soon as snapping begins.
                    SnapHandleToHandle(LastPoint);
                    Scheme = scheme;
                    return true;
                case SnappingScheme.None:
                case SnappingScheme.Entity:
                    Scheme = scheme;
                    return true;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scheme));
            }
        }

        public void Disable(Boolean restorePosition)
        {
            // Repeated calls, or a call before Enable, do nothing.
            if (Scheme == SnappingScheme.None)
            {
                return;
            }

            Scheme = SnappingScheme.None;

            foreach (EntityVisual visual in _host.Visuals.Interactable)
            {
                // Handles are hidden, then regular handles are shown again while snapping-only
                // handles stay hidden.
                visual.HideHandles(true);

                foreach (GeometryHandle handle in visual.Handles.ToArray())
                {
                    if (SnappingHandle.Is(handle))
                    {
                        handle.Hide();
                        continue;
                    }

                    handle.Show();
                }
            }

            if (restorePosition)
            {
                // Moves the dragged handle back to LastPoint, converted from view to canvas
                // coordinates, undoing the preview snap.
                _handleInstance.Handle.InvokeVisualMutator(_host.CanvasManager.GetPosition(LastPoint));
            }

            // Removes only the overlays that Enable added for generated targets.
            foreach (SnappableHandle snappableHandle in _snappingHandles.OfType<SnappableHandle>())
            {
                _host.RemoveCanvasOverlay(snappableHandle.Shape);
            }

            _snappingHandles = null;
        }

        private static void HighlightBreakHandle(IVisualHandle handle, Boolean isHighlighted)
        {
            // Only geometry handles with attached handles are affected. Each attached BreakHandle
            // is tinted green while highlighted and has its saved brushes restored otherwise.
            if (!(handle is GeometryHandle geometryHandle) || geometryHandle.AttachedHandles == null)
            {
                return;
            }

            IEnumerable<GeometryHandle> attachedBreakHandles = geometryHandle.AttachedHandles.Where(h => h is BreakHandle);
            IEnumerable<GeometryHandle> breakHandles = attachedBreakHandles.ToList();
            foreach (GeometryHandle breakHandle in breakHandles)
            {
                if (isHighlighted)
                {
                    breakHandle.SetFill(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 60, 140, 100)));
                    breakHandle.SetStroke(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0, 255, 0)));
                    continue;
                }

                breakHandle.RestoreFill();
                breakHandle.RestoreStroke();
            }
        }

        /// <summary>
        /// Distances are measured in view units between the pointer and each target's view
        /// position. Beyond the Visibility tolerance a target is hidden, except guides. Within it
        /// the target is shown. Within the Snapping tolerance the closest target wins. With
        /// Visibility 20 and Snapping 8, targets at 5 and 12 are both shown and the one at 5 is
        /// returned.
        /// </summary>
        public IVisualHandle GetNearestHandle(Point point)
        {
            IVisualHandle nearestHandle = null;
            Double nearestDistance = Double.PositiveInfinity;

            foreach (IVisualHandle handle in _snappingHandles)
            {
                Vector delta = point - _host.CanvasManager.GetViewPosition(handle.Point);

                if (delta.Length > _host.SnappingTolerances.Visibility)
                {
                    if (NotGuide(handle))
                    {
                        handle.Hide();
                    }

                    continue;
                }

                handle.Show();

                if (delta.Length <= _host.SnappingTolerances.Snapping && delta.Length < nearestDistance)
                {
                    nearestHandle = handle;
                    nearestDistance = delta.Length;

                    HighlightBreakHandle(handle, true);
                }
                else
                {
                    HighlightBreakHandle(handle, false);
                }
            }

            return nearestHandle;
        }

        private static ContinuousEntity GetClosestGuideEntity(IToolHost host, Point point)
        {
            Point2d canvasPoint = host.CanvasManager.GetPosition(point);
            // The tolerance is divided by the zoom factor, so it stays a fixed on-screen distance
            // as the view zooms.
            Double tolerance = GeometryHandle.Tolerance * 2 / host.CanvasManager.ZoomFactor;

            Double currentDistance = Double.MaxValue;
            ContinuousEntity nearestEntity = null;

            foreach (GuideVisual guide in host.Guides)
            {
                foreach (ContinuousEntity entity in guide.MakeEntities(host))
                {
                    // Only line and circle pieces of guides are measured. Other shapes give null
                    // and are skipped.
                    Double? distance = entity.As<LineEntity, Double?>(e => e.Geometry.DistanceTo(canvasPoint)) ?? entity.As<CircleEntity, Double?>(e => e.Geometry.DistanceTo(canvasPoint));

                    // A strict comparison keeps the first of two equally distant pieces.
                    if (distance == null || distance > tolerance || distance >= currentDistance)
                    {
                        continue;
                    }
                    
                    nearestEntity = entity;
                    currentDistance = distance.Value;
                }
            }

            return nearestEntity;
        }

        public static Point2d? GetNearestGuidePoint(IToolHost host, Point point)
        {
            Point2d canvasPoint = host.CanvasManager.GetPosition(point);
            ContinuousEntity nearestEntity = GetClosestGuideEntity(host, point);

            // Returns the closest point on the nearest guide piece, or null when no guide is
            // within tolerance.
            return nearestEntity?.ClosestCurvePoint(canvasPoint);
        }

        private Point2d GetTargetPoint(Point point)
        {
            IVisualHandle nearestHandle = GetNearestHandle(point);

            // The order of precedence is snap target first, then guide curve, then the raw pointer
            // position in canvas coordinates.
            return nearestHandle?.Point ?? GetNearestGuidePoint(_host, point) ?? _host.CanvasManager.GetPosition(point);
        }

        private void SnapHandleToHandle(Point point)
        {
            _handleInstance.Handle.InvokeVisualMutator(GetTargetPoint(point));
        }

        private void SnapEntitiesToHandle(Point point)
        {
            // The offset that would bring the dragged handle onto the target. The selection is
            // previewed by shifting the canvas transform, not by changing entities.
            Point2d translation = GetTargetPoint(point) - _handleInstance.Handle.Point;

            if (!_isMoving)
            {
                _isMoving = true;

                foreach (EntityVisual selectedVisual in _host.Visuals.SelectedInteractable)
                {
                    // Removes the paths of the selected visuals on the first move only.
                    // CommitEntitySnapping rebuilds them or replaces the visuals.
                    _host.RemovePath(selectedVisual);
                }
            }

            CanvasManager.SetPosition(_host.CanvasManager.Transform, translation);
        }

        public void Snap(Point point, Vector delta)
        {
            // The delta argument plays no part; only the pointer position and the active scheme
            // decide the result.
            switch (Scheme)
            {
                case SnappingScheme.None:
                    return;
                case SnappingScheme.Handle:
                    SnapHandleToHandle(point);
                    return;
                case SnappingScheme.Entity:
                    SnapEntitiesToHandle(point);
                    return;
            }
        }

        /// <summary>
        /// Callback for PatternManager.Replace. It builds the modified entity from the handle and
        /// target point carried in the state object.
        /// </summary>
        private static Entity MakeEntity(Object state)
        {
            HandlePointSource source = (HandlePointSource)state;

            return source.Handle.InvokeEntityCreator(source.Point);
        }

        private void AddToHost(Object state, Entity entity)
        {
            HandlePointSource source = (HandlePointSource)state;

            // Updates the shared VisualInstance so the tool keeps referring to the replacement
            // visual.
            _visualInstance.Visual = _host.ReplaceVisual(source.Visual, entity, true);
        }

        public void Commit(Point point)
        {
            EntityVisual visual = _handleInstance.Handle.Visual;
            // Uses the raw pointer position with no snapping. Record and Stop wrap the change into
            // one undo step.
            Point2d targetPoint = _host.CanvasManager.GetPosition(point);
            HandlePointSource source = new HandlePointSource(visual, targetPoint, _handleInstance.Handle);

            _host.UndoRedo.Record();
            _host.PatternManager.Replace(visual.Entity, source, MakeEntity, AddToHost);
            _host.UndoRedo.Stop(Resources.GeometryModifiedUndoHeader);
        }

        public void CommitHandleSnapping(Point point)
        {
            EntityVisual visual = _handleInstance.Handle.Visual;
            // The target comes from the host's last tracked position passed through the same
            // snapping precedence. Disable(false) afterwards leaves the handle at the committed
            // place instead of moving it back to LastPoint.
            Point2d targetPoint = GetTargetPoint(_host.LastTrackedPosition);
            HandlePointSource handlePointSource = new HandlePointSource(visual, targetPoint, _handleInstance.Handle);

            _host.UndoRedo.Record();
            _host.PatternManager.Replace(visual.Entity, handlePointSource, MakeEntity, AddToHost);
            _host.UndoRedo.Stop(Resources.GeometryModifiedUndoHeader);

            Disable(false);
        }

        private static Entity MakeDisplacedEntity(Object state)
        {
            HandlePointSource source = (HandlePointSource)state;
            Entity result = source.Visual.Entity.Clone();
            Transform2d transform = new Transform2d();

            // Here source.Point carries the displacement, not a position. The clone is translated
            // by that vector.
            transform.Translate(source.Point);
            result.Transform(transform);

            return result;
        }

        public void CommitEntitySnapping()
        {
            // The displacement is read before Disable and ResetTransform run.
            Point2d displacement = _host.CanvasManager.Displacement;
            Disable(false);
            _isMoving = false;
            _host.CanvasManager.ResetTransform();

            // A move shorter than 0.001 makes no edit; only the paths removed during the drag are
            // rebuilt.
            if (displacement.Abs() < 0.001)
            {
                _host.RebuildPaths();
                return;
            }

            // The sources are fixed with ToArray before any ReplaceVisual call, and all
            // replacements share one undo step.
            HandlePointSource[] sources = _host.Visuals.SelectedInteractable.Select(v => new HandlePointSource(v, displacement, _handleInstance.Handle)).ToArray();

            _host.UndoRedo.Record();
            
            foreach (HandlePointSource source in sources)
            {
                _host.PatternManager.Replace(source.Visual.Entity, source, MakeDisplacedEntity, AddToHost);
            }

            _host.UndoRedo.Stop(Resources.GeometryModifiedUndoHeader);
        }

        public SnappingScheme Scheme { get; private set; }

        /// <summary>
        /// A pointer position in view coordinates, set by the caller. Enable in Handle mode snaps
        /// to it, and Disable(true) restores the handle to it.
        /// </summary>
        public Point LastPoint { get; set; }
    }
}
