/*
 * Backs a wizard settings screen whose bindable properties read and write
 * Settings.Settings.Default directly, so most edits land in the in-memory settings at once and
 * reach storage only when Finish or Cleanup calls Save. Four ColorSettings pickers are seeded from
 * the saved mark colors and push each change back through their SelectedColorChanged handlers,
 * which Cleanup detaches. A selected theme is applied to the application immediately, while
 * projector power is switched only in Finish, and only if the saved flag differs from the value
 * captured at construction. Commands open dialogs for units, output folder, device discovery,
 * calibration and projector color, and ResetDefaults reseeds every cached field after a settings
 * reset.
 */
using Quaneren.Common.UI.Colors;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core.SelectFolder;
using Quaneren.Vision.Calibration;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.IO;
using Quaneren.CadShotVision.Properties;
using Quaneren.CadShotVision.Settings;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Media;
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Common.UI.DecimalDigits;
using Quaneren.Common.UI.WizardFramework;
using Quaneren.Presentation.Core;
using Quaneren.Vision;
using Quaneren.Presentation.Core.Controls;
using Color = System.Windows.Media.Color;

namespace Quaneren.CadShotVision.Screens
{
    public sealed class SettingsScreen : Screen
    {
        /// <summary>
        /// Maps each display label to the RenderPerimeterPointsWhite value it stands for; the
        /// screen finds the label for a stored bool with First, and the setter maps a label back
        /// with the indexer.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, bool> PointColors = new Dictionary<string, bool>
        {
            { Properties.Resources.White, true },
            { Properties.Resources.Black, false }
        };

        private string _ipAddress;
        /// <summary>
        /// Snapshot of the projector-on-picture flag, taken at construction and refreshed in
        /// Finish; Finish compares against it to decide whether projector power must be switched.
        /// </summary>
        private bool _turnOnProjectorWhenTakingPicture;
        private UniformTheme _selectedTheme;

        private object _view;

        public SettingsScreen()
        {
            _selectedTheme = GetSavedTheme();
            // Reverse lookup: the stored bool picks its label, e.g. true yields the White label;
            // the two entries cover both bool values, so First finds a match.
            _perimeterPointColor = PointColors.Keys.First(k => PointColors[k] == Settings.Settings.Default.RenderPerimeterPointsWhite);
            PatternColorSettings = new ColorSettings((HSLColor)Settings.Settings.Default.PatternMarkColor);
            HoleColorSettings = new ColorSettings((HSLColor)Settings.Settings.Default.HoleMarkColor);
            TableColorSettings = new ColorSettings((HSLColor)Settings.Settings.Default.TableMarkColor);
            NotchColorSettings = new ColorSettings((HSLColor)Settings.Settings.Default.NotchColor);

            // Each handler writes the picker's new color straight into its setting; Cleanup
            // removes these same four handlers.
            PatternColorSettings.SelectedColorChanged += PatternColorSettings_ColorChanged;
            HoleColorSettings.SelectedColorChanged += HoleColorSettings_ColorChanged;
            TableColorSettings.SelectedColorChanged += TableColorSettings_ColorChanged;
            NotchColorSettings.SelectedColorChanged += NotchColorSettings_ColorChanged;

            // Assigned through the property so that the HasIpAddress notification is raised too.
            IpAddress = CallabexDiscoveryUtilities.GetVisionSystemIpAddressAsStr();
            _turnOnProjectorWhenTakingPicture = Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture;
        }

        public string IpAddress
        {
            get => _ipAddress;
            private set
            {
                // HasIpAddress is derived from this value, so its change notification is raised
                // alongside.
                Set(() => IpAddress, ref _ipAddress, value);
                RaisePropertyChanged(() => HasIpAddress);
            }
        }

        public bool HasIpAddress => !string.IsNullOrEmpty(IpAddress);

        public ColorSettings PatternColorSettings { get; }
        public ColorSettings HoleColorSettings { get; }
        public ColorSettings TableColorSettings { get; }

        public ColorSettings NotchColorSettings { get; }

        public IEnumerable<UniformTheme> Themes => App.Themes;

        public UniformTheme SelectedTheme
        {
            get => _selectedTheme;
            set
            {
                Set(() => SelectedTheme, ref _selectedTheme, value);
                // Applies the theme to the running application immediately rather than waiting for
                // Finish.
                App.ChangeApplicationTheme(value);
            }
        }

        public override object View => _view ?? (_view = new SettingsView { DataContext = this });

        public override string Header => Properties.Resources.SettingsScreenPrompt;

        public override bool CanNavigateBack => false;

        public override bool CanNavigateForward => false;

        public override bool CanCancel => false;

        public override bool CanFinish => true;

        protected override void Finish()
        {
            // Writes every edit made on this screen to storage.
            Settings.Settings.Default.Save();

            // Power is switched only when the flag differs from the snapshot, e.g. false at
            // construction and true now switches it on; updating the snapshot keeps a second
            // Finish from switching it again.
            if (_turnOnProjectorWhenTakingPicture != Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture)
            {
                CallabexProjectorsUtilities.ToggleSavedProjectorPower(ApplicationContainer.MainWindow, ApplicationContainer.ApplicationDataPath,
                    Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture);
                _turnOnProjectorWhenTakingPicture = Settings.Settings.Default.ProjectorSettings.TurnOnProjectorWhenTakingPicture;
            }

            Back();
        }

        private static void ShowLengthUnitsConfigurationDialog()
        {
            // The dialog works with Enum keys, so the LengthUnits keys are widened here and cast
            // back after a confirmed result; a cancelled dialog leaves the setting untouched.
            Dictionary<Enum, ushort> initialValues = Settings.Settings.Default.LengthUnitsDigitCount.ToDictionary(p => (Enum)p.Key, p => p.Value);
            (bool dialogResult, Dictionary<Enum, ushort> digitCountMap) = DecimalDigitsDialog.ShowDialog(ApplicationContainer.MainWindow, initialValues, 1, 6);

            if (!dialogResult)
                return;

            // Assigns a new dictionary, so the setting is replaced as a whole rather than edited
            // in place.
            Settings.Settings.Default.LengthUnitsDigitCount = digitCountMap.ToDictionary(p => (LengthUnits)p.Key, p => p.Value);
        }

        private RelayCommand _showLengthUnitsConfigurationDialogCommand;

        public RelayCommand ShowLengthUnitsConfigurationDialogCommand => _showLengthUnitsConfigurationDialogCommand ?? (_showLengthUnitsConfigurationDialogCommand = new RelayCommand(ShowLengthUnitsConfigurationDialog, false));

        private RelayCommand _openFolderCommand;

        public RelayCommand OpenFolderCommand => _openFolderCommand ?? (_openFolderCommand = new RelayCommand(OpenFolder, false));

        public string CadShotDirectory
        {
            // No backing field: reads and writes go straight to OutputDirectory.
            get => Settings.Settings.Default.OutputDirectory;
            set
            {
                Settings.Settings.Default.OutputDirectory = value;
                RaisePropertyChanged(() => CadShotDirectory);
            }
        }

        public IEnumerable<string> PerimeterPointColors => PointColors.Keys;

        private string _perimeterPointColor;

        public string PerimeterPointColor
        {
            get => _perimeterPointColor;
            set
            {
                _perimeterPointColor = value;
                // The indexer throws KeyNotFoundException for any value other than the two labels.
                Settings.Settings.Default.RenderPerimeterPointsWhite = PointColors[value];
            }
        }

        private void OpenFolder()
        {
            // The start folder comes from ValidateInitialDirectory, given the current output
            // directory and the common documents path; the output directory changes only if the
            // dialog returns true.
            FolderSelectDialog dialog = new FolderSelectDialog
            {
                InitialDirectory = FileUtilities.ValidateInitialDirectory(CadShotDirectory, ApplicationContainer.CadShotCommonDocumentsPath)
            };

            if (dialog.ShowDialog(ApplicationContainer.MainWindow))
                CadShotDirectory = dialog.FolderName;
        }

        private RelayCommand _openDiscoveryCommand;

        public RelayCommand OpenDiscoveryCommand => _openDiscoveryCommand ?? (_openDiscoveryCommand = new RelayCommand(OpenVisionDiscovery, false));

        private void OpenVisionDiscovery()
        {
            // A null result means no device was chosen, so the address stays as it was.
            IVisionSystemDevice device = CallabexDiscoveryUtilities.PromptForVisionSystem(ApplicationContainer.MainWindow);

            if (device == null)
                return;

            IpAddress = device.IpAddressStr;
            // DeviceHasProjector is computed on every read, so bindings must be told to query it
            // again after a new device is picked.
            RaisePropertyChanged(() => DeviceHasProjector);
        }

        private RelayCommand _calibrateCommand;

        public RelayCommand CalibrateCommand => _calibrateCommand ?? (_calibrateCommand = new RelayCommand(GoToCalibration, CanCalibrate, false));

        private void GoToCalibration()
        {
            IVisionSystemDevice visionSystemDevice = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(ApplicationContainer.MainWindow);

            if (visionSystemDevice == null)
                return;

            // Calibration works on the saved VisionSystemSettings through a
            // CadShotCalibrationDataSource rooted at the application data path.
            CallabexCalibrationWizard.ShowDialog(visionSystemDevice, new CadShotCalibrationDataSource(Settings.Settings.Default.VisionSystemSettings, ApplicationContainer.ApplicationDataPath, false), ApplicationContainer.MainWindow);

            // The device is looked up again after the wizard closes, and if one is found its
            // address replaces the one shown.
            visionSystemDevice = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(ApplicationContainer.MainWindow);
            if (visionSystemDevice != null)
                IpAddress = visionSystemDevice.IpAddressStr;
        }

        private static bool CanCalibrate()
        {
            return true;
        }

        /// <summary>
        /// Not cached: each read asks the discovery manager, using the application data path.
        /// </summary>
        public bool DeviceHasProjector => CallabexDiscoveryManager.DeviceHasProjector(ApplicationContainer.ApplicationDataPath);

        private RelayCommand _pickProjectorColorCommand;

        public RelayCommand PickProjectorColorCommand => _pickProjectorColorCommand ?? (_pickProjectorColorCommand = new RelayCommand(PickProjectorColor, false));

        private void PickProjectorColor()
        {
            // Starts the saved projector; a null result means none was started, and nothing else
            // happens.
            IProjectorController projectorController = CallabexProjectorsUtilities.StartupSavedProjector(ApplicationContainer.MainWindow, ApplicationContainer.ApplicationDataPath, true);

            if (projectorController == null)
                return;

            // A container contributes all of its ProjectorController devices; any other controller
            // is wrapped as a single-element list.
            IEnumerable<ProjectorController> controllers = projectorController is ICallabexUdpDeviceContainer container ? container.GetDevices().OfType<ProjectorController>() : new List<ProjectorController> { projectorController as ProjectorController };

            // Each controller is mapped to a null rectangle, and the current FillColor is passed
            // as the starting color; a null return leaves FillColor unchanged.
            Color? newColor = ChooseProjectorDisplayColorDialog.Show(controllers.ToDictionary<ProjectorController, ProjectorController, Rectangle?>(c => c, c => null), ApplicationContainer.MainWindow,
                Settings.Settings.Default.ProjectorSettings.FillColor);

            if (newColor != null)
                Settings.Settings.Default.ProjectorSettings.FillColor = newColor.Value;

            // Deactivates the projector started above, whether or not a color was picked.
            ProjectorManager.DeactivateProjector(projectorController);
        }

        private RelayCommand _resetDefaultsCommand;

        public RelayCommand ResetDefaultsCommand => _resetDefaultsCommand ?? (_resetDefaultsCommand = new RelayCommand(ResetDefaults, false));

        private void ResetDefaults()
        {
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, Properties.Resources.ResetSettingsConfirmation) != MessageBoxResult.Yes)
                return;
            
            // Captured before Reset so that a theme change caused by the reset can be detected.
            int savedThemeIndex = Settings.Settings.Default.SelectedThemeIndex;

            Settings.Settings.Default.Reset();

            // The theme is reapplied only if the index moved; the field is set directly, and the
            // SelectedTheme notification comes from the blanket raise at the end.
            if (savedThemeIndex != Settings.Settings.Default.SelectedThemeIndex)
            {
                _selectedTheme = GetSavedTheme();
                App.ChangeApplicationTheme(_selectedTheme);
            }

            // The pickers and the perimeter label hold their own copies of these values, so they
            // are reseeded from the reset settings.
            PatternColorSettings.ResetColors((HSLColor)Settings.Settings.Default.PatternMarkColor);
            HoleColorSettings.ResetColors((HSLColor)Settings.Settings.Default.HoleMarkColor);
            TableColorSettings.ResetColors((HSLColor)Settings.Settings.Default.TableMarkColor);
            NotchColorSettings.ResetColors((HSLColor)Settings.Settings.Default.NotchColor);
            _perimeterPointColor = PointColors.Keys.First(k => PointColors[k] == Settings.Settings.Default.RenderPerimeterPointsWhite);

            // An empty property name tells WPF bindings that every property changed, which
            // refreshes the whole view.
            RaisePropertyChanged("");
        }


        private RelayCommand _resetToSavedCommand;
        public RelayCommand ResetToSavedCommand => _resetToSavedCommand ?? (_resetToSavedCommand = new RelayCommand(ResetToSaved, HasIpAddress));

        private void ResetToSaved()
        {
            // Acts only when a discovered device is found; this command and ResetToDefault differ
            // only in the bool passed to ResetCameraSettings.
            var visionSystemDevice = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(ApplicationContainer.MainWindow);
            if (visionSystemDevice != null)
                VisionSystemUtility.ResetCameraSettings(visionSystemDevice, true);
        }


        private RelayCommand _resetToDefaultCommand;
        public RelayCommand ResetToDefaultCommand => _resetToDefaultCommand ?? (_resetToDefaultCommand = new RelayCommand(ResetToDefault, HasIpAddress));

        private void ResetToDefault()
        {
            var visionSystemDevice = CallabexDiscoveryUtilities.GetDiscoveredVisionSystem(ApplicationContainer.MainWindow);
            if (visionSystemDevice != null)
                VisionSystemUtility.ResetCameraSettings(visionSystemDevice, false);
        }

        private static UniformTheme GetSavedTheme()
        {
            int savedThemeIndex = Settings.Settings.Default.SelectedThemeIndex;

            // Out-of-range indices fall back to the first theme: for example, index 4 with three
            // themes, or index -1, both return Themes[0]. An empty Themes list would make that
            // access throw.
            if (savedThemeIndex < 0 || savedThemeIndex >= App.Themes.Count)
                return App.Themes[0];

            return App.Themes[savedThemeIndex];
        }

        /// <summary>
        /// Each handler casts its picker's SelectedColor to a media Color and stores it in the
        /// matching setting as soon as it changes.
        /// </summary>
        private void PatternColorSettings_ColorChanged(object sender, EventArgs e) => Settings.Settings.Default.PatternMarkColor = (Color)PatternColorSettings.SelectedColor;
        private void HoleColorSettings_ColorChanged(object sender, EventArgs e) => Settings.Settings.Default.HoleMarkColor = (Color)HoleColorSettings.SelectedColor;
        private void TableColorSettings_ColorChanged(object sender, EventArgs e) => Settings.Settings.Default.TableMarkColor = (Color)TableColorSettings.SelectedColor;
        private void NotchColorSettings_ColorChanged(object sender, EventArgs e) => Settings.Settings.Default.NotchColor = (Color)NotchColorSettings.SelectedColor;

        public override void Cleanup()
        {
            // Detaching stops the pickers from writing into settings and from holding a reference
            // to this screen after cleanup.
            PatternColorSettings.SelectedColorChanged -= PatternColorSettings_ColorChanged;
            HoleColorSettings.SelectedColorChanged -= HoleColorSettings_ColorChanged;
            TableColorSettings.SelectedColorChanged -= TableColorSettings_ColorChanged;
            NotchColorSettings.SelectedColorChanged -= NotchColorSettings_ColorChanged;
            // Saves here as well, so edits reach storage on this path even when Finish was not
            // used.
            Settings.Settings.Default.Save();
        }
    }
}
