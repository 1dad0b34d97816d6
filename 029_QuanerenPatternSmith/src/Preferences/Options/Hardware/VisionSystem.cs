/*
 * Backs the vision system page in the hardware options. It shows the address of the discovered
 * camera system and offers commands to reset its camera settings, pick another system and run
 * calibration. Each command gets an owner window from the proxy, looks up the discovered system
 * and stops when none is found. Setting IpAddress is the one place that raises change notices for
 * HasIpAddress, ImageName and OpenDiscoveryDescription, all of which derive from it.
 */
namespace Quaneren.PatternSmith.Preferences.Options.Hardware
{
    using Quaneren.Core;
    using Quaneren.Core.CallabexDiscovery;
    using Quaneren.PatternSmith.CallabexDiscovery;
    using Quaneren.PatternSmith.Composition;
    using Quaneren.PatternSmith.Plotting;
    using Quaneren.Vision;
    using Quaneren.Vision.Calibration;
    using GalaSoft.MvvmLight.CommandWpf;
    using Unity;

    public sealed class VisionSystem : OptionItemContext, IContextWithBindImage
    {
        /// <summary>
        /// Supplies the owner window for every discovery, reset and calibration dialog here; each
        /// call passes true.
        /// </summary>
        private readonly Presentation.Core.Actions.RequestWindowReferenceProxy _requestWindowReference;
        private string _ipAddress;
        private RelayCommand _resetToSavedCommand;
        private RelayCommand _resetToDefaultCommand;
        private RelayCommand _openDiscoveryCommand;
        private RelayCommand _calibrateCommand;

        public VisionSystem(Presentation.Core.Actions.RequestWindowReferenceProxy proxy)
        {
            _requestWindowReference = proxy;
            // The first address comes from the discovery utilities as a string. HasIpAddress
            // treats null or empty as no system.
            IpAddress = CallabexDiscoveryUtilities.GetVisionSystemIpAddressAsStr();
        }

        public override string Header
        {
            get { return Properties.Resources.VisionSystem; }
        }

        public string IpAddress
        {
            get => _ipAddress;
            // Only the constructor, discovery and calibration change the address. The three extra
            // notices are needed because the derived properties have no fields of their own and
            // would otherwise go stale in the view.
            private set
            {
                Set(() => IpAddress, ref _ipAddress, value);
                RaisePropertyChanged(() => HasIpAddress);
                RaisePropertyChanged(() => ImageName);
                RaisePropertyChanged(() => OpenDiscoveryDescription);
            }
        }

        public bool HasIpAddress
        {
            get { return !string.IsNullOrEmpty(IpAddress); }
        }

        public RelayCommand ResetToSavedCommand
        {
            // Each command is built on first read and the same instance is returned afterwards.
            get { return _resetToSavedCommand ?? (_resetToSavedCommand = new RelayCommand(ResetToSaved, HasIpAddress)); }
        }

        private void ResetToSaved()
        {
            // The system is looked up again rather than taken from IpAddress, so the reset acts on
            // what discovery reports now. Passing true to ResetCameraSettings is the only thing
            // that distinguishes this from ResetToDefault.
            var ivsd = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(_requestWindowReference.GetWindowReference(true));

            if (ivsd != null)
            {
                VisionSystemUtility.ResetCameraSettings(ivsd, true);
            }
        }

        public RelayCommand ResetToDefaultCommand
        {
            get { return _resetToDefaultCommand ?? (_resetToDefaultCommand = new RelayCommand(ResetToDefault, HasIpAddress)); }
        }

        private void ResetToDefault()
        {
            var ivsd = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(_requestWindowReference.GetWindowReference(true));

            if (ivsd != null)
            {
                VisionSystemUtility.ResetCameraSettings(ivsd, false);
            }
        }

        public RelayCommand OpenDiscoveryCommand
        {
            get { return _openDiscoveryCommand ?? (_openDiscoveryCommand = new RelayCommand(OpenVisionDiscovery, false)); }
        }

        private void OpenVisionDiscovery()
        {
            // A null result leaves the current address as it was.
            var ivsd = CallabexDiscoveryUtilities.PromptForVisionSystem(_requestWindowReference.GetWindowReference(true));

            if (ivsd != null)
            {
                IpAddress = ivsd.IpAddressStr;
            }
        }

        public string OpenDiscoveryDescription
        {
            // Shows the address when there is one, otherwise the shared default-address text.
            get { return HasIpAddress ? IpAddress : Common.UI.Properties.Resources.IpAddressDefault; }
        }

        public RelayCommand CalibrateCommand
        {
            get { return _calibrateCommand ?? (_calibrateCommand = new RelayCommand(GoToCalibration, false)); }
        }

        private void GoToCalibration()
        {
            var ivsd = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(_requestWindowReference.GetWindowReference(true));

            if (ivsd == null)
            {
                return;
            }
            // If the plotter manager resolves to null, the ?. passes a null plotter and
            // calibration still opens.
            var plotter = ApplicationContainer.Default.Resolve<PlotterManager>();
            CallabexCalibrationWizard.ShowDialog(ivsd,
                new PrintedGraphics.Settings.Calibration.PrintedGraphicsCalibrationDataSource(AppSettings.Default.ProjectorSettings, AppSettings.Default.VisionSystemSettings, ApplicationContainer.ApplicationDataPath, false, plotter?.Plotter),
                _requestWindowReference.GetWindowReference(true));

            // The lookup is repeated after the wizard closes, so the displayed address matches
            // whatever discovery reports once calibration is over.
            ivsd = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(_requestWindowReference.GetWindowReference(true));

            if (ivsd != null)
            {
                IpAddress = ivsd.IpAddressStr;
            }
        }

        public string ImageName
        {
            // Image key for the discovery button: "Connect" once an address is known, "Search"
            // otherwise, drawn at the 32 by 32 size below.
            get { return HasIpAddress ? "Connect" : "Search"; }
        }

        public int ImageWidth
        {
            get { return 32; }
        }

        public int ImageHeight
        {
            get { return 32; }
        }
    }
}
