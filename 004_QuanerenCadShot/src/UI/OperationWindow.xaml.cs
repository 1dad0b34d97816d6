/*
 * Runs a caller-supplied operation on a BackgroundWorker while a modal window shows a message.
 * Each ShowDialog overload hooks up the completion handler and the work delegate, starts the
 * worker, then blocks in the base modal ShowDialog. It unblocks when worker_RunWorkerCompleted or
 * a close button closes the window. On success the worker's result goes to Result and the dialog
 * result becomes true. On cancellation it becomes false, and on error the window stays open
 * showing the message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Quaneren.CadShot.UI {
    /// <summary>
    /// Interaction logic for OperationWindow.xaml
    /// </summary>
    internal partial class OperationWindow : Window, IDisposable {
        private BackgroundWorker worker = new BackgroundWorker();
        private Action<object> Callback;

        internal object Result { get; private set; }
        internal bool WasCanceled { get; private set; }

        internal OperationWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Cancellation is turned off here, so the window chrome and cancel button are hidden. The
        /// wrapped Action never sets e.Result, so Result stays null on success.
        /// </summary>
        internal bool? ShowDialog(Action operation, string message) {
            label.Content = "Initializing...";
            try {
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                worker.DoWork += (sender, e) => operation();
                worker.WorkerSupportsCancellation = false;
                this.WindowStyle = System.Windows.WindowStyle.None;
                cancelButton.Visibility = Visibility.Hidden;
                label.Content = message;
                worker.RunWorkerAsync();
                base.ShowDialog();
            }
            catch (Exception e) {
                ShowError(e.Message);
                return false;
            }
            finally {
                worker.Dispose();
            }

            // True only means the modal loop ended without throwing. The outcome is read from
            // Result, WasCanceled or DialogResult.
            return true;
        }

        internal bool? ShowDialog(DoWorkEventHandler operation, string message, bool supportsCancellation) {
            label.Content = "Initializing...";

            try {
                Callback = null;
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                // The handler receives the DoWorkEventArgs, so it can set e.Result to fill Result,
                // and check CancellationPending to honour cancellation.
                worker.DoWork += operation;
                worker.WorkerSupportsCancellation = supportsCancellation;
                if (!supportsCancellation) {
                    this.WindowStyle = System.Windows.WindowStyle.None;
                    cancelButton.Visibility = Visibility.Hidden;
                }
                label.Content = message;
                worker.RunWorkerAsync();
                base.ShowDialog();
            }
            catch (InvalidOperationException e) {   // DoWork event not specified
                ShowError(e.Message);
                return false;
            }
            finally {
                worker.Dispose();
            }

            return true;
        }


        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Cancelled) {  // Canceled.
                // Cancel return value, and close the window.
                this.DialogResult = false;
                this.Close();
            }
            else if (e.Error != null) { // Error.
                // The window stays open with the error visible until the user closes it, which
                // sets DialogResult to false.
                ShowError(e.Error.Message);
            }
            else {  // No error, complete.
                Result = e.Result;
                this.DialogResult = true;
                this.Close();
                if (Callback != null) {
                    Callback(e.Result);
                }
            }
        }

        bool IsShowingError {
            get { return errorWrap.IsVisible; }
        }

        void ShowError(string error) {
            labelError.Content = error;
            errorWrap.Visibility = Visibility.Visible;
        }

        void Close_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// CancelAsync only requests cancellation. Cancelled is reported only if the operation sets
        /// e.Cancel. WasCanceled is set even if the operation runs to completion anyway.
        /// </summary>
        void cancelButton_Click(object sender, RoutedEventArgs e) {
            worker.CancelAsync();
            WasCanceled = true;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                worker.Dispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
