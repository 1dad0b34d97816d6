/*
 * The two PDF fill rules: nonzero winding and even-odd.
 */
namespace Quaneren.Conversion.Pdf
{
	public enum PdfFillRule
	{
		Nonzero,
		EvenOdd
	}
}
