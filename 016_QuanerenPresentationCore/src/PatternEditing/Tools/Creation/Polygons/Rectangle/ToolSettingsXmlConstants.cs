/*
 * Rectangle creation names: Width, Height and Rotation, each paired one-to-one with an Update
 * name. Rotation and RotationUpdate have the same values as in the point and text constant
 * classes.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Width = XName.Get("Width");
            public static readonly XName WidthUpdate = XName.Get("WidthUpdate");
            public static readonly XName Height = XName.Get("Height");
            public static readonly XName HeightUpdate = XName.Get("HeightUpdate");
            public static readonly XName Rotation = XName.Get("Rotation");
            public static readonly XName RotationUpdate = XName.Get("RotationUpdate");
        }
    }
}
