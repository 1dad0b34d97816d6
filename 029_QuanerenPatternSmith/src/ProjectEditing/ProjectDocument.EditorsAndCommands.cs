/*
 * Wires the document's editors to the rest of the window and turns their events into property and
 * command refreshes. Editor events update the editing mode and active view, push permission copies
 * into the editors, and track selection. The plot job, selection, nest and pattern commands read
 * this state in their CanExecute checks, which is why handlers call
 * CommandManager.InvalidateRequerySuggested after changes. AllLoadingFinished is raised once both
 * editors have reported their first completed load. Cleanup unhooks every outside event before it
 * cleans up the editors.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plotting;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutoSave;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Nesting.Flaws;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Features;
using Quaneren.Vision.Transforms;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// The document's editors and their state: the editing mode and active view, the permissions
    /// copied from the settings, the plot job, the editor event handlers and the view, selection,
    /// nest and plotting commands.
    /// </summary>
    public sealed partial class ProjectDocument
    {
        #region Editors

        /// <summary>
        /// Cleanup unsubscribes from ProjectDefinition.Project, so this must still be set when
        /// Cleanup runs.
        /// </summary>
        public ProjectDefinition ProjectDefinition { get; set; }

        public ProjectEditor ProjectEditor { get; }

        public NestEditor NestEditor { get; }

        public PrintShotEditingHost PrintedGraphicsEditingHost { get; }

        public EditorWindowManager EditorWindowManager { get; }

        public ProjectMaterialManager MaterialManager { get; }

        /// <summary>
        /// Disposed in Cleanup, which stops its ticks and its settings subscription for this
        /// document.
        /// </summary>
        public AutoSaveTimer AutoSaveTimer { get; }

        public PatternExplorer PatternExplorer { get; }

        public CopyExplorer CopyExplorer { get; }

        public ImageTransformProvider TransformProvider { get; }

        public PlotterManager PlotterManager => _plotterManager;

        public Manager UndoRedoManager => _undoRedoManager;

        /// <summary>
        /// The document exposes the application-wide settings instance, so any change made through
        /// it reaches every open document.
        /// </summary>
        public IPresentationSettingsSource SettingsSource => AppSettings.Default;

        /// <summary>
        /// The editor data the last autosave of this project left behind, handed to the pattern
        /// editor when the project is recovered.
        /// </summary>
        public AutoSaveProjectData AutoSaveProjectData { get; set; }

        /// <summary>
        /// The first entry of the undo history. It carries the ProjectOpened text together with the
        /// short file name, the "Open" key and the full path.
        /// </summary>
        private OperationReport GetPrimeUndoReport()
        {
            return new PrimeReport(Resources.ProjectOpened, FileNameOnly, "Open", FileName);
        }

        #endregion

        #region Editing mode and active view

        public event EventHandler<ProjectEditingModeChangedEventArgs> EditingModeChanged;

        public EditingMode EditingMode
        {
            get => _editingMode;
            // Set returns false for an unchanged value, so a repeated assignment raises nothing
            // and leaves ActiveView alone.
            set
            {
                var previousMode = _editingMode;
                if (!Set(() => EditingMode, ref _editingMode, value))
                    return;

                // Entering PrintedGraphics makes the print shot editor active, and leaving it
                // returns to the project editor. Moving between any other two modes leaves
                // ActiveView as it is.
                if (value == EditingMode.PrintedGraphics)
                    ActiveView = PrintedGraphicsEditingHost.Editor;
                else if (previousMode == EditingMode.PrintedGraphics)
                    ActiveView = ProjectEditor;

                RaisePropertyChanged(() => IsProjectEditingMode);
                RaisePropertyChanged(() => IsPrintedGraphicsMode);
                // Many CanExecute checks below test EditingMode, so WPF is asked to query every
                // command again.
                CommandManager.InvalidateRequerySuggested();
                EditingModeChanged?.Invoke(this, new ProjectEditingModeChangedEventArgs(previousMode, value));
            }
        }

        /// <summary>
        /// True for any mode except PrintedGraphics, which is a wider test than the EditingMode ==
        /// ProjectEditing checks the commands use.
        /// </summary>
        public bool IsProjectEditingMode => EditingMode != EditingMode.PrintedGraphics;

        public bool IsPrintedGraphicsMode => EditingMode == EditingMode.PrintedGraphics;

        public event EventHandler ActiveViewChanged;

        /// <summary>
        /// The view the user last worked in: the project editor, the nest editor or the printed
        /// graphics editor. Commands given for the active view act on it.
        /// </summary>
        public IView ActiveView
        {
            get => _activeView;
            set
            {
                // The nest editor is told whether it is the focused view. Selection-dependent
                // properties are raised again because commands such as SelectAll act on whichever
                // view is active.
                if (!Set(() => ActiveView, ref _activeView, value))
                    return;

                NestEditor.SetFocusState(value == NestEditor);
                RaiseSelectionProperties();
                ActiveViewChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The project and nest editor handlers are attached only in their Loaded handlers, so
        /// focus tracking begins after each editor has loaded.
        /// </summary>
        private void ProjectEditor_GotFocus(object sender, RoutedEventArgs e) => ActiveView = ProjectEditor;

        private void NestEditor_GotFocus(object sender, RoutedEventArgs e) => ActiveView = NestEditor;

        private void PrintedGraphicsEditor_Focused(object sender, EventArgs e) => ActiveView = PrintedGraphicsEditingHost.Editor;

        #endregion

        #region Permissions

        /// <summary>
        /// Each of these reads the settings on every call, so only the editors' copies need pushing
        /// when permissions change.
        /// </summary>
        public bool CanEditPatterns => AppSettings.Default.PermissionSettings.AllowEditingPatterns;

        public bool CanAddPatterns => AppSettings.Default.PermissionSettings.AllowAddingPatterns;

        public bool CanRemovePatterns => AppSettings.Default.PermissionSettings.AllowRemovingPatterns;

        public bool CanChangePatternLocation => AppSettings.Default.PermissionSettings.AllowChangingPatternLocation;

        public bool CanNestPatterns => AppSettings.Default.PermissionSettings.AllowNestingPatterns;

        public bool CanChangeCopyProperties => AppSettings.Default.PermissionSettings.AllowChangingCopyProperties;

        public bool CanChangeNestProperties => AppSettings.Default.PermissionSettings.AllowChangingNestProperties;

        /// <summary>
        /// The permissions are copied into the editors as values, so a change is pushed to them
        /// here.
        /// </summary>
        private void PermissionSettings_SettingsChanged(object sender, EventArgs e)
        {
            ProjectEditor.CanEditPatterns = CanEditPatterns;
            ProjectEditor.CanAddPatterns = CanAddPatterns;
            ProjectEditor.CanRemovePatterns = CanRemovePatterns;
            ProjectEditor.CanChangePatternLocation = CanChangePatternLocation;
            NestEditor.CanNestPatterns = CanNestPatterns;
            NestEditor.CanChangeNestProperties = CanChangeNestProperties;
            NestEditor.CanChangeCopyProperties = CanChangeCopyProperties;

            RaisePropertyChanged(() => CanEditPatterns);
            RaisePropertyChanged(() => CanAddPatterns);
            RaisePropertyChanged(() => CanRemovePatterns);
            RaisePropertyChanged(() => CanChangePatternLocation);
            RaisePropertyChanged(() => CanNestPatterns);
            RaisePropertyChanged(() => CanChangeCopyProperties);
            RaisePropertyChanged(() => CanChangeNestProperties);
            // Visibilities and command states built on the permissions are refreshed together.
            RaiseSelectionProperties();
        }

        /// <summary>
        /// Nest-changing features need the nest permission, the project editing mode and an idle
        /// nest editor.
        /// </summary>
        public bool IsNormalNestChangingFeatureEnabled => CanNestPatterns && EditingMode == EditingMode.ProjectEditing && NestEditor.IsIdle;

        public bool IsNestEditorAvailable() => NestEditor.IsIdle;

        /// <summary>
        /// Cached by NestEditor_SelectedChanged rather than computed on each read.
        /// </summary>
        public bool SelectedCopiesCanRotate => _isCopyRotationValid;

        public bool CanModifyPatternText()
        {
            // This needs at least one pattern in the project, not a selection.
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing && Project.Patterns.Count > 0;
        }

        public Visibility ModifyTextAndBarcodesVisibility => this.GetVisibility(CanModifyPatternText());

        private bool CanModifyRegisterMarkers()
        {
            // The dialog opens for the first selected pattern only, so this requires
            // IsOnePatternSelected.
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing && IsOnePatternSelected;
        }

        public Visibility ModifyRegisterMarksVisibility => this.GetVisibility(CanModifyRegisterMarkers());

        #endregion

        #region Explorers and properties

        public event EventHandler PatternActivationRequested;

        public event EventHandler NestPropertiesActivationRequested;

        /// <summary>
        /// The pattern explorer shows while no pattern is really selected; the properties show the
        /// selected patterns.
        /// </summary>
        public Visibility PatternExplorerVisibility => this.GetVisibility(!ProjectEditor.Patterns.Selected.Any());

        public Visibility PatternPropertiesVisibility => this.GetVisibility(ProjectEditor.Patterns.Selected.Any());

        public Visibility CopyExplorerVisibility => this.GetVisibility(!NestEditor.CurrentCopies.Selected.Any());

        public Visibility CopyPropertiesVisibility => this.GetVisibility(NestEditor.CurrentCopies.Selected.Any());

        /// <summary>
        /// A virtual selection change only affects the properties-or-explorer toggle, its header
        /// and its visibility.
        /// </summary>
        private void PatternExplorer_VirtualSelectionChanged(object sender, EventArgs e)
        {
            ViewPatternPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerHeader);
            RaisePropertyChanged(() => ViewPatternPropertiesOrExplorerVisibility);
        }

        private void CopyExplorer_VirtualSelectionChanged(object sender, EventArgs e)
        {
            ViewCopyPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerHeader);
            RaisePropertyChanged(() => ViewCopyPropertiesOrExplorerVisibility);
        }

        /// <summary>
        /// Everything shown for the selection of either editor is read again.
        /// </summary>
        private void RaiseSelectionProperties()
        {
            RaisePropertyChanged();
            // Command states are not bindings, so they are queried again separately after the
            // property refresh.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Loading

        public event EventHandler AllLoadingFinished;

        /// <summary>
        /// The name of the automatic replacement configuration run on the patterns once the project
        /// has loaded (command line /optimize).
        /// </summary>
        public string OptimizationOnLoadConfigurationName { get; set; }

        private void CheckAllLoadingFinished()
        {
            // Each flag is set only once, by the first completion event of its own editor. In
            // either load order the event is raised when the second editor completes; for example,
            // nest first fails this test, then project completion passes it.
            if (_isProjectEditorInitialLoadCompleted && _isNestEditorInitialLoadCompleted)
                AllLoadingFinished?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Project editor events

        private void ProjectEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself, so this runs once. The first project editor to load
            // becomes the active view if nothing else has taken focus.
            ProjectEditor.Loaded -= ProjectEditor_Loaded;
            ProjectEditor.GotFocus += ProjectEditor_GotFocus;

            if (ActiveView == null)
                ActiveView = ProjectEditor;
        }

        private void ProjectEditor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            // CanExecute checks read the editors' idle state, so a state change requeries the
            // commands.
            RaisePropertyChanged(() => IsPatternPropertiesEnabled);
            RaisePropertyChanged(() => IsNormalNestChangingFeatureEnabled);
            CommandManager.InvalidateRequerySuggested();
        }

        private void ProjectEditor_SelectedChanged(object sender, EventArgs e)
        {
            RaiseSelectionProperties();
        }

        private void ProjectEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Only the first ChangesCompleted counts toward initial loading; later ones just
            // refresh the selection.
            if (!_isProjectEditorInitialLoadCompleted)
            {
                _isProjectEditorInitialLoadCompleted = true;
                CheckAllLoadingFinished();
            }

            RaiseSelectionProperties();
        }

        private void ProjectEditor_VirtuallySelectedCleared(object sender, EventArgs e)
        {
            // Keeps the explorer's selection in step when the editor clears its virtual selection.
            PatternExplorer.ClearSelectedPatterns();
        }

        #endregion

        #region Nest editor events

        private void NestEditor_Loaded(object sender, RoutedEventArgs e)
        {
            NestEditor.Loaded -= NestEditor_Loaded;
            NestEditor.GotFocus += NestEditor_GotFocus;
        }

        private void NestEditor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            RaisePropertyChanged(() => IsNormalNestChangingFeatureEnabled);
            CommandManager.InvalidateRequerySuggested();
        }

        private void NestEditor_SelectedChanged(object sender, EventArgs e)
        {
            // All is true for an empty selection, so with no copies selected
            // SelectedCopiesCanRotate reads true.
            _isCopyRotationValid = NestEditor.CurrentCopies.Selected.All(c => c.Source.Constraints.Rotation.CanRotate());
            RaiseSelectionProperties();
        }

        private void NestEditor_RotationChanged(object sender, EventArgs e)
        {
            // A rotated or moved copy changes values shown for the selection, so the document's
            // properties are raised again.
            RaisePropertyChanged();
        }

        private void NestEditor_LocationChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        private void NestEditor_CurrentNestChanged(object sender, EventArgs e)
        {
            // The nest name, number and selected nest all follow the nest editor's current nest.
            RaisePropertyChanged(() => CurrentNestName);
            RaisePropertyChanged(() => CurrentNestNumber);
            RaisePropertyChanged(() => SelectedNest);
            RaiseSelectionProperties();
        }

        private void NestEditor_NestsOnCurrentMaterialChanged(object sender, EventArgs e)
        {
            // Both the nest list and its items follow the nests on the current material, and the
            // nest commands are requeried.
            RaisePropertyChanged(() => Nests);
            RaisePropertyChanged(() => NestItems);
            CommandManager.InvalidateRequerySuggested();
        }

        private void NestEditor_VirtuallySelectedCleared(object sender, EventArgs e)
        {
            CopyExplorer.ClearSelectedCopies();
        }

        private void NestEditor_AllNestsCompleted(object sender, EventArgs e)
        {
            // Only the first AllNestsCompleted marks the nest editor as loaded; later ones are
            // ignored here.
            if (!_isNestEditorInitialLoadCompleted)
            {
                _isNestEditorInitialLoadCompleted = true;
                CheckAllLoadingFinished();
            }
        }

        #endregion

        #region Project and settings events

        private void PresentationProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged();
        }

        private void Project_PatternCutCountsChanged(object sender, IReadOnlyList<Guid> e)
        {
            RaisePropertyChanged(() => SelectedPatternsCutCount);
            // CanResetCutCount reads the cut counts, so its command is told to requery.
            ResetCutCountCommand.RaiseCanExecuteChanged();
        }

        private void PlottingOptions_DoNotConveyChanged(object sender, EventArgs e)
        {
            // The do-not-convey option and a plotter change both re-read IsConveyor into the nest
            // editor's bite line.
            NestEditor.ShowBiteLine = IsConveyor;
            RaisePropertyChanged(() => IsConveyor);
        }

        private void PlotterManager_PlotterChanged(object sender, EventArgs e)
        {
            NestEditor.ShowBiteLine = IsConveyor;
            RaisePropertyChanged(() => IsConveyor);
            RaisePropertyChanged(() => CurrentPlotterLength);
            CommandManager.InvalidateRequerySuggested();
        }

        private void AppSettings_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        private void AppSettings_AreaUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        private void AppSettings_AngleUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        private void AppSettings_MdiKindChanged(object sender, EventArgs e)
        {
            // The title follows the MDI kind setting.
            RaisePropertyChanged(() => Title);
        }

        private void UndoRedoManager_ExecutionSourcesChanged(object sender, EventArgs e)
        {
            // Undo and redo availability changes with the execution sources, so the commands are
            // requeried.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Job

        public event EventHandler<Job> JobChanging;

        public event EventHandler<Job> JobChanged;

        /// <summary>
        /// The plot job running on this document, null when none runs.
        /// </summary>
        public Job Job
        {
            get => _job;
            set
            {
                // Reference comparison. Assigning the current job again raises nothing.
                if (_job == value)
                    return;

                // Handlers get the incoming job while Job still returns the outgoing one.
                JobChanging?.Invoke(this, value);
                _job = value;
                // A job that starts shows its view in the nest editor's place.
                if (value != null)
                    ShowJobView = true;
                RaisePropertyChanged(() => Job);
                RaisePropertyChanged(() => HasJob);
                RaisePropertyChanged(() => IsShowingJobView);
                JobChanged?.Invoke(this, value);
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public bool HasJob => Job != null;

        /// <summary>
        /// How many times the next job runs (command line /plot:N).
        /// </summary>
        public int RunJobCount
        {
            get => _runJobCount;
            set => Set(() => RunJobCount, ref _runJobCount, value);
        }

        public bool ShowJobView
        {
            get => _showJobView;
            set
            {
                if (Set(() => ShowJobView, ref _showJobView, value))
                    RaisePropertyChanged(() => IsShowingJobView);
            }
        }

        /// <summary>
        /// The job's plotting view takes the nest editor's place while a job runs, unless the
        /// nest editor is asked for.
        /// </summary>
        public bool IsShowingJobView => HasJob && (ShowJobView || _debugJobView);

        public CanPlotStatus CanPlot()
        {
            // The plot job manager is resolved from the container on each call.
            return ApplicationContainer.Default.Resolve<PlotJobManager>().CanPlot(this);
        }

        public void PlotCurrentTable()
        {
            ApplicationContainer.Default.Resolve<PlotJobManager>().PlotCurrentTable(this);
        }

        private bool CanPlotCurrentTable()
        {
            // Plotting needs no running job, the project editing mode, an idle nest editor and at
            // least one copy on the current nest.
            return !HasJob && EditingMode == EditingMode.ProjectEditing && NestEditor.IsIdle && Project.CurrentNest.Copies.Count > 0;
        }

        public RelayCommand PlotCurrentTableCommand => _plotCurrentTableCommand ??= new RelayCommand(PlotCurrentTable, CanPlotCurrentTable);

        /// <summary>
        /// The hot key tells why plotting can't start instead of doing nothing.
        /// </summary>
        private void PlotFromHotKey()
        {
            // A failing table check stays silent. Only a CanPlot status other than Available is
            // reported to the user.
            if (!CanPlotCurrentTable())
                return;

            var status = CanPlot();
            if (status == CanPlotStatus.Available)
                PlotCurrentTable();
            else
                PlotJobManager.ShowCantPlotMessage(status);
        }

        /// <summary>
        /// No CanExecute is given, so the hot key stays live and the checks run inside
        /// PlotFromHotKey.
        /// </summary>
        public RelayCommand PlotFromHotKeyCommand => _plotFromHotKeyCommand ??= new RelayCommand(PlotFromHotKey);

        private void ToggleShowJobView()
        {
            ShowJobView = !ShowJobView;
        }

        public RelayCommand ToggleShowJobViewCommand => _toggleShowJobViewCommand ??= new RelayCommand(ToggleShowJobView, () => HasJob);

        private void ResetCutCount()
        {
            // Every pattern in scope maps by PersistentId to 0. For example, with nothing selected
            // and three patterns, all three counts are reset.
            var patterns = SelectedPatterns.Any() ? SelectedPatterns : Project.Patterns;
            Project.SetPatternCutCounts(patterns.ToDictionary(p => p.PersistentId, p => 0));
        }

        private bool CanResetCutCount()
        {
            // The test covers every pattern's count, so the command is enabled when any count is
            // nonzero, even if the selected patterns are all zero.
            return EditingMode == EditingMode.ProjectEditing && Project.PatternCutCounts.Values.Any(c => c != 0);
        }

        public RelayCommand ResetCutCountCommand => _resetCutCountCommand ??= new RelayCommand(ResetCutCount, CanResetCutCount);

        #endregion

        #region View commands

        private void ChangeNestingMode(NestingMode mode)
        {
            // The mode is stored as a flag, so any mode other than Nestle sets IsNestle to false.
            AppSettings.Default.IsNestle = mode == NestingMode.Nestle;
        }

        public RelayCommand<NestingMode> ChangeNestingModeCommand => _changeNestingModeCommand ??= new RelayCommand<NestingMode>(ChangeNestingMode);

        private void ChangeNestingViewMode(NestEditorViewMode mode)
        {
            AppSettings.Default.NestEditorViewMode = mode;
        }

        public RelayCommand<NestEditorViewMode> ChangeNestingViewModeCommand => _changeNestingViewModeCommand ??= new RelayCommand<NestEditorViewMode>(ChangeNestingViewMode);

        private void ToggleNestingViewMode()
        {
            // Zoomable becomes Scrollable, and any other value becomes Zoomable.
            AppSettings.Default.NestEditorViewMode = AppSettings.Default.NestEditorViewMode == NestEditorViewMode.Zoomable ? NestEditorViewMode.Scrollable : NestEditorViewMode.Zoomable;
        }

        public RelayCommand ToggleNestingViewModeCommand => _toggleNestingViewModeCommand ??= new RelayCommand(ToggleNestingViewMode);

        private void ChangePlottingViewMode(PlottingViewMode mode)
        {
            AppSettings.Default.PlottingSettings.PlottingViewMode = mode;
        }

        public RelayCommand<PlottingViewMode> ChangePlottingViewModeCommand => _changePlottingViewModeCommand ??= new RelayCommand<PlottingViewMode>(ChangePlottingViewMode);

        private void ToggleHorizontalCopySnapping()
        {
            AppSettings.Default.SnapCopiesToMaterialPatternHorizontal = !AppSettings.Default.SnapCopiesToMaterialPatternHorizontal;
        }

        public RelayCommand ToggleHorizontalCopySnappingCommand => _toggleHorizontalCopySnappingCommand ??= new RelayCommand(ToggleHorizontalCopySnapping);

        private void ToggleVerticalCopySnapping()
        {
            AppSettings.Default.SnapCopiesToMaterialPatternVertical = !AppSettings.Default.SnapCopiesToMaterialPatternVertical;
        }

        public RelayCommand ToggleVerticalCopySnappingCommand => _toggleVerticalCopySnappingCommand ??= new RelayCommand(ToggleVerticalCopySnapping);

        private IZoomableView GetView(EditorViewSource source)
        {
            switch (source)
            {
                case EditorViewSource.ProjectEditor:
                    return ProjectEditor;
                case EditorViewSource.NestEditor:
                    return NestEditor;
                default:
                    // Null when the active view is not an IZoomableView. The callers' ?. and ??
                    // false then make zooming a no-op and report it as unavailable.
                    return ActiveView as IZoomableView;
            }
        }

        private void ZoomAll()
        {
            (ActiveView as IZoomableView)?.ZoomAll();
        }

        private bool CanZoomAll() => (ActiveView as IZoomableView)?.CanZoomAll() ?? false;

        public RelayCommand ZoomAllCommand => _zoomAllCommand ??= new RelayCommand(ZoomAll, CanZoomAll);

        private void ZoomSelected(EditorViewSource source)
        {
            GetView(source)?.ZoomSelected();
        }

        private bool CanZoomSelected(EditorViewSource source) => GetView(source)?.CanZoomSelected() ?? false;

        public RelayCommand<EditorViewSource> ZoomSelectedCommand => _zoomSelectedCommand ??= new RelayCommand<EditorViewSource>(ZoomSelected, CanZoomSelected);

        private void ZoomToPattern()
        {
            NestEditor.ZoomToPattern();
        }

        public RelayCommand ZoomToPatternCommand => _zoomToPatternCommand ??= new RelayCommand(ZoomToPattern, () => NestEditor.CanZoomToPattern());

        /// <summary>
        /// Shows in the nest editor where the one selected pattern's copies lie.
        /// </summary>
        private void ZoomToCopies()
        {
            if (IsOnePatternSelected)
                NestEditor.ZoomToCopiesOf(SelectedPatterns.First());
        }

        private bool CanZoomToCopies()
        {
            // Only copies on the current nest whose source is the first selected pattern count.
            return IsOnePatternSelected && Project.CurrentNest.Copies.Any(c => c.Source == SelectedPatterns.First());
        }

        public RelayCommand ZoomToCopiesCommand => _zoomToCopiesCommand ??= new RelayCommand(ZoomToCopies, CanZoomToCopies);

        #endregion

        #region Selection commands

        private void SelectAll()
        {
            // Each editor selects through its own feature. With any other active view, such as the
            // print shot editor, nothing happens.
            if (ActiveView is NestEditor)
                NestEditor.GetFeature<Quaneren.Presentation.Nesting.Features.SelectAllCopies>().SelectAll();
            else if (ActiveView is ProjectEditor)
                ProjectEditor.GetFeature<Quaneren.Presentation.Project.Features.SelectAllPatterns>().SelectAll();
        }

        private bool CanSelectAll()
        {
            if (ActiveView is NestEditor)
                return NestEditor.GetFeature<Quaneren.Presentation.Nesting.Features.SelectAllCopies>().CanSelectAll();
            if (ActiveView is ProjectEditor)
                return ProjectEditor.GetFeature<Quaneren.Presentation.Project.Features.SelectAllPatterns>().CanSelectAll();
            return false;
        }

        public RelayCommand SelectAllCommand => _selectAllCommand ??= new RelayCommand(SelectAll, CanSelectAll);

        private void DeselectAll(EditorViewSource source)
        {
            // With ActiveView the target follows focus; other sources name an editor directly. A
            // view that is neither editor leaves every selection alone.
            object view = source == EditorViewSource.ActiveView ? ActiveView : GetView(source);
            if (view is NestEditor)
                NestEditor.DeselectAllCopies();
            else if (view is ProjectEditor)
                ProjectEditor.DeselectAllPatterns();
        }

        private bool CanDeselectAll(EditorViewSource source)
        {
            object view = source == EditorViewSource.ActiveView ? ActiveView : GetView(source);
            // Deselecting needs the editor idle and something selected in it.
            if (view is NestEditor)
                return NestEditor.IsIdle && NestEditor.CurrentCopies.Selected.Any();
            if (view is ProjectEditor)
                return ProjectEditor.IsIdle && ProjectEditor.Patterns.Selected.Any();
            return false;
        }

        public RelayCommand<EditorViewSource> DeselectAllCommand => _deselectAllCommand ??= new RelayCommand<EditorViewSource>(DeselectAll, CanDeselectAll);

        private void InvertSelection()
        {
            if (ActiveView is NestEditor)
                NestEditor.InvertCurrentCopySelection();
            else if (ActiveView is ProjectEditor)
                ProjectEditor.InvertPatternSelection();
        }

        private bool CanInvertSelection()
        {
            // Inverting needs only items to invert, not a current selection.
            if (ActiveView is NestEditor)
                return NestEditor.IsIdle && NestEditor.CurrentCopies.Any();
            if (ActiveView is ProjectEditor)
                return ProjectEditor.IsIdle && ProjectEditor.Patterns.Any();
            return false;
        }

        public RelayCommand InvertSelectionCommand => _invertSelectionCommand ??= new RelayCommand(InvertSelection, CanInvertSelection);

        #endregion

        #region Nest commands

        public bool CanCenterSelectedCopy()
        {
            // Exactly one selected copy is required, since CenterSelectedCopy centers that copy.
            return CanChangeCopyProperties && IsNormalNestChangingFeatureEnabled && NestEditor.CurrentCopies.Selected.Count() == 1;
        }

        private void CenterSelectedCopy()
        {
            // Execute checks the condition again, so a direct call made without CanExecute does
            // nothing.
            if (!CanCenterSelectedCopy())
                return;

            NestEditor.GetFeature<CenterCopy>().Center(NestEditor.CurrentCopies.Selected.First());
        }

        public RelayCommand CenterSelectedCopyCommand => _centerSelectedCopyCommand ??= new RelayCommand(CenterSelectedCopy, CanCenterSelectedCopy);

        private bool CanChangeCurrentNest()
        {
            // Shared by flip and rotate. Both need the nest permission and an idle nest editor in
            // project editing, with at least one copy on the current nest.
            return CanChangeNestProperties && IsNormalNestChangingFeatureEnabled && Project.CurrentNest.Copies.Count > 0;
        }

        private void FlipNest()
        {
            if (CanChangeCurrentNest())
                NestEditor.GetFeature<Quaneren.Presentation.Nesting.Features.FlipNest>().Flip(Project.CurrentNest);
        }

        public RelayCommand FlipNestCommand => _flipNestCommand ??= new RelayCommand(FlipNest, CanChangeCurrentNest);

        private void RotateNest()
        {
            if (CanChangeCurrentNest())
                NestEditor.GetFeature<Quaneren.Presentation.Nesting.Features.RotateNest>().Rotate(Project.CurrentNest);
        }

        public RelayCommand RotateNestCommand => _rotateNestCommand ??= new RelayCommand(RotateNest, CanChangeCurrentNest);

        private void OpenNestingFlawsWindow()
        {
            MaterialFlawsDialog.Show(NestEditor, AppSettings.Default);
        }

        private bool CanOpenNestingFlawsWindow()
        {
            // The flaws dialog follows the same rule as other nest-changing features plus the nest
            // properties permission.
            return CanChangeNestProperties && IsNormalNestChangingFeatureEnabled;
        }

        public RelayCommand OpenNestingFlawsWindowCommand => _openNestingFlawsWindowCommand ??= new RelayCommand(OpenNestingFlawsWindow, CanOpenNestingFlawsWindow);

        /// <summary>
        /// Import and nest export act on the active document through the main window's commands.
        /// </summary>
        private void Import()
        {
            ApplicationContainer.Default.Resolve<MainWindowContext>().ImportCommand.Execute(null);
        }

        /// <summary>
        /// Import needs the add permission and the project editing mode; export below only needs
        /// copies on the current nest.
        /// </summary>
        public RelayCommand ImportCommand => _importCommand ??= new RelayCommand(Import, () => CanAddPatterns && EditingMode == EditingMode.ProjectEditing);

        private void ExportNest()
        {
            ApplicationContainer.Default.Resolve<MainWindowContext>().ExportCurrentNestCommand.Execute(null);
        }

        public RelayCommand ExportNestCommand => _exportNestCommand ??= new RelayCommand(ExportNest, () => Project.CurrentNest.Copies.Count > 0);

        #endregion

        #region Pattern commands

        public RelayCommand ModifyPatternTextCommand => _modifyPatternTextCommand ??= new RelayCommand(ModifyPatternText, CanModifyPatternText);

        private void ModifyRegisterMarkers()
        {
            if (!CanModifyRegisterMarkers())
                return;

            ProjectEditor.GetFeature<Quaneren.Presentation.Project.Features.ModifyRegisterMarkers>().ShowDialog(SelectedPatterns.First());
        }

        public RelayCommand ModifyRegisterMarkersCommand => _modifyRegisterMarkersCommand ??= new RelayCommand(ModifyRegisterMarkers, CanModifyRegisterMarkers);

        /// <summary>
        /// Runs the current automatic replacement configuration over the selected patterns, or all
        /// patterns when none is selected.
        /// </summary>
        private void OptimizePatterns()
        {
            if (!CanOptimizePatterns())
                return;

            var settings = ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>();
            IEnumerable<Core.Pattern> patterns = SelectedPatterns.Any() ? SelectedPatterns : Project.Patterns;
            // ToList fixes the pattern set before the feature runs.
            ProjectEditor.GetFeature<CleanupPatterns>().Optimize(settings.CurrentConfiguration, patterns.ToList(), OptimizePatterns);
        }

        private bool CanOptimizePatterns()
        {
            // A current replacement configuration must exist, or there is nothing to run.
            return CanEditPatterns && EditingMode == EditingMode.ProjectEditing && ProjectEditor.IsIdle && Project.Patterns.Count > 0
                   && ApplicationContainer.Default.Resolve<AutomaticReplacementConfigurationsSettings>().CurrentConfiguration != null;
        }

        public RelayCommand OptimizePatternsCommand => _optimizePatternsCommand ??= new RelayCommand(OptimizePatterns, CanOptimizePatterns);

        #endregion

        #region Cleanup

        public override void Cleanup()
        {
            // AppSettings.Default is static, so handlers left on its events would keep this
            // document reachable and updating. Every outside subscription is removed before the
            // editors are cleaned up.
            ProjectDefinition.Project.PropertyChanged -= PresentationProject_PropertyChanged;
            ProjectDefinition.Project.PatternGroupsChanged -= PresentationProject_PatternGroupsChanged;
            ProjectDefinition.Project.PatternCutCountsChanged -= Project_PatternCutCountsChanged;
            _sourcesService.PlottingOptionsSource.DoNotConveyChanged -= PlottingOptions_DoNotConveyChanged;
            _plotterManager.PlotterChanged -= PlotterManager_PlotterChanged;
            AppSettings.Default.LengthUnitsChanged -= AppSettings_LengthUnitsChanged;
            AppSettings.Default.AreaUnitsChanged -= AppSettings_AreaUnitsChanged;
            AppSettings.Default.AngleUnitsChanged -= AppSettings_AngleUnitsChanged;
            AppSettings.Default.MdiKindChanged -= AppSettings_MdiKindChanged;
            AppSettings.Default.PermissionSettings.PermissionSettingsChanged -= PermissionSettings_SettingsChanged;
            AppSettings.Default.WatchOpenFilesChanged -= AppSettings_WatchOpenFilesChanged;
            _undoRedoManager.ExecutionSourcesChanged -= UndoRedoManager_ExecutionSourcesChanged;

            SetWatcherEnabled(false);
            // Stops the timer and its settings handler, so no autosave tick reaches a closed
            // document.
            AutoSaveTimer.Dispose();
            PrintedGraphicsEditingHost.Cleanup();
            NestEditor.Cleanup();
            ProjectEditor.Cleanup();

            // The base cleanup runs last, after the editors are done.
            base.Cleanup();
        }

        #endregion
    }
}
