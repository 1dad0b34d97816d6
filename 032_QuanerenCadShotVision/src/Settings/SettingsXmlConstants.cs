/*
 * Holds the XML names used by the settings serialization: a root element name, the name that
 * SettingsXmlBuilder.BuildElement writes as an attribute carrying the mapped builder version, and
 * the element names for version 1, grouped in V0001. Each name is made with XName.Get from a bare
 * local name, so none carries an XML namespace. Because XName instances are atomized, two names
 * with the same local name are the same object, and comparing them is a reference check.
 */
using System.Xml.Linq;

namespace Quaneren.CadShotVision.Settings
{
    /// <summary>
    /// The fields are static readonly and set from inline initializers, so each name is created
    /// once and then shared by every caller in the assembly.
    /// </summary>
    internal static class SettingsXmlConstants
    {
        #region Constants

        /// <summary>
        /// The name of the 'root' XML element.
        /// </summary>
        public static readonly XName Root = XName.Get("Settings");

        /// <summary>
        /// The name of the XML element containing version information.
        /// </summary>
        public static readonly XName Version = XName.Get("Version");

        #region Version 1

        /// <summary>
        /// Version 1 elements.
        /// </summary>
        public static class V0001
        {
            // Settings

            public static readonly XName MainWindowLocation = XName.Get("MainWindowLocation");
            /// <summary>
            /// Each string matches its field name exactly. Changing one changes the name that
            /// version 1 XML must carry wherever that field is used, so files keyed by the old
            /// string would no longer match it.
            /// </summary>
            public static readonly XName MainWindowSize = XName.Get("MainWindowSize");
            public static readonly XName MainWindowMaximized = XName.Get("MainWindowMaximized");
            public static readonly XName ShowTooltips = XName.Get("ShowTooltips");
            public static readonly XName SelectedThemeIndex = XName.Get("SelectedThemeIndex");
            public static readonly XName LengthUnits = XName.Get("LengthUnits");
            public static readonly XName LengthUnitsDigitCount = XName.Get("LengthUnitsDigitCount");
            public static readonly XName AreaUnits = XName.Get("AreaUnits");
            public static readonly XName Culture = XName.Get("Culture");
            public static readonly XName UiCulture = XName.Get("UiCulture");
            public static readonly XName HideUnlockDialog = XName.Get("HideUnlockDialog");

            public static readonly XName OutputDirectory = XName.Get("OutputDirectory");
            public static readonly XName OutputFileType = XName.Get("OutputFileType");

            /// <summary>
            /// Several settings come in pairs: a value and a name with an Update suffix, such as
            /// NotchWidth and NotchWidthUpdate. Each of the two is a separate element name, so
            /// renaming one does not rename its partner.
            /// </summary>
            public static readonly XName EngineSensitivity = XName.Get("EngineSensitivity");
            public static readonly XName EngineSensitivityUpdate = XName.Get("EngineSensitivityUpdate");
            public static readonly XName IpAddress = XName.Get("IpAddress");
            public static readonly XName CalculateNotches = XName.Get("CalculateNotches");
            public static readonly XName CalculateNotchesUpdate = XName.Get("CalculateNotchesUpdate");
            public static readonly XName NotchWidth = XName.Get("NotchWidth");
            public static readonly XName NotchWidthUpdate = XName.Get("NotchWidthUpdate");
            public static readonly XName NotchDepth = XName.Get("NotchDepth");
            public static readonly XName NotchDepthUpdate = XName.Get("NotchDepthUpdate");
            public static readonly XName ShortestFeatureLength = XName.Get("ShortestFeatureLength");
            public static readonly XName ShortestFeatureLengthUpdate = XName.Get("ShortestFeatureLengthUpdate");
            public static readonly XName ShortestSegmentLength = XName.Get("ShortestSegmentLength");
            public static readonly XName ShortestSegmentLengthUpdate = XName.Get("ShortestSegmentLengthUpdate");
            public static readonly XName UpdateQueryFrequency = XName.Get("UpdateQueryFrequency");

            /// <summary>
            /// These names and the groups below belong to the same V0001 set as those above. The
            /// blank lines only group related settings and do not start a new version.
            /// </summary>
            public static readonly XName ToolTipInitialShowDelay = XName.Get("ToolTipInitialShowDelay");
            public static readonly XName PatternMarkColor = XName.Get("PatternMarkColor");
            public static readonly XName HoleMarkColor = XName.Get("HoleMarkColor");
            public static readonly XName TableMarkColor = XName.Get("TableMarkColor");
            public static readonly XName NotchColor = XName.Get("NotchColor");

            public static readonly XName DefaultFileName = XName.Get("DefaultFileName");
            public static readonly XName AppendDate = XName.Get("AppendDate");

            public static readonly XName ThinningTolerance = XName.Get("ThinningTolerance");
            public static readonly XName OptimizeOnLoad = XName.Get("OptimizeOnLoad");

            public static readonly XName LaunchPatternSmithOnCreation = XName.Get("LaunchPatternSmithOnCreation");

            public static readonly XName AutomaticallyPlaceTable = XName.Get("AutomaticallyPlaceTable");
            public static readonly XName TableLocation = XName.Get("TableLocation");

            public static readonly XName PaintToolBrushType = XName.Get("PaintToolBrushType");
            public static readonly XName SelectedPaintColor = XName.Get("SelectedPaintColor");
            public static readonly XName PaintBrushSize = XName.Get("PaintBrushSize");
            public static readonly XName RenderPerimeterPointsWhite = XName.Get("RenderPerimeterPointsWhite");

            public static readonly XName MaximumScannerDpi = XName.Get("MaximumScannerDpi");
            public static readonly XName EnableMaximumScannerDpi = XName.Get("EnableMaximumScannerDpi");

            public static readonly XName PatternLocation = XName.Get("PatternLocation");
            public static readonly XName AutomaticallyPlacePattern = XName.Get("AutomaticallyPlacePattern");

            /// <summary>
            /// These two close the version 1 names. Adding a name here does not raise the version
            /// written by SettingsXmlBuilder, which takes the version from its builder dictionary.
            /// Only key 1 is registered there, so a request for version 3, for example, fails the
            /// ContainsKey check, falls back to the last key, and is written as 1.
            /// </summary>
            public static readonly XName VisionSystemSettings = XName.Get("VisionSystemSettings");
            public static readonly XName ProjectorSettings = XName.Get("ProjectorSettings");
        }

        #endregion

        #endregion
    }
}
