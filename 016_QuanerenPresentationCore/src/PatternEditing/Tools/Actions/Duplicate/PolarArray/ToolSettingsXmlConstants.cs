/*
 * Polar array duplicate tool names. AngleToFill and Count each have their own Update name, while
 * CenterX and CenterY share CenterUpdate. Changing any string changes which stored names match.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.PolarArray
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName AngleToFill = XName.Get("AngleToFill");
            public static readonly XName AngleToFillUpdate = XName.Get("AngleToFillUpdate");
            public static readonly XName Count = XName.Get("Count");
            public static readonly XName CountUpdate = XName.Get("CountUpdate");
            public static readonly XName CenterX = XName.Get("CenterX");
            public static readonly XName CenterY = XName.Get("CenterY");
            public static readonly XName CenterUpdate = XName.Get("CenterUpdate");
        }
    }
}
