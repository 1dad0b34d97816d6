using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.IO;
using Quaneren.CadShotVision.IO.CadShot;
using Quaneren.CadShotVision.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    /// Represents the screen where the user captures a new image or selects an image previously captured by this application.
    /// </summary>
    public sealed class HomeScreen : Screen
    {
        private object _view;
        private RelayCommand _settingsCommand;
        private RelayCommand _aboutCommand;
        private RelayCommand _takePictureCommand;
        private RelayCommand _usePreviousImageCommand;
        private RelayCommand _captureScannerImageCommand;
        private RelayCommand _takeBackgroundImageCommand;
        private RelayCommand _browseForImageCommand;

        /// <summary>
        /// Gets the view for the home screen.
        /// </summary>
        public override object View
        {
            get
            {
                // The view is created on first access and cached, so every later access returns
                // the same HomeView bound to this screen.
                return _view ??
                       (_view = new HomeView {DataContext = this});
            }
        }

        /// <summary>
        /// Gets the header for the home screen.
        /// </summary>
        public override string Header
        {
            get
            {
                // The home screen shows no header text.
                return "";
            }
        }

        /// <summary>
        /// Gets a value indicating whether navigating to a previous screen in the navigation stack is currently allowed.
        /// </summary>
        public override bool CanNavigateBack
        {
            // The home screen is the start of the wizard, so back, forward, next, cancel and
            // finish are all disabled; users leave it only through the commands below.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether navigating to a forward screen in the navigation stack is currently allowed.
        /// </summary>
        public override bool CanNavigateForward
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether navigating to a next screen in the wizard is currently allowed.
        /// </summary>
        public override bool CanNavigateNext
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the wizard can be canceled in its current state.
        /// </summary>
        public override bool CanCancel
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the wizard can be completed in its current state.
        /// </summary>
        public override bool CanFinish
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the settings command.
        /// </summary>
        public RelayCommand SettingsCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(() => GoToSettings()));
            }
        }

        private void GoToSettings()
        {
            NavigateToScreen(new SettingsScreen());
        }

        /// <summary>
        /// Gets the about command.
        /// </summary>
        public RelayCommand AboutCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _aboutCommand ?? (_aboutCommand = new RelayCommand(() => GoToAbout()));
            }
        }

        private void GoToAbout()
        {
            NavigateToScreen(new AboutScreen());
        }

        #region Commands

        /// <summary>
        /// Gets the take picture command.
        /// </summary>
        public RelayCommand TakePictureCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _takePictureCommand ?? (_takePictureCommand = new RelayCommand(() => TakePicture()));
            }
        }

        private void TakePicture()
        {
            if (CaptureVisionImage(out var device))
            {
                // The device returned by the capture goes to the editor with the freshly written
                // image at LastUsedImagePath.
                NavigateToScreen(new EditorScreen(ApplicationContainer.LastUsedImagePath, device));
            }
        }

        /// <summary>
        /// Gets the use previous image command.
        /// </summary>
        public RelayCommand UsePreviousImageCommand
        {
            get
            {
                return _usePreviousImageCommand ??
                       (_usePreviousImageCommand = new RelayCommand(() => UsePreviousImage(), () => CanUsePreviousImage()));
            }
        }

        private void UsePreviousImage()
        {
            // No device is passed because the image was not just captured; the editor gets null in
            // that case.
            NavigateToScreen(new EditorScreen(ApplicationContainer.LastUsedImagePath, null));
        }

        private static bool CanUsePreviousImage()
        {
            // Both checks are needed: an empty path would make File.Exists meaningless, and a
            // stale path can point to a file deleted since the last run. RelayCommand re-evaluates
            // this only when WPF requeries command state.
            return !String.IsNullOrEmpty(ApplicationContainer.LastUsedImagePath) &&
                   File.Exists(ApplicationContainer.LastUsedImagePath);
        }

        /// <summary>
        /// Gets the capture scanner image command.
        /// </summary>
        public RelayCommand CaptureScannerImageCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _captureScannerImageCommand ??
                       (_captureScannerImageCommand = new RelayCommand(() => CaptureScannerImage()));
            }
        }

        private void CaptureScannerImage()
        {
            try
            {
                // ScanImage returns false without throwing when no image is produced; then nothing
                // is changed and the screen stays put. Any exception shows the generic scan error
                // and is not logged.
                if (ImageUtilities.ScanImage(ApplicationContainer.LastUsedImagePath,
                    out int pixelsPerInch))
                {
                    // The scanner resolution is stored before the editor opens so settings that
                    // depend on pixels per inch see the scanned value.
                    Settings.Settings.Default.ScannerPixelsPerInch = pixelsPerInch;
                    Settings.Settings.Default.CurrentImageSource = CadShotImageSource.Scanner;
                    NavigateToScreen(new EditorScreen(ApplicationContainer.LastUsedImagePath, null));
                }
            }
            catch
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Properties.Resources.UnableToScanImage);
            }
        }

        /// <summary>
        /// Gets the take background image command.
        /// </summary>
        public RelayCommand TakeBackgroundImageCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _takeBackgroundImageCommand ??
                       (_takeBackgroundImageCommand = new RelayCommand(() => TakeBackgroundImage()));
            }
        }

        private void TakeBackgroundImage()
        {
            // Capture must succeed before anything is saved or opened; the captured device is not
            // needed here, only the image written to the last-used path.
            if (!CaptureVisionImage(out _)) return;
            try
            {
                // if we don't have a PatternSmith instance, save the image to the file system
                if (string.IsNullOrEmpty(FileUtilities.FindPatternSmithExe()))
                {
                    // show the Save As dialog
                    var saveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory =
                            FileUtilities.ValidateInitialDirectory(Settings.Settings.Default.OutputDirectory, ""),
                        FileName = Settings.Settings.Default.DefaultFileName,
                        Filter = FileUtilities.GetFileExtensionFilters(
                            FileUtilities.AllFilesFilterPlacement.Last, false,
                            new System.Collections.Generic.Dictionary<string, string[]>
                            {
                                {Quaneren.Presentation.Core.Properties.Resources.FileFilterCadShotImage, new[] {".jpg"}}
                            })
                    };

                    // exit if the user cancels the operation
                    if (saveFileDialog.ShowDialog(ApplicationContainer.MainWindow) == false) return;

                    // save the image to the selected location
                    FileUtilities.CopyFile(ApplicationContainer.OutputImagePath, saveFileDialog.FileName, true);
                }
                // if we do have a PatternSmith instance, write the image file and open it
                else
                {
                    // the intial file name
                    var fileName = ImageUtilities.GetOutputFileName(Settings.Settings.Default.DefaultFileName,
                        Settings.Settings.Default.OutputDirectory,
                        ".cadshotimage");

                    // save the .cadshotimage file
                    CadShotWriter.WriteCadShotImageFile(fileName,
                        Settings.Settings.Default.GetCurrentPixelsPerInch());

                    // open the file with its associated application
                    Process.Start(fileName);
                }
            }
            catch (Exception ex)
            {
                // Failures from saving, writing or opening the file are logged and shown with the
                // exception message rather than the fixed scan message.
                Logger.LogException(ex);
                UniformMessageBox.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Captures a new vision system image.  Presents a user interface if a problem occurs.
        /// </summary>
        /// <returns>True if the image was successfully captured, otherwise false.</returns>
        private static bool CaptureVisionImage(out IVisionSystemDevice device)
        {
            // The capture writes to LastUsedImagePath, which is the same path TakePicture and
            // UsePreviousImage hand to the editor, so a successful capture replaces the previous
            // image.
            var result = CallabexDiscoveryUtilities.CaptureUndistortedImage(
                Application.Current.MainWindow, ApplicationContainer.LastUsedImagePath,
                out device);

            // CurrentImageSource is updated only on success, so a failed or cancelled capture
            // leaves the source recorded by the last successful capture or scan.
            if (result)
                Settings.Settings.Default.CurrentImageSource = CadShotImageSource.VisionSystem;

            return result;
        }

        /// <summary>
        /// Gets the browse for image command.
        /// </summary>
        public RelayCommand BrowseForImageCommand
        {
            get
            {
                // ReSharper disable once ConvertClosureToMethodGroup
                return _browseForImageCommand ??
                       (_browseForImageCommand = new RelayCommand(() => BrowseForImage()));
            }
        }

        /// <summary>
        /// The browse command is bound and always enabled, but running it does nothing.
        /// </summary>
        private void BrowseForImage()
        {
        }

        #endregion
    }
}
