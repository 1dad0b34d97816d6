/*
 * Names for the duplicate tool's setting sections: Delta, Array, PolarArray and Offset. OffsetTrim
 * has no Settings suffix, so its string must be used exactly as declared.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate
{
    public static class ConsolidatedSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName DeltaSettings = XName.Get("DeltaSettings");
            public static readonly XName ArraySettings = XName.Get("ArraySettings");
            public static readonly XName PolarArraySettings = XName.Get("PolarArraySettings");
            public static readonly XName OffsetSettings = XName.Get("OffsetSettings");
            public static readonly XName OffsetTrim = XName.Get("OffsetTrim");
        }
    }
}
