/*
 * Selector settings names EnableElementList and DisableUnsearchableEntityTypes. Neither has an
 * Update partner, and both have no namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors
{
    public static class SelectorSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName EnableElementList = XName.Get("EnableElementList");
            public static readonly XName DisableUnsearchableEntityTypes = XName.Get("DisableUnsearchableEntityTypes");
        }
    }
}
