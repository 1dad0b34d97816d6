/*
 * Drives a plotter's table controller as a state machine: a StateGraph of allowed transitions, run
 * by a StateManager, decides what each controller reply or caller request may do next.
 * ConnectAsync opens the main text channel and registers regular-expression handlers for
 * controller lines, and those handlers mostly request transitions. Public async methods such as
 * InitializeAsync, ExecuteJobComponentAsync, CancelJobAsync and DisconnectAsync each create a
 * TaskCompletionSource, start a transition, and wait until a state action completes that source.
 * Optional status, ink-jet printer and label-printer channels are connected before a job when the
 * plotter supports them. A background thread streams job commands, while stopwatches, a timeline
 * bag and a text log record what happened.
 */
namespace Quaneren.Plotting.Drivers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Threading.Tasks.Dataflow;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Logging;
    using Quaneren.Core.Plotting.Printing;
    using Quaneren.Core.States;
    using Quaneren.MotionControl;
    using Quaneren.Plotting.Plotters;
    using Core;
    using Core.CallabexDiscovery;
    using Core.IO;
    using Core.Mathematics;
    using Core.Plotting;
    using Info;
    using Channels;
    using Core.Geometry;
    using Properties;
    using System.Security;

    public class PolarisDriver : IDisposable
    {
#region Public State Definitions
        /// <summary>
        /// Public states reachable through CurrentState, StateBroadcaster and
        /// ExecutionStateChanged; results from the task sources are compared against these fields
        /// with ==, so every state must be one of these shared instances rather than a new State
        /// with the same name.
        /// </summary>
        public static readonly State Uninitialized = new State("Uninitialized");
        public static readonly State Connecting = new State("Connecting");
        public static readonly State ConnectionFailure = new State("ConnectionFailure");

        public static readonly State InternalInitError = new State("InternalInitError");

        public static readonly State ConnectingToPrinter = new State("ConnectingToPrinter");
        public static readonly State PrinterStatusChannelConnectionFailure =
            new State("PrinterStatusChannelConnectionFailure");
        public static readonly State PrinterConnectionFailure = new State("PrinterConnectionFailure");
        public static readonly State PrinterInitError = new State("PrinterInitError");
        public static readonly State PrinterInkLow = new State("PrinterInkLow");

        public static readonly State ConnectingToLabelPrinter = new State("ConnectingToLabelPrinter");
        public static readonly State LabelPrinterStatusChannelConnectionFailure =
            new State("LabelPrinterStatusChannelConnectionFailure");
        public static readonly State LabelPrinterConnectionFailure = new State("LabelPrinterConnectionFailure");

        public static readonly State QueryingFirmwareVersion = new State("QueryingFirmwareVersion");
        public static readonly State Initializing = new State("Initializing");
        public static readonly State InitGetCtrlState = new State("InitGetCtrlState");
        public static readonly State InitializationTimeout = new State("InitializationTimeout");
        public static readonly State MachineReady = new State("MachineReady");
        public static readonly State InitializingJob = new State("InitializingJob");
        public static readonly State QueryingInitializedMachineStatus = new State("QueryingInitializedMachineStatus");
        public static readonly State JobTimeout = new State("JobTimeout");
        public static readonly State WaitingForOnline = new State("WaitingForOnline");
        public static readonly State WaitingForStart = new State("WaitingForStart");
        public static readonly State WaitingForStartImmediate = new State("WaitingForStartImmediate");
        public static readonly State WaitingForReady = new State("WaitingForReady");
        public static readonly State WaitingForFrameStart = new State("WaitingForFrameStart");
        public static readonly State WaitingForPassStart = new State("WaitingForPassStart");
        public static readonly State WaitingForNextComponent = new State("WaitingForNextComponent");
        public static readonly State QueryJobStart = new State("QueryJobStart");
        public static readonly State ExecutingJob = new State("ExecutingJob");
        public static readonly State InternalSortingError = new State("InternalSortingError");
        public static readonly State FinalizingJob = new State("FinalizingJob");
        public static readonly State JobCompleted = new State("JobCompleted");
        public static readonly State QueryingInitializedJobComponentStatus = new State("QueryingInitializedJobComponentStatus");
        public static readonly State Disconnecting = new State("Disconnecting");
        public static readonly State MachinePaused = new State("MachinePaused");
        public static readonly State MachineUnhomed = new State("MachineUnhomed");
        public static readonly State MachineEstop = new State("MachineEstop");
        public static readonly State MachineLimitDetect = new State("MachineLimitDetect");
        public static readonly State MachineFaulted = new State("MachineFaulted");
        public static readonly State JobOutOfBounds = new State("JobOutOfBounds");
        public static readonly State AlreadyOnline = new State("AlreadyOnline");
        public static readonly State Canceling = new State("Canceling");
        public static readonly State CancellationTimeout = new State("CancellationTimeout");

        /// <summary>
        /// Private guard and result states: the guards only pass control between a caller's job
        /// request and the printer, label-printer or job-initialization path, and JobCanceled is
        /// used only as a job result value.
        /// </summary>
        private static readonly State JobComponentGuard = new State("JobComponentGuard");
        private static readonly State JobComponentImmediateGuard = new State("JobComponentImmediateGuard");
        private static readonly State FaultCleared = new State("FaultCleared");
        private static readonly State JobCanceled = new State("JobCanceled");

        /// <summary>
        /// Reached from Disconnecting or MachineReady when a $Cancel sent during disconnect gets no
        /// reply in time; its only exit is Uninitialized.
        /// </summary>
        private static readonly State DisconnectionTimeout = new State("DisconnectionTimeout");

        /// <summary>
        /// Called once per job component by ExecutingJobAction with the remembered local home and
        /// the latest local origin; the returned sequence is copied into a list before any command
        /// is sent, so the generator runs completely on the state-action thread.
        /// </summary>
        public delegate IEnumerable<string> JobCommandGenerator(Coordinate localHome, Coordinate localOrigin);

        /// <summary>
        /// Chosen by the guard actions when a job component starts, then read by
        /// ChooseNextInitState to pick the waiting state, by InitializingJobAction to decide on
        /// blowers and on the Pass shortcut, by QueryJobStartAction to decide whether to reset
        /// timers and query XY, and by OnlineHandler.
        /// </summary>
        private enum JobInitializationMode
        {
            Online,
            Ready,
            Frame,
            Immediate,
            StartImmediate,
            Pass,
            Conveyor
        }

        /// <summary>
        /// Tells the Job Command Thread what to send after the last job command, tells
        /// EndFrameHandler whether ENDFRAME ends the component, and, once saved as the previous
        /// mode, decides the next component's initialization mode and whether the local home moves.
        /// </summary>
        public enum JobFinalizationMode
        {
            Pass,
            Table,
            Frame,
            ConveyorFrame,
            ConveyorTable,
            ConveyorPrintShotFrame
        }
#endregion
        private const string LogTag = "[PolarisDriver] ";

        /// <summary>
        /// Guards _logFile, which is null when the log could not be opened and again after
        /// DisconnectConnection closes it; LogToFile then drops messages without error.
        /// </summary>
        private readonly object _logLock = new object();
        private StreamWriter _logFile;

        /// <summary>
        /// Table time, pause time and e-stop time are kept apart; timeline events stamp the sum of
        /// all three, and RaisePauseChanged moves time between the table and pause watches.
        /// </summary>
        private readonly Stopwatch _tableActive = new Stopwatch();
        private readonly Stopwatch _pauseActive = new Stopwatch();
        private readonly Stopwatch _eStopActive = new Stopwatch();

        /// <summary>
        /// Filled from many threads; a ConcurrentBag does not keep insertion order, so readers must
        /// order events by their elapsed time rather than by enumeration order.
        /// </summary>
        public readonly ConcurrentBag<PlotTimeLineEvent> PlotTimeLine = new ConcurrentBag<PlotTimeLineEvent>();

        public bool IsPaused { get; private set; }
        public State CurrentState { get { return _manager.CurrentState; } }

        /// <summary>
        /// Milliseconds used by WaitForTimeout when no timeout is given, and by
        /// QueryCoordinatesAsync and QueryFloatFlashParameter as their reply limit.
        /// </summary>
        public const int CommandTimeout = 10000; // 10 sec default command timeout

        /// <summary>
        /// Minimum milliseconds between sending the blower-on commands and leaving InitializingJob;
        /// InitializingJobAction sleeps for whatever part of this the initialization commands did
        /// not use.
        /// </summary>
        public const long BlowerTimeout = 2000; // 2sec blower timeout

        /// <summary>
        /// Message of the latest exception caught on the connection, printer, job-generator or job
        /// paths; it is overwritten, never cleared, by each new failure.
        /// </summary>
        public string InternalErrorMessage;

        /// <summary>
        /// Maps the small integer ids sent to Quaneren controllers (1, 2, 3 and so on) back to
        /// pattern GUIDs; ProcessStartEndPattern fills it, RaisePatternStartEndReceived reads it,
        /// and each new job component clears it.
        /// </summary>
        private readonly ConcurrentDictionary<int, Guid> _patternMap = new ConcurrentDictionary<int, Guid>();

        /// <summary>
        /// Patterns the controller reported as ended, numbered in completion order; a later
        /// PATTERN_STARTED for the same GUID removes its entry again.
        /// </summary>
        public readonly ConcurrentList<NumberedCopyId> CompletedPatterns = new ConcurrentList<NumberedCopyId>();

        private readonly object _timeoutTaskLock = new object();

        public ActiveChannel Channel { get { return _channel; } }

        /// <summary>
        /// The status channel opens a second TCP connection to the plotter's own address on this
        /// port.
        /// </summary>
        public const int ControllerStatusPort = 33;

        private readonly IPlottingCommandSettings _plottingCommandSettings;
        private readonly IPlotterSource _plotterSource;
        private readonly QuanerenRectangularPlotter _plotter;
        /// <summary>
        /// Starts as the plotter's stored machine info, is replaced by QueryMachineInfo (null when
        /// that query times out) and refreshed by FirmwareHandler; many paths test it for null
        /// before use.
        /// </summary>
        private QueryMachineInfoResult _machineInfo;
        /// <summary>
        /// The main controller channel and the monitor that parses its lines; both are created in
        /// ConnectAsync and torn down in DisposeConnection.
        /// </summary>
        private ChannelMonitor _monitor;
        private ActiveChannel _channel;

        /// <summary>
        /// One status channel shared by the ink-jet and label-printer monitors; whichever connects
        /// first creates it, and the other reuses it when it is not null.
        /// </summary>
        private ChannelMonitor _statusMonitor;
        private ActiveChannel _statusChannel;

        private PrinterMonitor _tijMonitor;
        private ActiveChannel _tijChannel;

        private readonly LabelPrintingPlottingDataSource _labelPrintingDataSource;
        private ActiveChannel _labelPrinterChannel;
        private LabelPrinterMonitor _labelPrinterMonitor;

        public bool IsConveyor { get { return _plotter.IsConveyor; } }

        public const double MaxPrinterPenDownMove = 24.0;

        public bool IsThermalInkJetSupported { get { return _plotter.IsThermalInkJetSupported; } }

        /// <summary>
        /// Empty when no machine info is known; ConnectToPrinterAsync uses this address for the
        /// printer channel.
        /// </summary>
        public string ThermalInkJetIpAddress
        {
            get
            {
                if (_machineInfo != null)
                {
                    return _machineInfo.TijIpAddress;
                }
                return "";
            }
        }

        /// <summary>
        /// Null whenever no printer monitor is connected.
        /// </summary>
        public PrinterInfo PrinterInfo
        {
            get
            {
                return _tijMonitor?.PrinterInfo;
            }
        }
        
        private readonly IProjectorController _projector;
        private readonly StateManager _manager;
        private bool _disposed;
        private IDisposable _sendDisposable;
        /// <summary>
        /// Each public async operation creates its source before starting its transition, and a
        /// state action completes it; sources that can be completed from more than one path are
        /// nulled after SetResult, and callers use ?. so a second completion is skipped instead of
        /// throwing.
        /// </summary>
        private TaskCompletionSource<State> _driverInitializationTaskSource;
        private TaskCompletionSource<State> _jobTaskSource;
        private TaskCompletionSource<Coordinate> _getCoordinatesTaskSource;
        private TaskCompletionSource<bool> _disconnectTaskSource;
        private TaskCompletionSource<bool> _cancelJobTaskSource;
        private TaskCompletionSource<double> _queryFloatFlashParameterTaskSource;
        /// <summary>
        /// The one pending WaitForTimeout delay, read and replaced only under _timeoutTaskLock;
        /// CancelWaitForState cancels it so a state reached in time does not fall into the timeout
        /// state.
        /// </summary>
        private CancellationTokenSource _timeoutCancelToken;
        /// <summary>
        /// Created fresh by each InitializeAsync, passed to every channel Connect, and cancelled by
        /// DisconnectAsync while a connecting state is active.
        /// </summary>
        private CancellationTokenSource _connectionCancelToken;
        /// <summary>
        /// Exception saved by failing background steps so InitializeAsync can log and rethrow it;
        /// InitializeAsync resets it to null first.
        /// </summary>
        private Exception _operationException;
        private Func<IEnumerable<string>> _jobInitializationCommandGenerator;
        private JobCommandGenerator _jobCommandGenerator;

        /// <summary>
        /// Null until the first ExecutingJobAction; _localOrigin is updated from the XY reply that
        /// QueryJobStartAction requests.
        /// </summary>
        private Coordinate? _localHome;
        private Coordinate _localOrigin = Coordinate.Zero;
        /// <summary>
        /// When true and a local home is already known, QueryJobStartAction skips the XY query and
        /// starts at the remembered home.
        /// </summary>
        private bool _startJobAtLocalHome;

        /// <summary>
        /// Set by DisplayPrintShotError and cleared by the fault, cancel, pause, end-table and
        /// ready paths; if still set when a job component starts executing, ExecutingJobAction
        /// sends ps_clear_print_error once and clears it.
        /// </summary>
        private bool _clearPrintError;

        private readonly StateGraph _stateGraph;
        private JobInitializationMode _jobInitializationMode;
        private JobFinalizationMode _jobFinalizationMode;

        /// <summary>
        /// State that was active when the first pause fault arrived; FaultClearedHandler and
        /// RestartHandler use it to return there after the pause.
        /// </summary>
        private State _previousToPausedState = Uninitialized;

        /// <summary>
        /// Finalization mode of the last completed job component, recorded by
        /// JobComponentCompleteAction before its task completes.
        /// </summary>
        private JobFinalizationMode _previousJobComponentFinalizationMode;

        /// <summary>
        /// Fixed at construction; they decide whether blower commands are sent when a job starts
        /// and when it completes or is cancelled.
        /// </summary>
        private readonly bool _startBlowerOnJobStart;
        private readonly bool _stopBlowerOnJobComplete;

        /// <summary>
        /// The identity function means every linked target receives the same State instance; a
        /// BroadcastBlock keeps only its newest value, so a slow consumer sees only the latest
        /// state.
        /// </summary>
        private readonly BroadcastBlock<State> _stateBroadcaster = new BroadcastBlock<State>(x => x);

        /// <summary>
        /// Called on every end, fault, cancel and disconnect path so none of the three watches
        /// keeps running afterwards.
        /// </summary>
        public void StopTimers()
        {
            _tableActive.Stop();
            _pauseActive.Stop();
            _eStopActive.Stop();
            _pauseStoppedEvent.Set();  // The handle is reset by the processing thread after it receives a signal.  In the case of a pause, it's possible that the signal was already sent, so to avoid the spurious signal, we set it before the final (aneurysm-inducing) resume.
        }

        public TimeSpan TableElapsed { get { return _tableActive.Elapsed; } }
        public TimeSpan PauseElapsed { get { return _pauseActive.Elapsed; } }
        public TimeSpan EStopElapsed { get { return _eStopActive.Elapsed; } }

        /// <summary>
        /// Events without a fault carry -1 as the fault id; the timestamp is the sum of table,
        /// pause and e-stop time.
        /// </summary>
        private void CreateTimeLineEvent(PlotTimelineEventType eventType, string message = "")
        {
            PlotTimeLine.Add(new PlotTimeLineEvent(eventType,     _tableActive.Elapsed + _pauseActive.Elapsed + _eStopActive.Elapsed,     -1, message));
        }

        private void CreateTimeLineEvent(PlotTimelineEventType eventType, QuanerenPlottingFaultException exception, string message = "")
        {
            PlotTimeLine.Add(new PlotTimeLineEvent(eventType, _tableActive.Elapsed + _pauseActive.Elapsed + _eStopActive.Elapsed, exception.FaultId, message));
         }

        /// <summary>
        /// Every state the manager reaches is posted here before ExecutionStateChanged is raised.
        /// </summary>
        public BroadcastBlock<State> StateBroadcaster { get { return _stateBroadcaster; } }

        /// <summary>
        /// Raised with each state the driver reaches, on the thread that made the transition.
        /// </summary>
        public event EventHandler<EventArgs<State>> ExecutionStateChanged;

        /// <summary>
        /// Raised for controller errors that are not numbered plotter faults, such as a
        /// corrupt-controller line.
        /// </summary>
        public event EventHandler<EventArgs<QuanerenPlottingFaultException>> ControllerErrorEncountered;

        /// <summary>
        /// The raw message buffer is added to the timeline only while a job is executing and the
        /// buffer holds more than one character.
        /// </summary>
        private void RaiseControllerErrorEncountered(QuanerenPlottingFaultException exception)
        {
            StopTimers();
            if (CurrentState == ExecutingJob && _monitor.CurrentMessageBuffer.Length > 1)
            {
                CreateTimeLineEvent(PlotTimelineEventType.ControllerError, _monitor.CurrentMessageBuffer);
            }
            ControllerErrorEncountered?.Invoke(this, new EventArgs<QuanerenPlottingFaultException>(exception));
        }

        public event EventHandler<EventArgs<QuanerenPlottingFaultException>> FaultEncountered;

        /// <summary>
        /// Turns on forwarding of unregistered lines first so the detail text following a fault
        /// reaches MessageReceived, then records the fault on the timeline, starts the background
        /// controller-log copy, and only then raises the event.
        /// </summary>
        private void RaiseFaultEncountered(int faultId)
        {
            StopTimers();
            _monitor.SendReceiveEventsForNonRegistered = true;
            var exception = QuanerenPlottingFaultException.CreateFromFaultID(faultId);
            CreateTimeLineEvent(PlotTimelineEventType.PlotterFault, exception, _monitor.CurrentMessageBuffer);
            ReadLogFilesFromController();
            FaultEncountered?.Invoke(this, new EventArgs<QuanerenPlottingFaultException>(exception));
        }

        public event EventHandler<EventArgs<QuanerenPlottingFaultException>> OutOfBoundsEncountered;
        /// <summary>
        /// Like RaiseFaultEncountered but records an OutOfBounds timeline entry and does not copy
        /// controller logs.
        /// </summary>
        private void RaiseOutOfBounds(QuanerenPlottingFaultException exception)
        {
            StopTimers();
            _monitor.SendReceiveEventsForNonRegistered = true;
            CreateTimeLineEvent(PlotTimelineEventType.OutOfBounds, _monitor.CurrentMessageBuffer);
            OutOfBoundsEncountered?.Invoke(this, new EventArgs<QuanerenPlottingFaultException>(exception));
        }

        public event EventHandler Cancelled;
        /// <summary>
        /// Stops the timers before the Cancel timeline entry, so the entry carries the final
        /// elapsed total.
        /// </summary>
        private void RaiseCancelled()
        {
            StopTimers();
            CreateTimeLineEvent(PlotTimelineEventType.Cancel);
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs<bool>> PauseChanged;
        /// <summary>
        /// Pausing first cancels any pending state timeout, so a pause never ends in JobTimeout or
        /// InitializationTimeout; the stopwatch branches then keep at most one of table and pause
        /// time running.
        /// </summary>
        private void RaisePauseChanged(bool pausing)
        {
            IsPaused = pausing;
            // On resume, the Set releases the Job Command Thread if it is blocked in WaitOne while
            // paused.
            if (pausing)
            {
                CancelWaitForState();
            }
            if (_eStopActive.IsRunning) // this is the case where the e-stop happens while paused.
            {
                _tableActive.Stop();
                _pauseActive.Stop();
            }
            else if (pausing)
            {
                _tableActive.Stop();
                CreateTimeLineEvent(PlotTimelineEventType.Pause);
                _pauseActive.Start();
            }
            else
            {
                _pauseActive.Stop();
                CreateTimeLineEvent(PlotTimelineEventType.Resume);
                _tableActive.Start();
                _pauseStoppedEvent.Set();
            }
            PauseChanged?.Invoke(this, new EventArgs<bool>(pausing));
        }

        public event EventHandler<EventArgs> BeginConveyEvent;
        public event EventHandler<EventArgs> GantryClearEvent;
        public event EventHandler<EventArgs> NextConveyorFrame;
        public event EventHandler<EventArgs> TableConnectedEvent;
        public event EventHandler<EventArgs> EndTableEvent;

        public event EventHandler<EventArgs> NextTableRequested;
        private void RaiseNextTableRequested()
        {
            NextTableRequested?.Invoke(this, new EventArgs());
        }

        public event EventHandler<EventArgs> RepeatTableRequested;
        private void RaiseRepeatTableRequested()
        {
            RepeatTableRequested?.Invoke(this, new EventArgs());
        }

        public event EventHandler<EventArgs<string>> MessageReceived;
        /// <summary>
        /// Every received controller line is written to the log with an Rx: prefix before
        /// subscribers see it.
        /// </summary>
        private void RaiseMessageReceived(string message)
        {
            LogToFile("Rx: " + message);
            MessageReceived?.Invoke(this, new EventArgs<string>(message));
        }

        /// <summary>
        /// Adapts the monitor's event signature to the string overload.
        /// </summary>
        private void RaiseMessageReceived(object center, EventArgs<string> args)
        {
            RaiseMessageReceived(args.Value);
        }

        /// <summary>
        /// Status-channel lines are only logged; they are never raised as MessageReceived.
        /// </summary>
        private void RaiseStatusMessageReceived(object center, EventArgs<string> args)
        {
            LogToFile("[STATUS] Rx: " + args.Value);
        }

        public event EventHandler<EventArgs<string>> MessageSent;
        /// <summary>
        /// Raised through the ActionBlock linked to the channel's SendBlock, so it reports what was
        /// actually queued to the channel.
        /// </summary>
        private void RaiseMessageSent(string message)
        {
            MessageSent?.Invoke(this, new EventArgs<string>(message));
        }

        public event EventHandler<EventArgs<Coordinate>> CoordinatesReported;
        private void RaiseCoordinatesReported(Coordinate coordinates)
        {
            CoordinatesReported?.Invoke(this, new EventArgs<Coordinate>(coordinates));
        }

        public event EventHandler<EventArgs<Coordinate>> CoordinatesChanged;
        private void RaiseCoordinatesChanged(Coordinate coordinates)
        {
            CoordinatesChanged?.Invoke(this, new EventArgs<Coordinate>(coordinates));
        }

        public event EventHandler<EventArgs<Guid>> PatternStarted;
        public event EventHandler<EventArgs<Guid>> PatternEnded;
        /// <summary>
        /// Resolves a pattern id from a PATTERN_STARTED or PATTERN_ENDED line, updates
        /// CompletedPatterns and raises the given event with the GUID.
        /// </summary>
        private void RaisePatternStartEndReceived(bool ending, EventHandler<EventArgs<Guid>> handler, string patternId)
        {
            try
            {
                Guid patternGuid;

                // Ids longer than five characters are parsed as GUIDs; shorter ones are the
                // integer ids this driver sent, so "3" becomes the GUID stored under key 3 in
                // _patternMap, and an unknown key throws into the catch below.
                if (patternId.Length > 5)
                {
                    patternGuid = Guid.Parse(patternId);
                }
                else
                {
                    var intId = int.Parse(patternId, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    patternGuid = _patternMap[intId];
                }

                if (ending)
                {
                    // An end is recorded once per GUID; with two patterns already completed, the
                    // next new one is numbered 3.
                    if (!CompletedPatterns.Any(c => c.Id == patternGuid))
                    {
                        CompletedPatterns.Add(new NumberedCopyId(patternGuid, CompletedPatterns.Count + 1));
                    }
                }
                else
                {
                    // A start removes the most recent completed entry for that GUID, so a pattern
                    // that is plotted again no longer counts as done.
                    for (var i = CompletedPatterns.Count - 1; i >= 0; i--)
                    {
                        if (CompletedPatterns[i].Id == patternGuid)
                        {
                            CompletedPatterns.RemoveAt(i);
                            break;
                        }
                    }
                }
                handler?.Invoke(this, new EventArgs<Guid>(patternGuid));
            }
            catch (Exception)
            {
                // If we're unable to parse the patternId we don't do anything...
            }
        }

        /// <summary>
        /// Opens the plot-state log, stores the collaborators, initializes the command provider for
        /// this plotter, and builds the full transition graph; no connection is made until
        /// InitializeAsync.
        /// </summary>
        public PolarisDriver(IPlotterSource plotterSource, QuanerenRectangularPlotter plotter, IProjectorController projector, IPlottingCommandSettings plottingCommandSettings, LabelPrintingPlottingDataSource labelPrintingDataSource, bool startBlowerOnJobStart, bool stopBlowerOnJobComplete)
        {
            IsPaused = false;


            // The old log is copied to PrevPlotState.log and the StreamWriter then overwrites
            // PlotState.log, so only the current and one earlier session are kept.
            lock (_logLock)
            {
                try
                {
                    var logPath = Path.Combine(Plotting.Constants.LogPath, "PlotState.log");

                    if (File.Exists(logPath))
                    {
                        var prevLogPath = Path.Combine(Plotting.Constants.LogPath, "PrevPlotState.log");

                        FileUtilities.CopyFile(logPath, prevLogPath, true);
                    }

                    _logFile = new StreamWriter(logPath);
                }
                catch
                {
                    // A failed open disables file logging for this driver instead of failing
                    // construction.
                    _logFile = null;
                }
            }

            _plotterSource = plotterSource;
            _plotter = plotter;
            _machineInfo = plotter.MachineInfo;
            _projector = projector;
            _plottingCommandSettings = plottingCommandSettings;
            _labelPrintingDataSource = labelPrintingDataSource;
            _startBlowerOnJobStart = startBlowerOnJobStart;
            _stopBlowerOnJobComplete = stopBlowerOnJobComplete;
            // The commands for this plotter's jobs are built by the provider for its controller.
            PolarisPlottingCommandProvider.Initialize(plotter, plottingCommandSettings);
            // Each Edge names a source state, a target state and two optional actions that the
            // StateManager runs for that transition; only pairs listed here are allowed, and the
            // public methods treat an InvalidOperationException from a transition as an invalid
            // state.
            var transitionList = new[]
            {
                //// 
                //// Initialization
                //// 
                new Edge(Uninitialized, Connecting, null, Connect),
                
                new Edge(Connecting, ConnectionFailure, CancelWaitForState, ConnectionFailureAction),
                new Edge(Connecting, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(Connecting, QueryingFirmwareVersion, CancelWaitForState, QueryingFirmwareVersionAction),
                new Edge(Connecting, Initializing, CancelWaitForState, InitializingAction),

                new Edge(ConnectionFailure, Connecting, null, Connect),
                new Edge(ConnectionFailure, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(QueryingFirmwareVersion, Initializing, CancelWaitForState, InitializingAction),
                new Edge(QueryingFirmwareVersion, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(QueryingFirmwareVersion, InitializationTimeout, null, InitializationTimeoutAction),

                new Edge(Initializing, MachineUnhomed, CancelWaitForState, null),
                new Edge(Initializing, MachineFaulted, null, MachineInitiallyFaultedAction),
                new Edge(Initializing, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(Initializing, InitializationTimeout, null, InitializationTimeoutAction),
                new Edge(Initializing, MachineEstop, CancelWaitForState, null),
                new Edge(Initializing, MachineLimitDetect, CancelWaitForState, null),
                new Edge(Initializing, JobOutOfBounds, CancelWaitForState, null),
                new Edge(Initializing, MachinePaused, CancelWaitForState, PauseAction),
                new Edge(Initializing, InitGetCtrlState, null, InitGetCtrlStateAction),

                new Edge(InitGetCtrlState, MachineReady, null, MachineReadyAction),
                new Edge(InitGetCtrlState, InitializationTimeout, null, InitializationTimeoutAction),
                new Edge(InitGetCtrlState, JobCompleted, CancelWaitForState, null),
                new Edge(InitGetCtrlState, AlreadyOnline, null, InitializationOnlineAction),
                new Edge(InitGetCtrlState, MachineUnhomed, CancelWaitForState, null),
                new Edge(InitGetCtrlState, MachineFaulted, null, MachineInitiallyFaultedAction),

                new Edge(InitializationTimeout, Initializing, InitializingAction, null),
                new Edge(InitializationTimeout, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(AlreadyOnline, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(MachineFaulted, MachineUnhomed, null, null),
                new Edge(MachineFaulted, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(MachineEstop, MachineUnhomed, null, null),
                new Edge(MachineEstop, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(MachineLimitDetect, MachineUnhomed, null, null),
                new Edge(MachineLimitDetect, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(MachineUnhomed, FaultCleared, CancelWaitForState, ForwardToInitializing),
                new Edge(MachineUnhomed, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(FaultCleared, MachineReady, null, null),
                new Edge(FaultCleared, Initializing, CancelWaitForState, InitializingAction),

                new Edge(MachineReady, MachineFaulted, null, null),
                new Edge(MachineReady, MachineEstop, null, null),
                new Edge(MachineReady, MachineLimitDetect, null, null),
                new Edge(MachineReady, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(MachineReady, JobComponentGuard, InitialJobComponentGuardAction, null),
                new Edge(MachineReady, JobComponentImmediateGuard, JobComponentStartImmediateGuardAction, null),
                new Edge(JobComponentGuard, ConnectingToPrinter, null, ConnectToPrinter),
                new Edge(ConnectingToPrinter, PrinterConnectionFailure, null, null),
                new Edge(ConnectingToPrinter, PrinterStatusChannelConnectionFailure, null, null),
                new Edge(ConnectingToPrinter, PrinterInkLow, null, null),
                new Edge(ConnectingToPrinter, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(ConnectingToPrinter, PrinterInitError, null, null),
                new Edge(ConnectingToPrinter, InitializingJob, InitializingJobAction, null),
                new Edge(PrinterInitError, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(PrinterStatusChannelConnectionFailure, ConnectingToPrinter, null, ConnectToPrinter),
                new Edge(PrinterStatusChannelConnectionFailure, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(PrinterConnectionFailure, ConnectingToPrinter, null, ConnectToPrinter),
                new Edge(PrinterConnectionFailure, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(PrinterInkLow, InitializingJob, InitializingJobAction, null),
                new Edge(PrinterInkLow, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(JobComponentGuard, ConnectingToLabelPrinter, null, ConnectToLabelPrinter),
                new Edge(ConnectingToPrinter, ConnectingToLabelPrinter, null, ConnectToLabelPrinter),
                new Edge(ConnectingToLabelPrinter, LabelPrinterStatusChannelConnectionFailure, null, null),
                new Edge(ConnectingToLabelPrinter, LabelPrinterConnectionFailure, null, null),
                new Edge(ConnectingToLabelPrinter, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(ConnectingToLabelPrinter, InitializingJob, InitializingJobAction, null),
                new Edge(LabelPrinterStatusChannelConnectionFailure, ConnectingToLabelPrinter, null, ConnectToLabelPrinter),
                new Edge(LabelPrinterStatusChannelConnectionFailure, Disconnecting, BeginDisconnectAction, DisconnectingAction),
                new Edge(LabelPrinterConnectionFailure, ConnectingToLabelPrinter, null, ConnectToLabelPrinter),
                new Edge(LabelPrinterConnectionFailure, Disconnecting, BeginDisconnectAction, DisconnectingAction),

                new Edge(JobComponentGuard, InitializingJob, InitializingJobAction, null),
                new Edge(InitializingJob, QueryingInitializedMachineStatus, QueryingInitializedMachineStatusAction, null),
                new Edge(InitializingJob, WaitingForPassStart, null, null),

                new Edge(QueryingInitializedMachineStatus, MachineFaulted, null, MachineFaultedAction),
                new Edge(QueryingInitializedMachineStatus, MachineEstop, null, MachineFaultedAction),
                new Edge(QueryingInitializedMachineStatus, MachineLimitDetect, null, MachineFaultedAction),
                new Edge(QueryingInitializedMachineStatus, MachinePaused, CancelWaitForState, PauseAction),
                new Edge(QueryingInitializedMachineStatus, JobTimeout, null, JobTimeoutAction),
                new Edge(QueryingInitializedMachineStatus, FaultCleared, ChooseNextInitState, null),

                new Edge(FaultCleared, WaitingForOnline, WaitingForOnlineAction, null),
                new Edge(FaultCleared, WaitingForReady, WaitingForReadyAction, null),
                new Edge(FaultCleared, WaitingForFrameStart, null, null),
                new Edge(FaultCleared, WaitingForPassStart, null, null),
                new Edge(FaultCleared, WaitingForStart, WaitingForStartAction, null),
                new Edge(FaultCleared, WaitingForStartImmediate, WaitingForStartImmediateAction, null),

                new Edge(WaitingForOnline, JobTimeout, null, JobTimeoutAction),
                new Edge(WaitingForOnline, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(WaitingForOnline, WaitingForStart, CancelWaitForState, null),
                new Edge(WaitingForOnline, JobOutOfBounds, CancelWaitForState, null),

                new Edge(JobOutOfBounds, FaultCleared, WaitingForFrameStartAction, null),
                new Edge(JobOutOfBounds, WaitingForStart, null, null),
                new Edge(JobOutOfBounds, WaitingForFrameStart, null, null),

                new Edge(WaitingForReady, JobTimeout, null, JobTimeoutAction),
                new Edge(WaitingForReady, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(WaitingForReady, WaitingForStart, CancelWaitForState, null),
                new Edge(WaitingForReady, JobOutOfBounds, CancelWaitForState, null),

                new Edge(WaitingForStart, MachineReady, null, JobCanceledAction),
                new Edge(WaitingForStart, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(WaitingForStart, QueryJobStart, QueryJobStartAction, null),
                new Edge(WaitingForStart, MachineFaulted, CancelWaitForState, null),
                new Edge(WaitingForStart, MachineEstop, CancelWaitForState, null),
                new Edge(WaitingForStart, MachineLimitDetect, CancelWaitForState, null),
                new Edge(WaitingForStart, JobOutOfBounds, CancelWaitForState, null),
                new Edge(WaitingForStart, JobTimeout, null, JobTimeoutAction),

                new Edge(WaitingForFrameStart, MachineReady, null, JobCanceledAction),
                new Edge(WaitingForFrameStart, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(WaitingForFrameStart, QueryJobStart, QueryJobStartAction, null),
                new Edge(WaitingForFrameStart, MachineFaulted, null, null),
                new Edge(WaitingForFrameStart, MachineEstop, null, null),
                new Edge(WaitingForFrameStart, MachineLimitDetect, null, null),
                new Edge(WaitingForFrameStart, JobOutOfBounds, null, null),
                new Edge(WaitingForFrameStart, JobTimeout, null, JobTimeoutAction),

                new Edge(WaitingForPassStart, MachineReady, null, JobCanceledAction),
                new Edge(WaitingForPassStart, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(WaitingForPassStart, QueryJobStart, QueryJobStartAction, null),
                new Edge(WaitingForPassStart, MachineFaulted, null, null),
                new Edge(WaitingForPassStart, MachineEstop, null, null),
                new Edge(WaitingForPassStart, MachineLimitDetect, null, null),
                new Edge(WaitingForPassStart, JobTimeout, null, JobTimeoutAction),

                new Edge(WaitingForStartImmediate, MachineReady, null, JobCanceledAction),
                new Edge(WaitingForStartImmediate, Disconnecting, BeginStartImmediateDisconnectAction, null),
                new Edge(WaitingForStartImmediate, QueryJobStart, QueryJobStartAction, null),
                new Edge(WaitingForStartImmediate, MachineFaulted, CancelWaitForState, null),
                new Edge(WaitingForStartImmediate, MachineEstop, CancelWaitForState, null),
                new Edge(WaitingForStartImmediate, MachineLimitDetect, CancelWaitForState, null),
                new Edge(WaitingForStartImmediate, JobOutOfBounds, CancelWaitForState, null),
                new Edge(WaitingForStartImmediate, JobTimeout, null, JobTimeoutAction),
                new Edge(WaitingForStartImmediate, JobComponentImmediateGuard, JobComponentStartImmediateGuardAction, null),

                new Edge(QueryJobStart, ExecutingJob, ExecutingJobAction, null),
                new Edge(QueryJobStart, InitializationTimeout, null, JobInitializationTimeoutAction),
                new Edge(QueryJobStart, Disconnecting, BeginDisconnectDuringPlotAction, null),
                new Edge(QueryJobStart, MachineFaulted, null, MachineFaultedAction),
                new Edge(QueryJobStart, MachineEstop, null, MachineFaultedAction),
                new Edge(QueryJobStart, MachineLimitDetect, null, MachineFaultedAction),

                new Edge(ExecutingJob, MachineFaulted, null, MachineFaultedAction),
                new Edge(ExecutingJob, Disconnecting, BeginDisconnectDuringPlotAction, null),
                new Edge(ExecutingJob, MachineEstop, null, MachineFaultedAction),
                new Edge(ExecutingJob, MachineLimitDetect, null, MachineFaultedAction),
                new Edge(ExecutingJob, MachineReady, null, JobCanceledAction),
                new Edge(ExecutingJob, JobOutOfBounds, null, JobOutOfBoundsAction),
                new Edge(ExecutingJob, WaitingForNextComponent, null, JobComponentCompleteAction),
                new Edge(ExecutingJob, JobCompleted, null, JobCompletedAction),
                new Edge(ExecutingJob, WaitingForStartImmediate, null, null),


                new Edge(WaitingForStart, MachinePaused, PauseAction, null),
                new Edge(WaitingForStartImmediate, MachinePaused, PauseAction, null),
                new Edge(QueryJobStart, MachinePaused, PauseAction, null),
                new Edge(MachinePaused, QueryJobStart, QueryJobStartAction, null),
                new Edge(ExecutingJob, MachinePaused, PauseAction, null),
                new Edge(MachinePaused, ExecutingJob, null, null),

                new Edge(MachinePaused, JobComponentImmediateGuard, JobComponentStartImmediateGuardAction, null),
                new Edge(MachinePaused, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(MachinePaused, MachineReady, null, JobCanceledAction),
                new Edge(MachinePaused, MachineFaulted, null, MachineFaultedAction),
                new Edge(MachinePaused, MachineEstop, null, MachineFaultedAction),
                new Edge(MachinePaused, MachineLimitDetect, null, MachineFaultedAction),
                new Edge(MachinePaused, WaitingForOnline, WaitingForOnlineAction, null),
                new Edge(MachinePaused, WaitingForReady, WaitingForReadyAction, null),
                new Edge(MachinePaused, WaitingForFrameStart, null, null),
                new Edge(MachinePaused, WaitingForPassStart, null, null),
                new Edge(MachinePaused, WaitingForStart, null, null),
                new Edge(MachinePaused, WaitingForStartImmediate, WaitingForStartImmediateAction, null),

                new Edge(WaitingForNextComponent, JobComponentGuard, JobComponentGuardAction, null),
                new Edge(WaitingForNextComponent, JobComponentImmediateGuard, JobComponentImmediateGuardAction, null),
                new Edge(WaitingForNextComponent, MachineFaulted, null, null),
                new Edge(WaitingForNextComponent, MachineEstop, null, null),
                new Edge(WaitingForNextComponent, MachineLimitDetect, null, null),
                new Edge(WaitingForNextComponent, MachineReady, RaiseCancelled, null),
                new Edge(WaitingForNextComponent, Disconnecting, BeginDisconnectWithCancelAction, null),

                new Edge(JobCompleted, JobComponentImmediateGuard, JobComponentImmediateGuardAction, null),
                new Edge(JobCompleted, JobComponentGuard, NextJobComponentGuardAction, null),
                new Edge(JobCompleted, MachineReady, RaiseCancelled, null),
                new Edge(JobCompleted, Disconnecting, BeginDisconnectWithCancelAction, null),
                new Edge(JobCompleted, MachineFaulted, null, null),
                new Edge(JobCompleted, MachineEstop, null, null),
                new Edge(JobCompleted, MachineLimitDetect, null, null),

                new Edge(JobCompleted, Canceling, CancelingAction, null),
                new Edge(Canceling, CancellationTimeout, null, CancellationTimeoutAction),
                new Edge(Canceling, MachineReady, null, CancelFinishedAction),
                new Edge(CancellationTimeout, MachineReady, null, null),

                new Edge(JobTimeout, MachineReady, null, null),
                new Edge(JobTimeout, Disconnecting, BeginDisconnectWithCancelAction, null),

                new Edge(JobOutOfBounds, JobComponentGuard, JobComponentGuardAction, null),
                new Edge(JobOutOfBounds, MachineReady, null, JobCanceledAction),
                new Edge(JobOutOfBounds, Disconnecting, BeginDisconnectWithCancelAction, null),

                new Edge(Disconnecting, MachineReady, FinalizeDisconnectAction, null),
                new Edge(MachineReady, Uninitialized, null, PostDisconnectionAction),
                new Edge(MachineReady, DisconnectionTimeout, DisconnectTimeoutAction, null),
                new Edge(Disconnecting, DisconnectionTimeout, DisconnectTimeoutAction, null),
                new Edge(DisconnectionTimeout, Uninitialized, null, PostDisconnectionAction), 
                new Edge(Disconnecting, Uninitialized, null, PostDisconnectionAction),

                //Print image guards
                new Edge(JobComponentGuard, InitializingJob, InitializingJobAction, null),
                new Edge(JobComponentImmediateGuard, InitializingJob, InitializingJobAction, null),
                new Edge(JobComponentImmediateGuard, ConnectingToPrinter, null, ConnectToPrinter),

            };

            // Uninitialized is the start state, so InitializeAsync's first transition must be
            // Uninitialized to Connecting.
            _stateGraph = new StateGraph(transitionList, Uninitialized);
            // The manager's own messages go to the plot-state log under the State Manager header.
            _manager = new StateManager(_stateGraph, LogStateChange, LogTag);

            //// Broadcast newly reached states to anybody interested
            _manager.TransitionCompleted += (sender, args) =>
            {
                // States are posted to the broadcaster before the event is raised, and both run on
                // the thread that completed the transition.
                _stateBroadcaster.Post(args.NewState);
                ExecutionStateChanged?.Invoke(this, new EventArgs<State>(args.NewState));
            };
        }

        /// <summary>
        /// Marker files in the log folder choose the monitor's log detail: PlotLogDetail.1 gives 1
        /// and is checked first, PlotLogDetail.2 gives 2, and neither gives 0, which leaves monitor
        /// logging off.
        /// </summary>
        private int GetMonitorLogLevel()
        {
            if(File.Exists(Path.Combine(Plotting.Constants.LogPath, "PlotLogDetail.1")))
            {
                return 1;
            }

            if(File.Exists(Path.Combine(Plotting.Constants.LogPath, "PlotLogDetail.2")))
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Lets outside code write into the same plot-state log as the driver.
        /// </summary>
        public void LogEvent(string message)
        {
            LogToFile(message);
        }

        private void LogStateChange(string message)
        {
            LogMessageWithHeader("State Manager", message);
        }

        private void LogLabelPrinterMessage(string message)
        {
            LogMessageWithHeader("Label Printing", message);
        }
        
        private void LogMessageWithHeader(string header, string message)
        {
            LogToFile($"[{header}] {message}");
        }

        /// <summary>
        /// Each line gets a time prefix such as "[09:05:03.007] " and the driver tag, and is
        /// flushed at once so the log stays complete if the process stops; write errors are
        /// swallowed.
        /// </summary>
        private void LogToFile(string message)
        {
            lock (_logLock)
            {
                if (_logFile != null)
                {
                    try
                    {
                        var t = DateTime.Now;

                        var time = $"[{t.Hour:D2}:{t.Minute:D2}:{t.Second:D2}.{t.Millisecond:D3}] ";

                        _logFile.Write(time);
                        _logFile.Write(LogTag);
                        _logFile.WriteLine(message);
                        _logFile.Flush();
                    }
                    catch (Exception)
                    {
                        // if we fail, we don't care
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions go to their own PlotException.txt through the shared Logger, not to the
        /// plot-state log.
        /// </summary>
        private void LogException(Exception ex)
        {
            var logPath = Path.Combine(Plotting.Constants.LogPath, "PlotException.txt");
            Logger.LogException(ex, logPath);
        }

        private void LogInnerMostException(Exception ex)
        {
            LogException(Logger.GetInnerMostException(ex));
        }

        /// <summary>
        /// Only acts in one of the two printer connection failure states, where the graph allows a
        /// return to ConnectingToPrinter; in any other state nothing happens.
        /// </summary>
        public async void RetryPrinterConnection()
        {
            if(CurrentState == PrinterConnectionFailure || CurrentState == PrinterStatusChannelConnectionFailure)
            {
                await Task.Run(() => _manager.Transition(ConnectingToPrinter));
            }
        }
        /// <summary>
        /// Only acts in one of the two label-printer failure states; otherwise nothing happens.
        /// </summary>
        public async void RetryLabelPrinterConnection()
        {
            if(CurrentState == LabelPrinterConnectionFailure || CurrentState == LabelPrinterStatusChannelConnectionFailure)
            {
                await Task.Run(() => _manager.Transition(ConnectingToLabelPrinter));
            }
        }

        /// <summary>
        /// Lets the operator proceed after a low-ink warning; this goes straight to
        /// InitializingJob, so the label-printer connection step is not attempted on this path.
        /// </summary>
        public async void ContinueWithJob()
        {
            if (CurrentState == PrinterInkLow)
            {
                await Task.Run(() => _manager.Transition(InitializingJob));
            }
        }

        /// <summary>
        /// Entry action for ConnectingToLabelPrinter; it is async void, so it logs anything that
        /// escapes ConnectToLabelPrinterAsync instead of letting it reach the state manager.
        /// </summary>
        private async void ConnectToLabelPrinter()
        {
            try
            {
                await ConnectToLabelPrinterAsync();
            }
            catch(Exception e)
            {
                LogEvent("Connect To Label Printer Failed: " + e.Message);
            }
        }

        /// <summary>
        /// Skips straight to job initialization when a label monitor already exists or when machine
        /// info, label support or a TCP connection is missing; otherwise connects on the thread
        /// pool and ends in InitializingJob or LabelPrinterConnectionFailure.
        /// </summary>
        private async Task ConnectToLabelPrinterAsync()
        {
            if (_labelPrinterMonitor != null)
            {
                //Reconnection skips to the next job component
                _manager.Transition(InitializingJob);
                return;
            }

            var plotterChannelInfo = _plotter.ConnectionInfo.ChannelInfo as TcpIPChannelInfo;

            if (_machineInfo == null || !_plotter.IsLabelPrinterSupported || plotterChannelInfo == null)
            {
                _manager.Transition(InitializingJob);
                return;
            }

            await Task.Run(() =>
            {
                try
                {
                    //  We need the status channel to determine if we've hit the Print Done Alarm threshold. 
                    //  It's fine if the status channel is already connected.
                    if (_statusChannel == null && !ConnectToStatusChannel(plotterChannelInfo, LabelPrinterStatusChannelConnectionFailure))
                    {
                        return;
                    }

                    _labelPrinterChannel = null;
                    LogEvent("Initializing Label Printer connection...");
                    // The label printer is reached at the address from machine info on port 9100.
                    var labelInfo = new TcpIPChannelInfo(_machineInfo.LabelPrinterIpAddress, 9100);
                    _labelPrinterChannel = new TcpIPChannel(labelInfo, 4000);

                    LogEvent($"Label Printer Channel #{_labelPrinterChannel.Id} created.");

                    // The label monitor also watches the shared status channel, so the status
                    // channel must be connected before this line.
                    _labelPrinterMonitor = new LabelPrinterMonitor(_labelPrinterChannel, _statusChannel, _labelPrintingDataSource.Settings, LogLabelPrinterMessage);

                    LogEvent("Connecting to label printer channels...");
                    _labelPrinterChannel.Connect(_connectionCancelToken);
                    _labelPrinterMonitor.SendSetupCommands();

                    LogEvent("Label Printer Connection complete");

                    // The LabelTaken subscription is made only after setup succeeds, and
                    // DisposeLabelPrinterConnection removes it.
                    _labelPrinterMonitor.LabelTaken += LabelPrinterMonitor_LabelTaken;
                    _manager.Transition(InitializingJob);
                }
                catch(Exception e)
                {
                    _operationException = e;
                    InternalErrorMessage = e.Message;

                    LogEvent("Connect To Label Printer Async: " + InternalErrorMessage);
                    // The partly built label connection is disposed so a retry from the failure
                    // state starts from nothing.
                    DisposeLabelPrinterConnection();
                    _manager.Transition(LabelPrinterConnectionFailure, StateManager.FailureStyle.Hard);
                }
            });
        }

        /// <summary>
        /// Entry action for ConnectingToPrinter; logs anything that escapes ConnectToPrinterAsync.
        /// </summary>
        private async void ConnectToPrinter()
        {
            try
            {
                await ConnectToPrinterAsync();
            }
            catch (Exception e)
            {
                LogEvent("Connect To Printer Failed: " + e.Message);
            }
        }

        /// <summary>
        /// Without ink-jet support or a TCP plotter connection the printer is skipped and control
        /// moves to the label printer or job initialization; otherwise the printer is connected,
        /// checked and prepared on the thread pool.
        /// </summary>
        private async Task ConnectToPrinterAsync()
        {
            var plotterChannelInfo = _plotter.ConnectionInfo.ChannelInfo as TcpIPChannelInfo;

            if (!IsThermalInkJetSupported || plotterChannelInfo == null)
            {
                if (_labelPrintingDataSource.CanUseLabelPrinter())
                {
                    _manager.Transition(ConnectingToLabelPrinter);
                }
                else
                {
                    _manager.Transition(InitializingJob);
                }
                return;
            }

            await Task.Run(() =>
            {
                PrinterInfo tempPrinterInfo = null;
                try
                {
                    //  We need the status channel to determine if we've hit the Print Done Alarm threshold. 
                    //  It's fine if the status channel is already connected.
                    if (_statusChannel == null && !ConnectToStatusChannel(plotterChannelInfo, PrinterStatusChannelConnectionFailure))
                    {
                        return;
                    }

                    _tijChannel = null;
                    LogEvent("Initializing Printer connection...");
                    // The ink-jet printer is reached at the machine-info address on port 10200.
                    var printerInfo = new TcpIPChannelInfo(ThermalInkJetIpAddress, 10200);
                    _tijChannel = new TcpIPChannel(printerInfo, 4000);

                    LogEvent($"Printer Channel #{_tijChannel.Id} created.");

                    _tijMonitor = new PrinterMonitor(_tijChannel, _statusChannel, LogToFile, new Dictionary<string, Action<Match>>(), RegexOptions.IgnoreCase);

                    LogEvent("Connecting to printer channels...");
                    _tijChannel.Connect(_connectionCancelToken);

                    LogEvent("Getting Printer Status");
                    // Once this returns, tempPrinterInfo is set, which the catch below uses to
                    // tell connection failures from printer-reported problems.
                    tempPrinterInfo = _tijMonitor.LoadPrinterInfo();

                    // An unhealthy printer, missing cartridge or empty ink each stop the job here;
                    // low ink does not and only leads to the PrinterInkLow state.
                    if (!tempPrinterInfo.PrinterHealthy) throw new Exception("Internal Printer Error");
                    if (tempPrinterInfo.InkStatus == InkStatusType.MissingCartridge) throw new Exception("Missing Ink Cartridge");
                    if (tempPrinterInfo.InkStatus == InkStatusType.OutOfInk) throw new Exception("Out of Ink");

                    // The printer receives the job's command settings before any job commands run.
                    _tijMonitor.InitializeJob(_plottingCommandSettings);

                    LogEvent("Printer Connection complete");

                    if (tempPrinterInfo.InkStatus == InkStatusType.InkLevelLow)
                    {
                        _manager.Transition(PrinterInkLow);
                    }
                    else if (_labelPrintingDataSource.CanUseLabelPrinter())
                    {
                        _manager.Transition(ConnectingToLabelPrinter);
                    }
                    else
                    {
                        _manager.Transition(InitializingJob);
                    }
                }
                catch (Exception e)
                {
                    _operationException = e;
                    InternalErrorMessage = e.Message;

                    // No printer info means the connection itself failed: it is disposed and can
                    // be retried from PrinterConnectionFailure. With printer info, the printer
                    // reported a problem, so the waiting job ends with PrinterInitError and the
                    // connection is kept.
                    if (tempPrinterInfo == null)
                    {
                        LogEvent("Connect To Printer Async: " + InternalErrorMessage);
                        DisposePrinterConnection();
                        _manager.Transition(PrinterConnectionFailure, StateManager.FailureStyle.Hard);
                    }
                    else
                    {
                        LogEvent("Printer Status Failure: " + InternalErrorMessage);
                        _jobTaskSource?.SetResult(PrinterInitError);
                        _jobTaskSource = null;
                        _manager.Transition(PrinterInitError, StateManager.FailureStyle.Hard);
                    }
                }
            });
        }

        /// <summary>
        /// Connects the status channel at the plotter's address on ControllerStatusPort; on failure
        /// it disposes the partial connection, moves to the given failure state and returns false,
        /// which callers use to stop their own connection work.
        /// </summary>
        private bool ConnectToStatusChannel(TcpIPChannelInfo plotterChannelInfo, State failureState)
        {
            var connectSucceeded = false;
            try
            {
                LogEvent("Initializing status connection...");
                var statusInfo = new TcpIPChannelInfo(plotterChannelInfo.Address, ControllerStatusPort);
                _statusChannel = new TcpIPChannel(statusInfo, -1);

                LogEvent($"Status Channel #{_statusChannel.Id} created.");

                // The patterns use [ ] for spaces because IgnorePatternWhitespace makes plain
                // spaces in a pattern ignored; the uppercased names give "^PRINT_QUED:[
                // ](-?\d+)\s*$", which matches "PRINT_QUED: 12" with group 1 set to "12".
                var statusHandlers = new Dictionary<string, Action<Match>>
                {
                    {"^>\\s*", m => { }},
                    {"^PRINT_DONE\\s*$", PrintDoneHandler},
                    {
                        "^" + "print_qued".ToUpperInvariant() + ":[ ](-?\\d+)\\s*$",
                        PrintQueuedHandler
                    },
                    {"^" + "que_text".ToUpperInvariant() + ":[ ](-?\\d+)\\s*$", QueueTextHandler},
                };

                _statusMonitor = new ChannelMonitor(_statusChannel, statusHandlers, RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace, false);
                var statusMonitorLogLevel = GetMonitorLogLevel();
                if (statusMonitorLogLevel > 0)
                {
                    lock (_logLock)
                    {
                        // The status monitor shares the driver's StreamWriter, so it is handed
                        // over under the same lock that LogToFile uses.
                        _statusMonitor.SetLogFile(_logFile, statusMonitorLogLevel);
                    }
                }

                _statusMonitor.MessageReceived += RaiseStatusMessageReceived;

                _statusChannel.Connect(_connectionCancelToken);

                connectSucceeded = true;
            }
            catch (Exception e)
            {
                _operationException = e;
                InternalErrorMessage = e.Message;

                LogEvent("Connect To Status Channel: " + InternalErrorMessage);
                DisposeStatusConnection();
                _manager.Transition(failureState, StateManager.FailureStyle.Hard);
            }

            return connectSucceeded;
        }

        /// <summary>
        /// Entry action for Connecting, from Uninitialized and from ConnectionFailure; logs
        /// anything that escapes ConnectAsync.
        /// </summary>
        private async void Connect()
        {
            try
            {
                await ConnectAsync();
            }
            catch (Exception e)
            {
                LogEvent("Connect: " + e.Message);
            }
        }

        /// <summary>
        /// Creates the main channel and its monitor, connects on the thread pool, prepares the
        /// pickup projector when enabled, and then starts either the firmware query or controller
        /// initialization.
        /// </summary>
        private async Task ConnectAsync()
        {
            LogEvent("Initializing controller connection...");
            _channel = _plotter.ConnectionInfo.ChannelInfo.CreateChannel();

            LogEvent($"Channel #{_channel.Id} created.");

            // Every message queued to the channel raises MessageSent; DisposeConnection disposes
            // this link.
            _sendDisposable = _channel.SendBlock.LinkTo(new ActionBlock<string>(message => RaiseMessageSent(message)));

            // The monitor matches each controller line against these patterns. "FAULT 6" reaches
            // FaultHandler, while "FAULT 50" fails that single-digit pattern and reaches
            // OutOfBoundsHandler. Both "FAULT 50" and "Fault 50" are listed because matching is
            // case-sensitive. A bare number such as "-12.5" answers get_float, and "XY (12.5, -3)"
            // reports coordinates.
            var handlers = new Dictionary<string, Action<Match>>
                {
                    {"^>\\s*", m => { }},
                    {"^batch_safe\\s*", m => { }},
                    {"^FIRMWARE[ ](?<FW>\\d+\\.\\d+\\.\\d+\\.\\d+)\\s*$", FirmwareHandler},
                    {"^FAULT[ ]0\\s*$", FaultClearedHandler},
                    {"^ENDPASS\\s*$", EndPassHandler},
                    {"^ENDFRAME\\s*$", EndFrameHandler},
                    {"^ENDTABLE\\s*$", EndTableHandler},
                    {"^FAULT[ ](?'FaultId'[5689])\\s*$", FaultHandler},
                    {"^FAULT[ ]4\\s*.*$", LimitFaultHandler},
                    {"^FAULT[ ]3\\s*$", EStopFaultHandler},
                    {"^FAULT[ ]50\\s*.*$", OutOfBoundsHandler},
                    {"^Fault[ ]50\\s*.*$", OutOfBoundsHandler},
                    {"^ESTOP[ ]DETECT\\s*.*$", EstopFaultDataHandler},
                    {"^XY[ ]\\((?<X>[-0-9.]*),\\s*(?<Y>[-0-9.]*)\\)\\s*$", CoordinatesReportedHandler},
                    {"^STARTNEXT\\s*$", NextTableHandler},
                    {"^FAULT[ ]1\\s*$", PauseHandler},
                    {"^FAULT[ ]7\\s*$", PauseHandler},
                    {"^STARTREPEAT\\s*$", RepeatTableHandler},
                    {"^RESTART\\s*$", RestartHandler},
                    {"^START\\s*$", StartHandler},
                    {"^FAULT[ ]2\\s*$", UnhomedHandler},
                    {"^ONLINE\\s*$", OnlineHandler},
                    {"^JOG[ ]\\((?<X>[-0-9.]*),\\s*(?<Y>[-0-9.]*)\\)\\s*$", CoordinatesChangedHandler},
                    {"^CTRLSTATE[ ](?'StateId'[0-4])\\s*$", CtrlStateHandler},
                    {"^DEVICES[ ](?<X>[0-9]{3})\\s*$", m => { }},
                    {@"^(?'Value'-?\d*\.\d*)$", FloatFlashParameterHandler},
                    {"^PATTERN_ENDED:\\s*([-0-9a-f]+)\\s*$", EndPatternPatternHandler},
                    {"^PATTERN_STARTED:\\s*([-0-9a-f]+)\\s*$", StartPatternPatternHandler},
                    {"^CANCEL\\s*$", CancelHandler},
                    {"^press[ ]cancel\\s*$", CancelHandler},
                    {"^END_QUERY_MACHINE_INFO\\s*", m => { }},
                    {"^BEGINCONVEY\\s*$", BeginConveyHandler},
                    {"^GANTRYCLEAR\\s*$", GantryClearHandler},
                    {"^ENDCONVEYORFRAME\\s*$", EndConveyorFrameHandler},
                    {"^.*Error[ ]2:[ ]Token[ ]\\'(.*)\\'[ ]not[ ]found\\.", BadTokenHandler},
                    {"\\a", CorruptControllerHandler},
                    {"^\\*\\*ERROR\\*\\*.*", m => { }},
                    {"^\\*\\*WARNING\\*\\*.*", m => { }},
                };

            // Both monitors use the same regex options, so the [ ] spelling of spaces in the
            // patterns above is needed here too.
            _monitor = new ChannelMonitor(_channel, handlers, RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace, false);
            var monitorLogLevel = GetMonitorLogLevel();
            if (monitorLogLevel > 0)
            {
                lock (_logLock)
                {
                    _monitor.SetLogFile(_logFile, monitorLogLevel);
                }
            }
            // Every parsed line, registered or not, can reach RaiseMessageReceived and therefore
            // the log.
            _monitor.MessageReceived += RaiseMessageReceived;

            await Task.Run(
                () =>
                    {
                        try
                        {
                            _channel.Connect(_connectionCancelToken);
                            LogEvent("Connection initialized with channel #" + _channel.GetHashCode());
                        }
                        catch (Exception e)
                        {
                            LogEvent("ConnectAsync: " + e.Message);
                            _operationException = e;
                            // The failure state resolves the initialization task, so nothing
                            // below runs.
                            _manager.Transition(ConnectionFailure, StateManager.FailureStyle.Hard);
                            return;
                        }

                        try
                        {
                            // Projector setup is checked against cancellation before each step, so
                            // a DisconnectAsync issued during Connecting stops further projector
                            // work.
                            if (!_connectionCancelToken.IsCancellationRequested &&  _plotter.IsPickupProjectorEnabled && _projector != null)
                            {
                                if (!_connectionCancelToken.Token.IsCancellationRequested)
                                {
                                    float maxWidth;
                                    float maxHeight;

                                    _plotter.CalcLargestToolOffsets(out maxWidth, out maxHeight);
                                    if (!_projector.CreateProjectorImageInfo(_machineInfo.TableLength, _machineInfo.TableWidth, maxWidth, _connectionCancelToken.Token))
                                    {
                                        throw new Exception("Unable to query Pickup Projector information");
                                    }

                                    if (!_projector.IsImageInfoConfigured)
                                    {
                                        throw new Exception("Pickup Projector has not been configured");
                                    }
                                }

                                if (!_connectionCancelToken.Token.IsCancellationRequested)
                                {
                                    ProjectorManager.ActivateProjector(_projector);
                                }
                                
                                if (!_connectionCancelToken.Token.IsCancellationRequested)
                                {
                                    _projector.SetProjectorImageToBlack(_connectionCancelToken.Token);
                                }
                            }

                            // A cancellation turns into an exception so the catch below handles it
                            // like any other failure.
                            if (_connectionCancelToken.Token.IsCancellationRequested)
                            {
                                throw new Exception("Connection Cancelled");
                            }

                            // Raised on the thread pool once the channel is connected and the
                            // projector is ready, before the controller is initialized.
                            TableConnectedEvent?.Invoke(this, new EventArgs());

                            // Only Quaneren controllers with language version 5 or higher are
                            // asked for firmware first.
                            if (PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren && _machineInfo.LanguageVersion >= 5)
                            {
                                _manager.Transition(QueryingFirmwareVersion);
                            }
                            else
                            {
                                _manager.Transition(Initializing);
                            }
                        }
                        catch (Exception e)
                        {
                            LogEvent("ConnectAsync: " + e.Message);
                            // Only a failure that is not a cancellation resolves InitializeAsync
                            // with InternalInitError and keeps the exception for it to rethrow.
                            if (!_connectionCancelToken.Token.IsCancellationRequested)
                            {
                                _operationException = e;
                                _driverInitializationTaskSource.SetResult(InternalInitError);
                            }
                            if (CurrentState != Uninitialized)
                            {
                                _manager.Transition(Disconnecting, StateManager.FailureStyle.Hard);
                            }
                        }
                }
            );
        }

        /// <summary>
        /// Starts the Connecting transition and waits until an initialization action sets the
        /// result state, which is then mapped to an InitializationResult.
        /// </summary>
        public async Task<InitializationResult> InitializeAsync()
        {
            _operationException = null;
            try
            {
                // Ink-jet printing needs a multi-threaded controller, so this combination fails
                // before any connection is tried.
                if ((IsThermalInkJetSupported) && (!_machineInfo.IsMultiThreaded))
                {
                    throw new Exception(Resources.ErrorControllerDoesNotSupportPrinting);
                }
                // The token and task source must exist before the transition, because the Connect
                // action reads the token and later actions set the source.
                _connectionCancelToken = new CancellationTokenSource();
                _driverInitializationTaskSource = new TaskCompletionSource<State>();
                _manager.Transition(Connecting);
            }
            catch (InvalidOperationException)
            {
                return InitializationResult.InvalidState;
            }
            catch (Exception e)
            {
                InternalErrorMessage = e.Message;

                LogEvent("Initialization Exception: " + InternalErrorMessage);
                return InitializationResult.InternalError;
            }

            var result = await _driverInitializationTaskSource.Task;
            if (result == Initializing)
            {
                LogEvent("ERROR: transition away from initializing state did not occur");
            }

            if (_operationException != null)
            {
                LogEvent("From InitializeAsync: " + _operationException.Message);
            }
            // A connection failure is returned as a result, while any other stored exception is
            // rethrown to the caller below.
            if (result == ConnectionFailure)
            {
                return InitializationResult.ConnectionFailure;
            }

            if (_operationException != null)
            {
                throw _operationException;
            }
            if (result == MachineFaulted)
            {
                return InitializationResult.Faulted;
            }
            if (result == InitializationTimeout)
            {
                return InitializationResult.Timeout;
            }
            if (result == AlreadyOnline)
            {
                return InitializationResult.AlreadyOnline;
            }
            if (result == MachineReady)
            {
                return InitializationResult.Ready;
            }
            // Any other final state, such as InternalInitError without a stored exception, is
            // reported as InvalidState.
            return InitializationResult.InvalidState;
        }

        /// <summary>
        /// The guard transition happens first, so an invalid starting state throws before the
        /// generators, finalization mode or task source are replaced. The source edge picks the
        /// guard action: from MachineReady the mode becomes Online, from JobCompleted it becomes
        /// Ready, and from WaitingForNextComponent or JobOutOfBounds it comes from the previous
        /// finalization mode.
        /// </summary>
        private void ExecuteJobComponent(JobCommandGenerator jobCommandGenerator, Func<IEnumerable<string>> jobInitializationCommandGenerator = null, JobFinalizationMode jobFinalizationMode = JobFinalizationMode.Table, bool componentUsesPrinter = false)
        {
            if (jobCommandGenerator == null)
            {
                throw new ArgumentNullException("jobCommandGenerator");
            }

            _manager.Transition(JobComponentGuard);

            _jobCommandGenerator = jobCommandGenerator;
            _jobInitializationCommandGenerator = jobInitializationCommandGenerator;
            _jobFinalizationMode = jobFinalizationMode;
            // A new source per component; whichever state action ends the component sets its
            // result.
            _jobTaskSource = new TaskCompletionSource<State>();

            // Pattern ids, completed patterns and queued printer objects start empty for each
            // component.
            _patternMap.Clear();
            CompletedPatterns.Clear();
            PrinterQueue.ClearPrinterObjects();

            // The printer is connected first when the component prints; label printing comes next,
            // and otherwise the job initializes directly.
            if (componentUsesPrinter)
            {
                _manager.Transition(ConnectingToPrinter);
            }
            else if(_labelPrintingDataSource.CanUseLabelPrinter())
            {
                _manager.Transition(ConnectingToLabelPrinter);
            }
            else
            {
                _manager.Transition(InitializingJob);
            }
        }

        /// <summary>
        /// Runs one job component and maps its final state to a PlotResult; the start-at-local-home
        /// flag is stored before the component starts because QueryJobStartAction reads it later.
        /// </summary>
        public async Task<PlotResult> ExecuteJobComponentAsync(JobCommandGenerator jobCommandGenerator, Func<IEnumerable<string>> jobInitializationCommandGenerator = null, bool startJobAtLocalHome = false, JobFinalizationMode jobFinalizationMode = JobFinalizationMode.Table, bool componentUsesPrinter = false)
        {
            LogEvent("Entering ExecuteJobComponentAsync");

            _startJobAtLocalHome = startJobAtLocalHome;

            State result;
            try
            {
                ExecuteJobComponent(jobCommandGenerator, jobInitializationCommandGenerator, jobFinalizationMode, componentUsesPrinter);
                result = await _jobTaskSource.Task;
                // Timers stop and an End entry is recorded only after the job task completes.
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.End);
            }
            catch (InvalidOperationException e)
            {
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.InvalidOperationException, e.Message);
                LogEvent("InvalidOperationException: " + e.Message);
                LogInnerMostException(e);
                return PlotResult.InvalidState;
            }
            catch (Exception e)
            {
                InternalErrorMessage = e.Message;
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.Exception, InternalErrorMessage);
                LogEvent("Initialization Exception: " + InternalErrorMessage);
                LogInnerMostException(e);
                return PlotResult.InternalError;
            }

            LogEvent("Exiting ExecuteJobComponentAsync: " + result.Name);
            // States not listed below, such as JobCompleted, map to Completed.
            if (result == MachineFaulted)
            {
                return PlotResult.Faulted;
            }
            if (result == JobOutOfBounds)
            {
                return PlotResult.OutOfBounds;
            }
            if (result == JobCanceled)
            {
                return PlotResult.Cancel;
            }
            if (result == JobTimeout)
            {
                return PlotResult.Timeout;
            }
            if (result == PrinterInitError)
            {
                return PlotResult.PrinterError;
            }
            if (result == InternalSortingError)
            {
                return PlotResult.InternalError;
            }
            return PlotResult.Completed;
        }

        /// <summary>
        /// Same flow as ExecuteJobComponent, but through JobComponentImmediateGuard: coming from
        /// MachineReady, MachinePaused or WaitingForStartImmediate this sets StartImmediate mode,
        /// and coming from WaitingForNextComponent or JobCompleted it sets Immediate mode.
        /// </summary>
        private void ExecuteJobComponentImmediate(JobCommandGenerator jobCommandGenerator, Func<IEnumerable<string>> jobInitializationCommandGenerator = null, JobFinalizationMode jobFinalizationMode = JobFinalizationMode.Table, bool componentUsesPrinter = false)
        {
            if (jobCommandGenerator == null)
            {
                throw new ArgumentNullException("jobCommandGenerator");
            }

            _manager.Transition(JobComponentImmediateGuard);

            _jobCommandGenerator = jobCommandGenerator;
            _jobInitializationCommandGenerator = jobInitializationCommandGenerator;
            _jobFinalizationMode = jobFinalizationMode;
            _jobTaskSource = new TaskCompletionSource<State>();
            
            _patternMap.Clear();
            CompletedPatterns.Clear();
            PrinterQueue.ClearPrinterObjects();

            if (componentUsesPrinter)
            {
                _manager.Transition(ConnectingToPrinter);
            }
            else if (_labelPrintingDataSource.CanUseLabelPrinter())
            {
                _manager.Transition(ConnectingToLabelPrinter);
            }
            else
            {
                _manager.Transition(InitializingJob);
            }
        }

        /// <summary>
        /// Immediate counterpart of ExecuteJobComponentAsync, with the same result mapping.
        /// </summary>
        public async Task<PlotResult> ExecuteJobComponentImmediateAsync(JobCommandGenerator jobCommandGenerator, Func<IEnumerable<string>> jobInitializationCommandGenerator = null, bool startJobAtLocalHome = false, JobFinalizationMode jobFinalizationMode = JobFinalizationMode.Table, bool componentUsesPrinter = false)
        {
            LogEvent("Entering ExecuteJobComponentImmediateAsync");

            _startJobAtLocalHome = startJobAtLocalHome;

            State result;
            try
            {
                ExecuteJobComponentImmediate(jobCommandGenerator, jobInitializationCommandGenerator, jobFinalizationMode, componentUsesPrinter);
                result = await _jobTaskSource.Task;
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.End);
            }
            catch (InvalidOperationException e)
            {
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.InvalidOperationException, e.Message);
                LogEvent("InvalidOperationException: " + e.Message);
                LogInnerMostException(e);
                return PlotResult.InvalidState;
            }
            catch (Exception e)
            {
                InternalErrorMessage = e.Message;
                StopTimers();
                CreateTimeLineEvent(PlotTimelineEventType.Exception, InternalErrorMessage);
                LogEvent("Initialization Exception: " + InternalErrorMessage);
                LogInnerMostException(e);
                return PlotResult.InternalError;
            }

            LogEvent("Exiting ExecuteJobComponentImmediateAsync: " + result.Name);
            if (result == MachineFaulted)
            {
                return PlotResult.Faulted;
            }
            if (result == JobOutOfBounds)
            {
                return PlotResult.OutOfBounds;
            }
            if (result == JobCanceled)
            {
                return PlotResult.Cancel;
            }
            if (result == JobTimeout)
            {
                return PlotResult.Timeout;
            }
            if (result == PrinterInitError)
            {
                return PlotResult.PrinterError;
            }
            if (result == InternalSortingError)
            {
                return PlotResult.InternalError;
            }
            return PlotResult.Completed;
        }

        /// <summary>
        /// Returns true at once when not connected; otherwise requests Disconnecting and waits for
        /// PostDisconnectionAction, returning false if the transition or wait throws.
        /// </summary>
        public async Task<bool> DisconnectAsync()
        {
            StopTimers();
            CreateTimeLineEvent(PlotTimelineEventType.Disconnect);
            
            if (CurrentState == Uninitialized)
            {
                return true;
            }
            // Cancelling the connection token stops channel connects and projector work still in
            // progress.
            if (CurrentState == Connecting || CurrentState == ConnectingToPrinter || CurrentState == ConnectingToLabelPrinter)
            {
                _connectionCancelToken?.Cancel();
            }

            try
            {
                LogEvent("Beginning async disconnect...");
                _disconnectTaskSource = new TaskCompletionSource<bool>();

                _manager.Transition(Disconnecting);
                var result = await _disconnectTaskSource.Task;
                _disconnectTaskSource = null;

                LogEvent("Disconnect complete.");
                return result;
            }
            catch
            {
                _disconnectTaskSource = null;
                return false;
            }
        }

        /// <summary>
        /// The message is sent to the controller on one line, so "a\r\nb" becomes "a  b"; the flag
        /// makes the next executing component clear the error.
        /// </summary>
        public void DisplayPrintShotError(string errorMessage)
        {
            _clearPrintError = true;

            LogEvent("PrintShot Error: " + errorMessage);

            var singleLineMessage = (errorMessage ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ');
            SendToChannel("ps_print_error " + singleLineMessage);
        }

        /// <summary>
        /// Sends #GetXY and waits up to CommandTimeout for CoordinatesReportedHandler to complete
        /// the source; Task.Delay returns a plain Task, so only the coordinate task passes the type
        /// check, and a timeout returns InvalidCoordinate.
        /// </summary>
        public async Task<Coordinate> QueryCoordinatesAsync()
        {
            SendToChannel("#GetXY");
            _getCoordinatesTaskSource = new TaskCompletionSource<Coordinate>();

            var result = await Task.WhenAny(Task.Delay(CommandTimeout), _getCoordinatesTaskSource.Task);
            _getCoordinatesTaskSource = null;
            
            if (result is Task<Coordinate>)
            {
                var coordinates = ((Task<Coordinate>)result).Result;

                LogEvent($"Got coordinates: {coordinates}");
                return coordinates;
            }
            LogEvent("QueryCoordinates timed out.");
            return Coordinate.InvalidCoordinate;
        }

        /// <summary>
        /// Non-Quaneren controllers, and timeouts, give NaN. The parameter number goes first
        /// because of the controller's argument order.
        /// </summary>
        public async Task<double> QueryFloatFlashParameter(int parameterNumber)
        {
            if(PolarisPlottingCommandProvider.GetControllerType() != ControllerType.Quaneren)
            {
                LogEvent("get_float is not supported on this Table Controller.");
                return double.NaN;
            }

            _queryFloatFlashParameterTaskSource = new TaskCompletionSource<double>();

            // Parameter 5 becomes the line "5 get_float f. NL"; the reply is a bare number handled
            // by FloatFlashParameterHandler.
            SendToChannel(string.Format(CultureInfo.InvariantCulture, "{0} get_float f. NL", parameterNumber));

            var result = await Task.WhenAny(Task.Delay(CommandTimeout), _queryFloatFlashParameterTaskSource.Task);
            _queryFloatFlashParameterTaskSource = null;

            if (result is Task<double>)
            {
                var value = ((Task<double>)result).Result;

                LogEvent(string.Format(CultureInfo.InvariantCulture, "Got float({0}): {1}", parameterNumber, value));
                return value;
            }
            LogEvent("QueryFloatFlashParameter timed out.");
            return double.NaN;
        }

        /// <summary>
        /// Sends QUERY_MACHINE_INFO through a temporary monitor on the main channel and keeps its
        /// result, or null on timeout; when full table size is not supported, flash parameters 5
        /// and 6 are then read as the X and Y lower bounds.
        /// </summary>
        public async Task<QueryMachineInfoResult> QueryMachineInfo()
        {
            using (var queryMonitor = new QueryInfoMonitor(_channel, RaiseMessageReceived))
            {
                LogEvent("Sending Machine Info Query...");
                SendToChannel("QUERY_MACHINE_INFO");
                var result = await Task.WhenAny(Task.Delay(queryMonitor.Timeout), queryMonitor.QueryMachineInfoTaskSource.Task);

                if (result is Task<QueryMachineInfoResult>)
                {
                    _machineInfo = ((Task<QueryMachineInfoResult>) result).Result;
                }
                else
                {
                    _machineInfo = null;
                    LogEvent("QueryMachineInfo timed out.");
                }
            }

            if(_machineInfo != null && !_machineInfo.IsFullTableSizeSupported)
            {
                LogEvent("Querying Lower Bounds...");
                var lowerBoundX = await QueryFloatFlashParameter(5);
                var lowerBoundY = await QueryFloatFlashParameter(6);

                // If either bound comes back as NaN, from a timeout or a non-Quaneren controller,
                // the default bounds are used for both.
                if(double.IsNaN(lowerBoundX) || double.IsNaN(lowerBoundY))
                {
                    _machineInfo.ApplyDefaultLowerBounds();
                }
                else
                {
                    _machineInfo.ApplyLowerBounds(lowerBoundX, lowerBoundY);
                }
            }

            return _machineInfo;
        }

        /// <summary>
        /// The graph only allows Canceling after JobCompleted; in any other state the
        /// InvalidOperationException is turned into false.
        /// </summary>
        public async Task<bool> CancelJobAsync()
        {
            try
            {
                _manager.Transition(Canceling);
                return await _cancelJobTaskSource.Task;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites "start_pattern &lt;guid&gt;" or "end_pattern &lt;guid&gt;" to a short integer
        /// form before sending, and a line whose GUID does not parse is dropped without being sent.
        /// </summary>
        private void ProcessStartEndPattern(string command, string polarisCmd)
        {
            try
            {
                // The name and the separator character after it are removed, so "end_pattern
                // abc…" leaves the trimmed GUID text.
                command = command.Substring(polarisCmd.Length + 1).Trim();
                var patternGuid = Guid.Parse(command);

                var mapEntry = _patternMap.FirstOrDefault(x => x.Value.Equals(patternGuid));
                var intId = mapEntry.Key;

                // The default map entry has key 0 and assigned ids start at 1, so 0 means the GUID
                // is not mapped yet; with three GUIDs mapped, the next gets 4 and the line sent is
                // "4 start_pattern".
                if (intId == 0)
                {
                    intId = _patternMap.Count + 1;
                    _patternMap.AddOrUpdate(intId, patternGuid, (thekey, oldValue) => patternGuid);
                }

                command = string.Format(CultureInfo.InvariantCulture, "{0} {1}", intId, polarisCmd);
                SendToChannel(command);
                ProcessCommand(command);
            }
            catch (Exception)
            {
                // If we're unable to parse the patternId we don't do anything...
            }
        }

        /// <summary>
        /// Listeners see the original command prefixed with a backtick and a space, while the
        /// channel gets the translated printer command; an empty translation sends nothing.
        /// </summary>
        private void ProcessPrinterCommand(string command, string printerCommand)
        {
            if(!string.IsNullOrEmpty(printerCommand))
            {
                LogEvent("Processing Command: " + command);
                RaiseMessageSent("` " + command);
                SendToChannel(printerCommand);
                ProcessCommand(printerCommand);
            }
        }

        /// <summary>
        /// Backtick lines are comments, and $ lines are dropped here. Pattern markers are rewritten
        /// only for Quaneren controllers. Image-data commands go through the printer path, which
        /// sends nothing when no printer is connected.
        /// </summary>
        private void ProcessCommandCore(string command)
        {
            if(command.StartsWith("`", StringComparison.Ordinal))
            {
                ProcessComment(command);
            }
            else if(command.StartsWith("$", StringComparison.Ordinal))
            {
                return;
            }
            else if (command.StartsWith("start_pattern") && PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
            {
                ProcessStartEndPattern(command, "start_pattern");
            }
            else if(command.StartsWith("end_pattern") && PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
            {
                ProcessStartEndPattern(command, "end_pattern");
            }
            else if(command.EndsWith("queue_image_data"))
            {
                // Lines ending in queue_image_data are translated for the printer instead of being
                // sent as they are.
                ProcessPrinterCommand(command, GetPrintImageDataCommand(command));
            }
            else
            {
                SendToChannel(command);
                ProcessCommand(command);
            }
        }

        /// <summary>
        /// Overridable hooks with empty bodies here; ProcessCommand runs after a command has been
        /// sent and ProcessComment receives backtick lines.
        /// </summary>
        protected virtual void ProcessComment(string comment)
        {
        }

        protected virtual void ProcessCommand(string command)
        {
        }

        /// <summary>
        /// Messages to a missing or disposed channel are logged and dropped instead of throwing, so
        /// late sends after disconnect are harmless.
        /// </summary>
        protected void SendToChannel(string message)
        {
            if(_channel == null)
            {
                LogEvent("Attempted to send message to nonexistent channel: " + message);
                return;
            }
            if(_channel.IsDisposed)
            {
                LogEvent("Attempted to send message to disposed channel: " + message);
                return;
            }

            LogEvent("Sending Command: " + message);
            _channel?.Send(message);
        }

        /// <summary>
        /// Runs once; it tears down the ink-jet, label and status connections before the main
        /// controller connection, which comes last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

                //dispose child
                if (_tijChannel != null && !_tijChannel.IsDisposed)
                {
                    DisposePrinterConnection();
                }

                //dispose child
                if (_labelPrinterChannel != null && !_labelPrinterChannel.IsDisposed)
                {
                    DisposeLabelPrinterConnection();
                }

                if (_statusChannel != null && !_statusChannel.IsDisposed)
                {
                    DisposeStatusConnection();
                }

                //dispose parent last
                if (_channel != null && !_channel.IsDisposed)
                {
                    DisposeConnection();
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// In StartImmediate mode ONLINE leads to sending $Start and waiting for START; otherwise
        /// it moves to WaitingForStart.
        /// </summary>
        private void OnlineHandler(Match m)
        {
            if (_jobInitializationMode == JobInitializationMode.StartImmediate)
            {
                WaitingForStartAction();
            }
            else
            {
                _manager.Transition(WaitingForStart, StateManager.FailureStyle.Hard);
            }
        }

        private void StartHandler(Match m)
        {
            // The Start command may come in the middle of a plot if
            // the operator starts the plotter from the remote instead of from the GUI.
            if (CurrentState == MachinePaused)
            {
                LogEvent("Skipping Start Event because in Paused State");
                return;
            }

            // In the waiting states START leads to QueryJobStart, whose action asks for XY before
            // execution begins.
            _manager.Transition(QueryJobStart, StateManager.FailureStyle.Hard);
        }

        private void UnhomedHandler(Match m)
        {
            _manager.Transition(MachineUnhomed, StateManager.FailureStyle.Hard);
        }

        /// <summary>
        /// The \a pattern matches a BEL character anywhere in a line; the driver reports this with
        /// fault id 99 and starts forwarding unregistered lines.
        /// </summary>
        private void CorruptControllerHandler(Match m)
        {
            _clearPrintError = false;
            _monitor.SendReceiveEventsForNonRegistered = true;
            RaiseControllerErrorEncountered(new QuanerenPlottingFaultException(99, Resources.ErrorCorruptController));
        }

        /// <summary>
        /// A controller that does not know #getctrlstate replies with an error such as "Error 2:
        /// Token '#GetCtrlState' not found."; during InitGetCtrlState that reply (compared without
        /// case) counts as ready, and any other bad-token line is only logged.
        /// </summary>
        private void BadTokenHandler(Match m)
        {
            if (CurrentState == InitGetCtrlState && "#getctrlstate".Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
            {
                _manager.Transition(MachineReady, StateManager.FailureStyle.Hard);
            }
            else
            {
                LogEvent(m.ToString());
            }
        }

        /// <summary>
        /// A CANCEL line goes to MachineReady, which on the allowed edges runs JobCanceledAction,
        /// CancelFinishedAction or FinalizeDisconnectAction.
        /// </summary>
        private void CancelHandler(Match m)
        {
            _clearPrintError = false;
            _manager.Transition(MachineReady, StateManager.FailureStyle.Hard);
        }

        private void FirmwareHandler(Match m)
        {
            var firmwareVersion = m.Groups["FW"].Value;
            if(_plotter.MachineInfo.FirmwareVersion != firmwareVersion)
            {
                _plotter.MachineInfo.FirmwareVersion = firmwareVersion;
                _machineInfo = _plotter.MachineInfo;
                _plotterSource.ReplacePlotter(_plotter, _plotter);
            }
            _manager.Transition(Initializing, StateManager.FailureStyle.Hard);
        }

        /// <summary>
        /// A FAULT 0 while paused in a waiting state returns to that state and raises the resume on
        /// the thread pool. Otherwise, outside ExecutingJob and QueryJobStart, it moves to
        /// InitGetCtrlState during Initializing and to FaultCleared elsewhere.
        /// </summary>
        private void FaultClearedHandler(Match m)
        {
            if (CurrentState == MachinePaused)
            {
                switch (_previousToPausedState.Name)
                {
                    case "WaitingForOnline":
                    case "WaitingForStart":
                    case "WaitingForStartImmediate":
                    case "WaitingForReady":
                    case "WaitingForFrameStart":
                    case "WaitingForPassStart":
                    case "WaitingForNextComponent":
                        Task.Run(() =>
                                     {
                                         _manager.Transition(_previousToPausedState, StateManager.FailureStyle.Hard);
                                         RaisePauseChanged(false);
                                     });
                        return;
                }
            }

            // While the job is executing or its start is being queried, FAULT 0 changes nothing.
            if (CurrentState != ExecutingJob && CurrentState != QueryJobStart)
            {
                _manager.Transition(CurrentState == Initializing ? InitGetCtrlState : FaultCleared, StateManager.FailureStyle.Hard);
            }
        }

        private void EndPassHandler(Match m)
        {
            _manager.Transition(WaitingForNextComponent, StateManager.FailureStyle.Hard);
        }

        /// <summary>
        /// In the conveyor modes ENDFRAME does not end the component; those components end through
        /// ENDCONVEYORFRAME or ENDTABLE.
        /// </summary>
        private void EndFrameHandler(Match m)
        {
            if (_jobFinalizationMode != JobFinalizationMode.ConveyorFrame && _jobFinalizationMode != JobFinalizationMode.ConveyorTable && _jobFinalizationMode != JobFinalizationMode.ConveyorPrintShotFrame)
            {
                _manager.Transition(WaitingForNextComponent, StateManager.FailureStyle.Hard);
            }
        }        

        private void BeginConveyHandler(Match m)
        {
            BeginConveyEvent?.Invoke(this, new EventArgs());
        }

        private void GantryClearHandler(Match m)
        {
            GantryClearEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// For a print-shot conveyor frame without sheet feed, GantryClear is raised and the
        /// handler waits 1000 ms before going to WaitingForStartImmediate; NextConveyorFrame is
        /// raised for every conveyor frame end.
        /// </summary>
        private void EndConveyorFrameHandler(Match m)
        {
            if(_jobFinalizationMode == JobFinalizationMode.ConveyorPrintShotFrame)
            {
                if (!_plotter.HasSheetFeed)
                {
                    GantryClearEvent?.Invoke(this, new EventArgs());
                    Thread.Sleep(1000);
                }
                _manager.Transition(WaitingForStartImmediate, StateManager.FailureStyle.Hard);
            }

            NextConveyorFrame?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// ENDTABLE raises EndTableEvent before the transition, so listeners see it before
        /// JobCompletedAction runs.
        /// </summary>
        private void EndTableHandler(Match m)
        {
            _clearPrintError = false;
            EndTableEvent?.Invoke(this, new EventArgs());

            _manager.Transition(JobCompleted, StateManager.FailureStyle.Hard);
        }

        /// <summary>
        /// The pattern allows only 5, 6, 8 or 9, so "FAULT 8" gives fault id 8; the -1 fallback
        /// covers a parse that does not succeed.
        /// </summary>
        private void FaultHandler(Match m)
        {
            _clearPrintError = false;
            _manager.Transition(MachineFaulted, StateManager.FailureStyle.Hard);

            int faultId;
            if(!int.TryParse(m.Groups["FaultId"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out faultId))
            {
                faultId = -1;
            }
            RaiseFaultEncountered(faultId);
        }

        /// <summary>
        /// The e-stop watch starts before the transition so a later pause change sees it running
        /// and stops table and pause time.
        /// </summary>
        private void EStopFaultHandler(Match m)
        {
            _clearPrintError = false;
            _eStopActive.Start();
            _manager.Transition(MachineEstop);
            RaiseFaultEncountered(3);
        }

        /// <summary>
        /// Lines after ESTOP DETECT are forwarded to MessageReceived even though no handler matches
        /// them.
        /// </summary>
        private void EstopFaultDataHandler(Match m)
        {
            _monitor.SendReceiveEventsForNonRegistered = true;
        }

        /// <summary>
        /// Non-Callabex controllers, and those whose machine info is unknown, are asked for limit
        /// details. The unregistered-message forwarding turned on here lets that reply reach
        /// MessageReceived.
        /// </summary>
        private void LimitFaultHandler(Match m)
        {
            _clearPrintError = false;
            if(_machineInfo == null || !_machineInfo.IsCallabexController)
            {
                _monitor.SendReceiveEventsForNonRegistered = true;
                SendToChannel("detail_limit_detect");
            }
            // The transition follows the detail request, so the limit detail reply arrives while
            // the driver is in MachineLimitDetect.
            _manager.Transition(MachineLimitDetect);
            RaiseFaultEncountered(4);
        }

        /// <summary>
        /// The transition comes before the event, so handlers of OutOfBoundsEncountered already see
        /// JobOutOfBounds as the current state.
        /// </summary>
        private void OutOfBoundsHandler(Match m)
        {
            _clearPrintError = false;
            _manager.Transition(JobOutOfBounds, StateManager.FailureStyle.Hard);
            RaiseOutOfBounds(new QuanerenPlottingFaultException(50, Resources.ErrorControllerOutOfBounds));
        }

        /// <summary>
        /// A line such as "XY (12.5, -3)" gives (12.5, -3); a value that does not parse ignores the
        /// whole line. In QueryJobStart this is the reply to QueryJobStartAction, so its timeout is
        /// cancelled, the origin is stored and execution starts; a pending QueryCoordinatesAsync is
        /// completed too.
        /// </summary>
        private void CoordinatesReportedHandler(Match m)
        {
            double x, y;

            if(DoubleExtensions.TryParse(m.Groups["X"].Value, NumberFormatInfo.InvariantInfo, out x) &&
                DoubleExtensions.TryParse(m.Groups["Y"].Value, NumberFormatInfo.InvariantInfo, out y))
            {
                var c = new Coordinate(x, y);

                if(CurrentState == QueryJobStart)
                {
                    CancelWaitForState();
                    _localOrigin = c;

                    Task.Run(() => _manager.Transition(ExecutingJob));
                }

                if(_getCoordinatesTaskSource != null)
                {
                    _getCoordinatesTaskSource.SetResult(c);
                    _getCoordinatesTaskSource = null;
                }

                RaiseCoordinatesReported(c);
            }
        }

        private void NextTableHandler(Match m)
        {
            RaiseNextTableRequested();
        }

        private void RepeatTableHandler(Match m)
        {
            RaiseRepeatTableRequested();
        }

        /// <summary>
        /// The state is read once; repeated pause lines do not overwrite the remembered state, so
        /// resuming still goes back to where the first pause began.
        /// </summary>
        private void PauseHandler(Match m)
        {
            _clearPrintError = false;
            _monitor.SendReceiveEventsForNonRegistered = true;

            var currentState = CurrentState; //avoid racing the state.

            if (currentState != MachinePaused)
            {
                _previousToPausedState = currentState;
            }

            _manager.Transition(MachinePaused, StateManager.FailureStyle.Hard);
        }

        /// <summary>
        /// On the thread pool, chooses where to resume: back to QueryJobStart for a pending start,
        /// through ChooseNextInitState when the pause came during the machine-status query, or back
        /// to ExecutingJob, and then reports the resume.
        /// </summary>
        private void RestartHandler(Match m)
        {
            Task.Run(() =>
                         {
                             if (CurrentState == MachinePaused && _previousToPausedState == QueryJobStart ||
                                 _previousToPausedState == WaitingForStart)
                             {
                                 _manager.Transition(QueryJobStart);
                             }
                             else if (_previousToPausedState == QueryingInitializedMachineStatus)
                             {
                                 ChooseNextInitState();
                             }
                             else
                             {
                                 _manager.Transition(ExecutingJob, StateManager.FailureStyle.Hard);
                             }
                             RaisePauseChanged(false);
                         });
        }

        /// <summary>
        /// JOG lines report manual moves; like XY they are ignored when a value does not parse.
        /// </summary>
        private void CoordinatesChangedHandler(Match m)
        {
            double x, y;

            if(DoubleExtensions.TryParse(m.Groups["X"].Value, NumberFormatInfo.InvariantInfo, out x) &&
                DoubleExtensions.TryParse(m.Groups["Y"].Value, NumberFormatInfo.InvariantInfo, out y))
            {
                RaiseCoordinatesChanged(new Coordinate(x, y));
            }
        }

        /// <summary>
        /// Reply to #GetCtrlState: 0 means ready; 1 means AlreadyOnline during InitGetCtrlState and
        /// JobCompleted elsewhere; 3 means faulted; 4 means unhomed; 2, and any value that does not
        /// parse, are treated as faulted.
        /// </summary>
        private void CtrlStateHandler(Match m)
        {
            CancelWaitForState();

            int stateId;
            if(!int.TryParse(m.Groups["StateId"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out stateId))
            {
                stateId = -1;
            }

            switch(stateId)
            {
                case 0:
                    _manager.Transition(MachineReady, StateManager.FailureStyle.Hard);
                    break;

                case 1:
                    _manager.Transition((CurrentState == InitGetCtrlState) ? AlreadyOnline : JobCompleted, StateManager.FailureStyle.Hard);
                    break;

                case 3:
                    _manager.Transition(MachineFaulted, StateManager.FailureStyle.Hard);
                    break;

                case 4:
                    _manager.Transition(MachineUnhomed, StateManager.FailureStyle.Hard);
                    break;

                default:
                    _manager.Transition(MachineFaulted, StateManager.FailureStyle.Hard);
                    break;
            }
        }

        /// <summary>
        /// A bare number completes a pending get_float query; numbers that arrive when no query is
        /// pending are ignored.
        /// </summary>
        private void FloatFlashParameterHandler(Match m)
        {
            double result;
            if(_queryFloatFlashParameterTaskSource != null && DoubleExtensions.TryParse(m.Groups["Value"].Value, NumberFormatInfo.InvariantInfo, out result))
            {
                _queryFloatFlashParameterTaskSource.SetResult(result);
            }
        }

        private void StartPatternPatternHandler(Match m)
        {
            RaisePatternStartEndReceived(false, PatternStarted, m.Groups[1].Value);
        }

        private void EndPatternPatternHandler(Match m)
        {
            RaisePatternStartEndReceived(true, PatternEnded, m.Groups[1].Value);
        }
        #endregion

        #region State Behaviors
        /// <summary>
        /// Allows 40000 ms for the firmware reply, or 133000 ms when the pickup projector is
        /// enabled; without a reply the driver moves to InitializationTimeout.
        /// </summary>
        private void QueryingFirmwareVersionAction()
        {
            SendToChannel("get_firmware_version");
            int timeout = 40000;

            if(_plotter.IsPickupProjectorEnabled)
            {
                timeout += 93000;
            }

            WaitForTimeout(InitializationTimeout, timeout);
        }

        /// <summary>
        /// Quaneren controllers are sent batch_safe before Machine_Status; a FAULT 0 reply moves to
        /// InitGetCtrlState, and silence ends in InitializationTimeout after the same 40000 or
        /// 133000 ms.
        /// </summary>
        private void InitializingAction()
        {
            if(PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
            {
                SendToChannel("batch_safe");
            }
            SendToChannel("Machine_Status");

            var timeout = 40000;

            if(_plotter.IsPickupProjectorEnabled)
            {
                timeout += 93000;
            }

            WaitForTimeout(InitializationTimeout, timeout);
        }

        /// <summary>
        /// Cancels the initialization timeout first, then on the thread pool sends #GetCtrlState
        /// and starts a fresh default 10 s timeout for its reply.
        /// </summary>
        private void InitGetCtrlStateAction()
        {
            CancelWaitForState();
            Task.Run(() =>
                         {
                             SendToChannel("#GetCtrlState");
                             WaitForTimeout(InitializationTimeout);
                         });
        }

        /// <summary>
        /// A component started from MachineReady waits for the controller to come online.
        /// </summary>
        private void InitialJobComponentGuardAction()
        {
            _jobInitializationMode = JobInitializationMode.Online;
        }

        /// <summary>
        /// A component started after JobCompleted waits for the controller to report ready.
        /// </summary>
        private void NextJobComponentGuardAction()
        {
            _jobInitializationMode = JobInitializationMode.Ready;
        }

        /// <summary>
        /// Continues from how the previous component ended: Pass gives Pass, Frame gives Frame, the
        /// three conveyor modes give Conveyor, and Table gives Ready.
        /// </summary>
        private void JobComponentGuardAction()
        {
            switch (_previousJobComponentFinalizationMode)
            {
                case JobFinalizationMode.Pass:
                    _jobInitializationMode = JobInitializationMode.Pass;
                    return;
                case JobFinalizationMode.Frame:
                    _jobInitializationMode = JobInitializationMode.Frame;
                    return;
                case JobFinalizationMode.ConveyorFrame:
                case JobFinalizationMode.ConveyorTable:
                case JobFinalizationMode.ConveyorPrintShotFrame:
                    _jobInitializationMode = JobInitializationMode.Conveyor;
                    return;
                default:
                    _jobInitializationMode = JobInitializationMode.Ready;
                    break;
            }
        }

        private void JobComponentStartImmediateGuardAction()
        {
            _jobInitializationMode = JobInitializationMode.StartImmediate;
        }

        private void JobComponentImmediateGuardAction()
        {
            _jobInitializationMode = JobInitializationMode.Immediate;
        }

        /// <summary>
        /// Completes InitializeAsync with MachineReady on the InitGetCtrlState edge; MachineReady
        /// reached on other edges does not touch the initialization source.
        /// </summary>
        private void MachineReadyAction()
        {
            CancelWaitForState();
            _driverInitializationTaskSource.SetResult(MachineReady);
        }

        /// <summary>
        /// The failed connection is disposed before InitializeAsync learns the result, so a retry
        /// starts with a fresh channel.
        /// </summary>
        private void ConnectionFailureAction()
        {
            DisposeConnection();
            _driverInitializationTaskSource.SetResult(ConnectionFailure);
        }

        private void InitializationTimeoutAction()
        {
            CancelWaitForState();
            _driverInitializationTaskSource.SetResult(InitializationTimeout);
        }

        private void InitializationOnlineAction()
        {
            CancelWaitForState();
            _driverInitializationTaskSource.SetResult(AlreadyOnline);
        }

        /// <summary>
        /// Reached when QueryJobStartAction's XY request gets no reply; it ends the job with
        /// InitializationTimeout.
        /// </summary>
        private void JobInitializationTimeoutAction()
        {
            LogEvent("Job initialization timeout.");
            CancelWaitForState();
            _jobTaskSource?.SetResult(InitializationTimeout);
            _jobTaskSource = null;
        }

        /// <summary>
        /// Runs on the thread pool. For a new table (Online, Ready, Immediate or StartImmediate)
        /// with blower start enabled, both blowers are switched on. The initialization commands are
        /// then sent, the blower time is padded to BlowerTimeout, and Pass mode moves to
        /// WaitingForPassStart while other modes query the machine status.
        /// </summary>
        private void InitializingJobAction()
        {
            Task.Run(() =>
                         {
                             Stopwatch blowerTimer = null;
                             if (_startBlowerOnJobStart && _machineInfo != null)
                             {
                                 if (_jobInitializationMode == JobInitializationMode.Online ||
                                     _jobInitializationMode == JobInitializationMode.Ready ||
                                     _jobInitializationMode == JobInitializationMode.Immediate ||
                                     _jobInitializationMode == JobInitializationMode.StartImmediate)
                                 {
                                     SendToChannel("blower1_on");
                                     SendToChannel("blower2_on");
                                     blowerTimer = Stopwatch.StartNew();
                                 }
                             }

                             if (_jobInitializationCommandGenerator != null)
                             {
                                 // The generator's commands are copied first, so it runs
                                 // completely before any of them is sent.
                                 foreach (var command in _jobInitializationCommandGenerator().ToList())
                                 {
                                     ProcessCommandCore(command);
                                 }
                             }

                             if (blowerTimer != null)
                             {
                                 blowerTimer.Stop();
                                 long elapsed = blowerTimer.ElapsedMilliseconds;
                                 if (elapsed < BlowerTimeout)
                                 {
                                     // When the initialization commands took 500 ms, this sleeps
                                     // the remaining 1500 ms.
                                     Thread.Sleep((int) (BlowerTimeout - elapsed));
                                 }
                             }
                             _manager.Transition(_jobInitializationMode == JobInitializationMode.Pass
                                                     ? WaitingForPassStart
                                                     : QueryingInitializedMachineStatus);
                         });
        }

        /// <summary>
        /// Waits up to 20000 ms for the status reply; a FAULT 0 leads to FaultCleared and
        /// ChooseNextInitState, and silence leads to JobTimeout.
        /// </summary>
        private void QueryingInitializedMachineStatusAction()
        {
            SendToChannel("Machine_Status");
            WaitForTimeout(JobTimeout, 20000);
        }
        #endregion

        /// <summary>
        /// Keeps a single pending timeout. Any earlier one is cancelled, this token is stored under
        /// the lock, and when the delay ends without cancellation the driver moves to the given
        /// state; a cancelled delay ends quietly.
        /// </summary>
        private async void WaitForTimeout(State state, int timeout = CommandTimeout)
        {
            CancelWaitForState();

            var localTimeoutCancelToken = new CancellationTokenSource();
            
            lock(_timeoutTaskLock)
            {
                _timeoutCancelToken = localTimeoutCancelToken;
            }

            // 40000 is logged as "40 second" and 2500 as "2500ms".
            var timeoutDescription = timeout % 1000 == 0 ? String.Format("{0} second", timeout / 1000) : String.Format("{0}ms", timeout);

            LogEvent($"Started {timeoutDescription} timeout with id: {localTimeoutCancelToken.GetHashCode()} (On timeout: {state.Name})");

            try
            {
                await Task.Delay(timeout, localTimeoutCancelToken.Token);
                lock (_timeoutTaskLock)
                {
                    // The stored token is cleared only if it is still this call's own, so a newer
                    // timeout started meanwhile is left running.
                    if (_timeoutCancelToken != null && localTimeoutCancelToken.Equals(_timeoutCancelToken))
                    {
                        _timeoutCancelToken = null;
                    }
                }

                LogEvent("About to enter Timeout state: " + state);
                LogEvent($"Timeout with id {localTimeoutCancelToken.GetHashCode()}");

                _manager.Transition(state);
            }

            catch (TaskCanceledException)
            {
            }
            catch (Exception e)
            {
                LogEvent("Exception during WaitForTimeout: " + e.Message);
                _operationException = e;
                throw;
            }
            finally
            {
                lock(_timeoutTaskLock)
                {
                    if(_timeoutCancelToken != null && localTimeoutCancelToken.Equals(_timeoutCancelToken))
                    {
                        _timeoutCancelToken = null;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels and forgets the pending timeout, if any; calling it with nothing pending does
        /// nothing.
        /// </summary>
        private void CancelWaitForState()
        {
            lock(_timeoutTaskLock)
            {
                if (_timeoutCancelToken != null && !_timeoutCancelToken.IsCancellationRequested)
                {
                    LogEvent($"Timeout with id {_timeoutCancelToken.GetHashCode()} cancelled.");
                    _timeoutCancelToken.Cancel();
                    _timeoutCancelToken = null;
                }
            }
        }

        /// <summary>
        /// Cancels the status timeout, then on the thread pool moves to the waiting state for the
        /// mode: Online, Ready, Frame, Pass and StartImmediate each have their own state, and
        /// Immediate and Conveyor both use WaitingForStart.
        /// </summary>
        private void ChooseNextInitState()
        {
            CancelWaitForState();
            Task.Run(
                () =>
                    {
                        if (_jobInitializationMode == JobInitializationMode.Online)
                        {
                            _manager.Transition(WaitingForOnline);
                        }
                        else if (_jobInitializationMode == JobInitializationMode.Ready)
                        {
                            _manager.Transition(WaitingForReady);
                        }
                        else if (_jobInitializationMode == JobInitializationMode.Frame)
                        {
                            _manager.Transition(WaitingForFrameStart);
                        }
                        else if (_jobInitializationMode == JobInitializationMode.Pass)
                        {
                            _manager.Transition(WaitingForPassStart);
                        }
                        else if (_jobInitializationMode == JobInitializationMode.StartImmediate)
                        {
                            _manager.Transition(WaitingForStartImmediate);
                        }
                        else
                        {
                            _manager.Transition(WaitingForStart);
                        }
                    });
        }

        private void WaitingForOnlineAction()
        {
            // The driver sends $ commands directly here; ProcessCommandCore drops $ lines only
            // when they come from job generators.
            SendToChannel("$Online");
            WaitForTimeout(JobTimeout);
        }

        private void WaitingForReadyAction()
        {
            // A ready request replaces any print-shot error clearing that was still pending.
            _clearPrintError = false;
            SendToChannel("$Ready");
            WaitForTimeout(JobTimeout);
        }

        /// <summary>
        /// Used when entering FaultCleared or after an out-of-bounds stop; it only moves on to
        /// WaitingForFrameStart, with no command and no timeout.
        /// </summary>
        private void WaitingForFrameStartAction()
        {
            Task.Run(() =>
                         {
                             _manager.Transition(WaitingForFrameStart);
                         });
        }

        /// <summary>
        /// Waits the default 10 s for START; silence ends the job with JobTimeout.
        /// </summary>
        private void WaitingForStartAction()
        {
            SendToChannel("$Start");
            WaitForTimeout(JobTimeout);
        }

        private void WaitingForStartImmediateAction()
        {
            // single threaded controllers can't support start immediate
            // issued via $start.  start immediate on single threaded
            // change setup commands at the beginning of the job
            // to forcefully transition out of the blow setup mode
            if(_plotter.MachineInfo?.IsMultiThreaded == false)
            {
                WaitingForStartAction();
            }
            else
            {
                WaitingForOnlineAction();
            }
        }

        /// <summary>
        /// Ends the job with JobTimeout; the driver then stays in JobTimeout until the graph moves
        /// it to MachineReady or Disconnecting.
        /// </summary>
        private void JobTimeoutAction()
        {
            LogEvent("Job timeout.");
            CancelWaitForState();
            _jobTaskSource?.SetResult(JobTimeout);
            _jobTaskSource = null;
        }

        private void JobOutOfBoundsAction()
        {
            _jobTaskSource?.SetResult(JobOutOfBounds);
            _jobTaskSource = null;
        }
        
        /// <summary>
        /// For a new table this resets all three watches and records Start; then the XY query
        /// supplies the local origin, unless the job starts at a known local home. Conveyor and
        /// Pass components skip both and keep the previous origin.
        /// </summary>
        private void QueryJobStartAction()
        {
            CancelWaitForState();

            if (_jobInitializationMode != JobInitializationMode.Conveyor && _jobInitializationMode != JobInitializationMode.Pass)
            {
                _tableActive.Reset();
                _pauseActive.Reset();
                _eStopActive.Reset();
                
                CreateTimeLineEvent(PlotTimelineEventType.Start);
                _tableActive.Start();
                
                if (_localHome == null || !_startJobAtLocalHome)
                {
                    SendToChannel("#GetXY");
                    WaitForTimeout(InitializationTimeout);
                    return;
                }
            }

            // The transition to ExecutingJob runs on the thread pool instead of inside this state
            // action.
            Task.Run(() => _manager.Transition(ExecutingJob));
        }

        /// <summary>
        /// The first component sets the local home to the origin; later ones move it to the new
        /// origin unless the previous component ended by Pass, ConveyorFrame or
        /// ConveyorPrintShotFrame, which continue from the old home.
        /// </summary>
        private void ExecutingJobAction()
        {
            if (_localHome == null)
            {
                _localHome = _localOrigin;
            }
            else if (_previousJobComponentFinalizationMode != JobFinalizationMode.Pass &&
                     _previousJobComponentFinalizationMode != JobFinalizationMode.ConveyorFrame
                     && _previousJobComponentFinalizationMode != JobFinalizationMode.ConveyorPrintShotFrame)
            {
                _localHome = _localOrigin;
            }

            List<string> jobCommands;
            try
            {
                jobCommands = _jobCommandGenerator(_localHome.Value, _localOrigin).ToList();
                if (_tijMonitor?.PrinterInfo != null)
                {
                    // With a printer connected, its images are queued ahead from the complete
                    // command list before sending starts.
                    _tijMonitor.PrequeuePrinterImages(jobCommands);
                }
            }
            catch (Exception e)
            {
                var trueException = Logger.GetInnerMostException(e);
                LogException(trueException);
                _operationException = trueException;
                InternalErrorMessage = trueException.Message;

                LogEvent("Job Generator Exception: " + InternalErrorMessage);
                // When generation fails, the controller gets #endtable, the driver starts
                // disconnecting, and the job ends with InternalSortingError.
                SendToChannel("#endtable");

                _manager.Transition(Disconnecting);

                _jobTaskSource?.SetResult(InternalSortingError);
                _jobTaskSource = null;
                return;
            }

            if(_clearPrintError)
            {
                _clearPrintError = false;
                SendToChannel("ps_clear_print_error");
            }

            // Sends the commands on a background thread. While paused it blocks until resumed, and
            // it stops early if the channel is gone or the job task has completed. After the last
            // command it sends the finalization for the mode, but only if the job is still
            // pending.
            var thread = new Thread(() =>
                       {
                           int n = 0;
                           foreach (var command in jobCommands)
                           {
                               if (IsPaused)
                               {
                                   _pauseStoppedEvent.WaitOne();
                                   //wait for disposal or unpause
                                   if (_channel == null || _jobTaskSource == null ||
                                       _jobTaskSource.Task.IsCompleted)
                                   {
                                       LogEvent(
                                           string.Format(CultureInfo.InvariantCulture,
                                                         "Aborting out of sending commands, {0} remaining",
                                                         jobCommands.Count - n));

                                       break;
                                   }
                               }
                               ProcessCommandCore(command);
                               n++;
                               if (_channel == null || (n & 5) == 0)
                               {
                                   if (_channel == null || _jobTaskSource == null ||
                                       _jobTaskSource.Task.IsCompleted)
                                   {
                                       LogEvent(
                                           string.Format(CultureInfo.InvariantCulture,
                                                         "Aborting out of sending commands, {0} remaining",
                                                         jobCommands.Count - n));

                                       break;
                                   }
                               }

                               // Each end_pattern line is followed by a 400 ms pause before the
                               // next command.
                               if (command.StartsWith("end_pattern"))
                               {
                                   Thread.Sleep(400);
                               }
                           }
                           // A job that already ended through a fault, cancel or timeout gets no
                           // finalization commands.
                           if (_jobTaskSource != null && !_jobTaskSource.Task.IsCompleted)
                           {
                               switch (_jobFinalizationMode)
                               {
                                   case JobFinalizationMode.Pass:
                                       if (PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
                                       {
                                           SendToChannel("flush_plot");
                                       }
                                       SendToChannel("#endpass");

                                       break;

                                   case JobFinalizationMode.Frame:
                                       if (PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
                                       {
                                           SendToChannel("flush_plot");
                                       }
                                       SendToChannel("#endframe");
                                       break;

                                   case JobFinalizationMode.ConveyorFrame:
                                       //nop to leave frame as beginning state for following job components
                                       break;

                                   case JobFinalizationMode.ConveyorTable:
                                       //nop to leave frame as beginning state for following job components
                                       break;

                                   case JobFinalizationMode.ConveyorPrintShotFrame:
                                       //nop to leave frame as beginning state for following job components
                                       break;

                                   case JobFinalizationMode.Table:
                                       if (PolarisPlottingCommandProvider.GetControllerType() == ControllerType.Quaneren)
                                       {
                                           SendToChannel("flush_plot");
                                       }
                                       SendToChannel("#endtable");
                                       break;
                               }
                           }
                       })
            {
                Name = "Job Command Thread",
                IsBackground = true,
                Priority = ThreadPriority.Lowest
            };

            // This thread needs to use lowest priority or the USB bind is unreliable. Symptoms of this problem are USB disconnects and strange faults.
            thread.Start();
        }

        /// <summary>
        /// Appends the end-of-pass commands for conveyor jobs. For the two frame modes with a next
        /// start point, that point is shifted by the local origin, so (5, 2) with origin (100, 50)
        /// gives (105, 52). ConveyorTable parks as the plot options say, and all other modes get
        /// the plain end-of-table instruction.
        /// </summary>
        public static void AddConveyorEndPassCommands(List<string> commandList, JobFinalizationMode passFinalizationMode, double nestedLength, Point2d localOrigin, double conveyDistance, Point2d? nextFrameStartPoint, PlotOptions plotOptions, RectangularPlotter plotter)
        {
            switch(passFinalizationMode)
            {
                case JobFinalizationMode.ConveyorFrame:
                case JobFinalizationMode.ConveyorPrintShotFrame:
                    if (nextFrameStartPoint != null)
                    {
                        var nfsx = nextFrameStartPoint.Value.X + localOrigin.X;
                        var nfsy = nextFrameStartPoint.Value.Y + localOrigin.Y;
                        commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorFrameInstruction(nfsx, nfsy, conveyDistance));
                    }
                    else
                    {
                        commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorFrameInstruction(conveyDistance));
                    }
                    break;
                case JobFinalizationMode.ConveyorTable:
                    Point2d? finalPoint = null;
                    // Park options other than the two handled here leave finalPoint null, so the
                    // end-of-table instruction has no position.
                    switch (plotOptions.ParkPosition)
                    {
                        case MachineParkOptions.HomeWhenFinished:
                            finalPoint = localOrigin;
                            break;
                        case MachineParkOptions.ParkBeyondNest:
                        {
                            // With origin X 10, nest length 100, distance beyond nest 20 and table
                            // length 120, x is min(130, 120) = 120; a convey distance of 50 then
                            // makes it 70, and it never goes below 0.
                            var x = Math.Min(localOrigin.X + nestedLength + plotOptions.DistanceBeyondNest, plotter.Length);
                            if (conveyDistance > 0)
                            {
                                x = Math.Max(0, x - conveyDistance);
                            }
                            finalPoint = new Point2d(x, PolarisPlottingCommandProvider.ToolChangeYPosition);
                        }
                            break;
                    }

                    // A convey distance of zero or less uses the end-of-table forms without a
                    // convey distance.
                    if (conveyDistance <= 0)
                    {
                        if (finalPoint.HasValue)
                        {
                            commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorTableInstruction(finalPoint.Value.X, finalPoint.Value.Y));
                        }
                        else
                        {
                            commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorTableInstruction());
                        }
                    }
                    else
                    {
                        if (finalPoint.HasValue)
                        {
                            commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorTableInstruction(finalPoint.Value.X, finalPoint.Value.Y, conveyDistance));
                        }
                        else
                        {
                            commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorTableInstruction(conveyDistance));
                        }  
                    }

                    break;
                case JobFinalizationMode.Table:
                case JobFinalizationMode.Pass:
                case JobFinalizationMode.Frame:
                default:
                    commandList.AddRange(PolarisPlottingCommandProvider.GetEndConveyorTableInstruction());
                    break;
            }
        }

        /// <summary>
        /// Always adds the provider's flush first; Frame is followed by #endframe and $Start, and
        /// every mode other than Pass and Frame ends with #endtable.
        /// </summary>
        public static void AddEndPassCommands(List<string> commandList, JobFinalizationMode passFinalizationMode)
        {
            PolarisPlottingCommandProvider.AddFlushPlot(commandList);
            switch(passFinalizationMode)
            {
                case JobFinalizationMode.Pass:
                    commandList.Add("#endpass");
                    break;

                case JobFinalizationMode.Frame:
                    commandList.Add("#endframe");
                    commandList.Add("$Start");
                    break;

                case JobFinalizationMode.Table:
                case JobFinalizationMode.ConveyorFrame:
                case JobFinalizationMode.ConveyorPrintShotFrame:
                default:
                    commandList.Add("#endtable");
                    break;
            }
        }

        /// <summary>
        /// Completes InitializeAsync with MachineFaulted when the controller reports a fault during
        /// initialization.
        /// </summary>
        private void MachineInitiallyFaultedAction()
        {
            CancelWaitForState();
            _driverInitializationTaskSource.SetResult(MachineFaulted);
        }

        /// <summary>
        /// Ends the running job with MachineFaulted and cancels any pending timeout.
        /// </summary>
        private void MachineFaultedAction()
        {
            CancelWaitForState();
            _jobTaskSource?.SetResult(MachineFaulted);
            _jobTaskSource = null;
        }

        /// <summary>
        /// After a cleared fault the driver starts initialization again on the thread pool.
        /// </summary>
        private void ForwardToInitializing()
        {
            Task.Run(() => _manager.Transition(Initializing));
        }

        /// <summary>
        /// Tells the printer, switches the blowers off, reports that the pause has ended, raises
        /// Cancelled, and ends the job with JobCanceled.
        /// </summary>
        private void JobCanceledAction()
        {
            CancelWaitForState();

            _tijMonitor?.JobCancelled();

            TurnBlowerOff();

            RaisePauseChanged(false);
            RaiseCancelled();
            if (_jobTaskSource != null)
            {
                _jobTaskSource.SetResult(JobCanceled);
            }
        }

        /// <summary>
        /// The finalization mode is saved before the job task completes, so the next component's
        /// guard and home logic see it; the following XY query refreshes CoordinatesReported
        /// listeners.
        /// </summary>
        private async void JobComponentCompleteAction()
        {
            _previousJobComponentFinalizationMode = _jobFinalizationMode;
            _jobTaskSource.SetResult(JobCompleted);
            LogEvent("Job component execution complete.");

            await QueryCoordinatesAsync();
        }

        private void TurnBlowerOff()
        {
            if (_stopBlowerOnJobComplete && _machineInfo != null)
            {
                SendToChannel("blower1_off");
                SendToChannel("blower2_off");
            }
        }

        /// <summary>
        /// Stops the timers and blowers before completing the job, then queries XY so listeners
        /// learn the final position.
        /// </summary>
        private async void JobCompletedAction()
        {
            StopTimers();
            CreateTimeLineEvent(PlotTimelineEventType.JobCompleted);

            TurnBlowerOff();

            _jobTaskSource?.SetResult(JobCompleted);
            LogEvent("Job execution complete.");

            await QueryCoordinatesAsync();
        }

        /// <summary>
        /// Starts unsignaled, and each Set releases a single wait, which is why StopTimers and the
        /// resume path both set it.
        /// </summary>
        private readonly EventWaitHandle _pauseStoppedEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

        /// <summary>
        /// The pause is reported on the thread pool, not on the thread making the transition.
        /// </summary>
        private void PauseAction()
        {
            Task.Run(() => RaisePauseChanged(true));
        }

        #region Disconnect System
        /// <summary>
        /// Cancels any pending timeout; DisconnectingAction then tears everything down.
        /// </summary>
        private void BeginDisconnectAction()
        {
            CancelWaitForState();
        }

        /// <summary>
        /// Disposes every connection on the thread pool and moves to Uninitialized, whose edge runs
        /// PostDisconnectionAction to complete DisconnectAsync.
        /// </summary>
        private async void DisconnectingAction()
        {
            await Task.Run(() =>
                               {
                                   DisposeConnection();
                                   _manager.Transition(Uninitialized);
                               });
        }

        /// <summary>
        /// Cancels the plot and waits 10 s; the controller's CANCEL reply leads to MachineReady and
        /// FinalizeDisconnectAction, and silence leads to DisconnectionTimeout, both ending in
        /// Uninitialized.
        /// </summary>
        private void BeginDisconnectDuringPlotAction()
        {
            SendToChannel("$Cancel");
            TurnBlowerOff();
            WaitForTimeout(DisconnectionTimeout);
        }

        private void BeginDisconnectWithCancelAction()
        {
            CancelWaitForState();
            SendToChannel("$Cancel");
            
            // After JobCompleted the blowers were already switched off by JobCompletedAction.
            if(CurrentState != JobCompleted)
            {
                TurnBlowerOff();
            }

            WaitForTimeout(DisconnectionTimeout);
        }

        private void BeginStartImmediateDisconnectAction()
        {
            //must send endtable instead of $cancel because in this particular state
            //if we send endpass, we won't be able to write to the machine (the choice
            //for the blow is to either cancel or go.)
            SendToChannel("#endtable");
            // After #endtable it follows the same path as a disconnect during a plot.
            BeginDisconnectDuringPlotAction();
        }

        /// <summary>
        /// Disconnect reached MachineReady through the controller's cancel reply: the timeout is
        /// cancelled, connections are disposed, and the driver moves on to Uninitialized.
        /// </summary>
        private void FinalizeDisconnectAction()
        {
            CancelWaitForState();
            DisposeConnection();
            Task.Run(() => _manager.Transition(Uninitialized));
        }

        /// <summary>
        /// The controller did not answer $Cancel in time, so the connection is disposed without its
        /// reply.
        /// </summary>
        private void DisconnectTimeoutAction()
        {
            LogEvent("Disconnect Timeout.");
            CancelWaitForState();
            DisposeConnection();
            Task.Run(() => _manager.Transition(Uninitialized));
        }

        /// <summary>
        /// Completes DisconnectAsync when a caller is waiting; disconnects caused by failures have
        /// no source to complete.
        /// </summary>
        private void PostDisconnectionAction()
        {
            if(_disconnectTaskSource != null)
            {
                _disconnectTaskSource.SetResult(true);
            }
        }
        #endregion

        #region Cancel System
        /// <summary>
        /// The source is created before $Cancel so a fast CANCEL reply finds it; the reply leads to
        /// MachineReady and CancelFinishedAction (true), and a 10 s silence leads to
        /// CancellationTimeout (false).
        /// </summary>
        private void CancelingAction()
        {
            _cancelJobTaskSource = new TaskCompletionSource<bool>();
            SendToChannel("$Cancel");
            WaitForTimeout(CancellationTimeout);
        }

        private void CancellationTimeoutAction()
        {
            // After reporting failure it moves to MachineReady on the thread pool, which is that
            // state's only exit.
            _cancelJobTaskSource.SetResult(false);
            Task.Run(() => _manager.Transition(MachineReady));
        }

        private void CancelFinishedAction()
        {
            CancelWaitForState();
            _cancelJobTaskSource.SetResult(true);
        }
        #endregion

        /// <summary>
        /// Without a connected label printer the labels are silently ignored.
        /// </summary>
        public void StartPrintingLabels(IEnumerable<NumberedCopy> copies, LabelPrintingDataSource source)
        {
            _labelPrinterMonitor?.EnqueueLabels(copies, source);
        }
        public int GetCurrentLabelsTaken()
        {
            if(_labelPrinterMonitor != null)
            {
                return _labelPrinterMonitor.CurrentLabelsTaken;
            }
            return 0;
        }
        public event EventHandler LabelTaken;
        private void LabelPrinterMonitor_LabelTaken(object sender, EventArgs e)
        {
            LabelTaken?.Invoke(this, e);
        }

        /// <summary>
        /// Returns empty when no printer monitor is connected, so ProcessPrinterCommand sends
        /// nothing.
        /// </summary>
        private string GetPrintImageDataCommand(string command)
        {
            if (_tijMonitor == null)
            {
                return string.Empty;
            }
            
            return PolarisPlottingCommandProvider.GetPrintImageDataCommand(command);
        }

        /// <summary>
        /// A status line such as "PRINT_QUED: 12" queues a print only while a job is executing and
        /// a printer is connected, using the rate found for that id.
        /// </summary>
        private void PrintQueuedHandler( Match m)
        {
            if (_tijMonitor == null)
            {
                return;
            }
            if (CurrentState != ExecutingJob)
            {
                return;
            }
            int rate;
            ImageDataInfo info;
            if(PrinterQueue.LookupImageData(m.Groups[1].Value, out rate, out info))
            {
                _tijMonitor.QueuePrintImage(rate);
            }
        }

        /// <summary>
        /// Unlike PrintQueuedHandler this does not check the state, but it requires image data info
        /// for the id before queuing.
        /// </summary>
        private void QueueTextHandler(Match m)
        {
            if (_tijMonitor == null)
            {
                return;
            }
            int rate;
            ImageDataInfo info;
            if(PrinterQueue.LookupImageData(m.Groups[1].Value, out rate, out info) && info != null)
            {
                _tijMonitor.QueueImageData(rate, info.Key, info.Index, true);

            }
        }

        private void PrintDoneHandler(Match m)
        {
            _tijMonitor?.PrintDone();
        }



        /// <summary>
        /// Static, so log copies from every driver in the process run one at a time.
        /// </summary>
        private static readonly object _readLogFilesLock = new object();
        /// <summary>
        /// Only for Kinematix plotters on TCP. On the thread pool it writes a marker file, finds
        /// the controller device, copies its previous and current logs, and deletes the marker even
        /// on failure; the whole copy is limited to 30 s and errors are swallowed.
        /// </summary>
        private void ReadLogFilesFromController()
        {
            if (!_plotter.IsKinematix || !(_plotter.ConnectionInfo.ChannelInfo is TcpIPChannelInfo channelInfo))
            {
                return;
            }

            var semaphoreFileContent = "This file is created before reading log files from the table controller after a plotting fault occurs.\\n"
                                       + $"It is supposed to be deleted after reading is complete or within {30}\\n "
                                       + "seconds after it is created, whichever comes first.";

            Task.Run(() =>
            {
                lock (_readLogFilesLock)
                {
                    using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                    {
                        try
                        {
                            File.WriteAllText(Quaneren.Core.Constants.ControllerLogFileSemaphoreFilePath, semaphoreFileContent);

                            var device = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexTableController>(channelInfo.Address, 
                                CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController, tokenSource.Token);
                            device.ReadFileFromDevice(
                                Path.Combine(Quaneren.Core.Constants.QuanerenCommonLogPath, "CallabexTableController-previous.log"),
                                device.GetDeviceFilePath("/data/www/amxtablecontroller.log"), tokenSource.Token);
                            device.ReadFileFromDevice(
                                Path.Combine(Quaneren.Core.Constants.QuanerenCommonLogPath, "CallabexTableController-current.log"),
                                device.GetDeviceFilePath("/var/log/amxtablecontroller.log"), tokenSource.Token);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            FileUtilities.DeleteFile(Quaneren.Core.Constants.ControllerLogFileSemaphoreFilePath);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs synchronously with a 5 s limit and returns null for plotters other than Kinematix,
        /// for non-TCP connections, and on any failure.
        /// </summary>
        public UserDataSettings ReadMachineUsageDataFromController()
        {
            if (!_plotter.IsKinematix || !(_plotter.ConnectionInfo.ChannelInfo is TcpIPChannelInfo channelInfo))
            {
                return null;
            }

            using (var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
            {
                try
                {
                    return UserDataSettings.ReadUserDataFromDevice(
                        CallabexDiscoveryHelpers.FindCallabexDevice<CallabexTableController>(channelInfo.Address, 
                            CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController, tokenSource.Token), Quaneren.Core.Constants.QuanerenPatternSmithDataPath, tokenSource.Token);
                }
                catch
                {
                    return null;
                }
            }
        }

        #region Connection Disposal

        /// <summary>
        /// A running prequeue is cancelled and given 50 ms before the monitor is disposed; the
        /// monitor goes before its channel.
        /// </summary>
        private void DisposePrinterConnection()
        {
            if (_tijMonitor == null && _tijChannel == null)
            {
                return;
            }

            LogEvent("Disposing of PRINTER connection...");

            if(_tijMonitor != null)
            {
                if(_tijMonitor.PrequeueCancelToken != null)
                {
                    if(_tijMonitor.PrequeueCancelToken?.IsCancellationRequested == false)
                    {
                        _tijMonitor.PrequeueCancelToken?.Cancel();
                    }
                    Thread.Sleep(50);
                }

                _tijMonitor.Dispose();
                _tijMonitor = null;
            }
            if (_tijChannel != null)
            {
                _tijChannel.Dispose();
                _tijChannel = null;
            }

            LogEvent("PRINTER connection disposed.");
        }

        /// <summary>
        /// The LabelTaken handler is removed before the monitor is disposed so no event arrives
        /// during teardown.
        /// </summary>
        private void DisposeLabelPrinterConnection()
        {
            if (_labelPrinterMonitor == null && _labelPrinterChannel == null)
            {
                return;
            }

            LogEvent("Disposing of Label Printer connection...");

            if(_labelPrinterMonitor != null)
            {
                _labelPrinterMonitor.LabelTaken -= LabelPrinterMonitor_LabelTaken;
                _labelPrinterMonitor.Dispose();
                _labelPrinterMonitor = null;
            }
            if (_labelPrinterChannel != null)
            {
                _labelPrinterChannel.Dispose();
                _labelPrinterChannel = null;
            }

            LogEvent("Label Printer connection disposed.");
        }

        /// <summary>
        /// Unsubscribes before disposing the monitor, so late status lines are not logged against a
        /// disposed connection.
        /// </summary>
        private void DisposeStatusConnection()
        {
            if (_statusMonitor == null && _statusChannel == null)
            {
                return;
            }

            LogEvent("Disposing of status connection...");

            if (_statusMonitor != null)
            {
                _statusMonitor.MessageReceived -= RaiseStatusMessageReceived;
                _statusMonitor.Dispose();
                _statusMonitor = null;
            }
            if (_statusChannel != null)
            {
                _statusChannel.Dispose();
                _statusChannel = null;
            }

            LogEvent("Status connection disposed.");
        }
        /// <summary>
        /// Waits for queued labels, then closes status, printer and label connections before the
        /// main channel, and finally closes the log file, after which LogToFile writes nothing. It
        /// relies on ConnectAsync having created _sendDisposable and _monitor.
        /// </summary>
        private void DisposeConnection()
        {
            if (_labelPrinterMonitor != null)
            {
                _labelPrinterMonitor.WaitForRemainingLabels();
                //allow the polaris controller slightly more time to process the '$Cancel' command before ripping the carpet our from under it.
                Thread.Sleep(200);
            }

            DisposeStatusConnection();

            DisposePrinterConnection();
            DisposeLabelPrinterConnection();

            LogEvent("Disposing of connection...");

            _sendDisposable.Dispose();

            _monitor.MessageReceived -= RaiseMessageReceived;

            _monitor.Dispose();
            if (_channel != null)
            {
                _channel.Dispose();
                _channel = null;
            }

            LogEvent("Connection disposed.");

            lock (_logLock)
            {
                if(_logFile != null)
                {
                    try
                    {
                        _logFile.Close();
                    }
                    catch
                    {
                        // oh well...
                    }
                    finally
                    {
                        _logFile = null;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Releases every open connection once; later calls do nothing because of the _disposed
        /// flag.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Loads the machine version list from the library's embedded XML; it does not need a
        /// driver instance.
        /// </summary>
        public static MachineVersionList LoadMachineVersionList()
        {
            return MachineVersionList.LoadInternalXml();
        }
    }
}
