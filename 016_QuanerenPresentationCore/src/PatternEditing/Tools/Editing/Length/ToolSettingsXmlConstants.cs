/*
 * Length editing tool names. LengthPercent and StayConnected each pair with their own Update name,
 * while ExtendStart and ExtendEnd share the single ExtendUpdate. All are bare local names with no
 * namespace.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Length
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName LengthPercent = XName.Get("LengthPercent");
            public static readonly XName LengthPercentUpdate = XName.Get("LengthPercentUpdate");
            public static readonly XName ExtendStart = XName.Get("ExtendStart");
            public static readonly XName ExtendEnd = XName.Get("ExtendEnd");
            public static readonly XName ExtendUpdate = XName.Get("ExtendUpdate");
            public static readonly XName StayConnected = XName.Get("StayConnected");
            public static readonly XName StayConnectedUpdate = XName.Get("StayConnectedUpdate");
        }
    }
}
