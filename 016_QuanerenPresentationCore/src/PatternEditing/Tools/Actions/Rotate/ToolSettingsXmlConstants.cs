/*
 * Rotate tool names: Angle and RotateAboutCentroids, each with an Update partner. Angle and
 * AngleUpdate are the same atomized names that the angle guide constants use.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Angle = XName.Get("Angle");
            public static readonly XName AngleUpdate = XName.Get("AngleUpdate");
            public static readonly XName RotateAboutCentroids = XName.Get("RotateAboutCentroids");
            public static readonly XName RotateAboutCentroidsUpdate = XName.Get("RotateAboutCentroidsUpdate");
        }
    }
}
