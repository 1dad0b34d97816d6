using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net;
using System.Globalization;

namespace Quaneren.CadShot.UI {
    /// <summary>
    /// Dialog window to download calibration data from an Arvoo camera.
    /// </summary>
    public partial class DownloadDataWindow : Window, IDisposable {
        CalibrationData _data;
        Uri _uri;
        WebClient _client;

        /// <summary>
        /// Constructs the window.
        /// </summary>
        public DownloadDataWindow() {
            InitializeComponent();

            // Workaround for WPF buglet: window is not always rendering as shown-modal until it is
            // first shown non-modally, so queue up a call on start once everything indicates the
            // window is finished rendering.
            DispatcherTimer timer = null;
            // new TimeSpan(500) is 500 ticks, which is 50 microseconds, so the tick waits mostly
            // on ApplicationIdle priority. This constructor starts the timer at once.
            timer = new DispatcherTimer(new TimeSpan(500),
                DispatcherPriority.ApplicationIdle,
                (s, e) => {
                    Start();
                    // Stopping inside the first tick makes Start run only once from here.
                    timer.Stop();
                },
                this.Dispatcher);

            buttonRetry.IsEnabled = false;
        }

        bool IsShowingError {
            get { return errorWrap.IsVisible; }
        }
        /// <summary>
        /// Downloaded calibration data.
        /// </summary>
        public CalibrationData CalibrationData {
            get { return _data; }
        }
        /// <summary>
        /// The URI to download from.
        /// </summary>
        public Uri CameraUri {
            get {
                return _uri;
            }
            set {
                _uri = value;
                // A null value leaves the box text and Retry state as they were. Setting Text also
                // raises TextChanged, which parses the URI again.
                if (_uri != null) {
                    cameraUrl.Text = _uri.ToString();
                    cameraUrl.Foreground = Brushes.Black;
                    buttonRetry.IsEnabled = true;
                }
            }
        }

        void ShowError(string error) {
            labelError.Content = error;
            errorWrap.Visibility = Visibility.Visible;
            buttonRetry.Focus();
        }

        void Retry_Click(object sender, RoutedEventArgs e) {
            Start();
            errorWrap.Visibility = Visibility.Hidden;
        }

        void Close_Click(object sender, RoutedEventArgs e) {
            // A download in flight is canceled first; its completion then closes the window.
            if (_client != null) {
                label.Content = "Canceling...";
                _client.CancelAsync();
                return;
            }
            DialogResult = false;
            Close();
        }

        void Button_Click(object sender, RoutedEventArgs e) {
            // Cancel does nothing until a download is in flight. The window closes when the
            // completion arrives with Cancelled set.
            if (_client != null) {
                label.Content = "Canceling...";
                button.IsEnabled = false;
                _client.CancelAsync();
            }
        }

        void Start() {
            // A non-null client means a download is in flight, so a second one never starts.
            if (_client != null) {
                return;
            }

            progress.Value = 0.0;
            label.Content = "Initializing...";
            try {
                _client = new WebClient();
                _client.DownloadDataCompleted += (s, e) => {
                    // The completion is marshalled onto the window's dispatcher before it touches
                    // any controls.
                    Dispatcher.Invoke((Action<DownloadDataCompletedEventArgs>)HandleDownloadComplete, e);
                };
                _client.DownloadProgressChanged += (s, e) => {
                    // For example, 2048 of 8192 bytes gives 25 percent. TotalBytesToReceive is -1
                    // when the server sends no length.
                    Dispatcher.Invoke((Action<int, string>)HandleProgress, e.ProgressPercentage,
                        string.Format(CultureInfo.CurrentCulture, "Downloading {0} of {1} bytes...", e.BytesReceived, e.TotalBytesToReceive));
                };

                _client.DownloadDataAsync(CameraUri);
            }
            catch (WebException ex) {
                _client.Dispose();
                _client = null;
                ShowError(ex.Message);
                return;
            }
        }

        void HandleDownloadComplete(DownloadDataCompletedEventArgs e) {
            if (e.Cancelled) {
                // Canceled, so just close the window without changing the return value.
                DialogResult = false;
                Close();
            }
            else if (e.Error != null) {
                // An asynchronous error occured.
                ShowError(e.Error.Message);
            }
            else if (e.Result == null || e.Result.Length == 0) {    // should never properly happen
                DialogResult = false;
                this.Close();
            }
            else {
                // Download is complete.
                LoadResult(e.Result);
            }
            // The client is cleared after every outcome so Retry can call Start again.
            _client.Dispose();
            _client = null;
        }

        void HandleProgress(int percent, string message) {
            progress.Value = percent;
            label.Content = message;
        }

        void LoadResult(byte[] data) {
            try {
                _data = new CalibrationData(data);
            }
            catch (Exception) { 
                // not a calibration data file; probably some other error, like Arvoo HTTP server can't load images.
                ShowError("Camera server returned an error.");
                return;
            }
            DialogResult = true;
            Close();
        }

        void cameraUrl_TextChanged(object sender, TextChangedEventArgs e) {
            Uri uri;
            if (Uri.TryCreate(cameraUrl.Text, UriKind.Absolute, out uri)) {    // valid URI
                // Invalid text keeps the last valid URI in _uri and only disables Retry.
                _uri = uri;
                buttonRetry.IsEnabled = true;
                cameraUrl.Foreground = Brushes.Black;
            }
            else {
                buttonRetry.IsEnabled = false;
                cameraUrl.Foreground = Brushes.Red; // invalid URI
            }
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing) {
            if (disposing && _client != null) {
                _client.Dispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
