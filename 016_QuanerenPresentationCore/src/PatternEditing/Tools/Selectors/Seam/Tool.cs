/*
 * A seam-corner selection tool for pattern editing: it finds each point where two continuous
 * entities with a non-zero seam width meet, and draws canvas handles there. The user selects
 * corners by click, Ctrl+A or a marquee drag, then applies an Extend, Slant or Return seam style
 * to the matching entity ends. GetAction, GetProfiles and ActionIds all key off the same id
 * strings. The handles' IsSelected flags are the only selection state, and the bound checkbox
 * properties read them. SetSeamStyle replaces entities inside one undo step, then rebuilds the
 * corners and reselects them by position. Static helpers apply a seam preset to the host's
 * selected visuals, clear their seams, or convert their seams into elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using GalaSoft.MvvmLight;
using JetBrains.Annotations;
using CycleGroups = Quaneren.Core.Entities.Cycles.CycleGroups;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Action ids that link GetAction, GetProfiles and ActionIds; the same string must be used
        /// in all three for an action to be bound and dispatched.
        /// </summary>
        public static readonly string LiveTrackingId = "LiveTracking";
        public static readonly string SelectId = "Select";
        public static readonly string SelectAllId = "SelectAll";
        public static readonly string DeselectAllId = "DeselectAll";
        public static readonly string ResizeMarqueeId = "ResizeMarquee";
        public static readonly string SelectMarqueeId = "SelectMarquee";
        public static readonly string UseExtendId = "UseExtend";
        public static readonly string UseSlantId = "UseSlant";
        public static readonly string UseReturnId = "UseReturn";

        /// <summary>
        /// Dragged rectangle; its Path sits in the host overlays only while _hasOverlay is true.
        /// </summary>
        private readonly RectangularSelectionMarquee _marquee;
        /// <summary>
        /// Guards Enable/DisableSelectionMarquee so that mouse capture and overlay add/remove
        /// happen exactly once per drag and stay paired.
        /// </summary>
        private bool _hasOverlay;
        private ToolPanelView _view;
        /// <summary>
        /// Corners currently drawn; while a corner is in this list, its handle shapes are on the
        /// canvas overlays, and CleanupCornerHandles removes both together.
        /// </summary>
        private readonly List<SeamCorner> _corners = new List<SeamCorner>();

        public Tool([NotNull] IToolHost host, [NotNull] Branch branch)
            : base(host, branch)
        {
            // The cast requires the host to be a FrameworkElement; any other host throws
            // InvalidCastException here.
            _marquee = new RectangularSelectionMarquee((FrameworkElement) host);
            // Passes false through ShowHandles to every interactable visual's HideHandles; Cleanup
            // passes true to reverse it.
            ShowHandles(false);
            BuildCornerHandles();
            // Cleanup unsubscribes; without that, the host would keep calling into a discarded
            // tool.
            host.CanvasManager.StrokeThicknessChanged += CanvasManager_StrokeThicknessChanged;
        }

        /// <summary>
        /// Redisplays every corner handle so its drawing follows the new stroke thickness.
        /// </summary>
        private void CanvasManager_StrokeThicknessChanged(object sender, EventArgs e)
        {
            foreach (InteractiveHandle handle in _corners.SelectMany(c => c.Handles))
            {
                Host.CanvasManager.UpdateHandleDisplay(handle);
            }
        }

        public override string Name
        {
            get { return Resources.SeamSelectorTool; }
        }

        public override string Description
        {
            get { return Resources.SeamSelectorToolDescription; }
        }

        [NotNull]
        public override object View
        {
            // Created on first access and reused; DataContext is this tool, so the panel binds to
            // IsExtendChecked and the other properties.
            get { return _view ?? (_view = new ToolPanelView {DataContext = this}); }
        }

        public override string ImageName
        {
            get { return "SeamSelector"; }
        }

        /// <summary>
        /// A visual qualifies only if its entity is continuous, reports a seam, and that seam is
        /// wider than 0; seams zeroed by ClearSeam or ToElements therefore yield no corners.
        /// </summary>
        private static bool HasSeam([NotNull] EntityVisual visual)
        {
            var entity = visual.Entity as ContinuousEntity;
            return entity != null && entity.HasSeam && entity.Seam.Width > 0;
        }

        private void ShowHandles(bool isShowing)
        {
            foreach (EntityVisual visual in Host.Visuals.Interactable)
            {
                visual.HideHandles(isShowing);
            }
        }

        /// <summary>
        /// Overlays are removed before the list is cleared so no handle shape is left on the canvas
        /// without a corner owning it.
        /// </summary>
        private void CleanupCornerHandles()
        {
            foreach (InteractiveHandle handle in _corners.SelectMany(c => c.Handles))
            {
                Host.RemoveCanvasOverlay(handle.Shape);
            }
            _corners.Clear();
        }

        /// <summary>
        /// Tries every ordered pair of distinct seamed visuals, so n visuals give n*(n-1) GetCorner
        /// calls; 3 visuals give 6. The query is lazy, so the _corners.Any check sees corners added
        /// earlier in the same loop, and a corner found from both (a,b) and (b,a) is added once.
        /// </summary>
        private void BuildCornerHandles()
        {
            CleanupCornerHandles();

            // Materialized so both sides of the cross join enumerate the same snapshot.
            EntityVisual[] visuals = Host.Visuals.Interactable.Where(HasSeam).ToArray();
            foreach (SeamCorner corner in visuals
                .SelectMany(v => visuals, (visual1, visual2) => new {visual1, visual2})
                .Where(a => a.visual1 != a.visual2)
                .Select(a => new {a, c = SeamCorner.GetCorner(Host, a.visual1, a.visual2)})
                .Where(a => a.c != null && !_corners.Any(c2 => c2.Equals(a.c)))
                .Select(a => a.c))
            {
                _corners.Add(corner);
                foreach (InteractiveHandle handle in corner.Handles)
                {
                    Host.AddCanvasOverlay(handle.Shape);
                }
            }
        }

        protected override bool CanAccept()
        {
            return false;
        }

        /// <summary>
        /// Order: stop listening, remove corner overlays, hand entity handles back (true), then let
        /// the base tool clean up.
        /// </summary>
        public override void Cleanup()
        {
            Host.CanvasManager.StrokeThicknessChanged -= CanvasManager_StrokeThicknessChanged;
            CleanupCornerHandles();
            ShowHandles(true);
            base.Cleanup();
        }

        private static bool IsDotHandle([NotNull] GeometryHandle handle)
        {
            // Only dot handles have their fill changed to show selection; other handle kinds are
            // only shown, hidden or flagged.
            return handle.Property.Equals(SeamCornerHandleProperty.Dot);
        }

        /// <summary>
        /// Two corners or points match when they lie within 0.001 of each other; SetSeamStyle uses
        /// this to map corners to entity ends and to reselect rebuilt corners.
        /// </summary>
        private static bool IsCloseEnough([NotNull] SeamCorner corner1, [NotNull] SeamCorner corner2)
        {
            return corner1.Point.IsWithinCircle(corner2.Point, 0.001);
        }

        private static bool IsCloseEnough(Point2d point1, Point2d point2)
        {
            return point1.IsWithinCircle(point2, 0.001);
        }

        /// <summary>
        /// Adds to the selection: each handle is shown and flagged, and dot handles take the given
        /// brush; nothing is deselected.
        /// </summary>
        private static void SelectHandles([NotNull] IEnumerable<InteractiveHandle> handles, [NotNull] Brush brush)
        {
            foreach (InteractiveHandle handle in handles)
            {
                handle.Show();
                handle.IsSelected = true;
                if (IsDotHandle(handle))
                {
                    handle.Shape.Fill = brush;
                }
            }
        }

        private static bool IsUnselected(InteractiveHandle handle) => !handle.IsSelected;

        /// <summary>
        /// Only unselected handles are toggled, so selected handles stay visible wherever the
        /// cursor is.
        /// </summary>
        private static void ShowCorner(SeamCorner corner, bool isShowing)
        {
            foreach (InteractiveHandle handle in corner.Handles.Where(IsUnselected))
            {
                handle.Show(isShowing);
            }
        }

        /// <summary>
        /// Distance is measured in view space after converting each corner's model point; for
        /// example, a cursor 6 right and 8 below a corner is 10 away and shows it when
        /// CornerVisibilityTolerance is 10 or more.
        /// </summary>
        private void ShowNearestCornerHandles(Point point)
        {
            foreach (SeamCorner corner in _corners)
            {
                Vector vector = point - Host.CanvasManager.GetViewPosition(corner.Point);

                bool isShowing = vector.Length <= Host.CornerVisibilityTolerance;

                ShowCorner(corner, isShowing);
            }
        }

        /// <summary>
        /// These properties have no backing fields and are computed from handle state, so bindings
        /// only update when this is raised after a selection change.
        /// </summary>
        private void RaiseProperties()
        {
            RaisePropertyChanged(() => IsStylesEnabled);
            RaisePropertyChanged(() => IsExtendChecked);
            RaisePropertyChanged(() => IsSlantChecked);
            RaisePropertyChanged(() => IsReturnChecked);
        }

        private void LiveTracking([NotNull] ProfileData data)
        {
            ShowNearestCornerHandles(Host.TrackedPosition);
        }

        /// <summary>
        /// Hit-tests every corner's handles at the click point and toggles each hit; overlapping
        /// handles from several corners all toggle on one click. A selected dot gets SelectedBrush
        /// and a deselected one gets its original fill back.
        /// </summary>
        private void Select([NotNull] ProfileData data)
        {
            Point point = Host.ClickedPoint;
            foreach (var handle in _corners.Select(c => Host.HitTestHandles(c.Handles, point)).SelectMany(h => h).Cast<InteractiveHandle>())
            {
                handle.ToggleSelection();
                if (IsDotHandle(handle))
                {
                    if (handle.IsSelected)
                    {
                        handle.Shape.Fill = SelectedBrush;
                    }
                    else
                    {
                        handle.RestoreFill();
                    }
                }
            }
            RaiseProperties();
        }

        private void SelectAll([NotNull] ProfileData data)
        {
            SelectHandles(_corners.SelectMany(c => c.Handles), SelectedBrush);
            RaiseProperties();
        }

        /// <summary>
        /// Handles are hidden, refilled and unflagged, leaving all corners unselected.
        /// </summary>
        private void HideAndDeselectCorners()
        {
            foreach (InteractiveHandle handle in _corners.SelectMany(c => c.Handles))
            {
                handle.Hide();
                handle.RestoreFill();
                handle.IsSelected = false;
            }
        }

        private void DeselectAll([NotNull] ProfileData data)
        {
            HideAndDeselectCorners();
            // Corners near the cursor are shown again right away, so the pointer does not leave an
            // empty spot.
            ShowNearestCornerHandles(Host.TrackedPosition);
            RaiseProperties();
        }

        /// <summary>
        /// Marquee preview: unselected handles of corners whose view position lies in the rectangle
        /// get PreselectedBrush and are shown. Those outside revert their fill and follow the
        /// normal cursor-proximity rule. Selected handles are left alone.
        /// </summary>
        private void ShowCornerHandlesInRect(Rect rect, Point point)
        {
            foreach (SeamCorner corner in _corners)
            {
                IEnumerable<InteractiveHandle> handles = corner.Handles.Where(IsUnselected);
                Point pt = Host.CanvasManager.GetViewPosition(corner.Point);
                if (rect.Contains(pt))
                {
                    foreach (InteractiveHandle handle in handles)
                    {
                        if (IsDotHandle(handle))
                        {
                            handle.Shape.Fill = PreselectedBrush;
                        }
                        handle.Show();
                    }
                }
                else
                {
                    Vector vector = point - pt;
                    foreach (InteractiveHandle handle in handles)
                    {
                        if (IsDotHandle(handle))
                        {
                            handle.RestoreFill();
                        }

                        // Same value for every handle of the corner, since it depends only on the
                        // corner position.
                        bool isShowing = vector.Length <= Host.CornerVisibilityTolerance;
                        handle.Show(isShowing);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed WPF brushes; dot fills are compared against nothing, RestoreFill is what undoes
        /// them.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return Brushes.LimeGreen; }
        }

        public Brush PreselectedBrush
        {
            get { return Brushes.SeaGreen; }
        }

        /// <summary>
        /// Idempotent, so it can be called on every mouse move; capturing the mouse keeps the drag
        /// tracked outside the view.
        /// </summary>
        private void EnableSelectionMarquee()
        {
            if (_hasOverlay)
            {
                return;
            }
            _hasOverlay = true;

            Host.CaptureMouseOnView();

            Host.AddOverlay(_marquee.Path);
        }

        private void DisableSelectionMarquee()
        {
            if (!_hasOverlay)
            {
                return;
            }
            _hasOverlay = false;

            Host.ReleaseMouseOnView();

            Host.RemoveOverlay(_marquee.Path);
        }

        /// <summary>
        /// If the host starts panning mid-drag, the marquee is dropped and this move is ignored.
        /// Otherwise the rectangle spans the click point to the current position, the preview is
        /// updated, and the overlay is added on the first move only.
        /// </summary>
        private void ResizeMarquee([NotNull] ProfileData data)
        {
            if (Host.IsPanning)
            {
                DisableSelectionMarquee();
                return;
            }

            Point point = Host.TrackedPosition;
            Rect rect = _marquee.Resize(Host.ClickedPoint, point);

            ShowCornerHandlesInRect(rect, point);

            EnableSelectionMarquee();
        }

        /// <summary>
        /// Acts only if a drag actually showed the marquee, so a click and release without movement
        /// selects nothing here. Capture is released first; then handles of corners whose view
        /// position is inside the final rectangle join the existing selection.
        /// </summary>
        private void SelectMarquee([NotNull] ProfileData data)
        {
            if (!_hasOverlay)
            {
                return;
            }

            DisableSelectionMarquee();

            Point point = Host.ReleasedPoint;
            Rect rect = _marquee.Select(Host.ClickedPoint, point);
            SelectHandles(
                _corners.Select(corner => new {corner, cornerPoint = Host.CanvasManager.GetViewPosition(corner.Point)})
                    .Where(a => rect.Contains(a.cornerPoint))
                    .SelectMany(a => a.corner.Handles, (a, handle) => handle), SelectedBrush);

            ShowNearestCornerHandles(point);

            RaiseProperties();
        }

        private void UseExtend([NotNull] ProfileData data)
        {
            SetSeamStyle(SeamStyle.Extend);
        }

        private void UseSlant([NotNull] ProfileData data)
        {
            SetSeamStyle(SeamStyle.Slant);
        }

        private void UseReturn([NotNull] ProfileData data)
        {
            SetSeamStyle(SeamStyle.Return);
        }

        /// <summary>
        /// Ids not handled by this tool fall through to the base tool.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == LiveTrackingId)
            {
                return LiveTracking;
            }
            if (id == SelectId)
            {
                return Select;
            }
            if (id == SelectAllId)
            {
                return SelectAll;
            }
            if (id == DeselectAllId)
            {
                return DeselectAll;
            }
            if (id == ResizeMarqueeId)
            {
                return ResizeMarquee;
            }
            if (id == SelectMarqueeId)
            {
                return SelectMarquee;
            }
            if (id == UseExtendId)
            {
                return UseExtend;
            }
            if (id == UseSlantId)
            {
                return UseSlant;
            }
            if (id == UseReturnId)
            {
                return UseReturn;
            }

            return base.GetAction(id);
        }

        /// <summary>
        /// Base profiles are appended for every id, including this tool's own. Extend, Slant and
        /// Return each bind both the top-row digit and the numpad digit (1, 2, 3). SelectAll is A
        /// with either Ctrl key.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == LiveTrackingId)
            {
                yield return new MouseProfile(LiveTrackingId, MouseEvent.MouseMove, MouseButtonState.Released,
                    MouseButtonState.Released);
            }
            if (id == SelectId)
            {
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }
            if (id == SelectAllId)
            {
                yield return new ModifierKeyProfile(SelectAllId, Key.A, KeyState.Down, false,
                    new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }
            if (id == DeselectAllId)
            {
                yield return new MouseProfile(DeselectAllId, MouseEvent.MouseDown, MouseButtonState.Released,
                    MouseButtonState.Pressed);
            }
            if (id == ResizeMarqueeId)
            {
                yield return new MouseProfile(ResizeMarqueeId, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }
            if (id == SelectMarqueeId)
            {
                yield return new MouseProfile(SelectMarqueeId, MouseEvent.MouseUp, MouseButton.Left);
            }
            if (id == UseExtendId)
            {
                yield return new KeyProfile(UseExtendId, Key.D1, KeyState.Down, false);
                yield return new KeyProfile(UseExtendId, Key.NumPad1, KeyState.Down, false);
            }
            if (id == UseSlantId)
            {
                yield return new KeyProfile(UseSlantId, Key.D2, KeyState.Down, false);
                yield return new KeyProfile(UseSlantId, Key.NumPad2, KeyState.Down, false);
            }
            if (id == UseReturnId)
            {
                yield return new KeyProfile(UseReturnId, Key.D3, KeyState.Down, false);
                yield return new KeyProfile(UseReturnId, Key.NumPad3, KeyState.Down, false);
            }

            foreach (Profile profile in base.GetProfiles(id))
            {
                yield return profile;
            }
        }

        /// <summary>
        /// Lists this tool's ids first, then the base tool's.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return LiveTrackingId;
                yield return SelectId;
                yield return SelectAllId;
                yield return DeselectAllId;
                yield return ResizeMarqueeId;
                yield return SelectMarqueeId;
                yield return UseExtendId;
                yield return UseSlantId;
                yield return UseReturnId;

                foreach (string id in base.ActionIds)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// A corner counts as selected if any one of its handles is selected.
        /// </summary>
        private IEnumerable<SeamCorner> GetSelectedCorners()
        {
            return _corners.Where(c => c.Handles.Any(h => h.IsSelected));
        }

        /// <summary>
        /// JoinStyle says which end of each entity meets at the corner; the corner matches only if
        /// both those ends already have the style. An unlisted JoinStyle gives false. The casts
        /// rely on corners being built only from continuous entities.
        /// </summary>
        private bool HasMatchingSeamStyleOnCorner(SeamCorner corner, SeamStyle style)
        {
            var continuous1 = (ContinuousEntity) corner.Visual1.Entity;
            var continuous2 = (ContinuousEntity) corner.Visual2.Entity;
            switch (corner.JoinStyle)
            {
                case JoinStyle.StartToStart:
                    return continuous1.Seam.StartStyle == style && continuous2.Seam.StartStyle == style;
                case JoinStyle.EndToStart:
                    return continuous1.Seam.EndStyle == style && continuous2.Seam.StartStyle == style;
                case JoinStyle.StartToEnd:
                    return continuous1.Seam.StartStyle == style && continuous2.Seam.EndStyle == style;
                case JoinStyle.EndToEnd:
                    return continuous1.Seam.EndStyle == style && continuous2.Seam.EndStyle == style;
            }
            return false;
        }

        /// <summary>
        /// With no selection, this is false for every style, so no checkbox shows as checked.
        /// </summary>
        private bool HasSeamStyle(SeamStyle style)
        {
            SeamCorner[] selected = GetSelectedCorners().ToArray();
            return selected.Length > 0 && selected.All(c => HasMatchingSeamStyleOnCorner(c, style));
        }

        /// <summary>
        /// Collects one entry per visual, seeded with its current start and end styles. Each
        /// selected corner then sets the end(s) lying within 0.001 of the corner point. For
        /// example, a visual with selected corners at both its start and its end gets one entry
        /// with both changed, and an entity whose start and end coincide gets both set by one
        /// corner.
        /// </summary>
        private static void ProcessVisual([NotNull] SeamStyleMap map, [NotNull] EntityVisual visual, Point2d point,
            SeamStyle style)
        {
            var entity = (ContinuousEntity) visual.Entity;
            if (!map.ContainsKey(visual))
            {
                map.Add(visual, new SeamStyleSettings(visual, entity.Seam.StartStyle, entity.Seam.EndStyle));
            }
            SeamStyleSettings settings = map[visual];
            if (IsCloseEnough(point, entity.Start))
            {
                settings.Start = style;
            }
            if (IsCloseEnough(point, entity.End))
            {
                settings.End = style;
            }
        }

        [NotNull]
        private static Entity ChangeSeamStyles([NotNull] object state)
        {
            var source = (SeamStyleSource) state;
            var entity = (ContinuousEntity) source.Visual.Entity;
            var style1 = source.StartStyle ?? entity.Seam.StartStyle;
            var style2 = source.EndStyle ?? entity.Seam.EndStyle;
            var seam = new Quaneren.Core.Entities.Seam(entity.Seam.Layer, entity.Seam.Width, style1, style2);
            return entity.With(null, seam);
        }

        /// <summary>
        /// Rebuilt corners are new objects, so previously selected ones are found again by
        /// position: every current corner within 0.001 of an old selected corner gets its handles
        /// selected.
        /// </summary>
        private void SelectCornerHandlesByMatchingPoint([NotNull] IEnumerable<SeamCorner> corners)
        {
            SelectHandles(_corners.SelectMany(corner1 => corners, (corner1, corner2) => new {corner1, corner2})
                .Where(a => IsCloseEnough(a.corner1, a.corner2))
                .SelectMany(a => a.corner1.Handles, (a, handle) => handle), SelectedBrush);
        }

        /// <summary>
        /// No selection means no change and no undo step. Otherwise the per-visual style changes
        /// are collected first, then every replacement runs between Record and Stop so it undoes as
        /// one step.
        /// </summary>
        private void SetSeamStyle(SeamStyle style)
        {
            SeamCorner[] selected = GetSelectedCorners().ToArray();
            if (selected.Length == 0)
            {
                return;
            }

            var map = new SeamStyleMap();
            foreach (SeamCorner corner in selected)
            {
                ProcessVisual(map, corner.Visual1, corner.Point, style);
                ProcessVisual(map, corner.Visual2, corner.Point, style);
            }

            SeamStyleSource[] array = map
                .Select(i => new SeamStyleSource(i.Key, i.Value.Start, i.Value.End))
                .ToArray();
            Host.UndoRedo.Record();

            foreach (SeamStyleSource source in array)
            {
                Host.PatternManager.Replace(source.Visual.Entity, source, ChangeSeamStyles, AddToHost);
            }

            Host.UndoRedo.Stop(Resources.SeamSelectorStyleUndoHeader);

            // Queued on the dispatcher instead of run inline. It hides entity handles again,
            // rebuilds corners from the current visuals, restores the selection by position,
            // redisplays nearby corners, refreshes bindings and returns focus to the view.
            Host.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ShowHandles(false);
                    BuildCornerHandles();

                    SelectCornerHandlesByMatchingPoint(selected);
                    ShowNearestCornerHandles(Host.LastTrackedPosition);

                    RaiseProperties();

                    Host.FocusView();
                }));
        }

        /// <summary>
        /// Only a true value applies the style; unchecking does nothing, and the getter reports the
        /// real state after RaiseProperties.
        /// </summary>
        public bool IsExtendChecked
        {
            get { return HasSeamStyle(SeamStyle.Extend); }
            set
            {
                if (value)
                {
                    SetSeamStyle(SeamStyle.Extend);
                }
            }
        }

        public bool IsSlantChecked
        {
            get { return HasSeamStyle(SeamStyle.Slant); }
            set
            {
                if (value)
                {
                    SetSeamStyle(SeamStyle.Slant);
                }
            }
        }

        public bool IsReturnChecked
        {
            get { return HasSeamStyle(SeamStyle.Return); }
            set
            {
                if (value)
                {
                    SetSeamStyle(SeamStyle.Return);
                }
            }
        }

        /// <summary>
        /// Same condition as a non-empty GetSelectedCorners, so style controls are enabled exactly
        /// when SetSeamStyle would act.
        /// </summary>
        public bool IsStylesEnabled
        {
            get { return _corners.Any(c => c.Handles.Any(h => h.IsSelected)); }
        }

        /// <summary>
        /// Replacement callback for ClearSeam and ToElements: swaps the visual for the new entity
        /// on the host stored in the state.
        /// </summary>
        private static void AddToHostStatic([NotNull] object state, [NotNull] Entity entity)
        {
            var source = (HostSource) state;
            source.Host.ReplaceVisual(source.Visual, entity, true);
        }

        /// <summary>
        /// Removes the selected continuous visuals and their entities, then adds back the entities
        /// EntitiesWithSeamPreset builds, all as one undo step. The host's selection-changed
        /// notification is queued on the dispatcher to run afterwards.
        /// </summary>
        public static void ApplySeamPreset([NotNull] IToolHost host, [NotNull] SeamPreset preset)
        {
            List<EntityVisual> visuals = host.Visuals.SelectedInteractable.Where(IsContinuous).ToList();
            var entities = new EntityCollection(visuals.Select(v => v.Entity));

            host.UndoRedo.Record();

            host.PatternManager.Remove(entities, ents =>
            {
                host.RemoveVisuals(visuals);
            });

            var source = new SeamPresetSource(entities, host, preset, host.ToolMap);
            host.PatternManager.Add(source, EntitiesWithSeamPreset, AddEntityCollectionToHost);

            host.UndoRedo.Stop(Resources.SeamSelectorPresetUndoHeader);

            host.Dispatcher.BeginInvoke(new Action(() => host.OnSelectedChanged()));
        }

        /// <summary>
        /// Adds a host visual for each entity produced by EntitiesWithSeamPreset.
        /// </summary>
        private static void AddEntityCollectionToHost([NotNull] object state, [NotNull] EntityCollection entities)
        {
            var source = (SeamPresetSource) state;
            foreach (Entity entity in entities)
            {
                source.Host.AddVisual(entity, true, true);
            }
        }

        /// <summary>
        /// Gives every continuous entity the preset's seam layer and width, but an existing seam
        /// keeps its own start and end styles. The results are grouped counterclockwise and walked
        /// with direction enforced, so the output may differ in order and direction from the input.
        /// </summary>
        [NotNull]
        private static EntityCollection EntitiesWithSeamPreset([NotNull] object state)
        {
            var updated = new EntityCollection();

            var source = (SeamPresetSource) state;
            var seam = new Quaneren.Core.Entities.Seam(source.Preset.Layer, source.Preset.Width, source.Preset.StartStyle,
                source.Preset.EndStyle);
            var tempEntities = new List<Entity>();
            foreach (ContinuousEntity entity in source.Entities.ContinuousEntities)
            {
                Layer layer = entity.Layer;
                Quaneren.Core.Plotting.Tool tool = null;
                if (source.ToolMap.ContainsKey(layer))
                {
                    tool = source.ToolMap[layer];
                }
                // For example, a layer mapped to a marking-process tool is kept, while a layer
                // missing from ToolMap, or mapped to another process, becomes the reference layer.
                layer = tool != null && tool.ProcessType.IsMarkingProcess() ? layer : source.ReferenceLayer;
                Quaneren.Core.Entities.Seam seam2 = entity.Seam != null ? seam.WithStartStyle(entity.Seam.StartStyle).WithEndStyle(entity.Seam.EndStyle) : seam;
                tempEntities.Add(entity.With(null, seam2).With(layer, null));
            }
            EntityGroupResult groupResult = new EntityCollection(tempEntities).GetGroupedEntities(
                PerimeterOptions.Everything, DirectionConstraint.CounterClockwise, CycleGroups.All);
            groupResult.DoContinuousPathAction(DirectionOptimization.EnforceDirection, updated.Add);

            return updated;
        }

        /// <summary>
        /// Sets the seam width to 0, keeping its layer and styles, and drops Notch dynamic entities
        /// while keeping the other dynamics; with width 0, HasSeam rejects the entity afterwards.
        /// </summary>
        [NotNull]
        private static Entity EntityWithNoSeamOrNotches([NotNull] object state)
        {
            var source = (HostSource) state;
            var entity = (ContinuousEntity) source.Visual.Entity;
            var dynamics = entity.DynamicEntities.Where(de => !(de is Quaneren.Core.Entities.Notches.Notch)).ToList();
            return entity.With(null, entity.Seam.WithWidth(0),
                dynamics.AsReadOnly());
        }

        /// <summary>
        /// Applies to selected continuous visuals with a non-zero seam; Record and Stop run even
        /// when none qualify, with no replacement in between.
        /// </summary>
        public static void ClearSeam([NotNull] IToolHost host)
        {
            HostSource[] array = host.Visuals.SelectedInteractable.Where(IsContinuous).Where(HasSeam)
                .Select(v => new HostSource(v, host)).ToArray();

            host.UndoRedo.Record();

            foreach (HostSource source in array)
            {
                host.PatternManager.Replace(source.Visual.Entity, source, EntityWithNoSeamOrNotches, AddToHostStatic);
            }

            host.UndoRedo.Stop(Resources.SeamSelectorClearedUndoHeader);
        }

        /// <summary>
        /// The pattern is grouped once, before any change, and each selected seamed entity's seam
        /// is turned into separate entities from that grouping. Visuals whose seam yields no
        /// entities are left untouched. Every conversion and seam removal is one undo step.
        /// </summary>
        public static void ToElements([NotNull] IToolHost host)
        {
            IEnumerable<HostSource> array = host.Visuals.SelectedInteractable.Where(IsContinuous).Where(HasSeam)
                .Select(v => new HostSource(v, host));

            host.UndoRedo.Record();

            EntityGroupResult groupResult = host.PatternManager.EditingSource.EditablePattern.GetGroupedEntities(
                    DirectionConstraint.CounterClockwise, CycleGroups.All);
            var dictionary = new Dictionary<HostSource, EntityCollection>();

            foreach (HostSource s in array)
            {
                EntityCollection entities = groupResult.SeamAsEntities((ContinuousEntity) s.Visual.Entity);
                if (entities.Count > 0)
                {
                    dictionary[s] = entities;
                }
            }

            foreach (var pair in dictionary)
            {
                foreach (Entity entity in pair.Value)
                {
                    // The state is the entity itself, so the factory just returns it and the
                    // callback adds it as a new host visual.
                    host.PatternManager.Add(entity, state => (Entity) state,
                        (state, e) => host.AddVisual(e, true, true), true);
                }
                // Once the seam's entities exist, the source entity loses its seam width and
                // notches.
                host.PatternManager.Replace(pair.Key.Visual.Entity, pair.Key, EntityWithNoSeamOrNotches, AddToHostStatic);
            }

            host.UndoRedo.Stop(Resources.SeamSelectorToElements);
        }
    }
}
