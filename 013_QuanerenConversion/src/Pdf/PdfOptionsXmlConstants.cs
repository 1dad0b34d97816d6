/*
 * XML element names in version 1 for PDF options: path grouping and showing the import dialog.
 */
using System.Xml.Linq;
namespace Quaneren.Conversion.Pdf
{
	public static class PdfOptionsXmlConstants
	{
		public static class V0001
		{
			public static readonly XName GroupPdfPaths = XName.Get("GroupPdfPaths");

			public static readonly XName ShowImportOptionsDialog = XName.Get("ShowImportOptionsDialog");
		}
	}
}
