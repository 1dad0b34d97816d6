/*
 * Creates an arc entity interactively in three steps: pick a center, then a start point that fixes
 * radius and start angle, then a sweep angle. Each cursor move runs UpdateCreation, which
 * dispatches on the current step to update the center, start, radius and sweep fields, then
 * UpdateVisual moves the six preview render descriptions that BuildPreview created on entering
 * creation. The public numeric properties let typed values drive the same fields, and each setter
 * re-runs UpdateCreation while creating. ContinueCreation advances the step on each click.
 * ExitCreation adds an ArcEntity built from the cached Arc2d and resets to the center step, while
 * CancelCreating resets without adding one.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Core.Rendering.Builders;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Quaneren.Presentation.Core.Rendering.Extensions;
    using Quaneren.Presentation.Pattern.States;
    using GalaSoft.MvvmLight.CommandWpf;
    using SharpDX.Direct2D1;
    using Math = System.Math;
    using Vector2 = SharpDX.Vector2;
    using Properties = Quaneren.Presentation.Pattern.Properties;
    using System.Windows.Threading;
    using System.Windows.Input;
    using Layer = Quaneren.Core.Layer;

    public sealed class ArcSweepCreationTool : CreationTool
    {
        /// <summary>
        /// Arc computed during the sweep step; null before the first sweep update and after exit or
        /// cancel, in which case BuildEntity returns null and nothing is added.
        /// </summary>
        private Arc2d _arc;
        /// <summary>
        /// Selects the branch taken by UpdateCreation, ContinueCreation and Focus; EnterCreation
        /// jumps straight to RadiusAndStartAngle, and ExitCreation and CancelCreating return it to
        /// Center.
        /// </summary>
        private ArcSweepCreationToolStep _step;

        /// <summary>
        /// The six preview descriptions are created together in BuildPreview and nulled together in
        /// ClearPreview; UpdateVisual does nothing while any of them is null.
        /// </summary>
        private RenderDescription _lineDescription;
        private RenderDescription _curveDescription;
        private RenderDescription _centerGeometryPointRenderDescription;
        private RenderDescription _radiusGeometryPointRenderDescription;
        private RenderDescription _startGeometryPointRenderDescription;
        private RenderDescription _endGeometryPointRenderDescription;

        private ArcSweepCreationToolSettings _settings;

        /// <summary>
        /// Backing fields for the bound inputs; internal code writes them directly or through Set
        /// so that the public setters, and their UpdateCreation calls, are not re-entered.
        /// </summary>
        private double _centerX;
        private double _centerY;
        private double _startX;
        private double _startY;
        /// <summary>
        /// Held as a magnitude in radians, because UpdateCreationForSweepAngle stores Math.Abs of
        /// the arc's sweep; the direction is kept separately in _isCounterClockwise.
        /// </summary>
        private double _sweepAngle;
        private bool _isCounterClockwise;
        private double _radius;

        /// <summary>
        /// Loads the plotting tools available for ArcEntity, preferring the last used reference,
        /// then copies the saved direction and auto-close preferences into fields.
        /// </summary>
        public ArcSweepCreationTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=arc-sweep")
        {
            GetAvailablePlottingTools(typeof(ArcEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);

            _isCounterClockwise = Settings.IsCounterClockwise;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
        }

        /// <summary>
        /// The preview is removed first, and only if still creating; the chosen plotting tool and
        /// both preferences are then written back before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            ClearPreview();

            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
            Settings.IsCounterClockwise = _isCounterClockwise;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;

            base.Cleanup();
        }

        /// <summary>
        /// Yields the current field values at enumeration time in a fixed order, so the add, remove
        /// and null checks always see the latest instances.
        /// </summary>
        private IEnumerable<RenderDescription> AllPreviewRenderDescriptions
        {
            get
            {
                yield return _curveDescription;
                yield return _lineDescription;
                yield return _centerGeometryPointRenderDescription;
                yield return _radiusGeometryPointRenderDescription;
                yield return _startGeometryPointRenderDescription;
                yield return _endGeometryPointRenderDescription;
            }
        }

        public override string Name
        {
            get
            {
                return Properties.Resources.ArcSweepCreationTool;
            }
        }

        public override string Description
        {
            get
            {
                return Properties.Resources.ArcSweepCreationToolDescription;
            }
        }

        public override string ImageName
        {
            get
            {
                return "Arc";
            }
        }

        public override Type ElementType
        {
            get
            {
                return typeof(ArcEntity);
            }
        }

        public ArcSweepCreationToolSettings Settings
        {
            get
            {
                // Loaded on first access and cached for the tool's lifetime.
                return _settings ?? (_settings = this.GetSettings<ArcSweepCreationToolSettings>(true));
            }
        }

        public double CenterX
        {
            get
            {
                return _centerX;
            }

            // Typed X refreshes the preview only while creating; unlike CenterY, it never starts
            // creation.
            set
            {
                this.Set(() => CenterX, ref _centerX, value);
                if (this.IsCreating) {
                    UpdateCreation();
                }
            }
        }

        public double CenterY
        {
            get
            {
                return _centerY;
            }

            // Outside creation, entering Y starts creation at (CenterX, CenterY), so typing X and
            // then Y places the center.
            set
            {
                this.Set(() => CenterY, ref _centerY, value);
                if (this.IsCreating) {
                    UpdateCreation();
                } else {
                    this.EnterCreation(new Point2d(_centerX, _centerY), true);
                }
            }
        }

        public double StartX
        {
            get
            {
                return _startX;
            }

            set
            {
                this.Set(() => StartX, ref _startX, value);
                if (this.IsCreating) {
                    UpdateCreation();
                }
            }
        }

        public double StartY
        {
            get
            {
                return _startY;
            }

            set
            {
                this.Set(() => StartY, ref _startY, value);
                if (this.IsCreating) {
                    UpdateCreation();
                }
            }
        }

        public double SweepAngle
        {
            get
            {
                return _sweepAngle;
            }

            // A nonzero typed sweep moves the tool to the sweep step even from the radius step;
            // zero leaves the step unchanged.
            set
            {
                Set(() => SweepAngle, ref _sweepAngle, value);
                if (IsCreating) {
                    if (_sweepAngle != 0) {
                        _step = ArcSweepCreationToolStep.SweepAngle;
                    }
                    UpdateCreation();
                }
            }
        }

        public bool IsCounterClockwise
        {
            get
            {
                return _isCounterClockwise;
            }

            set
            {
                Set(() => IsCounterClockwise, ref _isCounterClockwise, value);
                if (IsCreating) {
                    UpdateCreation();
                }
            }
        }

        public double Radius
        {
            get
            {
                return _radius;
            }

            // SetRadius runs even outside creation and moves the start point to the new distance
            // along its current direction from the center.
            set
            {
                Set(() => Radius, ref _radius, value);

                SetRadius(value);

                if (IsCreating) {                    
                    UpdateCreation();
                }
            }
        }

        public override bool AllowDraggingAlongAxis
        {
            // Axis-constrained dragging applies only while the radius and start point are being
            // picked.
            get
            {
                return _step == ArcSweepCreationToolStep.RadiusAndStartAngle;
            }
        }

        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            // Only the first created point is reported, since the other points are derived from
            // the typed or tracked values.
            yield return FirstCreatedPoint;
        }

        /// <summary>
        /// Set raises the property change for both coordinates without running the public setters,
        /// so no UpdateCreation recursion occurs.
        /// </summary>
        private void SetCenter(Point2d point)
        {
            Set(() => CenterX, ref _centerX, point.X);
            Set(() => CenterY, ref _centerY, point.Y);
        }

        private void SetStart(Point2d point)
        {
            Set(() => StartX, ref _startX, point.X);
            Set(() => StartY, ref _startY, point.Y);
        }

        /// <summary>
        /// Keeps the start angle and rescales the distance: with center (0,0), start (3,4) and
        /// value 10, the angle is atan2(4,3) and the start becomes (6,8).
        /// </summary>
        private void SetRadius(double value)
        {
            var relativePoint = new Point2d(_startX, _startY) - new Point2d(_centerX, _centerY);

            Set(() => StartX, ref _startX, _centerX + value * Math.Cos(relativePoint.Angle));
            Set(() => StartY, ref _startY, _centerY + value * Math.Sin(relativePoint.Angle));
        }

        /// <summary>
        /// During the radius step a modifier change re-reads the start point from the cursor.
        /// Assigning Radius runs its setter, which repositions the start at that same distance and
        /// runs UpdateCreation while creating. The call at the end then refreshes the preview for
        /// every step.
        /// </summary>
        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            if (_step == ArcSweepCreationToolStep.RadiusAndStartAngle)
            {
                SetStart(LastMutationCanvasPoint);
                var currentPoint = new Point2d(_startX, _startY);
                var center = new Point2d(_centerX, _centerY);
                var relativePoint = currentPoint - center;

                Radius = relativePoint.Abs();
            }

            UpdateCreation();
        }

        /// <summary>
        /// The points argument is ignored. Without an arc or a selected layer no entity is
        /// produced, and the arc gets empty layer and dynamic-entity collections.
        /// </summary>
        protected override Entity BuildEntity(IList<Point2d> points)
        {
            if (_arc == null)
            {
                return null;
            }

            var layer = GetSelectedPlottingLayer();
            if (layer == null)
            {
                return null;
            }

            return new ArcEntity(layer, new List<Layer>().AsReadOnly(), _arc, null, new DynamicEntityCollection().AsReadOnly(), null, -1, null, null, false);
        }

        /// <summary>
        /// When the view has keyboard focus, the start point follows the cursor. Otherwise the
        /// typed start values are kept and the cursor is ignored. The radius is floored at 0.0195,
        /// so a cursor on the center gives 0.0195.
        /// </summary>
        private void UpdateCreationForRadiusAndStartAngle()
        {
            var center = new Point2d(_centerX, _centerY);
            var currentPoint = LastMutationCanvasPoint;
            var relativePoint = currentPoint - center;

            if (View.IsKeyboardFocused)
            {
                _startX = currentPoint.X;
                _startY = currentPoint.Y;
            }
            else
            {
                currentPoint = new Point2d(_startX, _startY);
                relativePoint = currentPoint - center;
            }

            _radius = Math.Max(relativePoint.Abs(), 0.0195);

            // Notifications are queued at ApplicationIdle priority, so bound editors update after
            // the current input has been processed rather than during it.
            Canvas.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RaisePropertyChanged(() => Radius);
                    RaisePropertyChanged(() => StartX);
                    RaisePropertyChanged(() => StartY);
                }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Rebuilds the arc through the same three points with the orientation flag inverted, after
        /// toggling and notifying IsCounterClockwise.
        /// </summary>
        private void FlipDirection(Point2d center, Point2d start, Point2d end)
        {
            Set(() => IsCounterClockwise, ref _isCounterClockwise, !_isCounterClockwise);
            _arc = new Arc2d(start, center, end, !_isCounterClockwise);
        }

        /// <summary>
        /// Without view focus, the end point is found by rotating the start vector by the typed
        /// sweep, positive for counterclockwise. For example, a start offset of (r,0) with a
        /// counterclockwise sweep of π/2 gives an end offset of (0,r). With focus, the cursor is
        /// the end point.
        /// </summary>
        private void UpdateCreationForSweepAngle()
        {
            var center = new Point2d(_centerX, _centerY);
            var start = new Point2d(_startX, _startY);
            var currentPoint = LastMutationCanvasPoint;

            if (!View.IsKeyboardFocused)
            {
                var relativePoint = start - center;
                var rotatedX = Math.Cos(_isCounterClockwise ? _sweepAngle : -_sweepAngle);
                var rotatedY = Math.Sin(_isCounterClockwise ? _sweepAngle : -_sweepAngle);
                var endY = relativePoint.X * rotatedY + relativePoint.Y * rotatedX;
                var endX = relativePoint.X * rotatedX - relativePoint.Y * rotatedY;

                _radius = Math.Max(relativePoint.Abs(), 0.0195);
                currentPoint = new Point2d(_centerX + endX,  _centerY + endY);
            }

            // Read before _arc is replaced; a null arc counts as a zero sweep.
            var previousSweepAngle = _arc?.SweepAngle ?? 0;

            _arc = new Arc2d(start, center, currentPoint, !_isCounterClockwise);
            // A jump from below a quarter turn to beyond three quarters means the end crossed the
            // start ray backwards, so the direction flips instead of the arc wrapping around. For
            // example, a previous sweep of 0.3 followed by a new one of 6.0 under counterclockwise
            // triggers the flip. The clockwise branch mirrors this with negative thresholds.
            if (_isCounterClockwise) {
                if (previousSweepAngle < (Math.PI / 2) && _arc.SweepAngle > ((3.0/2.0) * Math.PI)) {
                    FlipDirection(center, start, currentPoint);
                }
            } else {
                if (previousSweepAngle > (-Math.PI / 2) && _arc.SweepAngle < -((3.0/2.0) * Math.PI)) {
                    FlipDirection(center, start, currentPoint);
                }
            }

            // Accept availability is refreshed here because CanAccept depends on the sweep just
            // computed.
            _sweepAngle = Math.Abs(_arc.SweepAngle);
            Canvas.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RaisePropertyChanged(() => SweepAngle);
                    RaisePropertyChanged(() => Radius);

                    AcceptCommand.RaiseCanExecuteChanged();
                }), DispatcherPriority.ApplicationIdle);
        }

        protected override void UpdateCreation(ProfileData data = null)
        {
            // Snap is called before the step handler reads the cursor position.
            SnapController.Snap(InputEventManager.TrackedPoint);

            switch (_step)
            {
                case ArcSweepCreationToolStep.Center:
                    SetCenter(LastMutationCanvasPoint);
                    break;

                case ArcSweepCreationToolStep.RadiusAndStartAngle:
                    UpdateCreationForRadiusAndStartAngle();
                    break;

                case ArcSweepCreationToolStep.SweepAngle:
                    UpdateCreationForSweepAngle();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The point passed to UpdateVisual is ignored by this class's override.
            if (IsCreating)
            {
                UpdateVisual(Point2d.InvalidPoint);
            }
        }

        /// <summary>
        /// All geometry starts at the center with a placeholder radius of 0.0195. The line and
        /// circle use the plotting tool's brush, and the markers use the common geometry-point
        /// brush; both marker brush variables come from the same lookup. The start and end markers
        /// are placed at the origin with a false flag, and ContinueCreation makes them visible when
        /// the sweep step begins.
        /// </summary>
        private void BuildPreview(Tool plottingTool)
        {
            var center = new Point2d(_centerX, _centerY);
            var radiusPoint = center + new Point2d(0.0195, 0);
            var brushIndex = ((IPatternEditor)Editor).Brushes.Tools[plottingTool];
            var centerBrushIndex = ((IPatternEditor)Editor).Brushes.Common[PatternBrush.GeometryPoint];
            var startBrushIndex = ((IPatternEditor)Editor).Brushes.Common[PatternBrush.GeometryPoint];

            var lineElement = new GeometryElement(LineBuilder.Make(center, radiusPoint), brushIndex);
            _lineDescription = new RenderDescription(lineElement)
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.Entity
            };

            var curveElement = new GeometryElement(CircleBuilder.Make(center.ToVector2(), 0.0195f), brushIndex);
            _curveDescription = new RenderDescription(curveElement)
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.Entity,
            };

            _centerGeometryPointRenderDescription = GeometryPointBuilder.BuildCenterGeometryPoint(Editor, center, centerBrushIndex, startBrushIndex, true);
            _centerGeometryPointRenderDescription.Flags = RenderDescriptionFlags.None;
            _centerGeometryPointRenderDescription.ZOrder = PatternRenderingZOrders.GeometryPoint;

            _radiusGeometryPointRenderDescription = GeometryPointBuilder.BuildStartGeometryPoint(Editor, radiusPoint, centerBrushIndex, true);
            _radiusGeometryPointRenderDescription.Flags = RenderDescriptionFlags.None;
            _radiusGeometryPointRenderDescription.ZOrder = PatternRenderingZOrders.GeometryPoint;

            _startGeometryPointRenderDescription = GeometryPointBuilder.BuildStartGeometryPoint(Editor, Point2d.Zero, centerBrushIndex, false);
            _startGeometryPointRenderDescription.Flags = RenderDescriptionFlags.None;
            _startGeometryPointRenderDescription.ZOrder = PatternRenderingZOrders.GeometryPoint;

            _endGeometryPointRenderDescription = GeometryPointBuilder.BuildEndGeometryPoint(Editor, Point2d.Zero, centerBrushIndex, startBrushIndex, false);
            _endGeometryPointRenderDescription.Flags = RenderDescriptionFlags.None;
            _endGeometryPointRenderDescription.ZOrder = PatternRenderingZOrders.GeometryPoint;

            Canvas.AddRenderDescriptions(AllPreviewRenderDescriptions);
            Canvas.BeginBitmapRendering();
        }

        /// <summary>
        /// Does nothing outside creation. The descriptions are nulled after removal so that
        /// UpdateVisual stops touching them.
        /// </summary>
        private void ClearPreview()
        {
            if (!IsCreating)
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(AllPreviewRenderDescriptions, true);

            _lineDescription = null;
            _curveDescription = null;
            _centerGeometryPointRenderDescription = null;
            _radiusGeometryPointRenderDescription = null;
            _startGeometryPointRenderDescription = null;
            _endGeometryPointRenderDescription = null;
        }

        /// <summary>
        /// The clicked or typed point becomes the center, so the step skips to the radius step. The
        /// start is placed 0.0195 left of the center. The Radius assignment runs UpdateCreation
        /// before BuildPreview exists, which the null check in UpdateVisual tolerates. The preview
        /// brush falls back to the reference layer's tool when no layer is selected.
        /// </summary>
        protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
        {
            _step = ArcSweepCreationToolStep.RadiusAndStartAngle;
            base.EnterCreation(point, false);

            SetCenter(point);
            SetStart(point - new Point2d(0.0195, 0));
            Radius = 0.0195;
            Set(() => SweepAngle, ref _sweepAngle, 0);

            BuildPreview(GetPlottingTool(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer));
        }

        protected override void ContinueCreation(Point2d point)
        {
            // Recorded for every click; UpdateVisualForStartPoint uses it as the axis origin
            // during axis drags.
            LastCreatedPoint = point;

            switch (_step)
            {
                case ArcSweepCreationToolStep.Center:
                    _step = ArcSweepCreationToolStep.RadiusAndStartAngle;
                    break;

                case ArcSweepCreationToolStep.RadiusAndStartAngle:
                    {
                        var center = new Point2d(_centerX, _centerY);
                        var startPoint = new Point2d(_startX, _startY);
                        var relativePoint = startPoint - center;

                        // A start closer than 0.0195 is pushed out to that distance along its own
                        // direction, so (0.01,0) around center (0,0) becomes (0.0195,0). A start
                        // exactly on the center has no direction and is placed along +x.
                        if (relativePoint.Abs() < 0.0195)
                        {
                            if (Math.Abs(relativePoint.Abs() - 0) < double.Epsilon) {
                                startPoint = center + new Point2d(0.0195, 0);
                            } else {
                                startPoint = center + relativePoint.Unit() * 0.0195;
                            }

                            SetStart(startPoint);
                        }

                        // With Shift held, the start is projected onto the axis direction from the
                        // center at the current radius, and the axis guide is removed.
                        if (AllowDraggingAlongAxis && Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            startPoint = center + (GetAxisPosition(center, startPoint) - center).Unit() * _radius;

                            SetStart(startPoint);
                            RemoveAxisGuideVisual();
                        }

                        // The radius marker is replaced by visible start and end markers for the
                        // sweep step.
                        _step = ArcSweepCreationToolStep.SweepAngle;
                        _radiusGeometryPointRenderDescription.IsVisible = false;
                        _startGeometryPointRenderDescription.IsVisible = true;
                        _endGeometryPointRenderDescription.IsVisible = true;

                        // Recomputed from the final start point, because clamping or projection
                        // may have moved it.
                        _radius = (startPoint - center).Abs();
                        UpdateCreation();
                    }

                    break;

                case ArcSweepCreationToolStep.SweepAngle:
                    // In the sweep step a click finishes only with a positive sweep and keyboard
                    // focus at mouse-down; otherwise it just refreshes the preview.
                    if (_sweepAngle > 0 && InputEventManager.HadKeyboardFocusOnMouseDown)
                    {
                        ExitCreation(point);
                        return;
                    }

                    UpdateCreation();

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void ExitCreation(Point2d point)
        {
            // If no entity can be built, creation stays active with its state unchanged.
            var entity = BuildEntity(null);
            if (entity == null)
            {
                return;
            }

            AddEntity(entity, new ArcCreationToolReport((ArcEntity)entity), false, IsAutomaticallyClosing);

            // Runs before the reset and before the base exit, because ClearPreview only acts while
            // IsCreating is still true.
            ClearPreview();

            _step = ArcSweepCreationToolStep.Center;
            _arc = null;

            SetCenter(LastMutationCanvasPoint);
            SetStart(Point2d.Zero);
            Set(() => SweepAngle, ref _sweepAngle, 0);
            // Written directly, so unlike CancelCreating the start point is not repositioned by
            // SetRadius.
            _radius = 0;

            ContextMenuOpeningMode = ContextMenuOpeningMode.Enabled;
            base.ExitCreation(point);
        }

        protected override void CancelCreating()
        {
            // Resets to the center step like ExitCreation, except that Radius = 0 goes through the
            // setter, which notifies and runs SetRadius on the start point.
            ClearPreview();

            _step = ArcSweepCreationToolStep.Center;
            _arc = null;

            SetCenter(LastMutationCanvasPoint);
            SetStart(Point2d.Zero);
            Set(() => SweepAngle, ref _sweepAngle, 0);
            Radius = 0;

            base.CancelCreating();
        }

        /// <summary>
        /// Only the line and curve are recolored with the new tool's brush; the markers keep the
        /// common brush.
        /// </summary>
        protected override void OnSelectedPlottingToolChanged()
        {
            base.OnSelectedPlottingToolChanged();

            if (!IsCreating || SelectedPlottingTool == null)
            {
                return;
            }

            var brushIndex = ((IPatternEditor)Editor).Brushes.Tools[SelectedPlottingTool];
            if (_lineDescription.Element is GeometryElement lineElement)
            {
                lineElement.Brush = brushIndex;
            }

            if (_curveDescription.Element is GeometryElement curveElement)
            {
                curveElement.Brush = brushIndex;
            }

            Canvas.Render();
        }

        private void UpdateVisualForCenterPoint()
        {
            var centerPoint = new Point2d(_centerX, _centerY).ToVector2();

            _centerGeometryPointRenderDescription.ElementAs<ShapeElement>(e =>
            {
                e.TranslateScaled(centerPoint);
            });
        }

        /// <summary>
        /// Clamping and axis projection here change only what is drawn, not the stored start
        /// fields. The circle closure reads _radius when the geometry is rebuilt, and the circle is
        /// skipped in the sweep step, where the arc replaces it.
        /// </summary>
        private void UpdateVisualForStartPoint()
        {
            var center = new Point2d(_centerX, _centerY);
            var start = new Point2d(_startX, _startY);

            var centerPoint = center.ToVector2();
            var startPoint = start.ToVector2();

            var relativePoint = start - center;
            if (relativePoint.Abs() < 0.0195)
            {
                startPoint = (center + relativePoint.Unit() * 0.0195).ToVector2();
            }

            // During an axis drag, the drawn start is projected onto the axis from the last
            // created point, at the current radius.
            if (CurrentState is AxisDrag)
            {
                startPoint = (center + (GetAxisPosition(LastCreatedPoint, start) - center).Unit() * _radius).ToVector2();
            }

            _lineDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(centerPoint, startPoint);
            });

            if (_step != ArcSweepCreationToolStep.SweepAngle)
            {
                _curveDescription.ElementAs<GeometryElement>(e =>
                {
                    e.MutateGeometryFunction = () => CircleBuilder.Make(centerPoint, (float)Math.Max(_radius, 0.0195));
                });
            }

            _startGeometryPointRenderDescription.ElementAs<ShapeElement>(e =>
            {
                e.TranslateScaled(startPoint);
            });

            _radiusGeometryPointRenderDescription.ElementAs<ShapeElement>(e =>
            {
                e.TranslateScaled(startPoint);
            });
        }

        /// <summary>
        /// The closures read _arc lazily, so they draw whatever arc is current when the geometry is
        /// rebuilt.
        /// </summary>
        private void UpdateVisualForSweepAngle()
        {
            _lineDescription.ElementAs<GeometryElement>(e => 
            {
                e.MutateGeometryFunction = () => LineBuilder.Make(_arc.Center.ToVector2(), _arc.End.ToVector2());
            });

            _curveDescription.ElementAs<GeometryElement>(e =>
            {
                e.MutateGeometryFunction = () => ArcBuilder.Make(_arc);
            });

            _endGeometryPointRenderDescription.ElementAs<ShapeElement>(e =>
            {
                e.TranslateScaled(_arc.End.ToVector2());
            });
        }

        protected override void UpdateVisual(Point2d point)
        {
            if (AllPreviewRenderDescriptions.Any(d => d == null))
            {
                return;
            }

            UpdateVisualForCenterPoint();
            UpdateVisualForStartPoint();

            if (_step == ArcSweepCreationToolStep.SweepAngle)
            {
                UpdateVisualForSweepAngle();
            }
        }

        /// <summary>
        /// Ctrl is registered as the modifier for cursor-point snapping, and an active creation is
        /// refreshed so the new mode applies at once.
        /// </summary>
        protected override void EnableSnapping()
        {
            if (!IsSnappingEnabled)
            {
                return;
            }

            SnapController.Enable(new Snapping.CursorPointMode(ModifierFlags.Ctrl));
            if (IsCreating)
            {
                UpdateCreation();
            }
        }

        /// <summary>
        /// Focuses the first input field of the current step: center X, start X or sweep.
        /// </summary>
        public override void Focus()
        {
            switch (_step)
            {
                case ArcSweepCreationToolStep.Center:
                    Focus(ArcSweepCreationToolFocusProperty.CenterX);
                    break;

                case ArcSweepCreationToolStep.RadiusAndStartAngle:
                    Focus(ArcSweepCreationToolFocusProperty.StartX);
                    break;

                case ArcSweepCreationToolStep.SweepAngle:
                    Focus(ArcSweepCreationToolFocusProperty.Sweep);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The zero point is ignored by this class's ExitCreation, which builds the arc from the
        /// stored fields.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            ExitCreation(Point2d.Zero);
        }

        protected override bool CanAccept()
        {
            // Accepting requires the sweep step, a start strictly farther than 0.0195 from the
            // center, and a nonzero sweep.
            return IsCreating
                   && _step == ArcSweepCreationToolStep.SweepAngle
                   && (new Point2d(_startX, _startY) - new Point2d(_centerX, _centerY)).Abs() > 0.0195
                   && Math.Abs(_sweepAngle) > 0;
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // Listed in display order: mouse button, Ctrl, Shift, Tab and Esc; the Ctrl and Shift
            // items also carry their modifier flags.
            yield return new HelpTextItem(HardwareModifiers.LMB, Properties.Resources.ArcSweepCreationHelpTextForLmb);
            yield return new HelpTextItem(HardwareModifiers.Ctrl, Properties.Resources.ArcSweepCreationHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem(HardwareModifiers.Shift, Properties.Resources.ArcSweepCreationHelpTextForShift, ModifierFlags.Shift);
            yield return new HelpTextItem(HardwareModifiers.Tab, Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem(HardwareModifiers.Esc, Properties.Resources.CancelElementCreationHelpText);
        }
    }
}
