/*
 * Editing tool that places one notch on a single selected continuous element from typed values,
 * and removes notches by clicking or dragging a marquee. The selection drives everything:
 * SelectedEntity feeds ElementLength, ValidateDistance, the preview and CanAccept, and
 * Editor_SelectedChanged refreshes all of them when the selection changes. The current Notch is
 * edited through Placement and Distance, which rebuild it with WithPosition. Accept replaces the
 * selected entity with a copy that carries the notch, through ReplaceEntity with an undo report.
 * Subscriptions and selection limits set in the constructor are undone in Cleanup, so Cleanup must
 * run before the tool is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Guides;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public sealed class SingleNotchCreationTool : NotchCreationTool
    {
        /// <summary>
        /// Label visibility for the preview. It is copied into Settings.IsLabelsVisible only when
        /// the tool is cleaned up.
        /// </summary>
        private bool _isLabelsVisible;

        /// <summary>
        /// Gives the base a help reference and flags that let the tool take over the panel and dim
        /// entity types it cannot use. It then sets up removal input, selection limits and the
        /// installed entity actions, and draws the first preview.
        /// </summary>
        public SingleNotchCreationTool(IEditor editor)
            : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=single-notch",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DimUnusableEntityTypes)
        {
            // Records in settings that the manual-entry tool, not the freehand one, is the active
            // single-notch mode.
            Settings.SettingsSource.PatternEditorSettings.IsCreatingSingleNotchesFreehand = false;

            // Binds every profile from RemoveNotchesProfiles to RemoveNotches, so left-button
            // releases drive removal rather than creation.
            ProfileManager.AddProfiles(RemoveNotchesProfiles, RemoveNotches);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            // Unsubscribed in Cleanup; if it stayed attached, the tool would keep reacting to
            // hover after it is gone.
            SelectionAssistant.ClosestInteractivePointChanged += SelectionAssistant_ClosestInteractivePointChanged;

            SelectionCenterPoint.IsEnabled = false;
            // A single selection keeps SelectedEntity unambiguous; Cleanup restores the limit to
            // int.MaxValue.
            MaximumSelectionCount = 1;

            // The marquee shows the removal cursor because a marquee here removes the notches it
            // encloses.
            MarqueeCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName);

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Draws the preview for whatever is already selected, or sends an empty one when
            // nothing is.
            RebuildVisualPreview();
        }

        /// <summary>
        /// Reverses the constructor's changes to shared selection state before the base cleanup,
        /// and carries the label choice back into settings.
        /// </summary>
        public override void Cleanup()
        {
            SelectionAssistant.ClosestInteractivePointChanged -= SelectionAssistant_ClosestInteractivePointChanged;
            MarqueeCursorOverride = null;
            MaximumSelectionCount = int.MaxValue;
            Settings.IsLabelsVisible = _isLabelsVisible;
            base.Cleanup();
        }

        #region Overrides of EditingToolBase

        public override string Name { get { return Core.Properties.Resources.SingleNotchTool; } }
        public override string Description { get { return Core.Properties.Resources.SingleNotchToolDescription; } }

        public override string ImageName { get { return "Notch"; } }

        public override Visibility SelectedDistanceUnitsVisibility { get { return Visibility.Collapsed; } }

        #endregion

        /// <summary>
        /// Always reports ManualEntry. Assigning FreeHand swaps the editor's active tool to
        /// FreeHandSingleNotchCreationTool; any other value is ignored.
        /// </summary>
        public SingleNotchCreationToolMode SelectedCreationMode
        {
            get { return SingleNotchCreationToolMode.ManualEntry; }
            set
            {
                if (value == SingleNotchCreationToolMode.FreeHand)
                    ((IPatternEditor)Editor).EditingSource.EditingToolType = typeof(FreeHandSingleNotchCreationTool);
            }
        }

        /// <summary>
        /// Shows or hides element labels when making a notch
        /// </summary>
        public bool IsLabelsVisible
        {
            get { return _isLabelsVisible; }

            set
            {
                Set(() => IsLabelsVisible, ref _isLabelsVisible, value);
                // Rebuilt because the preview parameter carries the label flag.
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// First continuous entity in the selection, or null. With MaximumSelectionCount at 1 there
        /// is at most one candidate.
        /// </summary>
        public ContinuousEntity SelectedEntity
        {
            get { return GetSelectedEntities<ContinuousEntity>().FirstOrDefault(); }
        }

        /// <summary>
        /// Arc length of the selected element, or 0 with no selection; used when a placement is
        /// converted to a position.
        /// </summary>
        public double ElementLength
        {
            get
            {
                return SelectedEntity != null
                    ? SelectedEntity.GetArcLength()
                    : 0;
            }
        }

        /// <summary>
        /// Setting a placement recomputes the notch position from the element length via
        /// GetPositionFromPlacement. Distance is raised too, because the stored distance changes
        /// with it.
        /// </summary>
        public Placement Placement
        {
            get { return Notch.Position.Placement; }
            set
            {
                Notch = Notch.WithPosition(GetPositionFromPlacement(Notch, ElementLength, value));
                RaisePropertyChanged(() => Distance);
                RaisePropertyChanged(() => Placement);
            }
        }

        /// <summary>
        /// Keeps the notch on the element. If its distance from the start lies between 0 and the
        /// arc length inclusive, nothing changes; otherwise the distance is reset according to
        /// placement. With no selection it does nothing.
        /// </summary>
        private void ValidateDistance()
        {
            if (SelectedEntity == null)
                return;

            double distanceFromStart = SelectedEntity.GetDistanceFromStart(Notch);
            if (distanceFromStart >= 0 && distanceFromStart <= SelectedEntity.GetArcLength())
                return;

            var placement = Notch.Position.Placement;
            switch (placement)
            {
                case Placement.Start:
                    // Start placement takes the full arc length as its distance.
                    Notch = Notch.WithPosition(Notch.Position.WithDistance(SelectedEntity.GetArcLength()));
                    break;
                case Placement.Middle:
                    // Middle keeps the sign of the current distance: on a 100-long element, 80
                    // becomes 50 and -80 becomes -50.
                    double middleDistance = Notch.Position.Distance > 0
                        ? SelectedEntity.GetArcLength()/2
                        : -SelectedEntity.GetArcLength()/2;
                    Notch = Notch.WithPosition(Notch.Position.WithDistance(middleDistance));
                    break;
                case Placement.End:
                    // End uses the arc length for a positive distance and 0 otherwise, giving 100
                    // or 0 on a 100-long element.
                    double endDistance = Notch.Position.Distance > 0
                        ? SelectedEntity.GetArcLength()
                        : 0;
                    Notch = Notch.WithPosition(Notch.Position.WithDistance(endDistance));
                    break;
                default:
                    // Reached only for a Placement value not handled above.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string Distance 
        {
            get 
            {
                // Formatted in the tool's selected distance units, so the text depends on
                // SelectedDistanceUnits as well as on the stored value.
                return DistanceUnitsUtilities.FormatBasedOnDistanceUnits(Notch.Position.Distance, SelectedDistanceUnits);
            }
            set 
            {
                // Parses the text in the selected units into a stored distance before the notch is
                // rebuilt.
                var distance = DistanceUnitsUtilities.GetValueBasedOnDistanceUnits(value, SelectedDistanceUnits);

                Notch = Notch.WithPosition(Notch.Position.WithDistance(distance));

                // Runs after the new value is applied, so an out-of-range entry is pulled back
                // onto the element and the notification below shows the corrected value.
                ValidateDistance();

                RaisePropertyChanged(() => Distance);
            } 
        }

        /// <summary>
        /// This is the tool tip that appears on the elements of the Notch Tool control panel when the user hovers the mouse
        /// over them. The tool tip is slightly diferent when the length units are any linear measurement as opposed to percentages.
        /// </summary>
        public string DistanceUnitsToolTip
        {
            get 
            {
                // If we are dealing with percentages, then use the appropriate tool tip
                if(SelectedDistanceUnits != DistanceUnits.Native)
                    return Core.Properties.Resources.Percent;

                // Otherwise, if it's any other kind of measurement unit, usr the generic, base-length-unit-based tool tip (mm, cm, in, ft etc)
                return ((IPresentationUnitSettings)SettingsSource).LengthUnitsToolTip;
            }
        }

        #region SelectionAssistant Event Handlers

        /// <summary>
        /// Detects hover only, on usable entity types, with notch points as the only interactive
        /// points; hovering one shows the removal cursor.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                
                FilterFunction = IsEntityTypeUsable,

                DetectInteractivePoints = true,
                DetectInteractivePointTypes = new[] { typeof(NotchPoint) },

                InteractivePointCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName)
            };
        }

        /// <summary>
        /// Draws a point marker at the hovered notch point through a translation matrix, or passes
        /// null when the closest point is not a notch point.
        /// </summary>
        private void SelectionAssistant_ClosestInteractivePointChanged(object sender, EventArgs e)
        {
            var closestPoint = SelectionAssistant.ClosestInteractivePoint as NotchPoint;
            
            //Create Preview
            ShowPointPreview(closestPoint != null
                    ? new[] { Matrix3x2.Translation(closestPoint.Position.ToVector2()) }.ToList()
                    : null);
        }

        /// <summary>
        /// The new selection may be shorter than the old one, so the distance is validated before
        /// Distance and ElementLength are raised. The accept command is re-queried because
        /// CanAccept depends on SelectedEntity.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            ValidateDistance();
            RaisePropertyChanged(() => Distance);
            RaisePropertyChanged(() => ElementLength);
            AcceptCommand.RaiseCanExecuteChanged();
            RebuildVisualPreview();
        }

        #endregion

        #region Overrides of NotchCreationTool

        /// <summary>
        /// Without a selection an empty parameter is sent. Otherwise one bundle pairs the selected
        /// element with the current Notch, plus drawing resources and the label flag.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            var parameter = SelectedEntity == null
                ? new RebuildNotchPreviewParameter()
                : new RebuildNotchPreviewParameter(Canvas,
                    Brushes,
                    new[] { new NotchBundle(SelectedEntity, new[] { Notch }, null, null) },
                    EditingSource.ToolMap,
                    EditingSource.SettingsSource,
                    DefaultFontFamily,
                    DefaultFontSize,
                    DefaultFontPadding,
                    _isLabelsVisible);
            Canvas.RequestChanges(parameter);
        }

        #endregion

        #region Overrides of DrawItemBaseTool

        /// <summary>
        /// One-shot handler. Accept attaches it just before ReplaceEntity; once the replacement's
        /// changes complete, it detaches itself and returns focus to the tool.
        /// </summary>
        private void SingleNotchCreationTool_ChangesCompleted(object sender, Core.Editors.ChangesCompletedEventArgs e)
        {
            ChangesCompleted -= SingleNotchCreationTool_ChangesCompleted;
            Focus();
        }

        /// <summary>
        /// Adds the current notch by replacing the selected element with a copy that carries it,
        /// recorded with an Added report.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
                return;

            // If an equal notch is already on the element, nothing would change, so no replacement
            // or undo entry is made.
            if (SelectedEntity.DynamicEntities.Contains(Notch))
                return;

            var entity = GetEntityWithNotches(SelectedEntity, new[] { Notch });
            var report = new SingleNotchCreationToolReport(SelectedEntity, Notch, NotchCreationToolAction.Added);

            ChangesCompleted += SingleNotchCreationTool_ChangesCompleted;
            ReplaceEntity(SelectedEntity, entity, report, true);
        }

        protected override bool CanAccept()
        {
            return SelectedEntity != null && View != null;
        }

        #endregion

        #region Object Removal

        /// <summary>
        /// Two removal paths. During a marquee drag, every notch point inside the dragged rectangle
        /// is collected; otherwise the notch point hovered on the selected element is removed.
        /// </summary>
        private void RemoveNotches(ProfileData data)
        {
            if (CurrentState is MarqueeSelecting)
            {
                var marqueeSelecting = CurrentState as MarqueeSelecting;

                // The rectangle spans the drag's click point, converted to canvas coordinates, and
                // the currently tracked canvas point.
                var bounds = new RectangularBounds(Canvas.Viewer.GetCanvasPoint(marqueeSelecting.ClickPoint.ToVector2()).ToPoint2d(),
                    InputEventManager.TrackedCanvasPoint.ToPoint2d());

                // Notch points of interactive visuals that fall inside the rectangle, grouped by
                // the entity that owns them so each entity is handled once.
                var grouping = EntityVisuals.Interactive
                    .SelectMany(e => EntityVisuals[e].NotchPoints)
                    .Where(p => bounds.Contains(p.Position))
                    .GroupBy(p => p.ParentVisual.Entity)
                    .ToList();

                SelectionMarquee.Hide();

                // there was nothing to remove
                if (!RemoveNotches(marqueeSelecting, grouping))
                    Idle();

                return;
            }

            // Outside a marquee, clicks are ignored while busy or when nothing is selected.
            if (IsBusy || SelectedEntity == null)
                return;

            // Only a notch point under the cursor on the selected element counts; a click
            // elsewhere removes nothing.
            var selected = DetectNotchPointHover(SelectedEntity);
            if (selected == null)
                return;

            var entity = GetEntityWithoutNotches(SelectedEntity, new[] { selected.Notch });
            var report = new SingleNotchCreationToolReport(SelectedEntity, selected.Notch, NotchCreationToolAction.Removed);

            ReplaceEntity(SelectedEntity, entity, report, true);
        }

        /// <summary>
        /// Four left-button release profiles share the RemoveNotches name. One has no modifiers;
        /// three use the same Shift, Ctrl and Alt key set with modifier states One, Two and Three,
        /// so a release with modifiers held is matched too.
        /// </summary>
        public IEnumerable<Profile> RemoveNotchesProfiles
        {
            get
            {
                yield return new MouseProfile("RemoveNotches", MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile("RemoveNotches", MouseEvent.MouseUp, MouseButton.Left,
                    new[] {
                        Key.LeftShift, Key.RightShift, Key.LeftCtrl,
                        Key.RightCtrl, Key.LeftAlt, Key.RightAlt,
                    }, ModifierKeyState.One);
                yield return new ModifierMouseProfile("RemoveNotches", MouseEvent.MouseUp, MouseButton.Left,
                    new[] {
                        Key.LeftShift, Key.RightShift, Key.LeftCtrl,
                        Key.RightCtrl, Key.LeftAlt, Key.RightAlt
                    }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile("RemoveNotches", MouseEvent.MouseUp, MouseButton.Left,
                    new[] {
                        Key.LeftShift, Key.RightShift, Key.LeftCtrl,
                        Key.RightCtrl, Key.LeftAlt, Key.RightAlt
                    }, ModifierKeyState.Three);
            }
        }

        #endregion

        /// <summary>
        /// Help entries for the left mouse button, Tab and Esc.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Properties.Resources.SingleNotchCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
