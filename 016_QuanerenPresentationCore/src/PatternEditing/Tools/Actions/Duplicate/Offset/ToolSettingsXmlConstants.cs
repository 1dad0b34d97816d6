/*
 * Offset duplicate tool names. Offset is the same atomized XName as the Offset fields in several
 * other classes here.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Offset
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Offset = XName.Get("Offset");
            public static readonly XName OffsetUpdate = XName.Get("OffsetUpdate");
        }
    }
}
