/*
 * Point creation names: Designator, Radius and Rotation, each with an Update name. Radius and
 * Rotation, along with their Update names, are also declared by other tool classes here and give
 * identical XName instances.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points
{
    public static class ToolSettingsXmlConstants
    {        
        public static class V0001
        {
            public static readonly XName Designator = XName.Get("Designator");
            public static readonly XName DesignatorUpdate = XName.Get("DesignatorUpdate");
            public static readonly XName Radius = XName.Get("Radius");
            public static readonly XName RadiusUpdate = XName.Get("RadiusUpdate");
            public static readonly XName Rotation = XName.Get("Rotation");
            public static readonly XName RotationUpdate = XName.Get("RotationUpdate");
        }
    }
}
