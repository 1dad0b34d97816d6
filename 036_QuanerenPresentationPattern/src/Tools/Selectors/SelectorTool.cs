/*
 * A general selection tool: any number of entities can be selected, and the tool wires up editing
 * actions for dragging, snapping, rotating, moving, importing and clipboard-style edits of them.
 * The constructor subscribes to snap-limit and preference events, installs the actions, registers
 * the click profiles that refresh the side panel, and then starts selection detection. Cleanup
 * detaches those two subscriptions and disables snapping. Clicks and completed editor changes both
 * lead to RefreshPanelContent, but clicks skip the refresh when the panel would not change. The
 * detection range comes from SelectorToolSettings, both when the assistant is configured and
 * whenever preferences change.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Selectors
{
    public sealed class SelectorTool : EditingTool
    {
        /// <summary>
        /// Selection is unbounded (int.MaxValue) and covers every selection kind except snap
        /// points.
        /// </summary>
        public SelectorTool(IEditor editor)
            : base(editor, helpUrl: null, flags: EditingToolFlags.AllowEntitySelection, maximumSelectedCount: int.MaxValue, selectionFlags: SelectionVisibilityFlags.AllExceptSnapPoints)
        {
            // This handler is removed in Cleanup. Any subscription added to this constructor needs
            // a matching removal there, or the event source keeps referencing this tool.
            SnapController.LimitsChanged += SnapController_LimitsChanged;

            // Geometry-point dragging comes in free and along-axis forms, each with and without
            // scaling, together with the start, end, cancel and commit steps around them.
            InstallAction(new BeginDraggingGeometryPointsAlongAxis(editor));
            InstallAction(new BeginDraggingGeometryPointsAlongAxisWithScaling(editor));
            InstallAction(new EndDraggingGeometryPointsAlongAxis(editor));
            InstallAction(new EndDraggingGeometryPointsAlongAxisWithScaling(editor));
            InstallAction(new DragGeometryPoints(editor));
            InstallAction(new DragGeometryPointsWithScaling(editor));
            InstallAction(new DragGeometryPointsAlongAxis(editor));
            InstallAction(new DragGeometryPointsAlongAxisWithScaling(editor));
            InstallAction(new CancelDraggingGeometryPoints(editor));
            InstallAction(new CancelDraggingGeometryPointsWithScaling(editor));
            InstallAction(new CancelDraggingGeometryPointsAlongAxis(editor));
            InstallAction(new CancelDraggingGeometryPointsAlongAxisWithScaling(editor));
            InstallAction(new CommitDraggedGeometryPoints(editor));
            InstallAction(new CommitDraggedGeometryPointsWithScaling(editor));
            InstallAction(new CommitDraggedGeometryPointsAlongAxis(editor));
            InstallAction(new CommitDraggedGeometryPointsAlongAxisWithScaling(editor));

            // Snapping actions cover geometry points, a single point snapped to an angle, and
            // whole entities; the snap delta can be raised or lowered, and CommitSnapped finishes
            // the snap.
            InstallAction(new BeginSnappingGeometryPoints(editor));
            InstallAction(new BeginSnappingGeometryPointsWithScaling(editor));
            InstallAction(new BeginSnappingGeometryPointToAngle(editor));
            InstallAction(new EndSnappingGeometryPoints(editor));
            InstallAction(new EndSnappingGeometryPointsWithScaling(editor));
            InstallAction(new EndSnappingGeometryPointToAngle(editor));
            InstallAction(new SnapGeometryPoints(editor));
            InstallAction(new SnapGeometryPointsWithScaling(editor));
            InstallAction(new SnapGeometryPointToAngle(editor));
            InstallAction(new SnapEntities(editor));
            InstallAction(new CancelSnappingGeometryPoints(editor));
            InstallAction(new CancelSnappingGeometryPointsWithScaling(editor));
            InstallAction(new CancelSnappingGeometryPointToAngle(editor));
            InstallAction(new CancelSnappingEntities(editor));
            InstallAction(new IncreaseSnapDelta(editor));
            InstallAction(new DecreaseSnapDelta(editor));
            InstallAction(new CommitSnapped(editor));

            InstallAction(new DragNotchPoint(editor));
            InstallAction(new CancelDraggingNotchPoint(editor));
            InstallAction(new CommitDraggedNotchPoint(editor));

            InstallAction(new BeginDraggingCenterPoint(editor));
            InstallAction(new BeginSnappingCenterPoint(editor));
            InstallAction(new EndSnappingCenterPoint(editor));

            InstallAction(new BeginDraggingEntitiesAlongAxis(editor));
            InstallAction(new EndDraggingEntitiesAlongAxis(editor));
            InstallAction(new DragEntities(editor));
            InstallAction(new DragEntitiesAlongAxis(editor));
            InstallAction(new CancelDraggingEntities(editor));
            InstallAction(new CancelDraggingEntitiesAlongAxis(editor));
            InstallAction(new CommitDraggedEntities(editor));
            InstallAction(new CommitDraggedEntitiesAlongAxis(editor));

            InstallAction(new MoveEntitiesLeft(editor));
            InstallAction(new MoveEntitiesRight(editor));
            InstallAction(new MoveEntitiesUp(editor));
            InstallAction(new MoveEntitiesDown(editor));

            // Rotation can be about the center or the centroid, interactively or in fixed 45 and
            // 90 degree steps in either direction.
            InstallAction(new BeginRotatingEntitiesAboutCenter(editor));
            InstallAction(new EndRotatingEntitiesAboutCenter(editor));
            InstallAction(new BeginRotatingEntitiesAboutCentroid(editor));
            InstallAction(new EndRotatingEntitiesAboutCentroid(editor));
            InstallAction(new RotateEntitiesAboutCenter(editor));
            InstallAction(new RotateEntitiesAboutCentroid(editor));
            InstallAction(new CancelRotatingEntities(editor));
            InstallAction(new CommitRotatedEntitiesAboutCenter(editor));
            InstallAction(new CommitRotatedEntitiesAboutCentroid(editor));

            InstallAction(new RotateEntities45CwAboutCenter(editor));
            InstallAction(new RotateEntities45CwAboutCentroid(editor));
            InstallAction(new RotateEntities45CcwAboutCenter(editor));
            InstallAction(new RotateEntities45CcwAboutCentroid(editor));
            InstallAction(new RotateEntities90CwAboutCenter(editor));
            InstallAction(new RotateEntities90CwAboutCentroid(editor));
            InstallAction(new RotateEntities90CcwAboutCenter(editor));
            InstallAction(new RotateEntities90CcwAboutCentroid(editor));

            InstallAction(new DragEntitiesImporting(editor));
            InstallAction(new CancelImportingEntities(editor));
            InstallAction(new CommitDraggedEntitiesImporting(editor));
            InstallAction(new EnablePanningEntitiesImporting(editor));
            InstallAction(new DisablePanningEntitiesImporting(editor));
            InstallAction(new PanEntitiesImporting(editor));

            // The default selection actions come from the selection assistant rather than being
            // listed here; the commands after it act on the selection.
            SelectionAssistant.InstallDefaultSelectionActions(this);
            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new ReverseEntities(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new CombineEntities(editor));
            InstallAction(new ConvertEntitiesToPolylines(editor));
            InstallAction(new ConvertEntitiesToSplines(editor));
            InstallAction(new AddSeamToEntities(editor));
            InstallAction(new ConvertSeamToEntities(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));
            InstallAction(new OptimizeEntities(editor));
            InstallAction(new OpenGeometry(editor));
            InstallAction(new CloseGeometry(editor));
            InstallAction(new GroupEntities(editor));
            InstallAction(new UngroupEntities(editor));
            InstallAction(new SetEntityAsPrimaryAlignment(editor));
            InstallAction(new SetEntityAsSecondaryAlignment(editor));
            InstallAction(new ClearEntityAlignment(editor));
            InstallAction(new FinalizeOperation(editor));
            InstallAction(new SelectInteractivePoint(editor));
            InstallAction(new ShowElementContent(editor));

            // Binds every profile from ShowPanelContentOnClickedProfiles to
            // ShowPanelContentOnClicked.
            ProfileManager.AddProfiles(ShowPanelContentOnClickedProfiles, ShowPanelContentOnClicked);
    
            // Detection is started only after every action and profile has been installed.
            SelectionAssistant.Detect();

            EditingSource.PreferencesChanged += EditingSource_PreferencesChanged;
        }

        /// <summary>
        /// Reverses the constructor's own setup: snapping is turned off and both handlers are
        /// detached before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            SnapController.Disable(true);
            SnapController.LimitsChanged -= SnapController_LimitsChanged;

            EditingSource.PreferencesChanged -= EditingSource_PreferencesChanged;

            base.Cleanup();
        }

        public override string Name => CoreResources.SelectorTool;

        public override string Description => CoreResources.SelectorToolDescription;

        public override string ImageName => "Selector";

        #region Event Handling

        /// <summary>
        /// Re-reads the tool settings on each preference change and assigns the detection range
        /// only when it differs. For example, an assistant at 20.0 with a setting of 20.0 is left
        /// untouched, while a setting of 25.0 is assigned.
        /// </summary>
        private void EditingSource_PreferencesChanged(object sender, EventArgs e)
        {
            var settings = GetSettings<SelectorToolSettings>(true);

            if (Math.Abs(SelectionAssistant.EntityDetectionRange - settings.EntityDetectionRange) > 0.0)
                SelectionAssistant.EntityDetectionRange = settings.EntityDetectionRange;
        }

        /// <summary>
        /// After the base handling, any active snap mode is re-enabled through the canvas dispatch
        /// queue rather than at once. The mode is copied to a local first, so the queued call uses
        /// the mode seen now even if SnapController.Mode changes before the dispatch runs. A null
        /// mode queues nothing.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            var lastMode = SnapController.Mode;
            if (lastMode != null)
                Canvas.QueueDispatch(() => SnapController.Enable(lastMode));
        }

        /// <summary>
        /// Every completed editor change refreshes the panel; the base handler is not called.
        /// </summary>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        { 
            RefreshPanelContent();
        }

        #endregion

        #region Panel Content

        /// <summary>
        /// Refreshes the side panel after a click, unless the tool is busy or the refresh would
        /// show the same thing.
        /// </summary>
        private void ShowPanelContentOnClicked(ProfileData data)
        {
            if (IsBusy)
                return;

            // ElementExplorer has two states: content & no content. If we're showing the no content state, do nothing;
            // the content state gets updated when RefreshPanelContent is invoked, so don't do that, either.
            if (PanelContent is ElementExplorer && !EntityVisuals.SelectedInteractive.Any())
                return;

            // If we're already showing the correct ElementProperties, no need to refresh...
            if (EntityVisuals.SelectedInteractive.Count() == 1)
            {
                // This compares identity, not equality: the panel is kept only when it already
                // shows this very entity object.
                if (PanelContent is ElementProperties elementProperties && ReferenceEquals(elementProperties.Entity, EntityVisuals.SelectedInteractive.First()))
                    return;
            }
            
            // Reached in three cases: with no selection while the panel is not an ElementExplorer,
            // with several selected items, or with one item that the panel does not already show.
            RefreshPanelContent();
        }

        /// <summary>
        /// New profiles are created on each enumeration; all four name ShowPanelContentOnClicked
        /// and react to the left button.
        /// </summary>
        public IEnumerable<Profile> ShowPanelContentOnClickedProfiles
        {
            get
            {
                // A plain left-button release.
                yield return new MouseProfile(
                    nameof(ShowPanelContentOnClicked),
                    MouseEvent.MouseUp,
                    MouseButton.Left);

                // A left-button press with the listed button states and a count argument of 2.
                yield return new MouseProfile(
                    nameof(ShowPanelContentOnClicked),
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed, MouseButtonState.Released, MouseButtonState.Released, MouseButton.Left, 2);

                // A left-button release with a Shift key under ModifierKeyState.One; the next
                // profile does the same for Ctrl.
                yield return new ModifierMouseProfile(
                    nameof(ShowPanelContentOnClicked),
                    MouseEvent.MouseUp,
                    MouseButton.Left, new Key[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);

                yield return new ModifierMouseProfile(
                    nameof(ShowPanelContentOnClicked),
                    MouseEvent.MouseUp,
                    MouseButton.Left, new Key[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        #endregion

        #region Selection Assistant Methods

        /// <summary>
        /// Detection only, with the range taken from the current settings;
        /// EditingSource_PreferencesChanged then keeps the assistant's range in step with later
        /// setting changes.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration()
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange
            };
        }

        #endregion

        #region Accept & Cancel

        /// <summary>
        /// Cancels nothing itself: it only marks a keyboard event as handled while the tool is
        /// busy. Mouse events, a null argument or an idle tool leave the event untouched.
        /// </summary>
        public override void Cancel(ProfileData data = null)
        {
            if (data?.EventArgs is KeyEventArgs args && IsBusy)
                args.Handled = true;
        }

        /// <summary>
        /// There is no accept step: CanAccept returns false, and edits are carried out by the
        /// installed actions.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
        }

        protected override bool CanAccept()
        {
            return false;
        }

        #endregion

        #region Help Text

        /// <summary>
        /// Each help entry pairs a key label with a resource text and, where given, the modifier
        /// flags it relates to.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("RMB", Resources.SelectorHelpTextForRMB);
            yield return new HelpTextItem("Shift", Resources.SelectorHelpTextForShift, ModifierFlags.Shift);
            yield return new HelpTextItem("Ctrl", Resources.SelectorHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Ctrl + Alt", Resources.SelectorHelpTextForCtrlShift, ModifierFlags.Ctrl | ModifierFlags.Alt);
            yield return new HelpTextItem("Alt", Resources.SelectorHelpTextForAlt, ModifierFlags.Alt);
            yield return new HelpTextItem("Alt + Shift", Resources.SelectorHelpTextForAltShift, ModifierFlags.Shift | ModifierFlags.Alt);
            yield return new HelpTextItem("Alt + Ctrl", Resources.SelectorHelpTextForAltCtrl, ModifierFlags.Ctrl | ModifierFlags.Alt);
            yield return new HelpTextItem("Wheel Up", Resources.SelectorHelpTextForMouseWheelUp);
            yield return new HelpTextItem("Wheel Down", Resources.SelectorHelpTextForMouseWheelDown);
            yield return new HelpTextItem("Esc", Resources.SelectorHelpTextForEsc);
        }

        #endregion

        /// <summary>
        /// Shows the snap-limit warning while snap points are limited and collapses it otherwise.
        /// </summary>
        private void SnapController_LimitsChanged(object sender, SnapControllerLimitsChangedEventArgs e)
        {
            EditingSource.SnapLimitWarningVisibility = e.IsSnapPointsLimited ? 
                Visibility.Visible : 
                Visibility.Collapsed;
        }
    }
}
