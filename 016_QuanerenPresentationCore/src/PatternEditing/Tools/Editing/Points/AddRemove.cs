/*
 * Implements an interactive point-editing tool for pattern contours. Clicking a selected contour
 * inserts a vertex at a projected click position, and clicking a vertex handle removes it.
 * Dragging a marquee either removes every supported vertex inside it or joins two lines that meet
 * at a shared end. Mouse input reaches the tool through six action ids, each bound to a mouse
 * profile and mapped to a handler by GetAction. Edits go through Host.PatternManager with a state
 * object and a producer callback (MakeEntityWithPoint, RemovePoints or MakeLineFromTwo), and every
 * edit finishes in AddToHost, which updates visuals and resets the tool's shared hit-test state.
 * Mouse moves drive hover feedback, either a highlighted handle or a single preview dot, and each
 * must be cleared before the next is drawn.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points
{
    /// <summary>
    /// Owns the mouse handlers plus the visual and handle instances it shares with its selection
    /// behaviors; the constructor sets handle cursors and adds the marquee overlay, and Cleanup
    /// undoes both.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class AddRemove : BehaviorTool
    {
        /// <summary>
        /// Action ids returned by ActionIds; GetAction and GetProfiles match them by string
        /// equality, so each must stay distinct.
        /// </summary>
        public static readonly string AddRemoveId = "AddRemove";
        public static readonly string LiveTrackId = "LiveTrack";
        public static readonly string SelectId = "Select";
        public static readonly string DeselectId = "Deselect";
        public static readonly string MarqueeResizeId = "MarqueeResize";
        public static readonly string MarqueeSelectId = "MarqueeSelect";

        /// <summary>
        /// Last hit-test visual, passed to the Multiselect, SelectLinked and MarqueeSelect
        /// behaviors so they read the same object; AddToHost sets it back to null after each edit.
        /// </summary>
        private readonly VisualInstance _visualInstance;
        /// <summary>
        /// Handles acquired by a click on a vertex; AddToHost clears them after an edit.
        /// </summary>
        private readonly HandleInstance _handleInstance;
        /// <summary>
        /// Kept so MarqueeResize can switch the generic marquee behavior off while this tool's own
        /// marquee is removing points.
        /// </summary>
        private readonly MarqueeSelect _marqueeSelect;
        /// <summary>
        /// Its Path is added as an overlay in the constructor and removed in Cleanup.
        /// </summary>
        private readonly EllipticalSelectionMarquee _marquee = new EllipticalSelectionMarquee();
        /// <summary>
        /// Handle currently recoloured by LiveTrack, or null; ClearLiveTrackingHandle uses it to
        /// restore that handle's fill and stroke.
        /// </summary>
        private GeometryHandle _lastTrackedHandle;
        /// <summary>
        /// Removal action for the one preview dot; it holds only one, so a new preview must come
        /// after ClearPreviewPoint or the earlier dot stays on the canvas.
        /// </summary>
        private Action _clearPreviewPoint;

        public AddRemove(IToolHost host, Branch branch)
          : base(host, branch)
        {
            // Both instances use the host's sticky interval and are handed to the behaviors below,
            // which then work on these same objects.
            _visualInstance = new VisualInstance(host.StickyInterval);
            _handleInstance = new HandleInstance(host.StickyInterval);
            _marqueeSelect = new MarqueeSelect(host, _visualInstance, _handleInstance);
            // Live mode is on from the start; MarqueeResize draws this tool's marquee only while
            // it is true.
            IsLive = true;
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, _visualInstance));
            InitializeBehavior(new SelectLinked(host, _visualInstance));
            InitializeBehavior(_marqueeSelect);
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Remove(host));
            host.AddOverlay(_marquee.Path);
            // Passing false sets the Hand cursor on every supported handle; Cleanup passes true to
            // restore them.
            SetupHandleCursor(false);
        }

        /// <summary>
        /// Covers handles of all interactable visuals, not only selected ones, and skips handles
        /// IsSupported rejects; show true restores each cursor, false sets Hand.
        /// </summary>
        private void SetupHandleCursor(bool show)
        {
            foreach (var handle in Host.Visuals.Interactable.SelectMany(v => v.Handles).Where(IsSupported))
                if (show)
                    handle.RestoreCursor();
                else
                    handle.SetCursor(Cursors.Hand);
        }

        /// <summary>
        /// Inserting at segment + 1 puts the point between vertices segment and segment + 1; a
        /// line's two-point poly with segment 0 becomes a three-point PolyEntity that keeps the
        /// layers, seam and dynamic entities.
        /// </summary>
        private static Entity GetReplacementEntity(LineEntity entity, Poly2d poly, int segment, Point2d point)
        {
            var newPoly = poly.Clone();
            newPoly.Insert(segment + 1, point);
            return new PolyEntity(entity.Layer, entity.SecondaryLayers, newPoly, entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// Inserts into a clone and copies the entity with the new geometry, so the poly passed in
        /// is not modified.
        /// </summary>
        private static Entity GetReplacementEntity(PolyEntity entity, Poly2d poly, int segment, Point2d point)
        {
            var newPoly = poly.Clone();
            newPoly.Insert(segment + 1, point);
            return entity.With(geometry: new Poly2d(newPoly));
        }

        /// <summary>
        /// Works on control points rather than the interpolated poly: the closest control segment
        /// is found again for the point, the point becomes a new control point there, and IsClosed
        /// is kept.
        /// </summary>
        private static Entity GetReplacementEntity(SplineEntity entity, Point2d point)
        {
            var poly = new Poly2d(entity.ControlPoints);
            int segment = poly.ClosestSegment(point);
            poly.Insert(segment + 1, point);
            return new SplineEntity(entity.Layer, entity.SecondaryLayers, poly, entity.IsClosed, entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// A single Bezier is turned into a group so WithClosestCurvePoint can add a curve point at
        /// the given position.
        /// </summary>
        private static Entity GetReplacementEntity(BezierEntity entity, Point2d point)
        {
            return new BezierGroupEntity(entity.Layer, entity.SecondaryLayers, new BezierGroup2d(entity.Geometry).WithClosestCurvePoint(point), entity.Seam, entity.DynamicEntities);
        }

        private static Entity GetReplacementEntity(BezierGroupEntity entity, Point2d point)
        {
            return new BezierGroupEntity(entity.Layer, entity.SecondaryLayers, entity.Geometry.WithClosestCurvePoint(point), entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// Conics never get a vertex; AddOrRemove keeps them in the pattern and adds a separate
        /// PointEntity instead.
        /// </summary>
        private static bool IsConic(Entity entity)
        {
            return (entity is ArcEntity) || (entity is CircleEntity) || (entity is EllipseEntity);
        }

        /// <summary>
        /// Only the layers are carried over to the new point; seam and dynamic entities are not.
        /// </summary>
        private static Entity MakePointEntity(Entity entity, Point2d point)
        {
            return new PointEntity(entity.Layer, entity.SecondaryLayers, point);
        }

        /// <summary>
        /// The ?? chain takes the first As call that yields an entity. Poly and segment are used
        /// only for lines and polys, while arcs, circles and ellipses give a PointEntity. If every
        /// As call yields null the result is null, which AddToHost ignores.
        /// </summary>
        private static Entity GetReplacementEntity(Entity entity, Poly2d poly, int segment, Point2d point)
        {
            // Beginning of allowed entities
            return entity.As<LineEntity, Entity>(e => GetReplacementEntity(e, poly, segment, point)) ??
                   entity.As<PolyEntity, Entity>(e => GetReplacementEntity(e, poly, segment, point)) ??
                   entity.As<ArcEntity, Entity>(e => MakePointEntity(e, point)) ??
                   entity.As<CircleEntity, Entity>(e => MakePointEntity(e, point)) ??
                   entity.As<EllipseEntity, Entity>(e => MakePointEntity(e, point)) ??
                   entity.As<SplineEntity, Entity>(e => GetReplacementEntity(e, point)) ??
                   entity.As<BezierEntity, Entity>(e => GetReplacementEntity(e, point)) ??
                   entity.As<BezierGroupEntity, Entity>(e => GetReplacementEntity(e, point));
            // End of allowed entities
        }

        /// <summary>
        /// Producer passed to PatternManager.Add; it casts the state to PointSource and the entity
        /// to ContinuousEntity, relying on AddOrRemove having checked IsContinuous.
        /// </summary>
        private static Entity MakeEntityWithPoint(object state)
        {
            // Unpack state
            var target = (PointSource)state;

            // Unpack contour
            var contour = (ContinuousEntity)target.Visual.Entity;

            // Get interpolated poly from contour (we could be zoomed in)
            var poly = contour.GetInterpolatedPoly(0.001);

            // Find closest pair in Poly
            int segment = poly.ClosestSegment(target.Point);

            // Unpack point pair in Poly
            var p0 = poly[segment];
            // Example: for vertices A, B, C and a click nearest the B–C span, segment is 1 and the
            // pair is B, C.
            var p1 = poly[segment + 1];

            // Make line and perpendicular
            var line = new Line2d(p0, p1);
            // The vertex is the point Line2d.Perpendicular gives for the click against this
            // segment, not the raw click position.
            var point = line.Perpendicular(target.Point);

            // make new entities
            return GetReplacementEntity(contour, poly, segment, point);
        }

        /// <summary>
        /// Completion callback for every PatternManager call in this tool, chosen by state type. A
        /// MultiVisualSource adds the merged line. A PointSource adds a PointEntity as a new visual
        /// or replaces the clicked visual. A HandleCollectionSource replaces its visual, or removes
        /// it when it holds a PointEntity. Any other state returns without touching anything.
        /// </summary>
        protected override void AddToHost(object state, Entity entity)
        {
            if (state is MultiVisualSource)
            {
                Host.AddVisual(entity, true, true);
            }
            else if (state is PointSource single)
            {
                // A null entity from the producer ends here and skips the state reset at the end.
                if (entity == null)
                    return;

                if (entity is PointEntity)
                    Host.AddVisual(entity, true, true);
                else
                    Host.ReplaceVisual(single.Visual, entity, true);
            }
            else if (state is HandleCollectionSource multiple)
            {
                // Removing a handle of a PointEntity deletes the whole point visual, whatever the
                // producer returned.
                if (multiple.Visual.Entity is PointEntity)
                {
                    Host.RemoveVisual(multiple.Visual);
                }
                else
                {
                    // Null means the producer cancelled, for example when fewer than two poly
                    // points would remain, so the visual stays as it was.
                    if (entity == null)
                        return;

                    Host.ReplaceVisual(multiple.Visual, entity, true);
                }
            }
            else
                return;

            // Reset state
            _visualInstance.Visual = null;
            _handleInstance.ClearHandles();
            SetupHandleCursor(false);
            LiveTrack(null);
        }

        /// <summary>
        /// Mouse-down handler: a supported handle under the cursor is removed; otherwise a click on
        /// a selected continuous contour adds a point. With no interactable visual selected it does
        /// nothing.
        /// </summary>
        private void AddOrRemove(ProfileData data)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
                return;

            var point = Host.ClickedPoint;

            var visuals = new List<EntityVisual>();
            // HitTestVisual fills visuals, and that list then limits the handle hit test below.
            _visualInstance.Visual = Host.HitTestVisual(visuals);

            var handles = Host.HitTestGeometryHandles(point, visuals).ToList();
            // Only the first hit handle is checked; if it is unsupported (notch, Bezier tangent,
            // rectangle corner and so on) the click falls through to the add-point branch.
            if (handles.Count > 0 && IsSupported(handles[0]))
            {
                // Acquire single handle
                _handleInstance.SetHandles(handles);

                // Don't acquire hitTestVisual again since we may hit a
                // different container when hitting the handle
                if (_visualInstance.Visual == null)
                    _visualInstance.Visual = _handleInstance.Handle.Visual;

                // Remove
                var source = new HandleCollectionSource(_visualInstance.Visual, new[] { _handleInstance.Handle });
                // Record and Stop bracket the edit so it becomes one undo step under the
                // removed-point title.
                Host.UndoRedo.Record();
                // Replace runs RemovePoints to build the new entity and passes it to AddToHost;
                // RemovePoints returns null for a LineEntity, so clicking a line endpoint changes
                // no geometry.
                Host.PatternManager.Replace(_visualInstance.Visual.Entity, source, RemovePoints, AddToHost);
                Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.RemovedPointUndoHeader);
                // BeginInvoke queues the selection-changed notification on the dispatcher, so it
                // runs after the current input handler returns.
                Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            }
            else if (_visualInstance.Visual != null && _visualInstance.Visual.IsSelected)
            {
                // Only continuous entities can have points added to them
                if (!IsContinuous(_visualInstance.Visual))
                    return;

                // {Rectangle}
                if (_visualInstance.Visual.Entity is RectangleEntity)
                    return;

                // Make a new source from the selected contour and position
                var source = new PointSource(_visualInstance.Visual, Host.CanvasManager.GetPosition(point));

                // Remove
                Host.UndoRedo.Record();
                // Non-conic entities are removed before the rebuilt entity is added, which makes
                // the pair act as a replace; conics stay and get a separate PointEntity.
                if (!IsConic(_visualInstance.Visual.Entity))
                    Host.PatternManager.Remove(_visualInstance.Visual.Entity);

                // Create/add entity containing point
                Host.PatternManager.Add(source, MakeEntityWithPoint, AddToHost, true);
                Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.PointAddedDescription);
                Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            }
        }

        // Live Track

        private void ClearLiveTrackingHandle()
        {
            if (_lastTrackedHandle == null)
                return;

            // Restores the brushes LiveTrack replaced, then forgets the handle so the next hover
            // recolours from scratch.
            _lastTrackedHandle.RestoreFill();
            _lastTrackedHandle.RestoreStroke();
            _lastTrackedHandle = null;
        }

        /// <summary>
        /// The negative half-size margins shift the ellipse so its centre, not its top-left corner,
        /// sits on position; for example a 10 by 10 size gives margins of -5 and -5.
        /// </summary>
        private static Shape MakeEllipse(Point2d position, Size size)
        {
            return new Ellipse
            {
                Width = size.Width,
                Height = size.Height,
                Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0),
                Fill = Brushes.LawnGreen,
                Stroke = Brushes.Black,
                RenderTransform = CanvasManager.MakeMatrixTransform(position),
                SnapsToDevicePixels = true
            };
        }

        /// <summary>
        /// Draws a green dot where a click would add a point and registers it as a PreviewHandle on
        /// the visual, so UpdateHandleDisplay lays it out like a real handle; IsSupported rejects
        /// PreviewHandle, so the dot is never treated as a removable vertex.
        /// </summary>
        private void AddPreviewPoint(EntityVisual visual, Point2d point)
        {
            // Draw circle dot
            var shape = MakeEllipse(point, GeometryHandle.DefaultSize);

            // Add point to Container.Handles; craft clear point action
            var handle = new PreviewHandle(visual, point, shape, GeometryHandle.DefaultSize);
            Host.CanvasManager.UpdateHandleDisplay(handle);
            visual.Handles.Add(handle);
            // The shape is made invisible to hit testing just after this, so later hit tests find
            // the contour under the dot rather than the dot.
            visual.CanvasForHandles.Children.Add(shape);

            // Turn off hit testing
            shape.IsHitTestVisible = false;

            // Define clear method for new point
            _clearPreviewPoint = () =>
                {
                    // The closure captures this visual, handle and shape, so ClearPreviewPoint
                    // removes exactly this dot even after the cursor has moved to another visual.
                    visual.Handles.Remove(handle);
                    visual.CanvasForHandles.Children.Remove(shape);
                };
        }

        /// <summary>
        /// Mirrors the projection in MakeEntityWithPoint with the same tolerance, so the preview
        /// matches the vertex a click would insert; the cast needs a continuous entity, which
        /// LiveTrack checks first.
        /// </summary>
        private static Point2d GetPointOnVisual(EntityVisual visual, Point2d nearPoint)
        {
            // Unpack contour
            var entity = visual.Entity;
            var contour = (ContinuousEntity)entity;

            // Get interpolated poly from contour (we could be zoomed in)
            var poly = contour.GetInterpolatedPoly(0.001);

            // Find closest pair in Poly
            int segment = poly.ClosestSegment(nearPoint);

            // Unpack point pair in Poly
            var p0 = poly[segment];
            var p1 = poly[segment + 1];

            // Make line and perpendicular
            var line = new Line2d(p0, p1);
            return line.Perpendicular(nearPoint);
        }

        /// <summary>
        /// Runs the stored removal once and drops it, so calling this again is harmless.
        /// </summary>
        private void ClearPreviewPoint()
        {
            if (_clearPreviewPoint == null)
                return;

            _clearPreviewPoint();
            _clearPreviewPoint = null;
        }

        /// <summary>
        /// Removes both kinds of hover feedback, the preview dot and the handle highlight, and
        /// resets the view cursor.
        /// </summary>
        private void ClearView()
        {
            ClearPreviewPoint();
            ClearLiveTrackingHandle();
            Host.SetViewCursor(string.Empty);
        }

        /// <summary>
        /// Mouse-move handler with no button pressed. Over a supported handle it highlights that
        /// handle as removable; otherwise, over a selected continuous contour, it shows a preview
        /// dot at the insertion point. With nothing selected it clears all feedback.
        /// </summary>
        private void LiveTrack(ProfileData data)
        {
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                ClearView();
                return;
            }

            var point = Host.TrackedPosition;
            var visuals = new List<EntityVisual>();
            var visual = Host.HitTestVisual(point, visuals);
            var handles = Host.HitTestGeometryHandles(point, visuals).ToList();
            if (handles.Count > 0 && IsSupported(handles[0]))
            {
                // Hovering the same handle again returns early, so the highlight is not cleared
                // and reapplied on every move.
                if (_lastTrackedHandle == handles[0])
                    return;

                ClearPreviewPoint();
                ClearLiveTrackingHandle();

                // A handle can be hit where the visual hit test finds nothing, so the handle's own
                // visual is used instead.
                if (visual == null)
                    visual = handles[0].Visual;

                // Only continuous entities can have points added to them
                if (!IsContinuous(visual))
                    return;

                // {Rectangle}
                if (visual.Entity is RectangleEntity)
                    return;

                // The handle is remembered only after the checks pass; for an unsupported contour
                // it is not stored, so each later move checks it again.
                _lastTrackedHandle = handles[0];
                // Brushes come from host resources by key, falling back to red fill and slate-grey
                // stroke.
                _lastTrackedHandle.Shape.Fill = Host.GetResource<Brush>("AddRemovePointToolLiveTrackingFill", Brushes.Red);
                _lastTrackedHandle.Shape.Stroke = Host.GetResource<Brush>("AddRemovePointToolLiveTrackingStroke", Brushes.SlateGray);
                Host.SetViewCursor(Cursors.Hand);
            }
            else
            {
                // The preview is rebuilt on every move away from handles, so the dot follows the
                // cursor along the contour.
                ClearView();

                // Unlike the handle branch, this branch previews points only on a visual that is
                // itself selected.
                if (visual == null || !visual.IsSelected)
                    return;

                // Only continuous entities can have points added to them
                if (!IsContinuous(visual))
                    return;

                // {Rectangle}
                if (visual.Entity is RectangleEntity)
                    return;

                // Mouse down adds a point
                Host.SetViewCursor(Cursors.Hand);
                // The view position is converted with CanvasManager.GetPosition before projecting
                // onto geometry, the same way AddOrRemove converts the clicked point.
                var position = Host.CanvasManager.GetPosition(point);

                // Preview
                var pts = GetPointOnVisual(visual, position);
                AddPreviewPoint(visual, pts);
            }
        }

        /// <summary>
        /// FirstOrDefault returns null when the entity has no grouping layer.
        /// </summary>
        private static Layer GetGroupLayer(EntityVisual visual)
        {
            return visual.Entity.SecondaryLayers.FirstOrDefault(l => l is Tools.Attributes.Grouping.Layer);
        }

        /// <summary>
        /// Selects an unselected visual under the click together with its group and deselects
        /// everything else; a click on empty space or on an already selected visual changes nothing
        /// and is left to AddOrRemove.
        /// </summary>
        private void Select(ProfileData data)
        {
            var point = Host.ClickedPoint;
            var visuals = new List<EntityVisual>();
            _visualInstance.Visual = Host.HitTestVisual(point, visuals);
            if (_visualInstance.Visual == null || _visualInstance.Visual.IsSelected)
                return;
            _visualInstance.Visual.IsSelected = true;
            Host.DeselectAllExcept(Tools.Behaviors.Select.SelectGroup(Host, _visualInstance.Visual));
        }

        private void Deselect(ProfileData data)
        {
            // Feedback is cleared first, so no preview dot or highlight stays on visuals that lose
            // their selection.
            ClearView();
            Host.DeselectAll();
        }

        /// <summary>
        /// Unhighlighted state: default size and a transparent fill.
        /// </summary>
        private void SetGeometryHandleSize(GeometryHandle handle)
        {
            handle.Size = GeometryHandle.DefaultSize;
            handle.Shape.Fill = Brushes.Transparent;
            Host.CanvasManager.UpdateHandleDisplay(handle);
        }

        /// <summary>
        /// Highlighted state: both dimensions scaled and a blue fill; UpdateHandleDisplay applies
        /// the new size to the shape.
        /// </summary>
        private void SetGeometryHandleSize(GeometryHandle handle, double scale)
        {
            handle.Size = new Size(GeometryHandle.DefaultSize.Width * scale, GeometryHandle.DefaultSize.Height * scale);
            handle.Shape.Fill = Brushes.DeepSkyBlue;
            Host.CanvasManager.UpdateHandleDisplay(handle);
        }

        /// <summary>
        /// Runs on every drag step, so handles that leave the marquee shrink back. Handle points go
        /// through GetViewPosition because the marquee rectangle is built from view positions.
        /// </summary>
        private void HighlightRemovablePoints(Rect rect)
        {
            foreach (var handle in Host.Visuals.SelectedInteractable.SelectMany(v => v.Handles).Where(IsSupported))
            {
                var position = Host.CanvasManager.GetViewPosition(handle.Point);
                if (rect.Contains(position))
                    // Enlarge
                    SetGeometryHandleSize(handle, 1.2);
                else
                    // Restore original size
                    SetGeometryHandleSize(handle);
            }
        }

        /// <summary>
        /// Mouse-move handler while a button is held. With a selection and IsLive true, it draws
        /// this tool's marquee and highlights the points it would remove; otherwise it re-enables
        /// the generic MarqueeSelect behavior and returns.
        /// </summary>
        private void MarqueeResize(ProfileData data)
        {
            // Deselect or not...
            if (!Host.Visuals.SelectedInteractable.Any() || !IsLive)
            {
                _marqueeSelect.IsEnabled = true;
                return;
            }

            // Disable {Marquee Select} behavior...
            _marqueeSelect.IsEnabled = false;

            // If the mouse has moved a minimum amount since being pressed display selection marquee...
            var point = Host.TrackedPosition;
            var delta = Host.GetDragDelta(Host.ClickedPoint, point);
            // A drag shorter than 7 from the press point counts as a click: the marquee is hidden
            // and capture released, and MarqueeSelect then does nothing because the marquee is not
            // visible.
            if (delta.Length < 7)
            {
                // Mouse not moved sufficiently, hide selection marquee
                _marquee.Hide();
                Host.ReleaseMouseOnView();
                return;
            }

            // Show selection marquee...
            if (!_marquee.IsVisible)
            {
                // The marquee is shown and the mouse captured only once per drag; capture keeps
                // move events arriving if the cursor leaves the view, and MarqueeSelect releases
                // it.
                _marquee.Show(Host.ClickedPoint);
                Host.CaptureMouseOnView();
            }

            // Resize selection marquee...
            var rect = _marquee.Resize(Host.ClickedPoint, point);

            // Highlight points in marquee...
            HighlightRemovablePoints(rect);
        }

        /// <summary>
        /// Entity types whose vertices can be removed; arcs, circles, ellipses and rectangles are
        /// excluded here, although AddOrRemove can still add points to continuous ones.
        /// </summary>
        private static bool IsSupported(EntityVisual visual)
        {
            // Allowed
            var entity = visual.Entity;
            return (entity is LineEntity) || (entity is PolyEntity) || (entity is SplineEntity) || (entity is BezierEntity) || (entity is BezierGroupEntity);
        }

        /// <summary>
        /// Rejects notch, preview and snapping handles, Bezier tangent and group control handles,
        /// and rectangle construction handles, so only vertex handles can be hovered, clicked or
        /// removed by marquee.
        /// </summary>
        private static bool IsSupported(GeometryHandle handle)
        {
            // Allowed
            return !(NotchHandle.Is(handle) ||
                     PreviewHandle.Is(handle) ||
                     SnappingHandle.Is(handle) ||
                     handle.Property.Equals(GeometryBuilders.Curves.BezierHandleProperty.StartHandle) ||
                     handle.Property.Equals(GeometryBuilders.Curves.BezierHandleProperty.EndHandle) ||
                     handle.Property.Equals(GeometryBuilders.Curves.BezierGroupHandleProperty.ControlPoint) ||
                     handle.Property.Equals(GeometryBuilders.Curves.BezierGroupHandleProperty.StartHandle) ||
                     handle.Property.Equals(GeometryBuilders.Curves.BezierGroupHandleProperty.EndHandle) ||
                     handle.Property.Equals(GeometryBuilders.Polygons.RectangleHandleProperty.PointA) ||
                     handle.Property.Equals(GeometryBuilders.Polygons.RectangleHandleProperty.PointB) ||
                     handle.Property.Equals(GeometryBuilders.Polygons.RectangleHandleProperty.Center));
        }

        /// <summary>
        /// Remaining points are the visual's handles minus the removed ones, skipping snapping and
        /// notch handles, in handle order. Example: a four-point poly that loses one vertex becomes
        /// a three-point poly, losing two gives a LineEntity, and losing three gives null, which
        /// cancels the replacement.
        /// </summary>
        private static Entity RemovePointsFromPoly(HandleCollectionSource source)
        {
            // Cache the entity and the selected handles
            var entity = (PolyEntity)source.Visual.Entity;

            // Get a shrunk list of points
            var pts = source.Visual.Handles.Except(source.Handles).Where(SnappingHandle.IsNot).Where(NotchHandle.IsNot).Select(h => h.Point).ToList();

            // Cancel action if there are less than 2 points in the new geometry...
            if (pts.Count < 2)
                return null;

            // Replace the entire entity with a new entity that has some missing points
            if (pts.Count == 2)
                return new LineEntity(entity.Layer, entity.SecondaryLayers, pts[0], pts[1], entity.Seam, entity.DynamicEntities);
            return new PolyEntity(entity.Layer, entity.SecondaryLayers, pts, entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// Same remaining-point rule as the poly case. Example: a five-point spline that loses two
        /// points becomes a three-point PolyEntity, while losing one keeps a four-point spline.
        /// </summary>
        private static Entity RemovePointsFromSpline(HandleCollectionSource source)
        {
            // Cache the entity and the selected handles
            var entity = (SplineEntity)source.Visual.Entity;

            // Get a shrunk list of points
            var pts = source.Visual.Handles.Except(source.Handles).Where(SnappingHandle.IsNot).Where(NotchHandle.IsNot).Select(h => h.Point).ToList();

            // Can make line if 2 points remain
            if (pts.Count == 2)
                return new LineEntity(entity.Layer, entity.SecondaryLayers, pts[0], pts[1], entity.Seam, entity.DynamicEntities);

            // Can make poly if 3 points remain
            if (pts.Count == 3)
            {
                // Replace the entire entity with a new entity that has some missing points
                return new PolyEntity(entity.Layer, entity.SecondaryLayers, pts, entity.Seam, entity.DynamicEntities);
            }

            // Replace the entire entity with a new entity that has some missing points
            return new SplineEntity(entity.Layer, entity.SecondaryLayers, pts, entity.IsClosed, entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// The remaining list is not filtered by IsSupported, so every other non-snapping,
        /// non-notch handle point becomes a vertex of a straight-segment PolyEntity.
        /// </summary>
        private static Entity RemovePointsFromBezier(HandleCollectionSource source)
        {
            // Cache the entity and the selected handles
            var entity = (BezierEntity)source.Visual.Entity;

            // Get a shrunk list of points
            var pts = source.Visual.Handles.Except(source.Handles).Where(SnappingHandle.IsNot).Where(NotchHandle.IsNot).Select(h => h.Point).ToList();

            // Replace the entire entity with a new entity that has some missing points
            return new PolyEntity(entity.Layer, entity.SecondaryLayers, pts, entity.Seam, entity.DynamicEntities);
        }

        /// <summary>
        /// Works from the geometry's curve points through FilterCurvePoints rather than from the
        /// handle list. Zero points cancels, one point falls back to a poly of the first three
        /// control points, four points form a single BezierEntity, and any other count keeps a
        /// BezierGroupEntity.
        /// </summary>
        private static Entity RemovePointsFromBezierGroup(HandleCollectionSource source)
        {
            // Cache the entity and the selected handles
            var entity = (BezierGroupEntity)source.Visual.Entity;

            // Get a shrunk list of points
            var pts = entity.Geometry.FilterCurvePoints(source.Handles.Select(h => h.Point)).ToList();

            // Cancel action if there are less than 1 points in the new geometry...
            if (pts.Count == 0)
                return null;

            // Caused by remove last group
            if (pts.Count == 1)
            {
                return new PolyEntity(entity.Layer, entity.SecondaryLayers, entity.Geometry.ControlPoints.Take(3), entity.Seam, entity.DynamicEntities);
            }

            // Remove curve
            if (pts.Count == 4)
            {
                return new BezierEntity(entity.Layer, entity.SecondaryLayers, pts, entity.Seam, entity.DynamicEntities);
            }

            return entity.WithGeometry(new BezierGroup2d(pts));
        }

        /// <summary>
        /// Producer for HandleCollectionSource states, chosen by the visual's entity type;
        /// LineEntity and any other type give null, which AddToHost treats as no change.
        /// </summary>
        private static Entity RemovePoints(object state)
        {
            var source = (HandleCollectionSource)state;
            var entity = source.Visual.Entity;
            if (entity is PolyEntity)
                return RemovePointsFromPoly(source);
            if (entity is SplineEntity)
                return RemovePointsFromSpline(source);
            if (entity is BezierEntity)
                return RemovePointsFromBezier(source);
            if (entity is BezierGroupEntity)
                return RemovePointsFromBezierGroup(source);
            return null;
        }

        /// <summary>
        /// Marquee removal for one visual: the visual and its entity are removed first, and a
        /// rebuilt entity is queued only when at least two handles remain. Example: with five
        /// handles and three inside the rectangle, two remain and RemovePoints rebuilds the entity;
        /// with four inside, only one remains and the entity is simply deleted.
        /// </summary>
        private void RemovePoints(EntityVisual visual, Rect rect)
        {
            var handles = visual.Handles.Where(IsSupported).Where(h =>
            {
                // The rectangle comes from view positions, so each handle point is converted
                // before the containment test.
                var position = Host.CanvasManager.GetViewPosition(h.Point);
                return rect.Contains(position);
            }).ToList();

            if (handles.Count == 0)
                return;

            Host.RemoveVisual(visual);

            Host.PatternManager.Remove(visual.Entity);

            // If all points are being removed don't issue a REMOVE action...
            if ((visual.Handles.Count - handles.Count) >= 2)
                Host.PatternManager.Add(new HandleCollectionSource(visual, handles), RemovePoints, AddToHost, true);
        }

        /// <summary>
        /// Yields both endpoints of each visual that is a LineEntity or a two-point PolyEntity;
        /// other visuals add nothing, so two such lines give exactly four points.
        /// </summary>
        private static IEnumerable<Point2d> GetConnectedLinePoints(IEnumerable<EntityVisual> visuals)
        {
            return visuals.Select(visual => new { visual, asLine = visual.Entity as LineEntity })
                          .Select(a => new { a.visual, a.asLine, asPoly = a.visual.Entity as PolyEntity })
                          .Where(a => a.asLine != null || (a.asPoly != null && a.asPoly.Geometry.Count == 2))
                          .Select(a => new { a.visual, pts = a.asLine != null ? new[] { a.asLine.A, a.asLine.B } : new[] { a.asPoly.Geometry[0], a.asPoly.Geometry[1] } })
                          .SelectMany(a => a.pts, (a, pt) => pt);
        }

        /// <summary>
        /// Producer for the merge: groups the two entities into continuous paths, joins the first
        /// path into one line and thins it with tolerance 1. It relies on CombineDualLines having
        /// confirmed that the two lines share an end, so they form one path.
        /// </summary>
        private static Entity MakeLineFromTwo(object state)
        {
            // Unpack state
            var source = (MultiVisualSource)state;
            var visual0 = source.Visuals[0];
            var visual1 = source.Visuals[1];

            // Make line from two visuals and thin out collinear points
            var joinedLine = new EntityCollection(new[] { visual0.Entity, visual1.Entity }).GetGroupedEntities(PerimeterOptions.OnlyContinuous).PathsResult.First().JoinLines();
            return Tools.Actions.Thin.Tool.GetThinnedEntity(joinedLine, 1);
        }

        /// <summary>
        /// Merges two line-like visuals when the marquee encloses exactly two supported handles at
        /// the same spot, one end of each line. It returns false at the first failed check, and the
        /// caller then removes points instead.
        /// </summary>
        private bool CombineDualLines(Rect rect)
        {
            // Maximum distance between the two enclosed handle points, in the units of handle
            // points.
            const double epsilon = 0.011;

            // Find handles of two lines
            var handles = Host.Visuals.SelectedInteractable.SelectMany(visual => visual.Handles, (visual, handle) => new { visual, handle })
                     .Where(a => IsSupported(a.handle))
                     .Select(a => new { a.visual, a.handle, position = Host.CanvasManager.GetViewPosition(a.handle.Point) })
                     .Where(a => rect.Contains(a.position))
                     .Select(a => a.handle)
                     .ToList();
            // Handles from all selected visuals are counted, so a third handle inside the
            // rectangle prevents the merge.
            if (2 != handles.Count)
                return false;

            // Cache both handle points
            var p0 = handles[0].Point;
            var p1 = handles[1].Point;
            if (!p0.IsWithinCircle(p1, epsilon))
                return false;

            // Cache both visuals
            var visuals = new[] { handles[0].Visual, handles[1].Visual };

            // Need four to perform the merge
            var pts = GetConnectedLinePoints(visuals).ToList();
            // Fewer than four points means a visual is not a line or a two-point poly. Next,
            // exactly two of the four points must occur only once, compared by exact equality. For
            // (0,0)-(5,0) and (5,0)-(9,0) the counts are 1, 2, 2, 1, so two ends are unique. The
            // same visual hit twice gives 2, 2, 2, 2 and no merge.
            if (pts.Count != 4)
                return false;

            // Select the coinciding points and there should be 2
            if (pts.Select(point => new { point, identicalPointCount = pts.Count(p => p == point) }).Where(a => a.identicalPointCount == 1).Select(a => a.point).ToList().Count != 2)
                return false;

            // Do the merge
            Host.UndoRedo.Record();
            // Both visuals and their entities are removed inside the recording, so undo restores
            // them in one step.
            foreach (var visual in visuals)
            {
                Host.RemoveVisual(visual);
                Host.PatternManager.Remove(visual.Entity);
            }

            // AddToHost adds the joined line as a new visual.
            Host.PatternManager.Add(new MultiVisualSource(visuals), MakeLineFromTwo, AddToHost, true);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.RemovedPointUndoHeader);
            return true;
        }

        /// <summary>
        /// Left-button mouse-up: ends a marquee drag by merging two lines or removing the enclosed
        /// points, all within one undo step.
        /// </summary>
        private void MarqueeSelect(ProfileData data)
        {
            // No capture below...
            Host.ReleaseMouseOnView();

            // Do nothing if marquee not visible...
            if (!_marquee.IsVisible)
                return;

            // Cache released point
            var releasedPoint = Host.ReleasedPoint;

            // Hide marquee and get rectangle from clicked and released points...
            var rectangle = _marquee.SelectAndHide(Host.ClickedPoint, releasedPoint);

            // If the marquee's width or height is too small, abort...
            if (rectangle.Width < 7 && rectangle.Height < 7)
                return;

            // Make selection if nothing previously selected...
            if (!Host.Visuals.SelectedInteractable.Any())
            {
                // Falls back to plain rectangle selection when nothing is selected at release.
                Host.Select(rectangle);
                return;
            }

            // Otherwise {Select Points}...

            // Gather supported items in case something is modified...
            var candidates = Host.Visuals.SelectedInteractable.Where(IsSupported).ToList();

            // Check if we can merge two lines
            if (CombineDualLines(rectangle))
                return;

            // Remove visuals found with points within marquee
            Host.UndoRedo.Record();

            // Iterates the list taken before any change, since RemovePoints removes visuals from
            // the host during the loop.
            foreach (var candidate in candidates)
                RemovePoints(candidate, rectangle);

            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.RemovedPointUndoHeader);
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return AddRemoveId;
                yield return LiveTrackId;
                yield return SelectId;
                yield return DeselectId;
                yield return MarqueeResizeId;
                yield return MarqueeSelectId;
            }
        }

        /// <summary>
        /// Unknown ids throw InvalidOperationException rather than returning null.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == AddRemoveId)
                return AddOrRemove;
            if (id == LiveTrackId)
                return LiveTrack;
            if (id == SelectId)
                return Select;
            if (id == DeselectId)
                return Deselect;
            if (id == MarqueeResizeId)
                return MarqueeResize;
            if (id == MarqueeSelectId)
                return MarqueeSelect;
            throw new InvalidOperationException("No action for input id: " + id);
        }

        /// <summary>
        /// Unknown ids yield no profile. AddRemoveId and SelectId get identical MouseDown profiles;
        /// Select acts only on unselected visuals, and AddOrRemove adds points only to selected
        /// ones. DeselectId uses the opposite button-state pair.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == AddRemoveId)
                yield return new MouseProfile(AddRemoveId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            if (id == LiveTrackId)
                yield return new MouseProfile(LiveTrackId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            if (id == SelectId)
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            if (id == DeselectId)
                yield return new MouseProfile(DeselectId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
            if (id == MarqueeResizeId)
                yield return new MouseProfile(MarqueeResizeId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
            if (id == MarqueeSelectId)
                yield return new MouseProfile(MarqueeSelectId, MouseEvent.MouseUp, MouseButton.Left);
        }

        public override void Cancel(ProfileData data)
        {
            // Hover feedback is cleared only while something is selected; the base class then
            // handles the cancel.
            if (Host.Visuals.SelectedInteractable.Any())
                ClearView();
            base.Cancel(data);
        }

        public override void Cleanup()
        {
            // Reverses the constructor's setup: clears any dot or highlight, restores handle
            // cursors and removes the marquee overlay.
            ClearView();
            SetupHandleCursor(true);
            Host.RemoveOverlay(_marquee.Path);
            base.Cleanup();
        }

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.AddRemovePointsTool;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.AddRemovePointsToolDescription;
        /// <summary>
        /// Set true in the constructor; when false, MarqueeResize leaves dragging to the
        /// MarqueeSelect behavior.
        /// </summary>
        public bool IsLive { get; set; }
    }
}
