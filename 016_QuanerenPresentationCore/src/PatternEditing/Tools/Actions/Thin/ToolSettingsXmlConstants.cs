/*
 * Thin tool names: MaximumError and its partner MaximumErrorUpdate, both bare local names with no
 * XML namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Thin
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName MaximumError = XName.Get("MaximumError");
            public static readonly XName MaximumErrorUpdate = XName.Get("MaximumErrorUpdate");
        }
    }
}
