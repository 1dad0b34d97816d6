/*
 * Single-notch tool that adds a notch where the cursor lies on an element, or removes notches by
 * clicking one or dragging a marquee over several. Hovering drives PreviewNotch. With no
 * NotchPoint under the cursor, the working Notch moves to the cursor's distance along the element
 * and is previewed; over a NotchPoint, that point is marked and the remove cursor is shown. A
 * left-button release calls Accept, which replaces the entity with a copy that gains the working
 * notch or loses the clicked one, or removes the notches inside the marquee. The constructor
 * snapshots the notch placement, distance and label visibility, and Cleanup restores them and
 * clears the highlighted visual.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Guides;
using SharpDX;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    /// <summary>
    /// Implements the free-hand single notch creation tool which allows users to add a notch by clicking on a pattern
    /// element at the location of the cursor, or to remove notches by clicking on an existing notch or by dragging a
    /// marquee around existing notches.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class FreeHandSingleNotchCreationTool : FreeHandNotchCreationTool
    {
        /// <summary>
        /// Placement captured at construction. Hovering rewrites the notch position continually, so
        /// Cleanup puts this value back.
        /// </summary>
        private readonly Placement _originalPlacement;
        /// <summary>
        /// Distance captured at construction and restored in Cleanup, for the same reason as the
        /// placement.
        /// </summary>
        private readonly double _originalDistance;
        /// <summary>
        /// Visual of the entity currently highlighted as closest. It is deselected whenever the
        /// closest entity changes and on cleanup, so at most one entity stays highlighted by this
        /// tool.
        /// </summary>
        private EntityVisual _lastVisual;
        /// <summary>
        /// Label visibility passed to the notch preview. It is seeded from settings and written
        /// back to Settings.IsLabelsVisible in Cleanup.
        /// </summary>
        private bool _isLabelsVisible;

        /// <summary>
        /// Initializes a new <see cref="FreeHandSingleNotchCreationTool"/>.
        /// </summary>
        /// <param name="editor">The editor to create a tool for.</param>
        public FreeHandSingleNotchCreationTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=single-notch")
        {
            Settings.SettingsSource.PatternEditorSettings.IsCreatingSingleNotchesFreehand = true;
            // Installs the marquee action used for dragged rectangles. The marquee shows the
            // remove cursor because Accept only removes notches with it.
            InstallAction(new ResizeSelectionMarquee(editor, true, true));
            MarqueeCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName);
            _isLabelsVisible = Settings.IsLabelsVisible;
            _originalPlacement = Notch.Position.Placement;
            _originalDistance = Notch.Position.Distance;
            // Draws an initial preview for whatever the selection assistant already reports as
            // closest.
            PreviewNotch();
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // Clears the highlight this tool applied before the base cleanup runs.
            _lastVisual?.SetSelectionState(false, SelectionStateRenderOption.Render);
            _lastVisual = null;
            MarqueeCursorOverride = null;
            // Restores the placement and distance from construction, discarding positions set
            // while hovering.
            Notch = Notch.WithPosition(Notch.Position.WithPlacement(_originalPlacement).WithDistance(_originalDistance));
            Settings.IsLabelsVisible = _isLabelsVisible;
            base.Cleanup();
        }

        /// <inheritdoc/>
        public override string Name
        {
            get => Quaneren.Presentation.Core.Properties.Resources.SingleNotchTool;
        }

        /// <inheritdoc/>
        public override string Description
        {
            get => Quaneren.Presentation.Core.Properties.Resources.SingleNotchToolDescription;
        }

        /// <inheritdoc/>
        public override string ImageName
        {
            get => "Notch";
        }

        /// <inheritdoc/>
        public override Visibility SelectedDistanceUnitsVisibility => Visibility.Collapsed;

        /// <summary>
        /// Gets or sets the tool mode.
        /// </summary>
        public SingleNotchCreationToolMode SelectedCreationMode
        {
            // The getter always reports FreeHand. Setting ManualEntry switches the editing tool
            // type to SingleNotchCreationTool, and any other value is ignored.
            get => SingleNotchCreationToolMode.FreeHand;
            set
            {
                if (value == SingleNotchCreationToolMode.ManualEntry)
                {
                    ((IPatternEditor)Editor).EditingSource.EditingToolType = typeof(SingleNotchCreationTool);
                }
            }
        }

        /// <inheritdoc/>
        protected override void RebuildVisualPreview()
        {
            var entity = SelectionAssistant.ClosestEntity as ContinuousEntity;
            var notchPoint = SelectionAssistant.ClosestInteractivePoint as NotchPoint;
            // A full preview of the working notch on the hovered element is built only when the
            // cursor is on an element and not over an existing notch. In every other case a
            // default-constructed parameter is requested instead.
            var parameter =
                entity != null && notchPoint == null
                ? new RebuildNotchPreviewParameter(
                      Canvas,
                      Brushes,
                      new[] { new NotchBundle(entity, new[] { Notch }) },
                      EditingSource.ToolMap,
                      EditingSource.SettingsSource,
                      DefaultFontFamily,
                      DefaultFontSize,
                      DefaultFontPadding,
                      _isLabelsVisible,
                      true)
                : new RebuildNotchPreviewParameter();
            Canvas.RequestChanges(parameter);
        }

        /// <inheritdoc/>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            // Panning or zooming moves elements under a still cursor, so detection and the preview
            // are redone after the base handling.
            base.Viewer_ViewChanged(sender, e);
            SelectionAssistant.Detect();
            PreviewNotch();
        }

        private void UpdateNotchPosition(ContinuousEntity entity)
        {
            try
            {
                // Distance along the entity for the tracked cursor position on the canvas.
                var distance = NotchUtilities.GetDistance(entity, InputEventManager.TrackedCanvasPoint.ToPoint2d());
                // MinimumPosition builds the new position from the current position together with
                // the element's arc length and the cursor distance.
                var position = Notch.Position.MinimumPosition(
                    new PositiveDouble(entity.GetArcLength()),
                    new NonnegativeDouble(distance, 0.00001));
                // The position is written through Settings.Notch, then Placement and Distance are
                // raised so bound fields show the hovered position.
                Settings.Notch = Settings.Notch.WithPosition(position);
                RaisePropertyChanged(() => Placement);
                RaisePropertyChanged(() => Distance);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The base handler runs first so ElementLength is current. The old highlight is then
        /// cleared; with no continuous entity the cursor, point preview and notch preview are
        /// reset, and otherwise the new entity's visual is highlighted.
        /// </summary>
        protected override void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            base.SelectionAssistant_ClosestEntityChanged(sender, e);
            _lastVisual?.SetSelectionState(false, SelectionStateRenderOption.Render);
            _lastVisual = null;
            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity entity))
            {
                SetCursor(string.Empty);
                ShowPointPreview(null, false);
                Canvas.RequestChanges(new RebuildNotchPreviewParameter());
                return;
            }
            _lastVisual = GetEntityVisual(entity);
            _lastVisual?.SetSelectionState(true, SelectionStateRenderOption.Render);
        }

        /// <inheritdoc/>
        protected override void PreviewNotch(ProfileData data = null)
        {
            // Nothing is previewed without a continuous entity; the closest-entity handler has
            // already reset the preview for that case.
            if (!(SelectionAssistant.ClosestEntity is ContinuousEntity entity))
            {
                return;
            }
            var notchPoint = SelectionAssistant.ClosestInteractivePoint as NotchPoint;
            // Over an existing NotchPoint the working notch is not moved, so pointing at a notch
            // to remove it keeps the pending position.
            if (notchPoint == null)
            {
                UpdateNotchPosition(entity);
            }
            // A single translation to the notch point's position places the point marker on the
            // notch that would be removed. Null is passed when adding.
            var matrices = notchPoint == null ? null : new[] { Matrix3x2.Translation(notchPoint.Position.ToVector2()) }.ToList();
            ShowPointPreview(matrices, false);
            RebuildVisualPreview();
            // The cursor tells which action a click will take: add when no NotchPoint is under the
            // cursor, remove when one is.
            var cursorName = notchPoint == null ? NormalGuideTool.AddGuideCursorName : NormalGuideTool.RemoveGuideCursorName;
            SetCursor(cursorName);
        }

        /// <inheritdoc/>
        protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_GotKeyboardFocus(sender, e);
            PreviewNotch();
        }

        /// <inheritdoc/>
        protected override void AddRemoveNotches(ProfileData data)
        {
            // A release is ignored unless the view had keyboard focus at mouse-down, so only
            // clicks that began with the view focused change notches.
            if (!InputEventManager.HadKeyboardFocusOnMouseDown)
            {
                return;
            }
            Accept();
        }

        /// <summary>
        /// Gets or sets the placement of the new notch.
        /// </summary>
        public Placement Placement
        {
            get => Notch.Position.Placement;
            set
            {
                // GetPositionFromPlacement recomputes the position for the new placement using
                // ElementLength. Distance is raised as well because it may change with the
                // placement.
                Notch = Notch.WithPosition(GetPositionFromPlacement(Notch, ElementLength, value));
                RaisePropertyChanged(() => Distance);
                RaisePropertyChanged(() => Placement);
            }
        }

        /// <summary>
        /// Gets or sets the distance of the notch new notch to one end or the other of the profile, determined by the
        /// current selection in <see cref="Placement"/>
        /// </summary>
        public string Distance
        {
            get => Notch.Position.Distance.FormatBasedOnDistanceUnits(SelectedDistanceUnits);
            set
            {
                var distance = value.GetValueBasedOnDistanceUnits(SelectedDistanceUnits);
                // Values outside the range allowed for the current placement and element length
                // are rejected, and the raised Distance makes the bound text show the stored value
                // again.
                if (distance < GetMinimumDistanceByPlacement(Notch, ElementLength) || distance > GetMaximumDistanceByPlacement(Notch, ElementLength))
                {
                    // Force text to update even if value didn't change because we need to check against the
                    // current placement.
                    RaisePropertyChanged(() => Distance);
                    return;
                }
                Notch = Notch.WithPosition(Notch.Position.WithDistance(distance));
                RaisePropertyChanged(() => Distance);
            }
        }

        /// <summary>
        /// Gets the tool tip for the distance units toggle button.
        /// </summary>
        public string DistanceUnitsToolTip
        {
            // Shows the percent text in percentage mode and the length-unit tooltip from settings
            // otherwise.
            get => SelectedDistanceUnits == DistanceUnits.Percentage ? Quaneren.Presentation.Core.Properties.Resources.Percent : ((IPresentationUnitSettings)SettingsSource).LengthUnitsToolTip;
        }

        /// <inheritdoc/>
        protected override void OnSelectedDistanceUnitsChanged(DistanceUnits previousUnits)
        {
            // Replaces the base conversion entirely and does not call it. The stored distance is
            // not rescaled; only the bound text, tooltip and location flags are refreshed.
            RaisePropertyChanged(() => Distance);
            RaisePropertyChanged(() => DistanceUnitsToolTip);
            RaisePropertyChanged(() => Settings.IsLocationAsDistance);
            RaisePropertyChanged(() => Settings.IsLocationAsPercentage);
        }

        /// <inheritdoc/>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);
            // Returns keyboard focus to the view after an edit, which AddRemoveNotches needs
            // before it will accept the next click.
            View?.Focus();
        }

        /// <inheritdoc/>
        protected override void Accept(ProfileData data = null)
        {
            // Only an interactive continuous entity can gain or lose a single notch. Any other
            // release either finishes a marquee drag or sends the tool to Idle.
            if (SelectionAssistant.ClosestEntity is ContinuousEntity entity && EntityVisuals.Interactive.Contains(entity))
            {
                if (SelectionAssistant.ClosestInteractivePoint is NotchPoint point)
                {
                    // Removal replaces the entity with a copy that lacks the clicked notch, and
                    // the report records the notch as removed.
                    var entityWithoutNotches = GetEntityWithoutNotches(entity, new[] { point.Notch });
                    var report = new SingleNotchCreationToolReport(entity, point.Notch, NotchCreationToolAction.Removed);
                    ReplaceEntity(entity, entityWithoutNotches, report);
                }
                else
                {
                    // Addition replaces the entity with a copy that carries the working notch, and
                    // the report records the notch as added.
                    var entityWithNotches = GetEntityWithNotches(entity, new[] { Notch });
                    var report = new SingleNotchCreationToolReport(entity, Notch, NotchCreationToolAction.Added);
                    ReplaceEntity(entity, entityWithNotches, report);
                }
            }
            else
            {
                if (!(CurrentState is MarqueeSelecting marqueeSelecting))
                {
                    Idle();
                }
                else
                {
                    // The marquee rectangle spans from the original click point, converted to
                    // canvas coordinates, to the currently tracked canvas point.
                    var vector2Bounds = new RectangularBounds(Canvas.Viewer.GetCanvasPoint(marqueeSelecting.ClickPoint.ToVector2()).ToPoint2d(), InputEventManager.TrackedCanvasPoint.ToPoint2d());
                    // Collects every notch point of the interactive entities that lies inside the
                    // rectangle and groups the points by the entity that owns them, for
                    // RemoveNotches.
                    var entityGroups = EntityVisuals.Interactive.SelectMany(e => EntityVisuals[e].NotchPoints).Where(p => vector2Bounds.Contains(p.Position)).GroupBy(p => p.ParentVisual.Entity).ToList();
                    // When RemoveNotches returns false, the tool returns to Idle itself.
                    if (!RemoveNotches(marqueeSelecting, entityGroups))
                    {
                        Idle();
                    }
                }
                // The marquee is hidden and mouse capture released whether or not any notch was
                // removed.
                SelectionMarquee.Hide();
                ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Gets or sets the aplicability of label visibility to the single notch
        /// </summary>
        public bool IsLabelsVisible
        {
            get => _isLabelsVisible;
            set
            {
                // Changing label visibility redraws the preview immediately, so the labels appear
                // or disappear without moving the cursor.
                Set(() => IsLabelsVisible, ref _isLabelsVisible, value);
                RebuildVisualPreview();
            }
        }

        /// <inheritdoc/>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            // Help text covers the left mouse button, Tab and Esc, in that order.
            yield return new HelpTextItem("LMB", Properties.Resources.SingleNotchCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
