/*
 * Sets whether text elements convert, and if so, to a barcode with or without the text.
 */
using System.ComponentModel;
namespace Quaneren.Conversion.Dxf
{
	public enum ConvertTextElementOption
	{
		[Description("Disabled")]
		Disabled,
		[Description("BarcodeWithText")]
		BarcodeWithText,
		[Description("BarcodeWithoutText")]
		BarcodeWithoutText
	}
}
