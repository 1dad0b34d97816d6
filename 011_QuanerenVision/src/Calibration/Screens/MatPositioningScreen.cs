/*
 * Wizard screen that shows a fresh picture from the current device so the user can check mat
 * placement before calibrating. A picture is taken as soon as the screen is built, and again
 * through the normal, lighter and darker commands. All of these go through TryRetakeImage, which
 * retries failures until the user gives up or cancels. Back steps through the devices before
 * leaving the screen, and Forward picks location mapping or calibration by the marker settings.
 */
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.CodeDom.Compiler;
using System.Windows.Media;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI;

namespace Quaneren.Vision.Calibration.Screens
{
    public sealed class MatPositioningScreen : CalibrationScreenBase
    {
        private object _view;

        /// <summary>
        /// Null when no picture could be taken or loaded; the view reads it through ImagePreview.
        /// </summary>
        private ImageSource _preview;

        private RelayCommand _takeLighterImageCommand;
        private RelayCommand _takeDarkerImageCommand;
        private RelayCommand _retakeImageCommand;
        public MatPositioningScreen(CalibrationDataSource dataSource) : base(dataSource)
        {
            // The first picture is taken during construction, so the screen starts with a preview
            // or with the failure already handled.
            TryRetakeImage(PictureType.NormalPicture);
        }

        public override object View
        {
            get
            {
                return _view ?? (_view = new MatPositioningView { DataContext = this });
            }
        }

        public override string Prompt
        {
            get { return Common.UI.Properties.Resources.CalibrationMatPositioning; }
        }

        public override bool NavigateForwardEnabled
        {
            get
            {
                // Forward is allowed even when ImagePreview is null.
                return true;
            }
        }

        public override bool CanNavigateBack { get { return true; } }

        protected override void Back()
        {
            // With several devices, Back first steps to the previous device on this same screen
            // and takes its picture. Only from the first device does it leave the screen.
            if (DataSource.IsFirstDevice == false)
            {
                // If there are other devices that need calibrated go back and calibrate the previous device
                DataSource.GoToPreviousDevice();
                TakeImage();
                RaisePropertyChanged();
            }
            else if (DataSource.HasMultipleDevices)
            {
                // If the this is the first device but has multiple devices, then navigate to the device reordering screen
                NavigateToScreenOfType(typeof(DeviceReorderingScreen));
            }
            else
            {
                // Otherwise this is a single device and can go back to the mat settings screen
                NavigateToScreenOfType(typeof(MatInfoScreen));
            }
        }

        protected override void Forward()
        {
            // Same marker test as the white mat preview on MatInfoScreen: required or configured
            // markers lead to location mapping first.
            if (DataSource.RequiresLocationMarkers || DataSource.CalibrationSettings.HasLocationMarkers)
            {
                NavigateToScreen(new LocationMappingScreen(DataSource));
            }
            else
            {
                NavigateToScreen(new CalibratingScreen(DataSource));
            }
        }

        public ImageSource ImagePreview
        {
            get { return _preview; }
            set { Set(() => ImagePreview, ref _preview, value); }
        }

        public bool IsTakeLightDarkerVisible
        {
            // False when there is no current device.
            get { return DataSource.CurrentDevice?.Device.SupportsLighterAndDarkerCmds ?? false; }
        }

        public RelayCommand TakeLighterImageCommand
        {
            // Each command is created on first read and then reused.
            get { return _takeLighterImageCommand ?? (_takeLighterImageCommand = new RelayCommand(TakeLighterImage)); }
        }

        private void TakeLighterImage()
        {
            TryRetakeImage(PictureType.LighterPicture);
        }
        
        public RelayCommand TakeDarkerImageCommand
        {
            get { return _takeDarkerImageCommand ?? (_takeDarkerImageCommand = new RelayCommand(TakeDarkerImage)); }
        }

        private void TakeDarkerImage()
        {
            TryRetakeImage(PictureType.DarkerPicture);
        }

        public RelayCommand RetakeImageCommand
        {
            get { return _retakeImageCommand ?? (_retakeImageCommand = new RelayCommand(TakeImage)); }
        }

        private void TakeImage()
        {
            TryRetakeImage(PictureType.NormalPicture);
        }

        private void TryRetakeImage(PictureType pictureType)
        {
            MessageBoxResult result;
            do
            {
                // Reset on each pass, so a successful picture leaves None and ends the loop.
                result = MessageBoxResult.None;
                if (DataSource.TryTakePicture(WizardWindow, pictureType) == false)
                {
                    // Yes retries, No gives up without a preview, and Cancel abandons the wizard.
                    // For example, a failure, then Yes, then a success ends with None and loads
                    // the image.
                    result = UniformMessageBox.ShowError(WizardWindow,
                        Common.UI.Properties.Resources.TakePictureError,
                        MessageBoxButton.YesNoCancel);
                }
            } while (result == MessageBoxResult.Yes);

            // Cancel returns before ImagePreview is touched, so the previous preview stays.
            if (result == MessageBoxResult.Cancel)
            {
                Cancel();
                return;
            }

            ImageSource imagePreview = null;
            // The image is loaded only after a successful picture; after No, the preview is
            // cleared.
            if (result != MessageBoxResult.No)
            {
                imagePreview = LoadCalibrationImage();
                // Loading ignores errors and can give null, which is reported here; the preview is
                // then cleared.
                if (imagePreview == null)
                {
                    UniformMessageBox.ShowError(WizardWindow,
                        Common.UI.Properties.Resources.ErrorLoadingCalibrationPicture,
                        MessageBoxButton.OK);
                }
            }

            ImagePreview = imagePreview;
        }

        private ImageSource LoadCalibrationImage()
        {
            // IgnoreImageCache makes a new picture written to the same path be read again rather
            // than taken from the cache.
            return DataSource.CalibrationSettings.CalibrationImagePath
                    .LoadAsImage(BitmapCreateOptions.IgnoreImageCache, ignoreErrors: true).Image;
        }

    }

}
