/*
 * Merge tool names: MergeDistance, Tolerance and SmoothingOn, each followed by its Update partner.
 * Declaration order has no effect on matching; only the string values count.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Merge
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName MergeDistance = XName.Get("MergeDistance");
            public static readonly XName MergeDistanceUpdate = XName.Get("MergeDistanceUpdate");
            public static readonly XName Tolerance = XName.Get("Tolerance");
            public static readonly XName ToleranceUpdate = XName.Get("ToleranceUpdate");
            public static readonly XName SmoothingOn = XName.Get("SmoothingOn");
            public static readonly XName SmoothingOnUpdate = XName.Get("SmoothingOnUpdate");
        }
    }
}
