/*
 * Edits plotting, sorting and tool-priority preferences in a modal window and writes them back
 * only when applied. The static ShowDialog builds the view model, whose constructor copies the
 * current SortingOptions, PlotOptions and PlottingSettings values into its own properties. It then
 * opens PlotOptionsWindow with that view model as DataContext. Property setters keep dependent
 * flags in step: on a conveyor plotter, turning conveyor advance back on forces marking order to
 * Normal and switches framing off. Apply replaces bad numbers with defaults and pushes new
 * settings, a priority-list container, SortingOptions and PlotOptions to their sources. Reset-all
 * closes the open window, restores defaults and reopens a fresh dialog through the static window
 * and parameter fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Extensions;

using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.CustomData;
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Sorters;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.ToolPriority;

using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Plotting.Plotters;

namespace Quaneren.PatternSmith.ProjectEditing.Plotting
{
	public class PlotOptionsDialog: ObservableObject
	{
		/// <summary>
		/// Caps custom plotting data entries, but only when adding through AddDataTemplateCommand;
		/// the constructor loads however many templates are stored without trimming.
		/// </summary>
		private const int MaximumCustomPlottingDataItems = 4;

		private readonly ISortingOptionsSource _sortingOptionsSource;
		private readonly IPlottingOptionsSource _plottingOptionsSource;
		private readonly IPriorityListSource _priorityListSource;
		private readonly Plotter _currentPlotter;
		/// <summary>
		/// _window and _parameters are static, so they refer to the most recent ShowDialog call,
		/// and ResetAllSettings relies on both having been set there.
		/// </summary>
		private static Window _window;
		private static PlotOptionParameters _parameters;
		private bool _cutoffRight;
		private double _cutoffGap;
		private bool _cutoffIsCenterOut;
		private bool _doNotAdvanceConveyer;
		private MachineParkOptions _parkOptions;
		private Tool _cutOffTool;
		private ElementOptimization _elementOptimization;
		private CycleOptimization _cycleOptimization;
		private MarkSortOrder _markingOrder;
		private bool _horizVertSortingEnabled;
		private RelayCommand _resetHorizontalVerticalSortingOrderCommand;
		private bool _removeCommonLines;
		private bool _omitLinesOnMaterialEdge;
		private double _materialEdgeTolerance;
		private ExecutionStyle _internalNotchExecutionStyle;
		private bool _enableFraming;
		private double _frameSize;
		private double _alignLineLength;
		private bool _recutAllIncompleteCopiesAfterFailedPlot;
		private bool _autoScrollPlottingView;
		private RelayCommand _addDataTemplateCommand;
		private NozzleRowOption _selectedNozzleRowOption;
		private RelayCommand _applyCommand;

		/// <summary>
		/// Several assignments below go through setters that raise notifications, clamp values or
		/// read values assigned earlier, so keep their order when adding new ones.
		/// </summary>
		public PlotOptionsDialog(PlotOptionParameters parameters)
		{
			SettingsSource = parameters.SettingsSource;

			// Only tools whose process type is Cut are offered; CutOffTool is resolved against
			// this collection here and mapped back to a reference through it in Apply.
			AvailableCutoffTools = parameters.SourcesService.ToolCollectionSource.GetToolCollection(t => t.ProcessType == ProcessType.Cut);
			_sortingOptionsSource = parameters.SourcesService.SortingOptionsSource;
			_plottingOptionsSource = parameters.SourcesService.PlottingOptionsSource;
            _priorityListSource = parameters.SourcesService.PriorityListSource;
			// May be null; CanMarkFirst and CanEnableFraming treat a missing plotter as allowing
			// both marking first and framing.
			_currentPlotter = parameters.PlotManager.Plotter;

            ToolOrder = parameters.ToolOrder;
			ToolOrder.ClearMountTypeCache();

			SortingOptions so = _sortingOptionsSource.GetOptions();
			PlotOptions po = _plottingOptionsSource.GetOptions();

			// Set before MarkingOrder and EnableFraming because CanMarkFirst and CanEnableFraming
			// read DoNotAdvanceConveyer; writing the field directly keeps the setter's corrective
			// side effects from running at this point.
			_doNotAdvanceConveyer = po.DoNotAdvanceConveyer;

			// Marking orders other than Normal are kept only when marking
			// first is allowed. Otherwise a stored order the current machine cannot run falls back
			// to Normal.
			if(CanMarkFirst || so.MarkingOrder == MarkSortOrder.Normal)
			{
				MarkingOrder = so.MarkingOrder;
			}
			else
			{
				MarkingOrder = MarkSortOrder.Normal;
			}

			ColumnWidth = so.ColumnWidth;
			ElementOptimization = so.ElementOptimization;
			CycleOptimization = so.CycleOptimization;
			HorizontalVerticalSortingEnabled = so.HorizontalVerticalSortingEnabled;
			RemoveCommonLines = so.RemoveCommonLines;
			// The ObservableCollection constructor copies the items, so reordering in the dialog
			// leaves the loaded SortingOptions list untouched until Apply builds new options.
			HorizontalVerticalSortingOrder = new ObservableCollection<Quaneren.Core.Plotting.Sorting.HorizontalVerticalSortingOrder>(so.HorizontalVerticalSortOrdering);
			HorizontalVerticalTolerence = so.HorizontalVerticalTolerence;
			DropGripperWhenPlottingVerticalLines = SettingsSource.PlottingSettings.DropGripperWhenPlottingVerticalLines;
			CommonLineTolerence = so.CommonLineTolerence;
			OmitLinesOnMaterialEdge = so.OmitLinesOnMaterialEdge;
			// Assigned to the field, so the setter's replacement of non-positive values does not
			// run for the stored value.
			_materialEdgeTolerance = so.MaterialEdgeTolerance;
			// A stored framing choice is dropped when the current plotter and conveyor setting do
			// not allow framing.
			EnableFraming = CanEnableFraming && so.EnableFraming;
            // Must precede FrameSize, whose setter clamps to this value. Example: a table length
            // of 100 gives a maximum frame width of 98.
            MaxFrameWidth = parameters.PlotManager.PlotterTableLength - 2.0;
            // Goes through the setter, so a stored size at or below the stored column width is
            // ignored and _frameSize keeps its default of 0.
            FrameSize = so.FrameSize <= MaxFrameWidth ? so.FrameSize : MaxFrameWidth;
			AlignLineLength = so.AlignLineLength;
			ParkPosition = po.ParkPosition;
			DistanceBeyondNest = po.DistanceBeyondNest;
			ClosePlotDialogOnJobComplete = po.ClosePlotDialogOnJobComplete;
			ShowPostPlotDialog = SettingsSource.PlottingSettings.ShowPostPlotDialog;
			ShowPlotLog = SettingsSource.PlottingSettings.ShowPlotLog;
			ShowPickupViewAutomatically = SettingsSource.PlottingSettings.PickupSettings.ShowWindowAutomatically;
			CheckForEntitiesTooShortForUndercut = SettingsSource.PlottingSettings.CheckForEntitiesTooShortForUndercut;
			ShowTimeToPlot = SettingsSource.PlottingSettings.ShowTimeToPlot;
			InternalNotchExecutionStyle = po.InternalNotchExecutionStyle;
			_cutoffRight = po.CutoffRight;
			_cutoffGap = po.CutoffGap;
			_cutoffIsCenterOut = po.CutoffIsCenterOut;
			_recutAllIncompleteCopiesAfterFailedPlot = SettingsSource.PlottingSettings.RecutAllIncompleteCopiesAfterFailedPlot;
			_autoScrollPlottingView = SettingsSource.PlottingSettings.AutoScrollPlottingView;
			ShowRemoveRecutNestWarning = SettingsSource.PlottingSettings.ShowRemoveRecutNestWarning;
			// The collection holds Clone() results of the stored templates, each wired to the
			// remove handler; the stored list is replaced only when Apply runs.
			CustomData = new ObservableCollection<CustomDataTemplate>(SettingsSource.PlottingSettings.CustomData.Select(d => d.Clone()));
			CustomData.ToList().ForEach(d => d.RemoveRequested += CustomDataTemplate_RemoveRequested);
			HideOverlapAndEdgeSpacing = po.HideOverlapAndEdgeSpacing;
			StartBlowerOnJobStart = po.StartBlowerOnJobStart;
			StopBlowerOnJobComplete = po.StopBlowerOnJobComplete;
			CutOffTool = po.GetCutOffTool(AvailableCutoffTools);
			DoNotConveyLastFrame = po.DoNotConveyLastFrame;
			ManualFrameConvey = po.ManualFrameConvey;
			StartNextTableAtLocalHome = po.StartNextTableAtLocalHome;
			StartLastTableAtLocalHome = po.StartLastTableAtLocalHome;
			// Works on a Clone() of the selected label template; Apply stores whatever
			// GetTemplate() returns from this context.
			LabelPrintingContext = new Options.LabelPrinting(SettingsSource.PlottingSettings.SelectedLabelTemplate.Clone(), SettingsSource);
			LastLabelConveyDelay = SettingsSource.PlottingSettings.LastLabelConveyDelay;
			_selectedNozzleRowOption = SettingsSource.PlottingSettings.SelectedPrinterNozzleRow;
		}
		#region Reset Settings
		/// <summary>
		/// Runs from ResetAllCommand. Declining the confirmation leaves everything untouched.
		/// Otherwise the window closes with a false result, and sorting options, plot options,
		/// plotting settings and tool priority are reset through the parameters of the last
		/// ShowDialog call. A new dialog then opens and reads the reset values.
		/// </summary>
		private static void ResetAllSettings()
		{
			if(UniformMessageBox.ShowConfirmation(Resources.ResetAllPreferencesWarning) == System.Windows.MessageBoxResult.No)
			{
				return;
			}

			// Closing the dialog box ensures that we cannot accidentally apply the settings we are about to reset by continuing to edit them in this dialog
			_window.DialogResult = false;
			_window.Close();
			SortingOptions defaultSortingOptions = new SortingOptions(20.0, ElementOptimization.EnforceDirection, CycleOptimization.Optimize, MarkSortOrder.Normal, false);
			_parameters.SourcesService.SortingOptionsSource.Update(defaultSortingOptions);
			_parameters.SourcesService.PlottingOptionsSource.Update(new PlotOptions());
			_parameters.SettingsSource.PlottingSettings.Reset();
			_parameters.ToolOrder.ResetToolPriority();
			ShowDialog(_parameters);
		}
		#endregion Reset Settings

		/// <summary>
		/// Builds the view model with ResetAllCommand attached and wraps it in a PlotOptionsWindow
		/// owned by the caller's window. It records both in the static fields and blocks until the
		/// window closes. Because the window is modal, a reset opens its new dialog from within the
		/// old dialog's command handler.
		/// </summary>
		public static void ShowDialog(PlotOptionParameters parameters)
		{
			PlotOptionsDialog dialog = new PlotOptionsDialog(parameters)
			{
				ResetAllCommand = new RelayCommand(ResetAllSettings)
			};
			_window = new PlotOptionsWindow
			{
				DataContext = dialog,
				Owner = parameters.OwnerWindow
			};
			_parameters = parameters;
			_window.ShowDialog();
		}

		/// <summary>
		/// Settings are read from here in the constructor and written back to the same
		/// PlottingSettings object in Apply.
		/// </summary>
		public IPresentationSettingsSource SettingsSource
		{
			get;
		}

		public ToolOrder ToolOrder
		{
			get;
		}

		public ToolCollection AvailableCutoffTools
		{
			get;
		}

		public Options.LabelPrinting LabelPrintingContext
		{
			get;
		}

		public int LastLabelConveyDelay
		{
			get; set;
		}

		public double ColumnWidth
		{
			get; set;
		}

		public bool CutOffRight
		{
			get => _cutoffRight;
			set => Set(() => CutOffRight, ref _cutoffRight, value);
		}

		public double CutOffGap
		{
			get => _cutoffGap;
			set => Set(() => CutOffGap, ref _cutoffGap, value);
		}

		public bool CutoffIsCenterOut
		{
			get => _cutoffIsCenterOut;
			set => Set(() => CutoffIsCenterOut, ref _cutoffIsCenterOut, value);
		}

		public bool DoNotAdvanceConveyer
		{
			get => _doNotAdvanceConveyer;
			// Unchanged values return early. A change refreshes CanMarkFirst and CanEnableFraming,
			// then enforces them: on a conveyor plotter, clearing this flag turns a non-Normal
			// marking order back to Normal and switches framing off.
			set
			{
				if(_doNotAdvanceConveyer == value)
				{
					return;
				}

				_doNotAdvanceConveyer = value;
				RaisePropertyChanged(() => DoNotAdvanceConveyer);
				RaisePropertyChanged(() => CanMarkFirst);
				RaisePropertyChanged(() => CanEnableFraming);

				if(!CanMarkFirst && MarkingOrder != MarkSortOrder.Normal)
				{
					MarkingOrder = MarkSortOrder.Normal;
				}

				if(!CanEnableFraming && EnableFraming)
				{
					EnableFraming = false;
				}
			}
		}

		public bool DoNotConveyLastFrame
		{
			get; set;
		}

		public bool ManualFrameConvey
		{
			get; set;
		}

		public bool HideOverlapAndEdgeSpacing
		{
			get; set;
		}

		public bool StartBlowerOnJobStart
		{
			get; set;
		}

		public bool StopBlowerOnJobComplete
		{
			get; set;
		}

		public bool ClosePlotDialogOnJobComplete
		{
			get; set;
		}

		public bool ShowPostPlotDialog
		{
			get; set;
		}

		public bool ShowPlotLog
		{
			get; set;
		}

		public bool ShowPickupViewAutomatically
		{
			get; set;
		}

		public bool CheckForEntitiesTooShortForUndercut
		{
			get; set;
		}

		public bool ShowTimeToPlot
		{
			get; set;
		}

		public MachineParkOptions ParkPosition
		{
			get => _parkOptions;
			// Also raises EnableDistanceBeyondNest, which is true only for ParkBeyondNest, so the
			// distance field can follow the park choice.
			set
			{
				_parkOptions = value;
				RaisePropertyChanged(() => ParkPosition);
				RaisePropertyChanged(() => EnableDistanceBeyondNest);
			}
		}

		public bool EnableDistanceBeyondNest => ParkPosition == MachineParkOptions.ParkBeyondNest;

		public double DistanceBeyondNest
		{
			get; set;
		}

		public Tool CutOffTool
		{
			get => _cutOffTool;
			set
			{
				_cutOffTool = value;
				RaisePropertyChanged(() => CutOffTool);
			}
		}

		public ElementOptimization ElementOptimization
		{
			get => _elementOptimization;
			set
			{
				_elementOptimization = value;
				RaisePropertyChanged(() => ElementOptimization);
			}
		}

		public CycleOptimization CycleOptimization
		{
			get => _cycleOptimization;
			set
			{
				_cycleOptimization = value;
				RaisePropertyChanged(() => CycleOptimization);
			}
		}

		public MarkSortOrder MarkingOrder
		{
			get => _markingOrder;
			set
			{
				_markingOrder = value;
				RaisePropertyChanged(() => MarkingOrder);
			}
		}

		/// <summary>
		/// True when there is no plotter, when the plotter is not a conveyor, or when conveyor
		/// advance is suppressed; CanEnableFraming uses the same test.
		/// </summary>
		public bool CanMarkFirst => _currentPlotter == null || !_currentPlotter.IsConveyor || DoNotAdvanceConveyer;

		/// <summary>
		/// These derived flags read backing fields, so each of the three sorting setters raises
		/// every flag it feeds.
		/// </summary>
		public bool AnySpecialSortingOptionsEnabled => _horizVertSortingEnabled || _removeCommonLines || _omitLinesOnMaterialEdge;

		public bool SpecialSortingOrCommonLineRemoval => _horizVertSortingEnabled || _removeCommonLines;

		public bool HorizontalVerticalSortingEnabled
		{
			get => _horizVertSortingEnabled;
			set
			{
				_horizVertSortingEnabled = value;
				RaisePropertyChanged(() => HorizontalVerticalSortingEnabled);
				RaisePropertyChanged(() => SpecialSortingOrCommonLineRemoval);
				RaisePropertyChanged(() => RecutsEnabled);
				RaisePropertyChanged(() => AnySpecialSortingOptionsEnabled);
			}
		}

		public ObservableCollection<Quaneren.Core.Plotting.Sorting.HorizontalVerticalSortingOrder> HorizontalVerticalSortingOrder
		{
			get;
		}

		/// <summary>
		/// Clears and refills the same collection instance, so anything bound to
		/// HorizontalVerticalSortingOrder sees the change without a new property value.
		/// </summary>
		private void ResetHorizontalVerticalSortingOrder()
		{
			HorizontalVerticalSortingOrder.Clear();
			HorizontalVerticalSortingOrder.AddRange(SortingOptions.DefaultHorizontalVerticalSortingOrder());
		}

		public RelayCommand ResetHorizontalVerticalSortingOrderCommand => _resetHorizontalVerticalSortingOrderCommand ?? (_resetHorizontalVerticalSortingOrderCommand = new RelayCommand(ResetHorizontalVerticalSortingOrder));

		public bool DropGripperWhenPlottingVerticalLines
		{
			get; set;
		}

		public bool RemoveCommonLines
		{
			get => _removeCommonLines;
			set
			{
				_removeCommonLines = value;
				RaisePropertyChanged(() => RemoveCommonLines);
				RaisePropertyChanged(() => SpecialSortingOrCommonLineRemoval);
				RaisePropertyChanged(() => RecutsEnabled);
				RaisePropertyChanged(() => AnySpecialSortingOptionsEnabled);
			}
		}

		public double CommonLineTolerence
		{
			get; set;
		}

		public bool OmitLinesOnMaterialEdge
		{
			get => _omitLinesOnMaterialEdge;
			set
			{
				_omitLinesOnMaterialEdge = value;
				RaisePropertyChanged(() => OmitLinesOnMaterialEdge);
				RaisePropertyChanged(() => AnySpecialSortingOptionsEnabled);
			}
		}

		public double MaterialEdgeTolerance
		{
			get => _materialEdgeTolerance;
			// Non-positive input is replaced by 0.011. Example: entering 0 or -1 stores 0.011,
			// while 0.5 is kept.
			set
			{
				if(value <= 0.0)
				{
					value = 0.011;
				}

				_materialEdgeTolerance = value;
			}
		}

		public double HorizontalVerticalTolerence
		{
			get; set;
		}

		public ExecutionStyle InternalNotchExecutionStyle
		{
			get => _internalNotchExecutionStyle;
			set
			{
				_internalNotchExecutionStyle = value;
				RaisePropertyChanged(() => InternalNotchExecutionStyle);
			}
		}

		public bool EnableFraming
		{
			get => _enableFraming;
			set
			{
				_enableFraming = value;
				RaisePropertyChanged(() => EnableFraming);
			}
		}

		public bool CanEnableFraming => _currentPlotter == null || !_currentPlotter.IsConveyor || DoNotAdvanceConveyer;

		public double FrameSize
		{
			get => _frameSize;
			// Values at or below the column width held by the sorting options source, not the
			// ColumnWidth edited in this dialog, are ignored without notification, and values
			// above MaxFrameWidth are clamped. Example: with a stored width of 20 and a maximum of
			// 98, 15 is ignored, 150 stores 98 and 50 stores 50.
			set
			{
				if(value <= _sortingOptionsSource.GetOptions().ColumnWidth)
				{
					return;
				}

				if(value > MaxFrameWidth)
				{
					value = MaxFrameWidth;
				}

				_frameSize = value;
				RaisePropertyChanged(() => FrameSize);
			}
		}

		public double AlignLineLength
		{
			get => _alignLineLength;
			set => Set(() => AlignLineLength, ref _alignLineLength, value);
		}

		/// <summary>
		/// Read from the sorting options source on every access, so it reflects the stored options
		/// rather than unapplied edits.
		/// </summary>
		public double MinFrameWidth => _sortingOptionsSource.GetOptions().ColumnWidth;

		public double MaxFrameWidth
		{
			get;
		}

		public bool StartNextTableAtLocalHome
		{
			get; set;
		}

		public bool StartLastTableAtLocalHome
		{
			get; set;
		}

		/// <summary>
		/// Recuts are available only when neither horizontal/vertical sorting nor common line
		/// removal is on; both of those setters raise this flag.
		/// </summary>
		public bool RecutsEnabled => !_horizVertSortingEnabled && !_removeCommonLines;

		public bool RecutAllIncompleteCopiesAfterFailedPlot
		{
			get => _recutAllIncompleteCopiesAfterFailedPlot;
			set => Set(() => RecutAllIncompleteCopiesAfterFailedPlot, ref _recutAllIncompleteCopiesAfterFailedPlot, value);
		}

		public bool AutoScrollPlottingView
		{
			get => _autoScrollPlottingView;
			set => Set(() => AutoScrollPlottingView, ref _autoScrollPlottingView, value);
		}

		public bool ShowRemoveRecutNestWarning
		{
			get; set;
		}

		public ObservableCollection<CustomDataTemplate> CustomData
		{
			get;
		}

		public RelayCommand AddDataTemplateCommand => _addDataTemplateCommand ?? (_addDataTemplateCommand = new RelayCommand(AddDataTemplate, CanAddDataTemplate));

		/// <summary>
		/// New templates get the same remove handler as loaded ones, so they can take themselves
		/// out of the list.
		/// </summary>
		private void AddDataTemplate()
		{
			CustomDataTemplate template = new CustomDataTemplate();
			template.RemoveRequested += CustomDataTemplate_RemoveRequested;
			CustomData.Add(template);
		}

		/// <summary>
		/// Unsubscribes before removing, so a removed template no longer holds this dialog's
		/// handler through its event.
		/// </summary>
		private void CustomDataTemplate_RemoveRequested(object sender, EventArgs e)
		{
			CustomDataTemplate template = (CustomDataTemplate)sender;
			template.RemoveRequested -= CustomDataTemplate_RemoveRequested;
			CustomData.Remove(template);
		}

		/// <summary>
		/// CanExecute for AddDataTemplateCommand; adding stops once the list holds four entries.
		/// </summary>
		private bool CanAddDataTemplate()
		{
			return CustomData.Count < MaximumCustomPlottingDataItems;
		}

		public NozzleRowOption SelectedPrinterNozzleRow
		{
			get => _selectedNozzleRowOption;
			// Stores the choice and refreshes IsPrinterNozzleRowDifferentFromDefault, which
			// compares it with the PlottingSettings default.
			set
			{
				_selectedNozzleRowOption = value;
				RaisePropertyChanged(() => IsPrinterNozzleRowDifferentFromDefault);
			}
		}

		public bool IsPrinterNozzleRowDifferentFromDefault => !(_selectedNozzleRowOption == Quaneren.Plotting.UI.PlottingSettings.SelectedPrinterNozzleRowDefault);

		/// <summary>
		/// Bound to ApplyCommand. It first writes the PlottingSettings values. It then builds
		/// SortingOptions with zero, negative or NaN numbers replaced by defaults, and passes that
		/// same instance to both the tool priority list container and the sorting source. Finally
		/// it builds and stores PlotOptions.
		/// </summary>
		private void Apply()
		{
			SettingsSource.PlottingSettings.RecutAllIncompleteCopiesAfterFailedPlot = _recutAllIncompleteCopiesAfterFailedPlot;
			SettingsSource.PlottingSettings.AutoScrollPlottingView = _autoScrollPlottingView;
			SettingsSource.PlottingSettings.ShowRemoveRecutNestWarning = ShowRemoveRecutNestWarning;
			SettingsSource.PlottingSettings.CustomData = CustomData.ToList();
			SettingsSource.PlottingSettings.ShowPostPlotDialog = ShowPostPlotDialog;
			SettingsSource.PlottingSettings.CheckForEntitiesTooShortForUndercut = CheckForEntitiesTooShortForUndercut;
			SettingsSource.PlottingSettings.ShowTimeToPlot = ShowTimeToPlot;
			SettingsSource.PlottingSettings.ShowPlotLog = ShowPlotLog;
			SettingsSource.PlottingSettings.PickupSettings.ShowWindowAutomatically = ShowPickupViewAutomatically;
			SettingsSource.PlottingSettings.SelectedLabelTemplate = LabelPrintingContext.GetTemplate();
			SettingsSource.PlottingSettings.LastLabelConveyDelay = LastLabelConveyDelay;
			SettingsSource.PlottingSettings.DropGripperWhenPlottingVerticalLines = DropGripperWhenPlottingVerticalLines;
			SettingsSource.PlottingSettings.SelectedPrinterNozzleRow = SelectedPrinterNozzleRow;

			// Example: a ColumnWidth of -5 or NaN falls back to
			// SingleColumnSorter.DefaultColumnWidth, while 12 is kept.
			double columnWidth = GetValidPositiveValue(ColumnWidth, SingleColumnSorter.DefaultColumnWidth);
			double commonLineTolerance = GetValidPositiveValue(CommonLineTolerence, 0.011);
			double horizontalVerticalTolerance = GetValidPositiveValue(HorizontalVerticalTolerence, 0.001);
			SortingOptions sortingOptions = new SortingOptions(columnWidth, ElementOptimization, CycleOptimization, MarkingOrder, _horizVertSortingEnabled, HorizontalVerticalSortingOrder, horizontalVerticalTolerance, RemoveCommonLines, commonLineTolerance, EnableFraming, FrameSize, AlignLineLength, OmitLinesOnMaterialEdge, MaterialEdgeTolerance);

			ToolReferencePriorityList priorityList = ToolOrder.GetToolReferencePriorityList();
			_priorityListSource.Update(new ToolReferencePriorityListContainer(priorityList, sortingOptions));
			_sortingOptionsSource.Update(sortingOptions);

			// A zero, negative or NaN distance is stored as 3.0.
			double distanceBeyondNest = GetValidPositiveValue(DistanceBeyondNest, 3.0);
			// When no cutoff tool is selected, a null tool reference is stored.
			ToolReference cutOffToolReference = CutOffTool == null ? null : AvailableCutoffTools.GetToolReference(CutOffTool);
			PlotOptions plotOptions = new PlotOptions(ParkPosition, distanceBeyondNest, CutOffRight, cutOffToolReference, InternalNotchExecutionStyle, DoNotAdvanceConveyer, DoNotConveyLastFrame, ManualFrameConvey, HideOverlapAndEdgeSpacing, StartBlowerOnJobStart, StopBlowerOnJobComplete, ClosePlotDialogOnJobComplete, StartNextTableAtLocalHome, StartLastTableAtLocalHome, _cutoffGap, _cutoffIsCenterOut);
			_plottingOptionsSource.Update(plotOptions);
		}

		public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(Apply));

		/// <summary>
		/// Assigned only by ShowDialog; a dialog constructed directly has no reset command.
		/// </summary>
		public RelayCommand ResetAllCommand
		{
			get; set;
		}

		/// <summary>
		/// Returns defaultValue for NaN, zero or negative input and returns value otherwise, so
		/// positive infinity passes through unchanged.
		/// </summary>
		private static double GetValidPositiveValue(double value, double defaultValue)
		{
			if(double.IsNaN(value) || value <= 0.0)
			{
				return defaultValue;
			}

			return value;
		}

		public static readonly object PlotOptionsValidationKey = new object();
	}
}
