/*
 * Drives the pattern editor window: it builds the PatternEditor, the element explorer, the pattern
 * collection manager and the grid color pickers, and it links them to the app settings and the
 * theme manager through events and data bindings. The constructor subscribes to editor, undo/redo,
 * input and settings events, and Cleanup detaches most of them again, then saves seam presets,
 * grid color presets and settings. The status-row properties are computed on each read from
 * EditablePattern and the editor's current selection. ClearPattern resets the editor, explorer and
 * undo history and replaces the working pattern with an empty one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Common.UI.About;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Exceptions;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.PartLibrary;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Help;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Tools;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Searching;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Unity;
using Unity.Resolution;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Path = System.IO.Path;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;


namespace Quaneren.PatternSmith.PatternEditing
{
    public partial class EditorWindowContext : ObservableObject, IPatternEditingSource, IToolInputSource,
        IPlottingToolCollectionSource, IUniformPatternImageDataSource, IFocusableContentHost,
        IScrollIntoViewDataContext, IServiceProvider
    {
        #region Fields

        private const double DefaultGridSpacingForImperial = 1.0;
        private const double DefaultGridSpacingForMetric = 0.3937008;
        private bool _isPanelContentSelected = true;
        private ToolGroup _activeEditingToolGroup;
        private readonly ToolGroupCollection _editingToolGroups = new ToolGroupCollection();
        private RelayCommand _scrollToSelectedPatternCommand;
        private System.Windows.Point _currentCoordinates;

        private ImageSource _createTextsImageSource;
        private ImageSource _createLinesImageSource;
        private ImageSource _createConicsImageSource;
        private ImageSource _createCurvesImageSource;
        private ImageSource _createPolygonsImageSource;
        private ImageSource _createNotchesImageSource;
        private ImageSource _editPointsImageSource;
        private ImageSource _editAlignImageSource;
        private ImageSource _actionDuplicateImageSource;
        private ImageSource _filletImageSource;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the editor and its satellites in dependency order. Tool groups are set up before
        /// the PatternEditor exists, and ElementExplorer and PatternCollectionManager come after it
        /// because they are handed the editor and this context. SettingsSource is
        /// AppSettings.Default, so it can be used from the first line.
        /// </summary>
        public EditorWindowContext()
        {
            this.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
            UniformThemeManager.CurrentThemeChanged += UniformThemeManager_CurrentThemeChanged;

            this.InitializeHelpAndActivation();
            this.InitializeEditingToolGroups();

            // EditingSource is set to this context, so the editor reads its pattern and tool data
            // through the interfaces this class implements.
            this.PatternEditor = new PatternEditor {EditingSource = this};
            this.PatternEditor.Loaded += this.PatternEditor_Loaded;
            this.PatternEditor.ChangesCompleted += this.PatternEditor_ChangesCompleted;
            this.PatternEditor.CurrentStateChanged += this.PatternEditor_CurrentStateChanged;
            this.PatternEditor.SelectedEntitiesChanged += this.PatternEditor_SelectedChanged;
            this.PatternEditor.PanelContentChanged += PatternEditor_PanelContentChanged;
            this.PatternEditor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
            this.PatternEditor.UndoRedoManager.Undid += UndoRedoManager_Undid;
            this.PatternEditor.UndoRedoManager.Redid += UndoRedoManager_Redid;
            this.PatternEditor.UndoRedoManager.DataModelChangeCountUpdated += UndoRedoManager_DataModelChangeCountUpdated;
            this.PatternEditor.RelicEntitiesChanged += this.PatternEditor_RelicEntitiesChanged;
            // The origin is hidden only when the grid is shown and the setting to hide the
            // centermark with the grid is on. For example, grid on with hiding on gives false,
            // while grid off gives true whatever the hiding setting is.
            this.PatternEditor.IsShowingOrigin = !this.SettingsSource.PatternEditorSettings.IsShowingGrid ||
                                                 !SettingsSource.PatternEditorSettings.IsHidingCentermarkWithGrid;
            this.PatternEditor.IsSnappingToGrid = SettingsSource.PatternEditorSettings.IsSnappingToGrid;

            // Both bindings use AppSettings.Default as their source, so zoom factor and zoom
            // direction follow the shared settings object and are not stored on this context.
            this.PatternEditor.SetBinding(PatternEditor.ZoomFactorProperty,
                new Binding("ZoomFactor") {Source = AppSettings.Default});
            this.PatternEditor.SetBinding(PatternEditor.InvertZoomDirectionProperty,
                new Binding("InvertZoomDirection") {Source = AppSettings.Default});
            // The line and origin pickers are built from a localized label. Each one reports color
            // changes through its Properties.SelectedColorChanged event, while the label picker
            // raises its own ColorsChanged event.
            this.GridLineColorPicker =
                new GridColorPicker(Properties.Resources.LineColor);
            this.GridLineColorPicker.Properties.SelectedColorChanged +=
                this.GridLineColorPicker_SelectedColorChanged;
            this.GridOriginColorPicker = new GridColorPicker(Properties.Resources.OriginColor);
            this.GridOriginColorPicker.Properties.SelectedColorChanged +=
                this.GridOriginColorPicker_SelectedColorChanged;
            this.GridLabelColorPicker = new GridLabelColorPicker();
            this.GridLabelColorPicker.ColorsChanged += this.GridLabelColorPicker_ColorsChanged;
            this.LoadGridColorPresets();

            // Virtual selection changes in the explorer are sent to RefreshAfterSelecting by the
            // handler below, so status-row values stay current.
            this.ElementExplorer = new ElementExplorer(this.PatternEditor);
            this.ElementExplorer.VirtualSelectionChanged += this.ElementExplorer_VirtualSelectionChanged;
            this.PatternCollectionManager = new PatternCollectionManager(this);

            // This event belongs to a static class, so the handler keeps this instance reachable
            // until Cleanup removes it.
            SettingsManager.PatternSmithSettingsSaveRequested += this.SettingsManager_PatternSmithSettingsSaveRequested;
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Tears down in a set order. The active editing tool and the explorer are cleaned up
        /// first, then the editor's events are detached and the editor is cleaned up. The docking
        /// manager registered under PatternEditingName is resolved from the container and cleaned
        /// up. Seam and grid color presets are saved before settingsSource.Save(), and base.Cleanup
        /// runs last.
        /// </summary>
        public override void Cleanup()
        {
            this.EditingTool?.Cleanup();
            this.ElementExplorer.VirtualSelectionChanged -= this.ElementExplorer_VirtualSelectionChanged;
            this.ElementExplorer.Cleanup();
            this.PatternEditor.ChangesCompleted -= this.PatternEditor_ChangesCompleted;
            this.PatternEditor.CurrentStateChanged -= this.PatternEditor_CurrentStateChanged;
            this.PatternEditor.SelectedEntitiesChanged -= this.PatternEditor_SelectedChanged;
            this.PatternEditor.InputEventManager.CanvasCoordinatesChanged -= this.InputEventManager_CanvasCoordinatesChanged;
            this.PatternEditor.UndoRedoManager.Undid -= this.UndoRedoManager_Undid;
            this.PatternEditor.UndoRedoManager.Redid -= this.UndoRedoManager_Redid;
            this.PatternEditor.UndoRedoManager.DataModelChangeCountUpdated -=
                this.UndoRedoManager_DataModelChangeCountUpdated;
            this.PatternEditor.RelicEntitiesChanged -= this.PatternEditor_RelicEntitiesChanged;
            this.PatternEditor.PanelContentChanged -= PatternEditor_PanelContentChanged;
            this.PatternEditor.Cleanup();
            SettingsManager.PatternSmithSettingsSaveRequested -= this.SettingsManager_PatternSmithSettingsSaveRequested;
            // The docking manager is fetched from the application container by name instead of
            // being held in a field, so this uses whatever instance is registered under
            // PatternEditingName.
            ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.PatternEditingName).Cleanup();
            this.SaveSeamPresets();
            this.SaveGridColorPresets();
            IPresentationSettingsSource settingsSource = this.SettingsSource;
            settingsSource.LengthUnitsChanged -= this.SettingsSource_LengthUnitsChanged;
            // The theme event is static, like the settings-save event, so leaving it attached
            // would keep this context alive.
            UniformThemeManager.CurrentThemeChanged -= UniformThemeManager_CurrentThemeChanged;
            settingsSource.Save();
            base.Cleanup();
        }

        #endregion

        #region Title

        /// <summary>
        /// Built from the executing assembly's AssemblyTitleAttribute and the localized editor
        /// name, joined by " - ".
        /// </summary>
        public string Title =>
            $@"{About.GetAttribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title} - {Properties.Resources.PatternEditor}";

        #endregion

        #region References

        public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();

        /// <summary>
        /// Asks the proxy for the window each time it is read. Nothing is cached here.
        /// </summary>
        public Window EditorWindow => this.RequestWindowReferenceProxy.GetWindowReference(true);

        #endregion

        #region KeyTip System

        /// <summary>
        /// Key tips use the 0 to 9 shortcuts only while the editor is idle and no creation tool is
        /// in the middle of creating. Both guard checks return None.
        /// </summary>
        private KeyTipModeShortcuts GetKeyTipModeShortcuts()
        {
            if (this.PatternEditor.CurrentState is not None)
            {
                return KeyTipModeShortcuts.None; //NOTE: This is done to prevent conflict with Text tool editing shortcuts (i.e. CTRL + E)
            }
            if (this.EditingTool is CreationTool {IsCreating: true})
            {
                return KeyTipModeShortcuts.None; //NOTE: This is done to prevent conflict with Tabbing between guides.
            }
            return KeyTipModeShortcuts.ZeroToNine;
        }

        /// <summary>
        /// Evaluated on every read, so it always reflects the current editor state and tool.
        /// </summary>
        public KeyTipModeShortcuts KeyTipModeShortcuts => this.GetKeyTipModeShortcuts();

        #endregion

        #region PatternsAndTools

        /// <summary>
        /// Holds, for each pattern, the list of image caches produced for it. Entries are keyed by
        /// Pattern instance.
        /// </summary>
        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; } = new();

        /// <summary>
        /// Set to null by ClearPattern. CanShowName treats null as having no name.
        /// </summary>
        public Pattern OriginalPattern { get; private set; }

        /// <summary>
        /// ClearPattern replaces this with a new empty Pattern. The status properties still guard
        /// against null because the setter is public.
        /// </summary>
        public Pattern EditablePattern { get; set; }

        /// <summary>
        /// Pattern images are generated at a fixed 100 by 100 size, and the height property below
        /// matches this width.
        /// </summary>
        public int GeneratePatternImageWidth => 100;

        public int GeneratePatternImageHeight => 100;

        public PatternCollectionManager PatternCollectionManager { get; }

            #endregion

        #region Help

        public Help.Help Help { get; private set; }

        #endregion

        #region Undo Redo

        private RelayCommand _undoCommand;
        private RelayCommand _redoCommand;

        #endregion

        #region EditingTool

        private IEditingTool _editingTool;
        private string _lastEditingToolName;

        #endregion

        #region Pattern Editor

        public PatternEditor PatternEditor { get; }

        /// <summary>
        /// Detaches itself before rebuilding, so it runs only once per subscription. The rebuild
        /// passes overrideUndoRedoCleanupCheck as true.
        /// </summary>
        private void PatternEditor_InitializationCompleted(object sender, ChangesCompletedEventArgs e)
        {
            this.PatternEditor.ChangesCompleted -= this.PatternEditor_InitializationCompleted;
            this.PatternEditor.RebuildVisuals(overrideUndoRedoCleanupCheck: true);
        }

        #endregion

        #region Display Enabled Commands

        /// <summary>
        /// The editor counts as idle only when its current state is None. The key-tip logic above
        /// uses the same test.
        /// </summary>
        public bool IsPatternEditorIdle => this.PatternEditor.CurrentState is None;

        public bool IsPatternEditorContextMenuOpen => this.PatternEditor.CurrentState is ContextMenuActive;

        /// <summary>
        /// Passes true only when an original pattern exists and its name has at least one
        /// non-whitespace character. For example, a name of "  " gives the hidden result.
        /// </summary>
        public Visibility CanShowName => GetVisibility(!string.IsNullOrWhiteSpace(this.OriginalPattern?.Name));

        #endregion

        #region Entity Commands

        private RelayCommand _newPatternCommand;
        private RelayCommand _showEntityOptimizeSetupDialogCommand;
        private RelayCommand _optimizeEntitiesCommand;
        private RelayCommand _zoomAllCommand;
        private RelayCommand _zoomSelectedCommand;
        private RelayCommand _breakAtCornersCommand;
        private RelayCommand _includeInPerimeterCommand;
        private RelayCommand _excludeFromPerimeterCommand;
        private RelayCommand _setAsFiducialCommand;
        private RelayCommand _clearAsFiducialCommand;

        #endregion

        #region Cut Copy Paste

        private RelayCommand _cutCommand;
        private RelayCommand _copyCommand;
        private RelayCommand _pasteCommand;

        #endregion

        #region Selection Commands

        private RelayCommand _selectAllEntitiesCommand;
        private RelayCommand<SelectBy> _selectAllEntitiesByCommand;
        private RelayCommand _selectAllNotchesCommand;
        private RelayCommand _deselectAllEntitiesCommand;
        private RelayCommand _invertEntitySelectionCommand;

        #endregion

        #region Location Commands

        #region Geometry

        private RelayCommand _openCloseGeometryCommand;
        private RelayCommand _openGeometryCommand;
        private RelayCommand _closeGeometryCommand;
        private RelayCommand _smoothRoughGeometryCommand;
        private RelayCommand _roughGeometryCommand;
        private RelayCommand _smoothGeometryCommand;
        private RelayCommand _groupUngroupEntitiesCommand;
        private RelayCommand _groupEntitiesCommand;
        private RelayCommand _ungroupEntitiesCommand;

        #endregion


        #region Alignment

        private RelayCommand<object> _alignmentMouseEnterCommand;
        private RelayCommand<object> _alignmentMouseLeaveCommand;
        private RelayCommand _selectPrimaryAlignmentEntityCommand;
        private RelayCommand _selectSecondaryAlignmentEntityCommand;

        private RelayCommand<object> _masterFiducialMouseEnterCommand;
        private RelayCommand<object> _masterFiducialMouseLeaveCommand;
        private RelayCommand _selectAllFiducialsCommand;
        private RelayCommand _removeAllFiducialsCommand;
        private RelayCommand _selectMasterFiducialEntityCommand;

        #endregion

        #endregion

        #region Seam Commands

        #region SeamPresets

        private SeamPreset _activeSeamPreset;
        private RelayCommand _applyActiveSeamPresetCommand;
        private RelayCommand<int> _changeActiveSeamPresetCommand;
        private RelayCommand _convertSeamToEntitiesCommand;
        private RelayCommand _removeSeamFromEntitiesCommand;
        private RelayCommand _editSeamPresetsCommand;
        private RelayCommand _resetSeamPresetsCommand;

        public SeamPresetCollection SeamPresets { get; } = new ();

        public RequestWindowReferenceProxy SeamPresetsWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();
        #endregion

        #endregion

        #region Guides

        private RelayCommand _eraseGuidesCommand;

        #endregion

        #region Draw Perimeter Commands

        private RelayCommand<PerimeterType> _changePerimeterTypeCommand;

        #endregion

        #region Toggle Properties

        private Visibility _snapLimitWarningVisibility = Visibility.Collapsed;

        #endregion

        #region  Toggle Commands

        private RelayCommand _toggleIsPerimeterExcludingMarkingToolsCommand;
        private RelayCommand _toggleIsPerimeterExcludingReferenceToolsCommand;
        private RelayCommand _validateElementPerimeterCommand;

        #endregion

        #region Panel Content

        private object _panelContent;
        private RelayCommand _viewPropertiesOrExplorerCommand;

        #endregion

        #region Element Explorer

        /// <summary>
        /// Any change to the explorer's virtual selection refreshes everything that depends on
        /// selection.
        /// </summary>
        private void ElementExplorer_VirtualSelectionChanged(object sender, EventArgs e) => this.RefreshAfterSelecting();

        public IElementExplorer ElementExplorer { get; }

        #endregion

        #region Search

        public SearchElements SearchElements { get; private set; }

        #endregion

        #region PatternCollection
        private RelayCommand _clearRelicsCommand;

        #endregion

        #region Grid Color Presents

        public ObservableCollection<GridColorPreset> GridColorPresets { get; } = new();
        private GridColorPreset _selectedGridColorPreset;

        private bool _isGridColorPresetDropDownOpen;
        private bool _isGridPresetNameEditable;

        private RelayCommand _newGridColorPresetCommand;
        private RelayCommand _renameGridColorPresetCommand;
        private RelayCommand _removeGridColorPresetCommand;
        private RelayCommand _removeAllGridColorPresetsCommand;
        private RelayCommand _gridPresetEditingEndingCommand;
        #endregion
       
        #region Status Row

        /// <summary>
        /// True when at least one interactive visual is either really or virtually selected.
        /// </summary>
        public bool HasSelectedOrVirtuallySelected =>
            this.PatternEditor.EntityVisuals.SelectedInteractive.Any()
            || this.PatternEditor.EntityVisuals.VirtuallySelectedInteractive.Any();


        #region SelectedEntity stats


        /// <summary>
        /// Only continuous entities have a length. Any other entity counts as 0, so it adds nothing
        /// to a sum.
        /// </summary>
        private static double LengthOfEntity(Entity entity) =>
            (entity as ContinuousEntity)?.GetArcLength() ?? 0;

        /// <summary>
        /// An empty sequence sums to 0.
        /// </summary>
        private static double LengthOfEntities(IEnumerable<Entity> entities) => entities.Sum(LengthOfEntity);

        public double SelectedEntityAggregateLength
        {
            get
            {
                // Uses the real-or-virtual selected interactive entities when there is at least
                // one. Otherwise it falls back to the editor's selected entities. Example: two
                // selected continuous entities with arc lengths 2.5 and 4 plus one non-continuous
                // entity give 6.5.
                return this.PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive() is { Count: > 0 } entities
                    ? LengthOfEntities(entities)
                    : LengthOfEntities(this.PatternEditor.GetSelectedEntities<Entity>());
            }
        }

        /// <summary>
        /// Reports 0 when there is no editable pattern.
        /// </summary>
        public int NumberOfEntities => this.EditablePattern?.Entities.Count ?? 0;

        /// <summary>
        /// Takes the larger of two counts: the real-or-virtual selected visuals, and the
        /// selection-state entries whose value is true. Example: 3 selected visuals and 5 true
        /// states give 5.
        /// </summary>
        public int NumberOfSelectedEntities =>
            Math.Max(this.PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Count,
                this.PatternEditor.EntitySelectionStates.Count(p => p.Value));

        public double PatternWidth
        {
            get
            {
                if (this.EditablePattern == null)
                {
                    return 0;
                }
                // The bounds cover the perimeter together with its notches and are recomputed on
                // every read. Reading this often on a large pattern repeats the work.
                RectangularBounds bounds = new(this.EditablePattern.GetPerimeterWithNotches().AllEntities);
                return bounds.Width;
            }
        }

        public double PatternHeight
        {
            get
            {
                if (this.EditablePattern == null)
                {
                    return 0;
                }
                // Same bounds as PatternWidth, computed separately, so reading both builds the
                // perimeter twice.
                RectangularBounds bounds = new(this.EditablePattern.GetPerimeterWithNotches().AllEntities);
                return bounds.Height;
            }
        }
        #endregion

        public ToolMap ToolMap { get; set; }

        public ReadOnlyDictionary<Layer, ToolReference> ToolReferenceMap { get; set; }

        /// <summary>
        /// Null when no ToolMap is set. ReferenceTool then indexes the map with this layer.
        /// </summary>
        public Layer ReferenceLayer => this.ToolMap?.ReferenceLayer;

        public Tool ReferenceTool => this.ToolMap?[this.ReferenceLayer];

        /// <summary>
        /// Read from the shared settings object each time, not held by this context.
        /// </summary>
        public ToolCollection ToolCollection => AppSettings.Default.ToolCollection;

        /// <summary>
        /// The same AppSettings.Default instance as the bindings above, so the LengthUnitsChanged
        /// subscription in the constructor is on that shared object.
        /// </summary>
        public IPresentationSettingsSource SettingsSource => AppSettings.Default;

        #endregion

        #region Misc Commands

        private RelayCommand _doneCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _openPreferencesCommand;
        private RelayCommand _activateLastEditingToolCommand;
        private RelayCommand<Type> _activateEditingToolCommand;
        private RelayCommand<Type> _toggleEditingToolGroupCommand;
        private RelayCommand _removeEntitiesCommand;
        private RelayCommand _removeAllEntitiesWithErrorsCommand;
        private RelayCommand _findOverlappingEntitiesCommand;
        private RelayCommand _closeEditingToolCommand;
        private RelayCommand _toggleFullscreenCommand;
        private RelayCommand _resetLayoutCommand;
        private RelayCommand<ExternalApplicationTool> _openExternalApplicationToolCommand;
        private RelayCommand _focusViewCommand;

        #endregion


        #region Methods

        /// <summary>
        /// Resets the editor to an empty pattern. With clearPatternCollection set to false, the
        /// pattern collection and the guide collections are kept, and everything else below is
        /// still reset.
        /// </summary>
        public void ClearPattern(bool clearPatternCollection = true)
        {
            if (clearPatternCollection)
            {
                this.PatternCollectionManager.Collection.Clear();
                this.PatternEditor.Guides.ClearCollections();
            }

            // The snap-limit warning is hidden so a warning from the previous pattern does not
            // carry over.
            this.SnapLimitWarningVisibility = Visibility.Collapsed;
            this.PatternEditor.ClearVisuals();
            this.PatternEditor.Idle();
            this.PatternEditor.SnapController.Disable();
            // Clearing the undo history after the visuals are cleared means undo cannot bring back
            // entities from the pattern being discarded.
            this.PatternEditor.UndoRedoManager.ClearAll();
            this.PatternEditor.EntityGroupResult = null;
            this.ElementExplorer.ClearCollection();

            // OriginalPattern becomes null while EditablePattern becomes a fresh empty Pattern, so
            // NumberOfEntities, PatternWidth and PatternHeight read 0 afterwards.
            this.OriginalPattern = null;
            this.EditablePattern = new Pattern();
            // Many properties here are computed from the editor and the patterns, so all of them
            // are raised for bindings to re-read.
            RaiseAllProperties();
        }

        /// <summary>
        /// With no background photo this returns a plain new Pattern. Otherwise it returns the
        /// result of With applied to that new pattern with the photo.
        /// </summary>
        private static Pattern GetNewPattern(BackgroundPhoto backgroundPhoto)
        {
            Pattern pattern = new();

            if (backgroundPhoto == null)
            {
                return pattern;
            }

            return pattern.With(backgroundPhoto: backgroundPhoto);
        }
        #endregion
    }
}
