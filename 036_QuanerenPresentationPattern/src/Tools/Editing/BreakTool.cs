/*
 * Lets the user split selected continuous geometry (curves, lines, polys, rectangles) at chosen
 * points: on a geometry point, on an intersection with unselected geometry, or at every point
 * inside a marquee. BuildIntersectionDictionary pairs each selected entity with unselected ones
 * and stores the crossings in _intersections, and it mirrors them as phantom interactive points so
 * the selection assistant can detect them like real geometry points. Hovering drives
 * UpdateSelectionMarkers, which draws the selection ellipse at the candidate points. A mouse press
 * arms a ButtonPressed state, and the release performs the break. The BreakEntityAtPoints
 * overloads turn points into split fractions, and the results replace the originals through
 * ReplaceEntities. Selection or document changes rebuild the intersections and markers, and
 * Cleanup undoes the visual changes made in the constructor.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.BezierGroup;
using Quaneren.Presentation.Pattern.Elements.Poly;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Spline;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using SysPoint = System.Windows.Point;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Breaks sections of continuous geometry apart.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class BreakTool : EditingTool
    {
        #region Fields

        /// <summary>
        /// A single mid-point marker, drawn once per intersection by giving its element one
        /// translation matrix per point.
        /// </summary>
        private RenderDescription _intersectionRenderDescription;
        /// <summary>
        /// A single selection ellipse, repeated the same way at every point that a click or the
        /// marquee would break at.
        /// </summary>
        private RenderDescription _selectionRenderDescription;
        /// <summary>
        /// The four stroked arms of the cross drawn at the start of each closed poly or spline,
        /// which is where a closed shape's seam lies.
        /// </summary>
        private ReadOnlyCollection<RenderDescription> _closedGeometryRenderDescriptions;
        /// <summary>
        /// Every render description this tool adds to the canvas, kept together so that
        /// BuildVisuals and Cleanup can remove them in one call.
        /// </summary>
        private ReadOnlyCollection<RenderDescription> _allRenderDescriptions;

        /// <summary>
        /// Four arms at 90 degree steps give a plus-shaped cross.
        /// </summary>
        private const int ClosedMarkerRadialPointCount = 4;
        /// <summary>
        /// Each arm runs from one point size to twice that from the centre, leaving a gap in the
        /// middle where the start point itself is drawn.
        /// </summary>
        private const float ClosedMarkerInnerOuterRadiusMultiplier = 2f;
        /// <summary>
        /// A working copy of the setting, read while the marquee resizes and when it is released,
        /// and written back to Settings in Cleanup.
        /// </summary>
        private bool _isGeometryPointsIncludedInMarquee;
        private bool _isIntersectionsIncludedInMarquee;

        /// <summary>
        /// Set while Ctrl alone is held; it widens a break from the one point under the cursor to
        /// every candidate point on the same entity.
        /// </summary>
        private bool _isIncludingAllPoints;

        /// <summary>
        /// Keys are only selected entities and values are crossing positions with unselected
        /// entities, excluding points near their ends. The dictionary is rebuilt from scratch on
        /// each selection or document change.
        /// </summary>
        private readonly Dictionary<ContinuousEntity, List<Point2d>> _intersections = new Dictionary<ContinuousEntity, List<Point2d>>();

        #endregion Fields

        /// <summary>
        /// The order matters: BuildVisuals has to run before ShowIntersections and
        /// ShowClosedGeometryMarkers, because those write into the render descriptions it creates.
        /// The int.MaxValue argument is passed to the base EditingTool alongside the tool flags.
        /// </summary>
        public BreakTool(IEditor editor) : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/break/",
            EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis |
            EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection |
            EditingToolFlags.DimUnusableEntityTypes, int.MaxValue, SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            // The marquee toggles are copied from these settings below and stored back only when
            // the tool is cleaned up.
            Settings = GetSettings<BreakToolSettings>(true);

            // Pressed and released are separate profiles: the press only records a ButtonPressed
            // state, and the break happens on release.
            ProfileManager.AddProfiles(BreakGeometryPressedProfiles, BreakGeometryPressed);
            ProfileManager.AddProfiles(BreakGeometryReleasedProfiles, BreakGeometryReleased);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            SelectionAssistant.ClosestInteractivePointChanged += SelectionAssistant_ClosestInteractivePointChanged;

            // The selection centre point is turned off for this tool.
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            _isGeometryPointsIncludedInMarquee = Settings.IsGeometryPointsIncludedInMarquee;
            _isIntersectionsIncludedInMarquee = Settings.IsIntersectionsIncludedInMarquee;

            // The visuals must exist before the intersection markers and closed-shape markers
            // below are filled in.
            BuildVisuals();
            BuildIntersectionDictionary();

            // Passing false defers drawing so that the single Canvas.Render at the end draws
            // everything at once.
            ShowIntersections(false);
            ShowClosedGeometryMarkers(false);

            // The tool hides and dims its own geometry points, so these two calls are undone with
            // false in Cleanup.
            SetSelectionVisibilityFunction(true);
            DimUnusableGeometryPoints(true);

            SetCursor(Cursors.Arrow);

            Canvas.Render();
        }

        /// <summary>
        /// Reverses what the constructor set up: it removes the phantom points and the event
        /// handler, restores the default point visibility and brushes, removes this tool's render
        /// descriptions, and then persists the two marquee toggles before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            SelectionAssistant.PhantomInteractivePoints.Clear();
            SelectionAssistant.ClosestInteractivePointChanged -= SelectionAssistant_ClosestInteractivePointChanged;

            SetSelectionVisibilityFunction(false);
            DimUnusableGeometryPoints(false);
            Canvas.RemoveRenderDescriptions(_allRenderDescriptions, true);

            Settings.IsGeometryPointsIncludedInMarquee = _isGeometryPointsIncludedInMarquee;
            Settings.IsIntersectionsIncludedInMarquee = _isIntersectionsIncludedInMarquee;

            base.Cleanup();
        }

        #region Properties

        public override string Name => CoreResources.BreakTool;

        public override string Description => CoreResources.BreakToolDescription;

        public override string ImageName => "BreakAtIntersection";

        public BreakToolSettings Settings { get; }

        public bool IsGeometryPointsIncludedInMarquee
        {
            get => _isGeometryPointsIncludedInMarquee;
            set => Set(() => IsGeometryPointsIncludedInMarquee, ref _isGeometryPointsIncludedInMarquee, value);
        }

        public bool IsIntersectionsIncludedInMarquee
        {
            get => _isIntersectionsIncludedInMarquee;
            set => Set(() => IsIntersectionsIncludedInMarquee, ref _isIntersectionsIncludedInMarquee, value);
        }

        /// <summary>
        /// Changing this value refreshes the markers at once, so pressing or releasing Ctrl changes
        /// the preview without moving the mouse.
        /// </summary>
        public bool IsIncludingAllPoints
        {
            get => _isIncludingAllPoints;
            set
            {
                Set(() => IsIncludingAllPoints, ref _isIncludingAllPoints, value);

                UpdateSelectionMarkers();
            }
        }

        #endregion Properties

        #region Visual building and destroying

        /// <summary>
        /// Can be called more than once (for example after an initial-change request), so the
        /// previous descriptions are removed first to avoid drawing duplicates.
        /// </summary>
        private void BuildVisuals()
        {
            if (_allRenderDescriptions != null)
            {
                Canvas.RemoveRenderDescriptions(_allRenderDescriptions, true);
            }

            // The markers are built at the origin, and each use positions them with Matrix3x2
            // translations in MultipleRenders rather than by rebuilding them.
            _intersectionRenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(Editor, Point2d.Zero,
                Editor.Brushes.Common[PatternBrush.GeometryPoint], Editor.Brushes.Common[PatternBrush.Background], false);

            _selectionRenderDescription = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor,
                Point2d.Zero, Editor.Brushes.Common[PatternBrush.GeometryPoint], Editor.Brushes.Common[PatternBrush.Background]);

            float innerRadius = Editor.GeometryPointSize;
            float outerRadius = Editor.GeometryPointSize * ClosedMarkerInnerOuterRadiusMultiplier;

            List<RenderDescription> crossRenderDescriptions = new List<RenderDescription>(ClosedMarkerRadialPointCount);

            for (int i = 0; i < ClosedMarkerRadialPointCount; i++)
            {
                // For i = 0 to 3 this gives 0, 90, 180 and 270 degrees. With a point size of 4,
                // the first arm runs from (4, 0) to (8, 0).
                double angle = i * (Math.PI / 2);

                Vector2 from = new Vector2((float)Math.Cos(angle) * innerRadius,
                    (float)Math.Sin(angle) * innerRadius);

                Vector2 to = new Vector2((float)Math.Cos(angle) * outerRadius,
                    (float)Math.Sin(angle) * outerRadius);

                GeometryElement element = new GeometryElement(LineBuilder.Make(from, to), Editor.Brushes.Common[PatternBrush.GeometryPoint],
                    BasicElementFlags.None, GeometryDrawMethod.Stroked, 1f, GeometryStrokeWidthOptions.UseStrokeWidthFromView);

                crossRenderDescriptions.Add(new RenderDescription(element)
                {
                    AntialiasMode = AntialiasMode.Aliased,
                    ZOrder = PatternRenderingZOrders.GeometryPoint
                });
            }

            // The concatenated list below holds the intersection marker, then the selection
            // ellipse, then the four cross arms, giving six descriptions.
            _closedGeometryRenderDescriptions = crossRenderDescriptions.AsReadOnly();

            _allRenderDescriptions = new[] { _intersectionRenderDescription, _selectionRenderDescription }.Concat(_closedGeometryRenderDescriptions).ToList().AsReadOnly();

            Canvas.AddRenderDescriptions(_allRenderDescriptions, RenderDescriptionFlags.None);
        }

        /// <summary>
        /// Approximates a spline with a poly at a 0.001 tolerance and keeps the spline's layers,
        /// seam, dynamic entities, extension styles and order. It is used only for the
        /// spline-against-spline pre-check.
        /// </summary>
        private static PolyEntity ConvertSplineToPoly(SplineEntity entity)
        {
            return new PolyEntity(entity.Layer, entity.SecondaryLayers, entity.GetPoly(new PositiveDouble(0.001)),
                entity.Seam, entity.DynamicEntities, entity.ExtensionStyles, entity.Order);
        }

        /// <summary>
        /// Intersections exist only between a selected and an unselected entity. Selected entities
        /// are not tested against each other, and unselected ones are never keys.
        /// </summary>
        private void BuildIntersectionDictionary()
        {
            List<ContinuousEntity> selectedEntities = GetSelectedEntities<ContinuousEntity>().ToList();
            List<ContinuousEntity> unselectedEntities = GetUnselectedEntities<ContinuousEntity>().ToList();

            // Both collections are cleared together so that the phantom points never refer to
            // stale crossings, including when the early return below is taken.
            _intersections.Clear();
            SelectionAssistant.PhantomInteractivePoints.Clear();

            if (selectedEntities.Count == 0 || unselectedEntities.Count == 0)
            {
                return;
            }

            foreach (ContinuousEntity selectedEntity in selectedEntities)
            {
                foreach (ContinuousEntity unselectedEntity in unselectedEntities)
                {
                    // Inflating both bounds by 0.001 lets entities that only touch edge to edge
                    // still pass the cheap bounds test.
                    Point2d tolerance = new Point2d(0.001, 0.001);

                    RectangularBounds selectedBounds = selectedEntity.GetBounds().Inflate(tolerance);
                    RectangularBounds unselectedBounds = unselectedEntity.GetBounds().Inflate(tolerance);

                    if (selectedBounds.Intersects(unselectedBounds))
                    {
                        // Crossings within 0.011 of the selected entity's own start or end are
                        // dropped below, so an entity that only meets another at its endpoint
                        // produces no break point.
                        Point2d[] entityPoints = new[] { selectedEntity.Start, selectedEntity.End };

                        // When both entities are splines, their poly approximations are tested
                        // first. If those show no crossing away from the endpoints, the pair is
                        // skipped before the spline intersection below is computed.
                        if (selectedEntity is SplineEntity spline1 && unselectedEntity is SplineEntity spline2)
                        {
                            PolyEntity poly1 = ConvertSplineToPoly(spline1);
                            PolyEntity poly2 = ConvertSplineToPoly(spline2);

                            if (poly1.GetIntersectionPoints(poly2, 0.001).ExceptWithTolerance(entityPoints, (pt1, pt2) => pt1.IsWithinCircle(pt2, 0.011)).ToList().Count == 0)
                            {
                                continue;
                            }

                        }

                        // The last filter drops points within 0.011 of ones already stored for
                        // this entity from an earlier unselected entity. For example, if two
                        // unselected lines cross the selection at the same spot, only one point is
                        // kept.
                        List<Point2d> intersectionPoints = selectedEntity.GetIntersectionPoints(unselectedEntity, 0.001).ExceptWithTolerance(entityPoints, (p1, p2) => p1.IsWithinCircle(p2, 0.011)).Where(p => !_intersections.ContainsKey(selectedEntity) || !_intersections[selectedEntity].Any(p2 => p2.IsWithinCircle(p, 0.011))).ToList();

                        if (intersectionPoints.Count > 0)
                        {
                            // A later unselected entity extends the existing list for this key
                            // instead of replacing it.
                            if (_intersections.TryGetValue(selectedEntity, out List<Point2d> points))
                            {
                                points.AddRange(intersectionPoints);
                            }
                            else
                            {
                                _intersections.Add(selectedEntity, intersectionPoints);
                            }
                        }
                    }
                }
            }
            // One phantom point is added for each stored position and attached to the selected
            // entity's visual. Entities with no visual get no phantom points, although their
            // positions stay in _intersections.
            SelectionAssistant.PhantomInteractivePoints.AddRange(
                _intersections.Where(i => EntityVisuals.ContainsKey(i.Key)).SelectMany(i => i.Value, (i, p) => new { intersection = i, position = p }).Where(a => EntityVisuals.ContainsKey(a.intersection.Key)).Select(a => new PhantomInteractivePoint(EntityVisuals[a.intersection.Key], a.position) { IsVisible = true })
            );
        }

        /// <summary>
        /// Only continuous entities can be broken. This filter also drives the dimming, the point
        /// visibility and the selection assistant's detection.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity) => entity is ContinuousEntity;

        #endregion Visual building and destroying

        #region Geometry point visibility

        /// <summary>
        /// Start and End points are not usable, because a break there would leave nothing to split
        /// off. Usable points are arc midpoints, poly and spline points, bezier curve points,
        /// rectangle corners, and any point of type Point.
        /// </summary>
        private static bool IsGeometryPointUsable(IInteractivePoint interactivePoint)
        {
            if (interactivePoint is GeometryPoint point)
            {
                return point.Property.Equals(ArcGeometryPointProperty.Midpoint) ||
                       point.Property.Equals(PolyGeometryPointProperty.Point) ||
                       point.Property.Equals(SplineGeometryPointProperty.Point) ||
                       point.Property.Equals(BezierGroupGeometryPointProperty.CurvePoint) ||
                       point.Property.Equals(RectangleGeometryPointProperty.A) ||
                       point.Property.Equals(RectangleGeometryPointProperty.B) ||
                       point.Property.Equals(RectangleGeometryPointProperty.C) ||
                       point.Property.Equals(RectangleGeometryPointProperty.D) || point.PointType == GeometryPointType.Point;
            }
            return false;
        }

        /// <summary>
        /// Start and End points stay visible even though they can't be used.
        /// DimUnusableGeometryPoints draws them with the disabled brush.
        /// </summary>
        private static bool IsGeometryPointVisible(IInteractivePoint interactivePoint)
        {
            if (interactivePoint is GeometryPoint point)
            {
                return IsGeometryPointUsable(interactivePoint) ||
                point.PointType == GeometryPointType.Start ||
                    point.PointType == GeometryPointType.End;
            }
            return false;
        }

        private void SetSelectionVisibilityFunction(bool isEnabled)
        {
            foreach (Entity entity in EntityVisuals.Interactive.Where(IsEntityTypeUsable))
            {
                // Passing false stores the default (null) function, removing this tool's filter
                // from each usable entity's visual.
                EntityVisuals[entity].IsSelectedVisibilityFunction = isEnabled ? IsGeometryPointVisible : default(Func<IInteractivePoint, bool>);
            }
        }

        /// <summary>
        /// Repaints only the Start and End point shapes of usable entities. With true they get the
        /// disabled brush, and with false they get the normal geometry point brush again.
        /// </summary>
        private void DimUnusableGeometryPoints(bool isDimmed)
        {
            int brushId = isDimmed ? Editor.Brushes.Common[PatternBrush.Disabled] : Editor.Brushes.Common[PatternBrush.GeometryPoint];

            foreach (ShapeElement element in EntityVisuals.Interactive.Where(entity => IsEntityTypeUsable(entity))
                .SelectMany(entity => EntityVisuals[entity].GeometryPoints, (entity, geometryPoint) => new { entity, geometryPoint })
                .Where(a => a.geometryPoint.PointType == GeometryPointType.Start || a.geometryPoint.PointType == GeometryPointType.End)
                .SelectMany(a => a.geometryPoint.RenderDescriptions, (a, renderDescription) => new { a, renderDescription })
                .Select(a => new { a, element = a.renderDescription.Element as ShapeElement }).Where(a => a.element != null).Select(a => a.element))
            {
                element.Brush = brushId;
            }
        }

        #endregion Geometry point visibility

        #region Overrides

        /// <summary>
        /// Detection only: the selection assistant reports the closest point, using the selector
        /// tool's entity detection range and this tool's entity filter. Cursor changes are turned
        /// off because ShowSelectionMarkers and HideSelectionMarkers set the cursor themselves.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                IsCursorChangesAllowed = false
            };
        }

        /// <summary>
        /// Panning or zooming moves the geometry under a still cursor, so the closest point is
        /// detected again and the markers follow it.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            SelectionAssistant.Detect();

            UpdateSelectionMarkers();
        }

        protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_GotKeyboardFocus(sender, e);

            UpdateSelectionMarkers();
        }

        protected override void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_LostKeyboardFocus(sender, e);

            // While the view has no keyboard focus the markers are hidden, and they come back
            // through UpdateSelectionMarkers when focus returns.
            HideSelectionMarkers();
        }

        /// <summary>
        /// After any edit, including a break, the entities and their visuals may be new objects. So
        /// intersections, phantom points, visibility functions and dimming are all applied again
        /// before one render.
        /// </summary>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            HideSelectionMarkers();

            // Only an initial-change request rebuilds the render descriptions and re-applies the
            // dimming of unusable entity types.
            if (e.IsInitialRequested)
            {
                BuildVisuals();
                DimUnusableEntityTypes(EntityVisualBuildOptions.DynamicEntities, false);
            }

            BuildIntersectionDictionary();

            SetSelectionVisibilityFunction(true);
            DimUnusableGeometryPoints(true);

            ShowIntersections(false);
            ShowClosedGeometryMarkers(false);

            Canvas.Render();
        }

        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            // Only Ctrl on its own enables all-point breaking. Ctrl combined with Shift or any
            // other modifier falls to the default case and turns it off.
            switch (CurrentModifierFlags)
            {
                case ModifierFlags.Ctrl:
                    IsIncludingAllPoints = true;
                    break;

                default:
                    IsIncludingAllPoints = false;
                    break;
            }
        }

        /// <summary>
        /// Previews the marquee while it is dragged: every usable geometry point of a selected
        /// entity and every stored intersection inside the marquee gets a selection ellipse. With
        /// nothing selected, this returns before changing the markers.
        /// </summary>
        protected override void SelectionMarquee_Resizing(object sender, MarqueeResizeEventArgs e)
        {
            if (!EntitySelectionStates.Any(p => p.Value))
            {
                return;
            }

            List<Point2d> foundMarkerPositions = new List<Point2d>();

            if (_isGeometryPointsIncludedInMarquee)
            {
                foreach (GeometryPoint geometryPoint in GetSelectedEntities<ContinuousEntity>().SelectMany(entity => EntityVisuals[entity].GeometryPoints).Where(IsGeometryPointUsable))
                {
                    // Positions are converted to view coordinates because the marquee bounds are
                    // in view space.
                    SysPoint viewPoint = Canvas.Viewer.GetViewPoint(geometryPoint.Position.ToVector2()).ToPoint();

                    if (e.Bounds.Contains(viewPoint))
                    {
                        foundMarkerPositions.Add(geometryPoint.Position);
                    }
                }
            }

            if (_isIntersectionsIncludedInMarquee)
            {
                foreach (Point2d point in _intersections.SelectMany(i => i.Value))
                {
                    SysPoint viewPoint = Canvas.Viewer.GetViewPoint(point.ToVector2()).ToPoint();

                    if (e.Bounds.Contains(viewPoint))
                    {
                        foundMarkerPositions.Add(point);
                    }
                }
            }

            // When no point falls inside the marquee, the renders are cleared and the ellipse is
            // hidden, rather than left at stale positions.
            _selectionRenderDescription.Element.MultipleRenders = foundMarkerPositions.Any() ? foundMarkerPositions.Select(p => Matrix3x2.Translation(p.ToVector2())).ToList() : null;
            _selectionRenderDescription.IsVisible = foundMarkerPositions.Any();

            Canvas.Render();
        }

        /// <summary>
        /// Draws the intersection marker at every stored crossing of every selected entity, or
        /// hides it when there are none. A false argument lets callers collect several updates into
        /// one Canvas.Render.
        /// </summary>
        private void ShowIntersections(bool renderFrame = true)
        {
            _intersectionRenderDescription.Element.MultipleRenders = _intersections.Any() ? _intersections.Values.SelectMany(l => l).Select(p => Matrix3x2.Translation(p.ToVector2())).ToList() : null;
            _intersectionRenderDescription.IsVisible = _intersections.Any();

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        private void ShowClosedGeometryMarkers(bool renderFrame = true)
        {
            // Only closed polys and closed splines get the cross, placed at their start point.
            List<Matrix3x2> startPoints = GetSelectedEntities<ContinuousEntity>().Where(e => e is PolyEntity { IsClosed: true } or SplineEntity { IsClosed: true }).Select(e => Matrix3x2.Translation(e.Start.ToVector2())).ToList();

            foreach (RenderDescription renderDescription in _closedGeometryRenderDescriptions)
            {
                // All four arms share the same list of translations, so each closed start point
                // gets a full cross.
                renderDescription.Element.MultipleRenders = startPoints.Any() ? startPoints : null;
                renderDescription.IsVisible = startPoints.Any();
            }

            if (renderFrame)
            {
                Canvas.Render();
            }
        }

        /// <summary>
        /// A new selection changes which entities are selected and which are unselected, so the
        /// intersections and the closed-shape markers are rebuilt. Detection runs again, and
        /// everything is drawn in the single render at the end.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            BuildIntersectionDictionary();
            ShowIntersections(false);
            ShowClosedGeometryMarkers(false);

            SelectionAssistant.Detect();

            UpdateSelectionMarkers(false);

            Canvas.Render();
        }

        /// <summary>
        /// While a marquee is being dragged, cancel only abandons the marquee and returns to idle.
        /// Otherwise the base tool handles it.
        /// </summary>
        public override void Cancel(ProfileData data = null)
        {
            if (SelectionMarquee.IsVisible)
            {
                SelectionMarquee.Hide();
                ReleaseMouseCapture();
                HideSelectionMarkers();
                Idle();
            }
            else
            {
                base.Cancel(data);
            }
        }

        #endregion Overrides

        #region Selection markers

        /// <summary>
        /// Returns whether the point can be broken at, and the positions that a click on it would
        /// break at. These are that one position, or with IsIncludingAllPoints every candidate on
        /// the same entity. A phantom point whose entity has no stored intersections returns false.
        /// </summary>
        private (bool, List<Point2d>) GetSelectionPoints(IInteractivePoint interactivePoint)
        {
            // The null-conditional access makes a null point, or a point whose entity isn't
            // continuous, return false as well.
            if (interactivePoint?.ParentVisual.Entity is not ContinuousEntity entity)
            {
                return (false, null);
            }

            switch (interactivePoint)
            {
                case GeometryPoint:
                    // For example, with Ctrl held over a poly point, every usable point of that
                    // poly is marked, not only the hovered one.
                    return (true, IsIncludingAllPoints ? EntityVisuals[entity].GeometryPoints.Where(IsGeometryPointUsable)
                    .Select(p => p.Position).ToList() : new List<Point2d> { interactivePoint.Position });

                case PhantomInteractivePoint:
                    {
                        if (_intersections.ContainsKey(entity))
                        {
                            // The stored list itself is returned, not a copy.
                            return (true, IsIncludingAllPoints ? _intersections[entity] : new List<Point2d> { interactivePoint.Position });
                        }
                        break;
                    }
            }
            return (false, null);
        }

        /// <summary>
        /// Points the ellipse at the positions from GetSelectionPoints and shows the hand cursor
        /// when they are valid. An invalid point only clears the ellipse and leaves the cursor as
        /// it is.
        /// </summary>
        private void ShowSelectionMarkers(IInteractivePoint interactivePoint, bool renderFrame = true)
        {
            (bool isValid, List<Point2d> points) = GetSelectionPoints(interactivePoint);

            _selectionRenderDescription.Element.MultipleRenders = isValid ? points.Select(p => Matrix3x2.Translation(p.ToVector2())).ToList() : null;
            _selectionRenderDescription.IsVisible = isValid;

            if (renderFrame)
            {
                Canvas.Render();
            }

            if (isValid)
            {
                SetCursor(Cursors.Hand);
            }
        }

        /// <summary>
        /// Does nothing when the ellipse is already hidden, which avoids a redundant render and
        /// cursor change. The null check covers calls made before BuildVisuals has created the
        /// ellipse.
        /// </summary>
        private void HideSelectionMarkers(bool renderFrame = true)
        {
            if (_selectionRenderDescription == null || !_selectionRenderDescription.IsVisible)
            {
                return;
            }

            _selectionRenderDescription.Element.MultipleRenders = null;
            _selectionRenderDescription.IsVisible = false;

            if (renderFrame)
            {
                Canvas.Render();
            }

            SetCursor(string.Empty);
        }

        /// <summary>
        /// Skipped while the tool is busy. Start and End geometry points fall to the default case
        /// and hide the markers, because they are not usable.
        /// </summary>
        private void UpdateSelectionMarkers(bool renderFrame = true)
        {
            if (IsBusy)
            {
                return;
            }

            switch (SelectionAssistant.ClosestInteractivePoint)
            {
                case GeometryPoint point when IsGeometryPointUsable(point):
                    ShowSelectionMarkers(point, renderFrame);
                    break;

                case PhantomInteractivePoint point:
                    ShowSelectionMarkers(point, renderFrame);
                    break;

                default:
                    HideSelectionMarkers(renderFrame);
                    break;
            }
        }

        private void SelectionAssistant_ClosestInteractivePointChanged(object sender, EventArgs e)
        {
            UpdateSelectionMarkers();
        }

        #endregion Selection markers

        #region Break operations

        /// <summary>
        /// Each point is mapped to the curve parameter closest to it, and the curve is split there
        /// with a 0.001 tolerance. An empty result means that nothing was broken, and callers then
        /// return to idle instead of replacing anything.
        /// </summary>
        private static IEnumerable<Entity> BreakEntityAtPoints(CurveEntity entity, IEnumerable<Point2d> points)
        {
            double[] fractions = points.Select(i => entity.Curve.GetClosestTval(i)).ToArray();

            if (fractions.Length == 0)
            {
                return new List<Entity>();
            }

            EntitySplitResult splitResult = entity.Split(fractions, 0.001);

            if (splitResult.Type == EntitySplitResult.SplitType.None)
            {
                return new List<Entity>();
            }

            switch (entity)
            {
                case SplineEntity spline:
                    // Spline and bezier group pieces go through the entity's tolerance
                    // optimisation, while other curves return their split pieces unchanged.
                    return spline.OptimizeSplitResultsForTolerance(splitResult.Result);

                case BezierGroupEntity bezierGroup:
                    return bezierGroup.OptimizeSplitResultsForTolerance(splitResult.Result);

                default:
                    return splitResult.Result;
            }
        }

        /// <summary>
        /// The fraction is the distance from A to the nearest point on the line, divided by the
        /// line's length. For a line from (0,0) to (10,0) and a point (4,1), the nearest point is
        /// (4,0), giving 0.4.
        /// </summary>
        private static IEnumerable<Entity> BreakEntityAtPoints(LineEntity entity, IEnumerable<Point2d> points)
        {
            double[] fractions = points.Select(i => entity.A.DistanceTo(entity.ClosestCurvePoint(i)) / entity.GetArcLength()).ToArray();

            EntitySplitResult entitySplitResult = entity.Split(fractions, 0);

            if (entitySplitResult.Type != EntitySplitResult.SplitType.None)
            {
                return entitySplitResult.Result;
            }

            return new List<Entity>();
        }

        /// <summary>
        /// Rewrites any poly piece that has exactly two geometry points as a LineEntity between its
        /// start and end, keeping its layers, seam, dynamic entities, extension styles and order.
        /// Other pieces pass through unchanged.
        /// </summary>
        private static IEnumerable<Entity> Simplify(IEnumerable<Entity> entities)
        {
            foreach (Entity entity in entities)

                if (entity is PolyEntity poly && poly.Geometry.Count == 2)
                {
                    yield return new LineEntity(poly.Layer, poly.SecondaryLayers, new Line2d(poly.Start, poly.End),
                        poly.Seam, poly.DynamicEntities, poly.ExtensionStyles, poly.Order);
                }
                else
                {
                    yield return entity;
                }
        }

        private static IEnumerable<Entity> BreakEntityAtPoints(PolyEntity entity, IEnumerable<Point2d> points)
        {
            // Materialises the points once, because they are counted, indexed and passed on below.
            IList<Point2d> pointList = points as IList<Point2d> ?? points.ToList();

            if (pointList.Count == 0)
            {
                return new List<Entity>();
            }

            EntitySplitResult splitResult;

            // A single point at the start or end of a closed poly lies on its seam, so the poly is
            // split into its individual segments rather than at fractions.
            if (pointList.Count == 1 && entity.IsClosed && (pointList[0].IsWithinCircle(entity.Start, 0.011) ||
                    pointList[0].IsWithinCircle(entity.End, 0.011)))
            {
                splitResult = entity.SplitIntoSegments();
            }
            else
            {
                splitResult = entity.Split(entity.Geometry.ClosestFractions(pointList));
            }

            if (splitResult.Type != EntitySplitResult.SplitType.None)
            {
                return Simplify(splitResult.Result);
            }
            return new List<Entity>();
        }

        /// <summary>
        /// Dispatches on the runtime type, and the CurveEntity case is tested first. Rectangles are
        /// broken as their poly form, and any other entity gives an empty result.
        /// </summary>
        public static IEnumerable<Entity> BreakEntityAtPoints(Entity entity, IEnumerable<Point2d> points)
        {
            switch (entity)
            {
                case CurveEntity curveEntity:
                    return BreakEntityAtPoints(curveEntity, points);

                case LineEntity lineEntity:
                    return BreakEntityAtPoints(lineEntity, points);

                case PolyEntity polyEntity:
                    return BreakEntityAtPoints(polyEntity, points);

                case RectangleEntity rectangleEntity:
                    return BreakEntityAtPoints(rectangleEntity.AsPoly, points);

                default:
                    return new List<Entity>();
            }
        }

        /// <summary>
        /// Breaks every selected entity at its usable geometry points inside the marquee and at the
        /// stored intersections inside it, as far as the two toggles allow. Everything broken goes
        /// into one replacement with one report.
        /// </summary>
        private void BreakGeometryWithMarqueeSelection(SysPoint initialLocation)
        {
            // The rectangle spans from the press location to the release point, in view
            // coordinates.
            Rect rect = SelectionMarquee.Select(initialLocation, InputEventManager.ReleasePoint);

            Dictionary<Entity, List<Point2d>> entityUnselectedGeometryPoints = new Dictionary<Entity, List<Point2d>>();

            SelectionMarquee.Hide();

            if (_isGeometryPointsIncludedInMarquee)
            {
                foreach (Entity entity in EntityVisuals.SelectedInteractive)
                {
                    List<GeometryPoint> usableGeometryPoints = EntityVisuals[entity].GeometryPoints.Where(IsGeometryPointUsable).ToList();

                    if (usableGeometryPoints.Count > 0)
                    {
                        // Entities get an entry once they have usable points, even when none lies
                        // inside the marquee. Entries left empty are skipped further down.
                        entityUnselectedGeometryPoints.Add(entity, new List<Point2d>());
                    }

                    foreach (GeometryPoint geometryPoint in usableGeometryPoints)
                    {
                        SysPoint viewPoint = Canvas.Viewer.GetViewPoint(geometryPoint.Position.ToVector2()).ToPoint();

                        if (rect.Contains(viewPoint))
                        {
                            entityUnselectedGeometryPoints[entity].Add(geometryPoint.Position);
                        }
                    }
                }
            }

            if (_isIntersectionsIncludedInMarquee)
            {
                foreach (KeyValuePair<ContinuousEntity, List<Point2d>> intersection in _intersections)
                {
                    // An entity can hold both its geometry points and its intersections in one
                    // list, so one split handles both kinds.
                    if (!entityUnselectedGeometryPoints.ContainsKey(intersection.Key))
                    {
                        entityUnselectedGeometryPoints.Add(intersection.Key, new List<Point2d>());
                    }

                    foreach (Point2d point in intersection.Value)
                    {
                        SysPoint viewPoint = Canvas.Viewer.GetViewPoint(point.ToVector2()).ToPoint();

                        if (rect.Contains(viewPoint))
                        {
                            entityUnselectedGeometryPoints[intersection.Key].Add(point);
                        }
                    }
                }
            }

            List<Entity> initialEntities = new List<Entity>();
            List<Entity> resultEntities = new List<Entity>();

            foreach (KeyValuePair<Entity, List<Point2d>> point in entityUnselectedGeometryPoints)
            {
                // Entities with no points inside the marquee are left untouched and stay out of
                // the report.
                if (point.Value.Count == 0)
                {
                    continue;
                }

                List<Entity> breakResult = BreakEntityAtPoints(point.Key, point.Value).ToList();

                // Only entities whose break produced pieces are replaced. The rest stay as they
                // were.
                if (breakResult.Any())
                {
                    initialEntities.Add(point.Key);
                    resultEntities.AddRange(breakResult);
                }
            }

            // If nothing was broken, the tool returns to idle without making an edit.
            if (initialEntities.Count == 0 || resultEntities.Count == 0)
            {
                Idle();
                return;
            }

            ReplaceEntities(initialEntities.AsReadOnly(), resultEntities.AsReadOnly(),
                new BreakToolReport(initialEntities, resultEntities, entityUnselectedGeometryPoints), false, true);
        }

        /// <summary>
        /// Breaks the point's entity at that one position, or with IsIncludingAllPoints at all of
        /// its usable geometry points. An empty result means the entity is left unchanged.
        /// </summary>
        private void BreakAtGeometryPoint(GeometryPoint point)
        {
            Entity entity = point.ParentVisual.Entity;

            ReadOnlyCollection<Entity> initialEntities = new[] { entity }.ToReadOnly();

            ReadOnlyCollection<Entity> resultEntities = IsIncludingAllPoints ? BreakEntityAtPoints(entity,
                EntityVisuals[entity].GeometryPoints.Where(IsGeometryPointUsable).Select(p => p.Position)).ToReadOnly() : BreakEntityAtPoints(entity, new[] { point.Position }).ToReadOnly();

            if (!resultEntities.Any())
            {
                Idle();
                return;
            }

            ReplaceEntities(initialEntities, resultEntities, new BreakToolReport(initialEntities, resultEntities, point), false, true);
        }

        /// <summary>
        /// Returns the hovered intersection alone, or with IsIncludingAllPoints every stored
        /// intersection for the point's entity.
        /// </summary>
        private IEnumerable<Point2d> GetIntersectionPoints(PhantomInteractivePoint point)
        {
            if (!IsIncludingAllPoints)
            {
                return new[] { point.Position };
            }

            if (!_intersections.TryGetValue((ContinuousEntity)point.ParentVisual.Entity, out List<Point2d> points))
            {
                return null;
            }

            return points;
        }

        /// <summary>
        /// Replaces the entity that owns the phantom point with its pieces. The report records the
        /// intersection positions used.
        /// </summary>
        private void BreakAtIntersection(PhantomInteractivePoint point)
        {
            List<Point2d> intersectionPoints = GetIntersectionPoints(point).ToList();

            Entity entity = point.ParentVisual.Entity;

            ReadOnlyCollection<Entity> initialEntities = new[] { entity }.ToReadOnly();

            IEnumerable<Entity> breakResult = BreakEntityAtPoints(entity, intersectionPoints);

            ReadOnlyCollection<Entity> result = breakResult?.ToReadOnly();

            if (result == null || !result.Any())
            {
                Idle();
                return;
            }

            ReplaceEntities(initialEntities, result,
                new BreakToolReport(initialEntities, result, intersectionPoints), false, true);
        }
        #endregion Break operations

        #region Profile' actions

        /// <summary>
        /// A press arms the break only when something is being hovered and the tool isn't busy.
        /// Without a hovered point, no ButtonPressed state is set here.
        /// </summary>
        private void BreakGeometryPressed(ProfileData data)
        {
            if (IsBusy || SelectionAssistant.ClosestInteractivePoint == null)
            {
                return;
            }

            CurrentState = new ButtonPressed(true);
        }



        /// <summary>
        /// A plain left press and a press with one Shift key both arm the break.
        /// </summary>
        public IEnumerable<Profile> BreakGeometryPressedProfiles
        {
            get
            {
                yield return new MouseProfile("BreakGeometryPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);

                yield return new ModifierMouseProfile("BreakGeometryPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);

                // Ctrl on its own turns on all-point breaking, so a press with it held arms the
                // break as well.
                yield return new ModifierMouseProfile("BreakGeometryPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// The action on release depends on the state: a marquee breaks at everything inside it,
        /// but only when something is selected, while a plain press breaks at whatever is closest
        /// at the moment of release.
        /// </summary>
        private void BreakGeometryReleased(ProfileData data)
        {
            switch (CurrentState)
            {
                case MarqueeSelecting marqueeSelecting:
                    {
                        if (EntitySelectionStates.Any(p => p.Value))
                        {
                            BreakGeometryWithMarqueeSelection(marqueeSelecting.ClickPoint);
                        }
                        break;
                    }

                case ButtonPressed:

                    switch (SelectionAssistant.ClosestInteractivePoint)
                    {
                        case GeometryPoint point:
                            BreakAtGeometryPoint(point);
                            break;

                        case PhantomInteractivePoint point:
                            BreakAtIntersection(point);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Left-button release is matched with no modifier or with one, two or three modifiers, so
        /// holding keys never blocks the break.
        /// </summary>
        public IEnumerable<Profile> BreakGeometryReleasedProfiles
        {
            get
            {
                yield return new MouseProfile("BreakGeometryReleased", MouseEvent.MouseUp, MouseButton.Left);

                yield return new ModifierMouseProfile("BreakGeometryReleased", MouseEvent.MouseUp, MouseButton.Left,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile("BreakGeometryReleased", MouseEvent.MouseUp, MouseButton.Left,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("BreakGeometryReleased", MouseEvent.MouseUp, MouseButton.Left,
                    ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Performs the same break as a mouse release on the point that is currently closest.
        /// CanAccept limits this to geometry and phantom points.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            switch (SelectionAssistant.ClosestInteractivePoint)
            {
                case GeometryPoint point:
                    BreakAtGeometryPoint(point);
                    break;

                case PhantomInteractivePoint point:
                    BreakAtIntersection(point);
                    break;
            }
        }

        protected override bool CanAccept() => this.SelectionAssistant.ClosestInteractivePoint is GeometryPoint || (this.SelectionAssistant.ClosestInteractivePoint is PhantomInteractivePoint);

        #endregion Profile' actions

        #region Help Text

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // The Shift entry is passed ModifierFlags.Ctrl as its third argument.
            yield return new HelpTextItem("LMB", Resources.BreakToolHelpTextForLmb);
            yield return new HelpTextItem("Shift", Resources.BreakToolHelpTextForShift, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }

        #endregion Help Text
    }
}
