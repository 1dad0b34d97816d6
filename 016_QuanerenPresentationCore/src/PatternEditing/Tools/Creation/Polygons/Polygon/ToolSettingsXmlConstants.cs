/*
 * Polygon tool names: Sides, Length and LengthMode, each followed by an Update partner. All are
 * built by XName.Get from a bare local name, so matching ignores namespaces and can compare
 * atomized instances.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon
{
    /// <summary>
    /// Saved setting names for the polygon tool.
    /// </summary>
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Sides = XName.Get("Sides");
            public static readonly XName SidesUpdate = XName.Get("SidesUpdate");
            public static readonly XName Length = XName.Get("Length");
            public static readonly XName LengthUpdate = XName.Get("LengthUpdate");
            public static readonly XName LengthMode = XName.Get("LengthMode");
            public static readonly XName LengthModeUpdate = XName.Get("LengthModeUpdate");
        }
    }
}
