/*
 * Point-at-distance editing tool names: DistancePercent, Side and Repeat, each followed by its
 * one-to-one Update name. Changing any string stops it matching XML that uses the old name.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName DistancePercent = XName.Get("DistancePercent");
            public static readonly XName DistancePercentUpdate = XName.Get("DistancePercentUpdate");
            public static readonly XName Side = XName.Get("Side");
            public static readonly XName SideUpdate = XName.Get("SideUpdate");
            public static readonly XName Repeat = XName.Get("Repeat");
            public static readonly XName RepeatUpdate = XName.Get("RepeatUpdate");
        }
    }
}
