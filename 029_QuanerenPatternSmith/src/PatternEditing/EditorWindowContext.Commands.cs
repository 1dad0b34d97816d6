namespace Quaneren.PatternSmith.PatternEditing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Quaneren.Common.UI.Progress;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Imaging;
    using Quaneren.Core.Tools;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Behaviors;
    using Quaneren.Presentation.Core.Controls;
    using Quaneren.Presentation.Core.Data;
    using Quaneren.Presentation.Core.DockingInterface;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Editors.States;
    using Quaneren.Presentation.Core.ExtensionMethods;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Core.Tools;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting;
    using Quaneren.Presentation.Pattern;
    using Quaneren.Presentation.Pattern.Actions;
    using Quaneren.Presentation.Pattern.Elements;
    using Quaneren.Presentation.Pattern.Features;
    using Quaneren.Presentation.Pattern.Tools;
    using Quaneren.Presentation.Pattern.Tools.Replacing;
    using Quaneren.Presentation.Pattern.Tools.Selectors;
    using Quaneren.Presentation.Plotting;
    using Quaneren.Presentation.Project;
    using Quaneren.Vision;
    using Composition;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using Preferences;
    using Preferences.Options.Editor;
    using Properties;
    using Unity;

    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource, IPlottingToolCollectionSource,
        IUniformPatternImageDataSource, IServiceProvider, IFocusableContentHost, IScrollIntoViewDataContext
    {
        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public RelayCommand CancelCommand
        {
            // The command is created on first access and cached, so bindings always get the same
            // instance.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }     

        /// <summary>
        /// Cancels any pattern editor changes.
        /// </summary>
        public void CancelChanges()
        {
            // This cancels the changes but keeps the window open. Cancel and the focus handler use
            // CancelChangesAndHideWindow instead.
            FinalizeEditRequested?.Invoke(this, new FinalizeEditRequestedEventArgs(FinalizeEditOption.CancelChanges));
        }

        /// <summary>
        /// Cancels the changes made by the pattern editor and hides the editor window once the pattern editor
        /// receives keyboard focus.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void CancelChangesAndHideWindowOnFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The handler removes itself before raising the event, so it runs once per Cancel
            // call. If it stayed subscribed, every later focus gain would cancel the changes and
            // hide the window again.
            PatternEditor.View.GotKeyboardFocus -= CancelChangesAndHideWindowOnFocus;
            FinalizeEditRequested?.Invoke(this, new FinalizeEditRequestedEventArgs(FinalizeEditOption.CancelChangesAndHideWindow));
        }

        /// <summary>
        /// Finalizes the editing session by cancelling any pattern editor changes.
        /// </summary>
        public void Cancel()
        {
            // Focus is moved first so any pattern editor instruction still in progress can finish
            // before the cancel goes out. Without this the cancel could run while an instruction
            // is half applied.
            if (!PatternEditor.View.IsKeyboardFocused)
            {
                // Move keyboard focus to the pattern editor and subscribe to the pattern editor gaining keyboard focus.
                // This will give any pattern editor instructions that are still in progress a chance to complete first.
                PatternEditor.View.GotKeyboardFocus += CancelChangesAndHideWindowOnFocus;
                // The handler is attached before Focus is called. If Focus raises GotKeyboardFocus
                // straight away, the handler is already listening and the cancel still happens.
                PatternEditor.View?.Focus();
            }
            else
            {
                // The editor already has keyboard focus, so no instruction is waiting on it and
                // the window can be finalized at once.
                FinalizeEditRequested?.Invoke(this, new FinalizeEditRequestedEventArgs(FinalizeEditOption.CancelChangesAndHideWindow));
            }
        }

        /// <summary>
        /// Occurs when the preferences have changed.
        /// </summary>
        public event EventHandler PreferencesChanged;

        /// <summary>
        /// This only runs while the editor is idle. Other editor states could still hold settings
        /// that the dialog would change underneath them.
        /// </summary>
        private void OpenPreferences()
        {
            if (!CanOpenPreferences())
                return;

            // When the dialog is dismissed, the persisted theme is applied again. This throws away
            // any theme preview the dialog made, and no change notifications are raised.
            if (!PreferencesDialog.ShowDialog(EditorWindow, typeof(General)))
            {
                UniformThemeManager.ApplyPersistedTheme();
                return;
            }

            // Listeners hear about the change before the grid and snapping values are refreshed
            // here, so they see the new settings but not yet the refreshed grid bindings.
            PreferencesChanged?.Invoke(this, EventArgs.Empty);

            RefreshGridProperties();
            RaisePropertyChanged(() => IsExponentialScaling);
            RaisePropertyChanged(() => IsNormalizedIntervalScaling);
            RaisePropertyChanged(() => GridCellSpacing);
            RaisePropertyChanged(() => GridCellSpacingVisibility);
            RaisePropertyChanged(() => GridDensity);
            RaisePropertyChanged(() => GridDensityVisibility);

            // The origin is shown unless the grid is visible and the setting to hide the
            // centermark with the grid is on. Both must hold to hide it.
            PatternEditor.IsShowingOrigin = !SettingsSource.PatternEditorSettings.IsShowingGrid || !SettingsSource.PatternEditorSettings.IsHidingCentermarkWithGrid;
            PatternEditor.IsSnappingToGrid = SettingsSource.PatternEditorSettings.IsSnappingToGrid;
            // The selection center point is updated after the snapping setting changes, because
            // its position can depend on that setting.
            PatternEditor.SelectionCenterPoint.Update();

            RaisePropertyChanged(() => IsSnappingToGrid);
        }

        /// <summary>
        /// None is the idle editor state. The command stays disabled while any other state is
        /// active.
        /// </summary>
        private bool CanOpenPreferences()
        {
            return PatternEditor.CurrentState is None;
        }

        public RelayCommand OpenPreferencesCommand
        {
            get { return _openPreferencesCommand ?? (_openPreferencesCommand = new RelayCommand(OpenPreferences, CanOpenPreferences)); }
        }

        /// <summary>
        /// Brushes are rebuilt first so the grid refresh and color pickers read the new theme's
        /// resources.
        /// </summary>
        public override void OnThemeChanged()
        {
            base.OnThemeChanged();

            PatternEditor.RebuildBrushes();
            PatternEditor.SelectionMarquee.UpdateBrushes();
            RefreshGridProperties();

            // Each picker is set back to the current preset's colors. Their shown colors would
            // otherwise stay tied to the old theme.
            GridLineColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.LineColor);
            GridOriginColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.OriginColor);
            GridLabelColorPicker.Properties.ChangeSelectedColor(_selectedGridColorPreset.LabelColor);
            GridLabelColorPicker.AlternateProperties.ChangeSelectedColor(_selectedGridColorPreset.AlternateLabelColor);
            RaisePropertyChanged(() => GridLabelBrush);

            RaisePropertyChanged(() => OpenCloseGeometryImageSource);
            RaisePropertyChanged(() => SmoothRoughGeometryImageSource);
            RaisePropertyChanged(() => GroupUngroupEntitiesImageSource);
            // Tool group images depend on the theme, so each group reloads its image.
            _editingToolGroups.ForEach(g => g.SetImage());
        }

        /// <summary>
        /// This uses the same guard as the command's CanExecute, so a direct call with no last tool
        /// does nothing.
        /// </summary>
        private void ActivateLastEditingTool()
        {
            if (!CanActivateLastEditingTool())
                return;
            
            // When the context menu is open, the editor is reset to None first so the menu's state
            // does not stay active alongside the tool.
            if (IsPatternEditorContextMenuOpen)
                PatternEditor.CurrentState = new None();
            
            EditingToolType = LastEditingToolType;
        }

        private bool CanActivateLastEditingTool()
        {
            // A null LastEditingToolType means no tool has been used yet. The command and its
            // visibility both test this.
            return LastEditingToolType != null;
        }
        
        public RelayCommand ActivateLastEditingToolCommand
        {
            get { return _activateLastEditingToolCommand ?? (_activateLastEditingToolCommand = new RelayCommand(ActivateLastEditingTool, CanActivateLastEditingTool)); }
        }

        /// <summary>
        /// Gets the visibility of the Activate Last Editing Tool command.  The command is only available when there is
        /// a last editing tool.
        /// </summary>
        public Visibility ActivateLastEditingToolVisibility
        {
            get { return LastEditingToolType != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Removes the selected entities.
        /// </summary>
        private void RemoveEntities()
        {
            // This check and the command's CanExecute use the same test, including virtual
            // selections. The removal itself passes only the Selected visuals.
            if (!CanRemoveEntities())
                return;

            // Remove the selected entities from the pattern.
            PatternEditor.RemoveSelectedEntities(new RemoveEntitiesReport(PatternEditor.EntityVisuals.Selected));
        }

        /// <summary>
        /// Gets a value indicating whether or not the entities can be removed.
        /// </summary>
        /// <returns></returns>
        private bool CanRemoveEntities()
        {
            return PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any();
        }

        /// <summary>
        /// Gets the remove entities command.
        /// </summary>
        public RelayCommand RemoveEntitiesCommand
        {
            get { return _removeEntitiesCommand ?? (_removeEntitiesCommand = new RelayCommand(RemoveEntities, CanRemoveEntities)); }
        }

        /// <summary>
        /// Gets the visibility of the remove entities command.  It is only visible when at least one
        /// entity is selected.
        /// </summary>
        public Visibility RemoveEntitiesVisibility
        {
            get { return PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// This returns null, not an empty sequence, when the panel is not the element explorer, so
        /// callers must guard for null.
        /// </summary>
        private IEnumerable<Entity> GetEntitiesWithErrors()
        {
            ElementExplorer elementExplorer;
            if ((elementExplorer = PanelContent as ElementExplorer) == null)
                return null;

            // Every explorer item is assumed to wrap an EntityVisualBuilder. Any other visual type
            // would throw here. The query is lazy and runs again on each enumeration.
            return elementExplorer.Collection.Cast<ElementExplorerBaseItem>().Where(i => i.HasErrors).Select(i => ((EntityVisualBuilder)i.Visual).Entity);
        }

        /// <summary>
        /// Removes all entities with open errors.
        /// </summary>
        private void RemoveAllEntitiesWithErrors()
        {
            // The query is materialized once so the same list is both removed and reported.
            List<Entity> entitiesWithErrors = GetEntitiesWithErrors()?.ToList();

            // This returns without an undo entry when the panel is not the explorer or no item has
            // errors.
            if (entitiesWithErrors == null || entitiesWithErrors.Count == 0)
                return;

            // Remove all of the entities with open errors.
            PatternEditor.RemoveEntities(entitiesWithErrors, new RemoveEntitiesReport(entitiesWithErrors));
        }

        /// <summary>
        /// Gets the remove all entities with errors command.
        /// </summary>
        public RelayCommand RemoveAllEntitiesWithErrorsCommand
        {
            get { return _removeAllEntitiesWithErrorsCommand ?? (_removeAllEntitiesWithErrorsCommand = new RelayCommand(RemoveAllEntitiesWithErrors)); }
        }

        /// <summary>
        /// Gets the visibility of the remove all entities with errors command.  It is only visible when the element explorer
        /// lists at least one entity with any type of error.
        /// </summary>
        public Visibility RemoveAllEntitiesWithErrorsVisibility
        {
            // This is checked each time the menu asks for it, so it follows the panel content and
            // error state of that moment.
            get { return GetEntitiesWithErrors()?.Any() == true ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets the command which finds overlapping entities.
        /// </summary>
        public RelayCommand FindOverlappingEntitiesCommand
        {
            get { return _findOverlappingEntitiesCommand ?? (_findOverlappingEntitiesCommand = new RelayCommand(FindOverlappingEntities, CanFindOverlappingEntities)); }
        }

        /// <summary>
        /// Finds overlapping entities within the current pattern to the current pattern's filter tolerance.
        /// </summary>
        private void FindOverlappingEntities()
        {
            // At least two entity visuals are needed for any overlap to exist. The command's
            // CanExecute uses the same test.
            if (!CanFindOverlappingEntities())
                return;

            // Create a progress window for the feature.
            ProgressWindow progress = ProgressDialog.Create(EditorWindow, Resources.FindingOverlappingEntities);
            // A fresh token source is made for each run. Cancelling in the dialog stops this run
            // only.
            progress.ProgressDialog.CancellationToken = new CancellationTokenSource();

            // Execute the feature asynchronously.
            CancellationToken cancelToken = progress.ProgressDialog.CancellationToken.Token;
            var findOverlappingEntities = PatternEditor.GetFeature<SelectOverlappingEntities>();
            findOverlappingEntities.SetCancelToken(cancelToken);
            // The feature gets the token, and the same token is passed to StartNew. If it is
            // cancelled before the task starts, the task never runs.
            Task<object> findOverlappingEntitiesTask = Task.Factory.StartNew<object>(() => findOverlappingEntities.Execute(), cancelToken);

            // Show the progress window only if the task takes more than 0.25 seconds.
            if (!findOverlappingEntitiesTask.Wait(250))
            {
                progress.ShowDialog(findOverlappingEntitiesTask);
            }

            // Finally, select the overlapping entities if they exist.
            if (!cancelToken.IsCancellationRequested && findOverlappingEntitiesTask.Result != null)
            {
                // Only an entity list is selected. Any other non-null result is ignored.
                if (findOverlappingEntitiesTask.Result is IReadOnlyList<Entity> overlappingEntities)
                {
                    findOverlappingEntities.SelectEntities(overlappingEntities);
                }
            }
        }

        /// <summary>
        /// Determines whether or not overlapping entities can be found.
        /// </summary>
        /// <returns></returns>
        private bool CanFindOverlappingEntities()
        {
            // With zero or one entity visual there is nothing to overlap.
            return PatternEditor.EntityVisuals.Count > 1;
        }

        /// <summary>
        /// Closes the active editing tool.
        /// </summary>
        private void CloseEditingTool()
        {
            if (!CanCloseEditingTool())
                return;

            // As with activating the last tool, an open context menu's state is cleared before
            // switching tools.
            if (IsPatternEditorContextMenuOpen)
                PatternEditor.CurrentState = new None();

            // Activate the selector tool.
            IsSelectorActive = true;
        }

        /// <summary>
        /// Gets whether or not the current editing tool can be closed.
        /// </summary>
        /// <returns></returns>
        private bool CanCloseEditingTool()
        {
            // The selector is the resting tool, so there is nothing to close while it is active.
            return EditingToolType != typeof(SelectorTool);
        }

        /// <summary>
        /// Gets the close editing tool command.
        /// </summary>
        public RelayCommand CloseEditingToolCommand
        {
            get { return _closeEditingToolCommand ?? (_closeEditingToolCommand = new RelayCommand(CloseEditingTool, CanCloseEditingTool)); }
        }

        /// <summary>
        /// Gets the visibility of the close editing tool command.  It's only visible when there is an active editing tool.
        /// </summary>
        public Visibility CloseEditingToolVisibility
        {
            get { return EditingToolType != typeof(SelectorTool) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Handles the Toggle Fullscreen command.
        /// </summary>
        private void ToggleFullscreen()
        {
        }

        /// <summary>
        /// Gets the command which toggles full screen mode.
        /// </summary>
        public RelayCommand ToggleFullscreenCommand
        {
            get { return _toggleFullscreenCommand ?? (_toggleFullscreenCommand = new RelayCommand(ToggleFullscreen)); }
        }

        private static void ResetLayout()
        {
            // The docking manager is resolved by the pattern editing name on each call, so the
            // layout for this editor is reset, not another registered layout.
            var dockingManager = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.PatternEditingName);
            dockingManager.ResetLayout();
        }

        public RelayCommand ResetLayoutCommand
        {
            get { return _resetLayoutCommand ?? (_resetLayoutCommand = new RelayCommand(ResetLayout)); }
        }

        private void OpenExternalApplicationTool(ExternalApplicationTool tool)
        {
            switch (tool)
            {
                case ExternalApplicationTool.Calculator:
                    // This starts the system calculator by name. Process.Start throws if that name
                    // cannot be resolved.
                    Process.Start("calc");
                    break;
                default:
                    // Each ExternalApplicationTool value needs its own case. A new value without
                    // one throws here.
                    throw new ArgumentOutOfRangeException(nameof(tool), tool, null);
            }
        }

        public RelayCommand<ExternalApplicationTool> OpenExternalApplicationToolCommand
        {
            get { return _openExternalApplicationToolCommand ?? (_openExternalApplicationToolCommand = new RelayCommand<ExternalApplicationTool>(OpenExternalApplicationTool)); }
        }

        private void Undo()
        {
            if (!CanUndo()) return;
            PatternEditor.UndoRedoManager.Undo();
        }

        private bool CanUndo()
        {
            // Undo is blocked while a text box has focus, so the text box handles the keystroke
            // itself and the pattern history is left unchanged.
            return PatternEditor.UndoRedoManager.CanUndo() && !(Keyboard.FocusedElement is TextBoxBase);
        }

        public RelayCommand UndoCommand
        {
            get { return _undoCommand ?? (_undoCommand = new RelayCommand(Undo, CanUndo)); }
        }

        private void Redo()
        {
            if (!CanRedo()) return;
            PatternEditor.UndoRedoManager.Redo();
        }

        private bool CanRedo()
        {
            // This applies the same text box rule as undo, for redo.
            return PatternEditor.UndoRedoManager.CanRedo() && !(Keyboard.FocusedElement is TextBoxBase);
        }

        public RelayCommand RedoCommand
        {
            get { return _redoCommand ?? (_redoCommand = new RelayCommand(Redo, CanRedo)); }
        }

        private void FocusView()
        {
            PatternEditor.View?.Focus();
        }

        public RelayCommand FocusViewCommand
        {
            get { return _focusViewCommand ?? (_focusViewCommand = new RelayCommand(FocusView)); }
        }

        /// <summary>
        /// Attempts to focus the content of the panel.
        /// </summary>
        /// <param name="panelContentType">The type of content in the panel.</param>
        public void TryFocusContent(object panelContentType = null)
        {
            // Equals is called on the argument, so a PanelContentType passed in boxed form
            // compares by value.
            if (panelContentType != null && panelContentType.Equals(PanelContentType.Search))
            {
                SearchElements.Focus();
            }
            else
            {
                var focusable = PatternEditor.PanelContent as IContentFocusable;
                // Panels that do not implement IContentFocusable are ignored without error.
                focusable?.Focus(PatternEditor.SelectionAssistant.ClosestInteractivePoint);
            }
        }

        #region Context menus

        /// <summary>
        /// Gets the create group visibility.
        /// </summary>
        public Visibility CreateContextMenuVisibility
        {
            // The create group shows only when nothing interactive is selected. This is the
            // reverse of most of the other groups.
            get { return PatternEditor.EntityVisuals.SelectedInteractive.Any() ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the edit group visibility.
        /// </summary>
        public Visibility EditContextMenuVisibility
        {
            get { return PatternEditor.EntityVisuals.Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets the actions group visibility.
        /// </summary>
        public Visibility ActionsContextMenuVisibility
        {
            get { return PatternEditor.EntityVisuals.Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets the replace group visibility.
        /// </summary>
        public Visibility ReplaceContextMenuVisibility
        {
            get
            {
                // This checks the whole pattern, not the selection, so the group shows even with
                // nothing selected.
                return EditablePattern != null && EditablePattern.Entities.Any(e => e is ContinuousEntity)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the construction group visibility.
        /// </summary>
        public Visibility ConstructionContextMenuVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// Gets the create notches or anchors group visibility.
        /// </summary>
        public Visibility CreateNotchesOrAnchorsContextMenuVisibility
        {
            get
            {
                return EditablePattern != null
                       && EditablePattern.Entities.Any(e => e as ContinuousEntity !=
                           null)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the origin group visibility.
        /// </summary>
        public Visibility OriginContextMenuVisibility
        {
            get { return PatternEditor.EntityVisuals.SelectedInteractive.Any() ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Gets the combine group visibility.
        /// </summary>
        public Visibility CombineContextMenuVisibility
        {
            // Combining needs at least two selected entities of a supported type. Unsupported
            // selections do not count toward the two.
            get { return PatternEditor.EntityVisuals.SelectedInteractive.Count(CombineEntitiesTool.IsSupportedEntityType) >= 2 ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Determines whether or not the reverse command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility ReverseContextMenuVisibility
        {
            get { return PatternEditor.EntityVisuals.SelectedInteractive.Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Determines whether or not the flip command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility FlipContextMenuVisibility
        {
            get { return PatternEditor.EntityVisuals.SelectedInteractive.Any() ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Determines whether or not the circle to point command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility CircleToPointContextMenuVisibility
        {
            get
            {
                return PatternEditor.EntityVisuals.SelectedInteractive.Any(
                    e => e is PointEntity || e is CircleEntity) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the spline replace command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility SplineReplaceContextMenuVisibility
        {
            get
            {
                // A converter at the minimum tolerance decides if any non-spline continuous entity
                // could be converted. A new converter is made on each read.
                var converter = new EntityToSplineConverter(ConvertToSplineToolSettings.MinimumTolerance);
                return EditablePattern != null && EditablePattern.Entities.ContinuousEntities.Any(
                           e =>
                               !(e is SplineEntity) && converter.CanConvert(e)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the arc fit replace command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility ArcFitReplaceContextMenuVisibility
        {
            get
            {
                return EditablePattern != null && EditablePattern.Entities.ContinuousEntities.Any(ArcFitTool.IsEntityTypeSupportedCore)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the arc fillet command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility ArcFilletReplaceContextMenuVisibility
        {
            get
            {
                // The arc fillet shows with two or more supported selections. The bezier fillet
                // below needs exactly two.
                return PatternEditor.EntityVisuals.SelectedInteractive.Count(ArcFilletTool.IsEntityTypeSupportedCore) >= 2
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the arc offset command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility ArcOffsetReplaceContextMenuVisibility
        {
            get
            {
                return EditablePattern != null && EditablePattern.Entities.ContinuousEntities.Any(ArcOffsetTool.IsEntityTypeSupportedCore)
                           ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the Bezier replace command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility BezierReplaceContextMenuVisibility
        {
            get
            {
                var converter = new EntityToBezierConverter();
                return EditablePattern != null && EditablePattern.Entities.ContinuousEntities.Any(
                           e =>
                               !(e is BezierEntity) && !(e is BezierGroupEntity) && converter.CanConvert(e)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the bezier fit replace command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility BezierFitReplaceContextMenuVisibility
        {
            get
            {
                return EditablePattern != null && EditablePattern.Entities.ContinuousEntities.Any(BezierFitTool.IsEntityTypeSupportedCore)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Determines whether or not the bezier fillet command should be visible.
        /// </summary>
        /// <returns></returns>
        public Visibility BezierFilletReplaceContextMenuVisibility
        {
            get
            {
                // Exactly two supported entities must be selected. A third selection hides the
                // entry.
                return EditablePattern != null && PatternEditor.EntityVisuals.SelectedInteractive.Count(BezierFilletTool.IsEntityTypeSupportedCore) == 2
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Each of these reads runs the visibility getters again, including pattern-wide scans.
        /// </summary>
        public bool HasAtLeastOneArcReplacementVisible
        {
            get { return ArcFitReplaceContextMenuVisibility == Visibility.Visible || ArcFilletReplaceContextMenuVisibility == Visibility.Visible || ArcOffsetReplaceContextMenuVisibility == Visibility.Visible; }
        }

        public bool HasAtLeastOneBezierReplacementVisible
        {
            get { return BezierReplaceContextMenuVisibility == Visibility.Visible || BezierFitReplaceContextMenuVisibility == Visibility.Visible || BezierFilletReplaceContextMenuVisibility == Visibility.Visible; }
        }

        public Visibility ArcBezierReplaceSeparatorVisibility
        {
            // The separator shows only when both arc and bezier entries are present, so it never
            // sits at an edge of the menu.
            get { return HasAtLeastOneArcReplacementVisible && HasAtLeastOneBezierReplacementVisible ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        public void RaiseAllProperties()
        {
            // This raises property changed with no name, which tells WPF bindings that all
            // properties may have changed.
            RaisePropertyChanged();
        }

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // This always returns null, so no service is ever resolved through this provider.
            return null;
        }

        #endregion

        #region Validation

        /// <summary>
        /// These keys are compared by reference, so each one is unique and can only be matched
        /// through these fields.
        /// </summary>
        public static readonly object SeamPresetsValidationKey = new object();
        public static readonly object SeamPresetNameGroup = new object();
        public static readonly object SeamPresetWidthGroup = new object();

        #endregion
    }
}
