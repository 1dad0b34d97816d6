using ActiproSoftware.Windows.Controls.Ribbon.UI;
using System.Collections.Generic;
using System.Globalization;

namespace Quaneren.Common.UI.Actipro
{
    /// <summary>
    /// Applies culture-specific widths to the ribbon backstage tabs.
    /// </summary>
    public static class ActiproBackstage
    {
        /// <summary>
        /// Sets the tab width of the backstage separately from the backstage menu list items based on the culture each time the tab size will change
        /// helps with localization for backstage buttons where it could be truncated in certain languages naturally creating an ellipsis, causing the text to display but not the whole text making it unreadable
        /// </summary>
        public static void AdjustTabWidth(IDictionary<string, double> overrides = null)
        {
            // Caller overrides are matched on the exact UI culture name and win over the built-in
            // table.
            if (overrides != null && overrides.TryGetValue(CultureInfo.CurrentUICulture.Name, out double tabWidth))
            {
                RibbonMeasurements.BackstageTabWidth = tabWidth;
            }
            else
            {
                // Cultures not listed leave the current width unchanged.
                switch (CultureInfo.CurrentUICulture.Name)
                {
                    case "ja-JP":
                    case "en-US":
                    case "es-ES":
                        RibbonMeasurements.BackstageTabWidth = 140;
                        break;
                    case "fr-FR":
                        RibbonMeasurements.BackstageTabWidth = 200;
                        break;
                }
            }
        }
    }
}
