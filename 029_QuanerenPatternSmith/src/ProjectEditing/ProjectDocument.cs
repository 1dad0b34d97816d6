// ReSharper disable LocalizableElement
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.PatternSmith.Plotting;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.PrintedGraphics;
using Quaneren.Presentation.Core.Documents;
using Quaneren.PatternSmith.Properties;
using System.Drawing;
using MessageBox = System.Windows.MessageBox;
using IView = Quaneren.Presentation.Core.IView;
using Quaneren.Core.Geometry;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.Plotting;
using System.Windows.Media;
using Quaneren.Presentation.Project;
using System.Drawing.Imaging;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {        
        /// <summary>
        /// Being readonly, this reference can only be assigned in a constructor or initializer, so
        /// the same sources service lasts for the document's whole lifetime, though the object
        /// itself may still change internally.
        /// </summary>
        private readonly DataSourcesService _sourcesService;

        /// <summary>
        /// This flag and the next one are separate, so the project editor and the nest editor each
        /// record their own first load, and both start false.
        /// </summary>
        private bool _isProjectEditorInitialLoadCompleted;
        private bool _isNestEditorInitialLoadCompleted;

        /// <summary>
        /// A FileSystemWatcher raises its events on thread-pool threads unless SynchronizingObject
        /// is set, and it implements IDisposable.
        /// </summary>
        private FileSystemWatcher _watcher;

        /// <summary>
        /// Readonly, so the plotter manager cannot be swapped after construction.
        /// </summary>
        private readonly PlotterManager _plotterManager;

        /// <summary>
        /// Manager here resolves through the Quaneren.Presentation.Core.UndoRedo import, and the
        /// field is readonly, so one undo/redo history stays bound to this document.
        /// </summary>
        private readonly Manager _undoRedoManager;
        /// <summary>
        /// IView is the alias for Quaneren.Presentation.Core.IView, which keeps it distinct from
        /// any other IView in the imported namespaces.
        /// </summary>
        private IView _activeView;

        #region Nest Commands

        /// <summary>
        /// The CommandWpf RelayCommand variants tie CanExecuteChanged to
        /// CommandManager.RequerySuggested, and the generic ones receive a typed command parameter:
        /// here a NestingMode.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Nesting.NestingMode> _changeNestingModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Presentation.Nesting.NestEditorViewMode> _changeNestingViewModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Presentation.Core.Data.PlottingViewMode> _changePlottingViewModeCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _centerSelectedCopyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleHorizontalCopySnappingCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleVerticalCopySnappingCommand;

        /// <summary>
        /// The two spacing values are kept as raw strings rather than numbers, so using them as
        /// distances means parsing text that may not be numeric.
        /// </summary>
        private string _interCopySpacing;
        private string _edgeSpacing;

        #endregion Nest Commands

        #region Pattern Commands

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetCopyRotationCommand;
        /// <summary>
        /// The rotation argument arrives as a string command parameter, not as a number.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<string> _rotateCopiesCommand;

        /// <summary>
        /// The Axis parameter picks the flip direction, and both this command and the pattern flip
        /// command further down take one.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Axis> _flipSelectedCopiesCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetCopyFlipCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Axis> _flipSelectedPatternsCommand;

        /// <summary>
        /// ObservableCollection raises CollectionChanged on add and remove so WPF bindings refresh,
        /// and WPF rejects such changes from a non-dispatcher thread unless collection
        /// synchronization is enabled.
        /// </summary>
        private ObservableCollection<Quaneren.Core.Nesting.Materials.MaterialTemplate> _materialTemplates;
        private bool _hideCurrentMaterialTemplate;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _previousNestCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _nextNestCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _deleteAllNestsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _deleteEmptyNestsCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Nesting.Nest> _setSelectedNestCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _deleteCurrentNestCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Nesting.Nest> _deleteNestCommand;

        private bool _adaptNestLengthToPlotter;
        private bool _adaptNestLengthWhenPlotterChanges;
        /// <summary>
        /// A double, so nest lengths are fractional values.
        /// </summary>
        private double _currentNestingLength;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showOverlapsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showOutOfBoundsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _clearBoundsCheckingCommand;

        private bool _isPatternPropertiesEnabled;
        
        #region Placement Groups
        /// <summary>
        /// The explicit zero is the same as the default int value and selects index 0.
        /// </summary>
        private int _selectedPatternsPlacementGroupIndex = 0;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPlacementGroupDialogCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _arrangePatternsByGroupCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _selectAllInGroupCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _clearPatternsPlacementGroupCommand;
        #endregion Placement Groups

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _removePatternGradeCommand;

        /// <summary>
        /// In ARGB form the leading 00 alpha byte makes the colour fully transparent, whatever the
        /// white RGB part is.
        /// </summary>
        private const String TransparentHexCode = "#00FFFFFF";

        #endregion Pattern Commands

        #region Utility 




        #endregion Utility






        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _modifyPatternTextCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _modifyRegisterMarkersCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _optimizePatternsCommand;

        #region Job Commands
        /// <summary>
        /// Current Job instance, null until one is assigned.
        /// </summary>
        private Job _job;
        private bool _showJobView;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleShowJobViewCommand;
        /// <summary>
        /// Explicitly false, which matches the bool default.
        /// </summary>
        private bool _debugJobView = false;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetCutCountCommand;
        #endregion Job Commands
        /// <summary>
        /// This holds the current editing mode. 
        /// </summary>
        private EditingMode _editingMode;

        // Commands
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _openNestingFlawsWindowCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _zoomAllCommand;

        /// <summary>
        /// The EditorViewSource parameter lets one command instance serve several editor views, and
        /// the same holds for the other EditorViewSource commands below.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _zoomSelectedCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _zoomToPatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _zoomToCopiesCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _selectAllCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _deselectAllCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _invertSelectionCommand;
        

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _importCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _exportNestCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _flipNestCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _rotateNestCommand;

        /// <summary>
        /// Destination path and image format for rendering to a file, kept together as a pair.
        /// </summary>
        private String _renderToFilePath;
        private ImageRendererFormat _renderToFileFormat;

        /// <summary>
        /// Holds the total number of patterns, including the number of copies and instances of those copies.
        /// </summary>
        private long _numberOfPatterns;

        /// <summary>
        /// Holds the total number of entities
        /// </summary>
        private long _numberOfEntities;

        /// <summary>
        /// Holds the total number of nests.
        /// </summary>
        private long _numberOfNests;

        /// <summary>
        /// These three commands take no parameter, unlike the generic view-mode commands above.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleNestingViewModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _plotFromHotKeyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _plotCurrentTableCommand;

        /// <summary>
        /// A const string is inlined into every place it is used at compile time, so this fixed
        /// nest name is shared by exact text.
        /// </summary>
        private const String PrintShotNestName = "PrintShot Nest";

        /// <summary>
        /// Automation manager for jobs, kept as a mutable field rather than readonly, so it can be
        /// replaced.
        /// </summary>
        private JobAutomationManager _printshotAutomationManager;

        /// <summary>
        /// A plain flag that starts false.
        /// </summary>
        private bool _promptForChangedActionOnDocumentActivated;

        /// <summary>
        /// Edit, cut, copy, paste and remove-selected each take an EditorViewSource, while
        /// new-pattern takes none.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _editPatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _newPatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _cutCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _copyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _pasteCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _removeSelectedCommand;
        /// <summary>
        /// These three commands show either properties or an explorer, at pattern, copy and general
        /// level.
        /// </summary>
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewPatternPropertiesOrExplorerCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewCopyPropertiesOrExplorerCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewPropertiesOrExplorerCommand;
    }
}
