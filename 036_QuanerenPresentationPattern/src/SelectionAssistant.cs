/*
 * Tracks which pattern entities and interactive points lie under the mouse, and turns that into
 * cursor changes, stroke highlighting, change events and, in one mode, temporary selection. Each
 * registered mouse-move profile calls Detect. Detect first checks the origin and the interactive
 * points on selected visuals, then looks up the lazily built spatial grid cell under the tracked
 * canvas point and filters that cell's entities by distance or by bounds. The detected-entity
 * list, ClosestEntity, ClosestInteractivePoint and the _isDetectionStateCleared flag carry state
 * between moves, and ClearDetectionState resets them when the view changes or the mouse leaves.
 * SetupWith and RestoreConfiguration let another configurator apply its settings for a while and
 * then restore the earlier ones.
 */
namespace Quaneren.Presentation.Pattern
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using Quaneren.Presentation.Pattern.Tools;
    using Quaneren.Presentation.Core.Rendering.Spatial;

    /// <summary>
    /// Wraps an editor and registers Detect as the handler for mouse-move input. Grid construction
    /// and the per-move detection read editor state such as EntityVisuals, Canvas and
    /// EditingSource.
    /// </summary>
    public class SelectionAssistant : InterfaceWrapper, ISelectionAssistantConfigurator
    {
        /// <summary>
        /// Holds the settings in force before the first SetupWith(configurator) call, and stays
        /// null while no temporary configuration is applied.
        /// </summary>
        private SelectionAssistantConfiguration _savedConfiguration;
        /// <summary>
        /// Lets ClearDetectionState do its work once until a Detect pass finds entities again. The
        /// default false makes the first clear run in full.
        /// </summary>
        private bool _isDetectionStateCleared;
        /// <summary>
        /// Built on first access through SpatialGrid and rebuilt by Reset. Nothing else updates it
        /// when entities change.
        /// </summary>
        private SpatialGrid<Entity> _spatialGrid;

        public bool IsCursorChangesAllowed { get; set; } = true;
        public Cursor DefaultCursor { get; set; } = Cursors.Arrow;
        public Cursor CursorOnDetection { get; set; } = Cursors.Arrow;
        private readonly List<Entity> _detectedEntities = new List<Entity>();
        private readonly List<IInteractivePoint> _closestInteractivePoints = new List<IInteractivePoint>();
        public List<PhantomInteractivePoint> PhantomInteractivePoints { get; } = new List<PhantomInteractivePoint>();

        /// <summary>
        /// SetupWith accepts a null configuration and then only clears detection state. View and
        /// canvas events are hooked in PatternEditor_Loaded rather than here.
        /// </summary>
        public SelectionAssistant(IEditor editor, SelectionAssistantConfiguration configuration) : base(editor)
        {
            SetupWith(configuration);
            InputEventManager.ProfileManager.AddProfiles(DetectProfiles, Detect);
            Loaded += PatternEditor_Loaded;
        }

        /// <summary>
        /// Removes the two handlers that PatternEditor_Loaded attached, and checks each owner for
        /// null first.
        /// </summary>
        public override void Cleanup()
        {
            if (View != null)
            {
                View.MouseLeave -= View_MouseLeave;
            }

            if (Canvas != null)
            {
                Canvas.Viewer.ViewChanged -= Viewer_ViewChanged;
            }
        }

        /// <summary>
        /// Installs eleven selection actions on the tool. UninstallDefaultSelectionActions lists
        /// the same eleven types, so any action added here must be added there as well.
        /// </summary>
        public void InstallDefaultSelectionActions(EditingTool editingTool)
        {
            editingTool.InstallAction(new Actions.SelectEntity(editingTool.Editor));
            editingTool.InstallAction(new Actions.SelectEntityPath(editingTool.Editor));
            editingTool.InstallAction(new Actions.SelectAllEntities(editingTool.Editor));
            editingTool.InstallAction(new Actions.DeselectAllEntities(editingTool.Editor));
            editingTool.InstallAction(new Actions.UnselectAllEntities(editingTool.Editor));
            editingTool.InstallAction(new Actions.InvertEntitySelection(editingTool.Editor));
            editingTool.InstallAction(new Actions.SelectMultipleEntities(editingTool.Editor));
            editingTool.InstallAction(new Actions.ResizeSelectionMarquee(editingTool.Editor, true, true));
            editingTool.InstallAction(new Actions.CancelSelectingByMarquee(editingTool.Editor));
            editingTool.InstallAction(new Actions.SelectEntitiesByMarquee(editingTool.Editor));
            editingTool.InstallAction(new Actions.ClearInteractiveObject(editingTool.Editor));
        }

        /// <summary>
        /// Removes actions by type, so it also removes instances that
        /// InstallDefaultSelectionActions did not create.
        /// </summary>
        public void UninstallDefaultSelectionActions(EditingTool editingTool)
        {
            editingTool.UninstallActions(new[] {
                typeof(Actions.SelectEntity),
                typeof(Actions.SelectEntityPath),
                typeof(Actions.SelectAllEntities),
                typeof(Actions.DeselectAllEntities),
                typeof(Actions.UnselectAllEntities),
                typeof(Actions.InvertEntitySelection),
                typeof(Actions.SelectMultipleEntities),
                typeof(Actions.ResizeSelectionMarquee),
                typeof(Actions.CancelSelectingByMarquee),
                typeof(Actions.SelectEntitiesByMarquee),
                typeof(Actions.ClearInteractiveObject)
            });
        }



        #region Spatial Grid

        /// <summary>
        /// Sizes the grid from the combined bounds of all entities in the editable pattern. In
        /// InBounds mode, arc centres and Bezier control points are part of those bounds, so a
        /// cursor near a handle outside the curve still falls inside the grid.
        /// </summary>
        private void BuildSpatialGrid()
        {
            var entities = EditingSource.EditablePattern.Entities;

            var isInFilter = EntityDetectionMode == SelectionAssistantEntityDetectionMode.InBounds;
            var fullBounds = isInFilter ? new RectangularBounds(entities.Select(GetBoundsHandleInclusive)) : new RectangularBounds(entities);

            // Empty combined bounds go through InflateZeroDimension before the build. The public
            // overload would otherwise return an empty grid for them.
            if (fullBounds.IsEmpty)
            {
                fullBounds = fullBounds.InflateZeroDimension(3);
            }

            _spatialGrid = BuildSpatialGrid(entities, fullBounds);
            UpdateSpatialGridVisual();
        }

        /// <summary>
        /// Builds the grid on first access. Detect reads it on every move, so the first move after
        /// construction or Reset pays the build cost.
        /// </summary>
        public SpatialGrid<Entity> SpatialGrid
        {
            get
            {
                if (_spatialGrid == null)
                {
                    BuildSpatialGrid();
                }

                return _spatialGrid;
            }
        }

        #endregion



        #region Configuration

        private SelectionAssistantMode _assistantMode;
        /// <summary>
        /// Switching to DetectionAndSelection deselects every entity first. In that mode the
        /// selection state shows what is under the cursor, so a selection made earlier would be
        /// mixed in with it.
        /// </summary>
        public SelectionAssistantMode AssistantMode
        {
            get => _assistantMode;
            set
            {
                _assistantMode = value;
                if (value == SelectionAssistantMode.DetectionAndSelection)
                {
                    DeselectAllEntities();
                }
            }
        }

        private SelectionAssistantEntityDetectionMode _entityDetectionMode;
        /// <summary>
        /// Writing this property runs Detect at once so the result reflects the new mode. SetupWith
        /// writes the backing field instead, which skips that call.
        /// </summary>
        public SelectionAssistantEntityDetectionMode EntityDetectionMode
        {
            get => _entityDetectionMode;
            set
            {
                _entityDetectionMode = value;
                Detect();
            }
        }

        public Func<Entity, bool> FilterFunction { get; set; }

        private double _entityDetectionRange;
        /// <summary>
        /// The range is in view units. DistanceFromPoint compares it with the scaled canvas
        /// distance, and InBounds divides it by the scale factor to get a canvas inflation. Setting
        /// it runs Detect.
        /// </summary>
        public double EntityDetectionRange
        {
            get => _entityDetectionRange;
            set
            {
                _entityDetectionRange = value;
                Detect();
            }
        }

        /// <summary>
        /// When set, the closest entity is drawn with the highlight stroke width while no
        /// interactive point is under the cursor.
        /// </summary>
        public bool IsChangingClosestEntityStrokeWidth { get; set; }

        /// <summary>
        /// Lets ChangeEntityStrokeWidth restyle an entity even when the settings ask to keep
        /// selected entities highlighted.
        /// </summary>
        public bool IsBypassingSelectionStateCheck { get; set; }

        public bool IsCursorOnEntityDetectionWhenSelectedEnabled { get; set; }
        public string CursorOnEntityDetectionWhenSelected { get; set; }
        public Func<bool> CursorOnEntityDetectionWhenSelectedTestFunction { get; set; }

        /// <summary>
        /// When false, DetectClosestInteractivePoint only clears the closest interactive point.
        /// </summary>
        public bool DetectInteractivePoints { get; set; }
        /// <summary>
        /// A null or empty array accepts every interactive point type. Otherwise the runtime type
        /// must exactly equal one of the listed types.
        /// </summary>
        public Type[] DetectInteractivePointTypes { get; set; }
        public Cursor InteractivePointCursorOverride { get; set; }
        /// <summary>
        /// View_MouseLeave clears detection only when this is true and the mode is not Disabled.
        /// </summary>
        public bool ClearDetectionOnMouseLeavingView { get; set; }

        /// <summary>
        /// Takes a snapshot of the current settings. SetupWith(configurator) keeps this snapshot as
        /// the state to restore, and other assistants can be configured from it through
        /// ISelectionAssistantConfigurator.
        /// </summary>
        public SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration
        {
            AssistantMode = AssistantMode,

            EntityDetectionMode = EntityDetectionMode,
            EntityDetectionRange = EntityDetectionRange,
            OriginDetectionRange = OriginDetectionRange,
            IsChangingClosestEntityStrokeWidth = IsChangingClosestEntityStrokeWidth,
            FilterFunction = FilterFunction,

            IsCursorChangesAllowed = IsCursorChangesAllowed,
            DefaultCursor = DefaultCursor,
            CursorOnEntityDetection = CursorOnDetection,
            IsCursorOnEntityDetectionWhenSelectedEnabled = IsCursorOnEntityDetectionWhenSelectedEnabled,
            CursorOnEntityDetectionWhenSelected = CursorOnEntityDetectionWhenSelected,
            CursorOnEntityDetectionWhenSelectedTestFunction = CursorOnEntityDetectionWhenSelectedTestFunction,

            DetectInteractivePoints = DetectInteractivePoints,
            DetectInteractivePointTypes = DetectInteractivePointTypes,
            InteractivePointCursorOverride = InteractivePointCursorOverride,
            ClearDetectionOnMouseLeavingView = ClearDetectionOnMouseLeavingView,
        };

        /// <summary>
        /// Clears detection first so no highlight or temporary selection made under the old
        /// settings remains. AssistantMode goes through its property so the deselect rule applies.
        /// Mode and range go to their fields so that no Detect runs while the other settings are
        /// still being copied.
        /// </summary>
        private void SetupWith(SelectionAssistantConfiguration configuration)
        {
            ClearDetectionState();

            if (configuration == null)
            {
                return;
            }

            AssistantMode = configuration.AssistantMode;
            _entityDetectionMode = configuration.EntityDetectionMode;
            _entityDetectionRange = configuration.EntityDetectionRange;
            OriginDetectionRange = configuration.OriginDetectionRange;
            IsChangingClosestEntityStrokeWidth = configuration.IsChangingClosestEntityStrokeWidth;
            FilterFunction = configuration.FilterFunction;

            IsCursorChangesAllowed = configuration.IsCursorChangesAllowed;
            DefaultCursor = configuration.DefaultCursor;
            CursorOnDetection = configuration.CursorOnEntityDetection;
            IsCursorOnEntityDetectionWhenSelectedEnabled = configuration.IsCursorOnEntityDetectionWhenSelectedEnabled;
            CursorOnEntityDetectionWhenSelected = configuration.CursorOnEntityDetectionWhenSelected;
            CursorOnEntityDetectionWhenSelectedTestFunction = configuration.CursorOnEntityDetectionWhenSelectedTestFunction;

            DetectInteractivePoints = configuration.DetectInteractivePoints;
            DetectInteractivePointTypes = configuration.DetectInteractivePointTypes;
            InteractivePointCursorOverride = configuration.InteractivePointCursorOverride;
            ClearDetectionOnMouseLeavingView = configuration.ClearDetectionOnMouseLeavingView;
        }

        /// <summary>
        /// Saves the current settings only when none are saved yet. After configurators A and then
        /// B, RestoreConfiguration goes back to the settings in force before A, not to A's
        /// settings.
        /// </summary>
        public void SetupWith(ISelectionAssistantConfigurator configurator)
        {
            if (_savedConfiguration == null)
            {
                _savedConfiguration = GetSelectionAssistantConfiguration();
            }

            SetupWith(configurator.GetSelectionAssistantConfiguration());
        }

        /// <summary>
        /// Does nothing when no configuration was saved. Afterwards the saved slot is empty, so the
        /// next SetupWith(configurator) saves again.
        /// </summary>
        public void RestoreConfiguration()
        {
            if (_savedConfiguration == null)
            {
                return;
            }

            SetupWith(_savedConfiguration);
            _savedConfiguration = null;
        }
        #endregion



        #region Cursor Detection and Closest Entity

        /// <summary>
        /// Uses the rendering bounds when they are valid. When they are not, InBounds mode falls
        /// back to the handle-inclusive bounds, and other modes keep whatever GetBoundsForRendering
        /// returned.
        /// </summary>
        private RectangularBounds GetBoundsForSpatialGrid(Entity entity, ToolMap toolMap)
        {
            var bounds = entity.GetBoundsForRendering(toolMap, out var currentPropertyIsValid);

            if (currentPropertyIsValid)
            {
                return bounds;
            }

            if (EntityDetectionMode != SelectionAssistantEntityDetectionMode.InBounds)
            {
                return bounds;
            }

            return GetBoundsHandleInclusive(entity);
        }

        /// <summary>
        /// Returns an empty grid when there are no entities, the bounds are empty or no tool map
        /// exists yet, so callers always get a grid object. The fixed cell size and the depth
        /// argument are passed to SpatialGrid unchanged.
        /// </summary>
        public SpatialGrid<Entity> BuildSpatialGrid(IList<Entity> entities, RectangularBounds bounds)
        {
            if (entities.Count == 0 || bounds.IsEmpty || EditingSource.ToolMap == null)
            {
                return new SpatialGrid<Entity>();
            }

            CanvasStatistics?.SpatialGridConstruction.Start();
            // The tool map is read once, so every per-entity bounds call inside the grid uses the
            // same map.
            var toolMap = EditingSource.ToolMap;
            var grid = new SpatialGrid<Entity>(bounds, entities, e => GetBoundsForSpatialGrid(e, toolMap), new Size(0.0195, 0.0195), 10);
            CanvasStatistics?.SpatialGridConstruction.Stop();
            // Depth and grid count are recorded only while statistics are attached. Counting
            // AllGrids walks the whole structure.
            if (CanvasStatistics != null)
            {
                CanvasStatistics.MaximumSpatialGridDepth = grid.MaximumDepth;
                CanvasStatistics.SpatialGridCount = grid.AllGrids.Count();
            }

            return grid;
        }

        public Entity ClosestEntity { get; set; }
        public event EventHandler ClosestEntityChanged;
        public bool ClosestEntityStrokeState { get; private set; }
        /// <summary>
        /// True only for an entity that still has a visual, and only while no interactive point
        /// takes priority over it.
        /// </summary>
        public bool IsOverEntity => ClosestEntity != null && EntityVisuals.ContainsKey(ClosestEntity) && ClosestInteractivePoint == null;
        public event EventHandler OriginDetected;
        /// <summary>
        /// Measured in view units. DetectOrigin treats any value whose absolute size is below 1 as
        /// off.
        /// </summary>
        public double OriginDetectionRange { get; set; }
        public IEnumerable<Entity> DetectedEntities => _detectedEntities;

        public IInteractivePoint ClosestInteractivePoint { get; set; }
        public IEnumerable<IInteractivePoint> ClosestInteractivePoints => _closestInteractivePoints;
        public Func<IInteractivePoint, bool> ClosestInteractivePointFilter { get; set; }
        public event EventHandler ClosestInteractivePointChanged;

        /// <summary>
        /// Every cursor change in this class goes through here, so IsCursorChangesAllowed set to
        /// false stops all of them.
        /// </summary>
        public override void SetCursor(object cursor)
        {
            if (IsCursorChangesAllowed)
            {
                base.SetCursor(cursor);
            }
        }

        /// <summary>
        /// Returns at once if nothing was detected since the last clear. Otherwise it undoes the
        /// temporary selection made in DetectionAndSelection mode, restores the closest entity's
        /// stroke and raises ClosestEntityChanged. It resets the cursor only when idle and no
        /// interactive point is held.
        /// </summary>
        public virtual void ClearDetectionState()
        {
            if (_isDetectionStateCleared)
            {
                return;
            }

            if (_detectedEntities.Any())
            {
                if (AssistantMode == SelectionAssistantMode.DetectionAndSelection)
                {
                    // Entities whose visuals are gone are skipped, because looking up
                    // EntityVisuals for them would fail.
                    _detectedEntities.Where(e => EntityVisuals.ContainsKey(e)).ForEach(e => EntityVisuals[e].SetSelectionState(false, SelectionStateRenderOption.Render));
                }

                _detectedEntities.Clear();
            }

            if (ClosestEntity != null)
            {
                ChangeEntityStrokeWidth(ClosestEntity, false);

                ClosestEntity = null;
                ClosestEntityChanged?.Invoke(this, EventArgs.Empty);
                // The stroke state is reset after the event is raised, so handlers still see the
                // earlier value.
                ClosestEntityStrokeState = false;
            }

            if (IsIdle && ClosestInteractivePoint == null && ClosestEntity == null)
            {
                SetCursor(DefaultCursor);
            }

            _isDetectionStateCleared = true;
        }

        /// <summary>
        /// Raises OriginDetected when the tracked view point lies within OriginDetectionRange of
        /// the canvas origin as drawn in the view. With a range of 10, a cursor 6 pixels from the
        /// origin raises it and one 12 pixels away does not. Without subscribers it returns before
        /// doing any math.
        /// </summary>
        private void DetectOrigin()
        {
            if (OriginDetected == null || Math.Abs(OriginDetectionRange) < 1)
            {
                return;
            }

            if ((InputEventManager.TrackedPoint - Canvas.Viewer.GetViewPoint(0, 0).ToPoint()).Length > OriginDetectionRange)
            {
                return;
            }

            OriginDetected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Converts the view-space tracked point to canvas coordinates on each read, so it follows
        /// pan and zoom without a cache.
        /// </summary>
        public Point2d TrackedCanvasPoint => Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()).ToPoint2d();

        /// <summary>
        /// A discrete entity counts as hit anywhere inside its bounds rectangle, however far the
        /// cursor is from the nearest edge.
        /// </summary>
        public static bool IsInSpecialEntityBounds(Entity entity, Point2d canvasPosition)
        {
            return entity is DiscreteEntity && entity.GetBounds().Contains(canvasPosition);
        }

        /// <summary>
        /// true applies the highlight width in view units. false goes back to width 1, scaled with
        /// the element. Entities without a visual or marked hidden are skipped.
        /// </summary>
        private void ChangeEntityStrokeWidth(Entity entity, bool useCustomStrokeWidth)
        {
            if (entity == null || !EntityVisuals.ContainsKey(entity) || EditingSource.EditingTool.HiddenEntities.Contains(entity.PersistentId))
            {
                return;
            }

            // With KeepElementsHighlightedWhenSelected on, a selected or virtually selected entity
            // keeps its styling unless IsBypassingSelectionStateCheck is set.
            if (((IPatternEditor)Editor).EditingSource.SettingsSource.PatternEditorSettings.KeepElementsHighlightedWhenSelected)
            {
                if (EntityVisuals[entity].IsSelected || EntityVisuals[entity].IsVirtuallySelected)
                {
                    if (!IsBypassingSelectionStateCheck)
                    {
                        return;
                    }
                }
            }

            var elementHighlightSize = EditingSource.SettingsSource.PatternEditorSettings.ElementHighlightSize;
            foreach (var renderDescription in EntityVisuals[entity].EntityRenderDescriptions)
            {
                if (renderDescription.Element is GeometryElement element)
                {
                    if (!useCustomStrokeWidth)
                    {
                        element.StrokeWidth = 1;
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
                    }
                    else
                    {
                        element.StrokeWidth = elementHighlightSize;
                        element.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
                    }
                }
            }

            // Renders at once so the width change shows without waiting for another redraw.
            Canvas.Render();
        }

        /// <summary>
        /// Works in view space. The sum of point size and inflation is the radius. With a size of 4
        /// and an inflation of 2 the radius is 6: a point drawn at (100,100) with no displacement
        /// matches a cursor at (104,103), distance 5, and not one at (105,104), distance about 6.4.
        /// </summary>
        private bool IsInteractivePointWithinTolerance(IInteractivePoint interactivePoint, SharpDX.Vector2 position)
        {
            var pointSize = GeometryPointSize + InteractivePointInflation;
            var delta = position - Canvas.Viewer.GetViewPoint(interactivePoint.Position.ToVector2()) - interactivePoint.ViewSpaceDisplacement;
            return delta.Length() <= pointSize;
        }

        private bool HasInteractivePointType(IInteractivePoint interactivePoint)
        {
            if (DetectInteractivePointTypes == null || !DetectInteractivePointTypes.Any())
            {
                return true;
            }

            return DetectInteractivePointTypes.Contains(interactivePoint.GetType());
        }

        /// <summary>
        /// Keeps visible points of an accepted type that lie within tolerance and pass
        /// ClosestInteractivePointFilter, highest Priority first. The result is lazy and is
        /// evaluated when the caller enumerates it.
        /// </summary>
        private IEnumerable<IInteractivePoint> GetClosestInteractivePoints(EntityVisual visual, SharpDX.Vector2 position)
        {
            var interactivePoints = visual.AllInteractivePoints.Where(point => point.IsVisible && HasInteractivePointType(point)
                                                                               && IsInteractivePointWithinTolerance(point, position)
                                                                               && (ClosestInteractivePointFilter?.Invoke(point) ?? true));
            return interactivePoints.OrderByDescending(point => point.Priority);
        }

        /// <summary>
        /// The list is always emptied, but ClosestInteractivePointChanged fires only if a point was
        /// actually held.
        /// </summary>
        public void ClearClosestInteractivePoint()
        {
            _closestInteractivePoints.Clear();
            if (ClosestInteractivePoint != null)
            {
                ClosestInteractivePoint = null;
                ClosestInteractivePointChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies the same visibility, tolerance and filter tests as the search, except the type
        /// test, to the point that is already held.
        /// </summary>
        private bool IsOverClosestInteractivePoint(SharpDX.Vector2 point)
        {
            if (ClosestInteractivePoint == null)
            {
                return false;
            }

            if (!ClosestInteractivePoint.IsVisible)
            {
                return false;
            }

            if (!IsInteractivePointWithinTolerance(ClosestInteractivePoint, point))
            {
                return false;
            }

            if (!(ClosestInteractivePointFilter?.Invoke(ClosestInteractivePoint) ?? true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A held point stays held while the cursor is still over it, so a higher-priority point
        /// that also comes into range does not take over. The full search below runs only when the
        /// held point is lost, or when its parent entity visual is no longer selected.
        /// </summary>
        private void DetectClosestInteractivePoint()
        {
            if (IsBusy || !DetectInteractivePoints)
            {
                ClearClosestInteractivePoint();
                return;
            }

            var trackedPoint = InputEventManager.TrackedPoint.ToVector2();

            if (ClosestInteractivePoint != null)
            {
                if (ClosestInteractivePoint.ParentVisual is EntityVisual visual && !visual.IsSelected)
                {
                    // The held point belongs to a visual that is no longer selected, so the cursor
                    // is reset and the search runs again rather than keeping that point.
                    SetCursor(DefaultCursor);
                }
                else if (IsOverClosestInteractivePoint(trackedPoint))
                {
                    SetCursor(InteractivePointCursorOverride ?? ClosestInteractivePoint.Cursor);
                    return;
                }
            }

            _closestInteractivePoints.Clear();
            // Only interactive points on real or virtually selected visuals are searched, in that
            // visual order and by descending priority within each visual.
            _closestInteractivePoints.AddRange(EntityVisuals.GetRealOrVirtualSelectedInteractive().SelectMany(e => GetClosestInteractivePoints(EntityVisuals[e], trackedPoint)));
            if (PhantomInteractivePoints.Any())
            {
                var phantomPoints = PhantomInteractivePoints.Where(p => p.IsVisible && IsInteractivePointWithinTolerance(p, trackedPoint)).ToList();
                _closestInteractivePoints.AddRange(phantomPoints);
            }

            if (SelectionCenterPoint.IsEnabled && SelectionCenterPoint.IsVisible && IsInteractivePointWithinTolerance(SelectionCenterPoint, trackedPoint))
            {
                // The selection centre point is placed at index 0, so it wins over any entity or
                // phantom point in range.
                _closestInteractivePoints.Insert(0, SelectionCenterPoint);
            }

            if (_closestInteractivePoints.Any())
            {
                // The first candidate wins, and the change event fires on every search that finds
                // one, even if it is the same point as before.
                ClosestInteractivePoint = _closestInteractivePoints[0];
                ClosestInteractivePointChanged?.Invoke(this, EventArgs.Empty);
                SetCursor(InteractivePointCursorOverride ?? ClosestInteractivePoint.Cursor);
            }
            else
            {
                ClearClosestInteractivePoint();
                // With no point found, the cursor goes back to the default only when idle and no
                // entity is detected, and shows the detection cursor otherwise.
                SetCursor(IsIdle && ClosestEntity == null ? DefaultCursor : CursorOnDetection);
            }
        }



        /// <summary>
        /// Cases are tested in order and the first matching type wins. A discrete entity is
        /// measured against its bounds outline, a rectangle against its polygon form. Any other
        /// type throws NotSupportedException.
        /// </summary>
        private static Point2d GetClosestPointOnEntity(Entity entity, Point2d point)
        {
            switch (entity)
            {
                case CurveEntity curve:
                    return curve.ClosestCurvePoint(point);
                case DiscreteEntity discreteEntity:
                    return discreteEntity.GetBounds().AsPoly.ClosestCurvePoint(point);
                case LineEntity line:
                    return line.Geometry.ClosestCurvePoint(point);
                case PolyEntity poly:
                    return poly.ClosestCurvePoint(point);
                case RectangleEntity rect:
                    return rect.AsPoly.Geometry.ClosestCurvePoint(point);
                default:
                    throw new NotSupportedException($"Entity type {entity.GetType()} not supported.");
            }
        }

        private static double GetDistanceToEntity(Entity entity, Point2d point)
        {
            var closestPoint = GetClosestPointOnEntity(entity, point);
            return (point - closestPoint).Abs();
        }

        /// <summary>
        /// Pairs each entity with its distance and sorts them nearest first, so First() of the
        /// result is the nearest entity. Evaluation is deferred, and an unsupported entity type
        /// throws when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<KeyValuePair<Entity, double>> GetClosestEntitiesToPoint(IEnumerable<Entity> entities, Point2d point)
        {
            return entities.Select(e => new { Entity = e, Distance = GetDistanceToEntity(e, point) })
                .OrderBy(a => a.Distance).Select(a => new KeyValuePair<Entity, double>(a.Entity, a.Distance));
        }

        /// <summary>
        /// Widens the plain bounds so they also contain the arc centre or the Bezier control
        /// points. Other types keep their plain bounds.
        /// </summary>
        private static RectangularBounds GetBoundsHandleInclusive(Entity entity)
        {
            var baseBounds = entity.GetBounds();

            switch (entity)
            {
                case ArcEntity arc:
                    return baseBounds.Combine(new RectangularBounds(arc.Center));
                case BezierEntity bezier:
                    return baseBounds.Combine(new RectangularBounds(bezier.ControlPoints));
                case BezierGroupEntity bezierGroup:
                    return baseBounds.Combine(new RectangularBounds(bezierGroup.ControlPoints));
                default:
                    return baseBounds;
            }
        }

        /// <summary>
        /// Selects the cell's entities that count as under the cursor. Only the DistanceFromPoint
        /// branch consults FilterFunction or sorts by distance. An unknown mode value throws.
        /// </summary>
        private IList<Entity> GetClosestEntitiesInRange(SpatialCell<Entity> cell)
        {
            switch (EntityDetectionMode)
            {
                case SelectionAssistantEntityDetectionMode.DistanceFromPoint:
                {
                    // The canvas distance is multiplied by the scale factor to get view units. At
                    // a scale factor of 10, an entity 0.5 canvas units away is 5 view units away
                    // and passes a range of 8. Discrete entities pass whenever the cursor is
                    // inside their bounds.
                    return GetClosestEntitiesToPoint(cell, TrackedCanvasPoint)
                        .Where(i => IsInSpecialEntityBounds(i.Key, TrackedCanvasPoint) || i.Value * Canvas.Viewer.ScaleFactor <= EntityDetectionRange)
                        .Where(i => FilterFunction?.Invoke(i.Key) ?? true)
                        .Select(i => i.Key)
                        .ToList();
                }
                case SelectionAssistantEntityDetectionMode.InBounds:
                {
                    // The view-space range becomes a canvas inflation: a range of 8 at a scale
                    // factor of 10 inflates the handle-inclusive bounds by 0.8 on each axis. The
                    // cell order is kept, so First() is not necessarily the nearest entity.
                    var inflation = EntityDetectionRange / Canvas.Viewer.ScaleFactor;
                    return cell
                        .Where(e => GetBoundsHandleInclusive(e).Inflate(new Point2d(inflation, inflation)).Contains(TrackedCanvasPoint))
                        .ToList();
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs on each matching mouse move and returns at once while the editor is busy or the
        /// mode is Disabled. Origin and interactive point detection run before entity detection,
        /// because several cursor and stroke decisions below depend on ClosestInteractivePoint.
        /// </summary>
        public void Detect(object data = null)
        {
            if (IsBusy || AssistantMode == SelectionAssistantMode.Disabled)
            {
                return;
            }

            DetectOrigin();
            DetectClosestInteractivePoint();

            // Only the cell containing the cursor is searched, so an entity registered in a
            // neighbouring cell alone is not found even when the range would reach it.
            var spatialCell = SpatialGrid.GetCell(TrackedCanvasPoint);
            // Diagnostic values are written only when statistics are attached. A missing cell
            // writes zeros and an empty name list.
            if (CanvasStatistics != null)
            {
                if (spatialCell != null)
                {
                    CanvasStatistics.SpatialGridCellWidth = spatialCell.Parent.CellWidth;
                    CanvasStatistics.SpatialGridCellHeight = spatialCell.Parent.CellHeight;
                    CanvasStatistics.SpatialGridCellCount = spatialCell.Count;
                    CanvasStatistics.SpatialGridCellNames = spatialCell.Select(e => new SpatialGridCellName(SpatialGridCellName.GetShortIdentifier(e.PersistentId))).ToList().AsReadOnly();
                }
                else
                {
                    CanvasStatistics.SpatialGridCellWidth = 0;
                    CanvasStatistics.SpatialGridCellHeight = 0;
                    CanvasStatistics.SpatialGridCellCount = 0;
                    CanvasStatistics.SpatialGridCellNames = new List<SpatialGridCellName>().AsReadOnly();
                }
            }

            if (spatialCell == null || spatialCell.Count == 0)
            {
                ClearDetectionState();
                return;
            }

            CanvasStatistics?.HitTest.Start();
            var visibleDetectedEntities = GetClosestEntitiesInRange(spatialCell);
            if (!visibleDetectedEntities.Any())
            {
                CanvasStatistics?.HitTest.Stop();
                ClearDetectionState();
                return;
            }
            CanvasStatistics?.HitTest.Stop();

            // Reaching this point means entities were found, so the next ClearDetectionState does
            // its work again.
            _isDetectionStateCleared = false;
            if (_detectedEntities.Any())
            {
                // Entities no longer under the cursor leave the list. In DetectionAndSelection
                // mode their temporary selection is removed too.
                var entitiesToRemove = _detectedEntities.Except(visibleDetectedEntities).ToList();
                foreach (var entity in entitiesToRemove)
                {
                    if (AssistantMode == SelectionAssistantMode.DetectionAndSelection && EntityVisuals.ContainsKey(entity) && EntityVisuals[entity].IsSelected)
                    {
                        EntityVisuals[entity].SetSelectionState(false, SelectionStateRenderOption.Render);
                    }

                    _detectedEntities.Remove(entity);
                }
            }

            var needsRender = false;
            // Entities without a visual or already selected are skipped. An entity selected on an
            // earlier pass stays in _detectedEntities because the removal step above kept it.
            var newDetectedEntities = visibleDetectedEntities.Where(e => EntityVisuals.ContainsKey(e) && !EntityVisuals[e].IsSelected);
            foreach (var entity in newDetectedEntities)
            {
                if (AssistantMode == SelectionAssistantMode.DetectionAndSelection)
                {
                    EntityVisuals[entity].SetSelectionState(true, SelectionStateRenderOption.Render);
                    needsRender = true;
                }

                if (!_detectedEntities.Contains(entity))
                {
                    _detectedEntities.Add(entity);
                }
            }

            // Once entities are newly selected, their interactive points can be searched, so
            // interactive point detection runs again if no point is held yet.
            if (AssistantMode == SelectionAssistantMode.DetectionAndSelection)
            {
                if (needsRender && ClosestInteractivePoint == null)
                {
                    DetectClosestInteractivePoint();
                }

                Canvas.Render();
            }

            // In DistanceFromPoint mode this is the nearest entity, and in InBounds mode it is the
            // first in cell order.
            var closestEntity = visibleDetectedEntities.First();
            // Same entity as before: only the cursor and the stroke state are refreshed, and no
            // event fires.
            if (ReferenceEquals(closestEntity, ClosestEntity))
            {
                if (ClosestInteractivePoint == null && IsCursorChangesAllowed)
                {
                    if (IsCursorOnEntityDetectionWhenSelectedEnabled && ClosestEntity != null && EntitySelectionStates.ContainsKey(ClosestEntity.PersistentId) && EntitySelectionStates[ClosestEntity.PersistentId])
                    {
                        if (CursorOnEntityDetectionWhenSelectedTestFunction?.Invoke() ?? true)
                        {
                            SetCursor(CursorOnEntityDetectionWhenSelected);
                        }
                    }
                    else if (ClosestInteractivePoint == null)
                    {
                        SetCursor(CursorOnDetection);
                    }
                }

                // The highlight stroke is shown only while no interactive point takes priority. It
                // is switched only when the wanted state differs from ClosestEntityStrokeState,
                // which avoids a render on each move.
                var isItemInRange = ClosestInteractivePoint == null;
                if (IsChangingClosestEntityStrokeWidth && ClosestEntityStrokeState != isItemInRange)
                {
                    ChangeEntityStrokeWidth(ClosestEntity, isItemInRange);
                    ClosestEntityStrokeState = isItemInRange;
                }

                return;
            }

            // The highlight is removed from the outgoing entity before ClosestEntity is replaced.
            // With a null ClosestEntity, ChangeEntityStrokeWidth returns without doing anything.
            if (IsChangingClosestEntityStrokeWidth)
            {
                ChangeEntityStrokeWidth(ClosestEntity, false);
                ClosestEntityStrokeState = false;
            }

            ClosestEntity = closestEntity;
            ClosestEntityChanged?.Invoke(this, EventArgs.Empty);

            if (IsChangingClosestEntityStrokeWidth && ClosestInteractivePoint == null)
            {
                ChangeEntityStrokeWidth(ClosestEntity, true);
                ClosestEntityStrokeState = true;
            }

            // A held interactive point already set the cursor in DetectClosestInteractivePoint, so
            // the entity cursor must not overwrite it.
            if (ClosestInteractivePoint != null)
            {
                return;
            }

            if (IsCursorChangesAllowed)
            {
                // The selected-entity cursor is used only when that option is on, the entity's
                // selection state is recorded as true and the optional test function agrees. If
                // the test function returns false, the cursor is left unchanged.
                if (IsCursorOnEntityDetectionWhenSelectedEnabled && ClosestEntity != null && EntitySelectionStates.ContainsKey(ClosestEntity.PersistentId) && EntitySelectionStates[ClosestEntity.PersistentId])
                {
                    if (CursorOnEntityDetectionWhenSelectedTestFunction?.Invoke() ?? true)
                    {
                        SetCursor(CursorOnEntityDetectionWhenSelected);
                    }
                }
                else
                {
                    SetCursor(CursorOnDetection);
                }
            }
        }

        /// <summary>
        /// Mouse-move profiles, without and with modifier keys, all named "Detect". The constructor
        /// routes each of them to Detect.
        /// </summary>
        public IEnumerable<Profile> DetectProfiles
        {
            get
            {
                yield return new Core.Inputs.Profiles.Mouse.MouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new Core.Inputs.Profiles.Mouse.MouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
                yield return new Core.Inputs.Profiles.Mouse.ModifierMouseProfile("Detect", Core.Inputs.Profiles.Mouse.MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the grid from the current pattern, then clears detection and the interactive
        /// point. The detection clear is skipped if the state was already cleared.
        /// </summary>
        public void Reset()
        {
            BuildSpatialGrid();
            ClearDetectionState();
            ClearClosestInteractivePoint();
        }


        /// <summary>
        /// Once the viewer raises ViewChanged, view-space hits computed earlier no longer match
        /// what is drawn, so detection is dropped until the next mouse move.
        /// </summary>
        private void Viewer_ViewChanged(object sender, EventArgs e)
        {
            ClearDetectionState();
        }

        /// <summary>
        /// A mode value outside the three handled ones throws ArgumentOutOfRangeException.
        /// </summary>
        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            switch (_assistantMode)
            {
                case SelectionAssistantMode.DetectionAndSelection when ClearDetectionOnMouseLeavingView:
                case SelectionAssistantMode.DetectionOnly when ClearDetectionOnMouseLeavingView:
                    ClearDetectionState();
                    break;
                case SelectionAssistantMode.DetectionAndSelection:
                case SelectionAssistantMode.DetectionOnly:
                    break;
                case SelectionAssistantMode.Disabled:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Removes itself so the handlers are attached only once, even if Loaded is raised again.
        /// Cleanup detaches them.
        /// </summary>
        private void PatternEditor_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PatternEditor_Loaded;

            Canvas.Viewer.ViewChanged += Viewer_ViewChanged;
            View.MouseLeave += View_MouseLeave;
        }
    }
}
