/*
 * Offset trim tool names. Offsets has no Update partner, while SelectedOffset and ExtendTrim each
 * pair with one. All are bare local names with no namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Offsets = XName.Get("Offsets");
            public static readonly XName SelectedOffset = XName.Get("SelectedOffset");
            public static readonly XName SelectedOffsetUpdate = XName.Get("SelectedOffsetUpdate");
            public static readonly XName ExtendTrim = XName.Get("ExtendTrim");
            public static readonly XName ExtendTrimUpdate = XName.Get("ExtendTrimUpdate");
        }
    }
}
