/*
 * Barcode creation names: Text, PrintWithText and Height, each with an Update partner. Text,
 * TextUpdate, Height and HeightUpdate are the same atomized names that the text tool class
 * declares.
 */
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Text = XName.Get("Text");
            public static readonly XName TextUpdate = XName.Get("TextUpdate");
            public static readonly XName PrintWithText = XName.Get("PrintWithText");
            public static readonly XName PrintWithTextUpdate = XName.Get("PrintWithTextUpdate");
            public static readonly XName Height = XName.Get("Height");
            public static readonly XName HeightUpdate = XName.Get("HeightUpdate");
        }
    }
}
