/*
 * XML element names in version 1 for stored DXF export options: inline notch cutting, Lectra
 * format and showing the export dialog.
 */
using System.Xml.Linq;
namespace Quaneren.Conversion.Dxf.Dxf
{
	public static class DxfExportOptionsXmlConstants
	{
		public static class V0001
		{
			public static readonly XName CutNotchesInline = XName.Get("CutNotchesInline");

			public static readonly XName LectraFormat = XName.Get("LectraFormat");

			public static readonly XName ShowExportOptionsDialog = XName.Get("ShowExportOptionsDialog");
		}
	}
}
