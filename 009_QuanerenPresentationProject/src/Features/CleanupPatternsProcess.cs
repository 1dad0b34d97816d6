/*
 * Runs pattern optimization in the background while the cleanup dialog shows progress. The
 * constructor snapshots the patterns and builds an AutoReplace from the configuration and the
 * project's tool map. It then starts OptimizeTask at once. OptimizeTask optimizes the patterns in
 * parallel and records each original/optimized pair, updating ProgressValue and Status from the
 * worker threads. It then hands the results to the UI dispatcher, where OptimizeFinished reports
 * cancellation, shows an error, or replaces the patterns through the editor. CancelCommand cancels
 * the shared token, and CloseRequested tells the view to close.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Project.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Project.Features
{
    /// <summary>
    /// Lets OptimizeFinished be passed to Dispatcher.Invoke with its three arguments supplied
    /// separately.
    /// </summary>
    public delegate void FinishMethod(bool isCanceled, ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns);

    public class CleanupPatternsProcess : ObservableObject
    {
        private readonly IEditor _editor;

        private readonly ReadOnlyCollection<Pattern> _patterns;
        private readonly AutoReplace _autoReplace;
        private readonly CancellationTokenSource _cts;
        public event EventHandler CloseRequested;

        /// <summary>
        /// Raised with Interlocked.Increment by the parallel workers, so each finished pattern is
        /// counted exactly once.
        /// </summary>
        private volatile int _completionCounter;
        private double _progressValue;
        private string _status;

        public CleanupPatternsProcess(IEditor editor, AutomaticReplacementConfiguration configuration, IEnumerable<Pattern> patterns)
        {
            _editor = editor ?? throw new ArgumentNullException(nameof(editor));
            // Snapshotting the sequence fixes the count that progress percentages are measured
            // against.
            _patterns = patterns.ToList().AsReadOnly();
            _autoReplace = new AutoReplace(configuration, editor.ProjectDefinition.ToolMap);
            _cts = new CancellationTokenSource();
            // Work begins as soon as the view model is constructed, before the window is shown.
            Task.Factory.StartNew(OptimizeTask, _cts.Token);
        }

        private void UpdateProgressAndStatus(int counter)
        {
            // For example, 3 of 12 completed gives 3.0 / 12 * 100 = 25. With no patterns, 0.0 / 0
            // yields NaN.
            ProgressValue = (double)counter / _patterns.Count * 100;
            Status = $"{counter} {Quaneren.Presentation.Core.Properties.Resources.Of} {_patterns.Count} {Quaneren.Presentation.Core.Properties.Resources.PatternsCompleted}";
        }

        private void OptimizeTask()
        {
            var token = _cts.Token;
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            var options = new ParallelOptions
            {
                CancellationToken = token
            };

            var changes = new ConcurrentDictionary<Pattern, Pattern>();

            UpdateProgressAndStatus(0);

            try
            {
                Parallel.ForEach(_patterns, options, p =>
                {
                    // A null result means nothing was produced for this pattern, so it is left out
                    // of the changes.
                    var pattern = _autoReplace.Optimize(new AutoReplaceData(null, p, true));

                    // Progress counts every processed pattern, whether or not it produced a
                    // replacement, so 12 of 12 is reached even if all were skipped.
                    int completed = Interlocked.Increment(ref _completionCounter);
                    UpdateProgressAndStatus(completed);

                    // The ParallelOptions token stops new iterations. This check also discards
                    // results from iterations already running when cancellation arrived.
                    if (pattern == null || token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Keys are the original patterns. TryAdd ignores a second entry, so a pattern
                    // listed twice is replaced once.
                    changes.TryAdd(p, pattern);
                });
            }
            catch (OperationCanceledException)
            {
            }
            catch (AggregateException)
            {
                // An exception from any worker surfaces here. The error is shown and the dialog
                // closes without any pattern being replaced.
                dispatcher?.Invoke(new System.Action(() =>
                {
                    UniformMessageBox.ShowError(Core.Properties.Resources.OptimizePatternErrorMessage, MessageBoxButton.OK);
                    CloseRequested?.Invoke(this, new EventArgs());
                }));
                return;
            }

            // Splits the dictionary into the old and new collections that OptimizeFinished
            // compares by count before replacing.
            var (oldPatterns, newPatterns) = DictionaryExtensions.GetSynchronizedCollections(changes);
            // Cancellation is read after the loop, so a cancel that arrives once the loop has
            // ended still counts as canceled.
            dispatcher?.Invoke(new FinishMethod(OptimizeFinished), token.IsCancellationRequested, oldPatterns, newPatterns);
        }

        private void OptimizeFinished(bool isCanceled, ReadOnlyCollection<Pattern> oldPatterns, ReadOnlyCollection<Pattern> newPatterns)
        {
            if (isCanceled)
            {              
                UniformMessageBox.ShowInformation(Project.Properties.Resources.OptimizeCanceled);
            }
            else
            {
                try
                {
                    // Mismatched counts are reported as an optimization error, and nothing is
                    // replaced.
                    if (oldPatterns.Count != newPatterns.Count)
                    {
                        UniformMessageBox.ShowError(Core.Properties.Resources.OptimizePatternErrorMessage, MessageBoxButton.OK);
                    }
                    else
                    {
                        // Lifts the block that CleanupPatterns.Optimize placed on the editor,
                        // immediately before the replacement.
                        _editor.UndoRedoManager.PermitExecutionFrom(_editor);
                        _editor.ReplacePatterns(oldPatterns, newPatterns, new CleanupPatternsReport(oldPatterns, newPatterns));
                    }
                }                    
                catch (IndexOutOfRangeException)
                {
                    UniformMessageBox.ShowError(Core.Properties.Resources.OptimizePatternErrorMessage, MessageBoxButton.OK);
                }
            }
            // Reached for the canceled, error and success outcomes alike.
            CloseRequested?.Invoke(this, new EventArgs());
        }

        public double ProgressValue
        {
            get => _progressValue;
            // Set from worker threads inside the parallel loop as well as from the UI thread.
            set => DispatchSet(() => ProgressValue, ref _progressValue, value);
        }

        public string Status
        {
            get => _status;
            set => DispatchSet(() => Status, ref _status, value);
        }    

        private void Cancel() => _cts.Cancel();

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            // Created lazily on first access.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, false)); }
        }
    }
}
