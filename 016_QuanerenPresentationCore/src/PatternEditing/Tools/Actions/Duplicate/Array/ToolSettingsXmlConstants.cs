/*
 * Names for the array duplicate tool settings. Update names here follow groups of values instead
 * of one per value. RowsAndColumnsUpdate comes after both Rows and Columns, and ScaleUpdate comes
 * after ScaleWidth, ScaleHeight and AutoScale.
 */
using System;
using System.Xml.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    public static class ToolSettingsXmlConstants
    {
        public static class V0001
        {
            public static readonly XName Rows = XName.Get("Rows");
            public static readonly XName Columns = XName.Get("Columns");
            public static readonly XName RowsAndColumnsUpdate = XName.Get("RowsAndColumnsUpdate");
            public static readonly XName RowSpacing = XName.Get("RowSpacing");
            public static readonly XName ColumnSpacing = XName.Get("ColumnSpacing");
            public static readonly XName AutoSpacing = XName.Get("AutoSpacing");
            /// <summary>
            /// A second, separate Update name follows RowSpacing, ColumnSpacing and AutoSpacing,
            /// which keeps spacing apart from the row and column counts.
            /// </summary>
            public static readonly XName RowsAndColumnsSpacingUpdate = XName.Get("RowsAndColumnsSpacingUpdate");
            /// <summary>
            /// ScaleResult and ShowOriginal each keep a one-to-one Update partner, unlike the
            /// grouped names around them.
            /// </summary>
            public static readonly XName ScaleResult = XName.Get("ScaleResult");
            public static readonly XName ScaleResultUpdate = XName.Get("ScaleResultUpdate");
            public static readonly XName ScaleWidth = XName.Get("ScaleWidth");
            public static readonly XName ScaleHeight = XName.Get("ScaleHeight");
            public static readonly XName AutoScale = XName.Get("AutoScale");
            public static readonly XName ScaleUpdate = XName.Get("ScaleUpdate");
            public static readonly XName ShowOriginal = XName.Get("ShowOriginal");
            public static readonly XName ShowOriginalUpdate = XName.Get("ShowOriginalUpdate");
        }
    }
}
