/*
 * Move tool names. OffsetX and OffsetY share one OffsetUpdate, the same local name the offset
 * duplicate tool declares.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Move
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName OffsetX = XName.Get("OffsetX");
            public static readonly XName OffsetY = XName.Get("OffsetY");
            public static readonly XName OffsetUpdate = XName.Get("OffsetUpdate");
        }
    }
}
