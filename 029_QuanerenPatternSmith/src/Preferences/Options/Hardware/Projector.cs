/*
 * Projector options page. It exposes the stored projector settings, a percentage view of the
 * projected perimeter scaling, and a check for whether the device has a projector. It also offers
 * a command that starts the saved projector so a fill color can be chosen while it runs, then
 * deactivates it. All values live in AppSettings.Default, and the page itself keeps only the proxy
 * used to get an owner window for dialogs.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Vision.Projection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Common.UI.Properties;
using System.Collections;

namespace Quaneren.PatternSmith.Preferences.Options.Hardware
{
    public sealed class Projector : OptionItemContext
    {
        /// <summary>
        /// Stored exactly as passed to the constructor.
        /// </summary>
        private readonly RequestWindowReferenceProxy _requestWindowReference;

        /****************************************************************************/
        public Projector(RequestWindowReferenceProxy proxy)
        {
            _requestWindowReference = proxy;
        }

        /****************************************************************************/
        public override string Header
        {
            get { return Resources.Projector; }
        }

        /****************************************************************************/
        public ProjectorSettings Settings
        {
            get { return AppSettings.Default.ProjectorSettings; }
        }

        /****************************************************************************/
        public float ProjectedPerimeterScale
        {
            // The setting is stored as a fraction and shown as a percentage, so a stored 0.8 reads
            // as 80.
            get { return AppSettings.Default.PlottingSettings.ProjectedPerimeterScaling * 100; }
            set
            {
                // Converts back to a fraction and clamps it to 0.5–1.0: entering 120 stores 1.0,
                // entering 30 stores 0.5, and entering 75 stores 0.75.
                AppSettings.Default.PlottingSettings.ProjectedPerimeterScaling = (float)System.Math.Max(0.5, System.Math.Min(value / 100, 1));
                // Raised after clamping so the view re-reads the corrected value; a typed 120 is
                // shown again as 100.
                RaisePropertyChanged(() => ProjectedPerimeterScale);
            }
        }

        /****************************************************************************/
        public bool DeviceHasProjector
        {
            // Evaluated on every read, not cached.
            get { return CallabexDiscoveryManager.DeviceHasProjector(ApplicationContainer.ApplicationDataPath); }
        }

        /****************************************************************************/
        #region PickProjectorColorCommand
        private RelayCommand _pickProjectorColorCommand;
        public RelayCommand PickProjectorColorCommand => _pickProjectorColorCommand ??
                                                            (_pickProjectorColorCommand = new RelayCommand(PickProjectorColor));

        private void PickProjectorColor()
        {
            // Starts the projector saved under the application data path. A null result means none
            // was started, and the command then does nothing.
            IProjectorController controller = CallabexProjectorsUtilities.StartupSavedProjector(_requestWindowReference.GetWindowReference(false), ApplicationContainer.ApplicationDataPath, true);

            if (controller == null)
                return;

            // A device container can hold several devices, so its ProjectorController members are
            // gathered; any other controller is wrapped as the only entry.
            IEnumerable<ProjectorController> projectorControllers = 
                controller is ICallabexUdpDeviceContainer container 
                    ? container.GetDevices().OfType<ProjectorController>() 
                    : new List<ProjectorController>() { controller as ProjectorController};

            // Each projector is mapped to a null rectangle, and the current fill color is passed
            // in as the starting choice.
            var color = ChooseProjectorDisplayColorDialog.Show(projectorControllers.ToDictionary(c => c, c => (Rectangle?)null), _requestWindowReference.GetWindowReference(false), Settings.FillColor);

            // A null result leaves the stored fill color unchanged.
            if (color.HasValue)
                Settings.FillColor = color.Value;

            // Runs whether or not a color was picked, so the projector started above is
            // deactivated on both paths.
            ProjectorManager.DeactivateProjector(controller);
        }
        #endregion
    }
}
