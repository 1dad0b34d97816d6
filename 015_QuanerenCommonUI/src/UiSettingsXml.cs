/*
 * Defines the XML element names for version 1 of the UI settings: culture, main window location,
 * size and maximized state, theme index, length, area and angle units, length digit count, and
 * tooltip delay.
 */
using System.Xml.Linq;

namespace Quaneren.Common.UI
{
    /// <summary>
    /// No access modifier is given, so the class is internal and only this assembly can use these
    /// names.
    /// </summary>
    static class UiSettingsXml
    {
        #region XML Constants

        public static class Constants
        {
            public static class V0001
            {
                public static readonly XName UiCulture = XName.Get("UiCulture");
                public static readonly XName MainWindowLocation = XName.Get("MainWindowLocation");
                public static readonly XName MainWindowSize = XName.Get("MainWindowSize");
                public static readonly XName MainWindowMaximized = XName.Get("MainWindowMaximized");
                public static readonly XName SelectedThemeIndex = XName.Get("SelectedThemeIndex");
                public static readonly XName LengthUnits = XName.Get("LengthUnits");
                public static readonly XName LengthUnitsDigitCount = XName.Get("LengthUnitsDigitCount");
                public static readonly XName AreaUnits = XName.Get("AreaUnits");
                public static readonly XName AngleUnits = XName.Get("AngleUnits");
                public static readonly XName ToolTipInitialShowDelay = XName.Get("ToolTipInitialShowDelay");
            }
        }

        #endregion XML Constants
    }
}
