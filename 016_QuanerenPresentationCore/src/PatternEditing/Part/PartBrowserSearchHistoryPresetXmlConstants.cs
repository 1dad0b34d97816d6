/*
 * Two XName constants, Text and Filters, for part browser search history presets, with no
 * namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    public static class PartBrowserSearchHistoryPresetXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Text = XName.Get("Text");
            public static readonly XName Filters = XName.Get("Filters");
        }
    }
}
