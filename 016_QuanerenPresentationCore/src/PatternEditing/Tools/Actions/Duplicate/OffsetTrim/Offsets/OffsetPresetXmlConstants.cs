/*
 * Names for one offset preset entry: Name, Color and Offset. Unlike the tool setting names, none
 * has an Update partner.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.OffsetTrim.Offsets
{
    public static class OffsetPresetXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Name = XName.Get("Name");
            public static readonly XName Color = XName.Get("Color");
            public static readonly XName Offset = XName.Get("Offset");
        }
    }
}
