using System;
using System.Windows;
using Quaneren.Common.UI.Plugins;

namespace Plugin.HideShot.Perimeter
{
    /// <summary>
    /// HideShot's entry for the host: opens the hide perimeter window on the photo in
    /// HideShotConstants.TempImageFileName, for a new hide (oldContainer null) or to edit the
    /// outline, zones and paint of an existing one.
    /// </summary>
    public static class HidePerimeterDialog
    {
        /// <summary>
        /// Returns true when the user finished with Done; result then holds the perimeter and
        /// zones in table positions with the paint strokes, otherwise it is null.
        /// </summary>
        public static bool ShowDialog(Window owner, HideShotSourcesContainer sources, PluginDialogSettings dialogSettings,
                                      HidePerimeterContainer oldContainer, EventHandler contentRendered, out HidePerimeterContainer result)
        {
            var context = new HidePerimeterWindowContext(sources, oldContainer);
            var window = new HidePerimeterWindow
            {
                Owner = owner
            };
            window.SetupWindow(context);
            if (dialogSettings != null)
                System.Windows.Controls.ToolTipService.SetInitialShowDelay(window, dialogSettings.ToolTipInitialShowDelay);
            if (contentRendered != null)
                window.ContentRendered += contentRendered;

            var accepted = window.ShowDialog() == true;
            result = accepted ? context.Result : null;
            return accepted;
        }
    }
}
