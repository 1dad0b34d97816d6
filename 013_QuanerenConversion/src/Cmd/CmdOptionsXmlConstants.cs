/*
 * Holds the XML element names that version 1 of the schema uses to store CMD options: file
 * version, version-3 text height and its default switch, punch-as-notch import, poly-as-SEGA
 * export, maximum notch depth, inline notch cutting, and whether the import and export option
 * dialogs are shown.
 */
using System.Xml.Linq;
namespace Quaneren.Conversion.Cmd
{
	public static class CmdOptionsXmlConstants
	{
		public static class V0001
		{
			public static readonly XName CmdVersion = XName.Get("CmdVersion");

			public static readonly XName Version3TextHeight = XName.Get("Version3TextHeight");

			public static readonly XName UseDefaultVersion3TextHeight = XName.Get("UseDefaultVersion3TextHeight");

			public static readonly XName ImportPunchAsNotch = XName.Get("ImportPunchAsNotch");

			public static readonly XName ExportPolyAsSega = XName.Get("ExportPolyAsSega");

			public static readonly XName MaximumNotchDepth = XName.Get("MaximumNotchDepth");

			public static readonly XName CutNotchesInline = XName.Get("CutNotchesInline");

			public static readonly XName ShowExportOptionsDialog = XName.Get("ShowExportOptionsDialog");

			public static readonly XName ShowImportOptionsDialog = XName.Get("ShowImportOptionsDialog");
		}
	}
}
