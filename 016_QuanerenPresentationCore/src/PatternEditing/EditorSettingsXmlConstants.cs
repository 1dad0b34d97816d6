/*
 * Holds the XName values for editor settings XML, split into nested V0001 and V0002 classes. Each
 * name is made once by XName.Get from a bare local name, so it has no XML namespace. Because XName
 * instances are atomized, code can compare these fields with parsed names by reference. Changing
 * any string changes which stored elements or attributes match.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing
{
    public static class EditorSettingsXmlConstants
    {
        /// <summary>
        /// Names ending in Settings come first, grouped by the Create, Edit, Actions and Replace
        /// prefixes and then the three guides. Single-value options follow them, starting with
        /// SnapToIntersections.
        /// </summary>
        public static class V0001
        {
            public static readonly XName SelectorSettings = XName.Get("SelectorSettings");
            public static readonly XName CreatePointSettings = XName.Get("CreatePointSettings");
            public static readonly XName CreatePolygonSettings = XName.Get("CreatePolygonSettings");
            public static readonly XName CreateRectangleSettings = XName.Get("CreateRectangleSettings");
            public static readonly XName CreateTextSettings = XName.Get("CreateTextSettings");
            public static readonly XName CreateBarcodeSettings = XName.Get("CreateBarcodeSettings");
            public static readonly XName CreateAnchorSettings = XName.Get("CreateAnchorSettings");
            public static readonly XName CreateNotchSettings = XName.Get("CreateNotchSettings");
            public static readonly XName CreateNotchesEvenlySpacedSettings = XName.Get("CreateNotchesEvenlySpacedSettings");
            public static readonly XName EditPointAtDistanceSettings = XName.Get("EditPointAtDistanceSettings");
            public static readonly XName EditLengthSettings = XName.Get("EditLengthSettings");
            public static readonly XName ActionsMoveSettings = XName.Get("ActionsMoveSettings");
            public static readonly XName ActionsRotateSettings = XName.Get("ActionsRotateSettings");
            public static readonly XName ActionsScaleSettings = XName.Get("ActionsScaleSettings");
            public static readonly XName ActionsThinSettings = XName.Get("ActionsThinSettings");
            public static readonly XName ActionsCircleToPointSettings = XName.Get("ActionsCircleToPointSettings");
            public static readonly XName ActionsMergeSettings = XName.Get("ActionsMergeSettings");
            public static readonly XName ActionsDuplicateSettings = XName.Get("ActionsDuplicateSettings");
            public static readonly XName ReplaceSplineSettings = XName.Get("ReplaceSplineSettings");
            public static readonly XName ReplaceArcOffsetSettings = XName.Get("ReplaceArcOffsetSettings");
            public static readonly XName ReplaceBezierFitSettings = XName.Get("ReplaceBezierFitSettings");
            public static readonly XName ReplaceArcFilletSettings = XName.Get("ReplaceArcFilletSettings");
            public static readonly XName AngleGuideSettings = XName.Get("AngleGuideSettings");
            public static readonly XName TangentGuideSettings = XName.Get("TangentGuideSettings");
            public static readonly XName DistanceGuideSettings = XName.Get("DistanceGuideSettings");
            public static readonly XName SnapToIntersections = XName.Get("SnapToIntersections");
            /// <summary>
            /// V0002 declares Photo versions of these two opacity names. Both sets exist side by
            /// side, so code can match either spelling.
            /// </summary>
            public static readonly XName BackgroundImageOpacity = XName.Get("BackgroundImageOpacity");
            public static readonly XName UsePatternBackgroundImageOpacity = XName.Get("UsePatternBackgroundImageOpacity");
            /// <summary>
            /// RemoveElementsOnNewPattern has a partner whose name ends in Update. This is the same
            /// value-plus-Update pairing that the per-tool constant classes use.
            /// </summary>
            public static readonly XName RemoveElementsOnNewPattern = XName.Get("RemoveElementsOnNewPattern");
            public static readonly XName RemoveElementsOnNewPatternUpdate = XName.Get("RemoveElementsOnNewPatternUpdate");
            /// <summary>
            /// The search and recent histories each have their own list name and Maximum name. The
            /// Maximum pair is declared in the opposite order, which has no effect, because
            /// matching uses only the string values.
            /// </summary>
            public static readonly XName SearchPartsHistory = XName.Get("SearchPartsHistory");
            public static readonly XName RecentPartsHistory = XName.Get("RecentPartsHistory");
            public static readonly XName MaximumRecentPartsHistory = XName.Get("MaximumRecentPartsHistory");
            public static readonly XName MaximumSearchPartsHistory = XName.Get("MaximumSearchPartsHistory");
            public static readonly XName ElementHighlightSize = XName.Get("ElementHighlightSize");
            public static readonly XName PerimeterStrokeDash1 = XName.Get("PerimeterStrokeDash1");
            public static readonly XName PerimeterStrokeDash2 = XName.Get("PerimeterStrokeDash2");
        }
        /// <summary>
        /// Second group, holding only the two Photo opacity names. It does not repeat V0001, so
        /// code that needs both groups must reference each class.
        /// </summary>
        public static class V0002
        {
            public static readonly XName BackgroundPhotoOpacity = XName.Get("BackgroundPhotoOpacity");
            public static readonly XName UsePatternBackgroundPhotoOpacity = XName.Get("UsePatternBackgroundPhotoOpacity");
        }
    }
}
