using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Markup;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.Command;


namespace Quaneren.Common.UI.Progress
{
    [Obfuscation(Exclude = true)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class ProgressDialog : ObservableObject, IServiceProvider
    {
        private enum ProgressStyle
        {
            Indeterminate,
            AutoIncrementAndClose,
            AutoIncAndThenIndeterminate,
            ManualIncrement
        }

        private readonly ProgressStyle _progressStyle;
        private bool _isIndeterminate;
        private double _progressValue;
        private DateTime _startTime;
        public string ImageName { get; set; } = "App";
        private System.Timers.Timer _timer;

        /// <summary>
        /// When set, Cancel signals this source and leaves closing to the caller. When null, Cancel
        /// closes the dialog itself.
        /// </summary>
        public CancellationTokenSource CancellationToken;
        private string _heading;
        private bool _canShowCancel = true;
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Starts true. Only Cancel without a token and Cleanup set it false, and both do so before
        /// raising CloseRequested.
        /// </summary>
        private bool _isClosingCanceled = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="heading">Screen title</param>
        /// <param name="progressStyle">Progress bar style</param>
        /// <param name="minimum">Lower limit</param>
        /// <param name="maximum">Upper limit</param>
        private ProgressDialog(string heading, ProgressStyle progressStyle, double minimum = 0, double maximum = 100)
        {
            Title = UniformMessageBox.Title;
            Heading = heading;
            _progressStyle = progressStyle;
            // AutoIncAndThenIndeterminate starts determinate and switches only once the value
            // passes the maximum.
            IsIndeterminate = progressStyle == ProgressStyle.Indeterminate;
            ProgressMin = minimum;
            ProgressMax = maximum;
        }

        /// <summary>
        /// Create a progress window for an indefinite wait, use RegisterTask with task (optional).
        /// </summary>
        /// <param name="owner">Parent window</param>
        /// <param name="heading">Screen title</param>
        /// <returns>Window</returns>
        public static ProgressWindow Create(Window owner, string heading)
        {
            // An owner that is not loaded is dropped, and the window is centered on the screen
            // instead.
            if (owner != null && !owner.IsLoaded)
            {
                owner = null;
            }

            var dialog = new ProgressDialog(heading, ProgressStyle.Indeterminate);

            var window = new ProgressWindow
            {
                DataContext = dialog,
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };

            return window;
        }

        /// <summary>
        /// Auto incrementing progress bar window
        /// </summary>
        /// <param name="owner">Parent window</param>
        /// <param name="heading">Screen title</param>
        /// <param name="progressTime">Total process time estimate</param>
        /// <param name="closeWhenDone">Close the window automatically if taken too long</param>
        /// <returns>Window</returns>
        public static ProgressWindow Create(Window owner, string heading, TimeSpan progressTime, bool closeWhenDone = false)
        {
            if (owner != null && !owner.IsLoaded)
            {
                owner = null;
            }

            var style = closeWhenDone ? ProgressStyle.AutoIncrementAndClose : ProgressStyle.AutoIncAndThenIndeterminate;

            // The range is in milliseconds because the timer writes elapsed milliseconds into
            // ProgressValue. For 5 s the maximum is 5000, so the bar is half full after 2.5 s.
            var dialog = new ProgressDialog(heading, style, 0, progressTime.TotalMilliseconds);

            var dlg = new ProgressWindow { DataContext = dialog, Owner = owner };

            dlg.WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;

            // The clock starts when the window loads, so time before it is shown is not counted.
            dlg.Loaded += ProgressWithTimerOnLoaded;

            return dlg;
        }


        /// <summary>
        /// Create a determinate progress window
        /// </summary>
        /// <param name="owner">Parent window</param>
        /// <param name="heading">Screen title</param>
        /// <param name="minimum">Progress lower bound</param>
        /// <param name="maximum">Progress upper bound</param>
        /// <returns>Window</returns>
        public static ProgressWindow Create(Window owner, string heading, double minimum, double maximum)
        {
            if (owner != null && !owner.IsLoaded)
            {
                owner = null;
            }

            var dialog = new ProgressDialog(heading, ProgressStyle.ManualIncrement, minimum, maximum);

            var window = new ProgressWindow
            {
                DataContext = dialog,
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };

            return window;
        }

        /// <summary>
        /// Get or set the window title
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Get the window icon
        /// </summary>
        public object Icon =>
            BindImageExtension.Get(ImageName, 16, 16, this);

        /// <summary>
        /// Get or set the heading showing the work being done
        /// </summary>
        public string Heading
        {
            get => _heading;
            set => Set(() => Heading, ref _heading, value);
        }

        /// <summary>
        /// Determines whether the cancel button is showing
        /// </summary>
        public bool ShowCancelButton
        {
            get => _canShowCancel;
            set => Set(() => ShowCancelButton, ref _canShowCancel, value);
        }


        /// <summary>
        /// Gets the progress start value
        /// </summary>
        public double ProgressMin { get; }

        /// <summary>
        /// Gets the progress end value
        /// </summary>
        public double ProgressMax { get; }

        /// <summary>
        /// Gets or sets the current progress value
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                Set(() => ProgressValue, ref _progressValue, value);
                // Only a value strictly above the maximum triggers this. ManualIncrement ignores
                // overflow.
                if (_progressValue > ProgressMax)
                {
                    if (_progressStyle == ProgressStyle.AutoIncAndThenIndeterminate)
                    {
                        // The switch happens once. Stopping the timer ends further ticks.
                        if (!IsIndeterminate)
                        {
                            StopTimer();
                            IsIndeterminate = true;
                            RaisePropertyChanged(() => IsIndeterminate);
                        }
                    }
                    else if (_progressStyle == ProgressStyle.AutoIncrementAndClose)
                    {
                        // The timer keeps running here, so if cancellation was requested each
                        // later tick repeats this check without closing.
                        if (CanCancel())
                        {
                            InvokeCleanup();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether progress is showing indefinite progress
        /// </summary>
        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set => Set(() => IsIndeterminate, ref _isIndeterminate, value);
        }

        /// <summary>
        /// Get whether closing was canceled
        /// </summary>
        public bool IsClosingCanceled
        {
            get => _isClosingCanceled;
            private set => Set(() => IsClosingCanceled, ref _isClosingCanceled, value);
        }


        private void StartTimer()
        {
            _startTime = DateTime.Now;
            // Ticks every 100 ms. Elapsed runs on a thread-pool thread, so ProgressValue is set
            // off the UI thread.
            _timer = new System.Timers.Timer(100);
            _timer.Elapsed += TimerOnElapsed;
            _timer.Enabled = true;
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                // The timer is only disabled, so PauseTimer(true) can restart it.
                _timer.Enabled = false;
            }
        }

        /// <summary>
        /// Used to pause or resume the auto updating feature of the progress bar window
        /// </summary>
        /// <param name="enabled"></param>
        public void PauseTimer(bool enabled)
        {
            if (_timer != null)
            {
                // _startTime is not reset. After a 2 s pause, the next tick's value includes those
                // 2 s.
                _timer.Enabled = enabled;
            }
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            var diff = DateTime.Now - _startTime;

            ProgressValue = diff.TotalMilliseconds;
        }

        private static void ProgressWithTimerOnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is ProgressWindow dlg)
            {
                var dc = dlg.DataContext as ProgressDialog;
                dc?.StartTimer();
            }
        }

        public object GetService(Type serviceType)
        {
            // No service is ever provided.
            return null;
        }


        /// <summary>
        /// Raised when a closing is requested.
        /// </summary>
        public event EventHandler CloseRequested;

        private void Cancel()
        {
            if (CancellationToken != null)
            {
                CancellationToken.Cancel();
                // With a token the window stays open and cancel becomes disabled, because
                // CanCancel now returns false.
                CancelCommand.RaiseCanExecuteChanged();
            }
            else
            {
                IsClosingCanceled = false;
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }

            // The heading changes on both paths.
            Heading = Resources.CancelingDotDotDot;
        }

        private bool CanCancel()
        {
            if (CancellationToken == null)
            {
                return true;
            }

            return !CancellationToken.IsCancellationRequested;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));

        /// <summary>
        /// Registers a task and automatically closes the dialog when th task is finished and delivers a refrence to the
        /// progress window being closed.
        /// </summary>
        /// <param name="progressTask"></param>
        public void RegisterTask(Task progressTask)
        {
            // Runs whether the task completes, faults or is canceled. The dialog closes in every
            // case.
            progressTask.ContinueWith(task =>
            {
                InvokeCleanup();
            });
        }

        public void InvokeCleanup()
        {
            // This blocks the calling thread until Cleanup has run on the UI thread.
            // Application.Current must not be null.
            Application.Current.Dispatcher?.Invoke(Cleanup);
        }

        public override void Cleanup()
        {
            // The timer stops before CloseRequested is raised, so no tick arrives after the close
            // request.
            StopTimer();
            IsClosingCanceled = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            base.Cleanup();
        }
    }
}


namespace Quaneren.Common.UI.Progress
{
    /// <summary>
    /// Progress Window
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public partial class ProgressWindow : UniformWindow
    {

        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws InvalidCastException unless the DataContext is a ProgressDialog, as the Create
        /// methods set it.
        /// </summary>
        public ProgressDialog ProgressDialog => (ProgressDialog)DataContext;

        public bool? ShowDialog(Task progressTask)
        {
            // The task is registered before the modal loop starts, so its completion closes this
            // window.
            ProgressDialog.RegisterTask(progressTask);
            return ShowDialog();
        }
    }
}
