using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.UndoRedo
{
    #region Undo/Redo Interactions
#pragma warning disable 693
    /// <summary>
    /// Helps to track actions within a program so they can be undone (operated on historically).
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class Manager : ObservableObject
    {
        /// <summary>
        /// Holds undo operation history.
        /// </summary>
        /// <remarks>
        /// Usually we wouldn't make this public, but due to parent types needing access, we must.
        /// </remarks>
        public LinkedList<Operation> UndoOperations { get; } = new LinkedList<Operation>();

        /// <summary>
        /// Holds redo operation history.
        /// </summary>
        public Stack<Operation> RedoOperations { get; } = new Stack<Operation>();        

        /// <summary>
        /// Reports are a collection of informative items about a series of operations preformed on a single item.
        /// Operations also have a name and a description which allow this collection to be informative to the user.
        /// </summary>
        public ObservableCollection<OperationReport> Reports { get; } = new ObservableCollection<OperationReport>();

        private int _dataModelChangeCount;

        private RelayCommand _undoCommand;
        private RelayCommand _redoCommand;
        private OperationReport _selectedReport;

        /// <summary>
        /// Represents operation history for <see cref="Operation.Undo()"/> functionality.
        /// </summary>
        /// <param name="maximumOperations">
        /// 
        /// The maximum number of operations to track. If the maximum is exceeded, old operations will be
        /// poped off the stack. If you would like to limit the number of operations tracked, you must set
        /// the "maxOpHistoryCount" parameter to something greater than 1 on the constuctor at corresponding
        /// project level within the host ViewModel. Specifying a value of 0 or 1 will result in an exception.
        ///
        /// Specify -1 for unlimited operations. Beware: memory issues for long term state saving.
        ///
        /// Default value is -1.
        ///
        /// </param>
        public Manager(int maximumOperations = -1)
        {
            // Values of -1 or any value of 2 and up are accepted; negative values other than -1
            // also pass and, like -1, leave history unlimited because trimming only runs when the
            // maximum is at least 2.
            if (maximumOperations == 0 || maximumOperations == 1)
            {
                throw new ArgumentException("Maximum operations can't be 0 or 1, otherwise what's the point?");
            }

            MaximumOperations = maximumOperations;
        }

        // Used for initializing the undo/redo system and adding the first prime operation.
        public Manager(OperationReport primeReport, int maximumOperations = -1)
        {
            if (maximumOperations == 0 || maximumOperations == 1)
            {
                throw new ArgumentException("Maximum operations can't be 0 or 1, otherwise what's the point?");
            }

            MaximumOperations = maximumOperations;
            // The prime operation is added through Add so it gets a report entry and becomes the
            // selected report; Undo refuses to go past a PrimeReport, so it acts as the floor of
            // the history.
            Add(new PrimeOperation(primeReport));
        }

        public int MaximumOperations { get; }
        public int UndoCount => UndoOperations.Count;
        public int RedoCount => RedoOperations.Count;

        public event EventHandler UndoStackChanged;
        public event EventHandler RedoStackChanged;
        public event EventHandler<UndoRedoEventArgs> Undid;
        public event EventHandler<UndoRedoEventArgs> Redid;

        public IEnumerable<OperationReport> UndoReports => UndoOperations.Select(o => o.Report);
        public IEnumerable<OperationReport> RedoReports => RedoOperations.Select(o => o.Report);

        /// <summary>
        /// Increments when an undo or redo is succesful and an operation is targeting a data model that was
        /// modified. Defers to Operation for determining if a change has originated from a data model. Raises
        /// the DataModelChangeCountUpdated event when the value changes.
        /// </summary>
        public int DataModelChangeCount
        {
            get => _dataModelChangeCount;
            set
            {
                _dataModelChangeCount = value;
                DataModelChangeCountUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when roject data model becomes saveably dirty after an Undo or Redo.
        /// </summary>
        public event EventHandler DataModelChangeCountUpdated;

        public void ClearAll()
        {
            UndoOperations.Clear();
            RedoOperations.Clear();
            Reports.Clear();
            DataModelChangeCount = 0;
            _selectedReport = null;
            RaisePropertyChanged();
        }

        private void ConstrainOperationCount()
        {
            // Trims the oldest entries from the front of the undo list until it fits. For example,
            // with a maximum of 3 and four entries, the first entry's report is removed and it is
            // cleaned up with true because its changes are still applied.
            while (MaximumOperations >= 2 && UndoOperations.Count > MaximumOperations)
            {
                Reports.Remove(UndoOperations.First.Value.Report);
                UndoOperations.First.Value.Cleanup(true);
                UndoOperations.RemoveFirst();
            }
        }

        /// <summary>
        /// Adds an operation that has already been performed, and can thereby be tracked for Undo/Redo purposes.
        /// </summary>
        /// <param name="operation"></param>
        public void Add(Operation operation)
        {
            #region Add To Undo History
            // The operation is assumed to be already performed, so only the report's RedoAction
            // runs here and the operation itself is not invoked.
            UndoOperations.AddLast(operation);
            operation.Report.RedoAction?.Invoke();

            // The limit is applied before the redo history is cleared, so an evicted entry is
            // cleaned up as applied while discarded redo entries are cleaned up as not applied.
            ConstrainOperationCount();
            RaisePropertyChanged(() => UndoCount);
            UndoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Clear Redo History
            // A new edit makes every redo entry unreachable. Each one is cleaned up with false
            // because its changes are not applied, and its report is dropped from Reports.
            RedoOperations.ForEach(
                o =>
                {
                    o.Cleanup(false);
                    Reports.Remove(o.Report);
                });
            RedoOperations.Clear();
            RaisePropertyChanged(() => RedoCount);
            RedoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Add to Attribute History

            // Add Report
            Reports.Add(operation.Report);

            // Inc/dec for data model change?
            if (operation.Report.IsDataModelChanged)
            {
                // Counts only edits flagged as data model changes. Undo decrements and Redo
                // increments, so a value of zero means the model matches the point where counting
                // started.
                DataModelChangeCount++;
            }

            SelectLastReport();

            RaisePropertyChanged(() => UndoReports);
            RaisePropertyChanged(() => RedoReports);

            #endregion

        }

        /// <summary>
        /// Handles performing an operation and adding it to <see cref="Manager"/>.
        /// </summary>
        /// <typeparam name="T">Type of item to track.</typeparam>
        /// <param name="item">The item to perform operations on.</param>
        /// <param name="lastAction">The operation that will be performed on this item for an <see cref="Manager.Undo()"/>.</param>
        /// <param name="nextAction">The operation that will be performed on this item for a <see cref="Manager.Redo()"/>.</param>
        /// <param name="report">The associated data with this operation to make it more user-friendly and report-able.</param>
        /// <param name="cleanupAction">Specify cleanup work when the operation is being evicted.</param>
        public void AddDualAction<T>(T item, Action<T> lastAction, Action<T> nextAction, OperationReport report, CleanupAction cleanupAction = null)
        {
            Add(Operation.DualAction(item, nextAction, lastAction, report, cleanupAction));
        }

        /// <summary>
        /// Adds operation sniffing onto a single operation such as a single property setter where you don't have the reference
        /// to the function delegate that handles operation and the reversal of it.
        /// </summary>
        /// <typeparam name="T">Value type of the property we are sniffing.</typeparam>
        /// <param name="oldItem">We need the value of the item that's changing.</param>
        /// <param name="newItem">We need the value of the item that will take place of oldItem.</param>
        /// <param name="action">Encapsulates the data model property setter.</param>
        /// <param name="report">An instance of this class is passed in so you can customize the name description of the operation.</param>
        /// <param name="cleanupAction">Specify cleanup work when the operation is being evicted.</param>
        public void AddSingleAction<T>(T oldItem, T newItem, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            Add(Operation.SingleAction(newItem, oldItem, action, report, cleanupAction));
        }

        public void AddTransition<T>(T item, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            Add(Operation.Transition(item, action, report, cleanupAction));
        }

        public void Do(Operation operation)
        {
            // Invoke performs the work and returns the reverse operation, and that reverse
            // operation is what gets stored. For example, a SingleAction from A to B sets B and
            // stores an operation that sets A.
            Add(operation.Invoke());
        }

        /// <summary>
        /// Handles performing an operation and adding it to <see cref="Manager"/>.
        /// </summary>
        /// <typeparam name="T">Type of item to track.</typeparam>
        /// <param name="item">The item to perform operations on.</param>
        /// <param name="lastAction">The operation that will be performed on this item for an <see cref="Manager.Undo()"/>.</param>
        /// <param name="nextAction">The operation that will be performed on this item for a <see cref="Manager.Redo()"/>.</param>
        /// <param name="report">The associated data with this operation to make it more user-friendly and report-able.</param>
        /// <param name="cleanupAction">Specify cleanup work when the operation is being evicted.</param>
        public void DualAction<T>(T item, Action<T> lastAction, Action<T> nextAction, OperationReport report, CleanupAction cleanupAction = null)
        {
            Do(Operation.DualAction(item, lastAction, nextAction, report, cleanupAction));
        }

        /// <summary>
        /// Adds operation sniffing onto a single operation such as a single property setter where you don't have the reference
        /// to the function delegate that handles operation and the reversal of it.
        /// </summary>
        /// <typeparam name="T">Value type of the property we are sniffing.</typeparam>
        /// <param name="oldItem">We need the value of the item that's changing.</param>
        /// <param name="newItem">We need the value of the item that will take place of oldItem.</param>
        /// <param name="action">Encapsulates the data model property setter.</param>
        /// <param name="report">An instance of this class is passed in so you can customize the name description of the operation.</param>
        /// <param name="cleanupAction">Specify cleanup work when the operation is being evicted.</param>
        public void SingleAction<T>(T oldItem, T newItem, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            Do(Operation.SingleAction(oldItem, newItem, action, report, cleanupAction));
        }

        public void SingleAction<T>(T oldItem, T newItem, Action<T, T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            Do(Operation.SingleAction(oldItem, newItem, action, report, cleanupAction));
        }

        public void Transition<T>(T item, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            Do(Operation.Transition(item, action, report, cleanupAction));
        }

        private void SelectLastReport()
        {
            // An empty undo list leaves the current selection as it is.
            if (UndoOperations.Last == null)
            {
                return;
            }

            lock (_selectedReportLock)
            {
                _selectedReport = UndoOperations.Last.Value.Report;
            }
            RaisePropertyChanged(() => SelectedReport);
        }

        private void ReselectSelectedReport()
        {
            lock (_selectedReportLock)
            {
                // Setting the selection to null and then restoring it raises two change
                // notifications. A bound view that had moved its selection away is pushed back to
                // the real current report.
                var r = _selectedReport;
                _selectedReport = null;
                RaisePropertyChanged(() => SelectedReport);
                _selectedReport = r;
                RaisePropertyChanged(() => SelectedReport);
            }
        }

        #endregion

        #region Undo

        public void Undo()
        {
            if (!CanUndo())
            {
                return;
            }

            #region Prepare Objects

            var currentOperation = UndoOperations.Last();
            // CanUndo can be true while the last entry is locked or is the prime entry, because it
            // only checks that some entry is unlocked; this guard stops the step in that case.
            if (currentOperation.Report is PrimeReport || currentOperation.Report.IsLocked)
            {
                return;
            }

            UndoOperations.RemoveLast();
            RaisePropertyChanged(() => UndoCount);
            UndoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Perform Operation

            // Invoking the stored operation reverts the edit and yields the operation that
            // re-applies it, which is pushed onto the redo stack below.
            var newOperation = currentOperation.Invoke();
            currentOperation.Report.UndoAction?.Invoke();

            #endregion

            #region Data Model Change Number

            // The flag is read from the returned operation's report. Each built-in factory passes
            // the same report through, so this matches the flag on the undone entry.
            if (newOperation.Report.IsDataModelChanged)
            {
                DataModelChangeCount--;
            }

            #endregion

            Undid?.Invoke(this, new UndoRedoEventArgs(currentOperation.Report));

            #region Prepare Redo Operation

            RedoOperations.Push(newOperation);
            RaisePropertyChanged(() => RedoCount);
            RedoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Attribute History Management

            SelectLastReport();
            RaisePropertyChanged(() => UndoReports);
            RaisePropertyChanged(() => RedoReports);

            #endregion
        }

        public bool CanUndo()
        {
            // Any running execution source blocks undo, even when unlocked entries exist.
            return UndoOperations.Count(o => !o.Report.IsLocked) > 0 && !HasExecutionSources;
        }

        public RelayCommand UndoCommand => _undoCommand ?? (_undoCommand = new RelayCommand(Undo, CanUndo));

        #endregion

        #region Redo

        public void Redo()
        {
            if (!CanRedo())
            {
                return;
            }

            #region Prepare Objects

            var currentOperation = RedoOperations.Pop();
            RaisePropertyChanged(() => RedoCount);
            RedoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Perform Operation

            var newOperation = currentOperation.Invoke();
            // The redo flag is read from the popped operation's report, unlike Undo, which reads
            // it from the returned operation.
            currentOperation.Report.RedoAction?.Invoke();

            #endregion

            #region Data Model Change Number

            if (currentOperation.Report.IsDataModelChanged)
            {
                DataModelChangeCount++;
            }

            #endregion

            Redid?.Invoke(this, new UndoRedoEventArgs(currentOperation.Report));

            #region Prepare Operation

            // Redo does not call ConstrainOperationCount; the limit is only applied in Add.
            UndoOperations.AddLast(newOperation);
            RaisePropertyChanged(() => UndoCount);
            UndoStackChanged?.Invoke(this, EventArgs.Empty);

            #endregion

            #region Attribute History Management

            SelectLastReport();
            RaisePropertyChanged(() => UndoReports);
            RaisePropertyChanged(() => RedoReports);

            #endregion
        }

        public bool CanRedo()
        {
            return RedoOperations.Count > 0 && !HasExecutionSources;
        }

        public RelayCommand RedoCommand => _redoCommand ?? (_redoCommand = new RelayCommand(Redo, CanRedo));

        #endregion

        /// <summary>
        /// Clears the redo operations. This procedure is necessary in situations where a redo is no longer in the 
        /// context of the undo stack, for instance when deactivating in a stackable transition process and going back
        /// to an operation that DOESN'T fall within the stack of transitions that can be undone.
        /// </summary>
        public void ClearRedoOperations()
        {
            RedoOperations.ForEach(
                o =>
                {
                    o.Cleanup(false);
                    Reports.Remove(o.Report);
                });
            RedoOperations.Clear();
            RaisePropertyChanged(() => RedoCount);
            RaisePropertyChanged(() => RedoReports);
            RedoStackChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool HasExecutionSources
        {
            get
            {
                lock (_executionLock)
                {
                    return _executionSources.Count > 0;
                }
            }
        }

        public bool HasExecutionSource(object source)
        {
            lock (_executionLock)
            {
                return _executionSources.ContainsKey(source);
            }
        }

        public event EventHandler ExecutionSourcesChanged;

        public void PreventExecutionFrom(object source)
        {
            lock (_executionLock)
            {
                if (_executionSources.ContainsKey(source))
                {
                    // Calls are reference counted per source. Each PreventExecutionFrom needs a
                    // matching PermitExecutionFrom before the source stops blocking undo and redo.
                    _executionSources[source]++;
                }
                else
                {
                    _executionSources.Add(source, LAUNCHED);
                }
            }

            // This could have deadlock issues in the future.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                UndoCommand.RaiseCanExecuteChanged();
                RedoCommand.RaiseCanExecuteChanged();
                ExecutionSourcesChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public void PermitExecutionFrom(object source)
        {
            lock (_executionLock)
            {
                // Are we even containing items?
                if (!_executionSources.ContainsKey(source))
                {
                    // An unknown source, or one that has already been fully released, is ignored,
                    // so extra permits do nothing.
                    return;
                }

                _executionSources[source]--;
                if (_executionSources[source] <= 0)
                {
                    _executionSources.Remove(source);
                }
            }

            // This could have deadlock issues in the future.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                UndoCommand.RaiseCanExecuteChanged();
                RedoCommand.RaiseCanExecuteChanged();
                ExecutionSourcesChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private readonly Dictionary<object, int> _executionSources = new Dictionary<object, int>();
        private const int LAUNCHED = 1;
        private readonly object _executionLock = new object();
        private bool _isSelectionEnabled = true;

        public bool IsSelectionEnabled
        {
            get => _isSelectionEnabled;
            set => Set(() => IsSelectionEnabled, ref _isSelectionEnabled, value);
        }

        private Action GetReportsConsumerMethod(OperationReport report)
        {
            // If the target is still in undo history the walk goes backward, otherwise it goes
            // forward through redo.
            if (UndoOperations.Any(o => o.Report.References(report)))
            {
                return Undo;
            }

            return Redo;
        }

        /// <summary>
        /// This runs on a worker thread. Each step is marshalled to the dispatcher, and the loop
        /// stops once the selected report references the target.
        /// </summary>
        private void GoToTargetedReport(object data)
        {
            var targetedReport = (OperationReport)data;
            var taskAction = GetReportsConsumerMethod(targetedReport);

            var watch = Stopwatch.StartNew();

            try
            {
                Application.Current.Dispatcher?.Invoke(
                    () =>
                    {
                        SelectedReportTaskStarted?.Invoke(this, EventArgs.Empty);
                    });

                while (targetedReport != null && !SelectedReport.References(targetedReport))
                {
                    // "Hung" undo, this can happen where there is a continuous series of events that prevets execution source checks.
                    if (watch.Elapsed.Seconds >= 10)
                    {
                        targetedReport = null;
                    }
                    else if (HasExecutionSources)
                    {
                        // Go to sleep waiting for the sources to go away.
                        Thread.Sleep(100);
                    }
                    #region Checks

                    // We throw some checks in here for unintiutive logic that will result in an endless loop. Things like undo breaking on a locked operation,
                    // the executation source/undo dependency, redo breaking on the first redo operation, etc.
                    else if (SelectedReport.IsLocked && taskAction == (Action)Undo)
                    {
                        Application.Current.Dispatcher?.Invoke(ReselectSelectedReport);
                        targetedReport = null;
                    }
                    else if (UndoOperations.Count == 0 && taskAction == (Action)Undo
                        || RedoOperations.Count == 0 && taskAction == (Action)Redo)
                    {
                        targetedReport = null;
                    }

                    #endregion

                    // Execute another History step.
                    else
                    {
                        try
                        {
                            Application.Current.Dispatcher?.Invoke(taskAction);
                        }
                        finally
                        {
                            watch.Restart();
                        }
                    }
                }
            }
            finally
            {
                // BeginInvoke is used so the worker does not wait; the selection is re-enabled and
                // completion is reported even if a step throws.
                Application.Current.Dispatcher?.BeginInvoke(new Action(
                    () =>
                    {
                        IsSelectionEnabled = true;
                        SelectedReportTaskCompleted?.Invoke(this, EventArgs.Empty);
                    }));
            }
        }

        public event EventHandler SelectedReportTaskStarted;
        public event EventHandler SelectedReportTaskCompleted;

        private readonly object _selectedReportLock = new object();

        public OperationReport SelectedReport
        {
            get
            {
                lock (_selectedReportLock)
                {
                    return _selectedReport;
                }
            }
            set
            {
                // Ignores null, the current report, and any change made while a walk is running.
                // Setting a new report turns selection off until that walk finishes.
                if (value == null || value.References(SelectedReport) || !IsSelectionEnabled)
                {
                    return;
                }

                IsSelectionEnabled = false;
                Task.Factory.StartNew(GoToTargetedReport, value);
            }
        }
    }

    #region Operations

    public abstract class Operation
    {
        private readonly Func<Operation> _function;
        private readonly CleanupAction _cleanupAction;

        protected Operation(OperationReport report, CleanupAction cleanupAction = null)
        {
            Report = report ?? throw new ArgumentNullException(nameof(report));
            _cleanupAction = cleanupAction;
        }

        protected Operation(OperationReport report, Func<Operation> function, CleanupAction cleanupAction = null)
        {
            Report = report ?? throw new ArgumentNullException(nameof(report));
            _function = function ?? throw new ArgumentNullException(nameof(function));
            _cleanupAction = cleanupAction;
        }

        public virtual Operation Invoke()
        {
            if (_function == null)
            {
                throw new InvalidOperationException("Improper base class construction and base class method call. " +
                    "There is no need to invoke this method from a sub class when the base class function field is null.");
            }

            // Subclasses that build themselves without a function must override Invoke; otherwise
            // calling it throws here.
            return _function.Invoke();
        }

        public void Cleanup(bool isInUndoStack)
        {
            // Records whether the changes are in effect at eviction time, so the cleanup callback
            // can choose what to release.
            AreChangesCurrentlyApplied = isInUndoStack;
            _cleanupAction?.Invoke(this);
        }

        public bool AreChangesCurrentlyApplied { get; private set; }

        public OperationReport Report { get; }

        public static DualActionOperation<T> DualAction<T>(T item, Action<T> lastAction, Action<T> nextAction, OperationReport report, CleanupAction cleanupAction = null)
        {
            if (lastAction == null || nextAction == null)
            {
                throw new InvalidOperationException("Actions shouldn't be null.");
            }

            return new DualActionOperation<T>(
                report,
                item, lastAction, nextAction,
                (op, i, l, n) =>
                {
                    // Make sure to perform the next action first, then reverse the actions after.
                    n(i);
                    // The reverse operation swaps the two actions and keeps the same report and
                    // cleanup, so undo and redo keep alternating between the two actions.
                    return DualAction(i, n, l, op.Report, cleanupAction);
                },
                cleanupAction);
        }

        public static SingleActionOperation<T> SingleAction<T>(T oldItem, T newItem, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            if (action == null)
            {
                throw new InvalidOperationException("Action shouldn't be null. Swapping data without using it is worthless in an undo/redo system!");
            }

            return new SingleActionOperation<T>(
                report,
                oldItem, newItem,
                (op, o, n) =>
                {
                    action(n);
                    // The values are swapped for the next invocation. For example, going from 5 to
                    // 7 sets 7 and returns an operation that sets 5.
                    return SingleAction(n, o, action, report, cleanupAction);
                },
                cleanupAction);
        }

        public static SingleActionOperation<T> SingleAction<T>(T oldItem, T newItem, Action<T, T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            if (action == null)
            {
                throw new InvalidOperationException("Action shouldn't be null. Swapping data without using it is worthless in an undo/redo system!");
            }

            return new SingleActionOperation<T>(
                report,
                oldItem, newItem,
                (op, o, n) =>
                {
                    action(o, n);
                    return SingleAction(n, o, action, report, cleanupAction);
                },
                cleanupAction);
        }

        public static TransitionOperation<T> Transition<T>(T item, Action<T> action, OperationReport report, CleanupAction cleanupAction = null)
        {
            if (action == null)
            {
                throw new InvalidOperationException("Action shouldn't be null. State can't change when nothing is done during an undo or redo.");
            }

            return new TransitionOperation<T>(
                report,
                item,
                (op, i) =>
                {
                    action(i);
                    // A transition returns itself, so the same action runs for both undo and redo.
                    return op;
                },
                cleanupAction);
        }
    }

    /// <summary>
    /// For encapsulating Do/Undo actions.
    /// </summary>
    public class SingleActionOperation<T> : Operation
    {
        private readonly SingleActionFunction<T> _function;

        public SingleActionOperation(OperationReport report, T oldItem, T newItem, SingleActionFunction<T> function, CleanupAction cleanupAction = null) :
            base(report, cleanupAction)
        {
            OldItem = oldItem;
            NewItem = newItem;
            _function = function ?? throw new NullReferenceException("Single action operation requires a non-null function delegate.");
        }

        public T OldItem { get; }
        public T NewItem { get; }

        public override Operation Invoke()
        {
            return _function(this, OldItem, NewItem);
        }
    }

    /// <summary>
    /// For encapsulating Do/Undo transitions where there isn't an exact
    /// undo action, or a Redo Action and the only Undo process.
    /// Think of this like an opposite operation.
    /// </summary>
    public class TransitionOperation<T> : Operation
    {
        private readonly TransitionFunction<T> _function;

        public TransitionOperation(OperationReport report, T item, TransitionFunction<T> function, CleanupAction cleanupAction = null) :
            base(report, cleanupAction)
        {
            Item = item;
            _function = function ?? throw new NullReferenceException("Transition operation requires a non-null function delegate.");
        }

        public T Item { get; }

        public override Operation Invoke()
        {
            return _function.Invoke(this, Item);
        }
    }

    #endregion
}
#pragma warning restore
