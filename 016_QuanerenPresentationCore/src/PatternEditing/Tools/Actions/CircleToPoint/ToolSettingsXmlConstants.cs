/*
 * Circle-to-point tool names: PointTool and Radius, each paired with a matching name ending in
 * Update.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName PointTool = XName.Get("PointTool");
            public static readonly XName PointToolUpdate = XName.Get("PointToolUpdate");
            public static readonly XName Radius = XName.Get("Radius");
            public static readonly XName RadiusUpdate = XName.Get("RadiusUpdate");
        }
    }
}
