/*
 * Copies the selected entities around a center point as a polar array: the originals stay in place
 * and each extra copy is rotated one further step across the sweep angle. The constructor seeds
 * the center, sweep, count and preview flags from persisted settings. It also binds input gestures
 * to handlers and draws a marker at the center. `Cleanup` writes those values back to the
 * settings. Each property setter refreshes the accept command and rebuilds the preview, which
 * caches the generated copies so that `Accept` can reuse them. Alt turns on cursor snapping, and
 * Alt+Shift enters a state where a left click moves the center.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.Visuals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Resources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public sealed class DuplicatePolarArrayTool : EditingTool
    {
        /// <summary>
        /// Size and stroke width passed to the `TargetVisual` that marks the rotation center.
        /// </summary>
        private const float CenterMarkerSize = 10f;
        private const float CenterMarkerStrokeWidth = 1.5f;

        /// <summary>
        /// Recreated whenever the center moves, and released in `Cleanup`.
        /// </summary>
        private readonly TargetVisual _centerMarker;

        /// <summary>
        /// Center of rotation in canvas coordinates, loaded from and saved back to `Settings`.
        /// </summary>
        private double _centerX;
        private double _centerY;

        /// <summary>
        /// Sweep in radians, kept within ±2π by the `AngleToFill` setter; its sign sets the
        /// direction in which copies are rotated.
        /// </summary>
        private double _angleToFill;
        /// <summary>
        /// Count includes the originals, so the generator produces `_count - 1` sets of copies.
        /// </summary>
        private int _count;

        public DuplicatePolarArrayTool(IEditor editor)
            : base(
                editor,
                "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/duplicate?section=duplicate-polar-array",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
                int.MaxValue,
                SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            // Must be read before the fields below, which are seeded from it.
            Settings = this.GetSettings<DuplicatePolarArrayToolSettings>();

            // Unsubscribed in `Cleanup`; the handler shows or hides the snap-limit warning.
            SnapController.LimitsChanged += SnapController_LimitsChanged;

            _centerMarker = new TargetVisual(Canvas, CenterMarkerSize, CenterMarkerStrokeWidth, Brushes.Common[PatternBrush.GuidePoint]);

            // Each profile set maps a gesture to its handler; see the profile properties below for
            // the exact keys and buttons.
            ProfileManager.AddProfiles(SnapToClosestInteractivePointProfiles, SnapToClosestInteractivePoint);
            ProfileManager.AddProfiles(ChangeCenterProfiles, ChangeCenter);

            SelectionAssistant.InstallDefaultSelectionActions(this);

            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Fields are assigned directly instead of through the properties, so no clamping or
            // change notification runs here; the single rebuild at the end covers all of them.
            _angleToFill = Settings.AngleToFill;
            _count = Settings.Count;
            _centerX = Settings.CenterX;
            _centerY = Settings.CenterY;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            _centerMarker.Create(new[] { new PreviewPoint(new Point2d(_centerX, _centerY)) });

            RebuildVisualPreview();
        }

        /// <summary>
        /// Persists the current values so the next instance of the tool starts where this one left
        /// off; the event is detached before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            _centerMarker.Cleanup();

            SnapController.LimitsChanged -= SnapController_LimitsChanged;
            // Turns off any Alt-triggered snap mode that is still active when the tool closes.
            SnapController.Disable();

            Settings.AngleToFill = _angleToFill;
            Settings.Count = _count;
            Settings.CenterX = _centerX;
            Settings.CenterY = _centerY;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        public override string Name
            => Quaneren.Presentation.Core.Properties.Resources.DuplicatePolarArrayTool;

        public override string Description
            => Quaneren.Presentation.Core.Properties.Resources.DuplicatePolarArrayToolDescription;

        public override string ImageName
            => "DuplicatePolar";

        public DuplicatePolarArrayToolSettings Settings { get; }

        /// <summary>
        /// Detection only, with interactive points off; the detection range is borrowed from the
        /// selector tool's settings.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
            => new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = this.GetSettings<SelectorToolSettings>().EntityDetectionRange,
                DetectInteractivePoints = false,
            };

        /// <summary>
        /// The setter does not clamp: `Set` stores the value, then the marker is redrawn at the new
        /// X with the current Y and the preview is rebuilt.
        /// </summary>
        public double CenterX
        {
            get => _centerX;

            set
            {
                Set(() => CenterX, ref _centerX, value);

                AcceptCommand.RaiseCanExecuteChanged();

                _centerMarker.Create(new[] { new PreviewPoint(new Point2d(value, _centerY)) });

                RebuildVisualPreview();
            }
        }

        public double CenterY
        {
            get => _centerY;

            set
            {
                Set(() => CenterY, ref _centerY, value);

                AcceptCommand.RaiseCanExecuteChanged();

                _centerMarker.Create(new[] { new PreviewPoint(new Point2d(_centerX, value)) });

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Out-of-range input is clamped, not rejected; for example, 10 becomes 2π (about 6.283)
        /// and -7 becomes -2π.
        /// </summary>
        public double AngleToFill
        {
            get => _angleToFill;

            set
            {
                double sweep = Math.Min(Math.Max(value, -2.0 * Math.PI), 2.0 * Math.PI);

                Set(() => AngleToFill, ref _angleToFill, sweep);

                AcceptCommand.RaiseCanExecuteChanged();

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Clamped to the settings' minimum and maximum before storing, so the generator never sees
        /// a count outside that range.
        /// </summary>
        public int Count
        {
            get => _count;

            set
            {
                Set(
                    () => Count,
                    ref _count,
                    Math.Min(Math.Max(value, DuplicatePolarArrayToolSettings.MinimumCount), DuplicatePolarArrayToolSettings.MaximumCount));

                AcceptCommand.RaiseCanExecuteChanged();

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Change notifications for this property are raised by `EnableChangeCenterState` and
        /// `DisableChangeCenterState`.
        /// </summary>
        public bool IsChangingCenter
            => CurrentState is DuplicateToolChangePointState;

        public bool IsSnappingCenter
            => SnapController.Mode is CursorPointMode;

        /// <summary>
        /// Returns false while `IsBusy`, which makes the modifier handler fall through to its
        /// teardown path.
        /// </summary>
        private bool EnableSnapping()
        {
            if (IsBusy)
            {
                return false;
            }

            SnapController.Enable(new CursorPointMode(ModifierFlags.Alt));

            RaisePropertyChanged(() => IsSnappingCenter);

            return true;
        }

        private void DisableSnapping()
        {
            SnapController.Disable();

            RaisePropertyChanged(() => IsSnappingCenter);
        }

        private bool EnableChangeCenterState()
        {
            // Any active snap mode is switched off before the change-center state starts so the
            // two ways of placing the center never run together.
            if (IsBusy)
            {
                return false;
            }

            if (SnapController.Mode != null)
            {
                DisableSnapping();
            }

            CurrentState = new DuplicateToolChangePointState();

            RaisePropertyChanged(() => IsChangingCenter);

            SetCursor(Cursors.Cross);

            return true;
        }

        private void DisableChangeCenterState()
        {
            Idle();

            RaisePropertyChanged(() => IsChangingCenter);

            SetCursor(string.Empty);
        }

        /// <summary>
        /// The `when` guards call the enable methods, so a false return (busy) skips the `return`
        /// and falls through. Any other combination, including releasing Alt, turns snapping off
        /// and leaves the change-center state.
        /// </summary>
        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            switch (CurrentModifierFlags)
            {
                case ModifierFlags.Alt when EnableSnapping():
                    return;

                case ModifierFlags.Alt | ModifierFlags.Shift when EnableChangeCenterState():
                    return;
            }

            DisableSnapping();

            if (CurrentState is DuplicateToolChangePointState)
            {
                DisableChangeCenterState();
            }
        }

        /// <summary>
        /// The mode is captured before queuing, so the dispatched call re-enables the same mode
        /// after the view change; with no active mode nothing is queued.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            var snapMode = SnapController.Mode;

            if (snapMode is null)
            {
                return;
            }

            Canvas.QueueDispatch(() => SnapController.Enable(snapMode));
        }

        /// <summary>
        /// Acts only while a snap mode is active; otherwise mouse moves with Ctrl held do nothing
        /// here.
        /// </summary>
        private void SnapToClosestInteractivePoint(ProfileData data)
        {
            if (SnapController.Mode is null)
            {
                return;
            }

            SnapController.Snap(InputEventManager.TrackedPoint);
        }

        /// <summary>
        /// A mouse move with exactly one Ctrl key held, registered for two button-state
        /// combinations so it also fires while one button is pressed.
        /// </summary>
        public IEnumerable<Profile> SnapToClosestInteractivePointProfiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    "SnapToClosestInteractivePoint",
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    "SnapToClosestInteractivePoint",
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Fields are updated with `Set` rather than through `CenterX` and `CenterY`, so the marker
        /// and preview are rebuilt once instead of twice. This path also skips the accept-command
        /// refresh.
        /// </summary>
        private void ChangeCenter(ProfileData data)
        {
            if (!(CurrentState is DuplicateToolChangePointState) && !(CurrentState is SnapCursor))
            {
                return;
            }

            // While cursor snapping is on, the snapped target is used. Otherwise the mouse release
            // point is converted from screen space to canvas space.
            var point = SnapController.Mode is CursorPointMode
                ? SnapController.TargetCanvasPosition
                : Canvas.Viewer.GetCanvasPoint(InputEventManager.ReleasePoint.ToVector2()).ToPoint2d();

            Set(() => CenterX, ref _centerX, point.X);
            Set(() => CenterY, ref _centerY, point.Y);

            _centerMarker.Create(new[] { new PreviewPoint(point) });

            RebuildVisualPreview();

            // Clears the snap state once the snapped point has been consumed.
            if (SnapController.Mode is CursorPointMode)
            {
                SnapController.Reset();
            }
        }

        /// <summary>
        /// A left press with Left Shift+Left Alt or Right Shift+Right Alt (both keys required), or
        /// with one Ctrl key held.
        /// </summary>
        public IEnumerable<Profile> ChangeCenterProfiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                    "ChangeCenter",
                    MouseEvent.MouseDown,
                    MouseButton.Left,
                    new[] { Key.LeftShift, Key.LeftAlt },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    "ChangeCenter",
                    MouseEvent.MouseDown,
                    MouseButton.Left,
                    new[] { Key.RightShift, Key.RightAlt },
                    ModifierKeyState.Two);

                yield return new ModifierMouseProfile(
                    "ChangeCenter",
                    MouseEvent.MouseDown,
                    MouseButton.Left,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Rotates about `center` by translating it to the origin, rotating, and translating back.
        /// Example with center (10,0), angle π, and point (20,0): the point becomes (10,0), then
        /// (-10,0), then (0,0). Both translations are skipped when the center is already the
        /// origin.
        /// </summary>
        private static Transform2d GetTransform(Point2d center, double angle)
        {
            var transform = new Transform2d();

            if (!center.Equals(Point2d.Zero))
            {
                transform.Translate(-center);
            }

            transform.Rotate(angle);

            if (!center.Equals(Point2d.Zero))
            {
                transform.Translate(center);
            }

            return transform;
        }

        private IEnumerable<Entity> GetDuplicatedSelectedEntities()
        {
            var center = new Point2d(_centerX, _centerY);

            // For a full circle (|sweep| within 0.001 of 2π), the step is sweep/count so the last
            // copy does not land on the original. For example, 2π with count 4 gives steps of π/2
            // and copies at π/2, π and 3π/2. Otherwise the step is sweep/(count−1), so the last
            // copy sits at the end of the sweep: π with count 3 gives copies at π/2 and π.
            double delta = (2.0 * Math.PI - Math.Abs(_angleToFill)) < 0.001 ? _angleToFill / _count : _angleToFill / (_count - 1);
            double angle = delta;

            // The selection is captured once so every step copies the same list. The method is
            // lazy and runs only when a caller enumerates it; copies come out grouped by step.
            var entities = this.GetSelectedEntities<Entity>().ToList();

            for (int i = 1; i < _count; ++i)
            {
                var transform = GetTransform(center, angle);

                foreach (var entity in entities)
                {
                    // The copy is transformed, leaving the selected original untouched.
                    var duplicatedEntity = entity.Copy();

                    duplicatedEntity.Transform(transform);

                    yield return duplicatedEntity;
                }

                angle += delta;
            }
        }

        protected override void RebuildVisualPreview()
        {
            // Cleared first so `Accept` never reuses copies from an earlier setting when no new
            // preview is built.
            GeneratedEntityCache = null;

            if (!IsInitialized)
            {
                return;
            }

            // A preview is built only when it is switched on and at least one entity is selected;
            // otherwise any existing preview is destroyed.
            if (IsShowingPreview && EntitySelectionStates.Any(p => p.Value))
            {
                GeneratedEntityCache = GetDuplicatedSelectedEntities().ToReadOnly();

                Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions));
            }
            else
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            }
        }

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            // Reuses the preview's copies when they exist; otherwise they are generated now. An
            // empty result, such as a count of 1, leaves the document unchanged.
            var generatedEntities = GeneratedEntityCache ?? GetDuplicatedSelectedEntities().ToReadOnly();

            if (generatedEntities.Count == 0)
            {
                return;
            }

            // The report records the originals, the copies, and the parameters that produced them.
            var report = new DuplicatePolarArrayToolReport(
                this.GetSelectedEntities<Entity>().ToList(),
                generatedEntities,
                _centerX,
                _centerY,
                _angleToFill,
                _count);

            DeselectAllEntities();

            AddEntities(generatedEntities, report);
        }

        /// <summary>
        /// Requires an idle state and a non-empty selection; each property setter re-queries this
        /// through `RaiseCanExecuteChanged`.
        /// </summary>
        protected override bool CanAccept()
        {
            return IsIdle && this.GetSelectedEntities<Entity>().Any();
        }

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }

        /// <summary>
        /// Shows the warning only while the snap controller reports that its snap points are
        /// limited.
        /// </summary>
        private void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
            => EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited ? Visibility.Visible : Visibility.Collapsed;
    }
}
