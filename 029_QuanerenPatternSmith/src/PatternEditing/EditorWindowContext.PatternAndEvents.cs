/*
 * Keeps the editor window's current editing tool, loads patterns into the editor through the
 * undo/redo manager, and keeps bindings and commands current as the editor changes. Setting
 * EditingToolType is how tools are switched: it cleans up the old tool, builds a new one by
 * reflection from PatternEditor, and updates the tool's ribbon group. SetPattern wraps
 * SetPatternAction in a single undoable action; that action normalizes a clone of the pattern and
 * rebuilds the editor's caches, visuals, search and tool. Pattern lookup, removal and replacement
 * are passed out to subscribers through events. The remaining handlers refresh property
 * notifications, can-execute states and the collection's change flags.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Searching;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.PatternSmith.Help;
using Quaneren.PatternSmith.Composition;
using Unity;
using PlottingToolItem = Quaneren.Presentation.Pattern.PlottingToolItem;

namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource, IPlottingToolCollectionSource,
                                       IUniformPatternImageDataSource, IFocusableContentHost, IScrollIntoViewDataContext,
                                       IServiceProvider
    {
        #region Properties

        /// <summary>
        /// Converts the last canvas position from native units with the configured length converter
        /// and formats it for the current culture; _currentCoordinates is updated by
        /// InputEventManager_CanvasCoordinatesChanged, which also raises this property.
        /// </summary>
        public string CurrentCoordinates =>
            $"{Quaneren.Presentation.Core.Properties.Resources.XColonLabel} {AppSettings.Default.LengthConverter.FromNative(_currentCoordinates.X).ToString(LengthUnitsConverter.GetFormat(), CultureInfo.CurrentCulture)} " +
            $"{Quaneren.Presentation.Core.Properties.Resources.YColonLabel} {AppSettings.Default.LengthConverter.FromNative(_currentCoordinates.Y).ToString(LengthUnitsConverter.GetFormat(), CultureInfo.CurrentCulture)}";

        /// <summary>
        /// The setter is private; outside code switches tools by assigning EditingToolType, which
        /// creates the instance and then assigns it here.
        /// </summary>
        public IEditingTool EditingTool
        {
            get { return this._editingTool; }
            private set
            {
                // When References reports that the current tool matches value, nothing changes:
                // events are not re-registered and no notification is raised.
                if (this._editingTool.References(value))
                {
                    return;
                }

                // Handlers are detached from the outgoing tool before the field changes and
                // attached to the incoming one after, so only the current tool stays wired.
                RegisterEditingToolEvents(this._editingTool, false);
                Set(() => EditingTool, ref this._editingTool, value);
                RegisterEditingToolEvents(value, true);
                // EditingToolType is derived from EditingTool, so it must be re-raised whenever
                // the instance changes.
                RaisePropertyChanged(() => EditingToolType);
            }
        }

        /// <summary>
        /// The getter reports the runtime type of the current tool; the setter creates a new
        /// instance of the given type, even when it equals the current type.
        /// </summary>
        public Type EditingToolType
        {
            get
            {
                return EditingTool?.GetType();
            }
            set
            {
                // Tool switches are ignored while the editor is busy, unless its context menu is
                // open.
                if (!IsPatternEditorIdle && !IsPatternEditorContextMenuOpen)
                {
                    return;
                }

                // The previous group is captured so both the old and the new ribbon group can
                // refresh at the end.
                var lastToolGroup = _activeEditingToolGroup;
                LastEditingToolType = EditingTool?.GetType();
                LastEditingToolName = EditingTool?.Name;

                // When leaving the selector with virtually selected interactive entities, the
                // properties/explorer command runs before the selector is cleaned up.
                if (LastEditingToolType == typeof(SelectorTool) && PatternEditor.EntityVisuals.VirtuallySelectedInteractive.Any())
                {
                    ViewPropertiesOrExplorerCommand.Execute(null);
                }

                // The old tool is cleaned up before its replacement is created and assigned.
                EditingTool?.Cleanup();
                EditingTool = CreateTool(value);
                RaisePropertyChanged(() => EditingToolType);
                RaisePropertyChanged(() => SelectAllNotchesVisibility);
                RaisePropertyChanged(() => CloseEditingToolVisibility);
                CloseEditingToolCommand.RaiseCanExecuteChanged();

                // The group containing the new type is made active, records the tool as current,
                // takes its image and refreshes; the previously active group refreshes too, so it
                // can drop its active state.
                _activeEditingToolGroup = GetEditingToolGroup(value);
                _activeEditingToolGroup.SetCurrentTool(value);
                _activeEditingToolGroup.SetImage(EditingTool.ImageName);
                _activeEditingToolGroup.RaiseProperty();
                lastToolGroup?.RaiseProperty();

                // The selector tool needs the side panel rebuilt for the current selection.
                if (EditingTool is SelectorTool)
                {
                    PatternEditor.RefreshPanelContent();
                }

                // Returns keyboard focus to the canvas after the ribbon interaction; the call is
                // skipped when there is no canvas.
                PatternEditor.Canvas?.Focus();
            }
        }

        /// <summary>
        /// Set only by the EditingToolType setter, just before the tool is replaced.
        /// </summary>
        public Type LastEditingToolType { get; set; }

        public string LastEditingToolName
        {
            get { return _lastEditingToolName; }
            set { Set(() => LastEditingToolName, ref _lastEditingToolName, value); }
        }

        /// <summary>
        /// Null when no tool is active.
        /// </summary>
        public ProfileManager ToolProfileManager => EditingTool?.ProfileManager;

        public bool IsToolProfilesEnabled => EditingTool != null;

        #endregion Properties

        #region Methods

        #region Private

        /// <summary>
        /// Applies one EditPatternUndoData to the editor. With no Pattern, a new pattern is made
        /// when adding patterns is allowed; otherwise the first supplied pattern is used, or
        /// nothing happens when the list is empty. An existing pattern is cloned, then repaired and
        /// normalized before the editor state is rebuilt.
        /// </summary>
        private void SetPatternAction(EditPatternUndoData data)
        {
            if (data.Pattern == null)
            {
                // Note that a pattern taken from data.Patterns in this branch does not go through
                // the repair and normalization steps of the other branch.
                var originalPattern = AppSettings.Default.PermissionSettings.AllowAddingPatterns
                    ? GetNewPattern(data.BackgroundPhoto)
                    : data.Patterns.Count > 0 ? data.Patterns[0] : null;
                OriginalPattern = originalPattern;
                if (OriginalPattern == null)
                {
                    // With no pattern to open, the editor keeps its previous state and nothing
                    // below runs.
                    return;
                }
                // Editing happens on the clone, while OriginalPattern keeps the pattern as
                // supplied.
                EditablePattern = OriginalPattern.Clone();
            }
            else
            {
                OriginalPattern = data.Pattern;
                EditablePattern = OriginalPattern.Clone();

                if (data.BackgroundPhoto != null)
                {
                    // With returns a new pattern, so the result must be assigned back.
                    EditablePattern = EditablePattern.With(backgroundPhoto: data.BackgroundPhoto);
                }

                // The flag reports whether anything was removed or repaired; the entity list is
                // only replaced when it is set.
                var (flag, entities) = EditablePattern.Entities.RemoveOrRepairInvalidEntities();
                if (flag)
                {
                    EditablePattern = EditablePattern.With(entities: entities);
                }
                // These normalization calls act on EditablePattern directly and their results are
                // not assigned.
                EditablePattern.ApplyLocalOriginToEntities();
                EditablePattern.CheckForDuplicatePersistentIds();
                EditablePattern.EnforceCounterClockwisePerimeter();
                EditablePattern.MatchSeamStylesInPerimeterAndPaths();
                EditablePattern.ReplaceUnsupportedSeamStyles();
            }

            // Recovery patterns skip PositionEntitiesOnBackgroundPhoto.
            if (!data.IsRecoveryPattern)
            {
                // ensure non-recovery patterns are properly aligned
                EditablePattern.PositionEntitiesOnBackgroundPhoto();
            }

            // only create 1 PlottingToolItem per tool, and filter out items with invalid process types
            PlottingToolItems = ToolMap.OrderBy(p => p.Value.Name).Where(p => p.Value != null).Select(p => new PlottingToolItem(this, p.Key, p.Value)).ToList().AsReadOnly();

            // Clear out the cache data and build it up again. Needs to be calculated after the whole pattern has been read in.
            // Required to clear out the cached counts since the entities list may be the same even after an edit.)
            PatternEditor.ClearRelicEntities();
            // The caches are rebuilt from the new EditablePattern; every entity starts unselected.
            PatternEditor.EntityGroupResult = EditablePattern.GetGroupedEntities();
            // ToDictionary throws when two entities share a PersistentId.
            PatternEditor.EntitySelectionStates = EditablePattern.Entities.ToDictionary(e => e.PersistentId, _ => false);
            PatternEditor.BackgroundPhotoEditor.InitializeFromPattern();
            // Guides are restored per pattern, keyed by its PersistentId.
            PatternEditor.Guides.RestoreCollection(EditablePattern.PersistentId);
            PatternEditor.SelectionAssistant.Reset();
            ElementExplorer.ClearCollection();

            // Without a render target the canvas cannot draw yet, so the visual rebuild waits for
            // the editor's ChangesCompleted event via PatternEditor_InitializationCompleted;
            // otherwise visuals are rebuilt now, zooming to fit when requested.
            if (PatternEditor.Canvas?.RenderTarget == null)
            {
                PatternEditor.ChangesCompleted += PatternEditor_InitializationCompleted;
            }
            else
            {
                PatternEditor.RebuildVisuals(data.IsZoomingAll);
            }

            LoadSeamPresets();

            // recreate search
            SearchElements = new SearchElements(PatternEditor);

            // load the pattern collection
            if (!PatternCollectionManager.Collection.Any())
            {
                // The collection is built only while it is empty, so later undo/redo of a pattern
                // load does not rebuild it; the last argument is true for a new pattern.
                PatternCollectionManager.Build(data.Patterns, OriginalPattern, data.Pattern == null);
            }

            // Recreates the active tool so it starts against the newly loaded pattern.
            ReinitializeEditingTool();

            // force update all of the properties
            RaiseAllProperties();
        }

        /// <summary>
        /// Either sets new pattern if pattern is null, or edits during pattern load activity.
        /// </summary>
        public void SetPattern(IEnumerable<Quaneren.Core.Pattern> patterns, Quaneren.Core.Pattern pattern, Quaneren.Core.Imaging.BackgroundPhoto backgroundPhoto, bool isZoomingAll)
        {
            // ToolMap must be assigned first, because SetPatternAction builds PlottingToolItems
            // from it.
            if (ToolMap == null)
            {
                throw new InvalidOperationException("Can not set the current pattern in the editor, the tool map is null and needs to be set first.");
            }

            // originalData carries no pattern, so applying it through SetPatternAction takes the
            // new-pattern branch.
            var originalData = new EditPatternUndoData();
            var newData = new EditPatternUndoData(patterns, pattern, backgroundPhoto, false, isZoomingAll);

            // For example, a pattern named Sleeve gives EditPatternWithName formatted with Sleeve;
            // a null pattern gives NewPattern, and an empty name gives EditPatternWithoutName.
            var operationName = pattern == null ? Properties.Resources.NewPattern
                                               : !string.IsNullOrEmpty(pattern.Name) ? string.Format(Properties.Resources.EditPatternWithName, pattern.Name)
                                                                                    : Properties.Resources.EditPatternWithoutName;

            // New patterns report the New image and the NewPattern text as details; existing ones
            // report Editor and their PersistentId.
            var report = new PrimeReport(operationName, string.Empty, imageName: pattern != null ? "Editor" : "New",
                    details: pattern?.PersistentId.ToString() ?? Properties.Resources.NewPattern);

            // The load is recorded as one undoable step, with SetPatternAction as the callback
            // applied with these data objects.
            PatternEditor.UndoRedoManager.SingleAction(originalData, newData, SetPatternAction, report);
        }

        #endregion

        /// <summary>
        /// Reassigns the current type to EditingToolType, which runs the full switch: cleanup, a
        /// new instance, and a group refresh. It does nothing when no tool is set, and the setter
        /// ignores it while the editor is busy.
        /// </summary>
        public void ReinitializeEditingTool()
        {
            if (this.EditingTool != null)
            {
                this.EditingToolType = this.EditingTool.GetType();
            }
        }

        #region IScrollIntoViewDataContext

        public event EventHandler<ScrollIntoViewEventArgs> RequestBringIntoView;

        /// <summary>
        /// Asks the view to scroll to the first selected collection item. The request is queued at
        /// Background priority, so it runs after the dispatcher's higher-priority work, such as
        /// layout.
        /// </summary>
        public void ScrollToSelectedPattern()
        {
            var item = PatternCollectionManager.Collection.FirstOrDefault(i => i.IsSelected);
            if (item == null)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new System.Action(() => RequestBringIntoView?.Invoke(this, new ScrollIntoViewEventArgs(item))), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand ScrollToSelectedPatternCommand
        {
            get { return this._scrollToSelectedPatternCommand ?? (this._scrollToSelectedPatternCommand = new RelayCommand(ScrollToSelectedPattern)); }
        }

        #endregion IScrollIntoViewDataContext

        #region IPlottingToolCollectionSource

        public event EventHandler<GetPatternRequestedEventArgs> GetPatternRequested;

        /// <summary>
        /// Resolves a pattern through subscribers: a handler stores the answer in e.Result. With no
        /// subscriber, whatever Result the args start with is returned.
        /// </summary>
        public Quaneren.Core.Pattern GetPattern(Guid patternId)
        {
            var e = new GetPatternRequestedEventArgs(patternId);
            GetPatternRequested?.Invoke(this, e);
            return e.Result;
        }

        public event EventHandler<RemovePatternRequestedEventArgs> RemovePatternRequested;

        /// <summary>
        /// Returns e.Result after the handlers run, so the outcome depends entirely on the
        /// subscriber.
        /// </summary>
        public bool RemovePattern(Quaneren.Core.Pattern pattern)
        {
            var e = new RemovePatternRequestedEventArgs(pattern);
            RemovePatternRequested?.Invoke(this, e);

            return e.Result;
        }

        public event EventHandler<ReplacePatternEventArgs> ReplacePatternRequested;

        /// <summary>
        /// Notification only: no result comes back, and nothing happens without a subscriber.
        /// </summary>
        public void ReplacePattern(Guid oldPatternId, Quaneren.Core.Pattern newPattern, OperationReport report)
        {
            ReplacePatternRequested?.Invoke(this, new ReplacePatternEventArgs(oldPatternId, newPattern, report));
        }

        #endregion

        #region ISettingsSource Events

        /// <summary>
        /// When moving between the imperial and metric systems, the grid spacing resets to 1 for
        /// imperial or DefaultGridSpacingForMetric for metric. Within one system the value stays as
        /// it is and is only re-raised, so its display follows the new units.
        /// </summary>
        private void SettingsSource_LengthUnitsChanged(object sender, LengthUnitsChangedEventArgs e)
        {
            // Convert to new grid cell spacing, if changing systems of units
            if (e.IsChangingSystemOfUnits)
            {
                GridCellSpacing = e.IsNewUnitsImperial ? 1 : DefaultGridSpacingForMetric;
            }
            else
            {
                RaisePropertyChanged(() => GridCellSpacing);
            }

            RefreshGridProperties();
        }

        #endregion

        #region Models Events

        /// <summary>
        /// The theme event may arrive off the UI thread, so the refresh is posted to the
        /// application dispatcher. Each tool group reloads its image, and the help items of the
        /// current tool re-raise their properties.
        /// </summary>
        private void UniformThemeManager_CurrentThemeChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                foreach (var tg in _editingToolGroups)
                {
                    tg.SetImage();
                }

                EditingTool?.HelpTextItems.OfType<HelpTextItem>().ForEach(i => i.RaiseProperties());
            }), DispatcherPriority.Normal, null);
        }

        #endregion

        #region View Events

        /// <summary>
        /// One-shot handler: it unsubscribes itself so that later Loaded events do not reset the
        /// tool.
        /// </summary>
        private void PatternEditor_Loaded(object sender, RoutedEventArgs e)
        {
            PatternEditor.Loaded -= PatternEditor_Loaded;

            // It's too soon to actually zoom, so let InputEvents_Initialized happen first.
            IsSelectorActive = true;
        }

        /// <summary>
        /// Editor state changes affect the key-tip shortcuts and whether Done and Save are allowed.
        /// </summary>
        private void PatternEditor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            this.RaisePropertyChanged(() => KeyTipModeShortcuts);
            DoneCommand.RaiseCanExecuteChanged();
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// When nothing is selected, the snap-limit warning backing field is collapsed directly;
        /// the general notification below refreshes the bindings.
        /// </summary>
        private void PatternEditor_SelectedChanged(object sender, EventArgs e)
        {
            if (!PatternEditor.EntityVisuals.SelectedInteractive.Any())
            {
                if (_snapLimitWarningVisibility != Visibility.Collapsed)
                {
                    _snapLimitWarningVisibility = Visibility.Collapsed;
                }
            }

            RaisePropertyChanged();

            // Sync plotting tools.
            RefreshPlottingToolSelection();

            ViewPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Mirrors the editor's panel content; the select-all-notches visibility depends on it, so
        /// it is re-raised.
        /// </summary>
        private void PatternEditor_PanelContentChanged(object sender, PanelContentEventArgs e)
        {
            PanelContent = e.Content;
            RaisePropertyChanged(() => SelectAllNotchesVisibility);
        }

        /// <summary>
        /// On the initial request the pattern's HasChanges flag is left alone. Otherwise it is set
        /// when the undo/redo manager's DataModelChangeCount is non-zero, so a count of 0 clears
        /// it.
        /// </summary>
        private void PatternEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            ViewPropertiesOrExplorerCommand.RaiseCanExecuteChanged();
            if (!e.IsInitialRequested)
            {
                var item = PatternCollectionManager.GetItem(this.EditablePattern);
                if (item != null)
                {
                    item.HasChanges = PatternEditor.UndoRedoManager.DataModelChangeCount != 0;
                }
            }

            SaveCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged();
        }

        #endregion

        #region InputEvents Events

        /// <summary>
        /// Stores the raw position in native units; conversion and formatting happen in
        /// CurrentCoordinates.
        /// </summary>
        private void InputEventManager_CanvasCoordinatesChanged(object sender, MouseCoordinateChangedEventArgs e)
        {
            _currentCoordinates = e.Position;
            RaisePropertyChanged(() => CurrentCoordinates);
        }

        #endregion

        #region UndoRedoManager Events

        /// <summary>
        /// Redo can change the perimeter flags, the notch visibility and whether saving is allowed,
        /// so all of them are refreshed.
        /// </summary>
        private void UndoRedoManager_Redid(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsPerimeterExcludingMarkingTools);
            RaisePropertyChanged(() => IsPerimeterExcludingReferenceTools);
            RaisePropertyChanged(() => SelectAllNotchesVisibility);
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same refresh as after a redo, since undo can change the same state.
        /// </summary>
        private void UndoRedoManager_Undid(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsPerimeterExcludingMarkingTools);
            RaisePropertyChanged(() => IsPerimeterExcludingReferenceTools);
            RaisePropertyChanged(() => SelectAllNotchesVisibility);
            SaveCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region UndoRedoManager Events

        /// <summary>
        /// Same HasChanges rule as in PatternEditor_ChangesCompleted, applied whenever the change
        /// count updates, with no initial-request check.
        /// </summary>
        private void UndoRedoManager_DataModelChangeCountUpdated(object sender, EventArgs e)
        {
            var item = PatternCollectionManager.GetItem(this.EditablePattern);
            if (item != null)
            {
                item.HasChanges = PatternEditor.UndoRedoManager.DataModelChangeCount != 0;
            }
        }

        #endregion

        /// <summary>
        /// Builds a tool by reflection and returns null for a null type. The type needs a public
        /// constructor taking exactly one IEditor, which receives PatternEditor. The result is cast
        /// to EditingTool, so any other type fails the cast.
        /// </summary>
        private EditingTool CreateTool(Type type)
        {
            if (type == null)
            {
                return null;
            }

            var ctor = type.GetConstructor(new[] { typeof(IEditor) });
            if (ctor == null || ctor.DeclaringType == null)
            {
                throw new InvalidOperationException("Failed to initialize editing tool, missing constructor with one parameter of IEditor type.");
            }

            // Invoke the constructor
            return (EditingTool)ctor.Invoke(new object[] { PatternEditor });
        }

        /// <summary>
        /// Intentionally empty; tool-profile key events are ignored here.
        /// </summary>
        public void OnToolProfileKeyEvent(KeyEventArgs e) { }

        #region Events

        /// <summary>
        /// Static handler: after an unlock, the activation properties of the main window's Help are
        /// refreshed so its bindings update.
        /// </summary>
        private static void Activation_UnlockApplied(object sender, EventArgs e)
        {
            ((MainWindowContext)ApplicationContainer.MainWindow.DataContext).Help.Activation.RaisePropertiesChanged();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Resolves the ribbon manager registered under the pattern-editing name in the Unity
        /// container, then builds Help from it and listens for unlocks.
        /// </summary>
        private void InitializeHelpAndActivation()
        {
            var ribbonManager = ApplicationContainer.Default.Resolve<RibbonManager>(ApplicationContainer.PatternEditingName);
            Help = new Help.Help(ribbonManager);
            Help.Activation.UnlockApplied += Activation_UnlockApplied;
        }

        #region Entity Editing Tools

        /// <summary>
        /// The first listed type becomes the group's initial tool, so types must not be empty, or
        /// First throws.
        /// </summary>
        private void InitializeEditingToolGroup(System.Action raisePropertyAction, Action<string> setImageAction, params ToolType[] types)
        {
            var group = new ToolGroup(types, types.First(), raisePropertyAction, setImageAction);
            _editingToolGroups.Add(group);
        }

        #endregion

        /// <summary>
        /// Returns null for a blank name; otherwise asks BindImageExtension for a 32 by 32 image,
        /// and the as cast yields null if the result is not an ImageSource.
        /// </summary>
        private ImageSource GetImage(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            return BindImageExtension.Get(name, 32, 32, this) as ImageSource;
        }

        #endregion

        #endregion Methods

    }
}
