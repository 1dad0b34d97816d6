/*
 * Notch creation names. Notch is the only plain value name; Style, Placement, Depth, Width and
 * LocationAs appear only as Update names. SelectedToolReference pairs with SelectedToolUpdate,
 * whose prefix differs, so one name cannot be formed from the other by adding Update.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Notch = XName.Get("Notch");
            public static readonly XName StyleUpdate = XName.Get("StyleUpdate");
            public static readonly XName PlacementUpdate = XName.Get("PlacementUpdate");
            public static readonly XName DepthUpdate = XName.Get("DepthUpdate");
            public static readonly XName WidthUpdate = XName.Get("WidthUpdate");
            public static readonly XName LocationAsUpdate = XName.Get("LocationAsUpdate");
            public static readonly XName SelectedToolReference = XName.Get("SelectedToolReference");
            public static readonly XName SelectedToolUpdate = XName.Get("SelectedToolUpdate");
        }
    }
}
