/*
 * Distance guide names Radius and RadiusUpdate, the same atomized XNames that several other tool
 * classes declare.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Radius = XName.Get("Radius");
            public static readonly XName RadiusUpdate = XName.Get("RadiusUpdate");
        }
    }
}
