/*
 * Scale tool names. FactorX and FactorY share a single name, FactorsUpdate, which is spelled in
 * the plural.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Scale
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName FactorX = XName.Get("FactorX");
            public static readonly XName FactorY = XName.Get("FactorY");
            public static readonly XName FactorsUpdate = XName.Get("FactorsUpdate");
        }
    }
}
