/*
 * Builds a project document around one project. It checks its inputs and wraps the project in a
 * ProjectDefinition. It then subscribes to project, plotter and application settings events, and
 * creates one undo/redo manager that both editors share. It builds a project editor and a nest
 * editor, each with its own set of actions and features, and binds their display options to
 * application settings. It links the two editors to each other and then creates the material
 * manager, autosave timer and the two explorers. The order matters, because later steps read
 * objects built earlier, such as the transform provider, the edit command and the fully configured
 * project editor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Controls;
using Unity;
using Quaneren.Core.IO;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.ProjectEditing.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Project.Features;
using Quaneren.Presentation.Project.Actions;
using Quaneren.Presentation.Nesting.Features;
using Quaneren.Presentation.Nesting.Actions;
using Quaneren.Presentation.Pattern;
using Quaneren.Plotting.Plotters;
using Quaneren.PrintedGraphics;
using Quaneren.Core;
using Quaneren.Common;
using Quaneren.Core.Nesting;
using Plugin.HideShot;
using Plugin.HideShot.Features;
using Plugin.HideShot.Painting.State;
using PatternGrade = Quaneren.Core.Nesting.Grades.Grade;
using ProjectActions = Quaneren.Presentation.Project.Actions;
using ProjectFeatures = Quaneren.Presentation.Project.Features;
using NestActions = Quaneren.Presentation.Nesting.Actions;
using NestFeatures = Quaneren.Presentation.Nesting.Features;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Represents an open document of the application.
    /// </summary>
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {
        /// <summary>
        /// Starts true, so copy rotation counts as valid until other code in this class clears it.
        /// </summary>
        private bool _isCopyRotationValid = true;
        /// <summary>
        /// Starts at one, not zero.
        /// </summary>
        private int _runJobCount = 1;

        /// <summary>
        /// Initializes a new instance of the ProjectDocument class from a file location and project.
        /// </summary>
        /// <param name="fileName">The file name of the project document.</param>
        /// <param name="project">The project containing all of the data.</param>
        /// <param name="sourcesService">The data service providing project tools.</param>
        public ProjectDocument(string fileName, PresentationProject project, DataSourcesService sourcesService) : base(fileName)
        {
            // Both null checks run before any event handler is attached. A failing call therefore
            // leaves no handlers from this half-built document on the project or the sources
            // service. The base constructor has already run with fileName, which is not checked
            // here.
            if (project == null)
                throw new ArgumentNullException("project");

            // Checked here because the next statement reads ToolCollectionSource and
            // TemplatesDataSource from this service.
            if (sourcesService == null)
                throw new ArgumentNullException("sourcesService");

            // The document passes itself to ProjectDefinition along with the tool and template
            // sources. The three handlers below go on ProjectDefinition.Project, so they follow
            // whatever project the definition exposes.
            ProjectDefinition = new ProjectDefinition(this, project, sourcesService.ToolCollectionSource, sourcesService.TemplatesDataSource);
            ProjectDefinition.Project.PropertyChanged += PresentationProject_PropertyChanged;
            ProjectDefinition.Project.PatternGroupsChanged += PresentationProject_PatternGroupsChanged;
            ProjectDefinition.Project.PatternCutCountsChanged += Project_PatternCutCountsChanged;
            _sourcesService = sourcesService;
            // The service is stored in the field before its plotting options are subscribed to.
            // Handlers that later read _sourcesService will find it set.
            _sourcesService.PlottingOptionsSource.DoNotConveyChanged += PlottingOptions_DoNotConveyChanged;

            // Resolved from the application's Unity container instead of being passed in, so this
            // document shares whatever instance the container is registered to return.
            _plotterManager = Composition.ApplicationContainer.Default.Resolve<PlotterManager>();
            _plotterManager.PlotterChanged += PlotterManager_PlotterChanged;
            // Only the pattern groups present at construction get a SetCommand here. Each one
            // selects patterns through SetSelectedPatternsWithGroup, with the group passed as the
            // command parameter.
            project.PatternGroups.ForEach(p => p.Value.SetCommand = new RelayCommand<Group>(SetSelectedPatternsWithGroup));
            // One item is made for each available grade, and each item's command passes that item
            // to SetSelectedPatternsWithGrade. ToList followed by AsReadOnly fixes the list at
            // construction, so grades added to AvailablePatternGrades later do not show up here.
            PatternGradeItems = PatternGrade.AvailablePatternGrades.Select((g) => new PatternGradeItem(g, new RelayCommand<PatternGradeItem>(SetSelectedPatternsWithGrade))).ToList().AsReadOnly();

            // These handlers go on the shared AppSettings.Default object. That object holds a
            // reference to this document for as long as they stay attached.
            AppSettings.Default.LengthUnitsChanged += AppSettings_LengthUnitsChanged;
            AppSettings.Default.AreaUnitsChanged += AppSettings_AreaUnitsChanged;
            AppSettings.Default.AngleUnitsChanged += AppSettings_AngleUnitsChanged;
            AppSettings.Default.MdiKindChanged += AppSettings_MdiKindChanged;
            AppSettings.Default.PermissionSettings.PermissionSettingsChanged += PermissionSettings_SettingsChanged;
            AppSettings.Default.WatchOpenFilesChanged += AppSettings_WatchOpenFilesChanged;

            // The nesting length is seeded only when the current plotter is a rectangular plotter,
            // converted to double from its Length. For any other plotter, _currentNestingLength
            // keeps whatever value it already had.
            if (PlotterManager.Plotter is QuanerenRectangularPlotter rectangularPlotter)
                _currentNestingLength = (double)rectangularPlotter.Length;

            GetNestLengthAdaptationSettings();

            // Resolved before either editor is built, because both editors take EditPatternCommand
            // from it below.
            EditorWindowManager = Composition.ApplicationContainer.Default.Resolve<EditorWindowManager>();
            // The manager starts from GetPrimeUndoReport(). The project editor and nest editor are
            // both given this same instance, so operations in either editor go through one
            // manager.
            _undoRedoManager = new Manager(GetPrimeUndoReport(), 50);
            _undoRedoManager.ExecutionSourcesChanged += UndoRedoManager_ExecutionSourcesChanged;

            // The focus handler is attached right after creation, so the host raises no focus
            // event before this document is listening.
            PrintedGraphicsEditingHost = new PrintShotEditingHost();
            PrintedGraphicsEditingHost.EditorFocused += PrintedGraphicsEditor_Focused;

            // Keyed on the document's file name. It must exist before the nest editor is set up,
            // because the nest image provider is built from it.
            TransformProvider = new Quaneren.Vision.Transforms.ImageTransformProvider(fileName);

            ProjectEditor = new Quaneren.Presentation.Project.ProjectEditor();
            // Registers the project editor's actions, each built with the editor it belongs to.
            // Several come in pairs, a normal form and one used while patterns are being imported,
            // such as zoom, pan and drag.
            ProjectEditor.AddActions(new Quaneren.Presentation.Project.Action[]
            {
                new ProjectActions.ZoomIn(ProjectEditor),
                new ZoomInWhileImporting(ProjectEditor),
                new ProjectActions.ZoomOut(ProjectEditor),
                new ZoomOutWhileImporting(ProjectEditor),
                new ProjectActions.ZoomAll(ProjectEditor),
                new ZoomSelectedPatterns(ProjectEditor),
                new ZoomToCopies(ProjectEditor),
                new ProjectActions.EnablePanning(ProjectEditor),
                new EnablePanningPatternsImporting(ProjectEditor),
                new ProjectActions.DisablePanning(ProjectEditor),
                new DisablePanningPatternsImporting(ProjectEditor),
                new ProjectActions.Pan(ProjectEditor),
                new PanPatternsImporting(ProjectEditor),
                new SelectPattern(ProjectEditor),
                new DeselectAllPatterns(ProjectEditor),
                new UnselectAllPatterns(ProjectEditor),
                new SelectMultiplePatterns(ProjectEditor),
                new ProjectActions.SelectAllPatterns(ProjectEditor),
                new EnableSelectingMultiplePatterns(ProjectEditor),
                new DisableSelectingMultiplePatterns(ProjectEditor),
                new ProjectActions.ResizeSelectionMarquee(ProjectEditor),
                new ProjectActions.CancelSelectingByMarquee(ProjectEditor),
                new SelectPatternsByMarquee(ProjectEditor),
                new DragPatterns(ProjectEditor),
                new CancelDraggingPatterns(ProjectEditor),
                new CommitDraggedPatterns(ProjectEditor),
                new RotatePatternsAboutCenter(ProjectEditor),
                new RotatePatternsAboutCentroid(ProjectEditor),
                new CancelRotatingPatterns(ProjectEditor),
                new CommitRotatedPatternsAboutCenter(ProjectEditor),
                new CommitRotatedPatternsAboutCentroid(ProjectEditor),
                new EditPattern(ProjectEditor),
                new RenewPatternInfoTip(ProjectEditor),
                new RemovePatterns(ProjectEditor),
                new DragPatternsImporting(ProjectEditor),
                new CommitDraggedPatternsImporting(ProjectEditor),
                new CancelImportingPatterns(ProjectEditor),
                new CopyPatterns(ProjectEditor),
                new CutPatterns(ProjectEditor),
                new PastePatterns(ProjectEditor),
                new ProjectActions.Undo(ProjectEditor),
                new ProjectActions.Redo(ProjectEditor),
                new RotatePatterns45CwAboutCenter(ProjectEditor),
                new RotatePatterns45CwAboutCentroid(ProjectEditor),
                new RotatePatterns45CcwAboutCenter(ProjectEditor),
                new RotatePatterns45CcwAboutCentroid(ProjectEditor),
                new RotatePatterns90CwAboutCenter(ProjectEditor),
                new RotatePatterns90CwAboutCentroid(ProjectEditor),
                new RotatePatterns90CcwAboutCenter(ProjectEditor),
                new RotatePatterns90CcwAboutCentroid(ProjectEditor),
                new ProjectActions.FinalizeCanceledOperation(ProjectEditor)
            });

            // Registers the project editor's features, which are separate from the actions above.
            // This editor and the nest editor each define their own
            // SelectAllPatterns/SelectAllCopies as an action and as a feature, which is why the
            // names are qualified with the ProjectActions and ProjectFeatures aliases.
            ProjectEditor.AddFeatures(new Quaneren.Presentation.Project.Feature[]
            {
                new ProjectFeatures.SelectAllPatterns(ProjectEditor),
                new CleanupPatterns(ProjectEditor),
                new CombinePatterns(ProjectEditor),
                new ChangePatternNestability(ProjectEditor),
                new ConstrainPatternMaterial(ProjectEditor),
                new ConstrainPatternQuota(ProjectEditor),
                new ConstrainPatternQuotaMultiplier(ProjectEditor),
                new ConstrainPatternRotation(ProjectEditor),
                new CreateBoxPattern(ProjectEditor),
                new DuplicatePatterns(ProjectEditor),
                new DuplicatePatternsIntoArray(ProjectEditor),
                new EnforcePatternMaterial(ProjectEditor),
                new EnforcePatternQuotas(ProjectEditor),
                new ExtractPatterns(ProjectEditor),
                new ImportPatternsFromPlugin(ProjectEditor),
                new ImportProject(ProjectEditor),
                new RenamePatterns(ProjectEditor),
                new ReplaceNotches(ProjectEditor),
                new TranslatePatterns(ProjectEditor),
                new Quaneren.Presentation.Project.Features.RotatePatterns(ProjectEditor),
                new ScalePatterns(ProjectEditor),
                new ConstrainPatternInitialCopyRotation(ProjectEditor),
                new ChangePlacementGroup(ProjectEditor),
                new ModifyTextEntities(ProjectEditor),
                new ModifyRegisterMarkers(ProjectEditor),
                new FlipPatterns(ProjectEditor),
                new SetPatternGrade(ProjectEditor)
            });
            // Handlers are attached before ProjectDefinition and the other inputs are assigned.
            // Any event those assignments raise therefore already reaches this document.
            ProjectEditor.Loaded += ProjectEditor_Loaded;
            ProjectEditor.CurrentStateChanged += ProjectEditor_CurrentStateChanged;
            ProjectEditor.SelectedChanged += ProjectEditor_SelectedChanged;
            ProjectEditor.ChangesCompleted += ProjectEditor_ChangesCompleted;
            ProjectEditor.VirtuallySelectedCleared += ProjectEditor_VirtuallySelectedCleared;
            ProjectEditor.ProjectDefinition = ProjectDefinition;
            ProjectEditor.PresentationSettingsSource = AppSettings.Default;
            ProjectEditor.ProjectorSettingsSource = AppSettings.Default.ProjectorSettings;
            ProjectEditor.OperationContainer = this;
            // These four permissions are plain assignments rather than bindings. They copy the
            // document's values at this moment, unlike the settings-driven properties bound
            // further down.
            ProjectEditor.CanEditPatterns = CanEditPatterns;
            ProjectEditor.CanAddPatterns = CanAddPatterns;
            ProjectEditor.CanRemovePatterns = CanRemovePatterns;
            ProjectEditor.CanChangePatternLocation = CanChangePatternLocation;
            // The shared undo/redo manager created above.
            ProjectEditor.UndoRedoManager = _undoRedoManager;
            ProjectEditor.EditPatternCommand = EditorWindowManager.EditPatternCommand;
            // Each display option is a WPF binding with AppSettings.Default as its source, so the
            // editor picks up changes to these settings without handling them in code. The source
            // path names do not always match the editor property names. For example,
            // ShowPatternInfoTip reads ShowPatternTooltips.
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.ZoomFactorProperty, new Binding("ZoomFactor") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.InvertZoomDirectionProperty, new Binding("InvertZoomDirection") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.ShowPatternInfoTipProperty, new Binding("ShowPatternTooltips") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.ShowPatternLabelsProperty, new Binding("ShowPatternLabels") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.ShowPlacementGroupsProperty, new Binding("ShowPlacementGroups") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.RendererOptionProperty, new Binding("SelectedRendererOption") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.EnableGeometrySmoothingProperty, new Binding("EnableGeometrySmoothing") { Source = AppSettings.Default });
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.EnableFillOutliningProperty, new Binding("EnableFillOutlining") { Source = AppSettings.Default });
            // This property is bound to the NestSettings child of the project settings, not to the
            // root AppSettings.Default object like the bindings above it.
            BindingOperations.SetBinding(ProjectEditor, Quaneren.Presentation.Project.ProjectEditor.CutCopyRestrictionConditionProperty, new Binding("CutCopyRestrictionCondition") { Source = AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>() });

            // The nest editor is set up the same way as the project editor: actions, features,
            // event handlers, inputs and then bindings.
            NestEditor = new Quaneren.Presentation.Nesting.NestEditor();
            // Actions for the nest editor. Besides zoom, pan, selection, drag and rotate for
            // copies, these cover the rulers, nestling and stepping between nests.
            NestEditor.AddActions(new Quaneren.Presentation.Nesting.Action[]
            {
                new ZoomRulers(NestEditor),
                new NestActions.ZoomIn(NestEditor),
                new ZoomInRulers(NestEditor),
                new NestActions.ZoomOut(NestEditor),
                new ZoomOutRulers(NestEditor),
                new NestActions.ZoomAll(NestEditor),
                new ZoomToPattern(NestEditor),
                new ZoomSelectedCopies(NestEditor),
                new NestActions.EnablePanning(NestEditor),
                new NestActions.DisablePanning(NestEditor),
                new NestActions.Pan(NestEditor),
                new PanRulers(NestEditor),
                new SelectCopy(NestEditor),
                new DeselectAllCopies(NestEditor),
                new UnselectAllCopies(NestEditor),
                new SelectMultipleCopies(NestEditor),
                new EnableSelectingMultipleCopies(NestEditor),
                new DisableSelectingMultipleCopies(NestEditor),
                new NestActions.SelectAllCopies(NestEditor),
                new NestActions.ResizeSelectionMarquee(NestEditor),
                new NestActions.CancelSelectingByMarquee(NestEditor),
                new SelectCopiesByMarquee(NestEditor),
                new ToggleNestle(NestEditor),
                new RemoveCopies(NestEditor),
                new RenewRulerTargetLocation(NestEditor),
                new DragCopies(NestEditor),
                new CancelDraggingCopies(NestEditor),
                new CommitDraggedCopies(NestEditor),
                new RotateCopiesAboutCenter(NestEditor),
                new RotateCopiesAboutCentroid(NestEditor),
                new CancelRotatingCopies(NestEditor),
                new CommitRotatedCopiesAboutCenter(NestEditor),
                new CommitRotatedCopiesAboutCentroid(NestEditor),
                new EditCopySource(NestEditor),
                new NestleCopiesToSide(NestEditor),
                new RenewCopyInfoTip(NestEditor),
                new CopyCopies(NestEditor),
                new CutCopies(NestEditor),
                new PasteCopies(NestEditor),
                new NestActions.Undo(NestEditor),
                new NestActions.Redo(NestEditor),
                new NextNest(NestEditor),
                new PreviousNest(NestEditor),
                new RotateCopies45CwAboutCenter(NestEditor),
                new RotateCopies45CwAboutCentroid(NestEditor),
                new RotateCopies45CcwAboutCenter(NestEditor),
                new RotateCopies45CcwAboutCentroid(NestEditor),
                new RotateCopies90CwAboutCenter(NestEditor),
                new RotateCopies90CwAboutCentroid(NestEditor),
                new RotateCopies90CcwAboutCenter(NestEditor),
                new RotateCopies90CcwAboutCentroid(NestEditor),
                new NestActions.FinalizeCanceledOperation(NestEditor)
            });

            // Features for the nest editor, working on whole nests and on the copies inside them.
            NestEditor.AddFeatures(new Quaneren.Presentation.Nesting.Feature[]
            {
                new NestFeatures.SelectAllCopies(NestEditor),
                new RenameNest(NestEditor),
                new RemoveNests(NestEditor),
                new FlipNest(NestEditor),
                new RotateNest(NestEditor),
                new NestFromNestFab(NestEditor),
                new NestFromForge(NestEditor),
                new NestFromScapos(NestEditor),
                new FlipCopies(NestEditor),
                new CenterCopy(NestEditor),
                new Quaneren.Presentation.Nesting.Features.RotateCopies(NestEditor),
                new TranslateCopies(NestEditor),
                new DuplicateCopies(NestEditor),
                new DuplicateCopiesIntoArray(NestEditor),
                new ShowCopiesOutOfBounds(NestEditor),
                new ShowCopiesOverlapping(NestEditor),
                new ChangeNestingLength(NestEditor),
                new ChangeTargetBiteSize(NestEditor),
                new NestFromRecuts(NestEditor),
                new ChangeNestImage(NestEditor),
            });
            // Handlers are attached before the editor's inputs are assigned below, the same order
            // as for the project editor.
            NestEditor.Loaded += NestEditor_Loaded;
            NestEditor.CurrentStateChanged += NestEditor_CurrentStateChanged;
            NestEditor.SelectedChanged += NestEditor_SelectedChanged;
            NestEditor.SelectedRotationChanged += NestEditor_RotationChanged;
            NestEditor.SelectedLocationChanged += NestEditor_LocationChanged;
            NestEditor.CurrentNestChanged += NestEditor_CurrentNestChanged;
            NestEditor.NestsOnCurrentMaterialChanged += NestEditor_NestsOnCurrentMaterialChanged;
            NestEditor.BoundsCheckingChanged += NestEditor_OnBoundsCheckingChanged;
            NestEditor.VirtuallySelectedCleared += NestEditor_VirtuallySelectedCleared;
            NestEditor.AllNestsCompleted += NestEditor_AllNestsCompleted;
            // The nest editor shares the same ProjectDefinition as the project editor.
            NestEditor.ProjectDefinition = ProjectDefinition;
            // The project editor is fully configured by now, so the nest editor receives a
            // finished instance.
            NestEditor.ProjectEditor = ProjectEditor;
            NestEditor.PresentationSettingsSource = AppSettings.Default;
            NestEditor.ProjectorSettingsSource = AppSettings.Default.ProjectorSettings;
            // The document acts as both the nest data query source and the project material
            // source, through the interfaces it implements.
            NestEditor.NestDataQuerySource = this;
            NestEditor.ProjectMaterialSource = this;
            // Built from the same file name and from the TransformProvider created earlier in this
            // constructor, together with the project's nests.
            NestEditor.NestImageProvider = new NestImageProvider(fileName, Project.Nests, TransformProvider);
            // The project editor also serves as the nest editor's resource lifetime manager, so
            // the two editors are tied together beyond the back reference set below.
            NestEditor.ResourceLifetimeManager = ProjectEditor;
            // The same instance given to the project editor.
            NestEditor.UndoRedoManager = _undoRedoManager;
            NestEditor.EditPatternCommand = EditorWindowManager.EditPatternCommand;
            // The document's own next and previous nest commands are passed in, so stepping
            // between nests from the editor runs the document's logic.
            NestEditor.NextNestCommand = NextNestCommand;
            NestEditor.PreviousNestCommand = PreviousNestCommand;
            // Assigned once from IsConveyor rather than bound, so it reflects the value at
            // construction.
            NestEditor.ShowBiteLine = IsConveyor;
            NestEditor.CanNestPatterns = CanNestPatterns;
            NestEditor.CanChangeNestProperties = CanChangeNestProperties;
            NestEditor.CanChangeCopyProperties = CanChangeCopyProperties;
            // Bindings like the project editor's, with some shared source paths such as ZoomFactor
            // and ShowPatternTooltips, so one setting drives both editors.
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ZoomFactorProperty, new Binding("ZoomFactor") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.InvertZoomDirectionProperty, new Binding("InvertZoomDirection") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ShowCopyInfoTipProperty, new Binding("ShowPatternTooltips") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ShowPlacementGroupsProperty, new Binding("ShowPlacementGroups") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.IsRulersVisibleProperty, new Binding("ShowNestEditorRulers") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ViewModeProperty, new Binding("NestEditorViewMode") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.IsNestleProperty, new Binding("IsNestle") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.SnapCopiesToMaterialPatternHorizontalProperty, new Binding("SnapCopiesToMaterialPatternHorizontal") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.SnapCopiesToMaterialPatternVerticalProperty, new Binding("SnapCopiesToMaterialPatternVertical") { Source = AppSettings.Default });
            // Both nested-line options come from the NestSettings child of the project settings,
            // the same source as the cut/copy restriction above.
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ShowHorizontalNestedLineProperty, new Binding("ShowHorizontalNestedLine") { Source = AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>() });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.ShowVerticalNestedLineProperty, new Binding("ShowVerticalNestedLine") { Source = AppSettings.Default.ProjectSettings.GetChildSettings<NestSettings>() });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.RendererOptionProperty, new Binding("SelectedRendererOption") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.EnableGeometrySmoothingProperty, new Binding("EnableGeometrySmoothing") { Source = AppSettings.Default });
            BindingOperations.SetBinding(NestEditor, Quaneren.Presentation.Nesting.NestEditor.EnableFillOutliningProperty, new Binding("EnableFillOutlining") { Source = AppSettings.Default });

            // This completes the two-way link between the editors. It is set only after the nest
            // editor is fully configured.
            ProjectEditor.NestEditor = NestEditor;

            // The material manager and the autosave timer both receive the document. They are
            // created after both editors exist.
            MaterialManager = new ProjectMaterialManager(this);
            AutoSaveTimer = new AutoSaveTimer(this);

            // The two explorers come last and each report virtual selection changes back to the
            // document. The editors' VirtuallySelectedCleared handlers are attached earlier in
            // this constructor.
            PatternExplorer = new PatternExplorer(this);
            PatternExplorer.VirtualSelectionChanged += PatternExplorer_VirtualSelectionChanged;

            CopyExplorer = new CopyExplorer(this);
            CopyExplorer.VirtualSelectionChanged += CopyExplorer_VirtualSelectionChanged;
        }
    }
}
