/*
 * Delta duplicate tool names. DeltaX and DeltaY share one DeltaUpdate name, while CopyCount has
 * its own CopyCountUpdate. All are bare local names with no namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Delta
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName DeltaX = XName.Get("DeltaX");
            public static readonly XName DeltaY = XName.Get("DeltaY");
            public static readonly XName DeltaUpdate = XName.Get("DeltaUpdate");
            public static readonly XName CopyCount = XName.Get("CopyCount");
            public static readonly XName CopyCountUpdate = XName.Get("CopyCountUpdate");
        }
    }
}
