using System;
using System.Windows.Threading;

namespace Quaneren.Core
{
  /// <summary>An interface that defines the public semantics of Single Purpose Dialogs.</summary>
  public interface IProcessNotificationSource
  {
    /// <summary>Indicates if a call is running within a task or not.</summary>
    bool IsRunningInTask { get; }
    /// <summary>
    /// Provides access to the invoking dispatcher to assist with updating the UI
    /// from within the task thread.
    /// </summary>
    Dispatcher Dispatcher { get; }
    /// <summary>
    /// The cancellation source provides the necessary external element for
    /// indicating a pending abandonment of the operation.
    /// </summary>
    System.Threading.CancellationTokenSource CancellationTokenSource { get; }
    /// <summary>The primary display value of the progress of the current process operation.</summary>
    double ProgressValue { get; set; }
    /// <summary>The minimal value of the progress range.</summary>
    double MinimumProgressValue { get; set; }
    /// <summary>The maximum value of the progress range.</summary>
    double MaximumProgressValue { get; set; }
    /// <summary>Header text.</summary>
    string Header { get; set; }
    /// <summary>The status text.</summary>
    string Status { get; set; }
    /// <summary>Gets the current extra status text.</summary>
    string ExtraInfo { get; }
    /// <summary>
    /// Method that will close the notification source particularly when behind a
    /// UI.
    /// </summary>
    void Close();
  }
}
