/*
 * Lets the user place a regular polygon: a click fixes the center, pointer movement sets a length
 * that is converted to a circumradius according to the length mode, and finishing adds either one
 * PolyEntity or one LineEntity per segment. The center, side count, length and length mode are
 * shared fields that pointer input and the bound properties (CenterX, CenterY, Sides, Length,
 * LengthMode) both change, and each setter refreshes the live preview while creating. BuildPreview
 * creates the preview render descriptions, UpdateVisual mutates them in place for cheap redraws,
 * and ClearPreview removes them. Settings are read in the constructor and written back in Cleanup.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Editing;

#region Rendering

using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

#endregion // Rendering

#region Snapping

using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Core.Mathematics;

#endregion // Snapping

#endregion // Using

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Tool for creating polygon shaped entities.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleLossOfFraction"), Obfuscation(Exclude = true)]
    public sealed class PolygonCreationTool : CreationTool
    {
        /// <summary>
        /// Yields the polyline description first, then the vertex markers. _polygonDescription is
        /// null before the first BuildPreview and after ClearPreview, so callers filter or test for
        /// null entries.
        /// </summary>
        private IEnumerable<RenderDescription> AllPreviewRenderDescriptions
        {
            get
            {
                yield return _polygonDescription;
                foreach (var descriptions in _geometryPointRenderDescriptions)
                    yield return descriptions;
            }
        }

        #region Member Variables

        /// <summary>
        /// One marker per distinct vertex, so after BuildPreview its count is one less than the
        /// point list, whose last point repeats the first.
        /// </summary>
        private readonly List<RenderDescription> _geometryPointRenderDescriptions = new List<RenderDescription>();
        /// <summary>
        /// Set by UpdateWithNewCenter so that EnterCreation keeps the current length instead of
        /// resetting it; EnterCreation sets it back to false.
        /// </summary>
        private bool _useCurrentLength;
        private RenderDescription _polygonDescription;
        private PolygonCreationToolSettings _settings;

        private bool _isCreatingLineElements;
        /// <summary>
        /// Null when the text field is cleared; GetCenter yields a center only when both
        /// coordinates have values.
        /// </summary>
        private double? _centerX;
        private double? _centerY;
        private int _sides;
        private double _length;
        private PolygonCreationToolLengthMode _lengthMode;

        #endregion // Member Variables

        #region Constants

        /// <summary>
        /// Instance fields rather than constants; the Sides setter clamps into this range and the
        /// PageUp/PageDown handlers stop at it.
        /// </summary>
        public readonly int MinimumSides = 3;
        public readonly int MaximumSides = 360;

        #endregion // Constants

        #region Constructor

        public PolygonCreationTool(IEditor editor)
            : base(editor, "https://help.example/docs/pattern-editor/design-tab/create-tools/polygons?section=polygon")
        {
            GetAvailablePlottingTools(typeof(PolyEntity),
                SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);

            ProfileManager.AddProfiles(AddSidesProfiles, AddSides);
            ProfileManager.AddProfiles(AddSidesReleasedProfiles, AddSidesReleased);
            ProfileManager.AddProfiles(RemoveSidesProfiles, RemoveSides);
            ProfileManager.AddProfiles(RemoveSidesReleasedProfiles, RemoveSidesReleased);

            // The values are copied into fields here and written back to Settings in Cleanup, so
            // they carry over to the next use of the tool.
            _sides = Settings.Sides;
            _length = Settings.Length;
            _lengthMode = Settings.LengthMode;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isCreatingLineElements = Settings.IsCreatingLineElements;
        }

        #endregion // Constructor

        #region Cleanup

        public override void Cleanup()
        {
            // ClearPreview acts only while IsCreating, so switching tools in the middle of a
            // creation still removes the preview.
            ClearPreview();

            // Stores the chosen plotting tool so the constructor can offer it again next time.
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference =
                SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);

            Settings.Sides = _sides;
            Settings.Length = _length;
            Settings.LengthMode = _lengthMode;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
            Settings.IsCreatingLineElements = IsCreatingLineElements;

            base.Cleanup();
        }

        #endregion // Cleanup

        #region Tool Implementation

        public override string Name => Core.Properties.Resources.PolygonCreationTool;

        public override string Description => Core.Properties.Resources.PolygonCreationToolDescription;

        public override string ImageName => "Polygon";

        public override Type ElementType => typeof(PolyEntity);

        public PolygonCreationToolSettings Settings
        {
            // Loaded lazily on first access; the constructor's first read triggers the load.
            get { return _settings ?? (_settings = this.GetSettings<PolygonCreationToolSettings>(true)); }
        }

        public bool IsCreatingLineElements
        {
            get => _isCreatingLineElements;
            set => Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value);
        }

        /// <summary>
        /// Writes the fields directly and only raises notifications, bypassing the CenterX/CenterY
        /// setters so UpdateWithNewCenter is not triggered.
        /// </summary>
        private void SetCenter(Point2d point)
        {
            _centerX = point.X;
            _centerY = point.Y;

            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
        }

        private Point2d? GetCenter()
        {
            if (!_centerX.HasValue || !_centerY.HasValue)
                return null;

            return new Point2d(_centerX.Value, _centerY.Value);
        }

        /// <summary>
        /// While creating, the length is the pointer's distance from the center, floored at 0.0195;
        /// for example center (0,0) and pointer (3,4) give 5. The Length notification is posted at
        /// ApplicationIdle priority. Before creation starts, the center tracks the pointer so
        /// CenterX/CenterY show the hover position.
        /// </summary>
        protected override void UpdateCreation(ProfileData data = null)
        {
            base.UpdateCreation(data);

            if (IsCreating)
            {
                _length = Math.Max((LastMutationCanvasPoint - FirstCreatedPoint).Abs(), 0.0195);

                Canvas.Dispatcher.BeginInvoke(new System.Action(() => { RaisePropertyChanged(() => Length); }),
                    DispatcherPriority.ApplicationIdle);
            }
            else
                SetCenter(LastMutationCanvasPoint);
        }

        /// <summary>
        /// No clicked points are collected; the geometry comes entirely from center, sides and
        /// length in GetPolygonPoints.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield break;
        }

        /// <summary>
        /// Converts the entered length to a circumradius. angle is the central angle of one side.
        /// SideLength uses the law of sines in the triangle of two radii and a side: a square gives
        /// sin(45°)/sin(90°) ≈ 0.7071 times the side. CenterToSide treats length as the apothem:
        /// the corner (a, a·tan(angle/2)) lies at distance a/cos(angle/2), so a square with apothem
        /// 1 gives √2. Any other mode throws.
        /// </summary>
        private static double GetRadiusFromLengthMode(int numberOfSides, double length, PolygonCreationToolLengthMode lengthMode)
        {
            var angle = CallabexMath.TwoPi / numberOfSides;
            switch (lengthMode)
            {
                case PolygonCreationToolLengthMode.SideLength:
                    return length * Math.Sin((Math.PI - angle) / 2.0) / Math.Sin(angle);
                case PolygonCreationToolLengthMode.CenterToSide:
                    var corner = new Point2d(length, length * Math.Tan(angle / 2.0));
                    return corner.Abs();
                case PolygonCreationToolLengthMode.CenterToPoint:
                    return length;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Produces sides + 1 points whose last one, at 2π, equals the first, so the polyline
        /// closes. overrideLength lets EnterCreation draw a minimal first preview without touching
        /// _length. The radius is floored at 0.0195 whatever the mode returns.
        /// </summary>
        private IEnumerable<Point2d> GetPolygonPoints(double? overrideLength = null)
        {
            var points = new List<Point2d>();
            var radius = Math.Max(GetRadiusFromLengthMode(_sides, overrideLength ?? _length, _lengthMode), 0.0195);
            for (var sideIndex = 0; sideIndex <= _sides; sideIndex++)
            {
                var angle = (double) sideIndex / _sides * CallabexMath.TwoPi;
                points.Add(new Point2d(Math.Cos(angle) * radius, Math.Sin(angle) * radius));
            }

            // Odd counts are turned a quarter turn, moving the first vertex off the +x axis. Even
            // counts are turned by the direction of the closing segment, e.g. 45° for a square
            // whose closing segment runs from (0,−r) to (r,0), which gives axis-aligned edges.
            var rotationAngle = _sides % 2 != 0 ? CallabexMath.HalfPI : (points.Last() - points[points.Count - 2]).Angle;
            var transform = new Transform2d();
            transform.Rotate(rotationAngle);
            // Without a complete center the polygon is placed at the origin.
            transform.Translate(GetCenter() ?? Point2d.Zero);
            return transform.Transform(points);
        }

        /// <summary>
        /// The points argument is ignored because the geometry comes from GetPolygonPoints; the
        /// layer falls back to the reference layer when no plotting layer is selected.
        /// </summary>
        protected override Entity BuildEntity(IList<Point2d> points)
        {
            return new PolyEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, new List<Layer>().AsReadOnly(),
                new Poly2d(GetPolygonPoints(), false), Seam.EmptySeam, DynamicEntityCollection.EmptyCollection);
        }

        /// <summary>
        /// One LineEntity per segment of the polygon, each copying the source entity's layers,
        /// seam, dynamic entities, extension styles and order.
        /// </summary>
        private static IEnumerable<Entity> BuildLineEntities(PolyEntity e)
        {
            return e.Geometry.Segments.Select(s => new LineEntity(e.Layer, e.SecondaryLayers, s, e.Seam,
                e.DynamicEntities, e.ExtensionStyles, e.Order));
        }

        /// <summary>
        /// Expects the closed point list from GetPolygonPoints, including the repeated last point.
        /// </summary>
        private void BuildPreview(ReadOnlyCollection<Point2d> points, Tool plottingTool)
        {
            // Rebuilding the preview with the same number of elements is not fast enough,
            // so don't remove all elements, but reuse them.
            var existingRenderDescriptions = AllPreviewRenderDescriptions.Where(d => d != null).ToList();

            // Build new polygon and point render descriptions
            var colorIndex = Editor.Brushes.Tools[plottingTool];
            var polygonPointColorIndex = Editor.Brushes.Common[PatternBrush.DisplayLine];
            var geometryPointColorIndex = Editor.Brushes.Common[PatternBrush.GeometryPoint];
            var polyGonGeometryElement = new GeometryElement(PolylineBuilder.Make(points), colorIndex);
            // The width comes from the element highlight size and is scaled per element.
            polyGonGeometryElement.StrokeWidth = EditingSource.SettingsSource.PatternEditorSettings.ElementHighlightSize;
            polyGonGeometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
            _polygonDescription = new RenderDescription(polyGonGeometryElement)
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.Entity
            };

            _geometryPointRenderDescriptions.Clear();
            // The last point duplicates the first, so it gets no marker of its own.
            foreach (var point in points.Take(points.Count - 1))
            {
                var geometryPointRenderDescription =
                    GeometryPointBuilder.BuildMidGeometryPoint(Editor, point, polygonPointColorIndex, geometryPointColorIndex, true);

                geometryPointRenderDescription.Flags =
                    RenderDescriptionFlags.None;

                geometryPointRenderDescription.ZOrder = PatternRenderingZOrders.GeometryPoint;

                _geometryPointRenderDescriptions.Add(geometryPointRenderDescription);
            }

            // Apply preview
            if (existingRenderDescriptions.Any())
                Canvas.ReplaceRenderDescriptions(existingRenderDescriptions, AllPreviewRenderDescriptions);
            else
                Canvas.AddRenderDescriptions(AllPreviewRenderDescriptions);

            // Together with the earlier replace or add, this pushes the rebuilt preview to the
            // canvas.
            Canvas.BeginBitmapRendering();
        }

        private void ClearPreview()
        {
            // Without an active creation no preview has been added, so nothing is removed.
            if (!IsCreating)
                return;

            Canvas.RemoveRenderDescriptions(AllPreviewRenderDescriptions);

            _polygonDescription = null;
            _geometryPointRenderDescriptions.Clear();
        }

        /// <summary>
        /// The clicked point becomes both the first created point and the center, from which later
        /// pointer moves measure the length.
        /// </summary>
        protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
        {
            FirstCreatedPoint = point;
            LastCreatedPoint = point;
            SetCenter(point);
            // When creation starts from a typed center, the current length is kept; otherwise it
            // starts at the floor value.
            if (!_useCurrentLength)
                Set(() => Length, ref _length, 0.0195);

            ContextMenuOpeningMode = ContextMenuOpeningMode.DisabledOnce;

            var plottingTool = GetPlottingTool(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer);
            // Must pass the closed list so BuildPreview can create one marker per vertex.
            var points = _useCurrentLength ? GetPolygonPoints().ToList().AsReadOnly() : GetPolygonPoints(0.0195).ToList().AsReadOnly();
            BuildPreview(points, plottingTool);

            Canvas.EnableContinuousRendering();

            _useCurrentLength = false;
            // Set last; ClearPreview, the property setters and UpdateCreation all branch on this
            // flag.
            IsCreating = true;
        }

        protected override void ExitCreation(Point2d point)
        {
            // BuildEntity ignores its argument, so null is safe here.
            var entity = (PolyEntity) BuildEntity(null);
            if (!IsCreatingLineElements)
            {
                var report = new PolygonCreationToolReport(entity);
                AddEntity(entity, report, false, IsAutomaticallyClosing);
            }
            else
            {
                var entities = new ReadOnlyCollection<Entity>(BuildLineEntities(entity).ToList());
                var report = new PolygonCreationToolReport(entities, entity);
                AddEntities(entities, report, false, IsAutomaticallyClosing);
            }

            // ClearPreview only acts while IsCreating is true, so it runs here, ahead of the base
            // call.
            ClearPreview();
            base.ExitCreation(point);
        }

        protected override void CancelCreating()
        {
            ClearPreview();
            base.CancelCreating();
        }

        protected override void UpdateVisual(Point2d point)
        {
            // While panning, or before the preview exists, there is nothing to update.
            if (CurrentState is Pan || AllPreviewRenderDescriptions.Any(d => d == null))
                return;

            // Replacing only the geometry function reshapes the existing polyline without
            // rebuilding its description.
            var points = GetPolygonPoints().ToList().AsReadOnly();
            ((GeometryElement) _polygonDescription.Element).MutateGeometryFunction =
                () => PolylineBuilder.Make(points);

            // A changed side count needs new markers; the Sides setter rebuilds the preview
            // through BuildPreview for that case.
            if (points.Count - 1 != _geometryPointRenderDescriptions.Count)
                return;

            for (var index = 0; index < points.Count - 1; index++)
            {
                ((EllipseElement) _geometryPointRenderDescriptions[index].Element)
                    .TranslateScaled(points[index].ToVector2());
            }
        }

        /// <summary>
        /// Same length rule as UpdateCreation, followed by an immediate redraw, for use when
        /// snapping is toggled without a pointer move.
        /// </summary>
        private void UpdateLengthAndVisual()
        {
            _length = Math.Max((LastMutationCanvasPoint - FirstCreatedPoint).Abs(), 0.0195);

            Canvas.Dispatcher.BeginInvoke(new System.Action(() => { RaisePropertyChanged(() => Length); }),
                DispatcherPriority.ApplicationIdle);

            UpdateVisual(LastMutationCanvasPoint);
        }

        protected override void EnableSnapping()
        {
            SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));

            // Refreshes length and preview right away rather than waiting for the next pointer
            // move.
            if (IsCreating)
                UpdateLengthAndVisual();
        }

        protected override void DisableSnapping()
        {
            SnapController.Disable(!IsCreating);

            if (IsCreating)
            {
                // Rendering is restarted before the preview is refreshed.
                Canvas.BeginBitmapRendering();
                Canvas.EnableContinuousRendering();

                UpdateLengthAndVisual();
            }

            SetCursor(DefaultCursor);
        }

        public override void Focus()
        {
            base.Focus();

            // During creation Sides gets focus first; before it, the CenterX field does.
            if (IsCreating)
                Focus(PolygonCreationToolFocusProperty.Sides);
            else
                Focus(PolygonCreationToolFocusProperty.CenterX);
        }

        public override bool AllowDraggingAlongAxis => false;

        protected override void OnSelectedPlottingToolChanged()
        {
            base.OnSelectedPlottingToolChanged();

            if (!IsCreating || SelectedPlottingTool == null)
                return;

            // Recolors the live polyline to match the newly selected plotting tool.
            if (_polygonDescription.Element is GeometryElement geometry)
                geometry.Brush = Editor.Brushes.Tools[SelectedPlottingTool];

            Canvas.Render();
        }

        private void UpdateWithNewCenter()
        {
            // Acts only when both coordinates are set; typing one coordinate alone changes nothing
            // on the canvas.
            var center = GetCenter();
            if (!center.HasValue)
                return;

            if (IsCreating)
            {
                // Moving FirstCreatedPoint keeps later length measurements relative to the typed
                // center.
                FirstCreatedPoint = center.Value;
                UpdateVisual(LastMutationCanvasPoint);
            }
            else
            {
                // Starts a creation at the typed center while keeping the current length instead
                // of resetting it.
                _useCurrentLength = true;
                EnterCreation(center.Value);
            }
        }

        public string CenterX
        {
            get => GetInvariantString(_centerX);
            set {
                // Clearing the text unsets the coordinate without moving the preview; text that
                // does not parse returns early, keeping the old value and raising no notification.
                if (string.IsNullOrWhiteSpace(value))
                    _centerX = null;
                else {
                    if (!TryParseInvariantString(value, out var number))
                        return;

                    _centerX = number;
                    UpdateWithNewCenter();
                }

                RaisePropertyChanged(() => CenterX);
            }
        }

        public string CenterY
        {
            get => GetInvariantString(_centerY);
            set {
                if (string.IsNullOrWhiteSpace(value))
                    _centerY = null;
                else {
                    if (!TryParseInvariantString(value, out var number))
                        return;

                    _centerY = number;
                    UpdateWithNewCenter();
                }

                RaisePropertyChanged(() => CenterY);
            }
        }

        public int Sides
        {
            get => _sides;
            set {
                // Clamped, so 2 becomes 3 and 400 becomes 360.
                Set(() => Sides, ref _sides, Math.Min(Math.Max(value, MinimumSides), MaximumSides));

                if (!IsCreating)
                    return;

                var plottingTool = GetPlottingTool(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer);
                // A changed vertex count needs a full rebuild, because UpdateVisual only moves
                // existing markers.
                var points = GetPolygonPoints().ToList().AsReadOnly();
                BuildPreview(points, plottingTool);
            }
        }

        public double Length
        {
            get => _length;
            set {
                // Floored at 0.0195; the vertex count is unchanged, so moving the existing preview
                // elements is enough.
                Set(() => Length, ref _length, Math.Max(value, 0.0195));

                if (IsCreating)
                    UpdateVisual(LastMutationCanvasPoint);
            }
        }

        public PolygonCreationToolLengthMode LengthMode
        {
            get => _lengthMode;
            set {
                Set(() => LengthMode, ref _lengthMode, value);

                // Only the radius changes with the mode, so an in-place update is enough.
                if (IsCreating)
                    UpdateVisual(LastMutationCanvasPoint);
            }
        }

        protected override bool CanAccept()
        {
            return IsCreating;
        }

        protected override void Accept(ProfileData data = null)
        {
            // Finishing needs a complete center and an active creation; ExitCreation ignores the
            // point it receives.
            if (GetCenter() == null || !IsCreating)
                return;

            ExitCreation(Point2d.Zero);
        }

        #endregion // Tool Implementation

        #region Additional Input

        /// <summary>
        /// Stops at MaximumSides, then highlights the help item registered with Key.Prior while the
        /// key is down.
        /// </summary>
        private void AddSides(ProfileData data)
        {
            var newSides = _sides + 1;
            if (newSides > MaximumSides)
                return;

            Sides = newSides;

            var item = HelpTextItems.OfType<HelpTextItem>().FirstOrDefault(i =>
                i.Property != null && i.Property.Equals(Key.Prior));
            if (item != null)
                item.IsActive = true;
        }

        public IEnumerable<Profile> AddSidesProfiles
        {
            get
            {
                yield return new KeyProfile("AddSides", Key.Prior, KeyState.Down, true);
                yield return new KeyProfile("AddSides", Key.Prior, KeyState.Down);
            }
        }

        /// <summary>
        /// Turns the PageUp help item highlight off again when the key is released.
        /// </summary>
        private void AddSidesReleased(ProfileData data)
        {
            var item = HelpTextItems.OfType<HelpTextItem>().FirstOrDefault(i =>
                i.Property != null && i.Property.Equals(Key.Prior));
            if (item != null)
                item.IsActive = false;
        }

        public IEnumerable<Profile> AddSidesReleasedProfiles
        {
            get
            {
                yield return new KeyProfile("AddSidesReleased", Key.Prior, KeyState.Up);
            }
        }

        /// <summary>
        /// Stops at MinimumSides, then highlights the help item registered with Key.Next.
        /// </summary>
        private void RemoveSides(ProfileData data)
        {
            var newSides = _sides - 1;
            if (newSides < MinimumSides)
                return;

            Sides = newSides;

            var item = HelpTextItems.OfType<HelpTextItem>().FirstOrDefault(i =>
                i.Property != null && i.Property.Equals(Key.Next));
            if (item != null)
                item.IsActive = true;
        }

        public IEnumerable<Profile> RemoveSidesProfiles
        {
            get
            {
                yield return new KeyProfile("RemoveSides", Key.Next, KeyState.Down, true);
                yield return new KeyProfile("RemoveSides", Key.Next, KeyState.Down);
            }
        }

        /// <summary>
        /// Turns the PageDown help item highlight off again when the key is released.
        /// </summary>
        private void RemoveSidesReleased(ProfileData data)
        {
            var item = HelpTextItems.OfType<HelpTextItem>().FirstOrDefault(i =>
                i.Property != null && i.Property.Equals(Key.Next));
            if (item != null)
                item.IsActive = false;
        }

        public IEnumerable<Profile> RemoveSidesReleasedProfiles
        {
            get
            {
                yield return new KeyProfile("RemoveSidesReleased", Key.Next, KeyState.Up);
            }
        }

        #endregion // Additional Input

        #region Overrides

        /// <summary>
        /// The PgUp and PgDown items carry Key.Prior and Key.Next, which the side handlers look up
        /// to toggle their highlight.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Properties.Resources.PolygonCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Ctrl", Properties.Resources.PolygonCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("PgUp", Properties.Resources.PolygonCreationToolHelpTextForPgUp, Key.Prior);
            yield return new HelpTextItem("PgDown", Properties.Resources.PolygonCreationToolHelpTextForPgDown, Key.Next);
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.CancelElementCreationHelpText);
        }

        #endregion // Overrides
    }
}
