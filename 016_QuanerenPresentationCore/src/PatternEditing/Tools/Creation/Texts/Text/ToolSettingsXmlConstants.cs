/*
 * Text creation names: Text, Height and Rotation, each with an Update partner. Text here is also
 * the same XName as the Text field of the part browser preset.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Text
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Text = XName.Get("Text");
            public static readonly XName TextUpdate = XName.Get("TextUpdate");
            public static readonly XName Height = XName.Get("Height");
            public static readonly XName HeightUpdate = XName.Get("HeightUpdate");
            public static readonly XName Rotation = XName.Get("Rotation");
            public static readonly XName RotationUpdate = XName.Get("RotationUpdate");
        }
    }
}
