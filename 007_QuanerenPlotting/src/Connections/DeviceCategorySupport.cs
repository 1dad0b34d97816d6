/*
 * Converts between DeviceCategory values and text. GetName gives a fixed display name for each
 * category, and GetDeviceCategoryFromString guesses a category from a free-form name by testing
 * substrings and prefixes in a set order.
 */
using System.Linq;

namespace Quaneren.Plotting.Connections
{
    public static class DeviceCategorySupport
    {
        public static string GetName(this DeviceCategory category)
        {
            switch (category)
            {
                case DeviceCategory.QuanerenGeneration3:
                    return "Quaneren Generation 3";
                case DeviceCategory.QuanerenM4:
                    return "Quaneren M4";
                case DeviceCategory.QuanerenM8:
                    return "Quaneren M8";
                case DeviceCategory.QuanerenAdvantage:
                    return "Quaneren Advantage";
                case DeviceCategory.QuanerenLegacy:
                    return "Quaneren Legacy";
                case DeviceCategory.UnknownQuaneren:
                    return "Unknown Quaneren";
                case DeviceCategory.Gerber:
                    return "Gerber";
                case DeviceCategory.HPGL:
                    return "HPGL";
                default:
                    // Unknown and any unlisted value fall through to the localized resource text.
                    return Properties.Resources.UnknownDeviceCategory;
            }
        }

        /// <summary>
        /// Tests run in order and the first hit wins, so "ADV M4" gives QuanerenM4 because "M4" is
        /// tested before "ADV". The code tokens are matched case-sensitively; only the words
        /// advantage, legacy, gerber and generation are matched against the lowercased copy. No
        /// input yields UnknownQuaneren.
        /// </summary>
        public static DeviceCategory GetDeviceCategoryFromString(string name)
        {
            if (name.Contains("M8"))
                return DeviceCategory.QuanerenM8;
            if (name.Contains("M4"))
                return DeviceCategory.QuanerenM4;
            if (name.StartsWith("HPGL"))
                return DeviceCategory.HPGL;
            var n = name.ToLower();
            if (name.StartsWith("ADV") || n.Contains("advantage"))
                return DeviceCategory.QuanerenAdvantage;
            if (name.StartsWith("CALLABEX") || n.Contains("legacy"))
                return DeviceCategory.QuanerenLegacy;
            if (name.StartsWith("GER") || n.Contains("gerber"))
                return DeviceCategory.Gerber;
            if (name.Contains("G3") || n.Contains("generation"))
                return DeviceCategory.QuanerenGeneration3;
            return DeviceCategory.Unknown;
        }
    }
}
