/*
 * Options page for hidden-shot projection. It exposes the hide-shot settings, the projector
 * settings, a projector presence check and two color pickers. Each picker is seeded from a stored
 * projector color converted to HSLColor. Each picker's change event writes the new selection
 * straight back into the projector settings as a WPF Color, so the settings follow every pick.
 */
using Plugin.HideShot.Settings;
using Quaneren.Common.UI.Colors;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public sealed class HideShot : OptionItemContext
    {
        /****************************************************************************/
        public HideShot()
        {
            HideColorSettings = new ColorSettings((HSLColor)ProjectorSettings.HideProjectionColor);
            HideBorderColorSettings = new ColorSettings((HSLColor)ProjectorSettings.HideBorderProjectionColor);

            // Handlers are attached only after both pickers have been built from the stored
            // colors, so later selections flow back into the settings.
            HideColorSettings.SelectedColorChanged += HideColorSettings_SelectedColorChanged;
            HideBorderColorSettings.SelectedColorChanged += HideBorderColorSettings_SelectedColorChanged;
        }
        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.HideShot; }
        }
        /****************************************************************************/
        public IHideShotSettings SettingsSource
        {
            get { return AppSettings.Default.HideShotSettings; }
        }
        /****************************************************************************/
        public IVisionProjectorSettings ProjectorSettings
        {
            get { return AppSettings.Default.ProjectorSettings; }
        }
        /****************************************************************************/
        public bool DeviceHasProjector
        {
            // Queried on every read rather than cached.
            get { return CallabexDiscoveryManager.DeviceHasProjector(ApplicationContainer.ApplicationDataPath); }
        }
        /****************************************************************************/

        // for selecting the color of the hidden shot projection

        public ColorSettings HideColorSettings { get; }

        // for selecting the border color of the hidden shot projection

        public ColorSettings HideBorderColorSettings { get; }

        // store the selected hide shot projection color in the projector settings

        private void HideColorSettings_SelectedColorChanged(object sender, System.EventArgs e)
        {
            // Converts the picker's color back to a WPF Color before storing it. The sender is not
            // used because each handler serves exactly one picker.
            ProjectorSettings.HideProjectionColor = (System.Windows.Media.Color)HideColorSettings.SelectedColor;
        }

        // store the selected hide shot border projection color in the projector settings

        private void HideBorderColorSettings_SelectedColorChanged(object sender, System.EventArgs e)
        {
            ProjectorSettings.HideBorderProjectionColor = (System.Windows.Media.Color)HideBorderColorSettings.SelectedColor;
        }
    }
}
