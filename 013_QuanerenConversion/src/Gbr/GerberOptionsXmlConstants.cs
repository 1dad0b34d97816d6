/*
 * XML element names for each GerberOptions setting in version 1 of the format.
 */
using System.Xml.Linq;

namespace Quaneren.Conversion.Gbr
{
    #region version 1

    public class GerberOptionsXmlConstants
    {
        /// <summary>
        /// Each name matches a GerberOptions setting: units, the mark, cut and drill offsets,
        /// dialog display, inline notch cutting and which tools to include. A later format version
        /// would add a separate nested class beside V0001.
        /// </summary>
        public static class V0001
        {
            public static readonly XName LengthUnits = XName.Get("LengthUnits");
            public static readonly XName MarkOffset = XName.Get("MarkOffset");
            public static readonly XName CutOffset = XName.Get("CutOffset");
            public static readonly XName DrillOffset = XName.Get("DrillOffset");
            public static readonly XName ShowImportOptionsDialog = XName.Get("ShowImportOptionsDialog");
            public static readonly XName CutNotchesInline = XName.Get("CutNotchesInline");
            public static readonly XName IncludeMarkTool = XName.Get("IncludeMarkTool");
            public static readonly XName IncludeCutTool = XName.Get("IncludeCutTool");
            public static readonly XName IncludeDrillTool = XName.Get("IncludeDrillTool");
            public static readonly XName IncludeAuxiliaryDrillTool = XName.Get("IncludeAuxiliaryDrillTool");
        }
    }

    #endregion
}
