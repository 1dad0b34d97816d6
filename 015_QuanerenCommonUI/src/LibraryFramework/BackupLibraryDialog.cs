/*
 * Copies a library file to a backup location the user picks, on a background task, while a modal
 * window shows progress. The static ShowDialog checks that the source exists, asks for a
 * destination, rejects a path equal to the source, then shows BackupLibraryWindow with a new
 * instance as its DataContext. The constructor starts the copy at once. Write progress from
 * WriteProgressStream is marshalled to the UI thread and accumulated into ProgressValue. Unless
 * the copy was cancelled through CancelCommand, the task finally raises CloseRequested on the
 * dispatcher with the success flag.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.LibraryFramework
{
    [Obfuscation(Exclude = true)]
    public class BackupLibraryDialog : ObservableObject
    {
        #region Dependencies

        /// <summary>
        /// Only its Length is used, as the denominator that turns written bytes into a percentage.
        /// </summary>
        private readonly FileInfo _sourceInfo;

        private readonly CancellationTokenSource _cts;

        private readonly Task _task;

        #endregion

        #region Construction 

        public BackupLibraryDialog(string description, string sourceFile, string destinationFile)
        {
            Description = description;
            _sourceInfo = new FileInfo(sourceFile);
            SourceFile = sourceFile;
            DestinationFile = destinationFile;
            _cts = new CancellationTokenSource();
            // The copy starts in the constructor, before any window is shown. The token goes both
            // into the state and to StartNew, so a token cancelled before scheduling keeps the
            // task from running.
            _task = Task.Factory.StartNew(BackupTask, new BackupTaskState(sourceFile, destinationFile, _cts.Token), _cts.Token);
        }

        public static bool ShowDialog(string sourceFile)
        {
            var sourceInfo = new FileInfo(sourceFile);

            if (!sourceInfo.Exists || sourceInfo.Directory == null)
            {
                UniformMessageBox.ShowError($"{Properties.Resources.BackupErrorFileDoesNotExist}\n{sourceInfo.FullName}",
                    Properties.Resources.BackupTitle, MessageBoxButton.OK);
                return false;
            }

            // The suggested name is the current date in yyyy-MM-dd form, an underscore and the
            // source file name, placed in the source's directory.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = Properties.Resources.SaveBackupAs,
                Filter = "Quaneren Library|*.library",
                FilterIndex = 1,
                DefaultExt = ".library",
                InitialDirectory = FileUtilities.ValidateInitialDirectory(sourceInfo.Directory.FullName),
                FileName = $"{DateTime.Now:yyyy-MM-dd}_{sourceInfo.Name}"
            };

            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            // Only an exact, case-sensitive string match with the source path is rejected.
            if (sourceFile.Equals(saveFileDialog.FileName))
            {
                UniformMessageBox.ShowError(
                    Properties.Resources.BackupErrorSameName,
                    Properties.Resources.BackupTitle, MessageBoxButton.OK);
                return false;
            }

            var backupDialog = new BackupLibraryDialog(
                Properties.Resources.BackupDescription,
                sourceFile,
                saveFileDialog.FileName);

            var window = new BackupLibraryWindow
            {
                Title = Properties.Resources.BackupTitle,
                DataContext = backupDialog,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // True only when the window ends with DialogResult true; cancelling the save dialog or
            // an error path yields false.
            return window.ShowDialog() is true;
        }

        #endregion

        #region Properties

        public string Description { get; }

        public string SourceFile { get; }

        public string DestinationFile { get; }

        /// <summary>
        /// Reports false while the task is still WaitingToRun, as well as after it ends.
        /// </summary>
        public bool IsRunning => _task.Status == TaskStatus.Running;

        private double _progressValue;

        public double ProgressValue
        {
            get => _progressValue;
            set => Set(() => ProgressValue, ref _progressValue, value);
        }

        #endregion

        #region Events

        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        private void OnCloseRequested(bool result)
        {
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(result));
        }

        #endregion

        #region Commands

        private void Cancel()
        {
            _cts.Cancel();
        }

        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand => _cancelCommand ??= new RelayCommand(Cancel);

        #endregion

        #region Implementation

        private void UpdateProgress(int bytesWritten)
        {
            // Each report adds that chunk's share of the source size. For example, 81,920 bytes of
            // a 1,638,400-byte file adds 5.0.
            ProgressValue += (double)bytesWritten / _sourceInfo.Length * 100.0;
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The value in ProgressPercentage is passed on as a byte count. Dispatcher.Invoke is
            // synchronous, so the copy thread waits until the UI has applied each increment.
            Application.Current.Dispatcher.Invoke(UpdateProgress, e.ProgressPercentage);
        }

        private void BackupTask(object state)
        {
            var taskState = (BackupTaskState)state;
            var success = false;

            try
            {
                // Both files are opened with FileShare.None, so the copy holds exclusive access to
                // each until the streams are disposed.
                using (var sourceResult = FileUtilities.CallabexOpenStream(taskState.SourceFile, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                using (var destinationResult = FileUtilities.CallabexOpenStream(taskState.DestinationFile, FileMode.Create, FileAccess.Write, FileShare.None, 3, 100, true))
                using (var progressStream = new WriteProgressStream(destinationResult.Stream, state))
                {
                    // Subscribed only for the duration of the copy and removed in the finally, so
                    // no handler outlives the stream.
                    progressStream.ProgressChanged += OnProgressChanged;

                    try
                    {
                        // success turns true only after CopyTo finishes. A cancellation surfacing
                        // as OperationCanceledException is swallowed and leaves success false.
                        sourceResult.Stream.CopyTo(progressStream);

                        success = true;
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        progressStream.ProgressChanged -= OnProgressChanged;
                    }
                }

                Thread.Sleep(1000); // let cursor spin to appear responsive
            }
            catch (Exception exception)
            {
                // Any failure opening or copying reports the exception message and leaves success
                // false.
                UniformMessageBox.ShowError($"{Properties.Resources.BackupErrorGeneric} {exception.Message}",
                    Properties.Resources.BackupTitle, MessageBoxButton.OK);
            }
            finally
            {
                // After a cancellation, CloseRequested is not raised from here. Otherwise the
                // window is told to close on the UI thread with the success flag, whether the copy
                // succeeded or failed.
                if (!taskState.CancellationToken.IsCancellationRequested)
                {
                    Application.Current.Dispatcher.Invoke(OnCloseRequested, success);
                }
            }
        }

        #endregion
    }
}
