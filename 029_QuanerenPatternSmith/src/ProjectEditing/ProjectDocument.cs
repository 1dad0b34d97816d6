// ReSharper disable LocalizableElement
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.ToolTips;
using Quaneren.Core.CruxPointsExtraction.AutomatedExtraction.AlgorithmData;
using Quaneren.Core.Machine;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Packing;
using Quaneren.Core.Pattern;
using Quaneren.Core.Plotting.Hardware.Configuration;
using Quaneren.Core.Templating;
using Quaneren.Core.Templating.Models.Nesting;
using Quaneren.Core.Templating.Models.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents.Attributes;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Export;
using Quaneren.Presentation.Project.Project;
using Quaneren.Presentation.Project.Serialization.StreamData;
using Quaneren.Core.Geometry.Math;
using Quaneren.Core.Geometry.Path;
using Quaneren.Core.Geometry.Shapes;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.ProjectEditing.Helpers;
using Quaneren.PatternSmith.ProjectEditing.ImageExport.Pattern;
using Quaneren.PatternSmith.ProjectEditing.NestEditing;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.Actions;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.GradingTable.Actions.Copy;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.GradingTable.Actions.Pattern;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.GradingTable.Checkers;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.Extensions;
using Quaneren.Core.UI.Preview.Layout;
using Quaneren.Core.UI.Preview.Renderers;
using Quaneren.Core.UI.Properties;
using Quaneren.PrintedGraphics;
using Quaneren.PatternSmith.ProjectEditing.VirtualZone;
using Quaneren.PatternSmith.ProjectEditing.VirtualZone.CustomCharts;
using Quaneren.Presentation.Core.Data.PreferencesData;
using Quaneren.Presentation.Core.Documents;
using Quaneren.PatternSmith.Properties;
using Quaneren.Core.Templating.UI;
using Quaneren.Common.UI.Controls.WindowView;
using Quaneren.Common.UI.Logging;
using Quaneren.Core.Algorithm;
using Quaneren.Core.ImageProcessing;
using Quaneren.Core.ImageProcessing.Models;
using Quaneren.Core.Rendering;
using Quaneren.Core.UI.Preview;
using Quaneren.Core.UI.Preview.Layout.Data;
using Quaneren.Core.UI.Preview.Renderers.HighQuality.Data;
using Quaneren.Core.UI.Responsive;
using Quaneren.Core.Utilities;
using Quaneren.Molding.StlGeneration;
using Quaneren.PatternSmith.Annotations;
using Quaneren.PatternSmith.Documents.ProjectDocument;
using Quaneren.PatternSmith.Extensions;
using Quaneren.PatternSmith.ProjectEditing.Dialogs.ImportPattern;
using Quaneren.PatternSmith.ProjectEditing.ImageExport;
using Quaneren.PatternSmith.ProjectEditing.ImageExport.Nest;
using Quaneren.PatternSmith.ProjectEditing.Layout;
using Quaneren.PatternSmith.ProjectEditing.Nest;
using Quaneren.PatternSmith.ProjectEditing.NestEditing.Export.StreamDataHtmlGenerator;
using Quaneren.PatternSmith.ProjectEditing.NestEditing.Import;
using Quaneren.PatternSmith.ProjectEditing.NestEditing.Import.SnippetIngestion;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.GradingTable.Actions.PatternImport;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.GradingTable.Checkers.Resolver;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.VirtualZone;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.MaterialNotification;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.PreMaterialUpdate;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.PreNestUpdate;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.PrePlayPreview;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.PreTableUpdate;
using Quaneren.PatternSmith.ProjectEditing.Plotting.Automation.SystemConfiguration;
using Quaneren.PatternSmith.ProjectEditing.Plotting.PrintShot;
using Quaneren.PatternSmith.ProjectEditing.Templating;
using Quaneren.PatternSmith.ProjectEditing.Templating.Handlers;
using Quaneren.PatternSmith.ProjectEditing.Templating.Handlers.Attributes;
using Quaneren.PatternSmith.ProjectEditing.Templating.Maps;
using NestingModeSelectionDialog = Quaneren.PatternSmith.ProjectEditing.NestEditing.NestingModeSelectionDialog;
using Quaneren.Core.Resizing.Utilities;
using Quaneren.Core.Utilities.Algorithm;
using Quaneren.PatternSmith.ProjectEditing.Common;
using System.Drawing;
using Quaneren.Core.Utilities.Geometry;
using MessageBox = System.Windows.MessageBox;
using Quaneren.PatternSmith.ProjectEditing.PatternEditing.PlacementGroups;
using Quaneren.Presentation.Core.Extensions;
using Quaneren.Presentation.Core.UI.Dialogs;
using AMRect = Quaneren.Core.Geometry.Shapes.Rectangle;
using IView = Quaneren.Presentation.Core.IView;
using Rectangle = Quaneren.Core.Geometry.Shapes.Rectangle;
using Copy = Quaneren.Presentation.Core.Pattern.Copy;
using Quaneren.Core.CruxPointsExtraction;
using Quaneren.Core.CruxPointsExtraction.Utilities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Models;
using Quaneren.Core.RegisterMarker;
using Quaneren.Core.ShapeGeneration;
using Quaneren.Core.ToolTips.Events;
using Quaneren.Core.Zones;
using Quaneren.Core.Zones.Segments;
using Quaneren.Plotting.UI;
using Quaneren.Presentation.BoundsChecking;
using Quaneren.Presentation.Core.Pattern.Bed;
using Quaneren.Presentation.Core.UI;
using Quaneren.Presentation.Core.UI.About;
using Quaneren.Presentation.Nesting.UI.Models;
using Quaneren.Presentation.Pattern.Copy;
using Quaneren.Presentation.Pattern.CreateFromImage;
using Quaneren.Presentation.Pattern.Entities;
using Quaneren.Presentation.Pattern.PatternSelection;
using Quaneren.Presentation.Plotting;
using Quaneren.Presentation.Plotting.NotificationIcon;
using Quaneren.Presentation.Plotting.Settings.Preferences.NestEditorSettings;
using Quaneren.Presentation.Plotting.VirtualZone;
using Quaneren.Presentation.Plotting.VirtualZone.Information;
using Quaneren.Presentation.Plotting.VirtualZone.Information.CrashGuard;
using Quaneren.Presentation.Rendering.HighQuality;
using Quaneren.Presentation.Rendering.HighQuality.Nodes;
using Quaneren.Presentation.Rendering.HighQuality.Nodes.Pattern;
using Quaneren.Common.UI.Animation;
using System.Windows.Media;
using Quaneren.Revolver;
using Quaneren.Presentation.Project;
using System.Drawing.Imaging;
using Quaneren.PatternSmith.ProjectEditing.Templating.Handlers.Templates;
using Quaneren.PatternSmith.ProjectEditing.Templating.Providers;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public sealed partial class ProjectDocument : ProjectDocumentBase, INestDataQuerySource, IProjectFileSource, IProjectMaterialSource, IPatternOperationContainer
    {        
        private readonly DataSourcesService _sourcesService;

        private bool _isProjectEditorInitialLoadCompleted;
        private bool _isNestEditorInitialLoadCompleted;

        private FileSystemWatcher _watcher;

        private readonly PlotterManager _plotterManager;

        private readonly Manager _undoRedoManager;
        private IView _activeView;

        #region Nest Commands

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Nesting.NestingMode> _changeNestingModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Presentation.Nesting.NestEditorViewMode> _changeNestingViewModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Presentation.Core.Data.PlottingViewMode> _changePlottingViewModeCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _centerSelectedCopyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleHorizontalCopySnappingCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleVerticalCopySnappingCommand;

        private string _interCopySpacing;
        private string _edgeSpacing;

        #endregion Nest Commands

        #region Pattern Commands

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetCopyRotationCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<string> _rotateCopiesCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Axis> _flipSelectedCopiesCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetCopyFlipCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<Quaneren.Core.Axis> _flipSelectedPatternsCommand;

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
        private double _currentNestingLength;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showOverlapsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showOutOfBoundsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _clearBoundsCheckingCommand;

        private bool _isPatternPropertiesEnabled;
        
        #region Placement Groups
        private int _selectedPatternsPlacementGroupIndex = 0;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPlacementGroupDialogCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _arrangePatternsByGroupCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _selectAllInGroupCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _clearPatternsPlacementGroupCommand;
        #endregion Placement Groups

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _removePatternGradeCommand;

        private const String TransparentHexCode = "#00FFFFFF";

        #endregion Pattern Commands

        #region Utility 

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showDuplicateDeltaCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showArrayCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showMirrorCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPatternMirrorCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPatternDuplicateDeltaCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showPatternArrayCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showCopyMirrorCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showCopyArrayCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showCopyDuplicateDeltaCommand;

        #endregion Utility

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _showFillColorsDialogCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _resetPatternRotationCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<String> _rotatePatternsCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _digitizePatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _createBoxPatternCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _scalePatternsCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _combineSelectedPatternsCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _extractPatternsCommand;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _replacePatternNotchesCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _modifyPatternTextCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _modifyRegisterMarkersCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _optimizePatternsCommand;

        #region Job Commands
        private Job _job;
        private bool _showJobView;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleShowJobViewCommand;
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

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _toggleNestingViewModeCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _plotFromHotKeyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _plotCurrentTableCommand;

        private const String PrintShotNestName = "PrintShot Nest";

        private JobAutomationManager _printshotAutomationManager;

        private bool _promptForChangedActionOnDocumentActivated;

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _editPatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _newPatternCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _cutCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _copyCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _pasteCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand<EditorViewSource> _removeSelectedCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewPatternPropertiesOrExplorerCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewCopyPropertiesOrExplorerCommand;
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _viewPropertiesOrExplorerCommand;
    }
}
