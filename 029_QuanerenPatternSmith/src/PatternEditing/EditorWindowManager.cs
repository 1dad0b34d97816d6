/*
 * Runs one pattern editor window for the active project document. The window is built once in the
 * constructor and then shown and hidden many times; a close is turned into a hide unless the
 * application is shutting down. Commands choose the pattern to edit from the hovered or selected
 * item in the project or nest view, or they record a canvas point where a new pattern will go.
 * ShowWindow then loads the patterns into the shared EditorWindowContext behind a splash banner.
 * The context raises requests back to this class to read, add, replace or remove patterns and to
 * finish edits, which are carried out through CurrentDocument's project editor, while window
 * states are mirrored between the editor and the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Actions;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.ProjectEditing;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.PatternEditing
{
    public class EditorWindowManager : ObservableObject
    {
        private readonly DocumentManager _documentManager;
        private readonly Quaneren.Presentation.Core.Controls.UniformSplashBannerController _splashBannerController;
        private readonly Quaneren.Presentation.Pattern.PatternEditorSettings _settings;
        /// <summary>
        /// State of the main window taken in ShowWindow. When the editor window returns to Normal,
        /// the main window is set back to this state.
        /// </summary>
        private WindowState _mainWindowState;
        /// <summary>
        /// Point2d.Zero means no location is waiting. EditPattern, ShowWindow() and
        /// ShowWithRecovery set it, and AddPatternToProject uses it once for the next new pattern
        /// and then resets it to zero.
        /// </summary>
        private Point2d _locationForNewPattern;
        /// <summary>
        /// When true, SaveEditablePatternToProject writes the pattern even if its collection item
        /// reports no changes.
        /// </summary>
        private bool _isShowingFromRecovery;

        /// <summary>
        /// Gap between the project and a new pattern, as a fraction of the project bounds' height.
        /// For example, bounds 200 high give a gap of 10.
        /// </summary>
        private const double HorizontalStackSpacing = 0.05;

        public EditorWindowContext EditorWindowContext { get; } = new EditorWindowContext();
        /// <summary>
        /// When false, a save does not write to the project. It only raises SaveChangesRequested
        /// and returns null.
        /// </summary>
        public bool SaveChangesOnHiding { get; set; } = true;

        public EditorWindowManager(DocumentManager documentManager, Quaneren.Presentation.Core.Controls.UniformSplashBannerController splashBannerController)
        {
            _documentManager = documentManager ?? throw new ArgumentNullException(nameof(documentManager));
            _splashBannerController = splashBannerController ?? throw new ArgumentNullException(nameof(splashBannerController));
            // The same settings object is given to the window when it is set up and again when its
            // state is stored in HideWindow.
            _settings = AppSettings.Default.PatternEditorSettings;

            // Through these handlers the context reads and changes the project's patterns through
            // CurrentDocument. Of these, EditorWindow_Closed unsubscribes only
            // FinalizeEditRequested.
            EditorWindowContext.FinalizeEditRequested += EditorWindowContext_FinalizeEditRequested;
            EditorWindowContext.GetPatternRequested += EditorWindowContext_GetPatternRequested;
            EditorWindowContext.RemovePatternRequested += EditorWindowContext_RemovePatternRequested;
            EditorWindowContext.ReplacePatternRequested += EditorWindowContext_ReplacePatternRequested;
            EditorWindowContext.AddPatternToProjectRequested += EditorWindowContext_AddPatternToProjectRequested;

            // The window starts hidden and out of the taskbar. ShowWindow puts it in the taskbar
            // and HideWindow takes it out again.
            EditorWindow = new EditorWindow
            {
                DataContext = EditorWindowContext,
                WindowState = _settings.MainWindowMaximized ? WindowState.Maximized : WindowState.Normal,
                ShowInTaskbar = false
            };

            EditorWindow.Closing += EditorWindow_Closing;
            EditorWindow.Closed += EditorWindow_Closed;
            EditorWindow.StateChanged += EditorWindow_StateChanged;

            // Application.Current can be null. In that case, restoring the main window never
            // restores a minimized editor.
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow is not null)
            {
                mainWindow.StateChanged += MainWindow_StateChanged;
            }
        }

        /// <summary>
        /// Set on every ShowWindow. Before the first show it is null, which is why the request
        /// handlers use ?. on it.
        /// </summary>
        public ProjectDocument CurrentDocument { get; set; }
        public EditorWindow EditorWindow { get; }

        public event EventHandler EditorWindowShowing;
        public event EventHandler EditorWindowHiding;
        public event EventHandler SaveChangesRequested;
        /// <summary>
        /// When true, EditorWindow_Closing lets the close go ahead instead of hiding the window.
        /// </summary>
        public bool IsApplicationClosing { get; set; }

        private ProjectDocument GetActiveProjectDocument()
        {
            // Yields null both when there is no active document and when the active document is
            // not a ProjectDocument.
            return _documentManager.ActiveDocument as ProjectDocument;
        }

        public void SetupEditorWindowFromSettings()
        {
            // The window is positioned from the main window's top-left corner.
            this.EditorWindow.SetupWindow(_settings, new Point(
                                              Composition.ApplicationContainer.MainWindow.Left,
                                              Composition.ApplicationContainer.MainWindow.Top),
                                          false);
        }

        /// <summary>
        /// A null pattern opens the editor on a new pattern. recoveryPattern, when given, is loaded
        /// in place of pattern.
        /// </summary>
        public void ShowWindow(IEnumerable<Pattern> patterns,
                               Pattern pattern,
                               Pattern recoveryPattern = null,
                               BackgroundPhoto backgroundPhoto = null,
                               bool isShowingFromRecovery = false)
        {
            // Throws when no project document is active. The command paths check for this first
            // and start a new document instead.
            this.CurrentDocument = this.GetActiveProjectDocument() ?? throw new InvalidOperationException("No active project document.");
            this._isShowingFromRecovery = isShowingFromRecovery;

            // Kept so that EditorWindow_StateChanged can restore the main window to this state
            // later.
            this._mainWindowState = Composition.ApplicationContainer.MainWindow.WindowState;

            // The editor setup is passed to the banner controller as a callback. The second
            // callback only activates the editor window again.
            this._splashBannerController.Show(Presentation.Core.MarkupExtensions.BindImageExtension.Get("Editor", 48, 48, null) as ImageSource,
                                         Properties.Resources.EnteringWithSpacedEllipsis,
                                         Properties.Resources.PatternEditor,
                                         () =>
                                         {
                                             // Set before the pattern is loaded. HideWindow sets
                                             // it back to false.
                                             this.EditorWindowContext.PatternEditor.IsBuildingVisuals = true;
                                             this.EditorWindowContext.ToolMap = this.CurrentDocument.ProjectDefinition.ToolMap;
                                             this.EditorWindowContext.ToolReferenceMap = this.CurrentDocument.Project.ToolReferences;
                                             // Brushes are rebuilt only when they already exist,
                                             // and only after the tool maps of this document have
                                             // been assigned.
                                             if (this.EditorWindowContext.PatternEditor.Brushes is not null)
                                             {
                                                 this.EditorWindowContext.PatternEditor.RebuildBrushes();
                                             }

                                             // The recovered pattern, when present, takes the
                                             // place of the stored one.
                                             this.EditorWindowContext.SetPattern(patterns, recoveryPattern ?? pattern, backgroundPhoto, true);

                                             this.EditorWindow.ShowInTaskbar = true;
                                             this.EditorWindow.Show();
                                             this.EditorWindowShowing?.Invoke(this, EventArgs.Empty);

                                             // The editor is registered as the current window
                                             // while it is shown. HideWindow gives this role back
                                             // to the main window.
                                             Composition.ApplicationContainer.Default.RegisterCurrentWindow(this.EditorWindow);
                                             this.EditorWindow.Activate();

                                             // After the editor is shown, the banner text changes
                                             // from the entering message to the in-use label.
                                             this._splashBannerController.Text1 = Properties.Resources.CurrentlyUsingWithColon;
                                             Presentation.Core.Help.WebHelpManager.SetCurrentFeatureUrl("https://help.example/docs/patternsmith-11/pattern-editor/");
                                         },
                                         Cursors.Hand,
                                         () => { this.EditorWindow.Activate(); });
        }

        /// <summary>
        /// Tears down the editor session in the reverse order of ShowWindow. Callers must save
        /// before calling it, because ClearPattern discards the editable pattern.
        /// </summary>
        private void HideWindow()
        {
            // A minimized editor is set to Normal before SetWindowState runs, so that call does
            // not see Minimized. The change also fires EditorWindow_StateChanged, which restores
            // the main window's saved state.
            if (this.EditorWindow.WindowState == WindowState.Minimized)
            {
                this.EditorWindow.WindowState = WindowState.Normal;
            }

            EditorWindow.SetWindowState(_settings);

            // Pattern, relic entities, collection and images are all cleared, so the next
            // ShowWindow starts from an empty editor.
            this.EditorWindowContext.ClearPattern(true);
            this.EditorWindowContext.PatternEditor.IsBuildingVisuals = false;
            this.EditorWindowContext.PatternEditor.ClearRelicEntities();
            this.EditorWindowContext.PatternCollectionManager.Reset();
            this.EditorWindowContext.PatternImageDictionary.Clear();
            this.EditorWindowContext.SaveSeamPresets();
            this.EditorWindowContext.IsSelectorActive = true;

            // Dock may be null, in which case no layout is saved.
            this.EditorWindow.Dock?.SaveLayout();

            this.EditorWindow.ShowInTaskbar = false;
            this.EditorWindow.Hide();

            this.EditorWindowHiding?.Invoke(this, EventArgs.Empty);

            Presentation.Core.Help.WebHelpManager.ClearCurrentFeatures();

            // The main window becomes the current window again and gets focus before the banner is
            // hidden.
            Composition.ApplicationContainer.Default.RegisterCurrentWindow(Composition.ApplicationContainer.MainWindow);
            Composition.ApplicationContainer.MainWindow.Activate();
            this._splashBannerController.Hide();
        }

        /// <summary>
        /// Places a pattern and adds it to the project. Through ref, the caller gets back the
        /// placed copy. An empty project puts it at the origin. Otherwise it goes to the waiting
        /// location, or else beside the project's bounds.
        /// </summary>
        private void AddPatternToProject(ref Pattern pattern)
        {
            if (CurrentDocument.Project.Patterns.Any())
            {
                if (this._locationForNewPattern != Point2d.Zero)
                {
                    // The waiting location is used once and then cleared, so the next new pattern
                    // is stacked beside the project instead.
                    pattern = pattern.With(location: this._locationForNewPattern);

                    this._locationForNewPattern = Point2d.Zero;
                }
                else
                {
                    // Example: bounds with Max.X 100, height 40 and Center.Y 20, and a pattern 10
                    // wide. The gap is 40 × 0.05 = 2, so x = 100 + 5 + 2 = 107 and y = 20. Half
                    // the width is added, so the location works as the pattern's centre.
                    RectangularBounds bounds = this.CurrentDocument.Project.GetBounds();
                    double horizontalSpacing = bounds.Height * HorizontalStackSpacing;
                    double x = bounds.Max.X + (pattern.GetBounds().Width / 2) + horizontalSpacing;
                    double y = bounds.Center.Y;
                    pattern = pattern.With(location: new Point2d(x, y));
                }
            }
            else
            {
                // The first pattern in a project always goes to the origin, and any waiting
                // location is thrown away.
                if (pattern.Location != Point2d.Zero)
                {
                    pattern = pattern.With(location: Point2d.Zero);
                }

                this._locationForNewPattern = Point2d.Zero;
            }

            // The new pattern becomes the selection in the project editor.
            CurrentDocument.ProjectEditor.AddPattern(pattern, new AddPatternReport(pattern), NewItemSelectionAction.SelectNew);

            // ZoomAll is queued at Background priority on the project editor's dispatcher, so it
            // runs after higher-priority work has been done.
            CurrentDocument.ProjectEditor.Dispatcher.BeginInvoke(new System.Action(()
                                                                 =>
                                                                 {
                                                                     this.CurrentDocument.ProjectEditor.ZoomAll();
                                                                 }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Writes the editable pattern back to the project. Returns the saved pattern, or the
        /// original if removing an emptied pattern failed, or null when nothing was written.
        /// </summary>
        private Pattern SaveEditablePatternToProject()
        {
            if (CurrentDocument == null)
            {
                return null;
            }

            // With saving turned off, only SaveChangesRequested is raised and the project is left
            // unchanged.
            if (!this.SaveChangesOnHiding)
            {
                this.SaveChangesRequested?.Invoke(this, EventArgs.Empty);

                return null;
            }

            // A pattern with no entities counts as a deletion of the original. When the removal
            // succeeds, nothing is returned. When it fails, the original is returned.
            if (this.EditorWindowContext.EditablePattern.Entities.Count == 0)
            {
                if (this.CurrentDocument.ProjectEditor.RemovePattern(this.EditorWindowContext.OriginalPattern))
                {
                    return null;
                }

                return this.EditorWindowContext.OriginalPattern;
            }

            var item = this.EditorWindowContext.PatternCollectionManager.GetItem(this.EditorWindowContext.EditablePattern);

            // An item with no changes is skipped unless the editor was opened from recovery. A
            // pattern with no collection item is always saved.
            if (item is not null && !item.HasChanges && !this._isShowingFromRecovery)
            {
                return null;
            }

            // The pattern is moved so that its bounds center sits at the origin before it goes
            // back to the project. For example, bounds centered at (12, -4) give an offset of
            // (-12, 4). The centre is kept as the entities' place on the background photo, so the
            // editor puts them back there next time.
            var offset = -this.EditorWindowContext.EditablePattern.GetBounds().Center;
            var originalPattern = this.EditorWindowContext.OriginalPattern;
            Pattern newPattern = this.EditorWindowContext.EditablePattern
                                     .With(entityBackgroundPhotoLocation: -offset)
                                     .CenterEntities(false, false);

            // A PersistentId that is not yet in the project means a new pattern, which is placed
            // and added. Otherwise the stored pattern is replaced, with a report that carries the
            // editor's undo/redo manager.
            if (!this.CurrentDocument.Project.Patterns.Any(p => p.PersistentId == this.EditorWindowContext.EditablePattern.PersistentId))
            {
                this.AddPatternToProject(ref newPattern);
            }
            else
            {
                var report = new EditPatternReport(
                    this.EditorWindowContext.PatternEditor.UndoRedoManager,
                    originalPattern,
                    newPattern);

                this.CurrentDocument.ProjectEditor.ReplacePattern(originalPattern,
                                                                  newPattern,
                                                                  report);
            }

            return newPattern;
        }

        /// <summary>
        /// Saves the current pattern and passes it back through e.FinalPattern. It then updates the
        /// matching collection item and loads the next pattern into the editor, all without hiding
        /// the window.
        /// </summary>
        private void FinalizeEditByAcceptingChanges(FinalizeEditRequestedEventArgs e)
        {
            e.FinalPattern = this.SaveEditablePatternToProject();

            // When the saved pattern References the original, the method stops here. The
            // collection and the loaded pattern are left as they are.
            if (e.FinalPattern is not null && e.FinalPattern.References(this.EditorWindowContext.OriginalPattern))
            {
                return;
            }

            if (e.FinalPattern is not null)
            {
                // The collection item is swapped for one that wraps the saved pattern and keeps
                // its new and selected flags. Without an item, the method stops.
                var item = this.EditorWindowContext.PatternCollectionManager.GetItem(e.FinalPattern);

                if (item is null)
                {
                    return;
                }

                var newItem = new PatternCollectionItem(this.EditorWindowContext.PatternCollectionManager,
                                                        this.EditorWindowContext,
                                                        e.FinalPattern,
                                                        item.IsNewPattern,
                                                        item.IsSelected);

                this.EditorWindowContext.PatternCollectionManager.ReplaceItem(item, newItem);
            }

            // The next pattern to edit is the one the user picked next, if any, otherwise the
            // just-saved pattern. It is then looked up again in the project by id, so editing
            // continues on the project's own instance and not on a stale copy. A new blank pattern
            // is not in the project yet and is edited as it is.
            Pattern p = this.EditorWindowContext.PatternCollectionManager.NextSelectedItem?.Configuration.Pattern ?? e.FinalPattern;

            if (p is null)
            {
                return;
            }

            // A pattern that is not found in the project and is not a new blank one ends the
            // method with nothing reloaded.
            p = this.CurrentDocument.ProjectDefinition.Project.Patterns.FirstOrDefault(pat => pat.PersistentId == p.PersistentId)
                ?? (this.EditorWindowContext.PatternCollectionManager.NextSelectedItem is { IsNewPattern: true } ? p : null);

            if (p is null)
            {
                return;
            }

            // When the same pattern is reloaded, isNewSelection is false.
            var isNewSelection = this.EditorWindowContext.EditablePattern.PersistentId != p.PersistentId;

            this.EditorWindowContext.ClearPattern();
            this.EditorWindowContext.SetPattern(null, p, null, isNewSelection);
        }

        /// <summary>
        /// The save must come before HideWindow, which clears the editable pattern. The save's
        /// result is not used.
        /// </summary>
        private void FinalizeEditByAcceptingChangesAndHidingWindow()
        {
            this.SaveEditablePatternToProject();

            this.HideWindow();
        }

        /// <summary>
        /// Drops the current edits and moves to the next selected pattern in the collection. If
        /// none is selected, only the previous item's change flag is reset and the current pattern
        /// stays loaded.
        /// </summary>
        private void FinalizeEditByCancelingChanges()
        {
            if (this.EditorWindowContext.PatternCollectionManager.PreviousSelectedItem is not null)
            {
                // The previous item is marked unchanged so that its discarded edits no longer
                // count as changes.
                this.EditorWindowContext.PatternCollectionManager.PreviousSelectedItem.HasChanges = false;
            }

            var n = this.EditorWindowContext.PatternCollectionManager.NextSelectedItem;

            if (n is null)
            {
                return;
            }

            this.EditorWindowContext.ClearPattern();
            this.EditorWindowContext.SetPattern(null, n.Configuration.Pattern, null, true);

            // The editing tool is set up again for the freshly loaded pattern.
            this.EditorWindowContext.ReinitializeEditingTool();
        }

        private void FinalizeEditByCancelingChangesAndHidingWindow()
        {
            // The window hides only when the dialog returns true. The dialog is given the
            // undo/redo manager.
            if (CancelConfirmationDialog.Show(this.EditorWindow, this.EditorWindowContext.PatternEditor.UndoRedoManager))
            {
                this.HideWindow();
            }
        }

        #region EditorWindowContext event handlers

        /// <summary>
        /// Option values not listed here are ignored.
        /// </summary>
        private void EditorWindowContext_FinalizeEditRequested(object sender, FinalizeEditRequestedEventArgs e)
        {
            switch (e.Option)
            {
                case FinalizeEditOption.AcceptChanges:
                    this.FinalizeEditByAcceptingChanges(e);
                    break;

                case FinalizeEditOption.AcceptChangesAndHideWindow:
                    this.FinalizeEditByAcceptingChangesAndHidingWindow();
                    break;

                case FinalizeEditOption.CancelChanges:
                    this.FinalizeEditByCancelingChanges();
                    break;

                case FinalizeEditOption.CancelChangesAndHideWindow:
                    this.FinalizeEditByCancelingChangesAndHidingWindow();
                    break;
            }
        }

        private void EditorWindowContext_GetPatternRequested(object sender, GetPatternRequestedEventArgs e)
        {
            // Null when no document is open or when no pattern has that id.
            e.Result = this.CurrentDocument?.Project.Patterns.FirstOrDefault(p => p.PersistentId == e.PatternId);
        }

        private void EditorWindowContext_RemovePatternRequested(object sender, RemovePatternRequestedEventArgs e)
        {
            // Reports false when there is no document.
            e.Result = this.CurrentDocument?.ProjectEditor.RemovePattern(e.Pattern) ?? false;
        }

        private void EditorWindowContext_ReplacePatternRequested(object sender, ReplacePatternEventArgs e)
        {
            // The pattern being replaced is looked up by id in the project. An unknown id, or no
            // document, does nothing.
            Pattern originalPattern = this.CurrentDocument?.Project.Patterns.FirstOrDefault(p => p.PersistentId == e.PatternId);

            if (originalPattern is null)
            {
                return;
            }

            this.CurrentDocument?.ProjectEditor.ReplacePattern(originalPattern, e.Pattern, e.Report);
            // The collection item for the replaced pattern is updated, so the editor's list keeps
            // showing what the project holds.
            var item = this.EditorWindowContext.PatternCollectionManager.GetItem(originalPattern);

            if (item is null)
            {
                return;
            }

            var newItem = new PatternCollectionItem(this.EditorWindowContext.PatternCollectionManager,
                                                    this.EditorWindowContext,
                                                    e.Pattern,
                                                    item.IsNewPattern,
                                                    item.IsSelected);

            this.EditorWindowContext.PatternCollectionManager.ReplaceItem(item, newItem);
        }

        private void EditorWindowContext_AddPatternToProjectRequested(object sender, AddPatternToProjectEventArgs e)
        {
            // Goes through a local because a property cannot be passed by ref. The placed pattern
            // is then copied back to the event args.
            var p = e.Pattern;
            this.AddPatternToProject(ref p);
            e.Pattern = p;
        }

        #endregion

        #region EditorWindow event handlers

        /// <summary>
        /// Unless the application is closing, a close is cancelled and turned into a hide, so the
        /// single window is reused.
        /// </summary>
        private void EditorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.IsApplicationClosing)
            {
                return;
            }

            e.Cancel = true;
            this.HideWindow();
        }

        /// <summary>
        /// Runs only after a close that was allowed, which happens when IsApplicationClosing is
        /// true. It detaches the finalize request and the window events and cleans up the context.
        /// </summary>
        private void EditorWindow_Closed(object sender, EventArgs e)
        {
            this.EditorWindowContext.FinalizeEditRequested -= this.EditorWindowContext_FinalizeEditRequested;
            this.EditorWindowContext.Cleanup();

            this.EditorWindow.Closing -= this.EditorWindow_Closing;
            this.EditorWindow.Closed -= this.EditorWindow_Closed;
            this.EditorWindow.StateChanged -= this.EditorWindow_StateChanged;
        }

        /// <summary>
        /// The main window follows the editor. Minimizing the editor minimizes the main window, and
        /// restoring it sets the main window back to the state taken at ShowWindow. Maximizing only
        /// activates the editor.
        /// </summary>
        private void EditorWindow_StateChanged(object sender, EventArgs e)
        {
            switch (this.EditorWindow.WindowState)
            {
                case WindowState.Normal:
                    Composition.ApplicationContainer.MainWindow.WindowState = this._mainWindowState;
                    this.EditorWindow.Activate();
                    break;

                case WindowState.Minimized:
                    Composition.ApplicationContainer.MainWindow.WindowState = WindowState.Minimized;
                    this.EditorWindow.Activate();
                    break;

                case WindowState.Maximized:
                    this.EditorWindow.Activate();
                    break;

                default:
                    // WindowState has only the three values above, so this throw covers only
                    // undefined values.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        /// <summary>
        /// Restoring the main window also restores a minimized editor. That change in turn fires
        /// EditorWindow_StateChanged with Normal.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (((Window)sender).WindowState != WindowState.Minimized && this.EditorWindow.WindowState == WindowState.Minimized)
            {
                this.EditorWindow.WindowState = WindowState.Normal;
                this.EditorWindow.Activate();
            }
        }

        /// <summary>
        /// The hovered pattern wins only when it is also selected. Otherwise the first selected
        /// pattern is used. Views other than the project and nest editors give null.
        /// </summary>
        private static Pattern GetPatternFromActiveView(ProjectDocument document)
        {
            switch (document.ActiveView)
            {
                case ProjectEditor: {
                    Pattern hoveredPattern = document.ProjectEditor.HitTester.Test(document.ProjectEditor.InputEventManager.TrackedPoint).FirstOrDefault();

                    if (hoveredPattern is not null && document.ProjectEditor.Patterns[hoveredPattern].IsSelected)
                    {
                        return hoveredPattern;
                    }

                    return document.ProjectEditor.Patterns.Selected.FirstOrDefault();
                }
                case NestEditor: {
                    Pattern hoveredPattern = document.NestEditor.HitTester.Test(document.NestEditor.InputEventManager.TrackedPoint).FirstOrDefault()?.Source;

                    // Nest copies are matched to the hovered pattern by their source's
                    // PersistentId.
                    if (hoveredPattern is not null && document.NestEditor.CurrentCopies.Selected.Any(c => c.Source.PersistentId == hoveredPattern.PersistentId))
                    {
                        return hoveredPattern;
                    }

                    return document.NestEditor.CurrentCopies.Selected.FirstOrDefault()?.Source;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the middle of the canvas control to canvas coordinates. For example, an 800 ×
        /// 600 canvas converts the point (400, 300).
        /// </summary>
        private static Point2d GetCenterCanvasPointInProjectEditor(ProjectDocument document)
        {
            return document.ProjectEditor.Canvas
                           .Viewer
                           .GetCanvasPoint(new SharpDX.Vector2(
                                               (float)document.ProjectEditor.Canvas.ActualWidth / 2,
                                               (float)document.ProjectEditor.Canvas.ActualHeight / 2))
                           .ToPoint2d();
        }

        /// <summary>
        /// The local handler unsubscribes itself before anything else, so it runs only for the next
        /// change of active document. It then opens the editor on a new pattern.
        /// </summary>
        private void StartNewDocument()
        {
            this._documentManager.ActiveDocumentChanged += NewDocumentCreated;
            this._documentManager.RequestNewDocument();

            void NewDocumentCreated(object sender, EventArgs e)
            {
                this._documentManager.ActiveDocumentChanged -= NewDocumentCreated;

                ProjectDocument document = this.GetActiveProjectDocument();

                if (document is not null)
                {
                    this.ShowWindow(document.Project.Patterns, null);
                }
            }
        }

        #region Edit patterns

        /// <summary>
        /// Gets the command that edits a pattern.
        /// </summary>
        public RelayCommand<Point?> EditPatternCommand =>
            this._editPatternCommand ?? (this._editPatternCommand = new RelayCommand<Point?>(this.EditPattern, this.CanEditPattern));
        private RelayCommand<Point?> _editPatternCommand;

        /// <summary>
        /// Edits a pattern, either based on the document view where the edit command wants to take place or just a new pattern window.
        /// </summary>
        private void EditPattern(Point? point)
        {
            // Checked again because EditSelectedPattern calls this directly, not through the
            // command's CanExecute.
            if (!CanEditPattern(point))
            {
                return;
            }

            ProjectDocument document = this.GetActiveProjectDocument();

            if (document is null)
            {
                // With no project document open, a new document is requested and the editor opens
                // once it becomes active.
                this.StartNewDocument();
                return;
            }

            Pattern pattern = GetPatternFromActiveView(document);

            if (pattern is null)
            {
                // With no pattern to edit, the new pattern's location comes from the given screen
                // point. Without a point, the centre of the canvas is used.
                this._locationForNewPattern = point is not null
                                                  ? document.ProjectEditor.Canvas
                                                            .Viewer
                                                            .GetCanvasPoint(point.Value.ToVector2())
                                                            .ToPoint2d()
                                                  : GetCenterCanvasPointInProjectEditor(document);
            }
            else
            {
                this._locationForNewPattern = Point2d.Zero;
            }

            // If the dialog returns false, editing is abandoned. The location set above stays
            // waiting.
            if (!TemplateEditingConfirmationDialog.Show(document, pattern))
            {
                return;
            }

            this.ShowWindow(document.Project.Patterns, pattern);
        }

        /// <summary>
        /// Needs the editing permission. With no document open, editing is allowed because a new
        /// document will be created. An open document must be a ProjectDocument in ProjectEditing
        /// mode.
        /// </summary>
        private bool CanEditPattern(Point? point)
        {
            if (AppSettings.Default.PermissionSettings.AllowEditingPatterns)
            {
                if (_documentManager.ActiveDocument is not null)
                {
                    return _documentManager.ActiveDocument is ProjectDocument { EditingMode: Quaneren.PatternSmith.ProjectEditing.EditingMode.ProjectEditing };
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the command that edits the currently selected pattern.
        /// </summary>
        public RelayCommand EditSelectedPatternCommand => this._editSelectedPatternCommand ??
                                                          (this._editSelectedPatternCommand = new RelayCommand(this.EditSelectedPattern, this.CanEditSelectedPattern));
        private RelayCommand _editSelectedPatternCommand;

        /// <summary>
        /// Edits a currently selected pattern or just a new pattern.
        /// </summary>
        private void EditSelectedPattern()
        {
            this.EditPattern(null);
        }

        private bool CanEditSelectedPattern()
        {
            return CanEditPattern(null);
        }

        /// <summary>
        /// Gets the command that shows this pattern editor.
        /// </summary>
        public RelayCommand ShowWindowCommand => this._showWindowCommand ?? (this._showWindowCommand = new RelayCommand(this.ShowWindow, this.CanShowWindow));
        private RelayCommand _showWindowCommand;

        /// <summary>
        /// Always opens the editor on a new pattern, which will be placed at the centre of the
        /// project canvas.
        /// </summary>
        private void ShowWindow()
        {
            if (!CanShowWindow())
            {
                return;
            }

            ProjectDocument document = this.GetActiveProjectDocument();

            if (document is null)
            {
                this.StartNewDocument();
                return;
            }

            this._locationForNewPattern = GetCenterCanvasPointInProjectEditor(document);

            this.ShowWindow(document.Project.Patterns, null);
        }

        private bool CanShowWindow()
        {
            if (AppSettings.Default.PermissionSettings.AllowEditingPatterns)
            {
                if (_documentManager.ActiveDocument is not null)
                {
                    return _documentManager.ActiveDocument is ProjectDocument { EditingMode: Quaneren.PatternSmith.ProjectEditing.EditingMode.ProjectEditing };
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reopens the editor with recovered entities. It checks only the permission, not the
        /// document's editing mode. Guid.Empty, or an id that is not found, creates a new pattern.
        /// </summary>
        public void ShowWithRecovery(ProjectDocument document, Guid patternId, EntityCollection entities, BackgroundPhoto backgroundPhoto = null)
        {
            if (!AppSettings.Default.PermissionSettings.AllowEditingPatterns)
            {
                return;
            }

            Pattern pattern = patternId == Guid.Empty ? null : document.Project.Patterns.FirstOrDefault(p => p.PersistentId == patternId);

            // For an existing pattern, the location comes from passing its Location through
            // GetCanvasPoint. Otherwise the canvas centre is used.
            this._locationForNewPattern = (pattern is not null ? document.ProjectEditor.Canvas.Viewer.GetCanvasPoint(pattern.Location.ToVector2()).ToPoint2d() : GetCenterCanvasPointInProjectEditor(document));

            Pattern outgoing;

            if (pattern is null)
            {
                // A new pattern gets a fresh id, which means it is added to the project when it is
                // first saved.
                outgoing = new Pattern(entities, Guid.NewGuid(), PerimeterType.Box, PerimeterOptions.Everything, new PatternConstraintContainer(), null, null, null);
            }
            else
            {
                // The recovered pattern is passed as the recovery pattern, so the editor opens it in
                // place of the stored one.
                outgoing = pattern.With(entities: entities);
            }

            var incoming = outgoing;
            // The stored pattern, which may be null, and the recovered one are both passed. The
            // recovery flag makes the first save write the pattern even without further edits.
            this.ShowWindow(document.Project.Patterns, pattern, incoming, backgroundPhoto, true);
        }

        #endregion
    }
}
