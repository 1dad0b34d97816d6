/*
 * Runs pattern optimization behind a modal progress window. The constructor starts
 * OptimizeEntities on a worker task immediately, so the work begins before ShowDialog shows the
 * window. The worker reads editor state through the captured Dispatcher, runs the optimization
 * with this object as its progress source, and sends every message and close request back through
 * the dispatcher; progress properties are set through DispatchSet. Cancel and Close share
 * CancellationTokenSource, which the worker checks once the optimization returns.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.PatternOptimizationEngine;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutomaticCleanup;

public class EntityOptimizationProcessDialog : ObservableObject, IProcessNotificationSource
{
    public EntityOptimizationProcessDialog(IPatternEditor editor)
    {
        Editor = editor;
        // Editor, Dispatcher and the token source must be set before StartNew, because the worker
        // uses all three as soon as it runs. The token passed to StartNew can only prevent a start
        // that has not yet happened.
        Dispatcher = editor.Canvas.Dispatcher;
        CancellationTokenSource = new CancellationTokenSource();
        _task = Task.Factory.StartNew(OptimizeEntities, CancellationTokenSource.Token);
    }
    private readonly Task _task;

    public IPatternEditor Editor { get; }

    public event EventHandler CloseRequested;    

    void OnCloseRequested(bool isCanceled)
    {
        CloseRequested?.Invoke(this, new CloseWindowEventArgs(!isCanceled));
    }

    /// <summary>
    /// False before the task is scheduled and after it finishes, faults or is canceled.
    /// </summary>
    public bool IsRunningInTask => _task != null && _task.Status == TaskStatus.Running;

    public Dispatcher Dispatcher { get; }

    public CancellationTokenSource CancellationTokenSource { get; }

    private double _progressValue;
    public double ProgressValue
    {
        get => _progressValue;
        set => DispatchSet(() => ProgressValue, ref _progressValue, value);
    }

    /// <summary>
    /// Always 0; assigned values are ignored.
    /// </summary>
    public double MinimumProgressValue { get => 0; set { } }

    private double _maximumProgressValue = 100;
    public double MaximumProgressValue
    {
        get => _maximumProgressValue;
        set => DispatchSet(() => MaximumProgressValue, ref _maximumProgressValue, value);
    }

    private string _header = Resources.OptimizingElements;
    public string Header
    {
        get => _header;
        set => DispatchSet(() => Header, ref _header, value);
    }

    private string _status;
    public string Status
    {
        get => _status;
        set => DispatchSet(() => Status, ref _status, value);
    }

    public string ExtraInfo => "";

    #region static methods

    private const int MinimumProcessingTime = 1000;
    public static void ShowDialog(Window ownerWindow, IPatternEditor editor)
    {
        var data = new EntityOptimizationProcessDialog(editor);
        var window = new EntityOptimizationProcessWindow
            {
                DataContext = data,
                Owner = ownerWindow,
            };
        window.ShowDialog();
    }

    /// <summary>
    /// Ends in one of four ways, each raising CloseRequested on the UI thread. With no optimization
    /// configured it shows a warning. If Optimize throws, its message is shown as a warning. A
    /// cancel request shows an information message and keeps the pattern. On success a non-null
    /// result replaces the pattern, and a null result changes nothing.
    /// </summary>
    private void OptimizeEntities()
    {
        IPatternEditingSource editingSource = Dispatcher.Invoke(() => Editor.EditingSource);
        AutoReplace patternOptimization = editingSource.PatternOptimization;
        if (patternOptimization == null)
        {
            Dispatcher.Invoke(() =>
                              {
                                  OnCloseRequested(false);
                                  UniformMessageBox.ShowWarning(editingSource.EditorWindow, Resources.NoOptimizationMethodsEnabled);
                              });
            return;
        }
        Stopwatch sw = Stopwatch.StartNew();
        CancellationToken token = CancellationTokenSource.Token;
        Pattern newPattern;
        try
        {
            newPattern = patternOptimization.Optimize(new AutoReplaceData(this, 
                                                                          editingSource.EditablePattern, 
                                                                          false));
        }
        catch (Exception ex)
        {
            Dispatcher.Invoke(() =>
                              {
                                  OnCloseRequested(true);
                                  UniformMessageBox.ShowWarning(editingSource.EditorWindow, ex.Message);
                              });
            return;
        }
        sw.Stop();
        // Pads short runs to at least one second: 300 ms of work sleeps 700 ms, and 1200 ms sleeps
        // nothing.
        int delayForMinimumTime = MinimumProcessingTime - (int) sw.ElapsedMilliseconds;
        if (delayForMinimumTime > 0)
        {
            System.Threading.Thread.Sleep(Math.Min(delayForMinimumTime, MinimumProcessingTime));
        }
        Dispatcher.Invoke(() =>
                          {
                              // Cancellation is checked only here, after Optimize has returned, so
                              // a request made during the run discards any result it produced.
                              OnCloseRequested(token.IsCancellationRequested);
                              if (token.IsCancellationRequested)
                              {
                                  UniformMessageBox.ShowInformation(editingSource.EditorWindow,
                                                                    Resources.ElementOptimizationCanceled);
                              }
                              else
                              {
                                  if (newPattern != null)
                                  {
                                      // Read from the editor at this moment rather than from the
                                      // editingSource captured at the start.
                                      Pattern oldPattern = Editor.EditingSource.EditablePattern;

                                      EntityOptimizationReport report = new EntityOptimizationReport(oldPattern, newPattern);
                                      Editor.ReplacePattern(oldPattern, newPattern, report);
                                  }
                              }
                          });
    }

    #endregion

    void Cancel()
    {
        CancellationTokenSource.Cancel();
    }

    private RelayCommand _cancelCommand;
    public RelayCommand CancelCommand =>
        _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));

    /// <summary>
    /// Unlike Cancel, this also raises CloseRequested, passing false for isCanceled.
    /// </summary>
    public void Close()
    {
        CancellationTokenSource.Cancel();
        OnCloseRequested(false);
    }
}
