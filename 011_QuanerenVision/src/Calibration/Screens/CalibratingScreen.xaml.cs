/*
 * Runs the calibration for the current device as soon as the screen is built, then sends the
 * outcome to the next wizard screen. Two background loops advance a progress value and an
 * elapsed-time value on the UI dispatcher. They run until the shared cancellation source is
 * cancelled, which happens when the run ends or the user backs out. The result code, adjusted for
 * missing output files, picks either a recovery screen or the done screen with a message.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation;
using Quaneren.Presentation.Core;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class CalibratingScreen : CalibrationScreenBase
    {
        /// <summary>
        /// One source serves the calibration run and both loops, so cancelling it stops all three.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        
        public CalibratingScreen(CalibrationDataSource dataSource)
            : base(dataSource)
        {
            _cts = new CancellationTokenSource();
            Task.Factory.StartNew(UpdateProgress);
            Task.Factory.StartNew(UpdateElapsedTime);
            // Calibrate is async void and returns at its first await, so the constructor finishes
            // while the run continues.
            Calibrate();
        }

        private object? _view;

        public override object View => _view ??= new CalibratingView
        {
            DataContext = this,
        };

        public override string Prompt => Resources.CalibrationCalibratingMessage;

        public override bool NavigateForwardEnabled => false;

        public override bool CanNavigateBack => false;

        protected override void Back()
        {
            // Backing out asks for confirmation first. Answering No leaves the calibration
            // running.
            var dialogResult = UniformMessageBox.ShowConfirmation(WizardWindow, Resources.CalibrationCancelConfirmation, MessageBoxButton.YesNo);
            if (dialogResult != MessageBoxResult.Yes)
                return;

            // Cancelling here makes Calibrate return without navigating when the run ends, so only
            // this navigation happens.
            StopCalibration();
            NavigateToScreenOfType(typeof(MatPositioningScreen));
        }

        #region Progress

        private double _calibrationProgress;

        public double CalibrationProgress
        {
            get => _calibrationProgress;
            set
            {
                Set(() => CalibrationProgress, ref _calibrationProgress, value);
                RaisePropertyChanged(() => SurpassedMaxCalibrationTime);
            }
        }

        /// <summary>
        /// Progress is a rising tick count, not a percentage. 300 ticks at 0.75 to 1.5 seconds each
        /// take roughly 4 to 7.5 minutes.
        /// </summary>
        public double CalibrationProgressMax => 300;

        public bool SurpassedMaxCalibrationTime => CalibrationProgress >= CalibrationProgressMax;

        private TimeSpan _timeElapsed = TimeSpan.Zero;

        public TimeSpan TimeElapsed
        {
            get => _timeElapsed;
            set => Set(() => TimeElapsed, ref _timeElapsed, value);
        }

        #endregion

        private async void Calibrate()
        {
            int result;
            try
            {
                // The old file is deleted first, so the existence check after the run reflects
                // only this run's output.
                FileUtilities.DeleteFileAndWait(DataSource.CurrentCalibrationFilePath);
                // The system transform is rebuilt from the first device's calibration, so it is
                // cleared only for that device.
                if (DataSource.IsFirstDevice)
                    FileUtilities.DeleteFileAndWait(VisionSystemConstants.SystemTransformPath);
                result = await DataSource.RunCalibration(_cts);
                // A success code with no calibration file on disk is treated as a write error.
                if (result == CadShotEngineSuccess && !File.Exists(DataSource.CurrentCalibrationFilePath))
                    result = CadShotEngineWriteError;
            }
            catch (TaskCanceledException)
            {
                result = CadShotEngineCancelled;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, DataSource.ExceptionsFile);
                result = CadShotEngineError;
            }

            // Stops here after a user cancel, because Back has already left the screen.
            if (_cts.IsCancellationRequested)
                return;

            // For the first device, failing to create the affine transform file turns success into
            // a write error.
            if (result == CadShotEngineSuccess && DataSource.IsFirstDevice && !VisionSystemUtility.CreateAffineTransformFileFromCalibrationFile(DataSource.CurrentCalibrationFilePath))
                result = CadShotEngineWriteError;

            // Stopping before navigating ends the progress loop and the timer loop.
            StopCalibration();

            ProcessCalibrationResult(result);
        }

        private void StopCalibration()
        {
            _cts.Cancel();
            CalibrationProgress = 0;
        }

        private void ProcessCalibrationResult(int result)
        {
            var success = false;
            string message;
            switch (result)
            {
                case CadShotEngineSuccess:
                    message = Resources.CalibrationSuccess;
                    success = true;
                    // On success the captured images are no longer needed, so they are removed.
                    if (!KeepCalibrationImages && (DataSource.CurrentDevice != null))
                    {
                        FileUtilities.DeleteFile(DataSource.CalibrationSettings.MarkerConfirmationImagePath);
                        FileUtilities.DeleteFile(DataSource.CalibrationSettings.CalibrationImagePath);
                    }
                    break;
                case CadShotEngineReadError:
                    message = Resources.CalibrationErrorReading;
                    break;
                case CadShotEngineNoCirclesError:
                    // Missing circles and missing markers lead to recovery screens instead of the
                    // done screen.
                    NavigateToScreen(new MissingCirclesScreen(DataSource));
                    return;
                case CadShotEngineCalculationError:
                    message = Resources.CalibrationErrorCalculation;
                    break;
                case CadShotEngineWriteError:
                    message = Resources.EngineErrorWritingFile;
                    break;
                case CadShotEngineNegativeCirclesPerRowOrColumn:
                    message = Resources.CalibrationErrorNegativeCircleCount;
                    break;
                case CadShotEngineNoLocationMarkersFound:
                    NavigateToScreen(new MissingMarkersScreen(DataSource));
                    return;
                case CadShotEngineErrorUpdatingInfo:
                    message = Resources.CalibrationErrorUpdatingDeviceInfo;
                    break;
                case CadShotEngineError:
                    message = Resources.EngineErrorCallingRoutine;
                    break;
                default:
                    // A code with no case of its own, such as -8, is shown by its number in the
                    // generic message.
                    message = string.Format(Resources.CalibrationGenericError, result);
                    break;
            }
            NavigateToScreen(new DoneScreen(DataSource, success, message));
        }

        private void UpdateProgress()
        {
            var dispatcher = Application.Current.Dispatcher;
            var random = new Random();
            while (!SurpassedMaxCalibrationTime && !_cts.IsCancellationRequested)
            {
                // The loop runs on a worker thread, so properties bound to the view are updated
                // through the dispatcher.
                dispatcher?.Invoke(() => CalibrationProgress++);
                // Random.Next excludes its upper bound, so each tick waits 750 to 1499 ms.
                Thread.Sleep(random.Next(750, 1500));
            }
        }

        private void UpdateElapsedTime()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!_cts.IsCancellationRequested)
            {
                // Publishes the stopwatch time once a second until cancellation.
                Application.Current.Dispatcher?.Invoke(() => TimeElapsed = sw.Elapsed);
                Thread.Sleep(1000);
            }
        }
    }
}
