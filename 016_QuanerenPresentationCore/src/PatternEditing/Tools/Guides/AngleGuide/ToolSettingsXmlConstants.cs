/*
 * Angle guide names Angle and AngleUpdate, which are identical XName instances to the rotate
 * tool's fields.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Angle = XName.Get("Angle");
            public static readonly XName AngleUpdate = XName.Get("AngleUpdate");
        }
    }
}
