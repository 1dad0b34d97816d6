/*
 * Names for evenly spaced notch creation. DistanceFromStart, DistanceFromEnd and Count each have a
 * one-to-one Update name. Count and CountUpdate are the same atomized names as in the polar array
 * constants.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName DistanceFromStart = XName.Get("DistanceFromStart");
            public static readonly XName DistanceFromStartUpdate = XName.Get("DistanceFromStartUpdate");
            public static readonly XName DistanceFromEnd = XName.Get("DistanceFromEnd");
            public static readonly XName DistanceFromEndUpdate = XName.Get("DistanceFromEndUpdate");
            public static readonly XName Count = XName.Get("Count");
            public static readonly XName CountUpdate = XName.Get("CountUpdate");
        }
    }
}
