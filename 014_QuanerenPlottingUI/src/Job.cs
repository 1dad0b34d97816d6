/*
 * Runs one plotting session as a WPF view model. It clones the project, sorts the current nest
 * into a process tree and feeds the resulting passes or conveyor frames to a PolarisDriver as
 * command generators. Start initializes and qualifies the machine; ExecuteJob then sorts on a
 * worker thread and dispatches to ExecuteConveyerFrames, ExecuteFrames or ExecutePasses by the
 * shape of the tree. Driver events flow back to update the log, position, pattern visuals, pickup
 * dialog and projector, and the driver's state stream sets State, which decides when a job counts
 * as started or completed. Repeat and next-table requests rerun ExecuteJob, and Cancel
 * disconnects, detaches handlers and hands timing data to JobDataCompleteCallback; because many
 * handlers fire off the UI thread, view updates are posted to the application dispatcher.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.States;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Sorting;
using Quaneren.Plotting.UI.Log;
using Quaneren.Plotting.UI.Pickup;
using Quaneren.Plotting.UI.Projection;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Plotting;
using Quaneren.Presentation.Plotting.Actions;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core.CallabexDiscovery;
using Action = System.Action;
using State = Quaneren.Core.States.State;

namespace Quaneren.Plotting.UI {
  public partial class Job : ObservableObject {
    /// <summary>
    /// Called from ExecuteJob once the nest has sorted and passed the tool capability checks, just
    /// before the first component runs, with the cloned project, the unresolved tool map and the
    /// job's custom data.
    /// </summary>
    public delegate void DataCollection(
      PresentationProject project,
      ToolMap toolMap,
      IReadOnlyList<KeyValuePair<string, string>> customData
    );

    /// <summary>
    /// Called by CompleteJobData each time a table is left: on repeat, on next table and on a
    /// confirmed Cancel. The timeline arrives as a copied read-only list, and the last argument is
    /// the driver's reader method itself, so the receiver decides whether and when to read machine
    /// usage from the controller.
    /// </summary>
    public delegate void JobDataComplete(
      bool jobStarted,
      bool succeeded,
      TimeSpan tableActive,
      TimeSpan pauseActive,
      TimeSpan eStopActive,
      IReadOnlyList<PlotTimeLineEvent> timeLine,
      Func<UserDataSettings> readMachineUsage
    );


    /// <summary>
    /// Picks the prefix and dispatcher priority in LogMessage: Transmit is tagged Tx, any other
    /// value Rx.
    /// </summary>
    public enum LogBuffer {
      Transmit,
      Received
    }

    /// <summary>
    /// Replaces the driver's ExecutingJob state when the plotter cannot cancel a running job; the
    /// State setter makes the swap.
    /// </summary>
    public static readonly State ExecutingJobNoCancel = new State("ExecutingJobNoCancel");
    /// <summary>
    /// Set by InitializeDevice once the driver reports Ready, while machine info and flash
    /// parameters are read.
    /// </summary>
    public static readonly State QueryingMachineProperties = new State("QueryingMachineProperties");
    /// <summary>
    /// Set by ExecuteJob while the nest is being sorted and timed, before any component is sent.
    /// </summary>
    public static readonly State GeneratingInstructions = new State("GeneratingInstructions");

    private readonly QuanerenRectangularPlotter _plotter;
    private readonly MachineVersionList _versionList;
    private readonly ToolMap _toolMap;
    private PriorityListContainer _priorityList;
    private readonly PlotOptions _plotOptions;
    private readonly SortingOptions _sortOptions;
    private readonly JobOptions _jobOptions;
    /// <summary>
    /// Link from the driver's state broadcaster to the action block that sets State; disposing it
    /// in Cancel stops further state updates.
    /// </summary>
    private readonly IDisposable _stateBlockDisposable;
    private readonly IProjectorController _projector;
    private readonly IProjectorSettings _projectorSettingsSource;
    private readonly IRenderingSettings _renderingSettings;
    /// <summary>
    /// Holds received text that has not yet been closed by a newline; LogOrBufferMessage completes
    /// it with the next chunk that carries one.
    /// </summary>
    private readonly StringBuilder _receiveBuffer = new StringBuilder();
    /// <summary>
    /// Number of times the same table is to be run; values above 1 switch on the quota logic in
    /// State, HasQuota, CanRepeatLastTable and NextTableAvailable.
    /// </summary>
    private readonly int _totalRunCount;
    /// <summary>
    /// Bound to the log view and saved to disk in Cleanup; entries are only added on the dispatcher
    /// thread through LogMessage.
    /// </summary>
    private readonly ObservableCollection<string> _plotLog = new ObservableCollection<string>();

    /// <summary>
    /// Low X and Y machine ranges taken from MachineInfo during initialization and passed to
    /// CalcMaxStartBounds for every component.
    /// </summary>
    private double _lowerBoundX;
    private double _lowerBoundY;
    private PickupDialog _pickupDialog;
    /// <summary>
    /// Keeps the pickup window from opening by itself more than once per Job, even after the user
    /// closes it.
    /// </summary>
    private bool _hasShownPickupDialogAutomatically;
    private RelayCommand _showPlotLogCommand;
    private string _faultMessage;
    private string _connectionAddress;
    private PresentationProject _project;
    private readonly IToolCollectionSource _toolCollectionSource;
    private readonly IPresentationSettingsSource _settingsSource;
    private State _state;
    private Point2d _currentPosition = Point2d.Zero;
    /// <summary>
    /// Set inside each command generator once the driver supplies local home and local origin;
    /// projector updates snapshot it and JobStartPoint exposes it.
    /// </summary>
    private Point2d _jobStartPoint = Point2d.Zero;
    private List<KeyValuePair<Tool, string>> _toolLocations;
    private Dictionary<Tool, MountPoint> _mountPointMap;
    /// <summary>
    /// Sorted tree of the run in progress; null before sorting and cleared once the frames finish,
    /// and read by pattern-end and static projector handling to see whether a pattern returns in a
    /// later pass.
    /// </summary>
    private IProcessTreeRoot<Entity> _currentJob;
    /// <summary>
    /// Non-null only while the current run is a conveyor job; several handlers use it as their
    /// conveyor-mode test.
    /// </summary>
    private ConveyerFrames<Entity> _conveyerFrames;
    private int _frameCount;
    /// <summary>
    /// _frameIndex and _passIndex are zero-based; FrameNumber and PassNumber expose them one-based.
    /// </summary>
    private int _frameIndex;
    private int _jobNumber = 1;
    private int _passCount;
    private int _passIndex;
    private RelayCommand _connectCommand;
    private RelayCommand _cancelCommand;
    private RelayCommand _continueCommand;
    private RelayCommand _repeatTableCommand;
    private RelayCommand _nextTableCommand;
    /// <summary>
    /// Cleared when the last of _totalRunCount runs completes or reaches the next table, which
    /// turns HasQuota off.
    /// </summary>
    private bool _quotaNotFulfilled = true;
    /// <summary>
    /// True for the first frame of a run; NextConveyorFrame clears it so ExecuteConveyerFrames asks
    /// QueryForNestedCopiesCallback for the copies of the next batch.
    /// </summary>
    private bool _firstFrameInJob = true;
    /// <summary>
    /// Running numbering of patterns shown in the pickup views, in order of first appearance;
    /// cleared at each table start.
    /// </summary>
    private readonly List<NumberedCopyId> _numberedCopyIds = new List<NumberedCopyId>();
    private RelayCommand _showPickupViewCommand;

    private string _timeToPlot = Resources.CalculatingEllipses;

    /// <summary>
    /// Checks the required arguments, builds the plotting view, the option set and the driver from
    /// the given sources, and links the driver's state stream to State. No device communication
    /// happens here; Start does that. If the plotter reports itself unsupported, an error box is
    /// shown and the constructor returns before the driver is created.
    /// </summary>
    public Job(
      IPlotterSource plotterSource,
      Plotter plotter,
      MachineVersionList versionList,
      IProjectFileSource projectSource,
      PresentationProject project,
      DataSourcesService sourcesService,
      LabelPrintingPlottingDataSource labelPrintingPlottingDataSource,
      IPresentationSettingsSource settingsSource,
      IProjectorSettings projectorSettingsSource,
      IRenderingSettings renderingSettings,
      IResourceLifetimeManager lifetimeManager,
      JobOptions options,
      IProjectorController projector,
      int totalRunCount = 1) {

      if (plotter == null) {
        throw new NullReferenceException("plotter");
      }

      if (plotter.ConnectionInfo == null) {
        throw new NullReferenceException("ConnectionInfo");
      }

      if (project == null) {
        throw new NullReferenceException("project");
      }

      if (sourcesService == null) {
        throw new NullReferenceException("sourcesService");
      }

      if (!plotter.IsSupported()) {
        UniformMessageBox.ShowError(Resources.OnlyPolarisDriverSupported);
        return;
      }

      _plotter = (QuanerenRectangularPlotter) plotter;

      _versionList = versionList;
      // The job works on a clone built for options.Copies, so nest advances and re-sorting made
      // here apply to the clone rather than the caller's project.
      _project = CloneProject(project, options.Copies);

      ProjectDefinition = new ProjectDefinition(projectSource, _project, sourcesService.ToolCollectionSource, sourcesService.TemplatesDataSource);

      _toolCollectionSource = sourcesService.ToolCollectionSource;
      _toolMap = new ToolMap(_project.ToolReferences, _toolCollectionSource.GetToolCollection());

      _priorityList = sourcesService.PriorityListSource.GetPriorityList();
      _plotOptions = sourcesService.PlottingOptionsSource.GetOptions();
      _sortOptions = sourcesService.SortingOptionsSource.GetOptions();
      _jobOptions = options;

      _settingsSource = settingsSource;

      _projectorSettingsSource = projectorSettingsSource;
      _renderingSettings = renderingSettings;
      _projector = projector;
      _totalRunCount = totalRunCount;

      // Table counters are hidden when the current nest is already the last one, for example nest
      // 3 of 3.
      TableInfoVisibility = _project.CurrentNestNumber == _project.CurrentMaterialNests.Count
        ? Visibility.Collapsed
        : Visibility.Visible;

      AutomationManager = _jobOptions.JobAutomationManager;
      AutomationRunInfoVisibility = options.JobAutomationManager != null
        ? Visibility.Visible
        : Visibility.Collapsed;

      LabelPrintingPlottingDataSource = labelPrintingPlottingDataSource;
      LifetimeManager = lifetimeManager;

      PlottingView = new PlottingView {
        ProjectDefinition = ProjectDefinition,
        ResourceLifetimeManager = lifetimeManager,
        PresentationSettingsSource = settingsSource,
        ProjectorSettingsSource = projectorSettingsSource,
        IsPlacementGroupsVisible = _settingsSource.PlottingSettings.IsPlacementGroupsVisible
      };

      PlottingView.AddActions(
        new ShowRecutTip(PlottingView),
        new MarkCopyForRecut(PlottingView),
        new ScrollLeft(PlottingView),
        new ScrollRight(PlottingView)
      );

      // Recut actions are enabled only when neither horizontal/vertical sorting nor common-line
      // removal is switched on.
      PlottingView.EnableRecuts = !_sortOptions.HorizontalVerticalSortingEnabled && !_sortOptions.RemoveCommonLines;

      // The bindings are attached after the view finishes loading; the handler removes itself
      // first, so a later Completed does not bind a second time.
      EventHandler completedHandler = null;
      completedHandler = (sender, args) => {
        PlottingView.Completed -= completedHandler;

        BindingOperations.SetBinding(
          PlottingView,
          PlottingViewBase.IsPlacementGroupsVisibleProperty,
          new Binding(nameof(settingsSource.PlottingSettings.IsPlacementGroupsVisible)) {
            Source = settingsSource.PlottingSettings
          }
        );

        BindingOperations.SetBinding(
          PlottingView,
          PlottingView.ViewModeProperty,
          new Binding(nameof(settingsSource.PlottingSettings.PlottingViewMode)) {
            Source = settingsSource.PlottingSettings
          }
        );

        BindingOperations.SetBinding(
          PlottingView,
          PlottingViewBase.RendererOptionProperty,
          new Binding(nameof(renderingSettings.SelectedRendererOption)) {
            Source = renderingSettings
          }
        );

        BindingOperations.SetBinding(
          PlottingView,
          PlottingViewBase.EnableGeometrySmoothingProperty,
          new Binding(nameof(renderingSettings.EnableGeometrySmoothing)) {
            Source = renderingSettings
          }
        );

        BindingOperations.SetBinding(
          PlottingView,
          PlottingViewBase.EnableFillOutliningProperty,
          new Binding(nameof(renderingSettings.EnableFillOutlining)) {
            Source = renderingSettings
          }
        );
      };
      PlottingView.Completed += completedHandler;

      // A priority list stored as tool references is turned into one holding the actual tools of
      // the current collection before sorting uses it.
      if (_priorityList is ToolReferencePriorityListContainer refPriorityList) {
        _priorityList = new ToolPriorityListContainer(refPriorityList, _toolCollectionSource.GetToolCollection());
      }

      // A list saved without sorting options gets the file source's default sorting options.
      if (_priorityList.SortingOptions == null) {
        _priorityList = (PriorityListContainer)_priorityList.WithSortingOptions(SortingOptionsFileSource.DefaultSortingOptions);
      }

      PolarisDriver = new PolarisDriver(
        plotterSource,
        _plotter,
        projector,
        _settingsSource.PlottingSettings,
        labelPrintingPlottingDataSource,
        _plotOptions.StartBlowerOnJobStart,
        _plotOptions.StopBlowerOnJobComplete
      );

      // A cancel raised by the driver goes through Cancel, which detaches this handler again once
      // the disconnect succeeds.
      PolarisDriver.Cancelled += Driver_Canceled;

      // Each broadcast state is applied through the State setter on the action block's thread,
      // which is why State raises its notification through the dispatcher.
      _stateBlockDisposable = PolarisDriver.StateBroadcaster.LinkTo(
        new ActionBlock<State>(
          s => {
            State = s;
          }
        )
      );
    }

    #region Public Properties

    public LabelPrintingPlottingDataSource LabelPrintingPlottingDataSource { get; }

    public IResourceLifetimeManager LifetimeManager { get; }

    public ProjectDefinition ProjectDefinition { get; private set; }

    public PlottingView PlottingView { get; }

    public PolarisDriver PolarisDriver { get; }

    /// <summary>
    /// Set when State reaches JobCompleted, or when the driver disconnects out of a waiting state;
    /// reported through Canceled and JobDataCompleteCallback.
    /// </summary>
    public bool IsJobCompletedStateReached { get; private set; }

    /// <summary>
    /// Reset at the start of each run and set once the driver enters ExecutingJob.
    /// </summary>
    public bool DidJobStart { get; private set; }

    public Point2d JobStartPoint => _jobStartPoint;

    public DataCollection JobDataCollectionCallback { get; set; }

    public JobDataComplete JobDataCompleteCallback { get; set; }

    public delegate ReadOnlyCollection<Copy> QueryFotNestedCopies();

    /// <summary>
    /// Used by conveyor runs with QueryForNestedCopies, from the second frame on, to fetch the
    /// copies to plot next; a null or empty answer ends the job.
    /// </summary>
    public QueryFotNestedCopies QueryForNestedCopiesCallback { get; set; }

    /// <summary>
    /// Cancels first so the driver disconnects, then rotates the plot logs and saves this session's
    /// log before releasing the view and any open pickup dialog.
    /// </summary>
    public override void Cleanup() {
      Cancel();

      PlotLogUtilities.CheckLastPlotLogFolderPath();
      PlotLogUtilities.RotateLogs();
      PlotLogUtilities.WritePlotLogToFile(Quaneren.Plotting.Constants.LastPlotLogPath, _plotLog);

      PlottingView.Cleanup();

      if (_pickupDialog != null) {
        _pickupDialog.WindowClosed -= PickupDialog_WindowClosed;
        _pickupDialog.Cleanup();
        _pickupDialog = null;
      }
    }

    private void Driver_Canceled(object sender, EventArgs eventArgs) => Cancel();

    public event EventHandler GantryCleared;

    private void PolarisDriver_GantryClearEvent(object sender, EventArgs e) =>
      GantryCleared?.Invoke(this, e);

    #endregion

    public RelayCommand ShowPlotLogCommand => _showPlotLogCommand ??= new RelayCommand(ShowPlotLog);

    private void ShowPlotLog() {
      PlotLogDialog.ShowDialog(_plotLog);
    }

    /// <summary>
    /// Timestamps one line and posts its addition to the dispatcher without waiting, since driver
    /// events arrive on other threads; blank messages are dropped and nothing is logged when no
    /// Application exists. Transmitted lines use ContextIdle, which WPF runs after Background, the
    /// priority used for received lines.
    /// </summary>
    private void LogMessage(LogBuffer buffer, string message) {
      if (string.IsNullOrWhiteSpace(message)) {
        return;
      }

      string prefix;
      DispatcherPriority priority;

      switch (buffer) {
        case LogBuffer.Transmit:
          prefix = "Tx";
          priority = DispatcherPriority.ContextIdle;
          break;

        default:
          prefix = "Rx";
          priority = DispatcherPriority.Background;
          break;
      }

      // hh is the 12-hour clock, so an entry reads like [02:05:09.123] Rx: text.
      var fullMessage = string.Format(
        CultureInfo.InvariantCulture, "[{0:hh:mm:ss.fff}] {1}: {2}", DateTime.Now, prefix, message.Trim()
      );

      Application.Current?.Dispatcher?.BeginInvoke(
        (Action)(() => {
          PlotLog.Add(fullMessage);
        }),
        priority
      );
    }

    private void PolarisDriver_MessageSent(object center, EventArgs<string> args) {
      LogMessage(LogBuffer.Transmit, args.Value);
    }

    /// <summary>
    /// Rebuilds whole received lines from arbitrary chunks. CRLF is normalised only for the newline
    /// test; a chunk without a newline is buffered, and a chunk with one closes the buffered line
    /// with its first piece and logs each further piece on its own.
    /// </summary>
    private void LogOrBufferMessage(string message) {
      var fixedMessage = message.Replace("\r\n", "\n");

      if (fixedMessage.Contains('\n') == false) {
        _receiveBuffer.Append(fixedMessage);
        return;
      }

      // The raw message is split, so a CRLF leaves a carriage return on each piece; LogMessage
      // trims it.
      var messages = message.Split('\n');

      // append the part of the message up to and including the newline to existing buffer and clear it
      _receiveBuffer.Append(messages[0]);
      LogMessage(LogBuffer.Received, _receiveBuffer.ToString());
      _receiveBuffer.Clear();

      // log all full lines contained in single message
      for (var i = 1; i < messages.Length; i++) {
        // Example: with AB buffered and the chunk C\nD\n, ABC was logged above, D is logged here,
        // and the final empty piece is dropped by LogMessage's blank check.
        LogMessage(LogBuffer.Received, messages[i]);
      }
    }

    private void PolarisDriver_MessageReceived(object center, EventArgs<string> args) {
      LogOrBufferMessage(args.Value);
    }

    /// <summary>
    /// CoordinatesChanged and CoordinatesReported both land here; the setter notifies
    /// CurrentPosition, X and Y.
    /// </summary>
    private void PolarisDriver_CoordinatesChanged(object sender, EventArgs<Coordinate> e) {
      CurrentPosition = new Point2d(e.Value.X, e.Value.Y);
    }

    #region Pattern Visual State

    /// <summary>
    /// Run before each later pass of a frame: visuals marked Finished go back to Started, and all
    /// other states are left as they are.
    /// </summary>
    private void SetVisualStateToStarted() {
      if (PlottingView.Visuals == null) {
        return;
      }

      foreach (var visual in PlottingView.Visuals) {
        if (visual.Value.VisualState == PlottingVisualState.Finished) {
          visual.Value.VisualState = PlottingVisualState.Started;
        }
      }
    }

    /// <summary>
    /// Assigns only where the state differs from the target.
    /// </summary>
    private void SetVisualStateInAll(PlottingVisualState state) {
      if (PlottingView.Visuals == null) {
        return;
      }

      foreach (var visual in PlottingView.Visuals) {
        if (visual.Value.VisualState != state) {
          visual.Value.VisualState = state;
        }
      }
    }

    private void ClearPatternVisualStates() {
      SetVisualStateInAll(PlottingVisualState.Waiting);
    }

    /// <summary>
    /// Finds the visual whose copy has the given pattern id; returns null when there are no visuals
    /// or no match, which tells callers to skip their follow-up work.
    /// </summary>
    private Copy ChangePatternVisualState(Guid id, PlottingVisualState state) {
      if (PlottingView.Visuals == null) {
        return null;
      }

      var keyValuePair = PlottingView.Visuals.Keys.FirstOrDefault(c => c.Id == id);
      if (keyValuePair != null) {
        PlottingView.Visuals[keyValuePair].VisualState = state;
      }

      return keyValuePair;
    }

    /// <summary>
    /// Marks the pattern Started and, only when auto-scroll is on in scrollable view mode and the
    /// pattern was found, scrolls the view to it.
    /// </summary>
    private void PolarisDriver_PatternStartReceived(object sender, EventArgs<Guid> e) {
      var keyValuePair = ChangePatternVisualState(e.Value, PlottingVisualState.Started);

      if (!_settingsSource.PlottingSettings.AutoScrollPlottingView ||
          _settingsSource.PlottingSettings.PlottingViewMode != PlottingViewMode.Scrollable ||
          keyValuePair == null) {
        return;
      }

      PlottingView.ZoomTo(keyValuePair);
    }

    /// <summary>
    /// A pattern that is plotted again in an upcoming frame (conveyor) or pass stays Started, so it
    /// turns Finished only after its last occurrence; the static projector is then told which
    /// pattern ended.
    /// </summary>
    private void PolarisDriver_PatternEndReceived(object sender, EventArgs<Guid> e) {
      PlottingVisualState state = PlottingVisualState.Finished;

      if (_conveyerFrames != null) {
        if (_conveyerFrames.IsPatternInAnUpcomingFrame(
          _frameIndex,
          _passIndex,
          e.Value)
        ) {
          state = PlottingVisualState.Started;
        }
      }
      else if (_currentJob.IsPatternInAnUpcomingPass(_frameIndex, _passIndex, e.Value)) {
        state = PlottingVisualState.Started;
      }

      ChangePatternVisualState(e.Value, state);
      UpdateStaticProjectorImage(e.Value);
    }

    #endregion

    public string FaultMessage => _faultMessage;

    /// <summary>
    /// Stores the fault text and posts the notification, since the driver raises faults off the UI
    /// thread.
    /// </summary>
    private void PolarisDriver_FaultEncountered(object sender, EventArgs<QuanerenPlottingFaultException> e) {
      _faultMessage = e.Value.Message;

      DispatchRaisePropertyChanged(
        () => FaultMessage
      );
    }

    /// <summary>
    /// Subscribed in InitializeDevice before InitializeAsync, so messages and coordinates exchanged
    /// during initialization reach the log and display; conveyor, frame and gantry events are
    /// subscribed only for conveyor plotters.
    /// </summary>
    private void RegisterDriverEvents() {
      PolarisDriver.MessageSent += PolarisDriver_MessageSent;
      PolarisDriver.MessageReceived += PolarisDriver_MessageReceived;
      PolarisDriver.CoordinatesChanged += PolarisDriver_CoordinatesChanged;
      PolarisDriver.CoordinatesReported += PolarisDriver_CoordinatesChanged;
      PolarisDriver.TableConnectedEvent += PolarisDriver_StartTableEvent;
      PolarisDriver.EndTableEvent += PolarisDriver_EndTableEvent;
      PolarisDriver.RepeatTableRequested += PolarisDriver_RepeatTableRequested;
      PolarisDriver.NextTableRequested += PolarisDriver_NextTableRequested;
      PolarisDriver.PatternStarted += PolarisDriver_PatternStartReceived;
      PolarisDriver.PatternEnded += PolarisDriver_PatternEndReceived;
      PolarisDriver.FaultEncountered += PolarisDriver_FaultEncountered;
      PolarisDriver.LabelTaken += PolarisDriver_LabelTaken;

      if (_plotter.IsConveyor) {
        PolarisDriver.BeginConveyEvent += PolarisDriver_BeginConveyHandler;
        PolarisDriver.NextConveyorFrame += PolarisDriver_NextConveyorFrame;
        PolarisDriver.GantryClearEvent += PolarisDriver_GantryClearEvent;
      }
    }

    /// <summary>
    /// Detaches every handler attached above, conveyor ones included; called on each failed
    /// initialization path and in Cancel.
    /// </summary>
    private void UnregisterDriverEvents() {
      PolarisDriver.MessageSent -= PolarisDriver_MessageSent;
      PolarisDriver.MessageReceived -= PolarisDriver_MessageReceived;
      PolarisDriver.CoordinatesChanged -= PolarisDriver_CoordinatesChanged;
      PolarisDriver.CoordinatesReported -= PolarisDriver_CoordinatesChanged;
      PolarisDriver.TableConnectedEvent -= PolarisDriver_StartTableEvent;
      PolarisDriver.EndTableEvent -= PolarisDriver_EndTableEvent;
      PolarisDriver.RepeatTableRequested -= PolarisDriver_RepeatTableRequested;
      PolarisDriver.NextTableRequested -= PolarisDriver_NextTableRequested;
      PolarisDriver.BeginConveyEvent -= PolarisDriver_BeginConveyHandler;
      PolarisDriver.NextConveyorFrame -= PolarisDriver_NextConveyorFrame;
      PolarisDriver.PatternStarted -= PolarisDriver_PatternStartReceived;
      PolarisDriver.PatternEnded -= PolarisDriver_PatternEndReceived;
      PolarisDriver.FaultEncountered -= PolarisDriver_FaultEncountered;
      PolarisDriver.GantryClearEvent -= PolarisDriver_GantryClearEvent;
      PolarisDriver.LabelTaken -= PolarisDriver_LabelTaken;
    }

    public QuanerenRectangularPlotter Plotter => _plotter;

    private string GetConnectionAddress() {
      return _plotter.ConnectionInfo.ChannelInfo.ToString();
    }

    /// <summary>
    /// Built once from the channel info and cached for later reads.
    /// </summary>
    public string ConnectionAddress => _connectionAddress ??= GetConnectionAddress();

    /// <summary>
    /// Posts the property change to the UI dispatcher without waiting, so callers on driver or
    /// action-block threads return at once; the notification is lost when no Application exists.
    /// </summary>
    private void DispatchRaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) {
      Application.Current?.Dispatcher?.BeginInvoke(
        (Action)(
          () => {
            RaisePropertyChanged(propertyExpression);
          }
        )
      );
    }

    #region public methods

    public PresentationProject Project => _project;

    public IToolCollectionSource ToolCollectionSource => _toolCollectionSource;

    public IPresentationSettingsSource SettingsSource => _settingsSource;

    /// <summary>
    /// Receives every driver state. ExecutingJob becomes ExecutingJobNoCancel when the plotter
    /// cannot cancel a running job, and marks the job as started. JobCompleted marks completion,
    /// retires the quota on the last of several runs, and closes the job when no quota remains and
    /// either several runs were requested or the options ask to close on completion. Disconnecting
    /// out of a waiting state also counts as completion.
    /// </summary>
    public State State {
      get => _state;
      private set {
        var oldState = _state;

        if (value == PolarisDriver.ExecutingJob && !_plotter.CanCancelRunningJob) {
          _state = ExecutingJobNoCancel;
        }
        else {
          _state = value;
        }

        DispatchRaisePropertyChanged(() => State);

        // Tests value rather than _state, so a swapped-in ExecutingJobNoCancel still counts as a
        // start.
        if (value == PolarisDriver.ExecutingJob) {
          DidJobStart = true;
          return;
        }

        if (_state == PolarisDriver.JobCompleted) {
          IsJobCompletedStateReached = true;

          DispatchRaisePropertyChanged(() => FinishMessage);

          // Example: with 3 runs, completing run 3 clears the quota and refreshes the repeat
          // command; completing run 2 leaves it, and the dialog waits for a repeat.
          if (_jobNumber == _totalRunCount && _totalRunCount > 1) {
            _quotaNotFulfilled = false;

            DispatchRaisePropertyChanged(() => RepeatTableCommand);
            DispatchRaisePropertyChanged(() => HasQuota);
          }

          // With a single run HasQuota is always false, so only ClosePlotDialogOnJobComplete
          // closes the job here.
          if (!HasQuota) {
            if (_totalRunCount > 1 || _plotOptions.ClosePlotDialogOnJobComplete) {
              Cancel();
            }
          }

          ChangedToJobCompleted?.Invoke(this, EventArgs.Empty);
          return;
        }

        // Disconnecting from any of these waiting states sets the completion flag; from other
        // states the flag keeps its value.
        if (_state == PolarisDriver.Disconnecting) {
          if (oldState == PolarisDriver.WaitingForStart ||
              oldState == PolarisDriver.WaitingForReady ||
              oldState == PolarisDriver.WaitingForOnline ||
              oldState == PolarisDriver.WaitingForFrameStart ||
              oldState == PolarisDriver.WaitingForPassStart ||
              oldState == PolarisDriver.WaitingForNextComponent) {
            IsJobCompletedStateReached = true;
          }
        }
      }
    }

    public event EventHandler ChangedToJobCompleted;

    public Point2d CurrentPosition {
      get => _currentPosition;
      // Also notifies the derived X and Y coordinates, all through the dispatcher.
      set {
        _currentPosition = value;

        DispatchRaisePropertyChanged(() => CurrentPosition);
        DispatchRaisePropertyChanged(() => X);
        DispatchRaisePropertyChanged(() => Y);
      }
    }

    public double X => _currentPosition.X;

    public double Y => _currentPosition.Y;

    /// <summary>
    /// A plotter reporting an unlimited curve speed shows its free-travel speed instead.
    /// </summary>
    public double MaxCurveSpeed => double.IsPositiveInfinity(_plotter.MaxCurveSpeed)
      ? _plotter.MaxFreeSpeed
      : _plotter.MaxCurveSpeed;

    /// <summary>
    /// Called from each header generator, so the speed readouts follow the mount point map of the
    /// component being sent.
    /// </summary>
    public void UpdateSpeedDisplay() {
      DispatchRaisePropertyChanged(() => MaxMarkSpeed);
      DispatchRaisePropertyChanged(() => MaxCutSpeed);
      DispatchRaisePropertyChanged(() => MaxFreeSpeed);
    }

    /// <summary>
    /// Slowest marking speed among the mapped mount points for the current material, read through
    /// GetMaxPlotSpeed.
    /// </summary>
    public double MaxMarkSpeed => GetMaxPlotSpeed();

    public double MaxCutSpeed => GetMaxCutSpeed();

    public double MaxFreeSpeed => GetMaxFreeSpeed();

    public double MaxAccelerationSpeed => _plotter.MaxAcceleration;

    public string CurrentMaterialId => _project.CurrentMaterialTemplate.MaterialId;

    public string CurrentMaterialName => _project.CurrentMaterialName;

    public double CurrentMaterialWidth => _project.CurrentMaterialWidth;

    public List<KeyValuePair<Tool, string>> ToolLocations {
      get => _toolLocations;
      set => Set(() => ToolLocations, ref _toolLocations, value);
    }

    public Dictionary<Tool, MountPoint> MountPointMap {
      get => _mountPointMap;
      set => Set(() => MountPointMap, ref _mountPointMap, value);
    }

    public int TableNumber => _project.CurrentNestNumber;

    public int TableCount => _project.CurrentMaterialNests.Count;

    public Visibility TableInfoVisibility { get; }

    public Visibility FrameInfoVisibility => FrameCount > 1
      ? Visibility.Visible
      : Visibility.Collapsed;

    public Visibility ToolPassInfoVisibility => PassCount > 1
      ? Visibility.Visible
      : Visibility.Collapsed;

    public JobAutomationManager AutomationManager { get; }

    public Visibility AutomationRunInfoVisibility { get; }

    /// <summary>
    /// FrameInfoVisibility is derived from this value, so it is notified too; frame info shows only
    /// for more than one frame.
    /// </summary>
    public int FrameCount {
      get => _frameCount;

      private set {
        Set(() => FrameCount, ref _frameCount, value);
        RaisePropertyChanged(() => FrameInfoVisibility);
      }
    }

    /// <summary>
    /// One-based view of _frameIndex: setting FrameNumber to 1 stores 0, and the getter adds 1
    /// back.
    /// </summary>
    public int FrameNumber {
      get => _frameIndex + 1;

      private set => Set(() => FrameNumber, ref _frameIndex, value - 1);
    }

    /// <summary>
    /// PassInfoVisibility depends on this count and is notified with it; pass info shows only for
    /// more than one pass.
    /// </summary>
    public int PassCount {
      get => _passCount;

      private set {
        Set(() => PassCount, ref _passCount, value);
        RaisePropertyChanged(() => ToolPassInfoVisibility);
      }
    }

    /// <summary>
    /// One-based view of _passIndex, stored as value minus 1.
    /// </summary>
    public int PassNumber {
      get => _passIndex + 1;

      private set => Set(() => PassNumber, ref _passIndex, value - 1);
    }

    /// <summary>
    /// Writes straight into the shared plotting settings, which the view is bound to after it
    /// loads.
    /// </summary>
    public bool IsPlacementGroupsVisible {
      get => _settingsSource.PlottingSettings.IsPlacementGroupsVisible;

      set {
        _settingsSource.PlottingSettings.IsPlacementGroupsVisible = value;
        RaisePropertyChanged(() => IsPlacementGroupsVisible);
      }
    }

    public int JobCount => _totalRunCount;

    /// <summary>
    /// QuotaInProgress depends on the run number, so it is notified alongside.
    /// </summary>
    public int JobNumber {
      get => _jobNumber;

      set {
        Set(() => JobNumber, ref _jobNumber, value);
        RaisePropertyChanged(() => QuotaInProgress);
      }
    }

    public ObservableCollection<string> PlotLog => _plotLog;

    #region Plotting Job Events

    /// <summary>
    /// Connects to and qualifies the machine before anything is sorted. Handlers are hooked first
    /// and unhooked on any outcome other than Ready. Machine info is queried when missing, and
    /// queried again when an update looks needed and the cached info was not just loaded. Each
    /// unsupported case shows its own error and returns LogicError, which the caller treats as
    /// already reported. Last, the over/under-cut limits are read.
    /// </summary>
    private async Task<InitializationResult> InitializeDevice() {
      try {
        RegisterDriverEvents();
        var result = await PolarisDriver.InitializeAsync();

        if (result != InitializationResult.Ready) {
          UnregisterDriverEvents();
          return result;
        }

        State = QueryingMachineProperties;
        var reloadedMachineInfo = false;

        if (_plotter.MachineInfo == null) {
          reloadedMachineInfo = true;
          _plotter.MachineInfo = await PolarisDriver.QueryMachineInfo();
        }

        // Starts true, so a machine whose info could not be read is treated as out of date.
        var needsUpdate = true;
        if (_plotter.MachineInfo != null) {
          needsUpdate = _versionList.FirmwareNeedsUpdate(_plotter.MachineInfo) || _plotter.MachineInfo.PatternSmithUpgradeIsRequired;
        }

        // The second check looks only at firmware, so a PatternSmith requirement from the first
        // check no longer sets needsUpdate; the dedicated check below reads the refreshed info for
        // it.
        if (needsUpdate && !reloadedMachineInfo) {
          _plotter.MachineInfo = await PolarisDriver.QueryMachineInfo();

          if (_plotter.MachineInfo != null) {
            needsUpdate = _versionList.FirmwareNeedsUpdate(_plotter.MachineInfo);
          }
        }

        // Must run before the checks below, since they read fields of MachineInfo and a null value
        // is caught only here.
        if (_plotter.MachineInfo == null || !_plotter.IsQueryMachineSupported || _plotter.MachineInfo.FirmwareUpdateIsRequired) {
          UniformMessageBox.ShowError(Resources.FirmwareNoLongerSupported);
          Cancel();
          UnregisterDriverEvents();
          return InitializationResult.LogicError;
        }

        if (_plotter.MachineInfo.PatternSmithUpgradeIsRequired) {
          UniformMessageBox.ShowError(Resources.PatternSmithTooOldForPlotter);
          Cancel();
          UnregisterDriverEvents();
          return InitializationResult.LogicError;
        }

        // Cut-off on a Kinematix with more than one steered head needs LanguageVersion 2 or later.
        if (_plotter.IsKinematix &&
            _plotOptions.IsCutoffEnabled &&
            _plotter.MachineInfo.SteeredHeadCount > 1 &&
            _plotter.MachineInfo.LanguageVersion < 2) {
          UniformMessageBox.ShowError(Resources.CutoffNotSupportedInFirmware);
          Cancel();
          UnregisterDriverEvents();
          return InitializationResult.LogicError;
        }

        // Out-of-date firmware is only a warning: Yes continues, No cancels.
        if (needsUpdate && UniformMessageBox.ShowWarning(Resources.FirmwareOutOfDateText, MessageBoxButton.YesNo) == MessageBoxResult.No) {
          Cancel();
          UnregisterDriverEvents();
          return InitializationResult.LogicError;
        }

        _lowerBoundX = _plotter.MachineInfo.XRangeLow;
        _lowerBoundY = _plotter.MachineInfo.YRangeLow;

        //Do the overundercutselection
        if (_toolMap.IsOverUnderCutEnabled()) {
          // Kinematix plotters take the over/under-cut limits from their controller settings;
          // other plotters read two float flash parameters whose values become the minimum radius
          // and the closeness.
          if (_plotter.IsKinematix) {
            _plotter.OverUnderCutMinRadius = _plotter.ControllerSettings.FilletMinRadius;
            _plotter.OverUnderCutCloseness = _plotter.ControllerSettings.FilletCloseness;
          }
          else {
            double minRadius = await PolarisDriver.QueryFloatFlashParameter(44);

            double overUnderCloseness = await PolarisDriver.QueryFloatFlashParameter(45);

            // double.Equals, unlike ==, returns true for NaN against NaN, so this detects a failed
            // read, which ends initialization as Faulted.
            if (minRadius.Equals(double.NaN) || overUnderCloseness.Equals(double.NaN)) {
              UnregisterDriverEvents();
              return InitializationResult.Faulted;
            }

            _plotter.OverUnderCutMinRadius = minRadius;
            _plotter.OverUnderCutCloseness = overUnderCloseness;
          }
        }

        return result;
      }
      catch (Exception ex) {
        // Any exception ends as InternalError, with its message kept on the driver for the
        // caller's error box.
        UnregisterDriverEvents();
        PolarisDriver.InternalErrorMessage = ex.Message;
        return InitializationResult.InternalError;
      }
    }

    /// <summary>
    /// async void entry used by Start and RetryConnection. It resets the per-run flags, initializes
    /// the device, turns a failed result into an error box and Cancel, asks for confirmation in two
    /// setups, sets the command language version and then runs the job.
    /// </summary>
    private async void InitializeDeviceAndExecuteJob(bool immediate) {
      DidJobStart = false;
      _firstFrameInJob = true;

      var result = await InitializeDevice();

      if (result != InitializationResult.Ready) {
        // LogicError, which the driver never reports, is what InitializeDevice returns once it has
        // already told the user why the job stops.
        if (result == InitializationResult.LogicError) {
          return;
        }

        // Results without a case below fall back to their enum name in the message.
        string message = result.ToString();
        switch (result) {
          case InitializationResult.Faulted:
            message = Resources.InitializationLogicError;
            break;
          case InitializationResult.InvalidState:
            message = Resources.InitializationInvalidState;
            break;
          case InitializationResult.InternalError:
            message = PolarisDriver.InternalErrorMessage;
            break;
          case InitializationResult.Timeout:
            message = Resources.InitializationTimeout;
            break;
          case InitializationResult.AlreadyOnline:
            message = Resources.InitializationAlreadyOnline;
            break;
          case InitializationResult.ConnectionFailure:
            message = Resources.InitializationFaulted;
            break;
        }

        UniformMessageBox.ShowError(string.Format(Resources.PlotterStartError, message));
        Cancel();
        return;
      }

      // Several runs that home when finished, without starting the last table at local home, need
      // the user to accept the starting position; the prompt shows the run count.
      if (_totalRunCount > 1 &&
          !_plotOptions.StartLastTableAtLocalHome &&
          _plotOptions.ParkPosition == MachineParkOptions.HomeWhenFinished &&
          UniformMessageBox.ShowWarning(
              string.Format(Resources.StartingPositionText, _totalRunCount),
              MessageBoxButton.YesNo
            ) ==
          MessageBoxResult.No) {
        Cancel();
        return;
      }

      // Warns when every mount point offset is zero; All is also true when there are no mount
      // points. The user may stop here.
      if (_plotter.MountPoints.All(p => p.Offset == Point2d.Zero)) {
        if (UniformMessageBox.ShowWarning(Resources.MissingOffsetsText, MessageBoxButton.YesNo) == MessageBoxResult.No) {
          Cancel();
          return;
        }
      }

      // The command provider is static, so the language version is set before ExecuteJob generates
      // any commands.
      PolarisPlottingCommandProvider.SetLanguageVersion(_plotter.MachineInfo.LanguageVersion);

      ExecuteJob(immediate);
    }

    /// <summary>
    /// Returns at once; initialization and the job run asynchronously and report through State,
    /// message boxes and events.
    /// </summary>
    public void Start(bool immediate) {
      InitializeDeviceAndExecuteJob(immediate);
    }

    /// <summary>
    /// A printer or label-printer connection failure retries only that link; any other state reruns
    /// the full initialization and job.
    /// </summary>
    public void RetryConnection() {
      if (State == PolarisDriver.PrinterConnectionFailure || State == PolarisDriver.PrinterStatusChannelConnectionFailure) {
        PolarisDriver.RetryPrinterConnection();
      }
      else if (State == PolarisDriver.LabelPrinterConnectionFailure || State == PolarisDriver.LabelPrinterStatusChannelConnectionFailure) {
        PolarisDriver.RetryLabelPrinterConnection();
      }
      else {
        InitializeDeviceAndExecuteJob(false);
      }
    }

    #endregion

    public RelayCommand ConnectCommand => _connectCommand ??= new RelayCommand(RetryConnection);

    /// <summary>
    /// Slowest allowed marking speed across the current MountPointMap for the current material
    /// template.
    /// </summary>
    private double GetMaxPlotSpeed() {
      return PolarisPlottingCommandProvider.GetMinMountpointMaxSpeed(
        MountPointType.Marking, MountPointMap, Plotter, _project.CurrentNest.Material.Template
      );
    }

    /// <summary>
    /// Same as GetMaxPlotSpeed, for the steering mount points.
    /// </summary>
    private double GetMaxCutSpeed() {
      return PolarisPlottingCommandProvider.GetMinMountpointMaxSpeed(
        MountPointType.Steering, MountPointMap, Plotter, _project.CurrentNest.Material.Template
      );
    }

    /// <summary>
    /// Returns 0 when no plotter is set.
    /// </summary>
    private double GetMaxFreeSpeed() {
      return (double?)_plotter?.MaxFreeSpeed ?? 0;
    }

    /// <summary>
    /// Returns the file name without its extension, for example Shirt.dat gives Shirt, or an empty
    /// string when the plotter cannot show a project name or there is no file name.
    /// </summary>
    private string GetProjectName(string projectFileName) {
      return !Plotter.SupportsProjectNameOnDisplay || string.IsNullOrEmpty(projectFileName)
        ? string.Empty
        : Path.GetFileNameWithoutExtension(projectFileName);
    }

    /// <summary>
    /// Union of the bounds of every leaf in the pass, or null for a pass without leaves; callers
    /// treat null as nothing to plot.
    /// </summary>
    private RectangularBounds CalculateBounds(TablePass<Entity> currentPass) {
      var first = true;
      var builder = new RectangleBuilder();

      foreach (var e in currentPass.Leaves) {
        first = false;
        builder.Include(e.GetBounds());
      }

      return first ? null : builder.GetBounds();
    }

    /// <summary>
    /// Union over all conveyor frames, skipping empty ones; null when every frame is empty.
    /// </summary>
    private RectangularBounds CalculateConveyorBounds(ConveyerFrames<Entity> frames) {
      bool first = true;
      var builder = new RectangleBuilder();

      for (int i = 0; i < frames.Count; i++) {
        var bounds = CalculateBounds(frames[i]);
        if (bounds != null) {
          first = false;
          builder.Include(bounds);
        }
      }

      return first ? null : builder.GetBounds();
    }

    /// <summary>
    /// Builds one command list for all frames of a conveyor table: each frame's geometry commands
    /// from GetCommands, followed by end-of-pass commands that move the conveyor. Only the first
    /// frame is flagged as the first table of the job, and every frame after the first is told it
    /// follows another frame.
    /// </summary>
    public List<string> GetConveyorCommands(
      ConveyerFrames<Entity> frames,
      Point2d startPoint,
      ToolMap resolvedToolMap,
      Tool cutOffTool,
      bool firstTableInJob,
      bool isPrintShotFrame
    ) {
      List<string> commands = new List<string>();
      var material = _project.CurrentNest.Material;

      for (int i = 0, n = frames.Count - 1; i <= n; i++) {
        ConveyerFrame<Entity> frame = frames[i];
        NonnegativeDouble distance = frame.AdvanceDistance;
        PolarisDriver.JobFinalizationMode finalizationMode = PolarisDriver.JobFinalizationMode.ConveyorFrame;

        // Example: for 3 frames without print-shot, frames 0 and 1 end as ConveyorFrame and frame
        // 2 as ConveyorTable; with isPrintShotFrame every frame ends as ConveyorPrintShotFrame.
        if (isPrintShotFrame) {
          finalizationMode = PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame;
        }
        else if (i >= n) {
          finalizationMode = PolarisDriver.JobFinalizationMode.ConveyorTable;
        }

        var instructions = PolarisPlottingCommandProvider.GetCommands(
          frame, // process tree
          _plotter, // plotter
          PolarisDriver,
          resolvedToolMap, // tool map
          material, // material
          (double)frame.FrameWidth, // frame length
          startPoint, // start point
          _plotOptions, // plotting options
          _jobOptions,
          firstTableInJob,
          finalizationMode, // finalization mode
          cutOffTool,
          null,
          i > 0
        );

        commands.AddRange(instructions.Output);
        firstTableInJob = false;

        Point2d? nextFrameStart = null;
        Point2d conveyorStart = startPoint;

        // Between frames the end commands get the next frame's start point and, when its first
        // pass has a layer, a conveyor start shifted by that layer's tool origin through
        // GetLocalOrigin.
        if (finalizationMode == PolarisDriver.JobFinalizationMode.ConveyorFrame) {
          if (i < n) {
            var nextFrame = frames[i + 1];
            nextFrameStart = nextFrame.StartPoint;

            // use the start point of the next pass
            var nextPass = nextFrame.FirstOrDefault();
            var nextPassPattern = nextPass?.FirstOrDefault();
            var nextPassLayer = nextPassPattern?.FirstOrDefault()?.Layer;
            if (nextPassLayer != null) {
              conveyorStart = GetLocalOrigin(startPoint, resolvedToolMap[nextPassLayer].GetTrueTool);
            }
          }
        }
        else if (finalizationMode == PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame &&
                 _plotter.MachineInfo is { HasSheetFeed: false }) {
          nextFrameStart = new Point2d(-6.0, -2.5250000953674316);

          // A positive advance distance is replaced by the automation pattern's convey distance
          // when it has one, otherwise by the width of the frame's leaves; a zero distance is
          // kept.
          if ((double)distance > 0) {
            if (_jobOptions.JobAutomationManager != null) {
              var automationPattern = _jobOptions.JobAutomationManager.GetCurrentPattern();
              if (automationPattern != null && automationPattern.HasConveyDistance) {
                distance = new NonnegativeDouble(automationPattern.ConveyDistance);
              }
              else {
                distance = new NonnegativeDouble(new RectangularBounds(frame.Leaves).Width);
              }
            }
            else {
              distance = new NonnegativeDouble(new RectangularBounds(frame.Leaves).Width);
            }
          }
        }

        // Appended after each frame's own commands, so the list alternates frame geometry and
        // conveyor moves.
        PolarisDriver.AddConveyorEndPassCommands(
          commands,
          finalizationMode,
          (double)frame.FrameWidth,
          conveyorStart,
          (double)distance,
          nextFrameStart,
          _plotOptions,
          _plotter
        );
      }

      return commands;
    }

    /// <summary>
    /// Subtracts the tool's mount point offset, or its override offset when set, from the start
    /// point. Example: start (100, 50) with offset (10, 5) gives (90, 45).
    /// </summary>
    private Point2d GetLocalOrigin(Point2d startPoint, Tool finalTool) {
      var localOrigin = finalTool.MountpointOffsetOverride ? finalTool.MountpointOffset : PolarisPlottingCommandProvider.GetMountPointMap(new List<Tool> { finalTool }, _plotter.MountPoints)[finalTool].Offset;
      return startPoint - localOrigin;
    }

    /// <summary>
    /// Builds the commands for the next batch of fed-in copies while a conveyor job runs. No copies
    /// yields only the end-of-pass commands for a ConveyorTable, which parks and ends the job.
    /// Otherwise the project is cloned down to those copies, the project definition follows it, and
    /// the nest is re-sorted from the origin, replacing _currentJob with the new tree.
    /// </summary>
    public List<string> QueryConveyorCommands(
      Point2d startPoint,
      ReadOnlyCollection<Copy> copies,
      Tool cutOffTool
    ) {
      //if no copies to plot, just ask plotter to park machine and end job
      if (copies == null || !copies.Any()) {
        List<string> commands = new List<string>();
        PolarisDriver.AddEndPassCommands(commands, PolarisDriver.JobFinalizationMode.ConveyorTable);
        return commands;
      }

      _project = CloneProject(_project, copies);
      ProjectDefinition =  ProjectDefinition.With(source: null, project: _project);

      SortingResult result = ProcessTree.GetSortedTree(
        _project.CurrentNest,
        _plotter,
        _priorityList,
        _toolMap,
        _plotOptions,
        _sortOptions,
        Point2d.Zero,
        out var resolvedToolMap,
        out _currentJob
      );

      // Only a successful sort that yields conveyor frames produces commands; anything else shows
      // the sort result and returns an empty list.
      if (result.ResultCode == SortingResultCode.Success) {
        if (_currentJob is ConveyerFrames<Entity> frames) {
          bool isPrintShotFrame = false;
          // The flag passed on is the inverse of this test: with an automation manager print-shot
          // mode applies while CurrentNumber is below TotalIterations, and without one it always
          // applies.
          if (_jobOptions.JobAutomationManager != null) {
            isPrintShotFrame = _jobOptions.JobAutomationManager.CurrentNumber >= _jobOptions.JobAutomationManager.TotalIterations;
          }

          return GetConveyorCommands(
            frames,
            startPoint,
            resolvedToolMap,
            cutOffTool,
            firstTableInJob: false,
            isPrintShotFrame: !isPrintShotFrame
          );
        }
      }

      UniformMessageBox.ShowError(string.Format(Resources.FailedToSortNest, result));
      return new List<string>();
    }

    /// <summary>
    /// Runs a whole conveyor table as one driver component. It checks the combined bounds, fetches
    /// fed-in copies on later frames, prepares the mount point map, tool list and job header,
    /// primes the pickup dialog and then hands a command generator to the driver. The generator
    /// runs only when the driver supplies local home and origin, so the start point is fixed inside
    /// it.
    /// </summary>
    private async Task<PlotResult> ExecuteConveyerFrames(
      ConveyerFrames<Entity> frames,
      ToolMap resolvedToolMap,
      Tool cutOffTool,
      bool immediate,
      bool startJobAtLocalHome
    ) {
      PlotResult result = PlotResult.InternalError;

      // determine if we exceed any plotter bounds
      var bounds = CalculateConveyorBounds(frames);

      //no commands, no copies
      if (bounds == null) {
        // An empty table is NoPatterns, which ExecuteJob reports to the user.
        return PlotResult.NoPatterns;
      }

      //if the job is too wide for the machine, return with error
      if (bounds.Height >= _plotter.Width) {
        // The extent across the conveyor must stay below the plotter's width; length along the
        // conveyor is not checked here.
        return PlotResult.JobOutOfBounds;
      }

      ReadOnlyCollection<Copy> copies = null;
      // From the second frame on, the fed-in copies are fetched now; when none are left the job is
      // cancelled and reported as Completed.
      if (_jobOptions.QueryForNestedCopies && !_firstFrameInJob) {
        copies = QueryForNestedCopiesCallback?.Invoke();

        if (copies == null || !copies.Any()) {
          Cancel();
          return PlotResult.Completed;
        }
      }

      var commandGenerator = new PolarisDriver.JobCommandGenerator(
        (localHome, localOrigin) => {
          // ForceJobStartAtOrigin wins; otherwise the start is the local origin, or local home
          // when requested.
          if (_jobOptions.ForceJobStartAtOrigin) {
            _jobStartPoint = Point2d.Zero;
          }
          else {
            _jobStartPoint = new Point2d(localOrigin.X, localOrigin.Y);

            if (startJobAtLocalHome) {
              _jobStartPoint = new Point2d(localHome.X, localHome.Y);
            }
          }
          PolarisDriver.LogEvent("Starting job at: " + _jobStartPoint);

          if (_jobOptions.QueryForNestedCopies && !_firstFrameInJob) {
            return QueryConveyorCommands(_jobStartPoint, copies, cutOffTool);
          }

          return GetConveyorCommands(
            frames,
            _jobStartPoint,
            resolvedToolMap,
            cutOffTool,
            firstTableInJob: true,
            isPrintShotFrame: _jobOptions.QueryForNestedCopies
          );
        }
      );

      // Maps every tool referenced by any frame, and ToolLocations lists them sorted by mount
      // point name for display.
      MountPointMap = PolarisPlottingCommandProvider.GetMountPointMap(frames.Leaves.GetReferencedTools(resolvedToolMap), _plotter.MountPoints);
      var toolLocations = MountPointMap.ToDictionary(entry => entry.Key, entry => entry.Value.Name).ToList();

      toolLocations.Sort((first, second) => string.Compare(first.Value, second.Value, StringComparison.CurrentCulture));
      ToolLocations = toolLocations;

      var maxStartBounds = _plotter.CalcMaxStartBounds(
        _lowerBoundX, _lowerBoundY, bounds.Max.X, bounds.Max.Y, MountPointMap, _jobOptions.ForceJobStartAtOrigin
      );

      var currentMaterial = _project.CurrentNest.Material;

      // Built when the driver sends the component; power settings are included only for ultrasonic
      // heads whose power settings are enabled.
      Func<IEnumerable<string>> prependCommandsFunc = () => {
        PowerLevelSettings powerLevelSettings = null;

        if (Plotter.HasUltrasonicHead) {
          powerLevelSettings = Project.CurrentNest.Material.Template.PowerSettings;

          if (!powerLevelSettings.EnablePowerSettings) {
            powerLevelSettings = null;
          }
        }

        return PolarisPlottingCommandProvider.GetConveyorJobHeader(
            currentMaterial.GetBounds().Max.Y - currentMaterial.GetBounds().Min.Y,
            CurrentMaterialName,
            _project.CurrentNestNumber.ToString(CultureInfo.InvariantCulture),
            PolarisPlottingCommandProvider.GetJobOptionValue(
              _plotter.IsConveyor,
              _plotOptions,
              true,
              startJobAtLocalHome,
              NextTableAvailable()
            ),
            maxStartBounds,
            GetMaxPlotSpeed(),
            GetMaxCutSpeed(),
            GetMaxFreeSpeed(),
            Resources.ReferToPlotDialog,
            Resources.ForToolMountInformation,
            GetProjectName(ProjectDefinition.FileSource.FileName),
            powerLevelSettings
          ).ToList();
      };

      bool startUltrasonicAfterStarted = false;

      // A component that uses a Print tool on a thermal inkjet plotter is flagged as using the
      // printer.
      if (_plotter.IsThermalInkJetSupported) {
        if (MountPointMap.Keys.Any(t => t.ProcessType == ProcessType.Print)) {
          startUltrasonicAfterStarted = true;
        }
      }

      // The frame line starts at the first frame's width.
      PlottingView.SetFrameLinePosition((float)(double)frames[0].FrameWidth);

      // Opens the pickup window by itself once, if configured; a window already open is reset to
      // nothing to pick, with the first frame's copies next up.
      if (_pickupDialog == null) {
        if (!_hasShownPickupDialogAutomatically &&
            _settingsSource.PlottingSettings.PickupSettings.ShowWindowAutomatically) {
          _hasShownPickupDialogAutomatically = true;
          ShowPickupView();
        }
      }
      else {
        Application.Current?.Dispatcher.Invoke(
          () => {
            _pickupDialog.PickupView.SetCopies(Array.Empty<NumberedCopy>());
            _pickupDialog.NextupView.SetCopies(GetNumberedCopiesFromFrame(frames[0]));
          }
        );
      }

      // Fed-in copy jobs end as a print-shot frame instead of a finished table.
      var finalization = _jobOptions.QueryForNestedCopies
        ? PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame
        : PolarisDriver.JobFinalizationMode.ConveyorTable;

      if (immediate) {
        result = await PolarisDriver.ExecuteJobComponentImmediateAsync(
          commandGenerator,
          prependCommandsFunc,
          startJobAtLocalHome,
          finalization,
          componentUsesPrinter: startUltrasonicAfterStarted
        );
      }
      else {
        result = await PolarisDriver.ExecuteJobComponentAsync(
          commandGenerator,
          prependCommandsFunc,
          startJobAtLocalHome,
          finalization,
          componentUsesPrinter: startUltrasonicAfterStarted
        );
      }

      return result;
    }

    /// <summary>
    /// Plays the frames one after another, each through ExecutePasses. All but the last end as
    /// Frame and pass on the next frame's start point; the last ends the Table, so 3 frames give
    /// Frame, Frame, Table. Only the first frame may start immediately or at local home, and the
    /// loop stops at the first result other than Completed; with no frames InternalError is
    /// returned.
    /// </summary>
    private async Task<PlotResult> ExecuteFrames(
      FrameList<Entity> frames,
      ToolMap resolvedToolMap,
      Tool cutOffTool,
      bool immediate,
      bool startJobAtLocalHome
    ) {
      PlotResult result = PlotResult.InternalError;
      for (var frameIndex = 0; frameIndex < frames.Count; ++frameIndex) {
        FrameNumber = frameIndex + 1;

        var finalization = FrameNumber < FrameCount ? PolarisDriver.JobFinalizationMode.Frame : PolarisDriver.JobFinalizationMode.Table;
        Point2d? nextFrameStart = null;

        if (finalization == PolarisDriver.JobFinalizationMode.Frame) {
          nextFrameStart = frames[frameIndex + 1].StartPoint;
        }

        result = await ExecutePasses(
          frames[frameIndex],
          resolvedToolMap,
          cutOffTool,
          immediate && frameIndex == 0,
          startJobAtLocalHome,
          finalization,
          nextFrameStart
        );

        if (result != PlotResult.Completed) {
          break;
        }

        startJobAtLocalHome = false;
      }

      return result;
    }

    /// <summary>
    /// Plays the passes of one frame, one driver component per pass. It checks the union of pass
    /// bounds against the plotter, then for each non-empty pass builds a command generator, mount
    /// point map and header and runs it. The loop stops on the first result other than Completed,
    /// and NoPatterns is returned when every pass is empty.
    /// </summary>
    private async Task<PlotResult> ExecutePasses(
      FrameListItem<Entity> frame,
      ToolMap resolvedToolMap,
      Tool cutOffTool,
      bool immediate,
      bool startJobAtLocalHome,
      PolarisDriver.JobFinalizationMode finalPassFinalizationMode,
      Point2d? nextPassStart = null
    ) {
      var result = PlotResult.NoPatterns;
      var startPoint = new Point2d(double.NegativeInfinity, double.NegativeInfinity); // Sentinel value that gets updated below.

      var tablePasses = frame.TablePasses;
      PassCount = tablePasses.Count;

      var totalWidthBuilder = new RectangleBuilder();
      foreach (var pass in tablePasses) {
        var passBounds = CalculateBounds(pass);
        if (passBounds != null) {
          totalWidthBuilder.Include(passBounds);
        }
      }
      RectangularBounds passesBounds = totalWidthBuilder.GetBounds();

      // Height is checked against the plotter's width and width against its length, both on the
      // union of all passes.
      if (passesBounds.Height >= _plotter.Width || passesBounds.Width > _plotter.Length) {
        return PlotResult.JobOutOfBounds;
      }

      // The frame length sent with each pass is the right edge of all passes together, not of the
      // single pass.
      var nestedFrameLength = passesBounds.Max.X;

      for (var passIndex = 0; passIndex < PassCount; ++passIndex) {
        PassNumber = passIndex + 1;
        var currentPass = tablePasses[passIndex];

        var bounds = CalculateBounds(currentPass);

        //no commands, no copies
        if (bounds == null) {
          // An empty pass is skipped without changing result or the local-home flag.
          continue;
        }

        var isFirstJobPass = passIndex == 0;
        // Example: 3 passes with final mode Frame end as Pass, Pass, Frame.
        var finalizationMode = PassNumber < PassCount ? PolarisDriver.JobFinalizationMode.Pass : finalPassFinalizationMode;

        //only start at local home one time
        var curPassStartAtLocalHome = startJobAtLocalHome;

        // Runs when the driver sends this component. The local-home choice was captured per pass;
        // it applies only while startPoint still holds its sentinel, that is before any earlier
        // pass in this frame generated commands. After that each pass continues from the previous
        // FinalLocation, and because startPoint is shared across iterations the generators depend
        // on running in pass order.
        var commandGenerator = new PolarisDriver.JobCommandGenerator(
          (localHome, localOrigin) => {
            if (_jobOptions.ForceJobStartAtOrigin) {
              _jobStartPoint = Point2d.Zero;
            }
            else {
              _jobStartPoint = new Point2d(localOrigin.X, localOrigin.Y);

              if (curPassStartAtLocalHome && double.IsNegativeInfinity(startPoint.X) && double.IsNegativeInfinity(startPoint.Y)) {
                _jobStartPoint = new Point2d(localHome.X, localHome.Y);
              }
            }
            PolarisDriver.LogEvent("Starting job at: " + _jobStartPoint);

            var instructions = PolarisPlottingCommandProvider.GetCommands(
              currentPass,
              _plotter,
              PolarisDriver,
              resolvedToolMap,
              _project.CurrentNest.Material,
              nestedFrameLength,
              _jobStartPoint,
              startPoint,
              _plotOptions,
              _jobOptions,
              isFirstJobPass,
              finalizationMode,
              cutOffTool,
              nextPassStart
            );

            startPoint = instructions.FinalLocation;
            return instructions.Output;
          }
        );

        if (currentPass.TablePassOptions == PassOptions.ContinueOnComplete &&
            PassNumber < PassCount) {
          //include the next pass in the mount point map in case it has a different tool
          var tools = currentPass.Leaves.GetReferencedTools(resolvedToolMap).ToList();
          tools.AddRange(tablePasses[passIndex + 1].Leaves.GetReferencedTools(resolvedToolMap));
          MountPointMap = PolarisPlottingCommandProvider.GetMountPointMap(tools, _plotter.MountPoints);
        }
        else {
          // Otherwise the map holds only this pass's tools and replaces the previous pass's map.
          var tools = currentPass.Leaves.GetReferencedTools(resolvedToolMap);
          MountPointMap = PolarisPlottingCommandProvider.GetMountPointMap(tools, _plotter.MountPoints);
        }

        var toolLocations = MountPointMap.ToDictionary(entry => entry.Key, entry => entry.Value.Name).ToList();

        toolLocations.Sort((first, second) => string.Compare(first.Value, second.Value, StringComparison.CurrentCulture));

        ToolLocations = toolLocations;

        var maxStartBounds = _plotter.CalcMaxStartBounds(
          _lowerBoundX, _lowerBoundY, passesBounds.Max.X, passesBounds.Max.Y, MountPointMap, _jobOptions.ForceJobStartAtOrigin
        );

        Func<IEnumerable<string>> prependCommandsFunc;

        // The first pass sends the full job header with material height, name, table number and
        // prompts; later passes send only a pass header. A first pass ending as a Frame shows the
        // laser alignment prompt instead.
        if (passIndex == 0) {
          var promptLine1 = Resources.ReferToPlotDialog;
          var promptLine2 = Resources.ForToolMountInformation;

          if (finalizationMode == PolarisDriver.JobFinalizationMode.Frame) {
            promptLine1 = Resources.AlignMaterialMarkWithLaser;
            promptLine2 = string.Empty;
          }

          prependCommandsFunc = () => {
            UpdateSpeedDisplay();

            PowerLevelSettings powerLevelSettings = null;

            if (Plotter.HasUltrasonicHead) {
              powerLevelSettings = Project.CurrentNest.Material.Template.PowerSettings;

              if (!powerLevelSettings.EnablePowerSettings) {
                powerLevelSettings = null;
              }
            }

            return PolarisPlottingCommandProvider.GetJobHeader(
                _project.CurrentNest.Material.GetBounds().Height,
                CurrentMaterialName,
                _project.CurrentNestNumber.ToString(CultureInfo.InvariantCulture),
                PolarisPlottingCommandProvider.GetJobOptionValue(
                  _plotter.IsConveyor,
                  _plotOptions,
                  isFirstPass: true,
                  startJobAtLocalHome: curPassStartAtLocalHome,
                  moreTablesAvailable: NextTableAvailable()
                ),
                maxStartBounds,
                GetMaxPlotSpeed(),
                GetMaxCutSpeed(),
                GetMaxFreeSpeed(),
                promptLine1,
                promptLine2,
                GetProjectName(ProjectDefinition.FileSource.FileName),
                powerLevelSettings
              ).ToList();
          };
        }
        else {
          prependCommandsFunc = () => {
            UpdateSpeedDisplay();

            return PolarisPlottingCommandProvider.GetPassHeader(
                PolarisPlottingCommandProvider.GetJobOptionValue(
                  _plotter.IsConveyor,
                  _plotOptions,
                  false,
                  curPassStartAtLocalHome,
                  NextTableAvailable()
                ),
                maxStartBounds,
                GetMaxPlotSpeed(),
                GetMaxCutSpeed(),
                GetMaxFreeSpeed()
              )
              .ToList();
          };
        }

        bool startUltrasonicAfterStarted = false;

        if (_plotter.IsThermalInkJetSupported) {
          if (MountPointMap.Keys.Any(t => t.ProcessType == ProcessType.Print)) {
            startUltrasonicAfterStarted = true;
          }
        }

        // Later passes first return Finished visuals to Started.
        if (passIndex != 0) {
          SetVisualStateToStarted();
        }

        // The first pass honours immediate; a pass after a ContinueOnComplete pass starts
        // immediately with the local-home argument set to true; every other pass uses the regular
        // call.
        if (passIndex == 0 && immediate) {
          result = await PolarisDriver.ExecuteJobComponentImmediateAsync(
            commandGenerator,
            prependCommandsFunc,
            startJobAtLocalHome,
            finalizationMode,
            componentUsesPrinter: startUltrasonicAfterStarted
          );
        }
        else if (passIndex > 0 && tablePasses[passIndex - 1].TablePassOptions == PassOptions.ContinueOnComplete) {
          result = await PolarisDriver.ExecuteJobComponentImmediateAsync(
            commandGenerator,
            prependCommandsFunc,
            true,
            finalizationMode,
            componentUsesPrinter: startUltrasonicAfterStarted
          );
        }
        else {
          result = await PolarisDriver.ExecuteJobComponentAsync(
            commandGenerator,
            prependCommandsFunc,
            startJobAtLocalHome,
            finalizationMode,
            componentUsesPrinter: startUltrasonicAfterStarted
          );
        }

        if (result != PlotResult.Completed) {
          break;
        }

        // After the first completed component, no later pass starts at local home.
        startJobAtLocalHome = false;
      }

      return result;
    }

    /// <summary>
    /// async void run of the current nest. It resets the command provider and run state, sorts on a
    /// worker thread with an optional time-to-plot estimate, rejects jobs needing Inkjet or Print
    /// tools the machine cannot run, resets the counters, reports the job data and dispatches on
    /// the shape of the tree. A result outside the expected completion and abort outcomes ends in
    /// an error box and Cancel.
    /// </summary>
    private async void ExecuteJob(bool immediate, bool startJobAtLocalHome = false) {
      PolarisPlottingCommandProvider.Reset();

      DidJobStart = false;
      _currentJob = null;
      _conveyerFrames = null;
      ToolMap resolvedToolMap = null;

      State = GeneratingInstructions;
      // Sorting runs off the UI thread and fills resolvedToolMap and _currentJob through the
      // closure; a failed sort shows its error and cancels from the worker, and the code after the
      // await then returns.
      var result = await Task.Run(
        () => {
          double time = -1;
          // The estimate needs the Quaneren controller with extended tool settings; otherwise time
          // stays at -1.
          var showTimeToPlot = _settingsSource.PlottingSettings.ShowTimeToPlot &&
                               PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren &&
                               _plotter.ControllerSettings.HasExtendedToolSettings();
          var currentResult = ProcessTree.GetSortedTree(
            _project.CurrentNest,
            _plotter,
            _priorityList,
            _toolMap,
            _plotOptions,
            _sortOptions,
            Point2d.Zero,
            out resolvedToolMap,
            out _currentJob
          );

          if (currentResult.ResultCode != SortingResultCode.Success) {
            UniformMessageBox.ShowError(string.Format(Resources.FailedToSortNest, currentResult));
            Cancel();
          }
          else if (showTimeToPlot) {
            var settings = new CommandProvider.CommandState {
              Plotter = _plotter,
              Driver = PolarisDriver,
              CurrentPosition = Point2d.Zero,
              CurrentMaxSpeed = _plotter.MaxFreeSpeed,
              ToolMap = resolvedToolMap,
              CurrentMaterial = _project.CurrentNest.Material
            };

            try {
              time = PolarisPlottingCommandProvider.GetTimeToPlot(
                _currentJob,
                settings,
                _jobOptions,
                _plotOptions,
                _sortOptions
              );
            }
            catch (Exception exception) {
              Logger.LogException(exception); // log and then ignore at this stage.
            }
          }

          // With ShowTimeToPlot on, a time still at -1, not computed or failed, shows Unavailable.
          // Example: 3725 s shows 1:02:05 and 95 s shows 1:35.
          if (_settingsSource.PlottingSettings.ShowTimeToPlot) {
            var seconds = time;

            Application.Current?.Dispatcher.Invoke(
              () => {
                if (seconds < 0) {
                  TimeToPlot = Resources.Unavailable;
                }
                else {
                  var timeSpan = TimeSpan.FromSeconds(seconds);

                  TimeToPlot = timeSpan.TotalHours >= 1
                    ? timeSpan.ToString(@"h\:mm\:ss")
                    : timeSpan.ToString(@"m\:ss");
                }
              }
            );
          }

          return currentResult;
        }
      );

      if (result.ResultCode != SortingResultCode.Success) {
        return;
      }

      PlotResult lastRunResult;

      if (_plotter.IsQueryMachineSupported) {
        // Without dot marking, the job is rejected only if an Inkjet tool is both mapped and used
        // by the nest; the per-nest tool list is built only when the map check matches.
        if (!_plotter.MachineInfo.DotMarkUnlocked) {
          if (resolvedToolMap.Values.Any(t => t.ProcessType == ProcessType.Inkjet)) {
            var perimeterPathOptions = new PerimeterPathOptions(_plotOptions.InternalNotchExecutionStyle == ExecutionStyle.Inline, false);
            if (TimelineManager.GetToolList(_project.CurrentNest, perimeterPathOptions, resolvedToolMap).ToList().Any(t => t.ProcessType == ProcessType.Inkjet)) {
              UniformMessageBox.ShowError(Resources.RemapInkJet_DotMarkerNotEnabled);
              Cancel();
              return;
            }
          }
        }

        // Same two-step check for Print tools on plotters without thermal inkjet support.
        if (!_plotter.IsThermalInkJetSupported) {
          if (resolvedToolMap.Values.Any(t => t.ProcessType == ProcessType.Print)) {
            var perimeterPathOptions = new PerimeterPathOptions(_plotOptions.InternalNotchExecutionStyle == ExecutionStyle.Inline, false);
            if (TimelineManager.GetToolList(_project.CurrentNest, perimeterPathOptions, resolvedToolMap).ToList().Any(t => t.ProcessType == ProcessType.Print)) {
              UniformMessageBox.ShowError(Resources.RemapPrintTool_ThermalInkJetNotSupported);
              Cancel();
              return;
            }
          }
        }
      }

      lastRunResult = PlotResult.InternalError;
      // Counters start at 1 of 1, so a single-frame, single-pass job shows no frame or pass info.
      FrameCount = 1;
      FrameNumber = 1;
      PassCount = 1;
      PassNumber = 1;

      JobDataCollectionCallback?.Invoke(_project, _toolMap, _jobOptions.CustomData);

      Tool cutOffTool = _plotOptions.GetCutOffTool(_toolMap);

      // Conveyor frames are tested first, and only they set _conveyerFrames, which switches the
      // handlers into conveyor mode.
      if (_currentJob is ConveyerFrames<Entity> conveyerFrames) {
        FrameCount = conveyerFrames.Count;
        _conveyerFrames = conveyerFrames;

        lastRunResult = await ExecuteConveyerFrames(
          conveyerFrames, resolvedToolMap, cutOffTool, immediate, startJobAtLocalHome
        );
      }
      else if (_currentJob is FrameList<Entity> genericFrames) {
        FrameCount = genericFrames.Count;

        lastRunResult = await ExecuteFrames(
          genericFrames, resolvedToolMap, cutOffTool, immediate, startJobAtLocalHome
        );
      }
      else if (_currentJob is FrameListItem<Entity> singleFrame) {
        lastRunResult = await ExecutePasses(
          singleFrame, resolvedToolMap, cutOffTool, immediate, startJobAtLocalHome,
          PolarisDriver.JobFinalizationMode.Table
        );
      }
      else if (_currentJob is TablePass<Entity>) {
        throw new ArgumentException("'currentJob' should never be a single table pass.");
      }

      // Cleared once the run returns, which stops static projector updates until the next run
      // sorts.
      _currentJob = null;

      if (lastRunResult != PlotResult.Completed &&
          lastRunResult != PlotResult.EndFrame && //don't halt in 'attention' state
          lastRunResult != PlotResult.Cancel && //expect this when aborting in the middle of a job
          lastRunResult != PlotResult.Unexecuted && //expect this when aborting in the middle of a job
          lastRunResult != PlotResult.InvalidState /* The job was started and the driver was reset. */) {
        // Example: NoPatterns shows the no-patterns text, InternalError wraps the driver's stored
        // message, and PrinterError shows that message on its own.
        string message = string.Format(Resources.PlottingFailed, lastRunResult);

        if (lastRunResult == PlotResult.InternalError) {
          message = string.Format(Resources.InternalError, PolarisDriver.InternalErrorMessage);
        }
        else if (lastRunResult == PlotResult.PrinterError) {
          message = PolarisDriver.InternalErrorMessage;
        }
        else if (lastRunResult == PlotResult.NoPatterns) {
          message = Resources.NoPatternsToPlot;
        }
        else if (lastRunResult == PlotResult.JobOutOfBounds) {
          message = Resources.JobOutOfBounds;
        }

        UniformMessageBox.ShowError(message);
        Cancel();
      }
    }

    public event EventHandler<JobCancelEventArgs> Canceled;

    /// <summary>
    /// async void that runs on the dispatcher thread, re-posting itself when called elsewhere. It
    /// starts projector deactivation without waiting and disconnects the driver; only when the
    /// driver confirms does it detach handlers, drop the state link, report the job data and raise
    /// Canceled. If the disconnect is refused, the job stays live and nothing is reported.
    /// </summary>
    private async void Cancel() {
      if (!Thread.CurrentThread.Equals(Application.Current?.Dispatcher?.Thread)) {
        Application.Current?.Dispatcher?.BeginInvoke(new Action(Cancel));
        return;
      }

      #pragma warning disable CS4014
      ProjectorManager.DeactivateProjectorAsync(_projector);
      #pragma warning restore CS4014

      bool canceled = await PolarisDriver.DisconnectAsync();

      if (!canceled) {
        return;
      }

      UnregisterDriverEvents();

      _stateBlockDisposable.Dispose();
      PolarisDriver.Cancelled -= Driver_Canceled;

      // The job's end hands on its last table's data, as a repeated or next table does.
      CompleteJobData();

      Canceled?.Invoke(this, new JobCancelEventArgs(DidJobStart, IsJobCompletedStateReached));
    }

    /// <summary>
    /// Passes the table, pause and e-stop times, a copy of the plot timeline and the usage reader
    /// to JobDataCompleteCallback; nothing happens when no callback is set.
    /// </summary>
    private void CompleteJobData() {
      JobDataCompleteCallback?.Invoke(
        DidJobStart,
        IsJobCompletedStateReached,
        PolarisDriver.TableElapsed,
        PolarisDriver.PauseElapsed,
        PolarisDriver.EStopElapsed,
        PolarisDriver.PlotTimeLine.ToList().AsReadOnly(),
        PolarisDriver.ReadMachineUsageDataFromController
      );
    }

    public RelayCommand CancelCommand => _cancelCommand ??= new RelayCommand(Cancel);

    /// <summary>
    /// Continuing applies only while the driver reports low printer ink; otherwise the command does
    /// nothing.
    /// </summary>
    private void ContinueJob() {
      if (State == PolarisDriver.PrinterInkLow) {
        PolarisDriver.ContinueWithJob();
      }
    }

    public RelayCommand ContinueCommand => _continueCommand ??= new RelayCommand(ContinueJob);

    private void PolarisDriver_RepeatTableRequested(object sender, EventArgs e) {
      RepeatLastTable();
    }

    /// <summary>
    /// True while runs of a multi-run job remain to be completed.
    /// </summary>
    public bool HasQuota => _quotaNotFulfilled && _totalRunCount > 1;

    /// <summary>
    /// Example: with 3 runs, run 2 is in progress and run 3 is not.
    /// </summary>
    public bool QuotaInProgress => _totalRunCount > 1 && _jobNumber < _totalRunCount;

    /// <summary>
    /// Shows elapsed table time once any is recorded, for example 135 s as 2 minutes and 15
    /// seconds; before that it shows the waiting text.
    /// </summary>
    public string FinishMessage {
      get {
        var table = Resources.WaitingOnNextTable;
        var elapsed = PolarisDriver.TableElapsed;

        if (!elapsed.Equals(TimeSpan.Zero)) {
          table = string.Format(Resources.TableActiveMinutes, (int)elapsed.TotalMinutes, elapsed.Seconds);
        }

        return table;
      }
    }

    public event EventHandler RepeatingLastTable;

    /// <summary>
    /// Allowed whenever no quota is pending, or while the run number is below the total; with 3
    /// runs, run 2 can repeat.
    /// </summary>
    private bool CanRepeatLastTable() {
      return !HasQuota || _totalRunCount > _jobNumber;
    }

    /// <summary>
    /// Closes out the finished table's data, blanks the projector, clears the visuals and reruns
    /// the same nest as the next run number, optionally starting at local home.
    /// </summary>
    private void RepeatLastTable() {
      if (!CanRepeatLastTable()) {
        return;
      }

      CompleteJobData();

      _projector?.SetProjectorImageToBlack();

      RepeatingLastTable?.Invoke(this, EventArgs.Empty);

      ClearPatternVisualStates();

      JobNumber++;
      _firstFrameInJob = true;
      ExecuteJob(false, _plotOptions.StartLastTableAtLocalHome);
    }

    public RelayCommand RepeatTableCommand => _repeatTableCommand ??= new RelayCommand(RepeatLastTable, CanRepeatLastTable);

    private void PolarisDriver_NextTableRequested(object sender, EventArgs e) {
      NextTableRequested();
    }

    public event EventHandler ExecutingNextTable;

    /// <summary>
    /// Advances to the next nest and runs it. At the last nest, or when advancing lands on a last
    /// nest without copies, it informs the user or, if set to close on completion, cancels.
    /// Example: with 3 nests at nest 2 it moves to 3 and stops there if nest 3 has no copies,
    /// leaving the number advanced.
    /// </summary>
    private void NextTableRequested() {
      _projector?.SetProjectorImageToBlack();

      if (_project.CurrentNestNumber >= _project.CurrentMaterialNests.Count) {
        if (!_plotOptions.ClosePlotDialogOnJobComplete) {
          UniformMessageBox.ShowInformation(Resources.NoMoreTablesToPlot);
        }
        else {
          Cancel();
        }

        return;
      }

      _project.CurrentNestNumber++;

      DispatchRaisePropertyChanged(() => TableNumber);

      if (_project.CurrentNestNumber == _project.CurrentMaterialNests.Count &&
          !_project.CurrentNest.Copies.Any()) {
        if (!_plotOptions.ClosePlotDialogOnJobComplete) {
          UniformMessageBox.ShowInformation(Resources.NoMoreTablesToPlot);
        }
        else {
          Cancel();
        }

        return;
      }

      // Reaching the next table on the final run retires the quota.
      if (HasQuota && _jobNumber == _totalRunCount) {
        _quotaNotFulfilled = false;
        DispatchRaisePropertyChanged(() => HasQuota);
      }

      CompleteJobData();

      ExecutingNextTable?.Invoke(this, EventArgs.Empty);

      _firstFrameInJob = true;
      ExecuteJob(false, _plotOptions.StartNextTableAtLocalHome);
    }

    /// <summary>
    /// Another table is offered only when the project can advance and either no quota is pending or
    /// the final run is reached.
    /// </summary>
    private bool NextTableAvailable() {
      return _project.CanAdvanceCurrentNest &&
             (!HasQuota || _jobNumber == _totalRunCount);
    }

    public RelayCommand NextTableCommand => _nextTableCommand ??= new RelayCommand(NextTableRequested, NextTableAvailable);

    /// <summary>
    /// Sums the advance distances of the frames before frameNumber into position and returns that
    /// frame's own advance as frameWidth, clamping frameNumber to the last frame. Example: advances
    /// 10, 20, 30 with frameNumber 1 give position 10 and width 20. Outside conveyor jobs both are
    /// 0.
    /// </summary>
    private void CalcPosAndWidth(int frameNumber, out double position, out double frameWidth) {
      position = 0;
      frameWidth = 0;
      if (_conveyerFrames != null) {
        frameNumber = Math.Min(frameNumber, _conveyerFrames.Count - 1);
        for (int i = 0; i <= frameNumber; i++) {
          position += frameWidth;
          frameWidth = (double)_conveyerFrames[i].AdvanceDistance;
        }
      }
    }

    /// <summary>
    /// Forwards label pickups to the pickup view when it is open.
    /// </summary>
    public void PolarisDriver_LabelTaken(object sender, EventArgs e) {
      _pickupDialog?.PickupView.OnLabelTaken();
    }

    /// <summary>
    /// At each convey, prints labels for the current frame's copies when a label printer is usable,
    /// then refreshes the conveyor projector image for FrameNumber.
    /// </summary>
    private void PolarisDriver_BeginConveyHandler(object sender, EventArgs e) {
      if (_conveyerFrames == null) {
        return;
      }

      var copies = GetNumberedCopiesFromFrame(_conveyerFrames[_frameIndex]);

      if (LabelPrintingPlottingDataSource.CanUseLabelPrinter()) {
        var driveDataSource = new LabelPrintingDataSource(_plotter, _project.CurrentNest, _project, _jobOptions);
        PolarisDriver.StartPrintingLabels(copies, driveDataSource);
      }

      if (_plotter.IsPickupProjectorEnabled) {
        // Update the projector image now to account for patterns plotted in the last frame
        UpdateConveyorProjectorImage(FrameNumber);
      }
    }

    /// <summary>
    /// Returns the copies of this frame with their pickup numbers. Example: frame 0 holds patterns
    /// A and B, numbered 1 and 2; frame 1 holds B and C, so C gets 3 and the result is B as 2 and C
    /// as 3.
    /// </summary>
    private IReadOnlyCollection<NumberedCopy> GetNumberedCopiesFromFrame(ConveyerFrame<Entity> currentFrame) {
      List<NumberedCopy> copies = new List<NumberedCopy>();
      List<Copy> originalCopies = _project.CurrentNest.Copies.Where(
        c => currentFrame.ContainsPattern(c.Id)
      ).ToList();

      if (!originalCopies.Any()) {
        return copies;
      }

      foreach (var patternGroup in currentFrame) {
        foreach (var pattern in patternGroup) {
          var patternId = pattern.PatternInfo.Id;

          // A pattern keeps the number it got when first seen on this table.
          if (!_numberedCopyIds.Any(c => c.Id == patternId)) {
            _numberedCopyIds.Add(new NumberedCopyId(patternId, _numberedCopyIds.Count + 1));
          }
        }
      }

      // The result follows number order and holds only copies present in this frame.
      foreach (NumberedCopyId numberedCopyId in _numberedCopyIds) {
        // Find in the original copies with the guid
        Copy copy = originalCopies.Find(originalCopy => originalCopy.Id == numberedCopyId.Id);
        if (copy != null) {
          copies.Add(new NumberedCopy(copy, numberedCopyId.Number));
        }
      }

      return copies;
    }

    /// <summary>
    /// Moves the frame counters and views on when the driver starts the next conveyor frame. The
    /// frame line moves to the end of the frame becoming current, the pickup view takes the
    /// previous next-up copies, and next-up gets the copies of the frame becoming current. Example:
    /// advances 10, 20, 30 at FrameNumber 1 put the line at 30.
    /// </summary>
    private void PolarisDriver_NextConveyorFrame(object sender, EventArgs e) {
      if (FrameNumber < FrameCount) {
        if (_conveyerFrames != null) {
          CalcPosAndWidth(FrameNumber, out var position, out var frameWidth);
          position += frameWidth;

          PlottingView.SetFrameLinePosition((float)position);

          if (_pickupDialog != null) {
            var numberedCopies = FrameNumber + 1 > FrameCount
              ? new List<NumberedCopy>()
              : GetNumberedCopiesFromFrame(_conveyerFrames[_frameIndex + 1]);

            Application.Current?.Dispatcher?.Invoke(
              () => {
                _pickupDialog.PickupView.SetCopies(_pickupDialog.NextupView.NumberedCopies);
                _pickupDialog.NextupView.SetCopies(numberedCopies);
              }
            );
          }
        }
        FrameNumber++;
      }

      // With fed-in copies, each frame change starts a new run immediately; clearing the
      // first-frame flag makes ExecuteConveyerFrames fetch the copies.
      if (_jobOptions.QueryForNestedCopies && QueryForNestedCopiesCallback != null) {
        _firstFrameInJob = false;
        ExecuteJob(true, _plotOptions.StartNextTableAtLocalHome);
      }
    }

    public event EventHandler DisplayHideOnProjectorHandler;

    /// <summary>
    /// At each new table the pickup numbering restarts; for non-conveyor jobs with a hide perimeter
    /// and a pickup projector, the hide display is raised on a worker task.
    /// </summary>
    private void PolarisDriver_StartTableEvent(object sender, EventArgs e) {
      //clear numbers on new table start
      _numberedCopyIds.Clear();

      var handler = DisplayHideOnProjectorHandler;
      if (handler != null &&
          _plotter.IsPickupProjectorEnabled &&
          _conveyerFrames == null &&
          Project.CurrentNest.HidePerimeter != null) {
        Task.Factory.StartNew(() => handler(this, EventArgs.Empty));
      }
    }

    /// <summary>
    /// At table end the static projector shows the finished table, with Guid.Empty naming no single
    /// pattern, and the pickup view takes the next-up copies while next-up empties.
    /// </summary>
    private void PolarisDriver_EndTableEvent(object sender, EventArgs e) {
      if (_plotter.IsPickupProjectorEnabled && _conveyerFrames == null) {
        UpdateStaticProjectorImage(Guid.Empty);
      }

      if (_pickupDialog != null) {
        Application.Current?.Dispatcher?.Invoke(
          () => {
            _pickupDialog.PickupView.SetCopies(_pickupDialog.NextupView.NumberedCopies);
            _pickupDialog.NextupView.SetCopies(Array.Empty<NumberedCopy>());
          }
        );
      }
    }

    public int NestCount => _project.CurrentMaterialNests.Count;

    public event EventHandler<ConveyorProjectorEventArgs> UpdateConveyorProjectorImageHandler;

    /// <summary>
    /// Sends the projected region for a frame on a worker task. A frameNumber below FrameCount uses
    /// that frame's start and width, FrameCount itself means the end of the last frame with zero
    /// width, and anything larger sends nothing. Example: 3 frames with advances 10, 20, 30 and
    /// frameNumber 3 give start 60 and width 0.
    /// </summary>
    private void UpdateConveyorProjectorImage(int frameNumber) {
      var handler = UpdateConveyorProjectorImageHandler;
      if (handler == null || !_plotter.IsPickupProjectorEnabled) {
        return;
      }

      // Copied before the task starts, so the task uses the start point of the run that queued it.
      var jobStartPoint = _jobStartPoint;

      Task.Factory.StartNew(() => {
        double frameStartPosition = 0;
        double width = 0;

        if (frameNumber < FrameCount) {
          CalcPosAndWidth(frameNumber, out frameStartPosition, out width);
        }
        else if (frameNumber == FrameCount) {
          CalcPosAndWidth(frameNumber - 1, out frameStartPosition, out width);
          frameStartPosition += width;
          width = 0;
        }

        if (frameNumber <= FrameCount) {
          var eventArgs = new ConveyorProjectorEventArgs(
            ProjectDefinition,
            Project,
            PolarisDriver.CompletedPatterns,
            jobStartPoint,
            frameStartPosition,
            width
          );
          handler(this, eventArgs);
        }
      });
    }

    public event EventHandler<StaticProjectorEventArgs> UpdateStaticProjectorHandler;

    /// <summary>
    /// Raises the static projector update on a worker task for non-conveyor jobs. A completed
    /// pattern that still appears in an upcoming pass sends nothing; Guid.Empty always sends. The
    /// job, start point and indices are copied first because they change as the run advances.
    /// </summary>
    private void UpdateStaticProjectorImage(Guid completedPattern) {
      var staticProjectorHandler = UpdateStaticProjectorHandler;
      if (!_plotter.IsPickupProjectorEnabled ||
          staticProjectorHandler == null ||
          _currentJob == null ||
          _conveyerFrames != null /*not for conveyor*/
      ) {
        return;
      }

      var currentJob = _currentJob;
      var jobStartPoint = _jobStartPoint;
      var frameIndex = _frameIndex;
      var passIndex = _passIndex;

      Task.Factory.StartNew(() => {
        var isUpcoming = false;

        if (completedPattern != Guid.Empty) {
          isUpcoming = currentJob.IsPatternInAnUpcomingPass(frameIndex, passIndex, completedPattern);
        }

        if (!isUpcoming) {
          var eventArgs = new StaticProjectorEventArgs(
            ProjectDefinition,
            Project,
            jobStartPoint,
            completedPattern
          );
          staticProjectorHandler(this, eventArgs);
        }
      });
    }

    /// <summary>
    /// Starts as the calculating text and is replaced once ExecuteJob's estimate finishes.
    /// </summary>
    public string TimeToPlot {
      get => _timeToPlot;
      private set => Set(() => TimeToPlot, ref _timeToPlot, value);
    }

    public Visibility TimeToPlotVisibility => GetVisibility(
      _settingsSource.PlottingSettings.ShowTimeToPlot &&
      PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren
    );

    public RelayCommand ShowPickupViewCommand => _showPickupViewCommand ??= new RelayCommand(ShowPickupView);

    /// <summary>
    /// Opens the pickup window for conveyor jobs only, one at a time. At frame 0 nothing is ready
    /// and the first frame is next up; after completion the current frame is ready; otherwise the
    /// previous frame is ready and the current one is next up.
    /// </summary>
    private void ShowPickupView() {
      if (_pickupDialog != null || !IsConveyor || _conveyerFrames == null || !_conveyerFrames.Any()) {
        return;
      }

      IReadOnlyCollection<NumberedCopy> egresingCopies, ingressingCopies;

      if (_frameIndex == 0) {
        egresingCopies = new List<NumberedCopy>();
        ingressingCopies = GetNumberedCopiesFromFrame(_conveyerFrames[0]);
      }
      else if (State == PolarisDriver.JobCompleted) {
        egresingCopies = GetNumberedCopiesFromFrame(_conveyerFrames[_frameIndex]);
        ingressingCopies = new List<NumberedCopy>();
      }
      else {
        egresingCopies = GetNumberedCopiesFromFrame(_conveyerFrames[_frameIndex - 1]);
        ingressingCopies = GetNumberedCopiesFromFrame(_conveyerFrames[_frameIndex]);
      }

      _pickupDialog = PickupDialog.Show(
        egresingCopies,
        ingressingCopies,
        LabelPrintingPlottingDataSource.CanUseLabelPrinter(),
        PolarisDriver.GetCurrentLabelsTaken(),
        ProjectDefinition,
        _settingsSource,
        _projectorSettingsSource,
        _renderingSettings,
        _settingsSource.PlottingSettings.PickupSettings,
        LifetimeManager
      );

      _pickupDialog.WindowClosed += PickupDialog_WindowClosed;
    }

    /// <summary>
    /// Lets ShowPickupView open a new window later; the automatic opening does not repeat.
    /// </summary>
    private void PickupDialog_WindowClosed(object sender, EventArgs e) {
      _pickupDialog.WindowClosed -= PickupDialog_WindowClosed;
      _pickupDialog = null;
    }

    public bool IsConveyor => _plotter.IsConveyor;

    #endregion
  }
}
