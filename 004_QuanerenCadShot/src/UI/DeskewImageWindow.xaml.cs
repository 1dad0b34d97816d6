/*
 * A modal progress dialog that runs CadShotImage.GetCadShotImageAsync on a BackgroundWorker for
 * the given photo, calibration and sample size, showing reported percentages in a progress bar.
 * Loading the window starts the work, Cancel only asks the worker to stop, and the completed
 * handler sets DialogResult, which closes the dialog; Image is set only when the work ends without
 * error or cancellation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// Turns a camera photo into a table image with the calibration on a worker, showing its
    /// progress; Image holds the result once the dialog returns true.
    /// </summary>
    internal partial class DeskewImageWindow : Window
    {
        private readonly BitmapSource _source;
        private readonly CalibrationData _calibration;
        private readonly int _sampleSize;
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

        internal DeskewImageWindow(BitmapSource source, CalibrationData calibration, int sampleSize)
        {
            InitializeComponent();
            _source = source;
            _calibration = calibration;
            _sampleSize = sampleSize;
            _worker.DoWork += (s, e) => e.Result = CadShotImage.GetCadShotImageAsync(_source, _calibration, _sampleSize, _worker, e);
            _worker.ProgressChanged += (s, e) => progress.Value = e.ProgressPercentage;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        /// <summary>The photo with its deskewed table image and calibration.</summary>
        internal CadShotImage Image { get; private set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The worker thread reads this bitmap; a WPF bitmap made on the UI thread must be
            // frozen before another thread can touch it.
            _source.Freeze();
            _worker.RunWorkerAsync();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            label.Content = "Canceling...";
            cancelButton.IsEnabled = false;
            // A request only: the dialog stays open until the worker finishes and the completed
            // handler sets the result.
            _worker.CancelAsync();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Deskew Error", MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
            }
            else if (e.Cancelled)
                DialogResult = false;
            else
            {
                Image = e.Result as CadShotImage;
                // A null result or one of another type counts as a failure, so the dialog returns
                // false.
                DialogResult = Image != null;
            }
            _worker.Dispose();
        }
    }
}
