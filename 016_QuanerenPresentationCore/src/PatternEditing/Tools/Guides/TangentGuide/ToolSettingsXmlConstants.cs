/*
 * Tangent guide names Offset and OffsetUpdate, bare local names with no XML namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.TangentGuide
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
